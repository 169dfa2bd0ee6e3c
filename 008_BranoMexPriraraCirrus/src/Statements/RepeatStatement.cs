/*
 * Represents a repeat ... until loop with a body and an end condition. It is printed as source
 * text or converted to a value naming this class, with condition and body in constructor order.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class RepeatStatement : Statement
	{
		public RepeatStatement()
		{ }

		public RepeatStatement(Values.Value aCondition, Statement aBody)
		{
			this.Condition = aCondition;
			this.Body = aBody;
		}

		public override StatementKind Kind
		{
			get { return StatementKind.Repeat; }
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

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.RepeatStatement"), 
				p_Condition, 
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices));
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.AppendLine("repeat");
			// A begin block body is written without its own begin and end, since repeat and until
			// already enclose it; any other body gets a line break so that until starts a new
			// line.
			if (Body != null && Body.Kind == StatementKind.Begin)
				((BeginStatement)Body).BuildStatementNoBegin(anIndent + 2, sb);
			else
			if (Body != null)
			{
				Body.BuildStatement(anIndent + 2, sb);
				sb.AppendLine();
			}
			// A null body prints "repeat" directly followed by the until line.
			sb.Append(Spaces(anIndent));
			sb.Append("until ");
			sb.Append(Condition);
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			base.SetOverflowCheckRecursive(value);
			if (Body != null)
				Body.SetOverflowCheckRecursive(value);

		}
	}
}
