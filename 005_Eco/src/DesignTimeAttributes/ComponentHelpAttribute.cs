/*
 * Class-level attribute, at most one per class, that stores a target type name and a target
 * assembly name as given and exposes both read-only.
 */
#region Using directives

using System;

#endregion

namespace Eco.DesignTimeAttributes
{
	/// <summary>
	/// Summary description for ComponentHelpAttribute.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple=false)]
	public sealed class ComponentHelpAttribute : System.Attribute
	{
		/// <summary>
		/// Both strings are stored without checks, so null or empty values reach the getters
		/// unchanged.
		/// </summary>
		public ComponentHelpAttribute( string targetTypeName, string targetAssemblyName)
		{
			m_targetTypeName = targetTypeName;
			m_targetAssemblyName = targetAssemblyName;
		}

		private string m_targetTypeName;
		public string TargetTypeName
		{
			get { return m_targetTypeName; }
		}

		private string m_targetAssemblyName;
		public string TargetAssemblyName
		{
			get { return m_targetAssemblyName; }
		}
	}
}
