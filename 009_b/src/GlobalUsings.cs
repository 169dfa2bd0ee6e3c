// The code model's files name the parse tree (b) and the compiler's symbol model (ڄ) without
// their own using lines; both namespaces are imported for every file.
global using b;
global using ڄ;
