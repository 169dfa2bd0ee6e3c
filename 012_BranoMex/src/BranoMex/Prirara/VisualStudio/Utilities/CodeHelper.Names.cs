namespace BranoMex.Prirara.VisualStudio.Utilities
{
  public static partial class CodeHelper
  {
    /// <summary>A dotted name as the code model keys it (upper case, no blanks or escapes), for FindType/GetTypes/GetSubNamespaces.</summary>
    public static string ParseName(string name)
    {
      return CoreModel.StringHelper.Clean(name);
    }
  }
}
