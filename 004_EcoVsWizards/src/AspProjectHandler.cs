/*
 * Creates an ASP.NET web project and fills it from templates through the base ProjectHandler and
 * the shared SolutionHandler. CreateProject picks the "Asp" project template, and for VB it calls
 * AddProperties first. AddItems then puts the namespace, version and key-token values into the
 * shared variables dictionary and expands Global.asax, Web.config, a readme and assembly info. It
 * also adds the data-source and auto forms with their images, and a web service, each only when
 * its constructor flag is set. Most keys it adds are removed at the end, but AssemblyVersion and
 * PublicKeyToken stay in the dictionary for later users.
 */
using EnvDTE;
using System.Collections.Generic;
namespace Eco.VsWizards
{
    internal class AspProjectHandler : ProjectHandler
    {
        /// <summary>
        /// Set once by the constructor; each flag decides whether AddItems adds one optional group
        /// of items.
        /// </summary>
        bool addGlobalAsax;
        bool addEDSWebForm;
        bool addWebService;
        /// <summary>
        /// The base constructor takes these values in a different order than this constructor does,
        /// with projectName and targetDir before languageExtension.
        /// </summary>
        public AspProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension, bool addGlobalAsax,bool addEDSWebForm,bool addWebService, string projectName, string targetDir, string projectExtension) :
            base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
        {
            this.addEDSWebForm = addEDSWebForm;
            this.addGlobalAsax = addGlobalAsax;
            this.addWebService = addWebService;
        }

        /// <summary>
        /// Expands up to three files from sibling templates and gives each the same item name.
        /// Example: base "EcoDataSourceWebForm", class "WebForm1", suffix ".aspx" expands
        /// "EcoDataSourceWebForm.aspx" to "WebForm1.aspx". It then expands the code-behind and,
        /// when asked, the ".designer" file, with both names passed through CodeFileName.
        /// </summary>
        private ProjectItem CreateAspModuleFromTemplate(ProjectItems pi, string baseTemplateName, string className, bool addDesigner, string suffix, 
                                                          Dictionary<string, string> variables)
        {
            //Create .aspx file
            variables["safeitemname"] = className;
            // Only this markup item is returned; the code-behind and designer items are added to
            // the same ProjectItems but not handed back.
            ProjectItem res = SolutionHandler.CreateModuleFromTemplate(pi, baseTemplateName + suffix, className + suffix, variables);
            //Create .cs or .vb file
            SolutionHandler.CreateModuleFromTemplate(pi, CodeFileName(baseTemplateName + suffix), CodeFileName(className + suffix), variables);
            if (addDesigner)
                SolutionHandler.CreateModuleFromTemplate(pi, CodeFileName(baseTemplateName + suffix + ".designer"), CodeFileName(className + suffix + ".designer"), variables);
            // safeitemname only holds while these three expansions run. Removing it keeps the next
            // template from seeing a stale class name, but if an expansion throws, the key stays
            // in the dictionary.
            variables.Remove("safeitemname");
            return res;
        }

        public override void CreateProject(Dictionary<string, string> variables)
        {
            // VB projects get their project properties before the project itself is created from
            // the "Asp" template.
            if (LanguageExtension == "vb")
                AddProperties("Asp", variables);
            CreateProject("Asp", variables);
        }

        public override void AddItems(Dictionary<string, string> variables)
        {
            //NameSpace must be aded because this is an asp project, whose root namespace
            //can be set empty for a vb project.
            variables["rootnamespace"] = NameSpace;

            // These two keys are not removed at the end, so they stay visible to any later
            // template expansion that uses the same dictionary.
            variables["AssemblyVersion"] = AssemblyVersion;
            variables["PublicKeyToken"] = PublicKeyTokenString;
            //We never want to use server persistence in an asp project
            variables["RegisterPServer"] = "false";
            if (addGlobalAsax)
                SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Global.asax", "Global.asax", variables);
            SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "Web.config", "Web.config", variables);
            AddReadMe("WebApp", variables);
            AddAssemblyInfo(variables);

            if (addEDSWebForm)
            {
                // Only this form is registered for opening; the AutoForm below is created with its
                // designer file but not opened.
                ProjectItem edsWebForm = CreateAspModuleFromTemplate(Project.ProjectItems, "EcoDataSourceWebForm", "WebForm1", true, ".aspx", variables);
                RegisterModuleForOpening(edsWebForm);

                CreateAspModuleFromTemplate(Project.ProjectItems, "WebAutoForm", "AutoForm", true, ".aspx", variables);

                // The eight navigation images are copied as they are from the template directory
                // into a new Images folder, with no variable expansion.
                ProjectItem pi = Project.ProjectItems.AddFolder("Images", "");

                SolutionHandler.CopyFile(pi.ProjectItems, "FirstDisabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "FirstEnabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "LastDisabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "LastEnabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "NextDisabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "NextEnabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "PreviousDisabled.gif");
                SolutionHandler.CopyFile(pi.ProjectItems, "PreviousEnabled.gif");
            }
            if (addWebService)
            {
                // The web service gets markup and code-behind only, with no designer file.
                CreateAspModuleFromTemplate(Project.ProjectItems, "WebService", "WebService1", false, ".asmx", variables);
            }

            // These keys are deleted outright, so any value they held before AddItems ran is lost
            // as well.
            variables.Remove("rootnamespace");
            variables.Remove("RegisterPServer");
        }
    }
}
