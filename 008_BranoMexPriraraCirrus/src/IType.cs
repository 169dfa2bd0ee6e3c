/*
 * A read-only view shared by all kinds of type. Kind reports one of the TypeKind cases, which line
 * up with interfaces such as IPointerType, ISimpleArrayType, IGenericParameterType and
 * ITypeDefinition. Members are looked up by name, with separate static variants for events,
 * fields, methods and properties. Operators are looked up by their enum value.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public enum TypeKind
    {
        TypeDefinition, TypeReference, Pointer, ManagedReference, SimpleArray, MultiDimArray, GenericParameter, GenericInstance, TypeModifier, Unresolved
    }

    public interface IType
    {
        IMethod[] GetBinaryOperators(Values.BinaryOperator @operator);
        IConstant GetConstant(String name);
        IMethod[] GetConstructors();
        IEvent[] GetEvents(String name);
        IField GetField(String name);
        /// <summary>
        /// GetImplements, GetInterface and GetNestedClass take positions counted by
        /// ImplementsCount, InterfaceCount and NestedClassCount.
        /// </summary>
        IImplements GetImplements(Int32 no);
        IType GetInterface(Int32 no);
        IMember[] GetMembers();
        IMethod[] GetMethods(String name);
        ITypeReference GetNestedClass(Int32 no);
        ITypeReference GetNestedClass(String name);
        IMethod[] GetOperators(Values.UnaryOperator @operator);
        IProperty[] GetProperties(String name);
        IEvent[] GetStaticEvents(String name);
        IField GetStaticField(String name);
        IMethod[] GetStaticMethods(String name);
        IProperty[] GetStaticProperties(String name);

        String Fullname { get; }
        Int32 ImplementsCount { get; }
        Int32 InterfaceCount { get; }
        TypeKind Kind { get; }
        String Name { get; }
        String Namespace { get; }
        Int32 NestedClassCount { get; }
        IType ParentType { get; }

        bool IsAssignableFrom(IType aType);
        bool IsAssignableTo(IType aType);
    }
}
