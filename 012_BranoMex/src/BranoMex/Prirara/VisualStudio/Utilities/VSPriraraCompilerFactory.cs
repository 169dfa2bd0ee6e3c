using System;
using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Everwood;
using EnvDTE;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
  [Guid("B2718C9E-5C17-4132-9A01-E4B02FD9F709"), ComVisible(true)]
  public class VSPriraraCompilerFactory : IVSPriraraCompilerFactory
  {
    /// <summary>
    /// Must be set before GetCompiler. The type needs a public parameterless constructor and must
    /// implement IVSPriraraCompiler, or the cast throws. Each call creates a new instance.
    /// </summary>
    public static Type CompilerType;

    #region IVSPriraraCompilerFactory Members
    public IVSPriraraCompiler GetCompiler()
    {
      return (IVSPriraraCompiler)(Activator.CreateInstance(CompilerType));
    }
    #endregion
  }
}
