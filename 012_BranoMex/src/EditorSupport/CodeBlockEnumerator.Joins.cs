namespace EditorSupport {
    /// <summary>
    /// The model's names CodeBlockEnumerator reads on the background file's tree, where a directive
    /// stands as a b.DirectiveBlock over its b.DirectiveToken: ᆔ the kind of the node's token
    /// (Token.Kind), ቍ the node's banner (a directive's argument, which begins with the code block's
    /// cookie), ޚ the node's token (Token) and ቐ the directive that closes the block (EndNode).
    /// </summary>
    public static class CodeBlockEnumeratorJoins {
        extension(global::b.SyntaxNode node) {
            public global::Tokens.TokenKind ᆔ { get { return node.Token.Kind; } }

            public string ቍ { get { return node.Banner; } }

            public global::BranoMex.Prirara.TokenWrapper.TokenItem ޚ { get { return node.Token; } }
        }

        extension(global::b.DirectiveToken token) {
            public global::b.SyntaxNode ቐ { get { return token.EndNode; } }
        }
    }
}
