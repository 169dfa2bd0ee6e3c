namespace Eco.Logging
{
  /// <summary>
  /// <para>Container for the arguments of a trace log event raised in Eco.</para>
  /// </summary>
  public class TraceEventArgs
  {
    private string m_Message;
    private string m_Category;

    /// <summary>
    /// Separate from EcoTraceCategories.Separator. ToString always uses "| ", so the category
    /// "Eco.Sql" with the message "x" gives "Eco.Sql| x".
    /// </summary>
    private static string c_Separator = "| ";

    /// <summary> Constructor taking assignment of all properties. </summary>
    /// <param name="message"> the string sent for tracing </param>
    /// <param name="category"> the tracing category </param>
    public TraceEventArgs(string message, string category)
    {
      m_Message = message;
      m_Category = category;
    }

    /// <summary> Gets the string just sent for tracing </summary>
    public string Message
    {
      get { return m_Message; }
    }

    /// <summary> Gets the category of the trace. </summary>
    /// <remarks> This is not the same as the listener category. </remarks>
    public string Category
    {
      get { return m_Category; }
    }

    /// <summary> Produce a textual representation of the trace log event, consisting of category and the message. </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // A null Category or Message becomes empty text in the concatenation, not an exception.
      return Category + c_Separator + Message;
    }
  }
}
