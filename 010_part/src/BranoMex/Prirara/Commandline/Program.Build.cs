namespace BranoMex.Prirara.Commandline
{
  using System;
  using BranoMex.Prirara.Project;
  using Build;

  public static partial class Program
  {
    static partial void BuildProject(IPriraraProject project, bool stopOnFirstError, ref int errorCount)
    {
      ProjectCompiler compiler = new ProjectCompiler();
      bool built = compiler.BuildProject(project, stopOnFirstError);
      errorCount = 0;
      for (int i = 0; i < compiler.Messages.Count; i++)
      {
        Console.WriteLine(ProjectCompiler.FormatErrorForLog(compiler.Messages[i]));
        if (compiler.Messages[i].MessageType == global::Compiler.MessageKind.Error)
          errorCount++;
      }
      if (!built && errorCount == 0)
        errorCount = 1;
    }
  }
}
