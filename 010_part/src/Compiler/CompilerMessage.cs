/*
 * Base for compiler messages. It holds the text and two location records, a SourceInfo and a
 * CoreModel.SourcePosition. SetSource writes the start into both, SetPosition writes the end only
 * into SourceInfo, and reading SourceInfo copies the position back into it whenever the position
 * names a file. Subclasses supply the kind, code, label, short text and cloning, which
 * MessageToString combines.
 */
namespace Compiler;

using System.Runtime.CompilerServices;
using Build;

public abstract class CompilerMessage
{
    #region Fields

    protected internal string text;
    protected internal SourceInfo sourceInfo;
    /// <summary>
    /// Readonly and created with the message, so Assign copies into this instance instead of
    /// replacing it.
    /// </summary>
    private readonly CoreModel.SourcePosition position = new CoreModel.SourcePosition();

    // internal use only
    protected CompilerMessage()
    {
        this.sourceInfo = new SourceInfo();
    }
    #endregion

    #region Properties
    public abstract MessageKind MessageType { get; }

    /// <summary>
    /// With a range the result looks like "[label] a.pas (3:5-3:9): short text", and without one
    /// like "[label] a.pas (3:5): short text", where label is ErrorType().
    /// </summary>
    public virtual string MessageToString()
    {
        if (this.SourceInfo.HasRange)
        {
            return "[" + this.ErrorType() + "] " + this.SourceInfo.FileName +
              " (" + this.SourceInfo.StartLine + ":" + this.SourceInfo.StartColumn + "-" +
              this.SourceInfo.EndLine + ":" + this.SourceInfo.EndColumn + "): " +
              this.ShortMessageToString();
        }
        else
        {
            return "[" + this.ErrorType() + "] " + this.SourceInfo.FileName +
              " (" + this.SourceInfo.StartLine + ":" + this.SourceInfo.StartColumn + "): " +
              this.ShortMessageToString();
        }
    }

    /// <summary>
    /// Sets only the start (of Position too, which SourceInfo shows); SetPosition sets the end.
    /// </summary>
    public void SetSource(string file, int offset, int line, int column)
    {
        this.sourceInfo.FileName = this.position.File = file;
        this.sourceInfo.StartOffset = this.position.StartOffset = offset;
        this.sourceInfo.StartLine = this.position.Line = line;
        this.sourceInfo.StartColumn = this.position.Column = column;
    }

    public void SetPosition(int offset, int line, int column)
    {
        this.sourceInfo.EndOffset = offset;
        this.sourceInfo.EndLine = line;
        this.sourceInfo.EndColumn = column;
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            this.text = value;
        }
    }

    /// <summary>
    /// The place the compiler reports the message at (CompilerProject.SetMessageTokPos sets it);
    /// once it names a file, SourceInfo shows it.
    /// </summary>
    public CoreModel.SourcePosition Position
    {
        get
        {
            return this.position;
        }
    }

    public SourceInfo SourceInfo
    {
        get
        {
            // Position takes precedence over sourceInfo once it names a file. The end is copied
            // only when position.EndLine > 0, so an end set through SetPosition survives a
            // position that has none. EndOffset is never copied from the position.
            if (this.position.File != null)
            {
                this.sourceInfo.FileName = this.position.File;
                this.sourceInfo.StartOffset = this.position.StartOffset;
                this.sourceInfo.StartLine = this.position.Line;
                this.sourceInfo.StartColumn = this.position.Column;
                if (this.position.EndLine > 0)
                {
                    this.sourceInfo.EndLine = this.position.EndLine;
                    this.sourceInfo.EndColumn = this.position.EndColumn;
                }
            }
            return this.sourceInfo;
        }
    }

    public abstract string ShortMessageToString();
    public abstract string ErrorType();
    /// <summary>
    /// Reading other.SourceInfo first syncs other's position into it, so the copied location is the
    /// one other would report.
    /// </summary>
    public virtual void Assign(CompilerMessage other)
    {
        this.SourceInfo.Assign(other.SourceInfo);
        this.position.Assign(other.position);
        this.Text = other.Text;
    }
    public abstract bool IsError();
    public abstract string Code();
    public abstract CompilerMessage Clone();
    #endregion
}
