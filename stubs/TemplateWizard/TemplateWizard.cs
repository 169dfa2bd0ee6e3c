// Stand-in for the Visual Studio template-wizard contract (Microsoft.VisualStudio.TemplateWizard),
// which the Visual Studio host supplies and no package registry serves. Only the members the
// wizards of 004_EcoVsWizards use: the IWizard callbacks, the run kinds and the cancel exception.
// Compiled into 004_EcoVsWizards (see its .csproj).
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
        AsNewItem,
        AsNewProject,
        AsMultiProject
    }

    public interface IWizard
    {
        void BeforeOpeningFile(ProjectItem projectItem);
        void ProjectFinishedGenerating(Project project);
        void ProjectItemFinishedGenerating(ProjectItem projectItem);
        void RunFinished();
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
        bool ShouldAddProjectItem(string filePath);
    }

    /// <summary>
    /// Thrown by a wizard when the user cancels; the template engine then creates nothing.
    /// </summary>
    public class WizardCancelledException : Exception
    {
        public WizardCancelledException() : base("The wizard was cancelled.") { }
        public WizardCancelledException(string message) : base(message) { }
        public WizardCancelledException(string message, Exception innerException) : base(message, innerException) { }
    }
}
