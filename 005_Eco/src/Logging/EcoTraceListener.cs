using System.Diagnostics;
using System;

namespace Eco.Logging
{
  /// <summary> Event handler which may be used for tracing the Ocl evaluations done in the Framework internally. </summary>
  /// <param name="sender"> the component sending the event </param>
  /// <param name="traceEventArgs"> the event args </param>
  public delegate void TraceLogHandler(object sender, TraceEventArgs traceEventArgs);

  /// <summary>
  /// <p>Listener which may be plugged in to the log facility for tracing all activities going on in Ocl, SQL, Regions,
  /// Validation, etc. Only messages of the Framework categories are passed on to the subscribers.</p>
  /// </summary>
  public class EcoListener : TraceListener
  {
    /// <summary> This variable keeps the count of how many times we have opened listening. </summary>
    private static int c_ListenerCount;

    /// <summary> If true, nothing will be sent out (as this object is closing down). </summary>
    private bool m_Closed = false;

    /// <summary> Constructor</summary>
    protected EcoListener()
    { }

    /// <summary> The singleton listener object. </summary>
    public static readonly EcoListener Singleton = new EcoListener();

    /// <summary> Start listening for EcoTrace output. </summary>
    public static void StartListening()
    {
      // The count is increased without locking. Two threads calling this at once can lose an
      // increment.
      c_ListenerCount++;
    }

    /// <summary> Determines if EcoListener listeners are present. </summary>
    private static bool EcoListenerPresent()
    {
      // Always false, and it is private and not called in this file.
      return false;
    }

    /// <summary> Stop listening for EcoTrace output. </summary>
    public static void StopListening()
    {
      // The count is reset to zero instead of decremented, so a single call cancels every earlier
      // StartListening.
      c_ListenerCount = 0;
    }

    /// <summary> Stop all listening for EcoTrace output. </summary>
    public static void StopAllListening()
    {
      // The count is set to 1 before StopListening, but StopListening resets it to zero whatever
      // it holds.
      c_ListenerCount = 1;
      StopListening();
    }

    /// <summary> Remove EcoTraceListener from default Trace listeners. </summary>
    public static void RemoveDefaultListener()
    {
    }


    /// <summary> Declaration of TraceLogHandler. </summary>
    public event TraceLogHandler OnTraceLog;

    /// <summary> For sending a message out. </summary>
    protected void DoTraceMessage(string message, string category)
    {
      // The delegate is read twice, so a handler removed between the check and the call on another
      // thread can lead to a null invocation.
      if (OnTraceLog != null)
        OnTraceLog(this, new TraceEventArgs(message, category));
    }

    /// <summary> Used for logging of messages, e.g. trace purposes. </summary>
    /// <param name="message"> the message to be output. </param>
    /// <param name="category"> The user defined name of a pool of messages, e.g. Eco.Ocl. All categories starting with "Eco." are considered "reserved" for instrumentation class Eco. </param>
    public override void Write(string message, string category)
    {
      // Only messages in the exact categories accepted by IsEcoCategory are forwarded; all other
      // categories are dropped silently, as is everything after Close.
      if (!m_Closed && EcoTraceCategories.IsEcoCategory(category))
        DoTraceMessage(message, category);
    }

    /// <summary> Used for logging of objects, e.g. trace purposes. </summary>
    /// <param name="o"> the obhect to output </param>
    /// <param name="category"> The user defined name of a pool of messages, e.g. Eco.Ocl. All categories starting with "Eco." are considered "reserved" for instrumentation class Eco. </param>
    public override void Write(object o, string category)
    {
      // A null object is dropped before ToString, so it never reaches the category filter.
      if (o == null) return;
      Write(o.ToString(), category);
    }

    /// <summary> Not used. </summary>
    /// <param name="message"> not used </param>
    public override void Write(string message)
    { }

    /// <summary> Not used. </summary>
    /// <param name="o"> not used </param>
    public override void Write(object o)
    { }

    /// <summary> Used for logging of messages, e.g. trace purposes. </summary>
    /// <param name="message"> the message to be output.</param>
    /// <param name="category"> the category of the tracing. </param>
    public override void WriteLine(string message, string category)
    {
      // The newline is added before filtering, so subscribers receive the message with the line
      // terminator included.
      string s = Environment.NewLine;
      Write(message + s, category);
    }

    /// <summary> Used for logging of objects, e.g. trace purposes.</summary>
    /// <param name="o"> the object to print out.</param>
    /// <param name="category"> the category of the tracing </param>
    public override void WriteLine(object o, string category)
    {
      // Null is dropped here too, so a null object never produces an empty line.
      if (o == null) return;
      WriteLine(o.ToString(), category);
    }

    /// <summary> Not used. </summary>
    /// <param name="message">not used </param>
    public override void WriteLine(string message)
    { }

    /// <summary> Not used. </summary>
    /// <param name="o"> not used </param>
    public override void WriteLine(object o)
    { }

    /// <summary> Used for logging of messages, e.g. trace purposes. </summary>
    /// <remarks>Closes this listener, preventing any further message sending to the listeners. </remarks>
    public override void Close()
    {
      // This only sets a flag. Subscribers stay attached, and Open re-enables delivery.
      m_Closed = true;
    }

    /// <summary> Opens this listener for messages, enabling message dispatch to the listeners. </summary>
    public virtual void Open()
    {
      m_Closed = false;
    }

    /// <summary> Flush the logging message buffers. </summary>
    public override void Flush()
    { }
  }
}
