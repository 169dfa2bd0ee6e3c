/*
 * Represents a continue statement, which has no fields: it prints as the bare keyword and converts
 * to a value naming its own class.
 */
using System;
using System.Linq;
using System.Text;
using BranoMex.Prirara.Cirrus.Values;

namespace BranoMex.Prirara.Cirrus.Statements
{
	[Serializable]
	public class ContinueStatement : Statement
	{
		public override StatementKind Kind
		{
			get { return StatementKind.Continue; }
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent) + "continue");
		}

		/// <summary>
		/// No constructor arguments are passed, since the node carries no state.
		/// </summary>
		public override Value ToValue(Value aServicesParameter, IServices aServices)
		{
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ContinueStatement"));
		}
	}
}
