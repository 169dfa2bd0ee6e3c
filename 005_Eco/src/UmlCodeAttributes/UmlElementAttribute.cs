/*
 * Marks any code element with an optional meta type string, which the parameterless constructor
 * leaves null. Index and Id are settable as named arguments; when not set, Index stays 0 and Id
 * stays null.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class UmlElementAttribute : Attribute
	{
		public UmlElementAttribute() : this(null) {}

		public UmlElementAttribute(String metaType)
		{
			m_MetaType = metaType;
		}

		public String MetaType
		{
			get
			{
				return m_MetaType;
			}
		}

		public Int32 Index
		{
			get
			{
				return m_Index;
			}
			set
			{
				m_Index = value;
			}
		}

		public String Id
		{
			get
			{
				return m_Id;
			}
			set
			{
				m_Id = value;
			}
		}

		private String m_MetaType;
		private Int32 m_Index;
		private String m_Id;
	}
}
