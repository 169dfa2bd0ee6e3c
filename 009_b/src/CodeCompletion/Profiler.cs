namespace CodeCompletion
{
  using System.Diagnostics;

  /// <summary>
  /// Times the code model's lifetime: the completion provider starts it when it is made and stops
  /// it at Shutdown.
  /// </summary>
  internal static class Profiler
  {
    private static readonly Stopwatch watch = new Stopwatch();

    public static void Start()
    {
      watch.Start();
    }

    public static void Stop()
    {
      watch.Stop();
    }
  }
}
