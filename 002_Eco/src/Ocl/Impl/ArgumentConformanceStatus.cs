/*
 * Grades how an argument fits: perfect match, conforms, or doesn't conform.
 */
using Eco.Ocl.Support;
using Eco.Ocl.ParserCore;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Ocl.Impl
{
    public enum ArgumentConformanceStatus { PerfectMatch, Conforms, DoesntConform }

}
