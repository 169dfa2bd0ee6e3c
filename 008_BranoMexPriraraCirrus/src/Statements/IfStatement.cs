namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	/// <summary>
	/// Conditional node with a condition, a then branch and an optional else branch. Either branch
	/// may be null.
	/// </summary>
	[Serializable]
	public class IfStatement : Statement
	{
		public IfStatement()
		{ }

		public IfStatement(Values.Value aCondition, Statement aTrueCode, Statement aFalseCode = null)
		{
			p_Condition = aCondition;
			p_TrueCode = aTrueCode;
			p_FalseCode = aFalseCode;
		}

		public override StatementKind Kind
		{
			get { return StatementKind.If; }
		}

		Values.Value p_Condition;
		public Values.Value Condition
		{
			get { return p_Condition; }
			set { p_Condition = value; }
		}

		Statement p_FalseCode;
		public Statement FalseCode
		{
			get { return p_FalseCode; }
			set { p_FalseCode = value; }
		}

		Statement p_TrueCode;
		public Statement TrueCode
		{
			get { return p_TrueCode; }
			set { p_TrueCode = value; }
		}

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.IfStatement"), 
				p_Condition, 
				p_TrueCode == null ? new NilValue() : p_TrueCode.ToValue(aServicesParameter, aServices), 
				p_FalseCode == null ? new NilValue() : p_FalseCode.ToValue(aServicesParameter, aServices));
		}

		/// <summary>
		/// The else branch starts on a new line after the then branch. When both branches are null,
		/// "begin end" is appended directly after "then" and its line break, so the statement stays
		/// syntactically complete. A then branch that ends in an if without else (itself, the last
		/// if of an else-if chain, or a loop's or block's body) goes inside begin ... end when there
		/// is an else, so the else stays with this if.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("if ");
			sb.Append(p_Condition);
			sb.AppendLine(" then");
			if (p_FalseCode != null && EndsInOpenIf(p_TrueCode))
				new BeginStatement(p_TrueCode).BuildStatement(anIndent + 2, sb);
			else if (p_TrueCode != null)
				p_TrueCode.BuildStatement(anIndent + 2, sb);
			if (p_FalseCode != null)
			{
				sb.AppendLine();
				sb.Append(Spaces(anIndent));
				sb.AppendLine("else");
				p_FalseCode.BuildStatement(anIndent + 2, sb);
			}
			else
			{
				if (p_TrueCode == null)
					sb.Append("begin end");
			}
		}

		internal static bool EndsInOpenIf(Statement aStatement)
		{
			IfStatement lIf = aStatement as IfStatement;
			if (lIf != null)
				return lIf.FalseCode == null || EndsInOpenIf(lIf.FalseCode);
			Statement lBody = (aStatement as WhileStatement)?.Body ?? (aStatement as ForStatement)?.Body ?? (aStatement as ForInStatement)?.Body
				?? (aStatement as WithStatement)?.Body ?? (aStatement as LockingStatement)?.Body ?? (aStatement as UsingStatement)?.Body;
			return lBody != null && EndsInOpenIf(lBody);
		}

		/// <summary>
		/// Both branches receive the setting, and each is skipped only when it is null.
		/// </summary>
		public override void SetOverflowCheckRecursive(bool aValue)
		{
			base.SetOverflowCheckRecursive(aValue);
			if (TrueCode != null)
				TrueCode.SetOverflowCheckRecursive(aValue);
			if (FalseCode != null)
				FalseCode.SetOverflowCheckRecursive(aValue);
		}
	}
}
