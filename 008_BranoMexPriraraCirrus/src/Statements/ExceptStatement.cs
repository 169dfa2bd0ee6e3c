/*
 * Holds the handler clauses of an except block as a list and turns them into source text or into a
 * value. ToValue converts each item to a value naming ExceptStatementItem and wraps the array of
 * these in a value naming this class. BuildStatement prints either a bare handler body or one on
 * clause per item.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using BranoMex.Prirara.Cirrus.Values;

	[Serializable]
	public class ExceptStatement : List<ExceptStatementItem>
	{
		public ExceptStatement()
		{ }

		public ExceptStatement(params ExceptStatementItem[] anItems)
		{
			AddRange(anItems);
		}

		public ExceptStatement(Statement aBody, string aName = null, IType aType = null)
		{
			Add(new ExceptStatementItem(aBody, null, aName, aType));
		}

		public Values.Value ToValue(Values.Value aServicesParameter, IServices aServices)
		{
			var lItems = new ArrayValue();

			for (var i = 0; i < this.Count; i++)
			{
				var lThisItem = this[i];
				// Arguments follow the item constructor's order (body, condition, name, type);
				// null parts become NilValue, so each item keeps four arguments.
				lItems.Add(new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ExceptStatementItem"),
					lThisItem.Body == null ? new NilValue() : lThisItem.Body.ToValue(aServicesParameter, aServices),
					lThisItem.Condition == null ? new NilValue() : lThisItem.Condition,
					lThisItem.Name == null ? (Values.Value)new NilValue() : new DataValue(lThisItem.Name),
					Statement.TypeToValue(aServicesParameter, lThisItem.Type)));
			}			
			return new NewValue((IType)aServices.GetType("BranoMex.Prirara.Cirrus.Statements.ExceptStatement"), lItems);
		}

		public void BuildStatement(int anIndent, StringBuilder sb)
		{
			// A single item without a type is printed as just its body, with no on clause; an
			// empty list falls through to the loop and prints nothing.
			if ((this.Count == 1) && (this[0].Type == null))
			{
				if (this[0].Body == null)
				{
					//do nothing;
				}
				else
				if (this[0].Body.Kind == StatementKind.Begin)
					((BeginStatement)this[0].Body).BuildStatementNoBegin(anIndent, sb);
				else 
					this[0].Body.BuildStatement(anIndent, sb);
			}
			else
				for (int i = 0; i < this.Count; i++)
				{
					// Each item writes from "on" onward, so the indent is written here.
					sb.Append(Statement.Spaces(anIndent));
					this[i].BuildStatement(anIndent, sb);
				}

		}

		/// <summary>
		/// Unlike statement nodes, this does not call a base method, and items with a null Body
		/// are skipped.
		/// </summary>
		public void SetOverflowCheckRecursive(bool value)
		{
			foreach (var item in this)
				if (item.Body != null)
					item.Body.SetOverflowCheckRecursive(value);
		}
	}
}
