/*
 * Collection kinds for the parser core: set, bag and sequence.
 */
using Eco.Services;

namespace Eco.Ocl.ParserCore
{
    public enum CollectionKind { Set, Bag, Sequence }

}
