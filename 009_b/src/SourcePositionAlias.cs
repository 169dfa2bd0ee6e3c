// With b and CoreModel both imported (GlobalUsings.cs), SourcePosition means the code model's
// line/column position (ParseTree.SourcePosition), not the compiler's node position (CoreModel.SourcePosition).
global using SourcePosition = ParseTree.SourcePosition;
