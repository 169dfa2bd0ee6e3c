/*
 * Interface-only attribute holding the element Type given at construction, exposed read-only
 * through ElementType.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class UmlCollectionAttribute : Attribute
	{
		public UmlCollectionAttribute(System.Type elementType)
		{
			m_ElementType = elementType;
		}

		public System.Type ElementType
		{
			get
			{
				return m_ElementType;
			}
		}

		private System.Type m_ElementType;
	}
}
