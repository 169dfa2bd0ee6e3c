namespace BranoMex.Prirara.CodeModel
{
  using System.IO;

  /// <summary>
  /// The class name a VB-style designer gives a file (CodeModelVS keeps, in VB mode, the types
  /// whose name matches the file's): the file name without its folder and extension. A type's
  /// unqualified name maps to itself, so the two compare.
  /// </summary>
  public static class PriraraFileParser
  {
    public static string GetVBClassName(string fileName)
    {
      return string.IsNullOrEmpty(fileName) ? fileName : Path.GetFileNameWithoutExtension(fileName);
    }
  }
}
