using Compiler;
using Metadata;
using Xunit;

public class CompilerMessageTests
{
    [Fact]
    public void ErrorShowsFileRangeCodeAndResourceText()
    {
        var error = new ErrorMessage(OpCode.NamespaceExpected);
        error.SetSource("a.pas", 10, 3, 5);
        Assert.Equal("[msgStringError] a.pas (3:5): ecNamespaceExpected", error.MessageToString());
        error.SetPosition(14, 3, 9);
        Assert.EndsWith("a.pas (3:5-3:9): ecNamespaceExpected", error.MessageToString());
        Assert.StartsWith("PE", error.Code());
        Assert.True(error.IsError());

        var copy = (ErrorMessage)error.Clone();
        Assert.Equal(OpCode.NamespaceExpected, copy.ErrorCode);
        Assert.Equal(error.MessageToString(), copy.MessageToString());
    }

    [Fact]
    public void AspectErrorsAndWarningsKeepTheirOwnCodes()
    {
        var aspect = new ErrorMessage(OpCode.AspectError) { Text = "from the aspect" };
        Assert.Equal("ASPE", aspect.Code());
        Assert.Equal("from the aspect", aspect.ShortMessageToString());

        var warning = new CompilerWarning();
        Assert.False(warning.IsError());
        Assert.Equal(MessageKind.Warning, warning.MessageType);
        Assert.StartsWith("PW", warning.Code());
    }
}
