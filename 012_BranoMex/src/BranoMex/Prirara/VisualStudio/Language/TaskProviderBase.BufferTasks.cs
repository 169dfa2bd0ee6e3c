namespace BranoMex.Prirara.VisualStudio.Language
{
  /// <summary>The buffer task provider's names (App.Interop.BufferTaskProvider): ݳ takes the provider off the task list (Unregister), ݰ has the task list read the tasks again (TasksRefresh).</summary>
  public abstract partial class TaskProviderBase
  {
    protected void ݳ()
    {
      Unregister();
    }

    protected void ݰ()
    {
      TasksRefresh();
    }
  }
}
