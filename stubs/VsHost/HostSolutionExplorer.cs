// Part of the Visual Studio host stand-in (stubs/VsHost): the Solution Explorer tool window, its
// frame (whose view is the window) and the window's tree (IVsUIHierarchyWindow), which records the
// items collapsed in it.
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostSolutionExplorer
    {
        /// <summary>The window's persistence guid (ToolWindowGuids80.SolutionExplorer).</summary>
        public static readonly System.Guid Guid = new System.Guid(Microsoft.VisualStudio.Shell.Interop.ToolWindowGuids80.SolutionExplorer);

        /// <summary>The items collapsed, in order, as "project" or "project/item path".</summary>
        public readonly List<string> Collapsed = new List<string>();
        public readonly IVsWindowFrame Frame;
        readonly IVsUIHierarchyWindow window;

        public HostSolutionExplorer()
        {
            Frame = StandIn.Of<IVsWindowFrame>(this);
            window = StandIn.Of<IVsUIHierarchyWindow>(this, typeof(IVsWindowPane));
        }

        /// <summary>The frame's properties: its view (VSFPROPID_DocView) is the tree window.</summary>
        public int GetProperty(int propid, out object pvar)
        {
            pvar = propid == (int)__VSFPROPID.VSFPROPID_DocView ? window : null;
            return pvar == null ? Microsoft.VisualStudio.VSConstants.DISP_E_MEMBERNOTFOUND : 0;
        }

        public int ExpandItem(IVsUIHierarchy pUIH, uint itemid, EXPANDFLAGS expf)
        {
            if (expf != EXPANDFLAGS.EXPF_CollapseFolder)
                throw new System.NotSupportedException("VS host stand-in: ExpandItem " + expf);
            Collapsed.Add(((HostHierarchy)StandIn.ModelOf(pUIH)).PathOf(itemid));
            return 0;
        }
    }
}
