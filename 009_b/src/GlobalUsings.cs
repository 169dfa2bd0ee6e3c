// The code model's files name the parse tree (b) and the compiler's symbol model (ڄ) without
// their own using lines; both namespaces are imported for every file.
global using b;
global using ڄ;
// A member of a type as the completion code holds it is the compiler's method (what MethodList,
// ᄖ, hands out); the code model's method elements derive from it.
global using Member = ڄ.MethodSymbol;
global using IParameter = ڄ.ParameterSymbol;
// How a parameter is passed (var, out, in or none) is the compiler's ParameterMode.
global using ParameterModifier = ڄ.ParameterMode;
global using CGParameterKind = ڄ.ParameterMode;
global using ParamMode = ڄ.ParameterMode;
// A method header's kind (constructor, finalizer, method, function, procedure, operator) is the
// parse tree's; 010's ڄ.MethodKind (how a wrapped value is produced) is another thing.
global using MethodKind = b.MethodKind;
// The methods the completion code casts its members to are the compiler's (it casts a member to
// each of these to read its name, declaring type or parameters).
global using MethodMember = ڄ.MethodSymbol;
global using NamedMember = ڄ.MethodSymbol;
global using TypeMember = ڄ.MethodSymbol;
// A member entry of a type's GetMembers list.
global using SymbolMember = ڄ.MemberEntry;
// A member's declared visibility is the compiler's AccessLevel (which also carries the code
// model's names for its levels).
global using Visibility = ڄ.AccessLevel;
// What a class reference (ڄ.ClassReference) was made in: a type or method that owns symbols.
global using TypeOwner = ڄ.SymbolOwner;
// A found event or field as a member description reads it (its Type; Visibility in b/MemberInfo.Symbols.cs).
global using CodeEvent = ڄ.TypedSymbol;
global using CodeProperty = ڄ.TypedSymbol;
