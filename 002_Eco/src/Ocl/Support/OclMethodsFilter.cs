/*
 * Flags to pick methods by query status; All (3) is NonQuery (1) | IsQuery (2).
 */
using Eco.Ocl.Impl;


namespace Eco.Ocl.Support
{
    [System.FlagsAttribute]
    public enum OclMethodsFilter { NonQuery = 1, IsQuery = 2, All = 3 }

}
