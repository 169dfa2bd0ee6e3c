using System.Collections.Generic;
using Tokens;
using Xunit;

public class EngineTests
{
    [Fact]
    public void ConditionalDirectivesChooseTheBranchAndUnclosedIfIsReported()
    {
        var engine = new CoreModel.Engine();
        var events = new List<EngineEventKind>();
        engine.EventRaised += (sender, kind, text) => events.Add(kind);
        engine.Defines = new List<string> { "DEBUG" };
        engine.Source = "{$IFDEF DEBUG} a {$ELSE} b {$ENDIF} {$DEFINE X}{$IFNDEF X} c {$ELSE} d {$IFDEF Y} e";
        var read = new List<string>();
        engine.Start();
        while (engine.Token != TokenKind.EndOfFile)
        {
            read.Add(engine.TokenText);
            engine.Next();
        }
        Assert.Equal(new[] { "a", "d" }, read);
        Assert.True(engine.IsDefined("x"));
        Assert.Equal(new List<EngineEventKind> { EngineEventKind.MissingEndIf }, events);
    }

    [Fact]
    public void SymbolsAreDefinedFromTheirDirectiveOnAndPeekDoesNotMoveTheReader()
    {
        var engine = new CoreModel.Engine();
        engine.Source = "a {$DEFINE X} b {$UNDEF X} c";
        engine.Start();
        Assert.Equal(TokenKind.Identifier, engine.Peek());
        Assert.Equal("a", engine.Text);
        Assert.False(engine.IsDefined("x"));
        while (engine.Token != TokenKind.EndOfFile)
            engine.Next();
        Assert.False(engine.IsDefined(0, "x"));
        Assert.True(engine.IsDefined(engine.Source.IndexOf("b"), "x"));
        Assert.False(engine.IsDefined(engine.Source.IndexOf("c"), "x"));
    }
}
