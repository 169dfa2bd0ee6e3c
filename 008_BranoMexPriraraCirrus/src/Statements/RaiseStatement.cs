/*
 * Represents a raise statement with an optional value, printed as source text or converted to a
 * value naming this class.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class RaiseStatement : Statement
	{
		public RaiseStatement()
		{ }

		public RaiseStatement(Values.Value aValue)
		{
			p_RaiseValue = aValue;
		}

		public override StatementKind Kind
		{
			get { return StatementKind.Raise; }
		}

		Values.Value p_RaiseValue;
		public Values.Value RaiseValue
		{
			get { return p_RaiseValue; }
			set { p_RaiseValue = value; }
		}

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			// A missing value becomes NilValue, so the result has one argument.
			return new Values.NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.RaiseStatement"), p_RaiseValue == null ? new Values.NilValue() : p_RaiseValue);
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			// Without a value the output is "raise " with its trailing space, because appending
			// null adds nothing.
			sb.Append(Spaces(anIndent));
			sb.Append("raise ");
			sb.Append(p_RaiseValue);
		}
	}
}
