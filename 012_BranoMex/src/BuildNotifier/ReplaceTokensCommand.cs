namespace BuildNotifier
{
  using System;
  using Editing;
  using SyntaxTree;
  using BranoMex.Prirara.VisualStudio.Utilities;

  #region public class ReplaceTokensCommand : SelectionFormBase
  public class ReplaceTokensCommand : SelectionFormBase
  {
    #region Constructor
    public ReplaceTokensCommand(BufferUtil buffer, EditContext context)
    {
      Buffer = buffer;
      Context = context;
    }
    #endregion

    #region Execute
    protected override void Execute()
    {
      // The cursor position is read before Host.Load and later serves as the insertion point.
      TextPosition position = Buffer.Cursor.Position;
      Buffer.Host.Load();
      try {
        string text = Context.Text;
        int indent = Buffer.GetIndent(position.x);
        text = text.Replace("\u0001", BufferUtil.Spaces(indent));
        TextRange range;
        int separator;
        string part;
        if (!EditorOptions.InsertTabs) {
          part = BufferUtil.Spaces(EditorOptions.TabSize);
          text = text.Replace("\t", part);
        }
        // Only the first '|' splits the text. The part before it is inserted at the cursor, and
        // the remainder is inserted at the range that insert returned.
        separator = text.IndexOf("|");
        if (separator != -1) {
          part = text.Substring(0, separator);
          range = Buffer.Host.Insert(part, position);
          string rest = text.Substring(separator + 1);
          Buffer.Host.Insert(rest, range);
        } else range = Buffer.Host.Insert(text, position);
        // The caret moves to the end of the first inserted range. For "begin|end" it lands right
        // after "begin".
        Buffer.Cursor.Position = range.End;
        Buffer.Host.Save();
      } catch (Exception) {
        // Unlike InsertSnippetCommand, the failure is not rethrown after Validate.
        Buffer.Host.Validate();
      }
    }
    #endregion
  }
  #endregion
}
