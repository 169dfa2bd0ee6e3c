/*
 * Wraps the IIS metabase root of web site 1 to look up, name and create web applications under it.
 * The constructor throws when that root is missing, so it must succeed before any other member is
 * used. CreateWebApplication relies on FindWebDirectory to reuse an existing entry instead of
 * adding a second one.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Windows.Forms;
using BranoMex.Prirara.VisualStudio.Properties;

namespace IisSupport
{
  public class IisRootConnection
  {
		private DirectoryEntry fRoot;

		public IisRootConnection()
		{
			// When the root is missing, the user sees a message and an exception follows; callers
			// catch it.
			if (DirectoryEntry.Exists("IIS://localhost/W3SVC/1/Root"))
				this.fRoot = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");
			else
			{
				MessageBox.Show(Resources.strProblemAccessingIIS);
				throw new Exception("bang");
			}
		}

		public string CreateWebApplication(string name)
    {
      string path = this.fRoot.Properties["Path"].Value as string;

      path = Path.Combine(path, name);

      // Only a newly added entry gets a physical folder created; an existing one is made an
      // application in place.
      bool newItem = false;
      DirectoryEntry vdir = FindWebDirectory(name);
      if (vdir == null)
      {
        vdir = this.fRoot.Children.Add(name, "IIsWebDirectory");
        newItem = true;
      }

      try
      {
        vdir.Properties["AppFriendlyName"].Add(name + " Prirara Web");
        vdir.Invoke("AppCreate2", 2);
        vdir.CommitChanges();

        if (newItem)
          Directory.CreateDirectory(path);

        return path;
      }
      finally
      {
        // The entry is closed whether or not the commit succeeds.
        vdir.Close();
      }
    }

    public DirectoryEntry FindWebDirectory(string name)
    {
      DirectoryEntry result;
      try
      {
        // Find throws when nothing matches, so each catch means not found; the two schema classes
        // are tried in turn.
        result = this.fRoot.Children.Find(name, "IIsWebDirectory");
        if (result != null)
          return result;
      }
      catch
      {
      }

      try
      {
        result = this.fRoot.Children.Find(name, "IISWebVirtualDir");
        if (result != null)
          return result;
      }
      catch{}

			return null;
    }

		public bool WebDirectoryExists(string name)
		{
			return FindWebDirectory(name) != null;
		}

		/// <summary>
		/// Tries basename, then basename1, basename2 and so on, until no web directory has that
		/// name.
		/// </summary>
		public string GetUniqueName(string basename)
		{
			string result;

      int i = 0;
      result = basename;
      while (true)
      {
        if (!WebDirectoryExists(result))
          break;

        i++;
        result = basename + i.ToString();
      }

      return result;
    }

    public DirectoryEntry Root { get { return this.fRoot; } }

    public string PhysicalPath { get { return this.fRoot.Properties["Path"].Value as string; } }
  }
}
