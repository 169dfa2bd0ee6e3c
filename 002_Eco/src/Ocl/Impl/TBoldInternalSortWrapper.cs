/*
 * Orders sort entries by their key lists, using BoldOclEvaluator.CompareElements, for List.Sort.
 */
using System.Collections.Generic;
using Units;

namespace Eco.Ocl.Impl
{
	public class TBoldInternalSortWrapper : IComparer<TBoldOCLSortClass>
	{
		public int Compare(TBoldOCLSortClass Item1, TBoldOCLSortClass Item2)
		{
			var result = BoldOclEvaluator.CompareElements(Item1.SortArg, Item2.SortArg);
			return result;
		}
	}
}
