using System;
using System.Collections.Generic;

namespace Eco.Ide
{
	/// <summary>
	/// The place where the IDE package registers the services the design-time code asks for
	/// (IIdeService, IMessageService, IFeatureService, ...), one instance per service type.
	/// </summary>
	public static class EcoIdeIntegration
	{
		static readonly Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

		/// <summary>A second registration for the same type replaces the first.</summary>
		public static void RegisterService(Type serviceType, object service)
		{
			lock (m_Services)
				m_Services[serviceType] = service;
		}

		/// <summary>Returns null when no service of that type is registered.</summary>
		public static object GetService(Type serviceType)
		{
			object result;
			lock (m_Services)
				m_Services.TryGetValue(serviceType, out result);
			return result;
		}
	}
}
