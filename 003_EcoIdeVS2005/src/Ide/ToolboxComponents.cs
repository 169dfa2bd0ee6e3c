using System.ComponentModel;

// The components the package puts on the toolbox (EcoToolBoxHandler finds them through their
// assembly). Only their place in the toolbox is used by the IDE package.

namespace Eco.Handles
{
	[ToolboxItem(true)]
	public class ElementHandle : Component { }

	[ToolboxItem(true)]
	public class CurrencyManagerHandle : ElementHandle { }
}

namespace Eco.Persistence
{
	[ToolboxItem(true)]
	public class PersistenceMapperProvider : Component { }
}

namespace Eco.Persistence.SqlServer
{
	[ToolboxItem(true)]
	public class PersistenceMapperSqlServer : Component { }
}

namespace Eco.Persistence.Oracle
{
	[ToolboxItem(true)]
	public class PersistenceMapperOracle : Component { }
}

namespace Eco.Persistence.MySql
{
	[ToolboxItem(true)]
	public class PersistenceMapperMySql : Component { }
}

namespace Eco.Web.UI.WebControls
{
	[ToolboxItem(true)]
	public class EcoDataSource : Component { }
}

namespace Eco.Tree
{
	[ToolboxItem(true)]
	public class EcoTreeDefinitionHandle : Eco.Handles.ElementHandle { }
}

// Namespaces the package's files import that hold nothing they use.
namespace Eco.Persistence.SqlServer.Design { }
namespace Eco.Persistence.Oracle.Design { }
namespace Eco.Persistence.MySql.Design { }
namespace Eco.Web { }
namespace Microsoft.Samples.VisualStudio.GeneralOutputPane { }
namespace Eco.Licensing { }
