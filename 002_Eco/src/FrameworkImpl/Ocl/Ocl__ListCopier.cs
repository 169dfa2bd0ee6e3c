/*
 * asSequence, asBag, asSet and asOrderedSet share one Evaluate from the abstract copier and differ
 * only in the result-type rule each passes to InternalInit. Evaluate creates a fresh variable of
 * that deduced result type and assigns the source's element into it. The kind of collection
 * therefore comes from the result variable rather than from the source.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
    public abstract class Ocl__ListCopier: OclOperationBase
    {
        public override void Evaluate(IOclOperationParameters __Params)
        {
            // The result is created before the null check, so a null source gives an empty
            // collection of the result type rather than no result.
            __Params.Result.SetOwnedElement(Support.CreateNewVariable(__Params.Result.OclType));
            if (__Params.Values[0].Element != null)
            {
                __Params.Result.Element.Assign(__Params.Values[0].Element);
            }
        }
    }

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAsSequence")]
    public class Ocl_AsSequence: Ocl__ListCopier
    {
	    protected override void Init()
		{
		    base.InternalInit("asSequence", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.SourceAsSequence);
		}
    }

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAsBag")]
    public class Ocl_AsBag: Ocl__ListCopier
    {
	    protected override void Init()
		{
		    base.InternalInit("asBag", new IOclType[] {
					this.Support.ListType 
				}, OclResultTypeDeduceMethod.SourceAsBag);
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAsSet")]
    public class Ocl_AsSet: Ocl__ListCopier
    {
	    protected override void Init()
		{
		    base.InternalInit("asSet", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.SourceAsSet);
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAsOrderedSet")]
    public class Ocl_AsOrderedSet: Ocl__ListCopier
    {
	    protected override void Init()
		{
		    base.InternalInit("asOrderedSet", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.SourceAsOrderedSet);
		}
	}
}
