// Part of the Visual Studio host stand-in (stubs/VsHost): a project as the shell's hierarchy
// (IVsHierarchy, IVsUIHierarchy): the project is the root, its items and their dependent items
// are the nodes, each with an item id.
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostHierarchy
    {
        public readonly HostProject Project;
        public readonly IVsHierarchy Proxy;
        readonly List<HostItem> ids = new List<HostItem>();

        public HostHierarchy(HostProject project)
        {
            Project = project;
            Proxy = StandIn.Of<IVsHierarchy>(this, typeof(IVsUIHierarchy));
        }

        /// <summary>An item's id: its place in ids plus one (VSITEMID_NIL for none).</summary>
        uint Id(HostItem item)
        {
            if (item == null)
                return VSConstants.VSITEMID_NIL;
            if (!ids.Contains(item))
                ids.Add(item);
            return (uint)(ids.IndexOf(item) + 1);
        }

        List<HostItem> ChildrenOf(uint itemid)
        {
            return itemid == VSConstants.VSITEMID_ROOT ? Project.Items.Items : ids[(int)itemid - 1].Children.Items;
        }

        /// <summary>The list that holds the item, searched from the root.</summary>
        List<HostItem> SiblingsOf(HostItem item, List<HostItem> items)
        {
            if (items.Contains(item))
                return items;
            foreach (HostItem i in items)
            {
                List<HostItem> found = SiblingsOf(item, i.Children.Items);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>"project" for the root, else "project/item path".</summary>
        public string PathOf(uint itemid)
        {
            return itemid == VSConstants.VSITEMID_ROOT ? Project.Name : Project.Name + "/" + ids[(int)itemid - 1].RelativePath;
        }

        /// <summary>The node's name and its place in the tree (first child, next sibling; all nodes are visible).</summary>
        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_Name:
                    pvar = itemid == VSConstants.VSITEMID_ROOT ? Project.Name : ids[(int)itemid - 1].Name;
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_FirstChild:
                case __VSHPROPID.VSHPROPID_FirstVisibleChild:
                    List<HostItem> children = ChildrenOf(itemid);
                    pvar = (int)Id(children.Count > 0 ? children[0] : null);
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_NextSibling:
                case __VSHPROPID.VSHPROPID_NextVisibleSibling:
                    HostItem item = ids[(int)itemid - 1];
                    List<HostItem> siblings = SiblingsOf(item, Project.Items.Items);
                    int next = siblings.IndexOf(item) + 1;
                    pvar = (int)Id(next < siblings.Count ? siblings[next] : null);
                    return VSConstants.S_OK;
            }
            pvar = null;
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }
    }

    /// <summary>The solution's projects as hierarchies, one by one (IEnumHierarchies).</summary>
    public class HostHierarchyEnum
    {
        readonly List<IVsHierarchy> hierarchies;
        int next;

        public HostHierarchyEnum(List<IVsHierarchy> hierarchies)
        {
            this.hierarchies = hierarchies;
        }

        public int Next(uint celt, IVsHierarchy[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;
            while (pceltFetched < celt && next < hierarchies.Count)
                rgelt[pceltFetched++] = hierarchies[next++];
            return pceltFetched == celt ? VSConstants.S_OK : VSConstants.S_FALSE;
        }
    }
}
