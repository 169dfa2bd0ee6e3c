using System.Collections.Generic;

/// <summary>
/// Token kinds of the watch expression language.
/// </summary>
internal enum TokenKind
{
    EndOfFile,
    Identifier,
    IntegerLiteral,
    HexLiteral,
    BinaryLiteral,
    FloatLiteral,
    StringLiteral,
    CharLiteral,
    Plus,
    Minus,
    Asterisk,
    Slash,
    Equal,
    NotEqual,
    Less,
    LessOrEqual,
    Greater,
    GreaterOrEqual,
    OpenParen,
    CloseParen,
    OpenBracket,
    CloseBracket,
    Dot,
    QuestionDot,
    Comma,
    And,
    Or,
    Xor,
    Not,
    Div,
    Mod,
    Shl,
    Shr,
    In,
    Is,
    As,
    Nil,
    True,
    False,
    Self,
    Inherited,
    Result
}

/// <summary>
/// Scanner for one Pascal-style expression. Start reads the first token, Next moves on; Token,
/// TokenText (the source text) and TokenValue (identifiers normalised, literals as written) describe
/// the current one. SaveState and RestoreState allow a one-step look-ahead.
/// </summary>
internal class Tokenizer
{
    private static readonly Dictionary<string, TokenKind> keywords = new Dictionary<string, TokenKind>
    {
        { "AND", TokenKind.And }, { "OR", TokenKind.Or }, { "XOR", TokenKind.Xor }, { "NOT", TokenKind.Not },
        { "DIV", TokenKind.Div }, { "MOD", TokenKind.Mod }, { "SHL", TokenKind.Shl }, { "SHR", TokenKind.Shr },
        { "IN", TokenKind.In }, { "IS", TokenKind.Is }, { "AS", TokenKind.As }, { "NIL", TokenKind.Nil },
        { "TRUE", TokenKind.True }, { "FALSE", TokenKind.False }, { "SELF", TokenKind.Self },
        { "INHERITED", TokenKind.Inherited }, { "RESULT", TokenKind.Result }
    };

    private int position;
    private int savedPosition;
    private TokenKind savedToken;
    private string savedText;

    /// <summary>When set, an unterminated string literal is a syntax error.</summary>
    public bool Strict { get; set; }
    public string Source { get; set; }
    public string FileName { get; set; }
    public TokenKind Token { get; private set; }
    public string TokenText { get; private set; }

    public string TokenValue
    {
        get { return Token == TokenKind.Identifier ? EvaluatorUtils.NormalizeIdentifier(TokenText) : TokenText; }
    }

    public void Start()
    {
        position = 0;
        Next();
    }

    public void SaveState()
    {
        savedPosition = position;
        savedToken = Token;
        savedText = TokenText;
    }

    public void RestoreState()
    {
        position = savedPosition;
        Token = savedToken;
        TokenText = savedText;
    }

    public void Next()
    {
        string source = Source ?? "";
        while (position < source.Length && char.IsWhiteSpace(source[position]))
            position++;
        int start = position;
        if (position >= source.Length) {
            Set(TokenKind.EndOfFile, start);
            return;
        }
        char ch = source[position++];
        if (char.IsLetter(ch) || ch == '_' || (ch == '&' && position < source.Length && IsIdentifierPart(source[position]))) {
            while (position < source.Length && IsIdentifierPart(source[position]))
                position++;
            TokenKind keyword;
            if (ch != '&' && keywords.TryGetValue(source.Substring(start, position - start).ToUpperInvariant(), out keyword))
                Set(keyword, start);
            else
                Set(TokenKind.Identifier, start);
            return;
        }
        if (char.IsDigit(ch)) {
            TokenKind kind = TokenKind.IntegerLiteral;
            while (position < source.Length && char.IsDigit(source[position]))
                position++;
            if (position + 1 < source.Length && source[position] == '.' && char.IsDigit(source[position + 1])) {
                kind = TokenKind.FloatLiteral;
                position++;
                while (position < source.Length && char.IsDigit(source[position]))
                    position++;
            }
            if (position < source.Length && (source[position] == 'e' || source[position] == 'E')) {
                int exponent = position + 1;
                if (exponent < source.Length && (source[exponent] == '+' || source[exponent] == '-'))
                    exponent++;
                if (exponent < source.Length && char.IsDigit(source[exponent])) {
                    kind = TokenKind.FloatLiteral;
                    position = exponent;
                    while (position < source.Length && char.IsDigit(source[position]))
                        position++;
                }
            }
            Set(kind, start);
            return;
        }
        switch (ch) {
            case '$':
                while (position < source.Length && System.Uri.IsHexDigit(source[position]))
                    position++;
                Set(TokenKind.HexLiteral, start);
                return;
            case '%':
                while (position < source.Length && (source[position] == '0' || source[position] == '1'))
                    position++;
                Set(TokenKind.BinaryLiteral, start);
                return;
            case '#':
                if (position < source.Length && source[position] == '$')
                    position++;
                while (position < source.Length && System.Uri.IsHexDigit(source[position]))
                    position++;
                Set(TokenKind.CharLiteral, start);
                return;
            case '\'':
                // A doubled quote inside the literal stands for one quote and does not end it.
                while (true) {
                    while (position < source.Length && source[position] != '\'')
                        position++;
                    if (position >= source.Length) {
                        if (Strict)
                            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
                        break;
                    }
                    position++;
                    if (position >= source.Length || source[position] != '\'')
                        break;
                    position++;
                }
                Set(TokenKind.StringLiteral, start);
                return;
            case '+': Set(TokenKind.Plus, start); return;
            case '-': Set(TokenKind.Minus, start); return;
            case '*': Set(TokenKind.Asterisk, start); return;
            case '/': Set(TokenKind.Slash, start); return;
            case '=': Set(TokenKind.Equal, start); return;
            case '(': Set(TokenKind.OpenParen, start); return;
            case ')': Set(TokenKind.CloseParen, start); return;
            case '[': Set(TokenKind.OpenBracket, start); return;
            case ']': Set(TokenKind.CloseBracket, start); return;
            case '.': Set(TokenKind.Dot, start); return;
            case ',': Set(TokenKind.Comma, start); return;
            case '<':
                if (Follows('>')) Set(TokenKind.NotEqual, start);
                else if (Follows('=')) Set(TokenKind.LessOrEqual, start);
                else Set(TokenKind.Less, start);
                return;
            case '>':
                Set(Follows('=') ? TokenKind.GreaterOrEqual : TokenKind.Greater, start);
                return;
            case '?':
                if (Follows('.')) {
                    Set(TokenKind.QuestionDot, start);
                    return;
                }
                break;
        }
        throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
    }

    private bool Follows(char expected)
    {
        if (position < Source.Length && Source[position] == expected) {
            position++;
            return true;
        }
        return false;
    }

    private static bool IsIdentifierPart(char ch)
    {
        return char.IsLetterOrDigit(ch) || ch == '_';
    }

    private void Set(TokenKind kind, int start)
    {
        Token = kind;
        TokenText = (Source ?? "").Substring(start, position - start);
    }
}
