/*
 * A referenced type. It adds to IType its definition kind, nesting, sealed flag, visibility, enum
 * underlying type and class constructor.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public enum TypeDefKind
    {
        Class, ValueType, Interface, Delegate, Enum, Sealed
    }

    public interface ITypeReference : IType, IAttributesProvider, IGenericParametersProvider
    {
        IMethod GetClassConstructor();

        IType EnumUnderlyingType { get; }

        Boolean Nested { get; }
        IType NestedIn { get; }
        Boolean Sealed { get; }
        TypeDefKind TypeKind { get; }
        Visibility Visibility { get; }
    }
}
