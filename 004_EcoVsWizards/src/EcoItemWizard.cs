/*
 * Supplies Visual Studio template wizards that fill in replacement values before items are
 * generated and rewrite generated items afterwards. EcoItemWizard is a stateless base with two
 * helpers. ExpandProjectItem runs a generated item's text through a TemplateExpander using a
 * caller-supplied variables dictionary. GetEcoSpaceTypeName writes "$FullEcoSpaceTypeName$" into
 * the replacements dictionary. Values set in RunStarted reach the templates because that hook runs
 * before generation, while ProjectItemFinishedGenerating sees each item after it is written.
 * NewEcoModelWizard does not expand anything: it gathers the generated items and nests them under
 * the model item once the run ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TemplateWizard;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using System.Linq;

namespace Eco.VsWizards
{
  public class EcoItemWizard
  {
    /// <summary>
    /// Replaces an item's whole text with its expansion. The item must open in its primary view as
    /// a text document; otherwise the method returns and leaves the item unchanged. The window is
    /// closed with save, so the expanded text is written to disk.
    /// </summary>
    public void ExpandProjectItem(ProjectItem projectItem, Dictionary<string, string> variables)
    {
      Window windowObject = projectItem.Open(EnvDTE.Constants.vsViewKindPrimary);
      if (windowObject == null)
        return;

      Document document = projectItem.Open(EnvDTE.Constants.vsViewKindPrimary).Document;

      if (document == null)
        return;

      EnvDTE.TextDocument textDoc = document.Object("") as TextDocument;
      if (textDoc == null)
        return;

      // All text from start to end is read and then deleted, which leaves the edit point at the
      // start of an empty document, where the expansion is inserted.
      EditPoint editPoint = textDoc.CreateEditPoint(textDoc.StartPoint);
      string content = editPoint.GetText(textDoc.EndPoint);
      editPoint.Delete(textDoc.EndPoint);

      TemplateExpander templateExpander = new TemplateExpander("");

      // The replacements dictionary is passed empty, so only the variables argument and the item
      // name feed the expansion.
      Dictionary<string, string> replacementsDictionary = new Dictionary<string, string>();
      string newContent = templateExpander.ExpandContents(content, replacementsDictionary, variables, projectItem.Name);
      editPoint.Insert(newContent);
      windowObject.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
    }

    /// <summary>
    /// Asks VsIdeUtils for candidate type names. With exactly one candidate, it is used directly.
    /// With more than one, a chooser dialog opens, and closing it without OK throws
    /// WizardCancelledException, which stops the wizard. With none, a placeholder text is written
    /// for the user to replace.
    /// </summary>
    public void GetEcoSpaceTypeName(object automationObject, Dictionary<string, string> replacementsDictionary)
    {
      DTE2 dte = (DTE2)automationObject;
      if (dte != null)
      {
        IEnumerable<string> typeNames = VsIdeUtils.GetEcospaceTypeNames(dte);
        int count = typeNames.Count();
        if (count == 1)
        {
          string typeName = null;
          // The count was just checked to be one, so this loop only copies out the single element.
          foreach (string s in typeNames)
          {
            typeName = s;
            break;
          }
          replacementsDictionary["$FullEcoSpaceTypeName$"] = typeName;
        }
        else if (count > 1)
        {
          EcoSpaceTypeNameForm dlg = new EcoSpaceTypeNameForm("Eco Windows Form Wizard", dte);
          if (dlg.ShowDialog() != DialogResult.OK)
            throw new WizardCancelledException();
          replacementsDictionary["$FullEcoSpaceTypeName$"] = dlg.EcoSpaceTypeName;
        } else
          replacementsDictionary["$FullEcoSpaceTypeName$"] = "<< your EcoSpaceType here >>";
      }
      else
        throw new ArgumentNullException("dte");
    }
  }

  public class NewEcoModelWizard : IWizard
  {
      /// <summary>
      /// Set to the generated item whose name ends with ".ecomdl". Every other generated item goes
      /// to childitems, in generation order.
      /// </summary>
      private ProjectItem mainItem = null;

      List<ProjectItem> childitems = new List<ProjectItem>();

      public void BeforeOpeningFile(ProjectItem projectItem)
      {
      }

      public void ProjectFinishedGenerating(Project project)
      {
      }

      public void ProjectItemFinishedGenerating(ProjectItem projectItem)
      {
        if (projectItem.Name.EndsWith(".ecomdl"))
          mainItem = projectItem;
        else
          childitems.Add(projectItem);
      }

      /// <summary>
      /// Runs after every item exists and adds each collected child's file under the model item, so
      /// the children appear nested beneath it. This depends on a ".ecomdl" item having been
      /// generated.
      /// </summary>
      public void RunFinished()
      {
        foreach (ProjectItem childprojectItem in childitems)
        {
          // The first file of the item is used, and DTE file-name indexing starts at 1.
          string filename = childprojectItem.get_FileNames(1);
          mainItem.ProjectItems.AddFromFile(filename);
        }
      }

      public void RunStarted(
          object automationObject,
          Dictionary<string, string> replacementsDictionary,
          WizardRunKind runKind,
          object[] customParams)
      { 
          // Every run draws new GUIDs, so two models made from this template never share ids.
          replacementsDictionary["$DiagramId$"] =  Guid.NewGuid().ToString();
          replacementsDictionary["$PackageId$"] = Guid.NewGuid().ToString();
          replacementsDictionary["$Class1Id$"] = Guid.NewGuid().ToString();
          replacementsDictionary["$Attribute1Id$"] = Guid.NewGuid().ToString();
          string Safeprojectname = replacementsDictionary["$rootname$"];
          replacementsDictionary["$PackageName$"] = "Package1";
      }

      public bool ShouldAddProjectItem(string filePath)
      {
          return true;
      }
  }

  public class NewEcoMvcController : EcoItemWizard, IWizard
  {

      public void BeforeOpeningFile(ProjectItem projectItem)
      {
      }

      public void ProjectFinishedGenerating(Project project)
      {
      }

      public void ProjectItemFinishedGenerating(ProjectItem projectItem)
      {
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
          // Fills "$FullEcoSpaceTypeName$" before the controller template is expanded.
          GetEcoSpaceTypeName(automationObject, replacementsDictionary);
      }

      public bool ShouldAddProjectItem(string filePath)
      {
          return true;
      }
  }

  public class EcoSpaceWizard : EcoItemWizard, IWizard
  {

    public void BeforeOpeningFile(ProjectItem projectItem)
    {
    }

    public void ProjectFinishedGenerating(Project project)
    {
    }

    public void ProjectItemFinishedGenerating(ProjectItem projectItem)
    {
            // Every generated item is expanded with persistence fixed to "PMSharer" and with empty
            // package and provider type names.
            Dictionary<string, string> variables = new Dictionary<string, string>();
            variables["EcoSpacePersistence"] = "PMSharer";
            variables["PackageFieldType"] = String.Empty;
            variables["FullPMPTypeName"] = String.Empty;
            
            ExpandProjectItem(projectItem, variables);
    }

    public void RunFinished()
    {
      MessageBox.Show("Don't forget to configure your PersistenceMapperSharer");
    }

    public void RunStarted(
        object automationObject,
        Dictionary<string, string> replacementsDictionary,
        WizardRunKind runKind,
        object[] customParams)
    {
    }

    public bool ShouldAddProjectItem(string filePath)
    {
        return true;
    }
  }
}
