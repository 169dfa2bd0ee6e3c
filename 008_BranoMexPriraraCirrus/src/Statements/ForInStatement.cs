/*
 * Represents a for each loop over a source value, with an optional loop variable type, an optional
 * index variable, and matching and parallel flags. ToValue rebuilds it as a value naming this
 * class, and BuildStatement prints the loop header with the body indented by two.
 * SetOverflowCheckRecursive passes the flag on to the body.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class ForInStatement : Statement
	{
		public ForInStatement()
		{ }

		public ForInStatement(string aName, IType aType, bool aMatching, Values.Value aSource, Statement aBody, string aIndexName = null, IType aIndexType = null, bool aParallel = false)
		{
			this.Body = aBody;
			this.Name = aName;
			this.Type = aType;
			this.Matching = aMatching;
			this.Source = aSource;
			this.Body = aBody;
			this.IndexName = aIndexName;
			this.IndexType = aIndexType;
			this.Parallel = aParallel;
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		string p_IndexName;
		public string IndexName
		{
			get { return p_IndexName; }
			set { p_IndexName = value; }
		}

		IType p_IndexType;
		public IType IndexType
		{
			get { return p_IndexType; }
			set { p_IndexType = value; }
		}

		public override StatementKind Kind
		{
			get { return StatementKind.ForIn; }
		}

		bool p_Matching;
		public bool Matching
		{
			get { return p_Matching; }
			set { p_Matching = value; }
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

		Values.Value p_Source;
		public Values.Value Source
		{
			get { return p_Source; }
			set { p_Source = value; }
		}

		IType p_Type;
		public IType Type
		{
			get { return p_Type; }
			set { p_Type = value; }
		}

		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			// Arguments follow the eight constructor parameters in order; a null body or index
			// name becomes NilValue, and both types go through TypeToValue.
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ForInStatement"), 
				new DataValue(p_Name), 
				TypeToValue(aServicesParameter, p_Type), 
				new DataValue(p_Matching),
				p_Source,
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices),
				p_IndexName == null ? (Values.Value)new NilValue() : new DataValue(p_IndexName),
				TypeToValue(aServicesParameter, p_IndexType),
				new DataValue(p_Parallel));
		}

		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			// Keywords come in a fixed order: Parallel true, Matching false, Name x, no type,
			// Source s and IndexName i print "for each parallel x in s index i do".
			sb.Append(Spaces(anIndent));
			sb.Append("for each ");
			if (Parallel)
				sb.Append("parallel ");
			if (Matching)
				sb.Append("matching ");
			sb.Append(Name);
			if (Type != null)
			{
				sb.Append(": ");
				sb.Append(Type.Fullname);
			}
			sb.Append(" in ");
			sb.Append(Source);
			if (IndexName != null)
			{
				sb.Append(" index ");
				sb.Append(IndexName);
				// The index type is printed only when an index name is present.
				if (IndexType != null)
				{
					sb.Append(": ");
					sb.Append(IndexType.Fullname);
				}
			}
			sb.AppendLine(" do");
			// A null body leaves only the header, which ends in a line break.
			if (Body != null)
				Body.BuildStatement(anIndent + 2, sb);
		}

		public override void SetOverflowCheckRecursive(bool value)
		{
			// The base call runs first; the flag then reaches nested statements through the body's
			// own override.
			base.SetOverflowCheckRecursive(value);
			if (Body != null)
				Body.SetOverflowCheckRecursive(value);

		}
	}
}
