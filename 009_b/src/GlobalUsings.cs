// The code model's files name the parse tree (ParseTree) and the compiler's symbol model (CoreModel) without
// their own using lines; both namespaces are imported for every file.
global using ParseTree;
global using CoreModel;
// A member of a type as the completion code holds it is the compiler's method (what MethodList,
// ᄖ, hands out); the code model's method elements derive from it.
global using Member = CoreModel.MethodSymbol;
global using IParameter = CoreModel.ParameterSymbol;
// How a parameter is passed (var, out, in or none) is the compiler's ParameterMode.
global using ParameterModifier = CoreModel.ParameterMode;
global using CGParameterKind = CoreModel.ParameterMode;
global using ParamMode = CoreModel.ParameterMode;
// A method header's kind (constructor, finalizer, method, function, procedure, operator) is the
// parse tree's; 010's CoreModel.MethodKind (how a wrapped value is produced) is another thing.
global using MethodKind = ParseTree.MethodKind;
// The methods the completion code casts its members to are the compiler's (it casts a member to
// each of these to read its name, declaring type or parameters).
global using MethodMember = CoreModel.MethodSymbol;
global using NamedMember = CoreModel.MethodSymbol;
global using TypeMember = CoreModel.MethodSymbol;
// A member entry of a type's GetMembers list.
global using SymbolMember = CoreModel.MemberEntry;
// A member's declared visibility is the compiler's AccessLevel (which also carries the code
// model's names for its levels).
global using Visibility = CoreModel.AccessLevel;
// What a class reference (CoreModel.ClassReference) was made in: a type or method that owns symbols.
global using TypeOwner = CoreModel.SymbolOwner;
// A found event or field as a member description reads it (its Type; Visibility in ParseTree/MemberInfo.Symbols.cs).
global using CodeEvent = CoreModel.TypedSymbol;
global using CodeProperty = CoreModel.TypedSymbol;
