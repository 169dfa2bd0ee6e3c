namespace BuildNotifier
{
  /// <summary>
  /// The view filter's name for the input dialog (InputBox.Show: caption, prompt, default): the
  /// answer typed, or the default when cancelled.
  /// </summary>
  partial class GenericInputForm
  {
    public static string Show(string caption, string text, string defaultName)
    {
      return ShowInputDialog(caption, text, defaultName);
    }
  }
}
