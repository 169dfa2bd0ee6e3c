namespace BranoMex.Prirara.VisualStudio.Language
{
  /// <summary>
  /// The registry instance the editor's views share: a code window manager registers it when it
  /// sets up its window (RegisterDefaultFunctions), closing the miscellaneous-files project drops
  /// it, and a change of the project's defines clears what its views have looked up.
  /// </summary>
  public partial class ViewRegistry
  {
    public static ViewRegistry Instance { get; set; }

    /// <summary>Registers the shared instance once; a later window keeps the one already there.</summary>
    public static void RegisterDefaultFunctions()
    {
      if (Instance == null)
        Instance = new ViewRegistry();
    }

    /// <summary>
    /// Drops the symbols looked up in the focused view: its editor is parsed again, so its
    /// lookups are made anew against the active code.
    /// </summary>
    public void ClearSymbolCache()
    {
      if (ActiveManager != null)
        ActiveManager.ScheduleRefresh();
    }
  }
}
