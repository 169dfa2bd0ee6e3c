// Stand-in for the framework's Eco.Persistence.Oracle assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Persistence.Oracle
{
	[ToolboxItem(true)]
	public class PersistenceMapperOracle : Component { }
}
