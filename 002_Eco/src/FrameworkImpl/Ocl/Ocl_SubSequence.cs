/*
 * Four indexed reads on a list: subSequence, at, first and last. OCL indices start at 1, so at and
 * subSequence subtract one before using the zero-based collection. subSequence builds a new list
 * of the result type and fills it from the source. at, first and last return a single element
 * passed through CloneValue(false). first and last fall back to the result's default value when
 * the source is not a list or is empty; at does so only when the source is not a list.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpSubSequence")]
    public class Ocl_SubSequence: OclOperationBase
	{
	    protected override void Init()
		{
		    base.InternalInit("subSequence", new IOclType[] {
					this.Support.ListType,
					this.Support.IntegerType,
					this.Support.IntegerType 					
				}, OclResultTypeDeduceMethod.TypeOfSource);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			if (Support.GetAsList(__Params.Values[0]) == null)
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Argument of '{1}' is not a list", __Params.Pos, "->subSequence"));
			}
			int i;
			int first;
			int last;
			IElementCollection result;
			IElementCollection collection;


			collection = Support.GetAsList(__Params.Values[0]);
			// Both bounds are inclusive: subSequence(2, 4) on a five-element list gives first = 1
			// and last = 3, the second to fourth elements.
			first = Support.GetAsInteger(__Params.Values[1]) - 1;
			last = Support.GetAsInteger(__Params.Values[2]) - 1;
			result = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
			// Out-of-range bounds are clamped rather than rejected: subSequence(0, 10) on three
			// elements becomes 0..2, the whole list. If first ends past last, as with
			// subSequence(5, 6) on three elements (4 against a clamped 2), the loop never runs and
			// the result is empty.
			if (first < 0)
			{
				first = 0;
			}
			if (last > collection.Count - 1)
			{
				last = collection.Count - 1;
			}
			for (i = first; i <= last; i++)
			{
				// The source's elements are added as they are, without the CloneValue used by at,
				// first and last.
				result.Add(collection[i]);
			}
			__Params.Result.SetOwnedElement(result);
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpat")]
	public class Ocl_at: OclOperationBase
	{

		protected override void Init()
		{
		    base.InternalInit("at", new IOclType[] {
					this.Support.ListType,
					this.Support.IntegerType 					
				}, OclResultTypeDeduceMethod.ListElementTypeOfSource);
		}
		

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IElementCollection collection;
            int index;
			IElement target = null;
			collection = Support.GetAsList(__Params.Values[0]);
			if (collection == null)
			{
				__Params.Result.SetDefaultValue(Support);
			}
			else
			{
				index = Support.GetAsInteger(__Params.Values[1]) - 1;
                try
                {
                    // If the lookup or the clone throws, the exception is dropped and target stays
                    // null, so the result is null rather than an error.
                    target = collection[index].CloneValue(false);
                }
                catch { }
				__Params.Result.SetOwnedElement(target);
			}
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpfirst")]
    public class Ocl_first: OclOperationBase
	{
        protected override void Init()
		{
		    base.InternalInit("first", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.ListElementTypeOfSource);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElement target;
			IElementCollection collection = Support.GetAsList(__Params.Values[0]);
			if (collection == null || collection.Count == 0)
			{
				__Params.Result.SetDefaultValue(Support);

			}
			else
			{
				target = collection[0];
				// A null first element also gives the default value, as an empty list does.
				if (target != null)
					__Params.Result.SetOwnedElement(target.CloneValue(false));
				else
					__Params.Result.SetDefaultValue(Support);			
			}
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelplast")]
    public class Ocl_last: OclOperationBase
	{
        protected override void Init()
		{
		    base.InternalInit("last", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.ListElementTypeOfSource);
		}
		
		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElement target;
			IElementCollection collection = Support.GetAsList(__Params.Values[0]);
			if (collection == null || collection.Count == 0)
			{
				__Params.Result.SetDefaultValue(Support);
			}
			else
			{
				target = collection[collection.Count - 1];
				if (target != null)
					__Params.Result.SetOwnedElement(target.CloneValue(false));
				else
					__Params.Result.SetDefaultValue(Support);			
			}
		}
	}
}
