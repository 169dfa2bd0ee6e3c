namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	/// <summary>
	/// While node: the condition is tested before each run of the body.
	/// </summary>
	[Serializable]
	public class WhileStatement : Statement
	{
		public WhileStatement()
		{ }

		public WhileStatement(Values.Value aCondition, Statement aBody)
		{
			this.Condition = aCondition;
			this.Body = aBody;
		}

		public override StatementKind Kind
		{
			get { return StatementKind.While; }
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
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.WhileStatement"),
				p_Condition,
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices));
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("while ");
			sb.Append(Condition);
			sb.AppendLine(" do");
			if (Body != null)
				Body.BuildStatement(anIndent + 2, sb);
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			base.SetOverflowCheckRecursive(value);
			if (Body != null)
				Body.SetOverflowCheckRecursive(value);
		}
	}
}
