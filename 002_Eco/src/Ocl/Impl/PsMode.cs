/*
 * Chooses between an object-list mode and a single-element mode.
 */
using Eco.Ocl.Support;
using Eco.Ocl.ParserCore;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Ocl.Impl
{
    public enum PsMode { ObjectList, Element }

}
