/*
 * append and prepend build their result from the source list and then add the argument.
 * TransferOrClone first puts the source into Result, GetAsList reads that result back as a
 * collection, and the argument's element goes to the end or to index 0. The result type is the
 * least common type of the list and the argument. If the result does not read back as a list,
 * nothing is added and the result stays as transferred.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAppend")]
    public class Ocl_Append: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("append", new IOclType[] {
					this.Support.ListType,
					this.Support.ObjectType 					
				}, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);

		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection collection;
            Support.TransferOrClone(__Params.Values[0], __Params.Result);
			collection = Support.GetAsList(__Params.Result);
			if (collection != null)
				collection.Add(__Params.Values[1].Element);
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpPrepend")]
    public class Ocl_Prepend: OclOperationBase
	{
	    protected override void Init()
		{
		    base.InternalInit("prepend", new IOclType[] {
					this.Support.ListType,
					this.Support.ObjectType 					
				}, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection collection;
            Support.TransferOrClone(__Params.Values[0], __Params.Result);
			collection = Support.GetAsList(__Params.Result);
			// Inserting at 0 puts the new element before all existing ones: prepend(x) on [a, b]
			// gives [x, a, b].
			if (collection != null)
				collection.Insert(0, __Params.Values[1].Element);
		}
}
}
