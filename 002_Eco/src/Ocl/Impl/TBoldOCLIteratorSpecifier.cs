/*
 * Identifies the OCL iterator operation of an expression, or OclNoIterator when there is none.
 */
using Eco.Ocl.Support;
using Eco.Ocl.ParserCore;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Ocl.Impl
{
    public enum TBoldOCLIteratorSpecifier { OclNoIterator, OclSelect, OclReject, OclCollect, OclIterate, OclExists, OclForAll, OclOrderBy, OclOrderDescending, OclOrderGeneric, OclUnique, OclGroupBy }

}
