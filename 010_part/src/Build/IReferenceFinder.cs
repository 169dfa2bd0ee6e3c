namespace Build
{
  /// <summary>
  /// What a compiling project asks of the build that runs it (CompilerProject.Options, set by
  /// ProjectCompiler.GenerateAssembly): the XML a doc comment's &lt;include file="..." path="..."/&gt;
  /// stands for (DocCommentResolver). Null when the file cannot be read, "" when nothing matches.
  /// </summary>
  public interface IReferenceFinder
  {
    string ResolveInclude(string fileName, string path);
  }
}
