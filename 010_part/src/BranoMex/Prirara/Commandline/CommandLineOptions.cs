namespace BranoMex.Prirara.Commandline
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using BranoMex.Prirara.Project;
  using global::Project.References;
  using CompilerStrings = BranoMex.Prirara.Compiler.Properties.Resources;

  /// <summary>
  /// The compiler's command line: either one project file, or source files with switches that
  /// describe the project the files make up. Switches start with '/' or '-'; a value follows ':'.
  ///   /out:file /type:exe|winexe|library /ref:assembly[;...] /define:list /cputype:anycpu|x86|x64|ia64
  /// are for source files only; /config:name picks a project's configuration; /stoponerror for both.
  /// </summary>
  public class CommandLineOptions
  {
    public const string Usage = "(project file | source files) [/out:file] [/type:exe|winexe|library] [/ref:assembly[;...]] [/define:list] [/cputype:anycpu|x86|x64|ia64] [/config:name] [/stoponerror]";

    private static readonly string[] sourceOnlySwitches = new string[] { "out", "type", "ref", "define", "cputype" };
    private static readonly string[] valueSwitches = new string[] { "out", "type", "ref", "define", "cputype", "config" };

    private string projectFile;
    private List<string> sourceFiles = new List<string>();
    private Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private List<string> references = new List<string>();
    private bool stopOnFirstError;

    public string ProjectFile { get { return projectFile; } }
    public IList<string> SourceFiles { get { return sourceFiles; } }
    public bool StopOnFirstError { get { return stopOnFirstError; } }

    /// <summary>
    /// Reads the arguments; a mistake in them throws ArgException with the compiler's message.
    /// </summary>
    public static CommandLineOptions Parse(string[] args)
    {
      if (args == null || args.Length == 0)
        throw new ArgException(Usage);
      CommandLineOptions options = new CommandLineOptions();
      foreach (string arg in args)
      {
        if (IsSwitch(arg))
          options.ReadSwitch(arg);
        else if (IsProjectFile(arg))
        {
          if (options.projectFile != null || options.sourceFiles.Count > 0)
            throw new ArgException(arg);
          options.projectFile = arg;
        }
        else
        {
          if (options.projectFile != null)
            throw new ArgException(arg);
          options.sourceFiles.Add(arg);
        }
      }
      if (options.projectFile == null && options.sourceFiles.Count == 0)
        throw new ArgException(Usage);
      if (options.projectFile != null)
      {
        foreach (string name in sourceOnlySwitches)
          if (options.switches.ContainsKey(name) || (name == "ref" && options.references.Count > 0))
            throw new ArgException(CompilerStrings.COSwitchNotAllowedWhenCompilingProject, "/" + name);
      }
      return options;
    }

    /// <summary>
    /// "-x" is a switch; so is "/x" unless its name part reads as a path ("/tmp/a.pas").
    /// </summary>
    private static bool IsSwitch(string arg)
    {
      if (arg.Length < 2)
        return false;
      if (arg[0] == '-')
        return true;
      if (arg[0] != '/')
        return false;
      string name = arg.Substring(1).Split(':')[0];
      return name.IndexOf('/') < 0 && name.IndexOf('.') < 0;
    }

    /// <summary>
    /// A project file is an XML file; sources are anything else.
    /// </summary>
    private static bool IsProjectFile(string fileName)
    {
      string extension = Path.GetExtension(fileName).ToLowerInvariant();
      return extension.EndsWith("proj") || extension == ".xml";
    }

    private void ReadSwitch(string arg)
    {
      string body = arg.Substring(1);
      string value = null;
      int colon = body.IndexOf(':');
      if (colon >= 0)
      {
        value = body.Substring(colon + 1);
        body = body.Substring(0, colon);
      }
      string name = body.ToLowerInvariant();
      if (name == "stoponerror" && value == null)
      {
        stopOnFirstError = true;
        return;
      }
      if (Array.IndexOf(valueSwitches, name) < 0)
        throw new ArgException(arg);
      if (value == null || value == "")
        throw new ArgException(CompilerStrings.COSwitchNeedsAValue, arg);
      switch (name)
      {
        case "type":
          try
          {
            Enum.Parse(typeof(ProjectType), value, true);
          }
          catch (ArgumentException)
          {
            throw new ArgException(CompilerStrings.COInvalidOutputType, value);
          }
          break;
        case "cputype":
          try
          {
            Enum.Parse(typeof(DotNetMode), value, true);
          }
          catch (ArgumentException)
          {
            throw new ArgException(CompilerStrings.COInvalidOutputFormat, value);
          }
          break;
        case "ref":
          references.AddRange(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
          return;
      }
      switches[name] = value;
    }

    /// <summary>
    /// The project to build: the project file loaded (a load failure throws ProjectLoadException
    /// with COCannotLoad), or a project made of the source files and the switches.
    /// </summary>
    public PriraraProject CreateProject()
    {
      PriraraProject project = new PriraraProject();
      string value;
      if (projectFile != null)
      {
        project.LoadFromFile(Path.GetFullPath(projectFile));
        project.SetActiveConfiguration(switches.TryGetValue("config", out value) ? value : project.Configuration(0).Name);
        if (project.GetActiveConfiguration() == null)
          throw new ArgException("/config:" + value);
        return project;
      }
      string output = switches.TryGetValue("out", out value) ? value : Path.ChangeExtension(sourceFiles[0], null);
      project.Options.AssemblyName = Path.GetFileNameWithoutExtension(output);
      project.Options.ProjectType = switches.TryGetValue("type", out value) ? (ProjectType)Enum.Parse(typeof(ProjectType), value, true) : ProjectType.Exe;
      foreach (string source in sourceFiles)
      {
        IPriraraProjectFile file = project.AddFile(source);
        file.Filename = Path.GetFullPath(source);
        file.BuildAction = PriraraProject.ProjectItemTypeDefault(source);
      }
      foreach (string reference in references)
        project.AddReference().AssemblyName = reference;
      IPriraraProjectConfiguration configuration = project.AddConfiguration();
      configuration.Name = switches.TryGetValue("config", out value) ? value : "Release";
      string outputFolder = Path.GetDirectoryName(Path.GetFullPath(output));
      configuration.OutputPath = outputFolder;
      if (switches.TryGetValue("define", out value))
        configuration.ConditionalDefines = value;
      if (switches.TryGetValue("cputype", out value))
        configuration.CpuType = (DotNetMode)Enum.Parse(typeof(DotNetMode), value, true);
      project.SetActiveConfiguration(configuration.Name);
      return project;
    }
  }
}
