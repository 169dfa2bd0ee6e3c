// The names the method tip (MethodTipSession) reads on 009's code model: a parameter list's
// separator (ParseTree.SeparatorNode), a document's parse result (the unit's root) and its provider (Host).
global using SeparatorNode = ParseTree.SeparatorNode;

namespace App.Interop
{
    public static class MethodTipCodeModelNames
    {
        extension(global::ParseTree.CodeDocument document)
        {
            /// <summary>The last parse of the text (Root), the node a tip starts from.</summary>
            public global::ParseTree.SyntaxNode Result { get { return document.Root; } }

            /// <summary>The provider the document belongs to (Host).</summary>
            public global::CodeCompletion.CodeCompletionProvider Provider { get { return document.Host; } }
        }
    }
}
