namespace Build
{
  /// <summary>
  /// The build's name for CoreModel.ValidationOptions (what CompilerProject.Options asks of the build that
  /// runs it); ProjectCompiler implements it.
  /// </summary>
  public interface IReferenceFinder : CoreModel.ValidationOptions
  {
  }
}
