/*
 * Pairs one collection element with the list of sort key values computed for it.
 */
using System.Collections.Generic;
using Eco.ObjectRepresentation;

namespace Eco.Ocl.Impl
{
	public class TBoldOCLSortClass
	{
		public List<IElement> SortArg = null;
		public IElement SortObj = null;
	}
}
