/*
 * Repeatable attribute for any target, pairing a name with a value stored as an object. Overloads
 * for Type, bool and int let attribute arguments of those kinds bind to a typed constructor.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple=true)]
	public sealed class UmlMetaAttributeAttribute : Attribute
	{
		private readonly String m_Name;
		private readonly Object m_Value;
		/// <summary>
		/// Stays -1 unless set as a named argument, unlike UmlElementAttribute.Index, which
		/// defaults to 0.
		/// </summary>
		private Int32 m_Index = -1;

		public UmlMetaAttributeAttribute(String name, Object value)
		{
			m_Name = name;
			m_Value = value;
		}

		public UmlMetaAttributeAttribute(String name, Type value)
		{
			m_Name = name;
			m_Value = value;
		}

		public UmlMetaAttributeAttribute(String name, bool value)
		{
			m_Name = name;
			m_Value = value;
		}

		public UmlMetaAttributeAttribute(String name, int value)
		{
			m_Name = name;
			m_Value = value;
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
		}

		public Object Value
		{
			get
			{
				return m_Value;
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
	}
}
