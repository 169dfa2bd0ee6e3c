namespace Eco.VsWizards
{
    using EnvDTE;
    using Microsoft.VisualStudio.TemplateWizard;
    using System.Collections.Generic;

    /// <summary>
    /// This Wizard is launched as the last step of the C# EDS Windows Form item template
    /// </summary>
    public class EcoWinformWizard : EcoItemWizard, IWizard
    {
        public void BeforeOpeningFile(ProjectItem projectItem) { }
        public void ProjectFinishedGenerating(Project project) { }
        public void ProjectItemFinishedGenerating(ProjectItem projectItem) { }
        public void RunFinished() { }

        /// <summary>
        /// Runs before the item files are generated, so the chosen type name reaches the templates
        /// through replacementsDictionary.
        /// </summary>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            GetEcoSpaceTypeName(automationObject, replacementsDictionary);
        }

        /// <summary>
        /// All template files are added; this wizard only supplies replacement values.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath) { return true; }

    }
}
