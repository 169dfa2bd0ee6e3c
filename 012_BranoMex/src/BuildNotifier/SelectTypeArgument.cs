/*
 * Takes a chosen type argument that has already been typed before the caret and selects the
 * placeholder between its brackets, or fills it with the characters typed after it. It tries angle
 * brackets first, except for ComWrapper targets, and then square brackets. Offsets are counted
 * back from the end of argument.
 */
namespace BuildNotifier
{
  using System;
  using ComSupport;
  using Editing;
  using SyntaxTree;
  using BranoMex.Prirara.VisualStudio.Utilities;

  #region public class SelectTypeArgument : SelectionFormBase
  public class SelectTypeArgument : SelectionFormBase
  {
    private string argument;

    #region Execute
    protected override void Execute()
    {
      int removed = 0;
      TextPosition position = Buffer.Cursor.Position;
      Buffer.Host.Load();
      try {
        string typed = "";
        string before, after;
        // Columns run from 1 on line position.x. before covers the line up to the caret, and after
        // covers the caret to GetIndex's end index.
        int lineEnd = Buffer.Host.GetIndex(position.x);
        before = Buffer.Host.GetNameOf(new TextRange(position.x, 1, position.x, position.y));
        after = Buffer.Host.GetNameOf(new TextRange(position.x, position.y, position.x, lineEnd));
        // Characters after argument are peeled off the end of before into typed, in their original
        // order. For "List<T>Foo" with argument "List<T>", typed is "Foo" and removed is 3.
        while (!before.EndsWith(argument) && before != "") {
          removed++;
          typed = new string(before[before.Length - 1], 1) + typed;
          before = before.Remove(before.Length - 1, 1);
        }
        int start = -1;
        int end = 0;
        if (!(Context.Target is ComWrapper)) {
          start = argument.IndexOf('<');
          end = start;
          if (start > -1) {
            // For "List<T>" (length 7, '<' at 4, '>' at 6), start = 2 and end = 1. Counted back
            // from the column just after argument, that spans the "T" column. A missing '>' makes
            // the range empty at start.
            start = argument.Length - start - 1;
            end = argument.IndexOf('>');
            if (end > -1) end = argument.Length - end; else end = start;
            // A lone "<" typed after the argument is treated as nothing typed, so the placeholder
            // gets selected instead of replaced.
            if (typed == "<") typed = "";
            if (after.Trim().StartsWith("<")) {
              int close = after.IndexOf('>');
              if (close > -1) {
                Buffer.Cursor.Selection = new TextRange(position.x, position.y + close + 1, position.x, position.y + close + 1);
                Buffer.Host.Add(new TextRange(position.x, position.y - start - 1, position.x, position.y - end + 1));
                // When a closing '>' already follows the caret, the caret moves past it and -2
                // marks the case as handled, so the square-bracket search and the final step are
                // both skipped.
                start = -2;
              }
            }
          }
        }
        // Runs when angle brackets were not tried (ComWrapper) or not found, using the same
        // offsets with '[' and ']'.
        if (start == -1) {
          start = argument.IndexOf('[');
          end = start;
          if (start > -1) {
            start = argument.Length - start - 1;
            end = argument.IndexOf(']');
            if (end > -1) end = argument.Length - end; else end = start;
            if (typed == "[") typed = "";
          }
        }
        if (start > -1) {
          // The removed characters' range goes to Host.Add, and the column steps back by that
          // count so start and end measure from the end of argument again.
          if (removed > 0) {
            Buffer.Host.Add(new TextRange(position.x, position.y - removed, position.x, position.y));
            position.y = position.y - removed;
          }
          // Typed text replaces the placeholder and leaves the caret after it; otherwise the
          // placeholder is selected.
          if (typed != "") {
            TextRange range = Buffer.Host.Insert(typed, new TextRange(position.x, position.y - start, position.x, position.y - end));
            Buffer.Cursor.Position = range.End;
            Buffer.Cursor.Refresh();
          } else {
            Buffer.Cursor.Selection = new TextRange(position.x, position.y - start, position.x, position.y - end);
            Buffer.Cursor.Refresh();
          }
        }
        Buffer.Host.Save();
      } catch (Exception) {
        // Errors are not rethrown; Validate runs after any failure.
        Buffer.Host.Validate();
      }
    }
    #endregion

    #region Constructor
    public SelectTypeArgument(BufferUtil buffer, EditContext context, string argument)
    {
      Context = context;
      Buffer = buffer;
      this.argument = argument;
    }
    #endregion
  }
  #endregion
}
