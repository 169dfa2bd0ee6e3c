// Stand-in for the framework's Eco.Web assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Web.UI.WebControls
{
	[ToolboxItem(true)]
	public class EcoDataSource : Component { }
}
