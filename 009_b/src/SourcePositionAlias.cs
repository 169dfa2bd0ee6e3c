// With b and ڄ both imported (GlobalUsings.cs), SourcePosition means the code model's
// line/column position (b.SourcePosition), not the compiler's node position (ڄ.SourcePosition).
global using SourcePosition = b.SourcePosition;
