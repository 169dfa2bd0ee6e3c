// Part of the Visual Studio host stand-in (stubs/VsHost): the toolbox (IToolboxService), which keeps
// the items a package adds by category. Only the members the package calls; see StandIn.
using System.Collections.Generic;
using System.Drawing.Design;

namespace VsHost
{
    public class HostToolbox
    {
        /// <summary>The toolbox's tabs: the items of each category, in the order they were added.</summary>
        public readonly Dictionary<string, List<ToolboxItem>> Categories = new Dictionary<string, List<ToolboxItem>>();

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            List<ToolboxItem> items;
            if (!Categories.TryGetValue(category, out items))
                Categories[category] = items = new List<ToolboxItem>();
            items.Add(toolboxItem);
        }

        /// <summary>Removes the item for the same component type from every category.</summary>
        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            foreach (List<ToolboxItem> items in Categories.Values)
                items.RemoveAll(i => i.TypeName == toolboxItem.TypeName);
        }
    }
}
