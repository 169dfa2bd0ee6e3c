namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	/// <summary>
	/// Case node: a selector value, a list of items that each pair one or more constant values with
	/// a body, and an optional else branch.
	/// </summary>
	[Serializable]
	public class CaseStatement : Statement
	{
		#region Constructors

		public CaseStatement()
		{
			fItems = new List<CaseItem>();
		}

		public CaseStatement(Values.Value aWhat, Statement aElse = null, params CaseItem[] aItems)
		{
			fItems = new List<CaseItem>();
			
			this.What = aWhat;
			this.Else = aElse;
			if (aItems!= null)
				fItems.AddRange(aItems);
		}

		#endregion

		#region Properties

		Statement p_Else;
		public Statement Else
		{
			get { return p_Else; }
			set { p_Else = value; }
		}

		Values.Value p_What;
		public Values.Value What
		{
			get { return p_What; }
			set { p_What = value; }
		}

		List<CaseItem> fItems;
		public List<CaseItem> Items
		{
			get { return fItems; }
		}

		#endregion

		public override StatementKind Kind
		{
			get { return StatementKind.Case; }
		}

		/// <summary>
		/// Single-value items pass the constant itself to the CaseItem constructor, and multi-value
		/// items pass an array of constants. The rebuilt node therefore keeps each item's original
		/// shape.
		/// </summary>
		public override Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			var lItems = new ArrayValue();
			// A missing else branch becomes a nil value, so the rebuilt constructor call always
			// gets three arguments.
			var lElsePart = this.Else == null ? new NilValue() : this.Else.ToValue(aServicesParameter, aServices);

			for (var i = 0; i < fItems.Count; i++)
			{
				var lThisItem = fItems[i];
				var lStatement = lThisItem.Body == null ? new NilValue() : lThisItem.Body.ToValue(aServicesParameter, aServices);
			
				if (lThisItem.Values.Count == 1)
					lItems.Add(new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.CaseItem"), lStatement, lThisItem.Values[0]));
				else
				{
					var lConstants = new ArrayValue();
					for (var j = 0; j < lThisItem.Values.Count; j++)
						lConstants.Add(lThisItem.Values[j]);

					lItems.Add(new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.CaseItem"), lStatement, lConstants));
				}
			}

			// The selector is passed as it is, not converted, since it is already a value
			// expression.
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.CaseStatement"), this.What, lElsePart, lItems);
		}

		/// <summary>
		/// Items are separated by ";" with none after the last one, so "case x of 1: a; 2: b end"
		/// stays valid. An item with a null body throws here. A last item ending in an if without
		/// else goes inside begin ... end when there is an else, so the else stays with the case.
		/// </summary>
		public override void BuildStatement(int anIndent, StringBuilder sb)
		{
			sb.Append(Spaces(anIndent));
			sb.Append("case ");
			sb.Append(this.What);
			sb.AppendLine(" of ");
			anIndent += 2;
			for (int i = 0; i < fItems.Count; i++)
			{
				sb.Append(Spaces(anIndent));
				for (int j = 0; j < fItems[i].Values.Count; j++)
				{
					if (j != 0)
						sb.Append(", ");
					sb.Append(fItems[i].Values[j]);
				}
				sb.AppendLine(":");
				if (i == fItems.Count - 1 && Else != null && IfStatement.EndsInOpenIf(fItems[i].Body))
					new BeginStatement(fItems[i].Body).BuildStatement(anIndent + 2, sb);
				else
					fItems[i].Body.BuildStatement(anIndent + 2, sb);
				if (i != fItems.Count - 1)
					sb.Append(";");
				sb.AppendLine();
			}
			if (Else != null)
			{
				sb.Append(Spaces(anIndent));
				sb.AppendLine("else");
				Else.BuildStatement(anIndent + 2, sb);
				sb.AppendLine();
			}
			anIndent -= 2;
			sb.Append(Spaces(anIndent));
			sb.Append("end");
		}

		/// <summary>
		/// Item bodies are not null-checked; the else branch gets the setting too.
		/// </summary>
		public override void SetOverflowCheckRecursive(bool value)
		{
			base.SetOverflowCheckRecursive(value);

			foreach (var item in fItems)
				item.Body.SetOverflowCheckRecursive(value);
			if (Else != null)
				Else.SetOverflowCheckRecursive(value);
		}
	}
}
