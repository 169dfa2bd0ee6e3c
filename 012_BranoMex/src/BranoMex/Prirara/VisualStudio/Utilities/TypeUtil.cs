namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>
  /// The code model's name helpers: GetFullName is a type as the user reads it (the compiler's
  /// display name, a type reference element's AsString and an attribute's name), GetNameText the
  /// form two names of one type compare in (as NameUtil.Normalize: the language ignores case).
  /// </summary>
  public static class TypeUtil
  {
    public static string GetFullName(CoreModel.TypeReference type)
    {
      return CoreModel.Helpers.GetDisplayTypeName(type);
    }

    public static string GetNameText(string name)
    {
      return NameUtil.Normalize(name);
    }
  }
}
