// The code model's files name the parse tree (b) and the compiler's symbol model (ڄ) without
// their own using lines; both namespaces are imported for every file.
global using b;
global using ڄ;
// A member of a type as the completion code holds it is the compiler's method (what MethodList,
// ᄖ, hands out); the code model's method elements derive from it.
global using Member = ڄ.MethodSymbol;
global using IParameter = ڄ.ParameterSymbol;
