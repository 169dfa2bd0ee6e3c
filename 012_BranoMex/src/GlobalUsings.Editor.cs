// 009's names for what the editing code (smart tags, parse handlers) calls by obfuscated names:
// a document's parse notification handler (ᄅ, the delegate of CodeDocument.ᇄ/Parsed) and a set
// of type declarations the smart tags walk (ᄉ: a type section).
global using ᄅ = System.EventHandler<ParseTree.CompilationUnitEventArgs>;
global using ᄉ = ParseTree.TypeSection;
// The case-label state's names: the type it resolves the selector's declared type to (GlobalId)
// and the resolver's context it resolves in (IGridCodeModel).
global using GlobalId = CoreModel.TypeReference;
global using IGridCodeModel = CodeCompletion.SymbolContext;
// What the document holder navigates to: a member the completion list handed out (MemberReference:
// its DeclaringType and Name) and the type it is declared in, read by its full name (TypeElement).
global using MemberReference = CoreModel.MethodSymbol;
global using TypeElement = CoreModel.TypeReference;
