namespace System.Diagnostics
{
  /// <summary> Simple switch holding an enabled state. </summary>
  public class BooleanSwitch
  {
    /// <summary>
    /// The constructors ignore their arguments, so every switch starts disabled until Enabled is
    /// set.
    /// </summary>
    private bool m_Enabled;

    /// <summary> Creates a switch </summary>
    /// <param name="displayName"> name of the switch </param>
    /// <param name="description"> description of the switch </param>
    public BooleanSwitch(string displayName, string description)
    { }

    /// <summary> Creates a switch </summary>
    /// <param name="displayName"> name of the switch </param>
    /// <param name="description"> description of the switch </param>
    /// <param name="defaultSwitchValue"> default value of the switch </param>
    public BooleanSwitch(string displayName, string description, string defaultSwitchValue)
    { }

    /// <summary> Gets or sets whether the switch is enabled. </summary>
    public bool Enabled
    {
      // This is a plain field with no notification, so changes reach only code that reads Enabled
      // later.
      get { return m_Enabled; }
      set { m_Enabled = value; }
    }
  }
}
