/*
 * Gives access to generic parameters by position, counted by GenericParameterCount, with IsGeneric
 * as a separate flag.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public interface IGenericParametersProvider
    {
        IGenericParameterType GetGenericParameter(Int32 no);

        Int32 GenericParameterCount { get; }
        Boolean IsGeneric { get; }
    }
}
