/*
 * Names the three OCL collection kinds: set, bag and sequence.
 */
using Eco.Ocl.Support;
using Eco.Ocl.ParserCore;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Ocl.Impl
{
    public enum TBOCollectionKind { OclSet, OclBag, OclSequence }

}
