namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>
  /// The editing code's names for the name helpers of the code model and the compiler: Normalize
  /// is the form names are compared and looked up in (009's TextHelper.Normalize: trimmed, lower
  /// case), DisplayName a type as the user reads it (the compiler's Helpers.GetDisplayTypeName).
  /// </summary>
  public static class NameUtil
  {
    public static string Normalize(string name)
    {
      return global::Utilities.TextHelper.Normalize(name);
    }

    /// <summary>ProjectInfo's name for Normalize (NameUtils.NormalizeName).</summary>
    public static string NormalizeName(string name)
    {
      return Normalize(name);
    }

    public static string DisplayName(CoreModel.TypeReference type)
    {
      return CoreModel.Helpers.GetDisplayTypeName(type);
    }
  }
}
