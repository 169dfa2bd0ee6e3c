using System.Linq;
using BranoMex.Prirara.TokenWrapper;
using Scanning;
using Tokens;
using Xunit;

public class TokenizerTests
{
    static TokenItem[] Significant(TokenItemCollection items)
    {
        return items.Where(t => t.Kind != TokenKind.Whitespace && t.Kind != TokenKind.NewLine).ToArray();
    }

    [Fact]
    public void SourceIsSplitIntoTokensWithZeroBasedPositions()
    {
        var items = new Tokenizer().Tokenize("a.pas", "namespace Foo;\r\n  var s := 'it''s'#13 + x[1..$FF]; // done", false, false, true);
        var tokens = Significant(items);
        Assert.Equal(string.Join(" ", new[] { TokenKind.Namespace, TokenKind.Identifier, TokenKind.Semicolon, TokenKind.Var, TokenKind.Identifier, TokenKind.Assign,
            TokenKind.StringLiteral, TokenKind.Plus, TokenKind.Identifier, TokenKind.OpenBracket, TokenKind.Number, TokenKind.DotDot, TokenKind.Number,
            TokenKind.CloseBracket, TokenKind.Semicolon, TokenKind.Comment, TokenKind.EndOfFile }), string.Join(" ", tokens.Select(t => t.Kind)));
        TokenItem str = tokens[6];
        Assert.Equal("'it''s'#13", str.Text);
        Assert.Equal(1, str.StartLine);
        Assert.Equal(11, str.StartColumn);
        Assert.Equal(21, str.EndColumn);
        Assert.Equal(TokenType.String, str.Type);
        Assert.Contains(items, t => t.Kind == TokenKind.NewLine);
    }

    [Fact]
    public void SoftKeywordsAndDirectivesAreMarked()
    {
        var tokens = Significant(new Tokenizer().Tokenize("a.pas", "{$IFDEF DEBUG} sequence of &begin (* c *) /// doc", false, false, true));
        Assert.Equal(string.Join(" ", new[] { TokenKind.Directive, TokenKind.Sequence, TokenKind.Of, TokenKind.Identifier, TokenKind.Comment, TokenKind.DocComment, TokenKind.EndOfFile }), string.Join(" ", tokens.Select(t => t.Kind)));
        tokens = Significant(new Tokenizer().Tokenize("a.pas", "{$IFDEF DEBUG}", false, false, false));
        Assert.Equal(TokenKind.Comment, tokens[0].Kind);
    }

    [Fact]
    public void ExtensionsEnableCompoundAssignment()
    {
        Assert.Equal(TokenKind.PlusAssign, Significant(new Tokenizer().Tokenize("a.pas", "x += 1", true, false, true))[1].Kind);
        Assert.Equal(TokenKind.Plus, Significant(new Tokenizer().Tokenize("a.pas", "x += 1", false, false, true))[1].Kind);
    }

    [Fact]
    public void MalformedSourceStillYieldsTokensUnlessErrorsAreRaised()
    {
        var tokens = Significant(new Tokenizer().Tokenize("a.pas", "x := 'open\r\ny ~ { never closed", false, false, true));
        Assert.Equal(string.Join(" ", new[] { TokenKind.Identifier, TokenKind.Assign, TokenKind.Invalid, TokenKind.Identifier, TokenKind.Invalid, TokenKind.Invalid, TokenKind.EndOfFile }), string.Join(" ", tokens.Select(t => t.Kind)));

        var scanner = new Scanner { Source = "x := 'open" };
        scanner.Start();
        scanner.Next();
        Assert.Throws<ScannerException>(() => scanner.Next());
    }

    [Fact]
    public void EmptySourceEndsWithEndOfFile()
    {
        var list = new TokenList();
        list.Add(new TokenItem());
        new Tokenizer().Tokenize(list, "a.pas", "", false, false, true);
        Assert.Equal(2, list.Count);
        Assert.Equal(TokenKind.EndOfFile, list[1].Kind);
    }
}
