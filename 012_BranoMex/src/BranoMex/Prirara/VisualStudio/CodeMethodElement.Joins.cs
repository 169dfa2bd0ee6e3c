namespace BranoMex.Prirara.VisualStudio
{
    /// <summary>
    /// What CodeMethodElement reads of a source method (MetadataMethod, IIndexedElement = a.MethodElement),
    /// its implementation node (ClassMemberNode = b.MethodDeclaration) and body (BodyNode = b.DeclarationList).
    /// </summary>
    public static class CodeMethodElementJoins
    {
        extension(a.MethodElement method)
        {
            /// <summary>The method's implementation node (Scope); null when it has none.</summary>
            public b.MethodDeclaration CodeContext { get { return method.Scope; } }
        }

        extension(b.MethodDeclaration node)
        {
            /// <summary>The first token of the implementation (the one its start point is read from).</summary>
            public BranoMex.Prirara.TokenWrapper.TokenItem StartToken
            {
                get
                {
                    b.SyntaxNode first = node;
                    while (first.GetFirstChild() != null)
                        first = first.GetFirstChild();
                    return first.Token;
                }
            }
        }

        extension(b.DeclarationList body)
        {
            /// <summary>The body's "begin" keyword node (BeginBlock).</summary>
            public b.SyntaxNode BeginNode { get { return body.BeginBlock; } }
        }

        extension(a.CodeCompletionProvider)
        {
            /// <summary>The documentation text written before a source method; empty for one read from an assembly, as GetDocumentation gives a field's.</summary>
            public static string GetDocForCodeElement(CoreModel.MethodSymbol method)
            {
                return method is a.SourceMember ? ((a.SourceMember)method).DocText : "";
            }
        }
    }
}
