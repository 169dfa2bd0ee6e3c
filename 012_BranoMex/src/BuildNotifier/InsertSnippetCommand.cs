/*
 * Inserts a snippet into the target container between a Host.Load and a Host.Save. The text before
 * the first '|' names a method whose body is the rest; with nothing before the bar, the body goes
 * in as plain code, and without any bar the whole text becomes a field. If a step fails,
 * Host.Validate runs and the exception is rethrown.
 */
namespace BuildNotifier
{
  using System;
  using SyntaxTree;
  using BranoMex.Prirara.VisualStudio.Utilities;

  #region public class InsertSnippetCommand : SelectionFormBase
  public class InsertSnippetCommand : SelectionFormBase
  {
    #region Execute
    protected override void Execute()
    {
      Buffer.Host.Load();
      try {
        string text = Context.Text;
        int separator = text.IndexOf('|');
        if (separator >= 0) {
          string body = text.Substring(separator + 1);
          text = text.Substring(0, separator);
          Buffer.BeginInsert((ContainerNode)Context.Target);
          // "|x := 1" has an empty header, so its body is added as bare code; "Foo|body" adds
          // method Foo with that body.
          if (text == "") Buffer.AddCode(body, false, false); else Buffer.AddMethod(text, true, body, false, AccessLevel.None, false);
          Buffer.EndInsert(false);
        } else {
          Buffer.BeginInsert((ContainerNode)Context.Target);
          // The second argument is false only for text that begins with "class var", compared in
          // lower case; any other field text passes true.
          Buffer.AddField(text, !text.ToLower().StartsWith("class var"), AccessLevel.None, false);
          Buffer.EndInsert(false);
        }
        Buffer.Host.Save();
      } catch (Exception) {
        Buffer.Host.Validate();
        throw;
      }
    }
    #endregion

    #region Constructor
    public InsertSnippetCommand(BufferUtil buffer, EditContext context)
    {
      Buffer = buffer;
      Context = context;
    }
    #endregion
  }
  #endregion
}
