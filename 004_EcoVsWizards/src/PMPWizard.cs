/*
 * Template wizard for a persistence-mapper item. RunStarted fills "$FullEcoSpaceTypeName$" through
 * the base helper, and each generated item is then rewritten by ExpandProjectItem.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TemplateWizard;
using EnvDTE;

namespace Eco.VsWizards
{
  public class PMPWizard : EcoItemWizard, IWizard
  {

    public void BeforeOpeningFile(ProjectItem projectItem)
    {
    }

    public void ProjectFinishedGenerating(Project project)
    {
    }

    public void ProjectItemFinishedGenerating(ProjectItem projectItem)
    {
      // These variables exist only for the item expansion. They set Xml persistence and force the
      // space reference on.
      Dictionary<string, string> variables = new Dictionary<string, string>();
      variables["ForcePMPEcoSpaceReference"] = "true";
      variables["Persistence"] = "Xml";
      ExpandProjectItem(projectItem, variables);
    }

    public void RunFinished()
    {
    }

    public void RunStarted(
        object automationObject,
        Dictionary<string, string> replacementsDictionary,
        WizardRunKind runKind,
        object[] customParams)
    {
      GetEcoSpaceTypeName(automationObject, replacementsDictionary);
    }

    public bool ShouldAddProjectItem(string filePath)
    {
        return true;
    }
  }
}
