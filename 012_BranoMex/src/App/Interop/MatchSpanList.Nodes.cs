// The view filter adds a paired node to the match list by the node (IVsTextViewHandler.CollectPairSpans).
namespace App.Interop
{
    public static class MatchSpanListNodes
    {
        extension(MatchSpanList spans)
        {
            /// <summary>Adds the node's span (AddProgramElement).</summary>
            public void Add(global::ParseTree.SyntaxNode node) { spans.AddProgramElement(node); }
        }
    }
}
