// The buffer command's names for what 009's parse tree holds (BufferCommand's smart begin).
public static class BufferCommandJoins
{
    extension(ParseTree.ParseNode node)
    {
        /// <summary>
        /// The operator that joins the node's parts: for a designator ("a.b"), the token of its
        /// first member access ("." or ":"); default when it has none or is no designator.
        /// </summary>
        public Tokens.TokenKind Operator
        {
            get
            {
                if (node is ParseTree.Designator)
                    foreach (ParseTree.SyntaxNode part in node)
                        if (part.NodeType == ParseTree.MessageCode.MemberAccess) return part.Token.Kind;
                return default(Tokens.TokenKind);
            }
        }
    }
}
