/*
 * Property-only attribute recording one string id, passed to the constructor and exposed
 * read-only.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class LinkRoleAttribute : Attribute
	{
		public LinkRoleAttribute(String id)
		{
			m_Id = id;
		}

		public String Id
		{
			get
			{
				return m_Id;
			}
		}

		private String m_Id;
	}
}
