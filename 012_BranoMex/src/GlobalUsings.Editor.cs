// 009's names for what the editing code (smart tags, parse handlers) calls by obfuscated names:
// a document's parse notification handler (ᄅ, the delegate of CodeDocument.ᇄ/Parsed) and a set
// of type declarations the smart tags walk (ᄉ: a type section).
global using ᄅ = System.EventHandler<b.CompilationUnitEventArgs>;
global using ᄉ = b.TypeSection;
