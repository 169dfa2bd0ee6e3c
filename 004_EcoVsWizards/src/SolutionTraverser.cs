using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Eco.VsWizards
{
  public static class SolutionTraverser
  {
    public delegate void ProcessHierarchyNode(IVsHierarchy hierarchy, uint itemid, int recursionLevel);

    /// <summary>
    /// Visits every project root in the solution and walks its hierarchy down to maxRecursionLevel.
    /// </summary>
    public static void TraverseAllSolutionItemsFlat(IVsSolution solution, int maxRecursionLevel, bool visibleNodesOnly, ProcessHierarchyNode processNodeFunc)
    {
      if (null != solution)
      {
        IEnumHierarchies solutionHierarchies;
        Guid projectGuid = Guid.Empty;
        int hr = solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLINSOLUTION, ref projectGuid, out solutionHierarchies);
        ErrorHandler.ThrowOnFailure(hr);

        if (hr == VSConstants.S_OK && solutionHierarchies != null)
        {
          IVsHierarchy[] rgelt = new IVsHierarchy[1];
          uint pceltFetched = 0;

          // Hierarchies are fetched one at a time until Next returns no more.
          while (solutionHierarchies.Next(1, rgelt, out pceltFetched) == VSConstants.S_OK && pceltFetched == 1)
          {
            EnumHierarchyItemsFlat(VSConstants.VSITEMID_ROOT, rgelt[0], 0, maxRecursionLevel, visibleNodesOnly, processNodeFunc);
          }
        }
      }
    }

    /// <summary>
    /// Depth first: the node itself is handled before its children, and children below
    /// maxRecursionLevel are not visited.
    /// </summary>
    public static void EnumHierarchyItemsFlat(uint itemid, IVsHierarchy hierarchy, int recursionLevel, int maxRecursionLevel, bool visibleNodesOnly, ProcessHierarchyNode processNodeFunc)
    {
      // NOTE: this visitor method uses IVsHierarchy APIs. It is possible to do the same operation with DTE APIs but
      // that requires having to deal with matching 
      // EnvDTE.Project objects with IVsHierarchy objects which is harder than you may think since it is difficult
      // to match one with another. 

      processNodeFunc.Invoke(hierarchy, itemid, recursionLevel);

      recursionLevel++;

      object pvar;
      int hr;
      hr = hierarchy.GetProperty(itemid, visibleNodesOnly ? (int)__VSHPROPID.VSHPROPID_FirstVisibleChild : (int)__VSHPROPID.VSHPROPID_FirstChild, out pvar);
      ErrorHandler.ThrowOnFailure(hr);

      if (VSConstants.S_OK == hr)
      {
        // if there are sub-items, recursively call this method to process
        uint child = GetItemId(pvar);
        while (child != VSConstants.VSITEMID_NIL)
        {
          if (recursionLevel < maxRecursionLevel)
            EnumHierarchyItemsFlat(child, hierarchy, recursionLevel, maxRecursionLevel, visibleNodesOnly, processNodeFunc);

          // look for next item in the hierarchy
          hr = hierarchy.GetProperty(child, visibleNodesOnly ? (int)__VSHPROPID.VSHPROPID_NextVisibleSibling : (int)__VSHPROPID.VSHPROPID_NextSibling, out pvar);
          if (VSConstants.S_OK == hr)
          {
            child = GetItemId(pvar);
          }
          else
          {
            ErrorHandler.ThrowOnFailure(hr);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Item ids come back boxed as various integer types; anything else, or null, counts as no
    /// item, which ends the loop.
    /// </summary>
    private static uint GetItemId(object pvar)
    {
      if (pvar == null) return VSConstants.VSITEMID_NIL;
      if (pvar is int) return (uint)(int)pvar;
      if (pvar is uint) return (uint)pvar;
      if (pvar is short) return (uint)(short)pvar;
      if (pvar is ushort) return (ushort)pvar;
      if (pvar is long) return (uint)(long)pvar;
      return VSConstants.VSITEMID_NIL;
    }
  }
}
