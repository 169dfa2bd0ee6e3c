namespace BranoMex.Prirara.VisualStudio.Utilities
{
  using System.Collections.Generic;

  /// <summary>
  /// The field ProjectInfo.cs reads and writes behind Project (the project's model), and the name
  /// the document holder and the shared project give the open projects (AllProjects, ݗ = ProjectInfos, by project file).
  /// </summary>
  public partial class ProjectInfo
  {
    private MonoPathProvider mFilePool;

    public static Dictionary<string, ProjectInfo> AllProjects
    {
      get { return ProjectInfos; }
    }

    /// <summary>The open projects by project file, as the shared project (_/SharedProject.cs) names them (ProjectInfos).</summary>
    public static Dictionary<string, ProjectInfo> ݗ
    {
      get { return ProjectInfos; }
    }
  }
}
