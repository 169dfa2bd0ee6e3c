/*
 * Property-only attribute carrying one string id, stored as given and read back through Id.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InnerLinkAttribute : Attribute
	{
		public InnerLinkAttribute(String id)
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
