/*
 * Generates a multi-project ECO solution from the options a user picks in a dialog. The static
 * entry point closes the open solution, picks an unused project name and folder, finds the Visual
 * Studio install directory in the registry, and then drives the solution template through the
 * IWizard RunStarted/RunFinished calls. LaunchWizard, which overrides the base wizard, shows the
 * options form and fills a shared fields dictionary. It then makes one handler per chosen project
 * and runs them through three ordered passes: set variables, create projects with references, and
 * add items. Last, it sets the startup projects and opens designers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.TemplateWizard;
using EnvDTE;
using System.Security;
using System.IO;
using Eco.Handles.Design;
using EnvDTE80;
namespace Eco.VsWizards
{
  public class EcoSolutionWizard : EcoWizard
  {
    /// <summary>
    /// True only for Oracle and SqlServer. Xml and None storage need no connection string, so the
    /// final reminder is skipped for them.
    /// </summary>
    private bool IsDbStorage(Storage storage)
    {
      return storage == Storage.Oracle || storage == Storage.SqlServer;
    }

    /// <summary>
    /// Creates a fresh wizard instance, so each generated solution has its own Settings and
    /// SolutionHandler state.
    /// </summary>
    public static void CreateNewSolution(_DTE dte)
    {
      EcoSolutionWizard wizard = new EcoSolutionWizard();
      wizard.DoCreateNewSolution(dte);
    }
    private void DoCreateNewSolution(_DTE dte)
    {
      // Passing true saves changes in the current solution before it closes.
      dte.Solution.Close(true);
      Dictionary<string, string> replacementsDictionary = new Dictionary<string, string>();

      string projectFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2008\Projects");

      // Counts up from 1 to the first free folder name. For example, if EcoProject1 and
      // EcoProject2 exist, _num stops at 3.
      int _num = 1;
      while (Directory.Exists(Path.Combine(projectFolder, "EcoProject" + _num.ToString())))
        _num++;
      string projectName = "EcoProject" + _num.ToString();
      // Puts the project folder inside a solution folder with the same name, for example
      // Projects\EcoProject3\EcoProject3.
      string destFolder = Path.Combine(projectFolder, projectName + @"\" + projectName);
      replacementsDictionary["$destinationdirectory$"] = destFolder;
      replacementsDictionary["$safeprojectname$"] = projectName;
      replacementsDictionary["LanguageExtension"] = "cs";
      string installDir;
      // Reads InstallDir from the HKLM key under the IDE's registry root. The template path below
      // depends on it.
      using (Microsoft.Win32.RegistryKey ecoRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(dte.RegistryRoot))
      {
        installDir = ecoRegKey.GetValue("InstallDir").ToString();
      }
      // The template is read from inside the cached zip path. It is run as a multi-project
      // template, which supplies the replacements for the $destinationdirectory$ and
      // $safeprojectname$ keys that LaunchWizard reads.
      string ecoSolutionTemplateFile = Path.Combine(installDir, @"ProjectTemplatesCache\CSharp\ECO\EcoSolution_cs.zip\EcoSolution.vstemplate");
      ((IWizard)this).RunStarted(dte, replacementsDictionary, WizardRunKind.AsMultiProject, new object[] { ecoSolutionTemplateFile });
      ((IWizard)this).RunFinished();
    }

    protected override void LaunchWizard()
    {
      Dictionary<string, string> fields = new Dictionary<string, string>();
      string destinationFolder = Settings["$destinationdirectory$"];
      string projectName = Settings["$safeprojectname$"];
      // safeName feeds the handlers' name arguments and the server names below. projectName is
      // used for project names and, through destinationFolder, for folders.
      string safeName = MakeSafeClrName(projectName);

      SolutionWizardForm ecoWizardForm = new SolutionWizardForm(languageExtension);
      ecoWizardForm.PackageName = safeName;
      // Cancelling throws before any project is created, so a cancelled run leaves nothing behind.
      if (ecoWizardForm.ShowDialog() != DialogResult.OK)
        throw new WizardCancelledException();

      fields["EcoInstallDir"] = EcoRegistry.EcoInstallDir;

      // None maps to an empty Persistence value. A Storage value not listed here leaves the key
      // unset.
      switch (ecoWizardForm.Storage)
      {
        case Storage.None:
          fields["Persistence"] = "";
          break;
        case Storage.Xml:
          fields["Persistence"] = "Xml";
          break;
        case Storage.SqlServer:
          fields["Persistence"] = "SqlServer";
          break;
        case Storage.Oracle:
          fields["Persistence"] = "Oracle";
          break;
      }
      fields["PackageFieldType"] = "";
      fields["PackageFieldName"] = "";

      ModelProjectHandler modelProject = null;
      EcoSpaceProjectHandler esProject = null;
      WinformProjectHandler wfProject = null;
      AspProjectHandler aspProject = null;
      MvcProjectHandler mvcProject = null;
      PersistenceServerProjectHandler psProject = null;

      // The model project exists only for the Modlr kind. Otherwise it stays null, and every later
      // pass skips it.
      if (ecoWizardForm.ModelProjectKind == ModelProjectKind.Modlr)
        modelProject = new ModlrModelProjectHandler(this.SolutionHandler, safeName, languageExtension, ecoWizardForm.PackageName,
      projectName + ".Model", destinationFolder + ".Model", projectExtension, projectName);

      // The EcoSpace project is always made. Its flags tell whether storage is None and whether
      // persistence is Local.
      esProject = new EcoSpaceProjectHandler(this.SolutionHandler, safeName, safeName, languageExtension,
        projectName + ".EcoSpace", (destinationFolder + ".EcoSpace"),
        ecoWizardForm.Storage == Storage.None, ecoWizardForm.Persistence == Persistence.Local, projectExtension);

      if (ecoWizardForm.UseWinform)
      {
        // The suffix is added only when more than one UI target is chosen. With WinForms alone,
        // the project takes the bare projectName.
        string post = ecoWizardForm.UITargetCount > 1 ? ".WinForm" : "";
        wfProject = new WinformProjectHandler(this.SolutionHandler, safeName, languageExtension, projectName + post, destinationFolder + post, projectExtension);
      }

      if (ecoWizardForm.UseASP)
      {
        string post = ecoWizardForm.UITargetCount > 1 ? ".Asp" : "";
        aspProject = new AspProjectHandler(this.SolutionHandler, safeName, languageExtension, ecoWizardForm.UseGlobalAsax, ecoWizardForm.UseEDSWebForm, ecoWizardForm.UseWebService, projectName + post, destinationFolder + post, projectExtension);
      }

      if (ecoWizardForm.UseMvc)
      {
        string post = ecoWizardForm.UITargetCount > 1 ? ".Mvc" : "";
        mvcProject = new MvcProjectHandler(this.SolutionHandler, safeName, languageExtension, projectName + post, destinationFolder + post, projectExtension);
      }
      
      // Local persistence, or any value not listed, leaves psProject null, so no server project is
      // made. The Winform server project is named .PServerWinform but placed in a .PServer folder.
      switch (ecoWizardForm.Persistence)
      {
        case Persistence.Winform:
          psProject = new WinformPSProjectHandler(this.SolutionHandler, safeName, languageExtension, safeName + "PMP", safeName + "WinFormServer",
            projectName + ".PServerWinform", (destinationFolder + ".PServer"), projectExtension);
          break;
        case Persistence.Console:
          psProject = new ConsolePSProjectHandler(this.SolutionHandler, safeName, languageExtension, safeName + "ConsoleServer", safeName + "PMP",
            projectName + ".PServerConsole", (destinationFolder + ".PServerConsole"), projectExtension);
          break;
        case Persistence.IisRemoting:
          psProject = new IisPSProjectHandler(this.SolutionHandler, safeName, languageExtension, safeName + "PMP", safeName + "IisServer",
            projectName + ".PServerIis", (destinationFolder + ".PServerIis"), projectExtension);
          break;
        case Persistence.WinService:
          psProject = new WinServicePSProjectHandler(this.SolutionHandler, safeName, languageExtension, safeName + "PMP", safeName + "WindowsServiceServer",
            projectName + ".PServerWindowsService", (destinationFolder + ".PServerWindowsService"), projectExtension);
          break;
      }
      // First pass: the handlers listed here write into the one shared fields dictionary before
      // any project is created, so every project is created from the complete set of values.
      if (modelProject != null)
        modelProject.SetVariables(fields);
      if (esProject != null)
        esProject.SetVariables(fields);
      if (aspProject != null)
        aspProject.SetVariables(fields);
      if (mvcProject != null)
        mvcProject.SetVariables(fields);
      if (psProject != null)
        psProject.SetVariables(fields);

      // Second pass, in dependency order. The model comes first, then EcoSpace referencing the
      // model, then the UI and server projects referencing both, so each referenced project
      // already exists when it is referenced.
      List<Project> startupProjects = new List<Project>();
      if (modelProject != null)
        modelProject.CreateProject(fields);
      if (esProject != null)
      {
        esProject.CreateProject(fields);
        esProject.AddReference(modelProject);
      }
      if (wfProject != null)
      {
        wfProject.CreateProject(fields);
        wfProject.AddReference(modelProject);
        wfProject.AddReference(esProject);
        startupProjects.Add(wfProject.Project);
      }
      if (aspProject != null)
      {
        aspProject.CreateProject(fields);
        aspProject.AddReference(modelProject);
        aspProject.AddReference(esProject);
        startupProjects.Add(aspProject.Project);
      }
      if (mvcProject != null)
      {
        mvcProject.CreateProject(fields);
        mvcProject.AddReference(modelProject);
        mvcProject.AddReference(esProject);
        startupProjects.Add(mvcProject.Project);
      }
      if (psProject != null)
      {
        psProject.CreateProject(fields);
        psProject.AddReference(modelProject);
        psProject.AddReference(esProject);
        startupProjects.Add(psProject.Project);
      }

      // Third pass: items are added only after every project and reference exists.
      if (modelProject != null)
        modelProject.AddItems(fields);
      if (esProject != null)
        esProject.AddItems(fields);
      if (aspProject != null)
        aspProject.AddItems(fields);
      if (mvcProject != null)
        mvcProject.AddItems(fields);
      if (wfProject != null)
        wfProject.AddItems(fields);
      if (psProject != null)
        psProject.AddItems(fields);

      // Each UI or persistence server project that was created becomes a startup project.
      this.SolutionHandler.SetStartupProjects(startupProjects);
      this.SolutionHandler.CollapseSolutionExplorer();

      // A failure while opening designers is only reported. The solution and its projects are
      // already generated.
      try
      {
        if (wfProject != null)
          wfProject.OpenProjectItemsInDesigner();
        if (aspProject != null)
          aspProject.OpenProjectItemsInDesigner();
        if (esProject != null)
          esProject.OpenProjectItemsInDesigner();
        if (psProject != null)
          psProject.OpenProjectItemsInDesigner();
        // The model designer is not opened when the project name starts with PrismTest.
        if (modelProject != null && !Settings["$safeprojectname$"].StartsWith("PrismTest"))
          modelProject.OpenProjectItemsInDesigner();
      }
      catch (Exception e)
      {
        // The inner exception's message is appended, because the outer one alone may not explain
        // the failure.
        String errorMessage = e.Message;
        if (e.InnerException != null)
          errorMessage += Environment.NewLine + e.InnerException.Message;
        MessageBox.Show(errorMessage, "Error opening files", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      // Database storage needs a connection string that the generated projects do not set up.
      if (IsDbStorage(ecoWizardForm.Storage))
        MessageBox.Show("Don't forget to configure the connectionstring to your database.", "Configure persistence");
    }
  }

}
