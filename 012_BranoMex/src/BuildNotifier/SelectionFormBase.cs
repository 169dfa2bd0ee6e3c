namespace BuildNotifier
{
  using System;
  using System.Windows.Forms;
  using BranoMex.Prirara.VisualStudio.Utilities;

  /// <summary>
  /// An edit that completion leaves behind when an item is committed (InsertSnippetCommand,
  /// ReplaceTokensCommand, SelectTypeArgument, Editing.BatchCommand): the committing code creates it
  /// with the buffer and the chosen list item and keeps no hold on it; the edit runs once, when the
  /// editor is next idle, after the committed text has gone into the buffer.
  /// </summary>
  public abstract class SelectionFormBase
  {
    protected BufferUtil Buffer;
    protected EditContext Context;

    protected SelectionFormBase()
    {
      Application.Idle += OnIdle;
    }

    private void OnIdle(object sender, EventArgs e)
    {
      Application.Idle -= OnIdle;
      if (Buffer != null && Context != null)
        Execute();
    }

    protected abstract void Execute();
  }
}
