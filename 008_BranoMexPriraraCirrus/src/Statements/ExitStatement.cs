/*
 * Represents an exit statement with an optional value, printed as source text or converted to a
 * value that names this class.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;

	[Serializable]
	public class ExitStatement : Statement
	{
		public ExitStatement()
		{ }

		public ExitStatement(Values.Value aValue)
		{
			p_ExitValue = aValue;
		}

		/// <summary>
		/// Null means a plain exit with no value.
		/// </summary>
		Values.Value p_ExitValue;
		public Values.Value ExitValue
		{
			get { return p_ExitValue; }
			set { p_ExitValue = value; }
		}

		public override StatementKind Kind
		{
			get { return StatementKind.Exit; }
		}

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			// A missing value becomes NilValue, so the constructed value always has exactly one
			// argument, matching the one-value constructor.
			return new Values.NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ExitStatement"), p_ExitValue == null ? new Values.NilValue() : p_ExitValue);
		}

		/// <summary>
		/// Written as "exit", followed by the value when there is one.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("exit");
			if (p_ExitValue != null)
				sb.Append(" " + p_ExitValue);
		}
	}
}
