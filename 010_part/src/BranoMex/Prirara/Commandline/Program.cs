namespace BranoMex.Prirara.Commandline
{
  using System;
  using BranoMex.Prirara.Project;
  using global::Project.References;

  /// <summary>
  /// The compiler's start: reads the command line (CommandLineOptions), makes or loads the project
  /// and hands it to the build (Program.Build.cs: Build.ProjectCompiler.BuildProject), printing each
  /// message with ProjectCompiler.FormatErrorForLog. The exit code is 0 after a build without
  /// errors, 1 for a bad command line, a project that cannot be loaded or a build with errors.
  /// </summary>
  public static partial class Program
  {
    public static int Main(string[] args)
    {
      CommandLineOptions options;
      PriraraProject project;
      try
      {
        options = CommandLineOptions.Parse(args);
        project = options.CreateProject();
      }
      catch (ArgException e)
      {
        Console.Error.WriteLine(e.Message);
        return 1;
      }
      catch (ProjectLoadException e)
      {
        Console.Error.WriteLine(e.Message);
        return 1;
      }
      int errorCount = 0;
      BuildProject(project, options.StopOnFirstError, ref errorCount);
      return errorCount == 0 ? 0 : 1;
    }

    /// <summary>
    /// Builds the project and sets errorCount to the number of errors reported.
    /// </summary>
    static partial void BuildProject(IPriraraProject project, bool stopOnFirstError, ref int errorCount);
  }
}
