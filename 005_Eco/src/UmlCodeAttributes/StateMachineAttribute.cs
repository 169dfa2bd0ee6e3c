/*
 * Attribute holding a name and value string pair. It may be repeated on any target and is not
 * inherited by derived types, so each declaration lists its own.
 */
using System;

namespace Eco.UmlCodeAttributes
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple=true, Inherited=false)]
	public sealed class StateMachineAttribute : Attribute
	{
		private readonly string m_Name;
		private readonly string m_Value;

		public StateMachineAttribute(string name, string value)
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

		public string Value
		{
			get
			{
				return m_Value;
			}
		}
	}
}
