/*
 * Base class for the project wizards that Visual Studio templates run. RunStarted stores the
 * replacement dictionary, the DTE, the template directory and the language and project extensions.
 * RunFinished creates a SolutionHandler, calls the subclass's LaunchWizard and then disposes the
 * handler, so SolutionHandler is only set while LaunchWizard runs. ShouldAddProjectItem returns
 * false, so Visual Studio adds none of the template's own items and the subclass creates all
 * content.
 */
namespace Eco.VsWizards
{
    using EnvDTE;
    using EnvDTE80;
    using Eco.Design.WebUpdate;
    using Microsoft.VisualStudio.TemplateWizard;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// This class implements the IWizard Interface.
    /// </summary>
    public abstract class EcoWizard : IWizard
    {
        /// <summary>
        /// Filled by RunStarted and read by RunFinished, so the two calls must come in that order.
        /// </summary>
        private DTE2 dte2;
        private Dictionary<string, string> settings;
        private string templateFilePath;
        private SolutionHandler solutionHandler;

        /// <summary>
        /// This is the method in which all the real work is done
        /// </summary>
        protected abstract void LaunchWizard();

        protected Dictionary<string, string> Settings
        {
            get { return settings; }
        }

        protected SolutionHandler SolutionHandler
        {
            get { return solutionHandler; }
        }

        /// <summary>
        /// These defaults hold until RunStarted reads the dictionary.
        /// </summary>
        protected string languageExtension = "unknown";
        protected string projectExtension = "";

        public EcoWizard()
        {
            UpdateManager.IndicateUsage("WIZ");
        }

        void IWizard.BeforeOpeningFile(ProjectItem projectItem) { }
        void IWizard.ProjectFinishedGenerating(Project project) { }
        void IWizard.RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            settings = replacementsDictionary;
            dte2 = (DTE2)automationObject;
            // The first custom parameter is used as the template file path, and its directory
            // becomes the place where templates are looked up. If that parameter is not a string,
            // the directory is null.
            templateFilePath = Path.GetDirectoryName(customParams[0] as string);

            // The indexer throws if "LanguageExtension" is missing. "ProjectExtension" is optional
            // and stays "" when absent.
            languageExtension = Settings["LanguageExtension"];
            if (Settings.ContainsKey("ProjectExtension"))
                projectExtension = Settings["ProjectExtension"];

        }

        void IWizard.RunFinished()
        {
            // The handler is built only now, after template generation, and shares the same
            // settings dictionary the wizard received.
            solutionHandler = new SolutionHandler(dte2, templateFilePath, Settings);
            LaunchWizard();
            this.SolutionHandler.Dispose();
            solutionHandler = null;
        }
        void IWizard.ProjectItemFinishedGenerating(ProjectItem projectItem) { }
        /// <summary>
        /// Returning false stops every template file from being added by Visual Studio.
        /// </summary>
        bool IWizard.ShouldAddProjectItem(string filePath) { return false; }

        /// <summary>
        /// Keeps letters, keeps digits except at the first position, and replaces every other
        /// character with '_', so the length stays the same. Example: "1st-App" gives "_st_App". An
        /// empty input gives an empty string.
        /// </summary>
        protected string MakeSafeClrName(string safeSolutionName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(safeSolutionName.Length);
            bool firstLetter = true; // For namepaces

            foreach (char c in safeSolutionName)
            {
                if (char.IsLetter(c) || (char.IsDigit(c) && !firstLetter))
                    sb.Append(c);
                else
                    sb.Append('_');
                firstLetter = false;
            }
            return sb.ToString();
        }

    }
}
