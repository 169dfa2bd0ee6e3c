/*
 * Holds a name, a type, a value and a matching flag as plain settable properties, with no
 * behaviour of its own.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;

	[Serializable]
	public class WithItem
	{
		public WithItem()
		{ }

		/// <summary>
		/// Matching defaults to false when not given.
		/// </summary>
		public WithItem(string aName, IType aType, Values.Value aValue, bool aMatching = false)
		{
			this.Name = aName;
			this.Value = aValue;
			this.Type = aType;
			this.Matching = aMatching;
		}

		bool p_Matching;
		public bool Matching
		{
			get { return p_Matching; }
			set { p_Matching = value; }
		}

		string p_Name;
		public string Name
		{
			get { return p_Name; }
			set { p_Name = value; }
		}

		IType p_Type;
		public IType Type
		{
			get { return p_Type; }
			set { p_Type = value; }
		}

		Values.Value p_Value;
		public Values.Value Value
		{
			get { return p_Value; }
			set { p_Value = value; }
		}
	}
}
