using System;
using System.Collections.Generic;
using Xunit;

// InternalLog is process-wide: no other test may log while this one has it enabled.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RecordingSink : Core.ILogSink
{
    public static readonly List<string> Lines = new List<string>();
    public void Write(string format, object[] args) { Lines.Add(string.Format(format, args)); }
    public void WriteVerbose(string format, object[] args) { Lines.Add("verbose " + string.Format(format, args)); }
    public void LogException(string message, Exception exception) { Lines.Add("exception " + message); }
    public void LogWarning(string category, string message) { Lines.Add(category + ": " + message); }
    public void LogInfo(string category, string message) { }
    public void LogDebug(string message) { Lines.Add("debug " + message); }
    public void LogBytes(string message, byte[] data) { }
}

public class InternalLogTests
{
    [Fact]
    public void SinkNamedInTheEnvironmentGetsTheLogOnceEnabled()
    {
        Compiler.InternalLog.Dump("before");
        Compiler.InternalLog.Enabled = true;
        Compiler.InternalLog.Write("{0}+{1}", 1, 2);
        Compiler.InternalLog.WriteFormatted("{0}", "x");
        Compiler.InternalLog.Log("Parser", "slow");
        Compiler.InternalLog.Enabled = false;
        Assert.Equal(new[] { "1+2", "verbose x", "Parser: slow" }, RecordingSink.Lines);
    }
}
