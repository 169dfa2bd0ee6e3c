// The names the outlining (HiddenRegionBuilder) reads on 009's parse tree, forwarding to the
// members that hold them: a region's banner, whether a node spans lines, a nested namespace.
namespace App.Interop
{
    public static class HiddenRegionCodeModelNames
    {
        extension(global::b.SyntaxNode node)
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

        extension(global::b.NamespaceDeclaration declaration)
        {
            /// <summary>The namespace lies inside another namespace declaration.</summary>
            public bool HasParent
            {
                get
                {
                    for (global::b.SyntaxNode parent = declaration.Parent; parent != null; parent = parent.Parent)
                        if (parent is global::b.NamespaceDeclaration)
                            return true;
                    return false;
                }
            }
        }
    }
}
