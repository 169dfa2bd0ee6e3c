/*
 * Tag and value string pair attribute. It is repeatable on any target and not inherited, with both
 * values fixed at construction and read-only.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple=true, Inherited=false)]
	public sealed class UmlTaggedValueAttribute : Attribute
	{
		private string m_Tag;
		private string m_Value;

		public UmlTaggedValueAttribute(string tag, string value)
		{
			m_Tag = tag;
			m_Value = value;
		}

		public string Tag
		{
			get
			{
				return m_Tag;
			}
		}

		public String Value
		{
			get
			{
				return m_Value;
			}
		}
	}
}
