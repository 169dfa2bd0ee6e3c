/*
 * Compares lists of OCL sort keys and sorts a collection by them into an iteration node's result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eco.FrameworkImpl.Ocl;
using Eco.ObjectRepresentation;
using Eco.Ocl.Impl;
using Eco.Ocl.Support;

namespace Units
{
	public class BoldOclEvaluator
	{
		/// <summary>
		/// Compares key lists one position at a time until a position differs; List2 is indexed at
		/// every position of List1. Null sorts before any value, and a SortElement marked
		/// descending flips the sign. Comparing (1, "b") with (1, "a") gives 0 at the first key and
		/// a positive result at the second.
		/// </summary>
		public static int CompareElements(List<IElement> List1, List<IElement> List2)
		{
			int i = 0;
			int result = 0;
			while ((result == 0) && (i < List1.Count))
			{
			    var list1I = List1[i].AsObject;
				var list2I = List2[i].AsObject;
				if (list1I == null && list2I == null)
					result = 0;
				else if (list1I == null)
					result = -1;
				else if (list2I == null)
					result = +1;
				else
				{
					if (!(list1I is IComparable))
						throw new EBoldOCLError(String.Format(CultureInfo.CurrentCulture, "OCL evaluator tried " +
							"to compare values not implementing IComparable ({0})", list1I.GetType().ToString()));
					// Values are compared with the first one's IComparable, so both values at one
					// position must be of comparable types.
					result = ((IComparable)list1I).CompareTo(list2I);
				}
				if (List1[i] is SortElement)
				{
					if (((SortElement)List1[i]).Direction == OclSortDirection.descending)
						result = -result;
				}
				i++;
			}
			return result;
		}

		public static void DoSortList(TBoldOclIteration Node, IElementCollection BoldList, List<List<IElement>> SortKeys,
																	TBoldOCLIteratorSpecifier Order)
		{
			// SortKeys[I] must belong to BoldList[I]; the pairing is made by index.
			var SortList = new List<TBoldOCLSortClass>();
			for (int I = 0; I < BoldList.Count; I++)
			{
				var tc = new TBoldOCLSortClass();
				tc.SortArg = SortKeys[I];
				tc.SortObj = BoldList[I];
				SortList.Add(tc);
			}
			// List.Sort is not stable, so elements with equal keys may come out in any order.
			SortList.Sort(new TBoldInternalSortWrapper());
			var result = (IElementCollection)Node.Element;
			for (int I = 0; I < BoldList.Count; I++)
			{
				result.Add(SortList[I].SortObj);
			}
		}
	}
}
