// The case-label state's names: the type it resolves the selector's declared type to (GlobalId)
// and the resolver's context it resolves in (IGridCodeModel).
global using GlobalId = CoreModel.TypeReference;
global using IGridCodeModel = CodeCompletion.SymbolContext;
// What the document holder navigates to: a member the completion list handed out (MemberReference:
// its DeclaringType and Name) and the type it is declared in, read by its full name (TypeElement).
global using MemberReference = CoreModel.MethodSymbol;
global using TypeElement = CoreModel.TypeReference;
