// The names the Interop task providers read on 009's code model, forwarding to the members that
// hold them: a node's unit, the unit's document and the project the document belongs to.
namespace App.Interop
{
    public static class InteropCodeModelNames
    {
        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>The compilation unit the node belongs to (Root).</summary>
            public global::ParseTree.CompilationUnit UnitInfo { get { return node.Root; } }
        }

        extension(global::ParseTree.CompilationUnit unit)
        {
            /// <summary>The document the unit was parsed from (UnitOptions).</summary>
            public global::ParseTree.CodeDocument CompilationInfo { get { return unit.UnitOptions; } }
        }

        extension(global::ParseTree.CodeDocument document)
        {
            /// <summary>The provider (the project's code model) the document belongs to (Host).</summary>
            public global::CodeCompletion.CodeCompletionProvider Project { get { return document.Host; } }
        }

        extension(global::CodeCompletion.CodeCompletionProvider provider)
        {
            /// <summary>The project file's path (ProjectFileName).</summary>
            public string Filename { get { return provider.ProjectFileName; } }
        }
    }
}
