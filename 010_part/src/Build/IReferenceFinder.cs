namespace Build
{
  /// <summary>
  /// The build's name for ڄ.ValidationOptions (what CompilerProject.Options asks of the build that
  /// runs it); ProjectCompiler implements it.
  /// </summary>
  public interface IReferenceFinder : ڄ.ValidationOptions
  {
  }
}
