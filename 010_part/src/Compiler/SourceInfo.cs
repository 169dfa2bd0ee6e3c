namespace Compiler;

/// <summary>
/// Where a compiler message points: the file, and the start and (when set) end of the text, each as
/// offset, line and column.
/// </summary>
public class SourceInfo
{
    public string FileName;
    public int StartOffset;
    public int StartLine;
    public int StartColumn;
    public int EndOffset;
    public int EndLine;
    public int EndColumn;

    /// <summary>
    /// Whether an end has been set (CompilerMessage.SetPosition).
    /// </summary>
    public bool HasRange
    {
        get { return this.EndLine > 0; }
    }

    public void Assign(SourceInfo other)
    {
        this.FileName = other.FileName;
        this.StartOffset = other.StartOffset;
        this.StartLine = other.StartLine;
        this.StartColumn = other.StartColumn;
        this.EndOffset = other.EndOffset;
        this.EndLine = other.EndLine;
        this.EndColumn = other.EndColumn;
    }
}

/// <summary>
/// The kind of a compiler message.
/// </summary>
public enum MessageKind
{
    Error,
    Warning,
    Hint,
    Message
}
