/*
 * Applies a list of ExecutionSteps to the target between a single Host.Load and Host.Save. Each
 * method or field step is added in its own insert; any other kind is ignored. On failure,
 * Host.Validate runs and the exception is rethrown.
 */
namespace Editing
{
  using System;
  using BuildNotifier;
  using Configuration;
  using SyntaxTree;
  using BranoMex.Prirara.VisualStudio.Utilities;

  #region public class BatchCommand : SelectionFormBase
  public class BatchCommand : SelectionFormBase
  {
    private ExecutionStep[] steps;

    #region Execute
    protected override void Execute()
    {
      Buffer.Host.Load();
      try {
        // The loop starts at index 1, so steps[0] is never inserted.
        for (int i = 1; i < steps.Length; i++) {
          if (steps[i].Kind == StepKind.Method) {
            Buffer.BeginInsert((MarkerItem)Context.Target);
            Buffer.AddMethod(steps[i].Name, true, steps[i].Body, false, AccessLevel.None, false);
            Buffer.EndInsert(false);
          } else if (steps[i].Kind == StepKind.Field) {
            Buffer.BeginInsert((MarkerItem)Context.Target);
            // Fields are always added with false as the second argument, unlike
            // InsertSnippetCommand, which checks for "class var".
            Buffer.AddField(steps[i].Name, false, AccessLevel.None, false);
            Buffer.EndInsert(false);
          }
        }
        Buffer.Host.Save();
      } catch {
        Buffer.Host.Validate();
        throw;
      }
    }
    #endregion

    #region Constructor
    public BatchCommand(BufferUtil buffer, EditContext context, ExecutionStep[] steps)
    {
      Buffer = buffer;
      Context = context;
      this.steps = steps;
    }
    #endregion
  }
  #endregion
}
