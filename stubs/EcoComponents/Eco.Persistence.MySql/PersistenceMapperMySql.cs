// Stand-in for the framework's Eco.Persistence.MySql assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Persistence.MySql
{
	[ToolboxItem(true)]
	public class PersistenceMapperMySql : Component { }
}
