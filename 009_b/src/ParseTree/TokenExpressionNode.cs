namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// Tokens the parser read where it knows no construct (a skipped span up to a stop token),
    /// kept together as one expression node: SyntaxNode.ParseToken adds each token to the last
    /// such node, or starts one (ExpressionNode to ParseToken; the compiler's CoreModel.ExpressionNode is
    /// another class).
    /// </summary>
    public sealed class TokenExpressionNode : SyntaxNode
    {
        public TokenExpressionNode(TokenList parser, TokenItem token) : base(parser, token)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Expression; }
        }
    }
}
