namespace BranoMex.Prirara.VisualStudio.Language
{
  /// <summary>
  /// The editor views' registry: the code window manager whose view has the focus (a view filter
  /// sets it on focus and clears it when its window closes; the manager clears it when it goes).
  /// </summary>
  public partial class ViewRegistry
  {
    public static CodeWindowManager ActiveManager { get; set; }
  }
}
