namespace BranoMex.Prirara.VisualStudio.Utilities
{
  using System.Collections.Generic;

  /// <summary>
  /// The field ProjectInfo.cs reads and writes behind Project (the project's model), and the name
  /// the document holder gives the open projects (AllProjects = ProjectInfos, by project file).
  /// </summary>
  public partial class ProjectInfo
  {
    private MonoPathProvider mFilePool;

    public static Dictionary<string, ProjectInfo> AllProjects
    {
      get { return ProjectInfos; }
    }
  }
}
