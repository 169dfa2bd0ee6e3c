namespace App.Interop
{
  /// <summary>
  /// The state of the code window's toggle-option command (cmdToggleOption): the view filter's
  /// QueryStatus shows the command latched while Enabled is set.
  /// </summary>
  public static class OptionState
  {
    public static bool Enabled;
  }
}
