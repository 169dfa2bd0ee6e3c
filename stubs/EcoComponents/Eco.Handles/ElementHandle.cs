// Stand-in for the framework's Eco.Handles assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Handles
{
	[ToolboxItem(true)]
	public class ElementHandle : Component { }
}
