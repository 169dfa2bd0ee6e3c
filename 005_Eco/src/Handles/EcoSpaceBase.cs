/*
 * Abstract Component base for ecospace classes, with a static helper that resolves a type name by
 * passing it, the component's site and typeof(EcoSpaceBase) to TypeSupport.ResolveType. The
 * constructor is protected, so only subclasses create instances.
 */
using System;
using System.ComponentModel;
using Eco.Support;

namespace Eco.Handles {

		/// <summary>
		/// Contains business logic that is not shared between applications that use different EcoSpaces. 
		/// </summary>
		public abstract class EcoSpaceBase : Component {
				#region public static members

				public const string GetTypeSystemServiceName = "GetTypeSystemService";

				/// <summary>
				/// Resolves a type name to a <see cref="System.Type"/> instance.
				/// <para>This method is used by Eco itself, but applications may also find it useful.</para>
				/// </summary>
				/// <param name="ecoSpaceTypeName">Type name including the namespace, e.g. <c>"Eco.DataObjects.EcoSpaceContainer"</c></param>
				/// <param name="site">Usually the implicit parameter name <c>site</c> that is defined in a component.</param>
				/// <returns>A resolved ecospace <see cref="Type"/></returns>
				public static Type ResolveTypeName(string ecoSpaceTypeName, ISite site) {
					Type res = TypeSupport.ResolveType(ecoSpaceTypeName, site, typeof(EcoSpaceBase));
					// Whatever TypeSupport.ResolveType yields is returned unchanged.
					return res;
				}

				#endregion

				#region protected constructor
    
				/// <summary>
				/// Initializes a new instance of the EcoSpace class.
				/// </summary>
				protected EcoSpaceBase() {
				}

				#endregion

		}

}
