using IisSupport;
using BranoMex.Prirara.VisualStudio.Properties;

namespace BuildNotifier
{
  /// <summary>
  /// Settles the IIS folder a new web project goes into (ProjectGenerator.CheckNewProjectName):
  /// a folder that does not exist yet is taken as it is; while the name names a web directory
  /// that already holds a project, the user is asked for another, the first free name
  /// (iis.GetUniqueName) offered. An empty answer gives up.
  /// </summary>
  public static class WebFolderResolver
  {
    public static bool Show(ref string folderName, IisRootConnection iis)
    {
      while (iis.WebDirectoryExists(folderName))
      {
        string answer = GenericInputForm.ShowInputDialog("Web Folder", Resources.strWebLocationContainsProject, iis.GetUniqueName(folderName));
        if (answer == null || answer.Trim() == "")
          return false;
        folderName = answer.Trim();
      }
      return true;
    }
  }
}
