namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>The single-file generator's name for ProjItemId: the item the generator runs on.</summary>
  public partial class GeneratorServiceProvider2005
  {
    public uint ProjectItemId
    {
      get { return ProjItemId; }
      set { ProjItemId = value; }
    }
  }
}
