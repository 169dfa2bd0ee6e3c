namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A type declaration's header as the editor (012 BufferUtil, ClassDeclarationNode) reads it to
    /// put a where clause after it: the end of the ancestor list (its closing parenthesis) and the
    /// type keyword (class, record, interface).
    /// </summary>
    public interface IClassDeclarationHeader
    {
        SyntaxNode Ancestors { get; }
        SyntaxNode TypeKeyword { get; }
    }

    public partial class Scope : IClassDeclarationHeader
    {
        /// <summary>The ancestor list's closing parenthesis; null when the header names no ancestors.</summary>
        SyntaxNode IClassDeclarationHeader.Ancestors
        {
            get
            {
                if (ancestors.Count == 0)
                    return null;
                foreach (SyntaxNode child in Children)
                    if (child is ParenthesisNode && child.Token != null && child.Token.Kind == TokenKind.CloseParen)
                        return child;
                return null;
            }
        }

        /// <summary>The type keyword node (the first keyword node that holds the keyword the declaration was parsed by).</summary>
        SyntaxNode IClassDeclarationHeader.TypeKeyword
        {
            get
            {
                foreach (SyntaxNode child in Children)
                    if (child is KeywordNode && child.Token != null && child.Token.Kind == keyword)
                        return child;
                return null;
            }
        }
    }
}
