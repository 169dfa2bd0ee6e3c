using System.Collections.Generic;

/// <summary>
/// Token kinds of the watch expression language, as the parser (ParsedExpression) reads them.
/// Tokenizer maps the kinds of the language's scanner (Tokens.TokenKind, part 010) onto these.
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
    Result,
    /// <summary>A token the expression language has no kind for; the parser reports a syntax error.</summary>
    Invalid
}

/// <summary>
/// Reads one expression through the language's scanner (Scanning.Scanner of part 010). Start
/// scans it, Next moves on; Token, TokenText (the source text) and TokenValue (identifiers
/// normalised, literals as written) describe the current token. SaveState and RestoreState allow
/// a one-step look-ahead. A token the expression language has no kind for (";", "^", "begin", an
/// unknown character, an unterminated string) comes as Invalid, which the parser rejects.
/// </summary>
internal class Tokenizer
{
    private struct Item
    {
        public TokenKind Kind;
        public string Text;
    }

    private readonly Scanning.Scanner scanner = new Scanning.Scanner();
    private readonly List<Item> items = new List<Item>();
    private int index;
    private int savedIndex;
    // Where the previous token ends, to tell "?." and "%101" from "? ." and "% 101".
    private int endLine;
    private int endColumn;

    /// <summary>
    /// When set, an Invalid token anywhere in the source is a syntax error at once in Start.
    /// </summary>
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
        items.Clear();
        // Bad text comes back as an Invalid token; "%" must, to be joined into a binary literal.
        scanner.RaiseErrors = false;
        scanner.Source = Source;
        scanner.FileName = FileName;
        scanner.Start();
        while (true) {
            Read();
            if (scanner.Token == Tokens.TokenKind.EndOfFile)
                break;
            scanner.Next();
        }
        if (Strict && items.Exists(item => item.Kind == TokenKind.Invalid))
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEESyntaxError);
        index = -1;
        Next();
    }

    public void SaveState()
    {
        savedIndex = index;
    }

    public void RestoreState()
    {
        index = savedIndex;
        Token = items[index].Kind;
        TokenText = items[index].Text;
    }

    public void Next()
    {
        if (index < items.Count - 1)
            index++;
        Token = items[index].Kind;
        TokenText = items[index].Text;
    }

    private void Read()
    {
        string text = scanner.TokenText;
        int last = items.Count - 1;
        bool adjacent = last >= 0 && scanner.StartLine == endLine && scanner.StartColumn == endColumn;
        endLine = scanner.EndLine;
        endColumn = scanner.EndColumn;
        // "?." is one token here; the scanner returns "?" and "." apart.
        if (scanner.Token == Tokens.TokenKind.Dot && adjacent && items[last].Kind == TokenKind.Invalid && items[last].Text == "?") {
            items[last] = new Item { Kind = TokenKind.QuestionDot, Text = "?." };
            return;
        }
        // The scanner has no %binary literal (noted in tools/010-coordination.md): it returns "%"
        // as a bad character and the digits as a number, which are joined here.
        if (scanner.Token == Tokens.TokenKind.Number && adjacent && items[last].Kind == TokenKind.Invalid && items[last].Text == "%"
            && text.Trim('0', '1') == "") {
            items[last] = new Item { Kind = TokenKind.BinaryLiteral, Text = "%" + text };
            return;
        }
        items.Add(new Item { Kind = Map(scanner.Token, scanner.SpecialToken, text), Text = text });
    }

    private static TokenKind Map(Tokens.TokenKind token, Tokens.TokenKind special, string text)
    {
        TokenKind kind;
        switch (token) {
            case Tokens.TokenKind.EndOfFile: kind = TokenKind.EndOfFile; break;
            case Tokens.TokenKind.Identifier:
                // true, false, self and result are soft keywords to the scanner.
                switch (special) {
                    case Tokens.TokenKind.True: kind = TokenKind.True; break;
                    case Tokens.TokenKind.False: kind = TokenKind.False; break;
                    case Tokens.TokenKind.Self: kind = TokenKind.Self; break;
                    case Tokens.TokenKind.Result: kind = TokenKind.Result; break;
                    default: kind = TokenKind.Identifier; break;
                }
                break;
            case Tokens.TokenKind.Number:
                if (text.StartsWith("$"))
                    kind = TokenKind.HexLiteral;
                else
                    kind = TokenKind.IntegerLiteral;
                break;
            case Tokens.TokenKind.RealLiteral: kind = TokenKind.FloatLiteral; break;
            case Tokens.TokenKind.StringLiteral: kind = TokenKind.StringLiteral; break;
            case Tokens.TokenKind.CharLiteral: kind = TokenKind.CharLiteral; break;
            case Tokens.TokenKind.Plus: kind = TokenKind.Plus; break;
            case Tokens.TokenKind.Minus: kind = TokenKind.Minus; break;
            case Tokens.TokenKind.Asterisk: kind = TokenKind.Asterisk; break;
            case Tokens.TokenKind.Slash: kind = TokenKind.Slash; break;
            case Tokens.TokenKind.Equal: kind = TokenKind.Equal; break;
            case Tokens.TokenKind.NotEqual: kind = TokenKind.NotEqual; break;
            case Tokens.TokenKind.LessThan: kind = TokenKind.Less; break;
            case Tokens.TokenKind.LessOrEqual: kind = TokenKind.LessOrEqual; break;
            case Tokens.TokenKind.GreaterThan: kind = TokenKind.Greater; break;
            case Tokens.TokenKind.GreaterOrEqual: kind = TokenKind.GreaterOrEqual; break;
            case Tokens.TokenKind.OpenParen: kind = TokenKind.OpenParen; break;
            case Tokens.TokenKind.CloseParen: kind = TokenKind.CloseParen; break;
            case Tokens.TokenKind.OpenBracket: kind = TokenKind.OpenBracket; break;
            case Tokens.TokenKind.CloseBracket: kind = TokenKind.CloseBracket; break;
            case Tokens.TokenKind.Dot: kind = TokenKind.Dot; break;
            case Tokens.TokenKind.Comma: kind = TokenKind.Comma; break;
            case Tokens.TokenKind.And: kind = TokenKind.And; break;
            case Tokens.TokenKind.Or: kind = TokenKind.Or; break;
            case Tokens.TokenKind.Xor: kind = TokenKind.Xor; break;
            case Tokens.TokenKind.Not: kind = TokenKind.Not; break;
            case Tokens.TokenKind.Div: kind = TokenKind.Div; break;
            case Tokens.TokenKind.Mod: kind = TokenKind.Mod; break;
            case Tokens.TokenKind.Shl: kind = TokenKind.Shl; break;
            case Tokens.TokenKind.Shr: kind = TokenKind.Shr; break;
            case Tokens.TokenKind.In: kind = TokenKind.In; break;
            case Tokens.TokenKind.Is: kind = TokenKind.Is; break;
            case Tokens.TokenKind.As: kind = TokenKind.As; break;
            case Tokens.TokenKind.Nil: kind = TokenKind.Nil; break;
            case Tokens.TokenKind.Inherited: kind = TokenKind.Inherited; break;
            default: kind = TokenKind.Invalid; break;
        }
        return kind;
    }
}
