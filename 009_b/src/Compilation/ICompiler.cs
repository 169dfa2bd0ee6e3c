/*
 * Compiles source strings into an assembly under CodeDom compiler parameters and reports through
 * CompilerResults.
 */
namespace Compilation {
  using System.CodeDom.Compiler;

  public interface ICompiler {
    CompilerResults CompileAssembly(CompilerParameters parameters, string[] sources);
  }
}
