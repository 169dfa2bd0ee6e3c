namespace BranoMex.Prirara.Project
{
  using System;

  /// <summary>
  /// Text helpers of the project model.
  /// </summary>
  public static class StringUtils
  {
    /// <summary>
    /// Brings a stored value to the form the defaults are registered in (their ToString text):
    /// boolean text of any case becomes "True" or "False"; other text is returned as it is.
    /// </summary>
    public static string Normalize(string value)
    {
      bool flag;
      if (value != null && bool.TryParse(value, out flag))
      {
        return flag.ToString();
      }
      return value;
    }
  }
}
