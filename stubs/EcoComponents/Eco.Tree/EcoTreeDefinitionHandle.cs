// Stand-in for the framework's Eco.Tree assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Tree
{
	[ToolboxItem(true)]
	public class EcoTreeDefinitionHandle : Eco.Handles.ElementHandle { }
}
