/*
 * Declares the OCL operations orderBy, orderDescending and orderGeneric by their signatures alone:
 * each Init registers a name, the parameter types and a result of the source's type, while
 * Evaluate throws if it is ever reached. orderBy and orderDescending share that throwing Evaluate
 * through the abstract base. orderGeneric repeats it and takes a list followed by sort keys, each
 * paired with a sort direction.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
    public abstract class Ocl_AbstractOrder: OclOperationBase
	{
		public override void Evaluate(IOclOperationParameters __Params)
		{
			throw new System.Exception("Internal Error, this should never be called"); 
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelporderby")]
    public class Ocl_orderby: Ocl_AbstractOrder
	{
	    protected override void Init()
		{
		    // The result has the source's type, so ordering a list gives back a list of the same
		    // kind.
		    base.InternalInit("orderBy", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.TypeOfSource);
		    RepeatParameters = 1;
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelporderDescending")]
    public class Ocl_orderDescending: Ocl_AbstractOrder
	{
		protected override void Init()
		{
		    base.InternalInit("orderDescending", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.TypeOfSource);
		    RepeatParameters = 1;
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelporderGeneric")]
	public class Ocl_OrderGeneric: OclOperationBase
	{
	    protected override void Init()
		{
		    base.InternalInit("orderGeneric", new IOclType[] {
					this.Support.ListType,
					null,
					this.Support.OclSortDirection,
				}, OclResultTypeDeduceMethod.TypeOfSource);
            // The sort key and its direction repeat as a pair for each sort key.
            RepeatParameters = 2;
		}

		public override void Evaluate(Eco.Ocl.Support.IOclOperationParameters __Params)
		{
			throw new System.Exception("Internal Error, this should never be called");
		}
	}
}
