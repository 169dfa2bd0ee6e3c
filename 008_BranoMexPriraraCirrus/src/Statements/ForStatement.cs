/*
 * Represents a counting for loop with a loop variable, an optional type, start and end values, an
 * optional step, a direction and a parallel flag. ToValue rebuilds it as a value naming this
 * class, and BuildStatement prints the header with the body indented by two.
 * SetOverflowCheckRecursive passes the flag down to the body.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class ForStatement : Statement
	{
		public ForStatement()
		{ }

		public ForStatement(string aName, IType aType, Values.Value aStart, Values.Value aEnd, Values.Value aStep, Statement aBody, bool aDownto = false, bool aParallel = false)
		{
			this.Body = aBody;
			this.Type = aType;
			this.Start = aStart;
			this.End = aEnd;
			this.Step = aStep;
			this.Name = aName;
			this.Downto = aDownto;
			this.Parallel = aParallel;
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		/// <summary>
		/// When true, the loop is printed with downto instead of to.
		/// </summary>
		bool p_Downto;
		public bool Downto
		{
			get { return p_Downto; }
			set { p_Downto = value; }
		}

		Values.Value p_End;
		public Values.Value End
		{
			get { return p_End; }
			set { p_End = value; }
		}

		public override StatementKind Kind
		{
			get { return StatementKind.For; }
		}

		string p_Name;
		public string Name
		{
			get { return p_Name; }
			set { p_Name = value; }
		}

		bool p_Parallel;
		public bool Parallel
		{
			get { return p_Parallel; }
			set { p_Parallel = value; }
		}

		Values.Value p_Start;
		public Values.Value Start
		{
			get { return p_Start; }
			set { p_Start = value; }
		}

		Values.Value p_Step;
		public Values.Value Step
		{
			get { return p_Step; }
			set { p_Step = value; }
		}

		IType p_Type;
		public IType Type
		{
			get { return p_Type; }
			set { p_Type = value; }
		}

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			// Arguments follow the constructor's order; a null step or body becomes NilValue,
			// while start and end are passed as they are.
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ForStatement"), 
				new DataValue(p_Name), 
				TypeToValue(aServicesParameter, p_Type), 
				p_Start, 
				p_End, 
				p_Step == null ? new NilValue() : p_Step, 
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices), 
				new DataValue(p_Downto),
				new DataValue(p_Parallel));
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			// For example Name i, Start 1, End 10, Downto true and Step 2 print "for i := 1 downto
			// 10 step 2 do"; a null type or step drops its part.
			sb.Append(Spaces(anIndent));
			sb.Append("for ");
			if (Parallel)
				sb.Append("parallel ");
			sb.Append(Name);
			if (Type != null)
			{
				sb.Append(": ");
				sb.Append(Type.Fullname);
			}
			sb.Append(" := ");
			sb.Append(Start);
			if (Downto)
				sb.Append(" downto ");
			else
				sb.Append(" to ");
			sb.Append(End);
			if (Step != null)
			{
				sb.Append(" step ");
				sb.Append(Step);
			}
			sb.AppendLine(" do");
			if (Body != null)
				Body.BuildStatement(anIndent + 2, sb);
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			// The base call comes first, then the body if present.
			base.SetOverflowCheckRecursive(value);
			if (Body != null)
				Body.SetOverflowCheckRecursive(value);
		}
	}
}
