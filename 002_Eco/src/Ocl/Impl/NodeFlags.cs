/*
 * Distinct power-of-two bit flags for OCL nodes, so they combine with OR: IsConstant | OwnsValue
 * gives 18.
 */
using Eco.Ocl.Support;
using Eco.Ocl.ParserCore;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Ocl.Impl
{
    public static class NodeFlags
    {
        public const int NeedsListCoercion = 1;
        public const int IsConstant = 2;
        public const int Resubscribe = 4;
        public const int HastemporaryDummyValue = 8;
        public const int OwnsValue = 16;
    }
}
