// The names the outlining (HiddenRegionBuilder) reads on 009's parse tree, forwarding to the
// members that hold them: a region's banner, whether a node spans lines, a nested namespace.
namespace App.Interop
{
    public static class HiddenRegionCodeModelNames
    {
        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>The text a collapsed region shows (Banner).</summary>
            public string BannerText { get { return node.Banner; } }

            /// <summary>The node ends on a later line than it starts.</summary>
            public bool IsMultiline
            {
                get
                {
                    int startLine, startColumn, endLine, endColumn;
                    node.StartPoint(out startLine, out startColumn);
                    node.EndPoint(out endLine, out endColumn, true);
                    return endLine > startLine;
                }
            }
        }

        extension(global::ParseTree.NamespaceDeclaration declaration)
        {
            /// <summary>The namespace lies inside another namespace declaration.</summary>
            public bool HasParent
            {
                get
                {
                    for (global::ParseTree.SyntaxNode parent = declaration.Parent; parent != null; parent = parent.Parent)
                        if (parent is global::ParseTree.NamespaceDeclaration)
                            return true;
                    return false;
                }
            }
        }
    }
}
