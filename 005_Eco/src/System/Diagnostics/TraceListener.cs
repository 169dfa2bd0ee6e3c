namespace System.Diagnostics
{
  /// <summary> Base class for listeners receiving trace output. </summary>
  public abstract class TraceListener
  {
    /// <summary> Constructor </summary>
    protected TraceListener()
    { }

    /// <summary> Writes a message. </summary>
    /// <param name="message"> the message </param>
    public abstract void Write(string message);

    /// <summary> Writes a message followed by a line terminator. </summary>
    /// <param name="message"> the message </param>
    public abstract void WriteLine(string message);

    /// <summary> Closes the listener. </summary>
    public virtual void Close()
    { }

    /// <summary> Flushes the output. </summary>
    public virtual void Flush()
    { }

    /// <summary> Writes an object. </summary>
    /// <param name="o"> the object </param>
    public virtual void Write(object o)
    { }

    /// <summary> Writes an object in a category. </summary>
    /// <param name="o"> the object </param>
    /// <param name="category"> the category </param>
    public virtual void Write(object o, string category)
    { }

    /// <summary> Writes a message in a category. </summary>
    /// <param name="message"> the message </param>
    /// <param name="category"> the category </param>
    public virtual void Write(string message, string category)
    { }

    /// <summary> Writes an object followed by a line terminator. </summary>
    /// <param name="o"> the object </param>
    public virtual void WriteLine(object o)
    { }

    /// <summary> Writes an object in a category followed by a line terminator. </summary>
    /// <param name="o"> the object </param>
    /// <param name="category"> the category </param>
    public virtual void WriteLine(object o, string category)
    { }

    /// <summary> Writes a message in a category followed by a line terminator. </summary>
    /// <param name="message"> the message </param>
    /// <param name="category"> the category </param>
    public virtual void WriteLine(string message, string category)
    { }
  }
}
