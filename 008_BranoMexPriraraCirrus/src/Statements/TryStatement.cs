namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	/// <summary>
	/// Try node: a body with an optional finally part, an optional list of exception handlers, and
	/// an optional finally part that comes after the handlers. Any of the three may be null.
	/// </summary>
	[Serializable]
	public class TryStatement : Statement
	{
		public TryStatement()
		{ }

		public TryStatement(Statement aBody, Statement aFinally = null, ExceptStatement aExcept = null, Statement aFinallyAfter = null)
		{
			this.Body = aBody;
			this.Finally = aFinally;
			this.Except = aExcept;
			this.FinallyAfter = aFinallyAfter;
		}

		public override StatementKind Kind
		{
			get { return StatementKind.Try; }
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		Statement p_Finally;
		public Statement Finally
		{
			get { return p_Finally; }
			set { p_Finally = value; }
		}

		ExceptStatement p_Except;
		public ExceptStatement Except
		{
			get { return p_Except; }
			set { p_Except = value; }
		}

		Statement p_FinallyAfter;
		public Statement FinallyAfter
		{
			get { return p_FinallyAfter; }
			set { p_FinallyAfter = value; }
		}

		/// <summary>
		/// Arguments follow the constructor order: body, finally, except, finally after; missing
		/// parts become nil.
		/// </summary>
		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.TryStatement"),
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices),
				p_Finally == null ? new NilValue() : p_Finally.ToValue(aServicesParameter, aServices),
				p_Except == null ? new NilValue() : p_Except.ToValue(aServicesParameter, aServices),
				p_FinallyAfter == null ? new NilValue() : p_FinallyAfter.ToValue(aServicesParameter, aServices));
		}

		/// <summary>
		/// A begin block in any part is printed without its own begin and end, because try, the
		/// section keywords and end already delimit it.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.AppendLine("try");
			BuildPart(p_Body, anIndent + 2, sb);
			if (p_Finally != null)
			{
				sb.Append(Spaces(anIndent));
				sb.AppendLine("finally");
				BuildPart(p_Finally, anIndent + 2, sb);
			}
			if (p_Except != null)
			{
				sb.Append(Spaces(anIndent));
				sb.AppendLine("except");
				p_Except.BuildStatement(anIndent + 2, sb);
				// A bare handler body ends without a line break; the next keyword needs its own line.
				if (sb.Length > 0 && sb[sb.Length - 1] != '\n')
					sb.AppendLine();
			}
			if (p_FinallyAfter != null)
			{
				sb.Append(Spaces(anIndent));
				sb.AppendLine("finally");
				BuildPart(p_FinallyAfter, anIndent + 2, sb);
			}
			sb.Append(Spaces(anIndent));
			sb.Append("end");
		}

		static void BuildPart(Statement aPart, int anIndent, StringBuilder sb)
		{
			if (aPart == null)
				return;
			if (aPart.Kind == StatementKind.Begin)
				((BeginStatement)aPart).BuildStatementNoBegin(anIndent, sb);
			else
			{
				aPart.BuildStatement(anIndent, sb);
				sb.AppendLine();
			}
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			base.SetOverflowCheckRecursive(value);
			if (p_Body != null)
				p_Body.SetOverflowCheckRecursive(value);
			if (p_Finally != null)
				p_Finally.SetOverflowCheckRecursive(value);
			if (p_Except != null)
				p_Except.SetOverflowCheckRecursive(value);
			if (p_FinallyAfter != null)
				p_FinallyAfter.SetOverflowCheckRecursive(value);
		}
	}
}
