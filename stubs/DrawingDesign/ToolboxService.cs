// Stand-in for the framework's System.Drawing.Design.ToolboxService (see the project file): the
// toolbox items of an assembly, as the framework makes them.
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace System.Drawing.Design
{
    public abstract class ToolboxService
    {
        /// <summary>
        /// A toolbox item for each public, creatable component type of the assembly that its
        /// ToolboxItemAttribute does not keep off the toolbox; newCodeBase, if given, is where the
        /// items load the assembly from.
        /// </summary>
        public static ICollection GetToolboxItems(Assembly a, string newCodeBase)
        {
            ArrayList items = new ArrayList();
            foreach (Type type in a.GetTypes())
            {
                if (!typeof(IComponent).IsAssignableFrom(type) || type.IsAbstract || !(type.IsPublic || type.IsNestedPublic))
                    continue;
                if (type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructor(new Type[] { typeof(IContainer) }) == null)
                    continue;
                ToolboxItemAttribute attribute = (ToolboxItemAttribute)TypeDescriptor.GetAttributes(type)[typeof(ToolboxItemAttribute)];
                if (attribute == null || attribute.ToolboxItemType == null)
                    continue;
                ToolboxItem item = (ToolboxItem)Activator.CreateInstance(attribute.ToolboxItemType, type);
                if (newCodeBase != null)
                    item.AssemblyName.CodeBase = newCodeBase;
                items.Add(item);
            }
            return items;
        }
    }
}
