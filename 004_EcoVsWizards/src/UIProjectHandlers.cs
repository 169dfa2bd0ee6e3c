using System.Collections.Generic;
using EnvDTE;

namespace Eco.VsWizards
{
  /// <summary>The Windows Forms project of a generated solution: a main form bound to the object space.</summary>
  internal class WinformProjectHandler : ProjectHandler
  {
    public WinformProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension,
        string projectName, string targetDir, string projectExtension)
    : base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
    {
    }

    public override void CreateProject(Dictionary<string, string> variables)
    {
      if (LanguageExtension == "vb")
        AddProperties("Winform", variables);
      CreateProject("Winform", variables);
    }

    public override void AddItems(Dictionary<string, string> variables)
    {
      variables["rootnamespace"] = NameSpace;
      CreateCodeModuleFromTemplate(Project.ProjectItems, "WinformProgram", "Program", false, variables);
      ProjectItem form = CreateCodeModuleFromTemplate(Project.ProjectItems, "WinformMainForm", "MainForm", true, variables);
      RegisterModuleForOpening(form);
      AddReadMe("Winform", variables);
      AddAssemblyInfo(variables);
      variables.Remove("rootnamespace");
    }
  }

  /// <summary>
  /// Base of the persistence servers that run as a program of their own and serve over remoting
  /// (tcp) on one port: the program and the mapper provider it serves.
  /// </summary>
  internal abstract class RemotingPSProjectHandler : PersistenceServerProjectHandler
  {
    const string port = "4242";
    readonly string serverName;
    readonly string templatePrefix;

    protected RemotingPSProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension,
        string pmpClassName, string serverName, string projectName, string targetDir, string projectExtension, string templatePrefix)
    : base(solutionHandler, rootNameSpace, languageExtension, pmpClassName, projectName, targetDir, projectExtension)
    {
      this.serverName = serverName;
      this.templatePrefix = templatePrefix;
    }

    public override void SetVariables(Dictionary<string, string> variables)
    {
      variables["ServerUrl"] = string.Format("tcp://localhost:{0}/{1}", port, serverName);
    }

    public override void CreateProject(Dictionary<string, string> variables)
    {
      if (LanguageExtension == "vb")
        AddProperties(templatePrefix, variables);
      CreateProject(templatePrefix, variables);
    }

    public override void AddItems(Dictionary<string, string> variables)
    {
      variables["rootnamespace"] = NameSpace;
      variables["safeprojectname"] = Project.Name;
      variables["FullPMPTypeName"] = NameSpace + "." + PmpClassName;
      variables["PersistenceServerName"] = serverName;
      variables["ForcePMPEcoSpaceReference"] = "true";
      variables["ServerName"] = serverName;
      variables["Port"] = port;
      AddPersistenceAssemblies(variables, false);
      CreateCodeModuleFromTemplate(Project.ProjectItems, templatePrefix + "Program", "Program", false, variables);
      AddReadMe(templatePrefix, variables);
      AddAssemblyInfo(variables);
      ProjectItem module = CreateCodeModuleFromTemplate(Project.ProjectItems, "PersistenceMapperProvider", PmpClassName, true, variables);
      RegisterModuleForOpening(module);
      variables.Remove("rootnamespace");
      variables.Remove("safeprojectname");
      variables.Remove("FullPMPTypeName");
      variables.Remove("PersistenceServerName");
      variables.Remove("Port");
      variables.Remove("ForcePMPEcoSpaceReference");
      variables.Remove("ServerName");
    }
  }

  /// <summary>A persistence server with a window of its own.</summary>
  internal class WinformPSProjectHandler : RemotingPSProjectHandler
  {
    public WinformPSProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension,
        string pmpClassName, string serverName, string projectName, string targetDir, string projectExtension)
    : base(solutionHandler, rootNameSpace, languageExtension, pmpClassName, serverName, projectName, targetDir, projectExtension, "WinformPServer")
    {
    }
  }

  /// <summary>A persistence server that runs as a Windows service.</summary>
  internal class WinServicePSProjectHandler : RemotingPSProjectHandler
  {
    public WinServicePSProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension,
        string pmpClassName, string serverName, string projectName, string targetDir, string projectExtension)
    : base(solutionHandler, rootNameSpace, languageExtension, pmpClassName, serverName, projectName, targetDir, projectExtension, "WinServicePServer")
    {
    }
  }
}
