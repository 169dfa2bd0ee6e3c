namespace BranoMex.Prirara.VisualStudio
{
    /// <summary>
    /// What CodeMethodElement reads of a source method (MetadataMethod, IIndexedElement = CodeCompletion.MethodElement),
    /// its implementation node (ClassMemberNode = ParseTree.MethodDeclaration) and body (BodyNode = ParseTree.DeclarationList).
    /// </summary>
    public static class CodeMethodElementJoins
    {
        extension(CodeCompletion.MethodElement method)
        {
            /// <summary>The method's implementation node (Scope); null when it has none.</summary>
            public ParseTree.MethodDeclaration CodeContext { get { return method.Scope; } }
        }

        extension(ParseTree.MethodDeclaration node)
        {
            /// <summary>The first token of the implementation (the one its start point is read from).</summary>
            public BranoMex.Prirara.TokenWrapper.TokenItem StartToken
            {
                get
                {
                    ParseTree.SyntaxNode first = node;
                    while (first.GetFirstChild() != null)
                        first = first.GetFirstChild();
                    return first.Token;
                }
            }
        }

        extension(ParseTree.DeclarationList body)
        {
            /// <summary>The body's "begin" keyword node (BeginBlock).</summary>
            public ParseTree.SyntaxNode BeginNode { get { return body.BeginBlock; } }
        }

        extension(CodeCompletion.CodeCompletionProvider)
        {
            /// <summary>The documentation text written before a source method; empty for one read from an assembly, as GetDocumentation gives a field's.</summary>
            public static string GetDocForCodeElement(CoreModel.MethodSymbol method)
            {
                return method is CodeCompletion.SourceMember ? ((CodeCompletion.SourceMember)method).DocText : "";
            }
        }
    }
}
