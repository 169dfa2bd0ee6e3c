using System;
using System.Collections.Specialized;
using BranoMex.Prirara.Everwood;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>
  /// The compiler as the IDE asks it (VSPriraraCompilerFactory.CompilerType, set by the language's
  /// start): the build actions a project file can take are the compiler's (010's BuildAction), and
  /// the debugger is launched only for a project on .NET (TargetPlatform.Value0).
  /// </summary>
  public class VSPriraraCompiler : IVSPriraraCompiler
  {
    public void SetReferences(string includeFile, StringCollection references)
    {
      foreach (BranoMex.Prirara.Project.BuildAction action in Enum.GetValues(typeof(BranoMex.Prirara.Project.BuildAction)))
        if (action != BranoMex.Prirara.Project.BuildAction.Unknown && !references.Contains(action.ToString()))
          references.Add(action.ToString());
    }

    public bool IsSupported(CodeCompletion.TargetPlatform platform)
    {
      return platform != CodeCompletion.TargetPlatform.Value0;
    }
  }
}
