/*
 * Stores one handler clause of an except block: its body, an optional where condition, an optional
 * bound name and an optional exception type, all settable, and prints it as an on clause.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class ExceptStatementItem
	{
		public ExceptStatementItem()
		{ }

		public ExceptStatementItem(Statement aBody, Values.Value aCondition = null, string aName = null, IType aType = null)
		{
			this.Body = aBody;
			this.Name = aName;
			this.Condition = aCondition;
			this.Type = aType;
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		Values.Value p_Condition;
		public Values.Value Condition
		{
			get { return p_Condition; }
			set { p_Condition = value; }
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

		/// <summary>
		/// The caller writes the indent before "on".
		/// Every clause ends with ";" on its own line, even when it is the last one.
		/// </summary>
		public void BuildStatement(int anIndent, StringBuilder sb)
		{
			// Parts are written in the order name, type, condition; for example Name E, a type
			// whose Fullname is System.Exception and no condition give "on E: System.Exception
			// do".
			sb.Append("on ");
			if (this.Name != null)
			{
				sb.Append(Name);
				sb.Append(": ");
			}
			if (Type != null)
				sb.Append(Type.Fullname);
			if (this.Condition != null)
			{
				sb.Append(" where ");
				sb.Append(this.Condition);
			}
			sb.AppendLine(" do");
			// A null body leaves the ";" on the line right after "do".
			if (this.Body != null)
				this.Body.BuildStatement(anIndent + 2, sb);
			sb.AppendLine(";");
		}

	}
}
