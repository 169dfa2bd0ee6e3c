using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Eco.Ide;
using Eco.Handles.Design;

// The design-time registrations the package runs when it loads (EcoAssemblyInitializer). Each puts
// its design-time helper where the designers look for it: the IDE integration's service list.

namespace Eco.Handles.Design
{
	public static class Registration
	{
		public static void IDERegister()
		{
			EcoIdeIntegration.RegisterService(typeof(ContextController), ContextController.Instance);
		}

		/// <summary>The handle components the context agent lists.</summary>
		public static void ContextAgentRegistration()
		{
			ContextController.Instance.RegisterAgentType(typeof(Eco.Handles.ElementHandle));
			ContextController.Instance.RegisterAgentType(typeof(Eco.Handles.CurrencyManagerHandle));
			ContextController.Instance.RegisterAgentType(typeof(Eco.Tree.EcoTreeDefinitionHandle));
		}
	}
}

namespace Eco.Persistence.Design
{
	/// <summary>The context agent also lists the persistence mapper provider of a design surface.</summary>
	public static class Initialize
	{
		public static void IDERegister()
		{
			ContextController.Instance.RegisterAgentType(typeof(Eco.Persistence.PersistenceMapperProvider));
		}
	}

	/// <summary>The context agent also lists the database persistence mappers.</summary>
	public static class Registration
	{
		public static void IDERegister()
		{
			ContextController.Instance.RegisterAgentType(typeof(Eco.Persistence.SqlServer.PersistenceMapperSqlServer));
			ContextController.Instance.RegisterAgentType(typeof(Eco.Persistence.Oracle.PersistenceMapperOracle));
			ContextController.Instance.RegisterAgentType(typeof(Eco.Persistence.MySql.PersistenceMapperMySql));
		}
	}

	/// <summary>Makes the persistence mapper of a PersistenceMapperProvider when a designer asks.</summary>
	public class PMapperCreatorHandlerPMP
	{
		public static void IDERegister()
		{
			EcoIdeIntegration.RegisterService(typeof(PMapperCreatorHandlerPMP), new PMapperCreatorHandlerPMP());
		}
	}

	/// <summary>Checks a persistence mapper's settings for the designers.</summary>
	public class PMapperValidator
	{
		public static void IDERegister()
		{
			EcoIdeIntegration.RegisterService(typeof(PMapperValidator), new PMapperValidator());
		}
	}

	/// <summary>Makes the database connections the persistence designers offer.</summary>
	public class ConnectionsCreatorHandler
	{
		public static void IDERegister()
		{
			EcoIdeIntegration.RegisterService(typeof(ConnectionsCreatorHandler), new ConnectionsCreatorHandler());
		}
	}
}

namespace Eco.Web.Design
{
	/// <summary>Design-time behaviour of EcoDataSource on a web form.</summary>
	public class EcoDataSourceDesigner : ComponentDesigner
	{
	}

	public static class Registration
	{
		public static void IDERegister()
		{
			TypeDescriptor.AddAttributes(typeof(Eco.Web.UI.WebControls.EcoDataSource), new DesignerAttribute(typeof(EcoDataSourceDesigner)));
		}
	}
}
