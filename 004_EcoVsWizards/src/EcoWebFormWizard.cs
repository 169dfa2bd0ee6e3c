namespace Eco.VsWizards
{
    using EnvDTE;
    using Microsoft.VisualStudio.TemplateWizard;
    using System.Collections.Generic;

    /// <summary>
    /// This Wizard is launched as the last step of the C# EDS web Form item template
    /// </summary>
    public class EcoWebFormWizard : EcoItemWizard, IWizard
    {
        public void BeforeOpeningFile(ProjectItem projectItem) { }
        public void ProjectFinishedGenerating(Project project) { }
        public void ProjectItemFinishedGenerating(ProjectItem projectItem) { }
        public void RunFinished() { }

        /// <summary>
        /// Runs before the item files are generated, so the chosen type name is in
        /// replacementsDictionary when the templates are expanded.
        /// </summary>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            GetEcoSpaceTypeName(automationObject, replacementsDictionary);
        }

        /// <summary>
        /// Every file of the item template is added, unlike in EcoWizard, which adds none itself.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath) { return true; }

    }
}
