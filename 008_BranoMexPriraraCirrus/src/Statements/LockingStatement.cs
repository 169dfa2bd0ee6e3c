/*
 * Represents a locking block over a value, optionally binding it to a name, with a body. ToValue
 * rebuilds it as a value naming this class with value, body, name and type in constructor order.
 * BuildStatement prints the header and the body indented by two.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class LockingStatement : Statement
	{
		public LockingStatement()
		{ }

		public LockingStatement(Values.Value aValue, Statement aBody, string aName, IType aType = null)
		{
			this.Value = aValue;
			this.Body = aBody;
			this.Name = aName;
			this.Type = aType;
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		Values.Value p_Value;
		public Values.Value Value
		{
			get { return p_Value; }
			set { p_Value = value; }
		}

		public override StatementKind Kind
		{
			get { return StatementKind.Locking; }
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

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			// A null body becomes NilValue and the type goes through TypeToValue; the name is
			// wrapped in a DataValue as it is.
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.LockingStatement"), 
				p_Value,
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices), 
				new DataValue(p_Name), 
				TypeToValue(aServicesParameter, p_Type));
		}

		/// <summary>
		/// The Type property is never printed, so the output is "locking name := value do", or
		/// "locking value do" when no name is bound.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("locking ");
			if (Name != null)
				sb.Append(Name + " := ");
			sb.Append(Value);
			sb.AppendLine(" do");
			// With a null body, only the header and its line break are written.
			if (Body != null)
				Body.BuildStatement(anIndent + 2, sb);
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			// The flag is set through the base call first, then passed to the body if present.
			base.SetOverflowCheckRecursive(value);
			if (Body != null)
				Body.SetOverflowCheckRecursive(value);
		}
	}
}
