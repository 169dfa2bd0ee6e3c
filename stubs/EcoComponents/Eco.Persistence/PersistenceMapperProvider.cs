// Stand-in for the framework's Eco.Persistence assembly (see the project file): only the component the
// package's toolbox takes from it.
using System.ComponentModel;

namespace Eco.Persistence
{
	[ToolboxItem(true)]
	public class PersistenceMapperProvider : Component { }
}
