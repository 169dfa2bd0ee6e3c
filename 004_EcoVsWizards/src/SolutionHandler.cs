/*
 * Wraps the DTE and a TemplateExpander for the wizards. It expands templates into temporary files
 * and adds copies of them to project item collections, creating folders as needed. It also adds
 * project and assembly references with build dependencies, sets the startup projects and collapses
 * Solution Explorer items. The settings dictionary is shared by reference with the wizard and
 * passed to every expansion alongside the per-call variables. Dispose releases only the expander.
 */
using System.Reflection;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
namespace Eco.VsWizards
{
    public class SolutionHandler : IDisposable
    {
        readonly DTE2 dte2;
        readonly TemplateExpander templateExpander;
        readonly string templateFilePath;
        /// <summary>
        /// The same dictionary instance the wizard holds, not a copy, so changes made by either
        /// side are seen by both.
        /// </summary>
        Dictionary<string, string> settings;

        public DTE2 DTE2
        {
            get { return dte2; }
        }

        public TemplateExpander TemplateExpander
        {
            get { return templateExpander; }
        }

        public Dictionary<string, string> Settings
        {
            get { return settings; }
        }

        public SolutionHandler(DTE2 dte2, string templateFilePath, Dictionary<string, string> settings)
        {
            this.dte2 = dte2;
            this.templateFilePath = templateFilePath;
            templateExpander = new TemplateExpander(templateFilePath);
            this.settings = settings;
        }

        public void AddReference(Project project, Project referencedProj)
        {
            // Does nothing for a null target or a reference to the project itself. Otherwise it
            // adds a build-order dependency and then a project reference.
            if ((referencedProj != null) && (project != referencedProj))
            {
                BuildDependency dep = dte2.Solution.SolutionBuild.BuildDependencies.Item(project.UniqueName);
                dep.AddProject(referencedProj.UniqueName);

                VSProject vsProject = (VSProject)project.Object;
                vsProject.References.AddProject(referencedProj);
            }
        }

        public void SetStartupProjects(System.Collections.Generic.IList<EnvDTE.Project> projects)
        {
            // An empty list gives an empty array, which clears the startup projects.
            object[] startProjNames = new object[projects.Count];
            // The solution build takes startup projects as an object array of project unique names.
            for (int i = 0; i < projects.Count; i++) startProjNames[i] = projects[i].UniqueName;
            SolutionBuild sb = dte2.Solution.SolutionBuild;
            sb.StartupProjects = startProjNames;
        }

        public void AddEcoAssemblyReference(Project project, string ecoAssemblyName, bool setCopyLocal)
        {
            AddReference(project, ecoAssemblyName, setCopyLocal);
        }

        public void AddReference(Project project, string referencedAssemblyName, bool setCopyLocal)
        {
             VSProject vsProject = (VSProject)project.Object;
            Reference reference = vsProject.References.Add(referencedAssemblyName);
            // CopyLocal is only switched on; passing false leaves the reference's default value.
            if (setCopyLocal && (reference != null))
                reference.CopyLocal = true;
        }

        public ProjectItem CreateModuleFromTemplate(ProjectItems pi, string templateName, string fileName, 
                                                      Dictionary<string, string> variables, string path)
        {
            // The template is expanded first, before any folder is looked up or created.
            string tempFile = templateExpander.ExpandToTempFile(templateName, fileName, settings, variables);
			if (!string.IsNullOrEmpty(path))
			{
				// Walks the backslash-separated path one level at a time. Example: "A\B" reuses or
				// creates "A" under pi, then does the same for "B" under A. The matching compares
				// any item's Name, and the first match wins.
				string[] folders = path.Split('\\');
				foreach (string folder in folders)
				{
					bool folderExists = false;
					foreach (ProjectItem item in pi)
					{
						if (item.Name == folder)
						{
							pi = item.ProjectItems;
							folderExists = true;
							break;
						}
					}
					if (!folderExists)
						pi = pi.AddFolder(folder, "").ProjectItems;
				}
			}
            // Adds a copy of the temporary file to the innermost collection reached.
            return pi.AddFromFileCopy(tempFile);
        }

        public ProjectItem CreateModuleFromTemplate(ProjectItems pi, string templateName, string fileName,
                                                      Dictionary<string, string> variables)
        {
            // An empty path skips the folder walk, so the item is added directly to pi.
            return CreateModuleFromTemplate(pi, templateName, fileName, variables,"");
        }
        

        public ProjectItem CreateModuleFromZipTemplate(ProjectItems pi, string templateName, string fileName, 
                                                      Dictionary<string, string> variables)
        {
            // Same as the plain overload but uses the zip expansion, and there is no folder walk.
            string tempFile = templateExpander.ExpandZipToTempFile(templateName, fileName, settings, variables);
            return pi.AddFromFileCopy(tempFile);
        }

        /// <summary>
        /// Only expands the template; the result is not added to any project.
        /// </summary>
        public void ExpandFileFromTemplate(string templateName, string targetFilePath, Dictionary<string, string> variables)
        {
            templateExpander.ExpandToTempFile(templateName, targetFilePath, settings, variables);
        }

        public void ExpandZipFileFromTemplate(string templateName, string targetFilePath, Dictionary<string, string> variables)
        {
            templateExpander.ExpandZipToTempFile(templateName, targetFilePath, settings, variables);
        }

        public void CopyFile(ProjectItems pi, string sourceFileName)
        {
            // Copies the file as it is from the template directory, with no variable expansion.
            pi.AddFromFileCopy(templateFilePath + "\\" + sourceFileName);
        }

        /// <summary>
        /// Ensures that the SolutionExplorer Tree is collapsed except for the root folders
        /// </summary>
        public void CollapseSolutionExplorer()
        {
            IServiceProvider serviceProvider = new ServiceProvider(dte2.DTE as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            IVsSolution VsSolution = serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution)) as IVsSolution;
            // Passes 5 and false to SolutionTraverser, which calls CollapseConditional for each
            // item it visits.
            SolutionTraverser.TraverseAllSolutionItemsFlat(VsSolution, 5, false, CollapseConditional);
        }

        /// <summary>
        /// Collapses every item it is called for in the Solution Explorer window; there is no
        /// condition that skips an item.
        /// </summary>
        void CollapseConditional(IVsHierarchy hierarchy, uint itemid, int recursionLevel)
        {

            IServiceProvider serviceProvider = new ServiceProvider(dte2.DTE as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);

            IVsUIHierarchyWindow w = VsShellUtilities.GetUIHierarchyWindow(serviceProvider, new Guid(ToolWindowGuids80.SolutionExplorer));
            object itemName;
            int hr;
            string s = "";

            for (int i = 0; i < recursionLevel; i++) s += "\t";
            hr = hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Name, out itemName);
            s += (string)itemName;
            w.ExpandItem(hierarchy as IVsUIHierarchy, itemid, EXPANDFLAGS.EXPF_CollapseFolder);
        }

        /// <summary>
        /// Only the expander is disposed; the DTE is left to its owner.
        /// </summary>
        public void Dispose()
        {
            templateExpander.Dispose();
        }
    }
}
