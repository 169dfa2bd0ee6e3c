// The components the package puts on the toolbox (EcoToolBoxHandler finds them through their
// assembly) are the framework's; each of their assemblies stands in stubs/EcoComponents.

// Namespaces the package's files import that hold nothing they use.
namespace Eco.Persistence.SqlServer.Design { }
namespace Eco.Persistence.Oracle.Design { }
namespace Eco.Persistence.MySql.Design { }
namespace Eco.Web { }
namespace Microsoft.Samples.VisualStudio.GeneralOutputPane { }
namespace Eco.Licensing { }
