/*
 * Turns a project description into a .NET assembly and reports what happened on the way.
 * BuildProject is the entry point. It may skip the build when HasBeenBuilt finds the output newer
 * than all of its inputs. Otherwise it sets up the framework and output folders, resolves
 * references into fReferences and sorts the project files into sources, includes, resources and
 * copied content. GenerateAssembly then loads the references, configures a CompilerProject and a
 * ModuleEmitter, compiles and writes the output. Messages gather in fMessages and reach the
 * caller's status view through ReportMessage and DisplayMessage. The file pass must finish before
 * generation, because GenerateAssembly reads the collections that pass fills.
 */
namespace Build {

  using System;
  using System.IO;
  using System.Text;
  using System.Collections;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Globalization;
  using System.Runtime.InteropServices;
  using System.Collections.Specialized;
  using System.Xml;

  using BranoMex.Prirara;
  using BranoMex.Prirara.Cirrus;
  using BranoMex.Prirara.Output;
  using BranoMex.Prirara.Output.DotNet;
  using BranoMex.Prirara.Project;
  using App.Codegen;
  using Project.References;
  using CompilerStrings = BranoMex.Prirara.Compiler.Properties.Resources;
  using Compilation;
  using Compiler;
  using CoreModel;
  using FrontEnd;
  using Metadata;
  using BranoMex.Prirara.Compiler;
  using AbstractOutput = BranoMex.Prirara.Output.AbstractOutput;

  public class ProjectCompiler : IReferenceFinder
  {
    /// <summary>
    /// Starts as the folder of the assembly that defines string. BuildProject may replace it with
    /// the configuration's FrameworkFolder after macro expansion. It is the fallback base for
    /// unrooted references and the place where mscorlib.dll and RegAsm.exe are looked for.
    /// </summary>
    private string fFXFrameworkFolder;
    /// <summary>
    /// Set through ProjectDirectory, so it ends with a directory separator when set that way. It is
    /// the base for every relative project file, icon and reference path.
    /// </summary>
    private string fProjectPath;
    private string fClrDirectory;
    private string fFrameworkRoot;
    /// <summary>
    /// Set by any file, resource or reference problem. Once set, the file loop keeps going so
    /// further problems are still reported, but BuildProject does not call GenerateAssembly.
    /// </summary>
    private bool fHaltOnCompileError;
    /// <summary>
    /// Cached from StatusView != null at the start of BuildProject; it guards the status Accept
    /// calls made during the build.
    /// </summary>
    private bool WithStatusDisplay;
    /// <summary>
    /// Trimmed, upper-cased warning codes parsed from the configuration. It stays null until
    /// BuildProject reaches that step, which is why DisplayMessage checks it for null.
    /// </summary>
    private string[] SuppressWarnings;
    private string fOutputPath;
    private string fAssemblyVersion;
    private bool fHasTranslations;
    /// <summary>
    /// The caller's status sink; BuildProjectWithLogger sets it for one build only. Plain status
    /// strings go to Accept, and full messages go only to views that also implement
    /// IDetailedVisitable.
    /// </summary>
    private IVisitable StatusView;
    private IPriraraProject fProject;

    /// <summary>
    /// XmlDocument per full file path, loaded on first use by SelectXmlNodes and reused for the
    /// life of this instance, so later edits to the file on disk are not seen.
    /// </summary>
    private Hashtable fXmlCache = new Hashtable();
    private bool fUseCache = true;
    private MessageList fMessages = new MessageList();
    private ContextInfo fContext = new ContextInfo();
    private NameValueCollection fPathAliases = new NameValueCollection();
    /// <summary>
    /// Full source path mapped to file text. A NameValueCollection joins values added under an
    /// existing key, so AddSourceFile checks IsAlreadyIncluded first.
    /// </summary>
    private NameValueCollection fSourceFiles = new NameValueCollection();
    /// <summary>
    /// Include text keyed by bare file name only. Two .inc files with the same name in different
    /// folders share one key, so the second is reported as already included.
    /// </summary>
    private NameValueCollection fIncludeFiles = new NameValueCollection();
    /// <summary>
    /// References in the order they were resolved. GenerateAssembly removes case-insensitive
    /// duplicates and appends the assemblies that the compiler itself discovered.
    /// </summary>
    private List<AssemblyReference> fReferences = new List<AssemblyReference>();
    private StringCollection fDefines = new StringCollection();
    /// <summary>
    /// Embedded resources for the emitter, filled from raw files, converted .resx files and
    /// compiled license files.
    /// </summary>
    private List<AbstractOutput.Resource> fManagedResources = new List<AbstractOutput.Resource>();
    /// <summary>
    /// Paths of .res files, handed to the emitter as UnmanagedResourceFiles.
    /// </summary>
    private StringCollection fUnmanagedResources = new StringCollection();

    /// <summary>
    /// Framework folder, CLR folder and framework root are fixed here. Only the framework folder
    /// can change later, in BuildProject, from the active configuration.
    /// </summary>
    public ProjectCompiler()
    {
      Aspects.OriginalBody();
      fFXFrameworkFolder = Path.GetDirectoryName(typeof(string).Assembly.Location);
      fClrDirectory = GetClrDirectory();
      fFrameworkRoot = GetMonoInstallRoot();
    }

    public string ClrDirectory
    {
      get
      {
        return fClrDirectory;
      }
    }

    public string FrameworkRoot
    {
      get
      {
        return fFrameworkRoot;
      }
    }

    public string FrameworkFolder
    {
      get
      {
        return fFXFrameworkFolder;
      }
    }

    public MessageList Messages
    {
      get
      {
        return fMessages;
      }
      set
      {
        fMessages = value;
      }
    }

    internal ContextInfo Resources
    {
      get
      {
        return fContext;
      }
    }

    public string OutputPath
    {
      get
      {
        return fOutputPath;
      }
      set
      {
        fOutputPath = value;
      }
    }

    public NameValueCollection PathAliases
    {
      get
      {
        return fPathAliases;
      }
    }

    public bool UseCache
    {
      get
      {
        return fUseCache;
      }
      set
      {
        fUseCache = value;
      }
    }

