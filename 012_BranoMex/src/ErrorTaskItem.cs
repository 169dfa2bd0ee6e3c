/*
 * A task list entry that adds IVsErrorItem to the base TaskItem, whose constructor receives every
 * argument unchanged. GetHierarchy returns whatever was last assigned to Hierarchy, along with
 * S_OK. GetCategory sets category to 0 and returns E_NOTIMPL.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public class ErrorTaskItem : App.Interop.TaskItem, IVsErrorItem
{
   public ErrorTaskItem(IVsTaskProvider3 taskProvider, MARKERTYPE markerType, bool hasMarker, VSTASKPRIORITY priority, int line, int column, int endLine, int endColumn, string text, bool canDelete, string fileName, IVsTextLines textLines, VSTASKCATEGORY category, int imageIndex, string helpKeyword, string details, bool isChecked) : base(taskProvider, markerType, hasMarker, priority, line, column, endLine, endColumn, text, canDelete, fileName, textLines, category, imageIndex, helpKeyword, details, isChecked)
   {
   }

   public int GetCategory(out uint category)
   {
      category = 0;
      return VSConstants.E_NOTIMPL;
   }

   public int GetHierarchy(out IVsHierarchy result)
   {
      // Returns null until Hierarchy is set, yet still reports S_OK.
      result = hierarchy;
      return 0;
   }
   public IVsHierarchy Hierarchy
   {
      get { return hierarchy; }
      set { hierarchy = value; }
   }

   private IVsHierarchy hierarchy;
}
