using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using EnvDTE;
using VSLangProj;
using IisSupport;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
  [System.Runtime.InteropServices.GuidAttribute("648211ff-6383-419a-b3c6-e7f78b34399a")]
  [System.Runtime.InteropServices.ComVisible(true)]
  public class ProjectGenerator : IProjectGenerator
  {

    /// <summary>
    /// Files whose lowercased extension is in this list are read as text and have their
    /// placeholders substituted; any other extension is copied byte for byte.
    /// </summary>
    private string[] binaryFormatExtensions = new string[] { ".pas", ".aspx", ".asax", ".asmx", ".ascx", ".xsd", ".resx", ".xaml", ".xoml", ".dbml", ".html", ".htm" };

    #region IProjectGenerator Members

    private bool WriteFile(string source, string dest, string targetNamespace, string includeNamespace, bool overwrite, string className, VSLangProj.References refs, string projectName, string assemblyName, out string[] postGenerationActions, out string importUnit, out string buildFlavor, out string buildAction)
    {
      // The out values start empty so every return path, including the early false returns and
      // plain copies, leaves them assigned.
      postGenerationActions = new string[0];
      importUnit = "";
      buildFlavor = "";
      buildAction = "";

      string destFolder = Path.GetDirectoryName(dest);
      // Creates the whole destination folder chain; a folder that already exists is left as it is.
      Directory.CreateDirectory(destFolder);

      string sourceExt = Path.GetExtension(source).ToLower();
      if (Array.IndexOf(binaryFormatExtensions, sourceExt) == -1)
      {
        // Any copy failure becomes a false result instead of an exception.
        try
        {
          System.IO.File.Copy(source, dest, !overwrite);
        }
        catch (Exception)
        {
          return false;
        }
      }
      else
      {
        if (overwrite && System.IO.File.Exists(dest))
          return false;

        string template;
        Encoding encoding;
        using (StreamReader s = new StreamReader(source))
        {
          encoding = s.CurrentEncoding;
          template = s.ReadToEnd();
        }

        // The SubNamespaces setting picks the namespace: includeNamespace when it is on,
        // targetNamespace when it is off.
        template = template.Replace("%NAMESPACE%", (!SettingsStore.SubNamespaces) ? targetNamespace : includeNamespace);

        // An empty class name means the name is built from the destination file name, which is
        // passed to ToIdentifier with the fallback "ClassName".
        if (className == "")
        {
          string newClassName = global::Build.ProjectCompiler.ToIdentifier(Path.GetFileNameWithoutExtension(dest), "ClassName");
          template = template.Replace("%CLASSNAME%", newClassName);
        }
        else
          template = template.Replace("%CLASSNAME%", className);

        // Each of these three tags is looked up once: only its first occurrence is read into the
        // out value and removed, and a repeat stays in the text. Because %NAMESPACE% and
        // %CLASSNAME% were replaced above, tag payloads already carry those values.
        this.ProcessTag("ADDIMPORT", ref template, ref importUnit);
        this.ProcessTag("ADDFLAVOR", ref template, ref buildFlavor);
        this.ProcessTag("BUILDACTION", ref template, ref buildAction);

        StringCollection actions = new StringCollection();

        // Each %ADDTEMPLATE:name% tag is removed, and the named file, looked up beside this
        // template, is generated next to dest by a recursive call. The search restarts at the top
        // after each removal, so every occurrence is handled.
        int i = template.IndexOf("%ADDTEMPLATE:");
        while (i >= 0)
        {
          int eix = template.IndexOf('%', i + 1);
          int len = (eix - i) + 1;
          // For "%ADDTEMPLATE:Form.resx%" at index i, the closing '%' is 22 characters on, len is
          // 23, and the name is the 9 characters "Form.resx" after the 13-character prefix.
          string templateFile = template.Substring(i + 13, len - 14);
          string ext = "";

          template = template.Remove(i, len);

          bool writeExact = true;
          // A '|' switches from appending the extension to replacing it. With dest "Main.pas",
          // "Main.resx" gives "Main.pas.resx", "Main.resx|.resx" gives "Main.resx", and an empty
          // part after '|' means ".pas".
          int pos = templateFile.IndexOf('|');
          if (pos >= 0)
          {
            writeExact = false;
            ext = templateFile.Substring(pos + 1);
            if (ext == "")
              ext = ".pas";
            templateFile = templateFile.Substring(0, pos);
          }

          string source2 = Path.Combine(Path.GetDirectoryName(source), templateFile);
          if (ext == "")
            ext = Path.GetExtension(templateFile);

          string dest2;
          if (writeExact)
            dest2 = Path.Combine(Path.GetDirectoryName(dest), Path.GetFileName(dest) + ext);
          else
            dest2 = Path.Combine(Path.GetDirectoryName(dest), Path.ChangeExtension(Path.GetFileName(dest), ext));

          // The companion's class name comes from its own file name run through ToIdentifier and
          // cut at the first '.', so for "Main.pas.resx" ToIdentifier gets "Main.pas" and any dot
          // in its result ends the name.
          string ns = global::Build.ProjectCompiler.ToIdentifier(Path.GetFileNameWithoutExtension(dest2), "ClassName");
          pos = ns.IndexOf('.');
          if (pos >= 0)
            ns = ns.Substring(0, pos);

          string[] tempActions;
          string empty;

          // The nested call's result and its import, flavor and build action outputs are
          // discarded; the companion's path is recorded whether or not it was written.
          WriteFile(source2, dest2, targetNamespace, includeNamespace, overwrite, ns, refs, projectName, assemblyName, out tempActions, out empty, out empty, out empty);
          actions.Add(dest2);

          i = template.IndexOf("%ADDTEMPLATE:");
        }
        // postGenerationActions lists the paths of all companion files and stays an empty array
        // when there were none.
        if (actions.Count > 0)
        {
          postGenerationActions = new string[actions.Count];
          actions.CopyTo(postGenerationActions, 0);
        }

        // Each %ADDREFERENCE:name% tag, with its 14-character prefix, is removed and its name
        // added to refs; the search again restarts from the top.
        i = template.IndexOf("%ADDREFERENCE:");
        while (i >= 0)
        {
          int eix = template.IndexOf('%', i + 1);
          int len = (eix - i) + 1;
          string reference = template.Substring(i + 14, len - 15);

          template = template.Remove(i, len);

          refs.Add(reference);

          i = template.IndexOf("%ADDREFERENCE:");
        }

        // Plain %GUID% and %GUIDNB% share one new GUID per file: the "B" format gives it in
        // braces, and the "D" format gives the same digits without them.
        if ((template.IndexOf("%GUID%") >= 0) || (template.IndexOf("%GUIDNB%") >= 0))
        {
          Guid newGuid = Guid.NewGuid();
          template = template.Replace("%GUID%", newGuid.ToString("B"));
          template = template.Replace("%GUIDNB%", newGuid.ToString("D"));
        }

        // The ".*?" is lazy, so each tag's ID ends at the first '%' after it, and several tags on
        // one line stay separate matches.
        MatchCollection mx = Regex.Matches(template, "%(?<G>(GUID|GUIDNB)):(?<ID>.*?)%", RegexOptions.IgnoreCase);
        if (mx != null)
        {
          NameValueCollection nvc = new NameValueCollection();
          NameValueCollection nvcb = new NameValueCollection();
          int j = 0;
          // Matches are replaced from last to first because each replacement can change the text's
          // length and would shift the Index of every later match; j becomes -1 so the loop stops
          // after index 0.
          i = mx.Count - 1;
          if (i >= j)
          {
            j = j - 1;
            do
            {
              Match m = mx[i];
              Group g = m.Groups["G"];
              // IDs are uppercased, so %GUID:a% and %GUID:A% share a value. Both maps are filled
              // together, so %GUID:X% and %GUIDNB:X% give the same GUID with and without braces.
              string id = m.Groups["ID"].Value.ToUpper();
              string val;
              if (g.Value.ToUpper().EndsWith("NB"))
              {
                val = nvcb[id];
                if (val == null)
                {
                  Guid newGuid = Guid.NewGuid();
                  nvc[id] = newGuid.ToString("B");
                  nvcb[id] = newGuid.ToString("D");
                  val = newGuid.ToString("D");
                }
              }
              else
              {
                val = nvc[id];
                if (val == null)
                {
                  Guid newGuid = Guid.NewGuid();
                  nvc[id] = newGuid.ToString("B");
                  nvcb[id] = newGuid.ToString("D");
                  val = newGuid.ToString("B");
                }
              }

              template = template.Remove(m.Index, m.Length).Insert(m.Index, val);
              i -= 1;
            } while (i != j);
          }
        }

        // Project and assembly names are substituted last, after all tag handling, so text they
        // bring in is never parsed as a tag.
        template = template.Replace("%PROJECTNAME%", projectName);
        template = template.Replace("%ASSEMBLYNAME%", assemblyName);

        // The output uses the encoding the reader reported, has leading and trailing whitespace
        // trimmed, and replaces any existing file.
        using (StreamWriter s = new StreamWriter(dest, false, encoding))
        {
          s.Write(template.Trim());
        }
      }

      return true;
    }

    /// <summary>
    /// Finds the first "%TAG:" and takes the text up to the next '%' as the value, removing the
    /// whole tag. For "%ADDIMPORT:Foo%" at 0, find is 11 long, the closing '%' is at 14, len is 15,
    /// and the value is the 3 characters "Foo". A closing '%' is expected; when the tag is missing,
    /// value keeps what the caller passed and false is returned.
    /// </summary>
    private bool ProcessTag(string tag, ref string contents, ref string value)
    {
      string find = string.Format("%{0}:", tag);
      int pos = contents.IndexOf(find);
      if (pos >= 0)
      {
        int eix = contents.IndexOf('%', pos + 1);
        int len = (eix - pos) + 1;
        value = contents.Substring(pos + find.Length, len - (find.Length +1));
        contents = contents.Remove(pos, len);
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// A lighter form of WriteFile: it makes the same copy-or-substitute choice and overwrite check
    /// but fills in only %NAMESPACE% and %CLASSNAME%. Other tags stay in the output, and the result
    /// is written in the StreamWriter's default encoding.
    /// </summary>
    public bool ProcessTemplateFile(string source, string dest, string targetNamespace, string includeNamespace, string className, bool overwrite)
    {
      string destFolder = Path.GetDirectoryName(dest);
      Directory.CreateDirectory(destFolder);

      string sourceExt = Path.GetExtension(source).ToLower();
      if (Array.IndexOf(binaryFormatExtensions, sourceExt) == -1)
      {
        try
        {
          System.IO.File.Copy(source, dest, !overwrite);
        }
        catch (Exception)
        {
          return false;
        }
      }
      else
      {
        if (overwrite && System.IO.File.Exists(dest))
          return false;

        string template;
        using (StreamReader s = new StreamReader(source))
        {
          template = s.ReadToEnd();
        }

        template = template.Replace("%NAMESPACE%", (!SettingsStore.SubNamespaces) ? targetNamespace : includeNamespace);

        if (className == "")
        {
          string newClassName = global::Build.ProjectCompiler.ToIdentifier(Path.GetFileNameWithoutExtension(dest), "ClassName");
          template = template.Replace("%CLASSNAME%", newClassName);
        }
        else
          template = template.Replace("%CLASSNAME%", className);

        using (StreamWriter s = new StreamWriter(dest))
        {
          s.Write(template.Trim());
        }
      }

      return true;
    }

    /// <summary>
    /// filesForTraditionalRefs stays null unless the template carries an %OPEN:% tag.
    /// </summary>
    public void GenerateProject(string source, string dest, string serverPath, out string[] filesForTraditionalRefs)
    {
      filesForTraditionalRefs = null;

      string sourcepath = Path.GetDirectoryName(source);
      string destpath = Path.GetDirectoryName(dest);

      if (!Directory.Exists(destpath))
        Directory.CreateDirectory(destpath);

      StringBuilder sb;
      using (StreamReader sr = new StreamReader(source))
      {
        string template = sr.ReadToEnd();
        sb = new StringBuilder(template);
      }

      string projectName = Path.GetFileNameWithoutExtension(dest);
      sb.Replace("%PROJECTNAME%", projectName);

      // The namespace is the project name passed to ToIdentifier with "UnknownNamespace" as
      // fallback; it also serves as the include namespace for every generated file.
      string namespaceName = global::Build.ProjectCompiler.ToIdentifier(projectName, "UnknownNamespace");
      sb.Replace("%NAMESPACE%", namespaceName);

      sb.Replace("%SERVERPATH%", serverPath);

      sb.Replace("%PROJECTFOLDER%", Path.GetDirectoryName(dest));

      sb.Replace("%PRIRARAFOLDER%", FileUtils.InstallDir);

      string nugetRefs = "";
      string projContent = sb.ToString();
      // The %OPEN:a;b% value is split on ';' and each entry becomes a path under the project
      // folder, so "a" becomes destpath\a.
      this.ProcessTag("OPEN", ref projContent, ref nugetRefs);

      if (nugetRefs != "")
      {
        filesForTraditionalRefs = nugetRefs.Split(';');
        for (int i = 0, iC = filesForTraditionalRefs.Length; i < iC; i++)
          filesForTraditionalRefs[i] = Path.Combine(destpath, filesForTraditionalRefs[i]);
      }

      using (StreamWriter sw = new StreamWriter(dest))
      {
        sw.Write(projContent);
      }

      // The project is reloaded from the file just written, so its file list reflects all
      // substitutions; listed files not present beside the template are skipped without notice.
      BranoMex.Prirara.Project.PriraraProject proj = new BranoMex.Prirara.Project.PriraraProject();
      proj.LoadFromFile(dest);
      for (int i = 0, iC = proj.FileCount; i < iC; i++)
      {
        string filename = Path.Combine(sourcepath, proj.File(i).Filename);

        if (System.IO.File.Exists(filename))
        {
          proj.File(i).Filename = proj.File(i).Filename.Replace("%NAMESPACE%", namespaceName);

          string newfilename = Path.Combine(destpath, proj.File(i).Filename);

          string[] tempActions;
          string empty;
          // Each file gets an empty class name, so the name is derived from its file name. It also
          // gets no reference list and uses the project name as both project and assembly name.
          this.WriteFile(filename, newfilename, namespaceName, namespaceName, false, "", null, projectName, projectName, out tempActions, out empty, out empty, out empty);
        }
      }
    }

    /// <summary>
    /// Public entry to WriteFile with an empty class name, so the class name is always derived from
    /// dest.
    /// </summary>
    public bool GenerateFile(string source, string dest, string targetNamespace, string includeNamespace, bool overwrite, VSLangProj.References refs, string projectName, string assemblyName, out string[] postGenerationActions, out string importUnit, out string buildFlavor, out string buildAction)
    {
      return WriteFile(source, dest, targetNamespace, includeNamespace, overwrite, "", refs, projectName, assemblyName, out postGenerationActions, out importUnit, out buildFlavor, out buildAction);
    }

    public bool CheckOldProjectName(string path, out string folderName)
    {
      folderName = "";

      if (path.ToLower().StartsWith("http://"))
      {
        string iispath = path.Substring(7);

        if (!iispath.ToLower().StartsWith("localhost/"))
        {
          System.Windows.Forms.MessageBox.Show("Opening projects on a server other than localhost is not currently supported.");
          return false;
        }

        string foldername = iispath.Substring(10);


        IisRootConnection iis;
        try
        {
          // The constructor shows its own message and throws when the IIS root is missing, so a
          // failure here just returns false.
          iis = new IisRootConnection();
        }
        catch
        {
          return false;
        }

        folderName = Path.Combine(iis.PhysicalPath, foldername);
        return true;
      }
      else
      {
        folderName = path;
        return true;
      }
    }

    public bool CheckNewProjectName(ref string path, out string folderName)
    {
      folderName = "";

      if (path.ToLower().StartsWith("http://"))
      {
        string iispath = path.Substring(7);

        if (!iispath.ToLower().StartsWith("localhost/"))
        {
          System.Windows.Forms.MessageBox.Show("Creating projects on a server other than localhost is not currently supported.");
          return false;
        }

        // GetDirectoryName drops the trailing file part. For "localhost/App/App.prirara" it gives
        // "App", while a deeper path keeps a separator and is refused.
        string foldername = Path.GetDirectoryName(iispath.Substring(10));

        if (foldername.IndexOfAny(new char[] { '/', '\\' }) > -1)
        {
          System.Windows.Forms.MessageBox.Show("Creating projects in subfolders is not currently supported.");
          return false;

        }

        IisRootConnection iis;
        try
        {
          iis = new IisRootConnection();
        }
        catch
        {
          System.Windows.Forms.MessageBox.Show("There was a problem accessing IIS to create the specified web folder. Please check that IIS is installed and running and try again.");
          return false;
        }

        // The resolver gets foldername by reference, and the value it leaves is what names both
        // the IIS application and the rewritten path; a false result cancels creation.
        if (BuildNotifier.WebFolderResolver.Show(ref foldername, iis))
        {
          folderName = Path.Combine(iis.CreateWebApplication(foldername), foldername + ".prirara");
          path = string.Format("http://localhost/{0}/{0}.prirara", foldername);
          return true;
        }
        else
          return false;
      }
      else
      {
        folderName = path;
        return true;
      }
    }
    #endregion
  }
}
