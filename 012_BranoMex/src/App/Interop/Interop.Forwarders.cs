// The names the Interop task providers read on 009's code model, forwarding to the members that
// hold them: a node's unit and the unit's document (the document's Project is the language
// service's, Language/CodeDocument.Joins.cs).
namespace App.Interop
{
    public static class InteropCodeModelNames
    {
        extension(global::b.SyntaxNode node)
        {
            /// <summary>The compilation unit the node belongs to (Root).</summary>
            public global::b.CompilationUnit UnitInfo { get { return node.Root; } }
        }

        extension(global::b.CompilationUnit unit)
        {
            /// <summary>The document the unit was parsed from (UnitOptions).</summary>
            public global::b.CodeDocument CompilationInfo { get { return unit.UnitOptions; } }
        }

        extension(global::a.CodeCompletionProvider provider)
        {
            /// <summary>The project file's path (ProjectFileName).</summary>
            public string Filename { get { return provider.ProjectFileName; } }
        }
    }
}
