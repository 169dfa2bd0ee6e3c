/*
 * Builds complete projects inside a solution from templates. ProjectHandler holds a project's
 * name, namespace, target folder and language extension, and it uses its SolutionHandler to expand
 * template files, add the project, and add items and references. Each subclass implements two
 * steps. CreateProject must run first, because it is the only shown place that assigns Project.
 * AddItems then fills the project. One variables dictionary is passed through all steps: methods
 * add the keys their templates read and remove most of them afterwards, but some keys, such as
 * "ServerUrl" and the package keys from SetVariables, remain for later steps. Items registered for
 * opening are shown later by OpenProjectItemsInDesigner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EnvDTE;
using VSLangProj;

namespace Eco.VsWizards
{
  internal abstract class ProjectHandler
  {
    private readonly SolutionHandler solutionHandler;
    /// <summary>
    /// Maps each item to the view kind it should open in. Registering the same item again replaces
    /// the earlier view kind.
    /// </summary>
    private readonly Dictionary<ProjectItem, string> modulesToOpen = new Dictionary<ProjectItem, string>();
    private readonly string nameSpace;
    private readonly string languageExtension;
    private readonly string projectExtension;
    /// <summary>
    /// Null until the protected CreateProject assigns it. Any member that uses Project or project
    /// must run after that.
    /// </summary>
    private Project project;
    private readonly string projectName;
    private readonly string targetDir;

    public SolutionHandler SolutionHandler
    {
      get { return solutionHandler; }
    }

    public string NameSpace
    {
      get { return nameSpace; }
    }

    public string LanguageExtension
    {
      get { return languageExtension; }
    }

    /// <summary>
    /// When this is empty, ProjectFileName builds the extension from the language extension
    /// instead.
    /// </summary>
    public string ProjectExtension { get { return projectExtension; } }

    public Project Project
    {
      get
      {
        return project;
      }
      protected set
      {
        project = value;
      }
    }

    public string ProjectName
    {
      get { return projectName; }
    }

    public string TargetDir
    {
      get { return targetDir; }
    }

    protected ProjectHandler(
        SolutionHandler solutionHandler,
        string nameSpace,
        string projectName,
        string targetDir,
        string languageExtension,
        string projectExtension)
    {
      this.nameSpace = nameSpace;
      this.solutionHandler = solutionHandler;
      this.projectName = projectName;
      this.targetDir = targetDir;
      this.projectExtension = projectExtension;
      this.languageExtension = languageExtension;
    }

    /// <summary>
    /// Implementations create the project and must leave Project set for AddItems.
    /// </summary>
    public abstract void CreateProject(Dictionary<string, string> variables);

    /// <summary>
    /// The default adds nothing. Overrides put extra keys into the shared dictionary and leave them
    /// there.
    /// </summary>
    public virtual void SetVariables(Dictionary<string, string> variables)
    {}

    public abstract void AddItems(Dictionary<string, string> variables);

    /// <summary>
    /// Version of the assembly that defines the runtime handler type.
    /// </summary>
    protected string AssemblyVersion
    {
      get { return GetType().Assembly.GetName().Version.ToString(); }
    }
    /// <summary>
    /// Each token byte becomes two lowercase hex digits, joined in order. For example, bytes 0x0A
    /// and 0xFF give "0aff", and an empty token gives an empty string.
    /// </summary>
    protected string PublicKeyTokenString
    {
      get 
      {
        byte[] tokenBytes = GetType().Assembly.GetName().GetPublicKeyToken();
        string result = "";
        for (int i = 0; i < tokenBytes.Length; i++)
          result += String.Format("{0:x2}", tokenBytes[i]);
        return result;
      }
    }

    /// <summary>
    /// A null handler adds no reference.
    /// </summary>
    public void AddReference(ProjectHandler referencedProj)
    {
      if (referencedProj != null)
        SolutionHandler.AddReference(project, referencedProj.Project);
    }

    /// <summary>
    /// For "pas" projects, only the text before the first comma is kept, so "Name, Culture=neutral"
    /// becomes "Name". Other languages pass the full string through.
    /// </summary>
    public void AddReference(string referencedAssembly, bool setCopyLocal)
    {
      if (LanguageExtension == "pas")
        referencedAssembly = referencedAssembly.Split(',')[0];
      SolutionHandler.AddReference(project, referencedAssembly, setCopyLocal);
    }

    /// <summary>
    /// With base "Mvc", language "cs" and no project extension, the result is "Mvc.csproj". With
    /// project extension "x", it is "Mvc.x".
    /// </summary>
    protected string ProjectFileName(string baseName)
    {
      return string.IsNullOrEmpty(projectExtension)
        ? baseName + "." + LanguageExtension + "proj"
        : baseName + "." + projectExtension;
    }

    protected string CodeFileName(string fileName)
    {
      return fileName + "." + LanguageExtension;
    }

    protected string PropertiesFolderName
    {
      get
      {
        // Only "vb" uses "My Project". Every other language extension uses "Properties".
        return languageExtension == "vb" ? "My Project" : "Properties";
      }
    }

    /// <summary>
    /// Expands the template named after templateName into a temporary project file named after the
    /// project. The project is then added to the open solution in targetDir; passing false keeps
    /// the current solution open. "ProjectName" and "rootnamespace" are removed afterwards, but
    /// "TargetFrameworkVersion" stays in the dictionary.
    /// </summary>
    protected void CreateProject(string templateName, Dictionary<string, string> variables)
    {
      variables["ProjectName"] = projectName;
      variables["rootnamespace"] = NameSpace;
      variables["TargetFrameworkVersion"] = "3.5";
      string templateFilePath = SolutionHandler.TemplateExpander.ExpandToTempFile(
        ProjectFileName(templateName),
        ProjectFileName(projectName),
        SolutionHandler.Settings,
        variables);

      Project = SolutionHandler.DTE2.Solution.AddFromTemplate(templateFilePath, targetDir, projectName, false);
      variables.Remove("ProjectName");
      variables.Remove("rootnamespace");
    }

    /// <summary>
    /// Returns the first direct child whose name matches exactly, compared case-sensitively with
    /// ==. If none matches, a folder with that name is created and returned.
    /// </summary>
    protected static ProjectItem EnsuredItemByName(ProjectItems projectItems, string name)
    {
      foreach (ProjectItem projectItem in projectItems) 
        if (projectItem.Name == name) 
          return projectItem;
        return projectItems.AddFolder(name, null);
    }

    /// <summary>
    /// GetUniqueFilename returns a file name. The extension is stripped so the result can serve as
    /// a base name for CodeFileName.
    /// </summary>
    protected static string GetUniqueName(Project project, string baseName, string extension)
    {
      VSProject vsproj = (VSProject)project.Object;
      return System.IO.Path.GetFileNameWithoutExtension(vsproj.GetUniqueFilename(project, baseName, extension));
    }

    /// <summary>
    /// Same as the overload above, except the name is made unique within the given item instead of
    /// the project.
    /// </summary>
    protected static string GetUniqueName(Project project, ProjectItem projectItem, string baseName, string extension)
    {
      VSProject vsproj = (VSProject)project.Object;
      return System.IO.Path.GetFileNameWithoutExtension(vsproj.GetUniqueFilename(projectItem, baseName, extension));
    }

    /// <summary>
    /// "safeitemname" is set to the class name only while the templates expand. The optional
    /// designer file is named "&lt;className&gt;.Designer.&lt;ext&gt;" and is created in the same
    /// ProjectItems. The returned item is the main code file, never the designer file.
    /// </summary>
    public ProjectItem CreateCodeModuleFromTemplate(
      ProjectItems pi, 
      string baseTemplateName,
      string className,
      bool addDesigner,
      Dictionary<string, string> variables)
    {
      variables["safeitemname"] = className;
      ProjectItem result = SolutionHandler.CreateModuleFromTemplate(
        pi,
        CodeFileName(baseTemplateName),
        CodeFileName(className),
        variables);

      if (addDesigner)
        SolutionHandler.CreateModuleFromTemplate(pi,
          CodeFileName(baseTemplateName + ".Designer"),
          CodeFileName(className + ".Designer"),
          variables);
      variables.Remove("safeitemname");
      return result;
    }

    /// <summary>
    /// Expands resource and settings templates into the properties folder by path rather than
    /// through Project. That is why the vb branches in subclasses can call it before CreateProject.
    /// Only vb also gets application files, taken from templates prefixed with projectPrefix.
    /// </summary>
    public void AddProperties(string projectPrefix, Dictionary<string, string> variables)
    {
      variables["rootnamespace"] = NameSpace;
      string path = "\\" + PropertiesFolderName + "\\";
      SolutionHandler.ExpandFileFromTemplate("Resources.resx", path + "Resources.resx", variables);
      SolutionHandler.ExpandFileFromTemplate("Resources.Designer." + LanguageExtension, 
        path + "Resources.Designer." + LanguageExtension, variables);
      SolutionHandler.ExpandFileFromTemplate("Settings.settings", path + "Settings.settings", variables);
      SolutionHandler.ExpandFileFromTemplate("Settings.Designer." + LanguageExtension,
        path + "Settings.Designer." + LanguageExtension, variables);
      if (LanguageExtension == "vb")
      {
        SolutionHandler.ExpandFileFromTemplate(projectPrefix + "Application.Designer." + LanguageExtension,
          path + "Application.Designer." + LanguageExtension, variables);
        SolutionHandler.ExpandFileFromTemplate(projectPrefix + "Application.myapp",
          path + "Application.myapp", variables);
      }
      variables.Remove("rootnamespace");
    }
    
    protected void AddPersistenceAssemblies(Dictionary<string, string> variables, bool setCopyLocal)
    {
      // The indexer throws KeyNotFoundException when "Persistence" is absent, so callers must set
      // it. An empty value or "Xml" adds no references.
      string Persistence = variables["Persistence"];
      if (string.IsNullOrEmpty(Persistence) || Persistence == "Xml")
        return;
      // This value adds the System.Data.OracleClient.dll reference before the common ones. For any
      // non-empty value other than "Xml", such as "Foo", references to "Eco.Persistence" and
      // "Eco.Persistence.Foo, Version=..." follow.
      if (Persistence == "Oracle")
        AddReference("System.Data.OracleClient.dll", setCopyLocal);
      AddReference("Eco.Persistence", setCopyLocal);
      AddReference(string.Format("Eco.Persistence.{0}, Version={1}",
         Persistence, "5.0.0.0"), setCopyLocal);
    }
    
    protected void AddAssemblyInfo(Dictionary<string, string> variables)
    {
      // Creates the properties folder when it is missing, then creates the AssemblyInfo code file
      // inside it.
      ProjectItem item = EnsuredItemByName(Project.ProjectItems, PropertiesFolderName);
      CreateCodeModuleFromTemplate(item.ProjectItems, 
        "AssemblyInfo", "AssemblyInfo", false, variables);
    }

    protected void AddReadMe(string templatePrefix, Dictionary<string, string> variables)
    {
      ProjectItem readmeItem = SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, templatePrefix + "ReadMe.html", "ReadMe.html", variables);
      Property prop = readmeItem.Properties.Item("BuildAction");
      // A BuildAction of None keeps the readme out of compilation.
      prop.Value = prjBuildAction.prjBuildActionNone;
    }

    protected void RegisterModuleForOpening(ProjectItem projectItem)
    {
      modulesToOpen[projectItem] = EnvDTE.Constants.vsViewKindPrimary;
    }

    protected void RegisterModuleForOpening(ProjectItem projectItem, string viewKind)
    {
      modulesToOpen[projectItem] = viewKind;
    }

    /// <summary>
    /// Opens every registered item in its recorded view kind and activates the window. Items are
    /// opened only here, after generation has finished.
    /// </summary>
    public virtual void OpenProjectItemsInDesigner()
    {
      foreach (ProjectItem projectItem in modulesToOpen.Keys) 
        projectItem
          .Open(modulesToOpen[projectItem])
          .Activate();
    }


  }

  /// <summary>
  /// Adds only the provider class name, which the persistence-server subclass needs for its code
  /// file and type name.
  /// </summary>
  internal abstract class PersistenceServerProjectHandler : ProjectHandler
  {
    private readonly string pmpClassName;

    public string PmpClassName
    {
      get
      {
        return pmpClassName;
      }
    }

    public PersistenceServerProjectHandler(
        SolutionHandler solutionHandler,
        string rootNameSpace,
        string languageExtension,
        string pmpClassName,
        string projectName,
        string targetDir,
        string projectExtension)
    : base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
    {
      this.pmpClassName = pmpClassName;
    }
  }

  internal class IisPSProjectHandler : PersistenceServerProjectHandler
  {
    private readonly string serverName;

    public IisPSProjectHandler(
      SolutionHandler solutionHandler,
      string rootNameSpace,
      string languageExtension,
      string pmpClassName,
      string serverName, 
      string projectName,
      string targetDir,
      string projectExtension)
    : base(solutionHandler, rootNameSpace, languageExtension, pmpClassName, projectName, targetDir, projectExtension)
    {
      this.serverName = serverName;
    }

    /// <summary>
    /// With NameSpace "N.S" and PmpClassName "P", "FullPMPTypeName" becomes "N.S.P". Persistence
    /// references are added with copy-local on. The provider class is created with a designer file
    /// and registered for opening. Every key set here is removed at the end.
    /// </summary>
    public override void AddItems(Dictionary<string, string> variables)
    {
      variables["rootnamespace"] = NameSpace;
      variables["safeprojectname"] = Project.Name;
      variables["FullPMPTypeName"] =  NameSpace + '.' + PmpClassName;
      variables["RegisterPServer"] = "true";
      variables["AssemblyName"] = Project.Name;
      variables["PersistenceServerName"] = serverName;
      variables["AssemblyVersion"] = AssemblyVersion;
      variables["PublicKeyToken"] = PublicKeyTokenString;
      variables["ForcePMPEcoSpaceReference"] = "true";
      AddPersistenceAssemblies(variables, true);
      SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Web.config", "Web.config", variables);
      AddReadMe("IisPServer", variables);
      AddAssemblyInfo(variables);
      ProjectItem pmpItem = CreateCodeModuleFromTemplate(Project.ProjectItems, "PersistenceMapperProvider",
        PmpClassName, true, variables);

      RegisterModuleForOpening(pmpItem);

      variables.Remove("rootnamespace");
      variables.Remove("safeprojectname");
      variables.Remove("FullPMPTypeName");
      variables.Remove("RegisterPServer");
      variables.Remove("AssemblyName");
      variables.Remove("PersistenceServerName");
      variables.Remove("AssemblyVersion");
      variables.Remove("PublicKeyToken");
      variables.Remove("ForcePMPEcoSpaceReference");
    }

    /// <summary>
    /// On vb, the property files are expanded first, then the project is created. "ServerUrl" is
    /// built only after CreateProject, because it needs Project.Name. The key stays in the
    /// dictionary.
    /// </summary>
    public override void CreateProject(Dictionary<string, string> variables)
    {
      if (LanguageExtension == "vb")
        AddProperties("IisPServer", variables);
      CreateProject("IisPServer", variables);
      variables["ServerUrl"] = string.Format("http://localhost:80/{0}/{1}", Project.Name, serverName);
    }
  }

  internal abstract class ModelProjectHandler : ProjectHandler
  {
    private readonly string packageName;

    public string PackageName
    {
      get
      {
        return packageName;
      }
    }

    public ModelProjectHandler(
        SolutionHandler solutionHandler,
        string rootNameSpace, string languageExtension,
        string packageName,
        string projectName,
        string targetDir,
        string projectExtension)
    : base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
    {
      this.packageName = packageName;
    }
  }

  internal class ModlrModelProjectHandler : ModelProjectHandler
  {
    /// <summary>
    /// Base name of the ".ecomdl" model file created by AddItems.
    /// </summary>
    private string m_ModelName;

    public ModlrModelProjectHandler(
        SolutionHandler solutionHandler,
        string rootNameSpace,
        string languageExtension,
        string packageName,
        string projectName,
        string targetDir,
        string projectExtension,
        string modelName)
    : base(solutionHandler, rootNameSpace, languageExtension, packageName, projectName, targetDir, projectExtension)
    {
      m_ModelName = modelName;
    }

    public string ModelName
    {
      get { return m_ModelName; }
    }

    public override void SetVariables(Dictionary<string, string> variables)
    {
      // Dots in the package name become underscores, e.g. "A.B" gives code name "A_BPackage",
      // field type "A.B.A_BPackage" and field name "IncludeEcoPackage_A_B_A_BPackage".
      string PackageCodeName = PackageName.Replace(".", "_") + "Package";
      // These package keys are not removed here, so every later template expansion can read them.
      variables["PackageFieldType"] = string.Format("{0}.{1}", PackageName, PackageCodeName);
      variables["PackageFieldName"] = String.Format(@"{0}{1}_{2}", "IncludeEcoPackage_", PackageName.Replace(".", "_"), PackageCodeName);
      variables["PackageName"] = PackageName;
      variables["PackageCodeName"] = PackageCodeName;
    }

    public override void CreateProject(Dictionary<string, string> variables)
    {
      bool isVb = LanguageExtension == "vb";
      if (isVb)
        AddProperties("ModlrModel", variables);
      CreateProject("ModlrModel", variables);
      // Project is set only by the CreateProject call above, so clearing the vb RootNamespace
      // property has to come after it.
      if (isVb)
        Project.Properties.Item("RootNamespace").Value = "";
    }

    public override void AddItems(Dictionary<string, string> variables)
    {
      // Each run gets new GUIDs for the package, diagram, class, attribute and placeable class.
      // The diagram GUID also names the ".ecodiag" file.
      string packeageId = Guid.NewGuid().ToString();
      string diagramId = Guid.NewGuid().ToString();

      variables["PackageId"] = packeageId;
      variables["Class1Id"] = Guid.NewGuid().ToString();
      variables["Attribute1Id"] = Guid.NewGuid().ToString();
      variables["PlaceableClassId"] = Guid.NewGuid().ToString();

      variables["DiagramId"] = diagramId;
      // Relative to the project folder. For example, a project file "M.csproj" gives
      // ".\\M.csproj".
      variables["ProjectFile"] = ".\\" + Path.GetFileName(Project.FullName);
      variables["PackageNameSpace"] = PackageName;
      variables["rootnamespace"] = NameSpace;

      // A folder named after the package holds the Class1 and package code files.
      ProjectItem pkgItem = ProjectHandler.EnsuredItemByName(Project.ProjectItems, PackageName);

      ProjectItem modelItem = SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "EcoMdl.ecomdl", ModelName + ".ecomdl", variables);
      // The package and diagram files are created under the model item, so they appear nested
      // beneath it.
      RegisterModuleForOpening(modelItem);
      SolutionHandler.CreateModuleFromTemplate(modelItem.ProjectItems, "PackageName.ecopkg", PackageName + ".ecopkg", variables);
      SolutionHandler.CreateModuleFromTemplate(modelItem.ProjectItems, "DiagramId.ecodiag", diagramId + ".ecodiag", variables);

      ProjectItem class1Item = CreateCodeModuleFromTemplate(pkgItem.ProjectItems, "ModlrBasicClass1", "Class1", false, variables);
      // CodeFileName appends the language extension, so "Class1.eco" becomes "Class1.eco.cs" in a
      // cs project. The file is nested under Class1.
      CreateCodeModuleFromTemplate(class1Item.ProjectItems, "ModlrBasicClass1.eco", "Class1.eco", false, variables);

      ProjectItem packageItem = CreateCodeModuleFromTemplate(pkgItem.ProjectItems, "ModlrBasicPackage", PackageName, false, variables);
      CreateCodeModuleFromTemplate(packageItem.ProjectItems, "ModlrBasicPackage.eco", PackageName + ".eco", false, variables);

      AddReadMe("ModlrModel", variables);
      AddAssemblyInfo(variables);

      // Only these two keys are removed. The id keys and "PackageNameSpace" remain in the
      // dictionary.
      variables.Remove("rootnamespace");
      variables.Remove("ProjectFile");
    }
  }

  internal class MvcProjectHandler : ProjectHandler
  {
    public MvcProjectHandler(
        SolutionHandler solutionHandler,
        string rootNameSpace, 
        string languageExtension,
        string projectName,
        string targetDir,
        string projectExtension)
    : base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
    {
    }

    /// <summary>
    /// Creates a markup file, its code-behind and optionally a lowercase ".designer" file, all
    /// under the folder given by path. For example, "About" with ".aspx" in cs gives "About.aspx",
    /// "About.aspx.cs" and "About.aspx.designer.cs".
    /// </summary>
    private void CreateAspModuleFromTemplate(
        ProjectItems pi,
        string baseTemplateName,
        string className,
        bool addDesigner,
        string suffix,
        Dictionary<string, string> variables,
        string path)
    {
      variables["safeitemname"] = className;
      SolutionHandler.CreateModuleFromTemplate(
        pi, baseTemplateName + suffix, className + suffix, variables, path);
      SolutionHandler.CreateModuleFromTemplate(pi,
        CodeFileName(baseTemplateName + suffix),
        CodeFileName(className + suffix),
        variables,
        path);
      if (addDesigner)
        SolutionHandler.CreateModuleFromTemplate(pi,
          CodeFileName(baseTemplateName + suffix + ".designer"),
          CodeFileName(className + suffix + ".designer"),
          variables,
          path);
      variables.Remove("safeitemname");
    }

    public override void CreateProject(Dictionary<string, string> variables)
    {
      if (LanguageExtension == "vb")
        AddProperties("Mvc", variables);
      CreateProject("Mvc", variables);
    }

    public override void AddItems(Dictionary<string, string> variables)
    {
      variables["rootnamespace"] = NameSpace;
      variables["AssemblyVersion"] = AssemblyVersion;
      variables["PublicKeyToken"] = PublicKeyTokenString;
      // The MVC web templates are expanded with "RegisterPServer" set to "false". AssemblyVersion
      // and PublicKeyToken are not removed at the end and stay in the dictionary.
      variables["RegisterPServer"] = "false";
      ProjectItem globalAsax = SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Mvc.Global.asax", "Global.asax", variables);
      SolutionHandler.CreateModuleFromTemplate(globalAsax.ProjectItems, "Mvc.Global.asax.cs", "Global.asax.cs", variables);
      SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Mvc.Web.config", "Web.config", variables);
      // The path argument places this second Web.config in "Views", so it does not collide with
      // the root one.
      SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Mvc.Views.Web.config", "Web.config", variables, "Views");
      AddAssemblyInfo(variables);
      CreateAspModuleFromTemplate(Project.ProjectItems, "Default", "Default", false, ".aspx", variables, "");
      CreateAspModuleFromTemplate(Project.ProjectItems, "About", "About", true, ".aspx", variables, @"Views\Home");
      CreateAspModuleFromTemplate(Project.ProjectItems, "Index", "Index", true, ".aspx", variables, @"Views\Home");
      CreateAspModuleFromTemplate(Project.ProjectItems, "Site", "Site", true, ".Master", variables, @"Views\Shared");
      // Content and Controllers are added as folders with an empty kind string. Site.css is copied
      // rather than expanded from a template.
      ProjectItem contentFolder = Project.ProjectItems.AddFolder("Content", String.Empty);
      SolutionHandler.CopyFile(contentFolder.ProjectItems, "Site.css");
      ProjectItem controllerFolder = Project.ProjectItems.AddFolder("Controllers", String.Empty);
      SolutionHandler.CreateModuleFromTemplate(controllerFolder.ProjectItems, "EcoController.cs", "EcoController.cs", variables);
      SolutionHandler.CreateModuleFromTemplate(controllerFolder.ProjectItems, "HomeController.cs", "HomeController.cs", variables);
      variables.Remove("rootnamespace");
      variables.Remove("RegisterPServer");
    }
  }
}
