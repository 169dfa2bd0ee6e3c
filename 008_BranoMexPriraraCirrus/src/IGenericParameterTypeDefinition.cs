/*
 * An editable generic parameter with a name and a constraint list changed by value or by index. It
 * also has flags for an empty constructor, a reference type and a value type, plus variance.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public interface IGenericParameterTypeDefinition : IGenericParameterType, IType
    {
        void AddConstraint(IType value);
        void RemoveConstraint(IType value);
        void RemoveConstraint(Int32 no);

        String Name { get; set; }
        Boolean HasEmptyConstructor { get; set; }
        Boolean IsReferenceType { get; set; }
        Boolean IsValueType { get; set; }
        GenericParameterVariance Variance { get; set; }
    }
}