    public string ProjectDirectory
    {
      get
      {
        return fProjectPath;
      }
      set
      {
        // Adds a trailing separator so plain concatenation and macro expansion see one form, for
        // example "C:\proj" becomes "C:\proj\". The value must not be null, because EndsWith is
        // called on it.
        fProjectPath = value;
        if (!fProjectPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
          fProjectPath = fProjectPath + Path.DirectorySeparatorChar;
      }
    }

    public string AssemblyVersion
    {
      get
      {
        return fAssemblyVersion;
      }
      set
      {
        fAssemblyVersion = value;
      }
    }

    private void AddInclude(string name, string content)
    {
      fIncludeFiles.Add(name, content);
    }

    private static string ReadFileText(string fileName)
    {
      // A byte order mark in the file decides the encoding; without one the text is read as
      // Encoding.Default.
      using (StreamReader reader = new StreamReader(fileName, Encoding.Default, true))
      {
        return reader.ReadToEnd();
      }
    }

    private void AddIncludeFile(string fileName)
    {
      AddInclude(Path.GetFileName(fileName), ReadFileText(fileName));
    }

    /// <summary>
    /// Every managed resource, whether raw, .resx or licenses, sets fHasTranslations. The emitter
    /// receives that flag as HasTranslations.
    /// </summary>
    private void AddManagedResource(string name, bool isPublic, byte[] data, string language)
    {
      AbstractOutput.Resource resource = new AbstractOutput.Resource();
      fManagedResources.Add(resource);
      resource.Name = name;
      resource.Public = isPublic;
      resource.Data = data;
      resource.Language = language;
      fHasTranslations = true;
    }

    /// <summary>
    /// The reference is added to fReferences at once, before its name is set.
    /// </summary>
    private AssemblyReference CreateReference(string name)
    {
      AssemblyReference reference = CreateReference();
      reference.ReferenceName = name;
      return reference;
    }

    private AssemblyReference CreateReference()
    {
      AssemblyReference reference = new AssemblyReference();
      fReferences.Add(reference);
      return reference;
    }

    private void AddSource(string name, string content)
    {
      fSourceFiles.Add(name, content);
    }

    /// <summary>
    /// The extension test is case-sensitive, so only ".inc" goes to the include map. Include files
    /// are checked by bare file name; everything else is checked by the full source key. An entry
    /// with empty text counts as not included.
    /// </summary>
    private bool IsAlreadyIncluded(String name)
    {
      if (Path.GetExtension(name) == ".inc")
      {
        name = Path.GetFileName(name);
        String s = fIncludeFiles[name];
        return s != null && s != "";
      }
      else
      {
        String s = fSourceFiles[name];
        return s != null && s != "";
      }
    }

    /// <summary>
    /// The ".inc" files become include text that ResolveInclude can serve by name; all other files
    /// become compilation units.
    /// </summary>
    private void IncludeFile(String name)
    {
      if (Path.GetExtension(name) == ".inc")
      {
        AddIncludeFile(name);
        return;
      }
      AddSource(name, ReadFileText(name));
    }

    /// <summary>
    /// Builds "file(line) | type | (code) text", for example "a.pas(12) | Error | (CE51) message".
    /// The line number is formatted with invariant digits.
    /// </summary>
    public static string BuildErrorText(CompilerMessage message)
    {
      return message.SourceInfo.FileName + "(" + message.SourceInfo.StartLine.ToString(NumberFormatInfo.InvariantInfo) + ") | " +
        message.ErrorType() + " | (" + message.Code() + ") " + message.ShortMessageToString();
    }

    public static string FormatErrorForLog(CompilerMessage message)
    {
      // Replaces every '|', including any inside the message text, with ':'.
      return BuildErrorText(message).Replace('|', ':');
    }

    public static string ErrorMessageText(CompilerMessage message)
    {
      return BuildErrorText(message);
    }

    /// <summary>
    /// Splits on ';' without trimming and keeps the first of any exact duplicates. For example
    /// "DEBUG;;TRACE" adds "DEBUG", "" and "TRACE". GenerateAssembly later trims each entry and
    /// drops empty ones. A null list throws.
    /// </summary>
    public void AddConditionalDefines(string definesList)
    {
      string[] definesArray = definesList.Split(';');
      for (int cnt = 0; cnt < definesArray.Length; cnt++)
        if (!fDefines.Contains(definesArray[cnt]))
          fDefines.Add(definesArray[cnt]);
    }

    public void CopyOutputAssemblies(String source, String destination)
    {
      // The target is a full path, but the source is compared as given, so callers pass a full
      // path; ResolveReference does. When source and target are the same string, nothing is
      // copied.
      string destinationFile = Path.GetFullPath(Path.Combine(destination, Path.GetFileName(source)));
      if (source != destinationFile)
      {
        try
        {
          if (source != destinationFile)
            File.Copy(source, destinationFile, true);

          OnAssemblyCopied(source, destination);
        }
        catch
        {
          // A failed copy of the assembly is shown on the status view only, never added to
          // Messages. It also stops the copying of the companion files below.
          if (WithStatusDisplay)
            StatusView.Accept(CompilerStrings.FormatResource70(source));
          return;
        }
        // Companion files share the assembly's base name, for example lib.dll gives lib.xml,
        // lib.pdb and lib.mdb. Each one is copied only if it exists, and copy errors are ignored.
        String extension = Path.ChangeExtension(source, "xml");
        if (File.Exists(extension))
        {
          try
          {
            String destFile = Path.GetFullPath(Path.Combine(destination, Path.GetFileName(extension)));
            if (extension != destFile)
            {
              File.Copy(extension, destFile, true);
            }
          }
          catch { }
        }

        extension = Path.ChangeExtension(source, "pdb");
        if (File.Exists(extension))
        {
          try
          {
            String destFile = Path.GetFullPath(Path.Combine(destination, Path.GetFileName(extension)));
            if (extension != destFile)
            {
              File.Copy(extension, destFile, true);
            }
          }
          catch { }
        }
        extension = Path.ChangeExtension(source, "mdb");
        if (File.Exists(extension))
        {
          try
          {
            String destFile = Path.GetFullPath(Path.Combine(destination, Path.GetFileName(extension)));
            if (extension != destFile)
            {
              File.Copy(extension, destFile, true);
            }
          }
          catch { }
        }
      }
    }

    public void OnAssemblyCopied(String source, String destination)
    {
    }

    /// <summary>
    /// Turns text into an identifier. For example "My App-1" becomes "My_App1" and "Begin" may
    /// become "&amp;Begin" if the scanner treats it as reserved. The loop runs backwards so that
    /// Remove does not shift characters not yet visited.
    /// </summary>
    public static string ToIdentifier(string input, string replace)
    {
      string clean;
      clean = input.Replace(' ', '_');
      // A character is dropped if it is not an ASCII letter, digit, '_' or '.' and it is either
      // ASCII or char 160. Other characters above 127, such as accented letters, are kept.
      for (int cnt = clean.Length - 1; cnt >= 0; cnt--)
        if ((clean[cnt] < 'a' || clean[cnt] > 'z') && (clean[cnt] < 'A' || clean[cnt] > 'Z') && (clean[cnt] < '0' || clean[cnt] > '9') && clean[cnt] != '_' && clean[cnt] != '.' && (clean[cnt] <= 127 || clean[cnt] == 160))
          clean = clean.Remove(cnt, 1);
      // If nothing is left, for example from "!!!", the caller's replacement is used and then
      // checked against reserved words like any other result.
      if (clean == "")
        clean = replace;
      if (Scanning.Scanner.IsReservedWord(clean))
        return "&" + clean;
      else
        return clean;
    }

    /// <summary>
    /// Matches case-insensitively by searching a lower-cased copy and editing the original at the
    /// same index. For example ("Hello HELLO", "hello", "Hi") gives "Hi Hi".
    /// </summary>
    public static string ReplaceIgnoreCase(string str, string oldValue, string newValue)
    {
      string res = str;
      str = str.ToLowerInvariant();
      oldValue = oldValue.ToLowerInvariant();
      // An empty search value would be found at every start position, so the input is returned
      // unchanged.
      if (oldValue.Length == 0)
        return res;
      int rep;
      int start = 0;
      while ((rep = str.IndexOf(oldValue, start, StringComparison.Ordinal)) != -1)
      {
        res = res.Remove(rep, oldValue.Length);
        res = res.Insert(rep, newValue);
        str = res.ToLowerInvariant();
        // The search resumes after the inserted text, so a replacement that contains the search
        // value, such as "a" to "aa", is not matched again.
        start = rep + newValue.Length;
      }
      return res;
    }

    /// <summary>
    /// Finds the interop assembly for a COM reference and returns null when none is found. Wrappers
    /// made by aximp are looked for as obj\debug\AxInterop.&lt;name&gt;.dll under the project, with
    /// any leading "ax" removed from the name, so "AxMyCtl" gives AxInterop.MyCtl.dll. Other
    /// wrappers come from a registered primary interop assembly or from
    /// obj\debug\Interop.&lt;name&gt;.dll. The obj folder is created if it is missing.
    /// </summary>
    private String FindInteropAssembly(IAssemblyReference item)
    {
      String baseOutputPath = Path.Combine(fProjectPath, "obj\\debug");
      if (!Directory.Exists(baseOutputPath))
        Directory.CreateDirectory(baseOutputPath);
      if (String.CompareOrdinal(item.WrapperTool, "aximp") == 0)
      {
        String assName = item.AssemblyName;
        if (assName.StartsWith("ax", StringComparison.InvariantCultureIgnoreCase))
          assName = assName.Substring(2);
        baseOutputPath = Path.Combine(baseOutputPath, "AxInterop." + assName + ".dll");
        if (File.Exists(baseOutputPath))
          return baseOutputPath;
        else if (item.LastKnownPath != "")
          return item.LastKnownPath;
        else
          return null;
      }
      else
      {
        TypeLibConverter converter = new TypeLibConverter();
        String assemblyPath, intAssemblyPath;
        // Looks up a registered primary interop assembly by the type library's GUID, version and
        // LCID. When one is registered, its path wins over LastKnownPath.
        if (converter.GetPrimaryInteropAssembly(item.Guid, (int)item.VersionMajor, (int)item.VersionMinor, item.Lcid, out assemblyPath, out intAssemblyPath))
        {
          if (intAssemblyPath != null && intAssemblyPath != "")
            return intAssemblyPath;
          else if (item.LastKnownPath != "")
            return item.LastKnownPath;
          else
            return null;
        }
        else
        {
          baseOutputPath = Path.Combine(baseOutputPath, "Interop." + item.AssemblyName + ".dll");
          if (File.Exists(baseOutputPath))
            return baseOutputPath;
          else
            return null;
        }
      }
    }

    /// <summary>
    /// Resolves one project reference to a full file path and adds it to fReferences. Relative
    /// paths prefer the project folder and fall back to the framework folder, and CopyLocal
    /// references are copied into Destination. Any exception sets the halt flag and reports CE51.
    /// </summary>
    public void ResolveReference(IPriraraProjectReference item, String Destination)
    {
      try
      {
        String path = "";
        switch (item.Kind)
        {
          case ReferenceKind.Project:
          case ReferenceKind.Reference:
            // A reference without an output path uses its assembly name, which may be a bare name
            // such as "System.Xml" that the file probing below extends with ".dll".
            if (((IProjectReference)item).OutputPath != "")
              path = ((IProjectReference)item).OutputPath;
            else
              path = ((IProjectReference)item).AssemblyName;
            break;
          case ReferenceKind.COM:
            try
            {
              path = FindInteropAssembly(item as ComReference);
            }
            catch (Exception eit)
            {
              // A failed COM lookup is reported here, but path stays empty, so the method returns
              // early without setting the halt flag.
              ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatTwoArgMessage012(item.AssemblyName, eit.Message), "CE51"));
            }
            break;
        }
        if (path == "")
          return;

        path = PathMacroExpander.Expand(NormalizeSeparators(path), fFXFrameworkFolder, fFrameworkRoot, fClrDirectory, fProjectPath);
        if (!Path.IsPathRooted(path))
        {
          if (fProjectPath == null || fProjectPath.Length == 0)
            throw new Exception(CompilerStrings.ProjectFolderNotSet);
          // The framework folder is used only when neither the name nor the name plus ".dll"
          // exists under the project and one of them exists under the framework. For example
          // "System.Xml" with no local copy becomes <framework>\System.Xml.dll. Otherwise the
          // project path is used even if nothing exists there, and GenerateAssembly reports it as
          // not found.
          if (!File.Exists(Path.Combine(fProjectPath, path)) &&
            !File.Exists(Path.Combine(fProjectPath, path) + ".dll") &&
            (File.Exists(Path.Combine(fFXFrameworkFolder, path)) ||
            File.Exists(Path.Combine(fFXFrameworkFolder, path) + ".dll")))
          {
            path = Path.Combine(fFXFrameworkFolder, path);
            if (!File.Exists(path) && File.Exists(path + ".dll"))
              path += ".dll";
          }
          else
          {
            path = Path.Combine(fProjectPath, path);
            if (!File.Exists(path) && File.Exists(path + ".dll"))
              path += ".dll";
          }
        }
        path = Path.GetFullPath(path);
        if (path == "")
          return;
        AssemblyReference reference = CreateReference();
        reference.ReferenceName = path;
        switch (item.Kind)
        {
          case ReferenceKind.Project:
          case ReferenceKind.Reference:
            // Project and plain references take IgnoreVersion from IsReadOnly and Friendly from
            // IsOptimized; COM references get the project defaults.
            reference.IgnoreVersion = ((IProjectReference)item).IsReadOnly;
            reference.Friendly = ((IProjectReference)item).IsOptimized;
            break;
          case ReferenceKind.COM:
            reference.IgnoreVersion = ProjectReferenceItem.DefaultIgnoreVersion;
            reference.Friendly = ProjectReferenceItem.DefaultFriendlyAssembly;
            break;
        }
        if (item.CopyLocal)
          CopyOutputAssemblies(path, Destination);
      }
      catch
      {
        fHaltOnCompileError = true;
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage001(item.AssemblyName), "CE51"));
      }
    }

    private void DisplayMessage(CompilerMessage cm)
    {
      // Non-error messages whose code is in the suppression list are not displayed. Errors are
      // never filtered here. The same method also handles the compiler's live MessageReceived
      // events.
      if ((cm.ErrorType() != CompilerStrings.StringError) && (SuppressWarnings != null) && (Array.IndexOf(SuppressWarnings, cm.Code()) != -1))
        return;
      if (StatusView is IDetailedVisitable)
        ((IDetailedVisitable)StatusView).AcceptDetailed(cm);
    }

    private void ReportMessage(CompilerMessage cm)
    {
      // The message is stored even when its display is suppressed; SuppressCompilerMessages
      // removes suppressed warnings from Messages after the build.
      Messages.Add(cm);
      DisplayMessage(cm);
    }

    /// <summary>
    /// Resolves a reference the way ResolveReference does, but from explicit folders, and returns
    /// the UTC write time of the file it finds. Any failure, including a COM reference, returns
    /// DateTime.MaxValue, which no output time can exceed, so HasBeenBuilt then returns false. With
    /// no base path it returns the current time instead.
    /// </summary>
    public static DateTime GetReferenceWriteTime(IPriraraProjectReference item, String BasePath, String clrPath, String fwRootPath, String fwPath)
    {
      try
      {
        String path = "";
        switch (item.Kind)
        {
          case ReferenceKind.Project:
          case ReferenceKind.Reference:
            if (((IProjectReference)item).OutputPath != null && ((IProjectReference)item).OutputPath != "")
              path = ((IProjectReference)item).OutputPath;
            else
              path = ((IProjectReference)item).AssemblyName;
            break;
          case ReferenceKind.COM:
            throw new Exception(CompilerStrings.ComReferenceError);
        }
        path = PathMacroExpander.Expand(NormalizeSeparators(path), fwPath, fwRootPath, clrPath, BasePath);
        if (!Path.IsPathRooted(path))
        {
          if (BasePath == null || BasePath.Length == 0)
            return DateTime.Now;
          if (!File.Exists(Path.Combine(BasePath, path)) &&
            !File.Exists(Path.Combine(BasePath, path) + ".dll") &&
            (File.Exists(Path.Combine(fwPath, path)) ||
            File.Exists(Path.Combine(fwPath, path) + ".dll")))
          {
            path = Path.Combine(fwPath, path);
            if (!File.Exists(path) && File.Exists(path + ".dll"))
              path += ".dll";
          }
          else
          {
            path = Path.Combine(BasePath, path);
            if (!File.Exists(path) && File.Exists(path + ".dll"))
              path += ".dll";
          }
        }
        path = Path.GetFullPath(path);
        return File.GetLastWriteTimeUtc(path);
      }
      catch
      {
        return DateTime.MaxValue;
      }
    }

    private String GetFullPath(String path, Boolean isrel)
    {
      // Relative paths are resolved against the project folder; absolute ones are only normalized.
      if (isrel)
        return Path.GetFullPath(Path.Combine(fProjectPath, path));
      return Path.GetFullPath(path);

    }
    private static String GetFullPath(String path, String filename, Boolean isrel)
    {
      // Like the instance overload, but resolves against a base folder given by the caller, so
      // static callers such as HasBeenBuilt can use it.
      if (isrel)
        return Path.GetFullPath(Path.Combine(path, filename));
      return Path.GetFullPath(filename);

    }

    private void AddSourceFile(String fileName)
    {
      // A file already added is reported as CE59 and sets the halt flag; it is not read a second
      // time.
      if (IsAlreadyIncluded(fileName))
      {
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgBa(fileName), "CE59"));
        fHaltOnCompileError = true;
        return;
      }
      IncludeFile(fileName);
    }

    public int ErrorCount
    {
      get
      {
        // Counts every stored message, including warnings and hints, not only errors.
        return Messages.Count;
      }
    }

    public string GetErrorLine(int i)
    {
      return BuildErrorText(Messages[i]).Replace('|', ':');
    }
    public string GetErrorMessage(int i)
    {
      return BuildErrorText(Messages[i]);
    }

    public static String NormalizeSeparators(String path)
    {
      // Converts backslashes only where the platform separator differs, for example "src\a.pas"
      // becomes "src/a.pas". On Windows the path is returned unchanged, and forward slashes are
      // never touched.
      if (Path.DirectorySeparatorChar != '\\')
        return path.Replace('\\', Path.DirectorySeparatorChar);
      else
        return path;
    }

    public static String GetClrDirectory()
    {
      string SysPath = Path.GetDirectoryName(typeof(string).Assembly.Location);
      // The registry is consulted only when the guard is overridden or the type System.MonoType
      // cannot be found. Otherwise the folder of the running core library is used.
      if (ExecutionGuard.Overridden || Type.GetType("System.MonoType", false, true) == null)
      {
        try
        {
          using (Microsoft.Win32.RegistryKey monokey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Novell\\Mono", false))
          {
            if (monokey == null)
              return SysPath;
            string Version = monokey.GetValue("DefaultCLR") as string;
            if (Version == null || Version == "")
              return SysPath;
            using (Microsoft.Win32.RegistryKey monokey2 = monokey.OpenSubKey(Version))
            {
              // DefaultCLR names a version subkey whose FrameworkAssemblyDirectory value gives the
              // base, and "mono\2.0" is appended to it. A missing subkey throws inside the try,
              // and the catch falls back to the core library folder.
              Version = monokey2.GetValue("FrameworkAssemblyDirectory") as string;
              if (Version != null && Version != "")
                return Path.Combine(Path.Combine(Version, "mono"), "2.0");
            }
          }
        }
        catch
        {
        }
      }
      return SysPath;
    }
    public static String GetMonoInstallRoot()
    {
      // The fallback is the parent of the core library folder, written with ".." and not
      // normalized.
      string SysPath = Path.Combine(Path.GetDirectoryName(typeof(string).Assembly.Location), "..");
      if (ExecutionGuard.Overridden || Type.GetType("System.MonoType", false, true) == null)
      {
        try
        {
          using (Microsoft.Win32.RegistryKey monokey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Novell\\Mono", false))
          {
            if (monokey == null)
              return SysPath;
            string Version = monokey.GetValue("DefaultCLR") as string;
            if (Version == null || Version == "")
              return SysPath;
            using (Microsoft.Win32.RegistryKey monokey2 = monokey.OpenSubKey(Version))
            {
              // Same lookup as GetClrDirectory, but the result stops at the "mono" folder.
              Version = monokey2.GetValue("FrameworkAssemblyDirectory") as string;
              if (Version != null && Version != "")
                return Path.Combine(Version, "mono");
            }
          }
        }
        catch
        {
        }
      }
      return SysPath;
    }
    public static bool IsMono
    {
      get
      {
        // True as soon as the Mono registry key exists; the key's contents are not read, and
        // exceptions are not caught here.
        using (Microsoft.Win32.RegistryKey monokey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Novell\\Mono", false))
        {
          if (monokey != null)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Returns the outer XML of every node that the XPath selects, joined in document order. It
    /// returns "" when nothing matches. It returns null when an argument is null, when a relative
    /// name has no project folder to resolve against, or when loading or querying fails.
    /// </summary>
    public string SelectXmlNodes(string Filename, string XPath)
    {
      if ((Filename == null) || (XPath == null))
        return null;
      try
      {
        if (!Path.IsPathRooted(Filename))
        {
          if (fProjectPath == null || fProjectPath.Length == 0)
            return null;
          Filename = Path.Combine(fProjectPath, Filename);
        }
        Filename = Path.GetFullPath(Filename);
        XmlDocument doc = (XmlDocument)fXmlCache[Filename];
        if (doc == null)
        {
          doc = new XmlDocument();
          // With no resolver, external DTDs and entities are not fetched while the document loads.
          doc.XmlResolver = null;
          doc.Load(Filename);
          // Only documents that loaded cleanly are cached, so a file that failed is tried again on
          // the next call.
          fXmlCache[Filename] = doc;
        }
        XmlNodeList nodes = doc.SelectNodes(XPath);
        if ((nodes == null) || (nodes.Count == 0))
          return "";
        String s = "";
        for (int count = 0; count < nodes.Count; count++)
          s += nodes[count].OuterXml;
        return s;
      }
      catch
      {
        return null;
      }
    }

    // A doc comment's include (CompilerProject.Options) is the nodes its path selects in its file.
    string ValidationOptions.ResolveInclude(string fileName, string path)
    {
      return SelectXmlNodes(fileName, path);
    }

    /// <summary>
    /// Reports whether the output file exists and is newer than every input that is checked. The
    /// inputs are the project file, each reference, the application icon, each project file not
    /// excluded from the build, and this compiler's own assembly. All times are UTC write times,
    /// and files that cannot be read are skipped. For example, an output written at 10:00 and a
    /// source saved at 10:05 give false. The method is static, so it recomputes the folders itself
    /// instead of using instance fields.
    /// </summary>
    public static bool HasBeenBuilt(IPriraraProject proj)
    {
      string proj_ProjectPath = proj.ProjectPath();
      string fwPath = ProjectCompiler.GetClrDirectory();
      string fwmonoPath = ProjectCompiler.GetMonoInstallRoot();
      string frameworkFolder = Path.GetDirectoryName(typeof(string).Assembly.Location);
      IPriraraProjectConfiguration localStatusView_SelectedConfig = proj.GetActiveConfiguration();
      if (localStatusView_SelectedConfig.FrameworkFolder != null && localStatusView_SelectedConfig.FrameworkFolder != "")
        frameworkFolder = localStatusView_SelectedConfig.FrameworkFolder;

      // The configured framework folder may itself hold macros; it is expanded with itself passed
      // as the framework argument.
      frameworkFolder = PathMacroExpander.Expand(frameworkFolder, frameworkFolder, fwmonoPath, fwPath, proj_ProjectPath);

      // Gives the project path the trailing separator that the ProjectDirectory setter would add,
      // so the macro expansion and joins below match a real build.
      if (!proj_ProjectPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        proj_ProjectPath = proj_ProjectPath + Path.DirectorySeparatorChar;
      String s = PathMacroExpander.Expand(localStatusView_SelectedConfig.OutputPath, frameworkFolder, fwmonoPath, fwPath, proj_ProjectPath);
      // An empty output path means the project folder, the same rule BuildProject uses.
      if (s == "")
        s = proj_ProjectPath;
      if (!Path.IsPathRooted(s))
        s = Path.Combine(proj_ProjectPath, s);
      int fileCount = proj.FileCount;
      DateTime maxDate = DateTime.MinValue;
      if (proj.ProjectFileName != null && File.Exists(proj.ProjectFileName))
      {
        try
        {
          DateTime tmpdate = File.GetLastWriteTimeUtc(proj.ProjectFileName);
          if (tmpdate > maxDate)
            maxDate = tmpdate;
        }
        catch
        {
        }
      }

      for (int cnt = 0; cnt < proj.ReferenceCount; cnt++)
      {
        DateTime tmpdate = ProjectCompiler.GetReferenceWriteTime(proj.Reference(cnt), proj_ProjectPath, fwPath, fwmonoPath, frameworkFolder);
        if (tmpdate > maxDate)
          maxDate = tmpdate;
      }
      String f1 = null;
      if (proj.Options.ApplicationIcon != null && proj.Options.ApplicationIcon != "")
      {
        f1 = GetFullPath(proj_ProjectPath, NormalizeSeparators(proj.Options.ApplicationIcon), !Path.IsPathRooted(proj.Options.ApplicationIcon));
        try
        {
          if (File.Exists(f1))
          {
            DateTime tmpdate = File.GetLastWriteTimeUtc(f1);
            if (tmpdate > maxDate)
              maxDate = tmpdate;
          }
        }
        catch
        {
        }
      }
      String basefilename = Path.Combine(NormalizeSeparators(s), proj.Options.AssemblyName);

      // Only Library, WinExe and Exe get an extension, matching how BuildProject names the output
      // file.
      switch (proj.Options.ProjectType)
      {
        case ProjectType.Library:
          basefilename += ".dll";
          break;
        case ProjectType.WinExe:
        case ProjectType.Exe:
          basefilename += ".exe";
          break;
      }
      for (int cnt = 0; cnt < fileCount; cnt++)
      {
        f1 = NormalizeSeparators(proj.File(cnt).Filename);
        // An app.config content file whose copy "<output>.config" is missing forces a rebuild,
        // whatever the timestamps say.
        if ((proj.File(cnt).BuildAction == BuildAction.Content) && f1.EndsWith(Path.DirectorySeparatorChar + "app.config", StringComparison.InvariantCultureIgnoreCase) &&
          !File.Exists(basefilename + ".config"))
          return false;

        if (!proj.File(cnt).ExcludeFromBuild)
        {
          try
          {
            if (File.Exists(GetFullPath(proj_ProjectPath, f1, !Path.IsPathRooted(f1))))
            {
              DateTime tmpdate = File.GetLastWriteTimeUtc(GetFullPath(proj_ProjectPath, f1, !Path.IsPathRooted(f1)));
              if (tmpdate > maxDate)
                maxDate = tmpdate;
            }
          }
          catch
          {
          }
        }
      }
      try
      {
        // Including the compiler's own assembly means that an updated compiler makes every project
        // out of date.
        DateTime tmpdate = File.GetLastWriteTimeUtc(typeof(ProjectCompiler).Assembly.Location);
        if (tmpdate > maxDate)
          maxDate = tmpdate;
      }
      catch
      {
      }
      // The output must be strictly newer. Equal times, or a reference that gave MaxValue, count
      // as not built.
      return File.Exists(basefilename) && File.GetLastWriteTimeUtc(basefilename) > maxDate;
    }

    /// <summary>
    /// Copying is skipped for Never, for a missing source, and when source and target are the
    /// same file.
    /// </summary>
    private void CopyProjectFile(IPriraraProjectFile projectFile, String a)
    {
      if (projectFile.CopyAction == FileCopyAction.Never)
        return;
      String fileName = NormalizeSeparators(projectFile.Filename);
      fileName = this.GetFullPath(fileName, !Path.IsPathRooted(fileName));
      if (!File.Exists(fileName))
        return;
      String s = Path.GetFullPath(Path.Combine(a, Path.GetFileName(fileName)));
      if (fileName == s)
        return;
      // PreserveNewest skips the copy when the target is at least as new as the source. Any other
      // action except Never overwrites the target on every build.
      if (projectFile.CopyAction == FileCopyAction.PreserveNewest &&
        File.Exists(s) && File.GetLastWriteTimeUtc(s) >= File.GetLastWriteTimeUtc(fileName))
        return;
      try
      {
        File.Copy(fileName, s, true);
        if (WithStatusDisplay)
          StatusView.Accept(CompilerStrings.FormatResource71(Path.GetFileName(fileName)));
      }
      catch
      {
        // Copy failures are shown on the status view only; they neither set the halt flag nor add
        // to Messages.
        if (WithStatusDisplay)
          StatusView.Accept(CompilerStrings.FormatResource70(fileName));
      }
    }

    public bool BuildProjectWithLogger(IPriraraProject project, IVisitable view, Boolean stopOnFirstError)
    {
      // The view is attached for this one build and detached in finally, even if BuildProject
      // throws.
      StatusView = view;
      try
      {
        return BuildProject(project, stopOnFirstError);
      }
      finally
      {
        StatusView = null;
      }
    }

    public static string NormalizeMessage(string str)
    {
      // Trims CR, LF, space and tab from both ends and turns inner CRLF or CR into a space. For
      // example "  failed\r\nnow\r\n" becomes "failed now".
      return str.Trim(new char[] { '\r', '\n', ' ', '\t' }).Replace("\r\n", " ").Replace("\r", " ");
    }

    private void SuppressCompilerMessages()
    {
      string et = CompilerStrings.StringError;
      // Walks backwards so that RemoveAt does not skip the message after a removed one. Errors are
      // kept whatever their code.
      for (int i = Messages.Count - 1; i >= 0; i--)
      {
        CompilerMessage msg = Messages[i];
        if (!(msg.ErrorType() == et) && Array.IndexOf(SuppressWarnings, msg.Code()) != -1)
          Messages.RemoveAt(i);
      }
    }

    /// <summary>
    /// Needs exactly four dot-separated parts, each from 0 to 65535; a null or empty string means
    /// 0.0.0.0. "1.2.3" fails on the part count and "1.2.3.70000" fails on overflow, and both
    /// surface as "Invalid Version".
    /// </summary>
    public static ushort[] ParseVersion(string Str)
    {
      if (Str == null || Str == "")
        Str = "0.0.0.0";

      string[] tmpvers = Str.Split('.');
      if (tmpvers.Length != 4)
        throw new Exception("Invalid Version");
      ushort[] victory = new ushort[4];
      try
      {
        victory[0] = ushort.Parse(tmpvers[0], NumberFormatInfo.InvariantInfo);
        victory[1] = ushort.Parse(tmpvers[1], NumberFormatInfo.InvariantInfo);
        victory[2] = ushort.Parse(tmpvers[2], NumberFormatInfo.InvariantInfo);
        victory[3] = ushort.Parse(tmpvers[3], NumberFormatInfo.InvariantInfo);
        return victory;
      }
      catch
      {
        throw new Exception("Invalid Version");
      }
    }

    /// <summary>
    /// Include handler for the compiler. One pair of surrounding quotes is removed when there is
    /// text inside, so "\"defs.inc\"" becomes defs.inc. Any folder part is then dropped and the
    /// name is looked up in fIncludeFiles. Only .inc files added to the project with the Compile
    /// action can be served; an unknown name returns false.
    /// </summary>
    private bool ResolveInclude(CompilerProject project, string currentFile, ref string fileName, ref string content)
    {
      if (fileName.StartsWith("\"", StringComparison.Ordinal) && fileName.EndsWith("\"", StringComparison.Ordinal) && fileName.Length >= 3)
        fileName = fileName.Substring(1, fileName.Length - 2);
      try
      {
        fileName = Path.GetFileName(fileName);
        content = fIncludeFiles[fileName];
        return content != null;
      }
      catch
      {
        return false;
      }
    }

    private static string[] ToStringArray(StringCollection items)
    {
      // A null collection gives null, and an empty one gives an empty array.
      if (items == null)
        return null;
      string[] result = new string[items.Count];
      for (int i = items.Count - 1; i >= 0; i--)
        result[i] = items[i];
      return result;
    }

    public static bool Is64BitProcess()
    {
      // Tests pointer size, so the answer describes the running process, not the operating system.
      return Marshal.SizeOf(typeof(IntPtr)) == 8;
    }

    /// <summary>
    /// Runs after the file pass. It loads every reference and fails early if any reference is
    /// missing or cannot be loaded. It then configures the compiler from the project and the active
    /// configuration, adds the sources and compiles. After that it sets the emitter's parameters
    /// from the results and writes the output. It returns false on the first step that fails; the
    /// details are in the project diagnostics or in Messages.
    /// </summary>
    private bool GenerateAssembly(CompilerProject project, AssemblyImporter importer, IPriraraProjectConfiguration config)
    {
      bool failed = false;
      for (int i = 0; i < fDefines.Count; i++)
      {
        string define = fDefines[i].Trim();
        if (define.Length != 0)
          project.Defines.Add(define);
      }
      bool hasMscorlib = false;
      AssemblyName mscorlibName = null;
      // Removes later entries whose names match an earlier entry ignoring case, so the first keeps
      // its place. For example [A.dll, B.dll, a.dll] becomes [A.dll, B.dll].
      for (int i = fReferences.Count - 1; i >= 0; i--)
      {
        for (int j = 0; j < i; j++)
        {
          if (string.Compare(fReferences[i].ReferenceName, fReferences[j].ReferenceName, true, CultureInfo.InvariantCulture) == 0)
          {
            fReferences.RemoveAt(i);
            break;
          }
        }
      }
      // Runs parallel to fReferences as it stands now. References appended after compilation have
      // no slot here, which is why the later loop checks i < loadedNames.Length.
      AssemblyName[] loadedNames = new AssemblyName[fReferences.Count];
      for (int i = 0; i < fReferences.Count; i++)
      {
        try
        {
          if (!File.Exists(fReferences[i].ReferenceName))
          {
            // A missing file is recorded and the loop goes on, so every missing reference is
            // reported in one pass.
            failed = true;
            project.AddDiagnostic(null, OpCode.GenReferenceNotFound, fReferences[i].ReferenceName);
          }
          else
          {
            fReferences[i].FriendlyNames = new List<string>();
            loadedNames[i] = project.Resolver.LoadAssembly(fReferences[i].ReferenceName, fReferences[i].Friendly, fReferences[i].FriendlyNames);
            // mscorlib is recognised by file name alone. When the project references it, the
            // framework copy is not loaded. A retargetable assembly that is not marked
            // IgnoreVersion is recorded through AddRejection.
            if (fReferences[i].ReferenceName.EndsWith("mscorlib.dll", StringComparison.InvariantCultureIgnoreCase))
              hasMscorlib = true;
            else if ((loadedNames[i].Flags & AssemblyNameFlags.Retargetable) != 0 && !fReferences[i].IgnoreVersion)
              project.AddRejection(null, OpCode.EcwReferenceShouldBeIgnoreVersion, loadedNames[i].Name);
          }
          ExecutionGuard.ThrowIfLocked();
        }
        catch (GuardViolationException)
        {
          project.AddDiagnostic(null, OpCode.GenCompilationAborted, "");
          return false;
        }
        catch (Exception ex)
        {
          failed = true;
          project.AddDiagnostic(null, OpCode.GenCannotLoadReference, fReferences[i].ReferenceName + " " + ex.Message);
        }
      }
      try
      {
        if (!hasMscorlib)
          mscorlibName = project.Resolver.LoadAssembly(Path.Combine(fFXFrameworkFolder, "mscorlib.dll"), false, null);
      }
      catch
      {
        failed = true;
        project.AddDiagnostic(null, OpCode.GenCannotLoadReference, Path.Combine(fFXFrameworkFolder, "mscorlib.dll"));
      }
      // Any reference or mscorlib failure stops here, before the emitter is created.
      if (failed)
        return false;

      ModuleEmitter emitter = new ModuleEmitter(project, fContext);
      emitter.SelectGenerator("DotNet");
      emitter.Initialize();
      emitter.SetCompilationParameter("MDVer", importer.GetMetadataVersion());
      emitter.SetCompilationParameter("CompactFramework", importer.IsCompactFramework());
      // The metadata version from the importer decides the features: above 0 enables parallel
      // support and the GENERICS define, and 6 or higher enables dynamic types.
      project.IsParallelSupported = (int)importer.GetMetadataVersion() > 0;
      project.EnableDynamicTypes = (int)importer.GetMetadataVersion() >= 6;
      importer.UseTypeCache = false;
      if (project.IsParallelSupported)
        project.Defines.Add("GENERICS");
      project.EmitDebugSymbols = fProject.Options.AllowLegacyCreate;
      project.Settings = fPathAliases;
      project.AbortOnRejection = config.TreatWarningsAsErrors;
      project.ShowWarnings = config.WarnOnCaseMismatch;
      project.Options = this;
      project.Context = fContext;
      project.ReportErrors = false;
      project.AllowUnsafeCode = true;
      project.CompatibilityMode = fProject.Options.DelphiCompatibility;
      project.CheckOverflow = fProject.Options.DelphiDivide;
      project.IsCaseSensitive = config.UseXmlDoc;
      // Sources go in the order the project listed them; the first one that AddSource rejects ends
      // generation.
      for (int i = 0; i < fSourceFiles.Count; i++)
      {
        if (!project.AddSource(fSourceFiles.Keys[i], fSourceFiles[i]))
          return false;
        ExecutionGuard.ThrowIfLocked();
      }
      project.ScopeName = fProjectPath;
      project.AssertEnabled = config.EnableAssert;
      project.ShowHints = fProject.Options.AllowGlobals;
      project.ShowGenericDetails = !fProject.Options.NoRequireOutParam;
      project.SuppressedCodes = SuppressWarnings;
      project.IsCompleted = fProject.Options.UnsafeCode;
      project.EmitAssemblyInfo = fProject.Options.AllowLegacyWith;
      project.AddDefines(fProject.Options.DefaultUses.Replace(";", ","));
      project.HasExtension = config.CodeFlowAnalysis;
      project.TargetTypeName = config.FutureHelperClassName;
      project.UseExtensionHost = config.RequireExplicitLocalInitialization;
      project.TraceEnabled = true;
      if (config.DebugClass != null && config.DebugClass != "")
        project.AssertClassName = config.DebugClass;
      if (config.DebugMethodName != null && config.DebugMethodName != "")
        project.AssertMethodName = config.DebugMethodName;
      // The emitter subscribes before Compile so that it receives the finished-compilation event.
      project.Finished += new FinishedHandler(emitter.OnCompileFinished);
      if (!project.Compile())
        return false;
      ExecutionGuard.ThrowIfLocked();

      if (fProject.Options.ApplicationIcon != null && fProject.Options.ApplicationIcon != "")
      {
        try
        {
          // The icon path resolves against the project folder when it is relative; if it cannot be
          // opened, GenCannotOpenFile is recorded and generation stops.
          using (FileStream iconStream = new FileStream(this.GetFullPath(fProject.Options.ApplicationIcon, !Path.IsPathRooted(fProject.Options.ApplicationIcon)), FileMode.Open, FileAccess.Read))
          {
            byte[] iconData = new byte[iconStream.Length];
            emitter.SetCompilationParameter("IconFile", iconData);
            iconStream.Read(iconData, 0, (int)iconStream.Length);
          }
        }
        catch
        {
          project.AddDiagnostic(null, OpCode.GenCannotOpenFile, this.GetFullPath(fProject.Options.ApplicationIcon, !Path.IsPathRooted(fProject.Options.ApplicationIcon)));
          return false;
        }
      }
      emitter.IsLibrary = fProject.Options.ProjectType == ProjectType.Library;
      emitter.IsDebug = fProject.Options.ProjectType == ProjectType.WinExe;
      emitter.EmitLineInfo = config.EmitLineInfo;
      emitter.SetCompilationParameter("XmlAllMembers", config.XmlAllMembers);
      emitter.SetCompilationParameter("UnmanagedResourceFiles", ToStringArray(fUnmanagedResources));
      emitter.SetCompilationParameter("DebugPDB", config.GeneratePDB);
      emitter.SetCompilationParameter("DebugMDB", config.GenerateMDB);
      emitter.SetCompilationParameter("RuntimeMode", config.CpuType);
      emitter.SetCompilationParameter("RuntimeVersion", config.RuntimeVersion);
      if (fProject.Options.DefaultClassName != null && fProject.Options.DefaultClassName.Trim() != "")
        emitter.MainTypeName = fProject.Options.DefaultClassName;
      emitter.SetCompilationParameter("XmlDocOptions", config.XmlDocWarning);
      // The XML documentation file sits next to the output with an .xml extension, for example
      // bin\App.dll gives bin\App.xml.
      if (config.UseXmlDoc)
        emitter.SetCompilationParameter("XmlDocFilename", Path.ChangeExtension(fOutputPath, ".xml"));
      emitter.SetCompilationParameter("HasTranslations", fHasTranslations);

      if (project.ReferencedAssemblies != null)
      {
        // Assemblies that the compiler pulled in are added as further references, named by their
        // CodeBase.
        for (int i = 0; i < project.ReferencedAssemblies.Count; i++)
        {
          AssemblyReference extraReference = new AssemblyReference();
          AssemblyName extraName = project.ReferencedAssemblies[i];
          extraReference.LoadAssemblyName(extraName);
          extraReference.ReferenceName = extraName.CodeBase;
          fReferences.Add(extraReference);
        }
      }
      CompileReference[] compileReferences = new CompileReference[fReferences.Count];
      for (int i = 0; i < fReferences.Count; i++)
      {
        AssemblyReference reference = fReferences[i];
        if (i < loadedNames.Length)
          reference.LoadAssemblyName(loadedNames[i]);
        compileReferences[i] = reference;
      }
      emitter.SetCompilationParameter("References", compileReferences);
      if (!hasMscorlib)
      {
        CompileReference mscorlibReference = new CompileReference();
        mscorlibReference.LoadAssemblyName(mscorlibName);
        emitter.SetCompilationParameter("References", new CompileReference[] { mscorlibReference });
      }
      // An empty internal name falls back to the project's assembly name.
      if (fProject.Options.InternalAssemblyName == "")
        emitter.SetCompilationParameter("MainAssemblyName", fProject.Options.AssemblyName);
      else
        emitter.SetCompilationParameter("MainAssemblyName", fProject.Options.InternalAssemblyName);
      // Version parse failures go to Messages through ReportMessage, not to the project
      // diagnostics, and stop generation before Generate runs.
      try
      {
        emitter.SetCompilationParameter("Version", ParseVersion(fAssemblyVersion));
      }
      catch
      {
        global::ErrorMessage versionError = new global::ErrorMessage();
        versionError.ErrorCode = OpCode.GenCustomError;
        versionError.Text = CompilerStrings.GenUnableToParseProjectVersion;
        ReportMessage(versionError);
        return false;
      }
      try
      {
        emitter.SetCompilationParameter("FileVersion", ParseVersion(fProject.Options.AssemblyFileVersion));
      }
      catch
      {
        global::ErrorMessage fileVersionError = new global::ErrorMessage();
        fileVersionError.ErrorCode = OpCode.GenCustomError;
        fileVersionError.Text = CompilerStrings.GenUnableToParseFileVersion;
        ReportMessage(fileVersionError);
        return false;
      }
      emitter.SetCompilationParameter("Locale", "");
      emitter.SetCompilationParameter("ManagedResources", fManagedResources);
      emitter.SetCompilationParameter("AssemblyKeyName", fProject.Options.AssemblyKeyName);
      emitter.SetCompilationParameter("AssemblyKeyFile", fProject.Options.AssemblyKeyFile);
      emitter.SetCompilationParameter("AssemblyDelaySign", fProject.Options.AssemblyDelaySign);
      emitter.OutputName = fOutputPath;
      // The emitter is disposed whether Generate succeeds, returns false or throws, including a
      // guard violation from the check before it.
      try
      {
        ExecutionGuard.ThrowIfLocked();
        if (!emitter.Generate())
          return false;
      }
      finally
      {
        emitter.Dispose();
      }
      return true;
    }

    /// <summary>
    /// Builds one project and returns true only when the assembly was generated and any COM
    /// registration succeeded. Before calling GenerateAssembly it runs the file pass, which fills
    /// the defines, references, sources, includes and resources that GenerateAssembly reads. After
    /// the build it merges the compiler's messages and applies warning suppression.
    /// </summary>
    public bool BuildProject(IPriraraProject project, Boolean stopOnFirstError)
    {
      // Clears the guard's lock so that checks from an earlier build do not stop this one.
      ExecutionGuard.locked = false;
      fProject = project;
      WithStatusDisplay = StatusView != null;
      fHaltOnCompileError = false;
      try
      {
        // The up-to-date shortcut is only taken when UseCache is true. It then returns success
        // without compiling.
        if (fUseCache && HasBeenBuilt(project))
        {
          if (WithStatusDisplay)
            StatusView.Accept(CompilerStrings.StatusNoChanges);
          return true;
        }
        // A project directory set by the caller is kept; only a null one is taken from the
        // project.
        if (ProjectDirectory == null)
          ProjectDirectory = project.ProjectPath();
        ProjectDirectory = NormalizeSeparators(ProjectDirectory);
        IPriraraProjectConfiguration config = project.GetActiveConfiguration();
        if (config.FrameworkFolder != null && config.FrameworkFolder != "")
          fFXFrameworkFolder = config.FrameworkFolder;
        // A framework folder set in the configuration replaces the default before macros are
        // expanded; every later framework-relative path uses the result.
        fFXFrameworkFolder = PathMacroExpander.Expand(NormalizeSeparators(fFXFrameworkFolder), fFXFrameworkFolder, fFrameworkRoot, fClrDirectory, fProjectPath);
        string outputFolder = PathMacroExpander.Expand(NormalizeSeparators(config.OutputPath), fFXFrameworkFolder, fFrameworkRoot, fClrDirectory, fProjectPath);
        // An empty output path means the project folder, and a relative one is taken relative to
        // it.
        if (outputFolder == "")
          outputFolder = fProjectPath;
        if (!Path.IsPathRooted(outputFolder))
          outputFolder = Path.Combine(fProjectPath, outputFolder);
        CompilerProject compilerProject = new CompilerProject();
        AssemblyImporter importer = new AssemblyImporter(compilerProject);
        compilerProject.Resolver = importer;
        // Compiler messages are displayed as they arrive and gathered later in the finally block;
        // #include-style requests are served from fIncludeFiles by ResolveInclude.
        compilerProject.MessageReceived += new MessageHandler(DisplayMessage);
        compilerProject.ResolveReference += new ResolveTypeHandler(ResolveInclude);
        bool success = false;
        string regAsm = "";
        try
        {
          try
          {
            // For example, output folder bin\, assembly name App and type Library give
            // bin\App.dll. Other project types get no extension.
            fOutputPath = Path.Combine(outputFolder, project.Options.AssemblyName);
            switch (project.Options.ProjectType)
            {
              case ProjectType.Library:
                fOutputPath += ".dll";
                break;
              case ProjectType.WinExe:
              case ProjectType.Exe:
                fOutputPath += ".exe";
                break;
            }
            try
            {
              // Folder creation errors are ignored; a folder that cannot be created shows up later
              // when the output is written.
              Directory.CreateDirectory(Path.GetDirectoryName(fOutputPath));
            }
            catch
            {
            }
            // With COM interop on, the previous output is unregistered with RegAsm /u before
            // rebuilding; the outcome of Run is not checked.
            if (config.RegisterComInterop)
            {
              if (WithStatusDisplay)
                StatusView.Accept(CompilerStrings.StatusUnregisteringcomInterop);
              regAsm = Path.Combine(fFXFrameworkFolder, "RegAsm.exe");
              string unregisterArguments = "\"" + fOutputPath + "\" /u";
              ProcessRunner unregister = new ProcessRunner(regAsm, unregisterArguments, false);
              unregister.Run();
            }
            if (WithStatusDisplay)
              StatusView.Accept(CompilerStrings.StatusPreparingResources);
            AddConditionalDefines(config.ConditionalDefines);
            int count = project.ReferenceCount;
            // References are resolved before the file loop, because the .licx handling in that
            // loop loads every entry of fReferences.
            for (int i = 0; i < count; i++)
              ResolveReference(project.Reference(i), outputFolder);
            string defaultNamespace = "";
            if (project.Options.DefaultNamespace != null && project.Options.DefaultNamespace.Length > 0)
              defaultNamespace = project.Options.DefaultNamespace + ".";
            count = project.FileCount;
            // Maps each full source path to its designable class name. This pass runs before the
            // main file loop, so a .resx listed before its .pas file still finds the class.
            NameValueCollection designableClasses = new NameValueCollection();
            for (int i = 0; i < count; i++)
            {
              if (!project.File(i).ExcludeFromBuild && project.File(i).DesignableClassName != null && project.File(i).DesignableClassName != "")
              {
                string designFile = NormalizeSeparators(project.File(i).Filename);
                designableClasses.Add(this.GetFullPath(designFile, !Path.IsPathRooted(designFile)), project.File(i).DesignableClassName);
              }
            }
            // Commas and semicolons both separate codes. For example "cw1, cw2;x" gives CW1, CW2
            // and X. The list must not be null.
            SuppressWarnings = config.SuppressWarnings.Replace(',', ';').Split(';');
            for (int i = SuppressWarnings.Length - 1; i >= 0; i--)
              SuppressWarnings[i] = SuppressWarnings[i].Trim().ToUpper(CultureInfo.InvariantCulture);
            for (int i = 0; i < count; i++)
            {
              if (!project.File(i).ExcludeFromBuild)
              {
                // Each file included in the build is copied by its CopyAction before its build
                // action is handled, whatever that action is.
                CopyProjectFile(project.File(i), outputFolder);
                string fileName;
                switch (project.File(i).BuildAction)
                {
                  case BuildAction.None:
                    break;
                  case BuildAction.Compile:
                    fileName = NormalizeSeparators(project.File(i).Filename);
                    try
                    {
                      AddSourceFile(this.GetFullPath(fileName, !Path.IsPathRooted(fileName)));
                    }
                    catch
                    {
                      ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgAs(fileName), "CE48"));
                      fHaltOnCompileError = true;
                    }
                    break;
                  case BuildAction.EmbeddedResource:
                    fileName = NormalizeSeparators(project.File(i).Filename);
                    fileName = this.GetFullPath(fileName, !Path.IsPathRooted(fileName));
                    // A missing embedded resource ends the build at once with CE57. The finally
                    // block still merges the messages and disposes the compiler.
                    if (!File.Exists(fileName))
                    {
                      ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage008(fileName), "CE57"));
                      fHaltOnCompileError = true;
                      return false;
                    }
                    // The extension picks the handling: .res files become unmanaged resources,
                    // .licx files are compiled into a licenses resource, .resx files are
                    // converted, and any other file is embedded byte for byte.
                    string extension = Path.GetExtension(fileName).ToLowerInvariant();
                    if (extension == ".res")
                    {
                      fUnmanagedResources.Add(fileName);
                    }
                    else if (extension == ".licx")
                    {
                      AddLicenses(fileName);
                    }
                    else if (extension == ".resx")
                    {
                      // Resource naming for a .resx file. When the sibling .pas file has a
                      // designable class, the prefix is "Class.". When the .pas exists without
                      // one, RW1 is reported and file-based naming is used. When there is no .pas,
                      // a culture suffix is tried. For example Form1.de.resx gives the culture
                      // "de" and looks up Form1.pas; a class MainForm there gives "MainForm.de.".
                      string culture = null;
                      string resourcePrefix = defaultNamespace;
                      string sourceFile = Path.ChangeExtension(fileName, ".pas");
                      string className = designableClasses[sourceFile];
                      if (className != null && className.Length > 0)
                      {
                        resourcePrefix = className + ".";
                      }
                      else
                      {
                        if (File.Exists(sourceFile))
                        {
                          ReportMessage(new ErrorMessage(CompilerStrings.StringWarning, CompilerStrings.FormatOneArgAw(fileName), "RW1"));
                        }
                        else
                        {
                          sourceFile = Path.ChangeExtension(fileName, null);
                          // The length of at least 3 counts the dot, so it needs a culture of at
                          // least two characters such as ".de". Without a class for the base file,
                          // the culture is dropped again.
                          if (Path.GetExtension(sourceFile).Length >= 3)
                          {
                            culture = Path.GetExtension(sourceFile).Substring(1);
                            sourceFile = Path.ChangeExtension(sourceFile, ".pas");
                            className = designableClasses[sourceFile];
                            if (className != null && className.Length > 0)
                              resourcePrefix = className + "." + culture + ".";
                            else
                              culture = null;
                          }
                        }
                        if (culture == null)
                        {
                          if (!project.File(i).FullyQualifiedResourceName)
                            resourcePrefix = Path.GetFileNameWithoutExtension(project.File(i).Filename);
                          else
                            resourcePrefix += Path.ChangeExtension(project.File(i).Filename, null).Replace(Path.AltDirectorySeparatorChar, '.').Replace(Path.DirectorySeparatorChar, '.').Replace("..", ".");
                          if (!resourcePrefix.EndsWith(".", StringComparison.Ordinal))
                            resourcePrefix += ".";
                        }
                      }
                      if (!File.Exists(fileName))
                      {
                        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgAr(fileName), "CE49"));
                        fHaltOnCompileError = true;
                      }
                      else
                      {
                        try
                        {
                          AddResxResource(fileName, project.File(i).FullyQualifiedResourceName, resourcePrefix, outputFolder, culture);
                        }
                        catch (Exception resxError)
                        {
                          // A conversion failure adds a hint with the full exception text, then an
                          // error naming the file; both carry CE50.
                          ReportMessage(new ErrorMessage(CompilerStrings.StringHint, resxError.ToString(), "CE50"));
                          ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage002(fileName), "CE50"));
                          fHaltOnCompileError = true;
                        }
                      }
                    }
                    else
                    {
                      try
                      {
                        using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                          int length = (int)stream.Length;
                          byte[] data = new byte[length];
                          stream.Read(data, 0, length);
                          string resourceName;
                          // Raw resources keep their extension in the name. For example
                          // Images\logo.png gives "logo.png", or "App.Images.logo.png" with full
                          // qualification. The qualification flag is also passed as the resource's
                          // Public flag.
                          if (!project.File(i).FullyQualifiedResourceName)
                            resourceName = Path.GetFileName(project.File(i).Filename);
                          else
                            resourceName = defaultNamespace + project.File(i).Filename.Replace(Path.AltDirectorySeparatorChar, '.').Replace(Path.DirectorySeparatorChar, '.').Replace("..", ".");
                          AddManagedResource(resourceName, project.File(i).FullyQualifiedResourceName, data, null);
                        }
                      }
                      catch
                      {
                        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage008(fileName), "CE49"));
                        fHaltOnCompileError = true;
                      }
                    }
                    break;
                  case BuildAction.Content:
                    fileName = NormalizeSeparators(project.File(i).Filename);
                    fileName = this.GetFullPath(fileName, !Path.IsPathRooted(fileName));
                    // An app.config content file is copied beside the output as "<output>.config",
                    // for example App.exe.config; copy errors are ignored.
                    if (fileName.EndsWith(Path.DirectorySeparatorChar + "app.config", StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
                    {
                      try
                      {
                        File.Copy(fileName, fOutputPath + ".config", true);
                      }
                      catch
                      {
                      }
                    }
                    break;
                }
              }
            }
            if (WithStatusDisplay && !fHaltOnCompileError)
              StatusView.Accept(CompilerStrings.StatusCompiling);
            // With the halt flag set, success stays false and GenerateAssembly is not called; the
            // collected messages explain why.
            if (fHaltOnCompileError)
              success = false;
            else
              success = GenerateAssembly(compilerProject, importer, config);
          }
          catch (GuardViolationException)
          {
            // Guard and too-many-messages exceptions inside the build end it quietly; the finally
            // block still merges the compiler's own messages.
            return false;
          }
          catch (CompilerProject.TooManyMessagesException)
          {
            return false;
          }
          catch (Exception ex)
          {
            // With the flag on, the report carries the exception message and stack trace; with it
            // off, only a generic internal-error message is stored.
            if (FeatureFlags.Enabled)
            {
              StringBuilder details = new StringBuilder();
              details.Append(CompilerStrings.ExceptionInCompiler);
              details.Append(ex.Message);
              if (ex.StackTrace != null && ex.StackTrace != "")
              {
                details.Append(CompilerStrings.StackTrace);
                details.Append(ex.StackTrace);
              }
              ReportMessage(new ErrorMessage(CompilerStrings.StringError, details.ToString(), "CE56"));
            }
            else
            {
              global::ErrorMessage internalError = new global::ErrorMessage();
              internalError.ErrorCode = OpCode.GenInternalError;
              internalError.Text = "IECW";
              ReportMessage(internalError);
            }
            fHaltOnCompileError = true;
            return false;
          }
        }
        finally
        {
          // Messages from the compiler are appended after those this class reported itself. The
          // compiler and any resource AppDomain holder are disposed, so the next build creates a
          // fresh holder when it needs one.
          for (int i = 0; i < compilerProject.GetMessageCount(); i++)
            fMessages.Add(compilerProject.GetMessage(i));
          compilerProject.Dispose();
          if (fContext.ResourceDomain != null)
          {
            fContext.ResourceDomain.Dispose();
            fContext.ResourceDomain = null;
          }
        }
        // Suppression runs after the merge, so that compiler warnings with listed codes are
        // removed from Messages too.
        if (SuppressWarnings.Length > 0)
          SuppressCompilerMessages();
        if (success)
        {
          // Registration runs only after a successful build, with RegAsm "/t /s". If it fails,
          // CE53 is reported and the build returns false even though the assembly was written.
          if (config.RegisterComInterop)
          {
            if (WithStatusDisplay)
              StatusView.Accept(CompilerStrings.StatusRegisteringForcomInterop);
            regAsm = Path.Combine(fFXFrameworkFolder, "RegAsm.exe");
            string registerArguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" /t /s", fOutputPath);
            ProcessRunner register = new ProcessRunner(regAsm, registerArguments, true);
            try
            {
              register.Run();
            }
            catch (Exception registerError)
            {
              ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage007(NormalizeMessage(registerError.Message)), "CE53"));
              return false;
            }
          }
          if (WithStatusDisplay)
            StatusView.Accept(CompilerStrings.StatusCompileComplete);
        }
        return success;
      }
      catch (GuardViolationException)
      {
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.CompilationAborted, "CE106"));
        return false;
      }
      catch (CompilerProject.TooManyMessagesException)
      {
        return false;
      }
      catch (Exception ex)
      {
        // This catch sees exceptions from outside the inner build, such as the up-to-date check
        // and the folder setup. It always reports the detailed text, whatever the feature flag
        // says.
        StringBuilder details = new StringBuilder();
        details.Append(CompilerStrings.ExceptionInCompiler);
        details.Append(ex.Message);
        if (ex.StackTrace != null && ex.StackTrace != "")
        {
          details.Append(CompilerStrings.StackTrace);
          details.Append(ex.StackTrace);
        }
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, details.ToString(), "CE56"));
        fHaltOnCompileError = true;
        return false;
      }
    }

    /// <summary>
    /// Converts one .resx file in the AppDomain held by the shared ContextInfo and adds the result
    /// as a public managed resource tagged with the culture. The domain is created on first use and
    /// reused by later .resx and .licx files until BuildProject disposes it. Failures set the halt
    /// flag instead of throwing.
    /// </summary>
    private void AddResxResource(string fileName, bool fullyQualified, string resourcePrefix, string outputFolder, string culture)
    {
      string resourceName = resourcePrefix;
      // The prefix already ends with a dot, so "App.Res.Strings." becomes
      // "App.Res.Strings.resources".
      if (fullyQualified)
        resourceName += "resources";
      if (StatusView != null)
        StatusView.Accept(CompilerStrings.FormatResource72(resourceName));
      try
      {
        if (Resources.ResourceDomain == null)
          Resources.ResourceDomain = new AppDomainHolder();
      }
      catch
      {
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.GenUnableToCreateAppdomain, "CE54", fileName, 0, 0));
        fHaltOnCompileError = true;
        return;
      }
      try
      {
        byte[] data = Resources.ResourceDomain.ConvertResx(fileName);
        AddManagedResource(resourceName, true, data, culture);
        ExecutionGuard.ThrowIfLocked();
      }
      catch
      {
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatOneArgMessage013(fileName), "CE54", fileName, 0, 0));
        fHaltOnCompileError = true;
      }
    }

    /// <summary>
    /// Compiles a .licx file into a licenses resource named after the output file, for example
    /// App.exe.licenses. A missing or empty file is skipped without any message.
    /// </summary>
    private void AddLicenses(string fileName)
    {
      if (!File.Exists(fileName))
        return;
      FileInfo info = new FileInfo(fileName);
      if (info.Length == 0L)
        return;
      if (StatusView != null)
        StatusView.Accept(CompilerStrings.FormatResource72(fileName));
      try
      {
        if (Resources.ResourceDomain == null)
          Resources.ResourceDomain = new AppDomainHolder();
      }
      catch
      {
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.GenUnableToCreateAppdomain, "CE54"));
        fHaltOnCompileError = true;
        return;
      }
      try
      {
        // Every resolved reference is loaded into the resource domain first, so the license
        // compiler can find the component types; this depends on references being resolved before
        // the file loop.
        for (int i = 0; i < fReferences.Count; i++)
        {
          Resources.ResourceDomain.LoadAssembly(fReferences[i].ReferenceName);
          ExecutionGuard.ThrowIfLocked();
        }
        byte[] data = Resources.ResourceDomain.CompileLicenses(fileName, fProject.ProjectFileName, fOutputPath);
        AddManagedResource(Path.GetFileName(fOutputPath) + ".licenses", true, data, null);
      }
      catch (Exception ex)
      {
        int line = 0;
        // A LicenseGenerationException supplies the failing line, and its inner exception gives
        // the type and text that are reported.
        if (ex is LicenseGenerationException)
        {
          line = ((LicenseGenerationException)ex).Line;
          ex = ex.InnerException;
        }
        ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.FormatTwoArgsI(ex.GetType().ToString(), ex.Message), "CE60", fileName, line, 0));
        // A BadImageFormatException gets a second CE60 error with further guidance, at the same
        // file and line.
        if (ex is BadImageFormatException)
          ReportMessage(new ErrorMessage(CompilerStrings.StringError, CompilerStrings.GenErrorWhileProcessingLicenses2, "CE60", fileName, line, 0));
        fHaltOnCompileError = true;
      }
    }
  }
}
