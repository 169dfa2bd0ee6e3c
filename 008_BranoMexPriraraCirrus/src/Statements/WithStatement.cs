namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	/// <summary>
	/// With node: each item binds a value to a name for the body; a WithLocalValue on an item
	/// reads it there.
	/// </summary>
	[Serializable]
	public class WithStatement : Statement
	{
		public WithStatement()
		{
			fItems = new List<WithItem>();
		}

		/// <summary>
		/// Creates the statement with one item; the body may be set later, so that it can refer to
		/// Items[0].
		/// </summary>
		public WithStatement(string aName, IType aType, Values.Value aValue, Statement aBody)
		{
			fItems = new List<WithItem>();
			fItems.Add(new WithItem(aName, aType, aValue));
			this.Body = aBody;
		}

		public WithStatement(Statement aBody, params WithItem[] aItems)
		{
			fItems = new List<WithItem>();
			if (aItems != null)
				fItems.AddRange(aItems);
			this.Body = aBody;
		}

		List<WithItem> fItems;
		public List<WithItem> Items
		{
			get { return fItems; }
		}

		Statement p_Body;
		public Statement Body
		{
			get { return p_Body; }
			set { p_Body = value; }
		}

		public override StatementKind Kind
		{
			get { return StatementKind.With; }
		}

		/// <summary>
		/// Each item becomes a WithItem constructor call (name, type, value, matching); the body
		/// comes first, as in the constructor that takes items.
		/// </summary>
		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			var lItems = new ArrayValue();
			for (int i = 0; i < fItems.Count; i++)
				lItems.Add(new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.WithItem"),
					new DataValue(fItems[i].Name),
					TypeToValue(aServicesParameter, fItems[i].Type),
					fItems[i].Value,
					new DataValue(fItems[i].Matching)));
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.WithStatement"),
				p_Body == null ? new NilValue() : p_Body.ToValue(aServicesParameter, aServices),
				lItems);
		}

		/// <summary>
		/// Output takes the form "with [matching ]a[: T] := x, b := y do", with the body on the next
		/// line.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("with ");
			for (int i = 0; i < fItems.Count; i++)
			{
				if (i != 0)
					sb.Append(", ");
				if (fItems[i].Matching)
					sb.Append("matching ");
				sb.Append(fItems[i].Name);
				if (fItems[i].Type != null)
				{
					sb.Append(": ");
					sb.Append(fItems[i].Type.Fullname);
				}
				sb.Append(" := ");
				sb.Append(fItems[i].Value);
			}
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
