namespace BranoMex.Prirara.VisualStudio.Language
{
  /// <summary>The comment task provider's name for TasksRefresh: the task list reads the tasks again.</summary>
  public abstract partial class TaskProviderBase
  {
    protected void Done()
    {
      TasksRefresh();
    }
  }
}
