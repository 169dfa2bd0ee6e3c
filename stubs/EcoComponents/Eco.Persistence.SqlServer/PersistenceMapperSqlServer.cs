// Stand-in for the framework's Eco.Persistence.SqlServer assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Persistence.SqlServer
{
	[ToolboxItem(true)]
	public class PersistenceMapperSqlServer : Component { }
}
