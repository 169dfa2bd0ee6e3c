/*
 * An editable type being compiled. It extends the read-only type views with Add, Get and Remove
 * members for events, fields, methods, properties, interfaces and implements records, and it
 * counts each member kind separately. Members can be removed either by reference or by index. The
 * Add methods return the new definition, so callers can then set its body, parameters or
 * attributes.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    using BranoMex.Prirara.Cirrus.Values;

    public interface ITypeDefinition : ITypeReference, IType, IAttributeDefinitionProvider, IAttributesProvider, IGenericParametersProvider, IElementDefinition, IPosition
    {
        /// <summary>
        /// The same lookup pair as on IMemberDefinition, resolving a full name in this type's
        /// context.
        /// </summary>
        IType GetContextType(String aFullname);
        IType FindContextType(String aFullname);
        IMethodDefinition AddConstructor(Boolean astatic);
        IEventDefinition AddEvent(String name, IType type, Boolean astatic);
        IFieldDefinition AddField(String name, IType type, Boolean astatic);
        /// <summary>
        /// Records that method implements interfacemethod of interfacetype, the same triple that
        /// IImplements exposes.
        /// </summary>
        IImplements AddImplements(IMethodDefinition method, IType interfacetype, IMethod interfacemethod);
        void AddInterface(IType value);
        IMethodDefinition AddMethod(String name, IType resulttype, Boolean astatic);
        IMethodDefinition AddFinalizer();
        IMethodDefinition AddOperator(UnaryOperator @operator, IType result, IType parameter);
        /// <summary>
        /// Binary operators take two operand types and unary ones take one, matching the
        /// BinaryOperator and UnaryOperator enums.
        /// </summary>
        IMethodDefinition AddOperator(BinaryOperator @operator, IType result, IType parameter1, IType parameter2);
        IPropertyDefinition AddProperty(String name, IType type, Boolean astatic);
        IEventDefinition GetEvent(Int32 no);
        IFieldDefinition GetField(Int32 no);
        IMethodDefinition GetMethod(Int32 no);
        IPropertyDefinition GetProperty(Int32 no);
        void RemoveEvent(IEventDefinition @field);
        void RemoveEvent(Int32 no);
        void RemoveField(IFieldDefinition @field);
        void RemoveField(Int32 no);
        void RemoveImplements(IImplements value);
        void RemoveImplements(Int32 no);
        void RemoveInterface(IType value);
        void RemoveInterface(Int32 no);
        void RemoveMethod(IMethodDefinition method);
        void RemoveMethod(Int32 no);
        void RemoveProperty(IPropertyDefinition @field);
        void RemoveProperty(Int32 no);
        void SetName(String aNamespace, String aName);

        /// <summary>
        /// ParentType, Sealed and Visibility gain setters here over the read-only versions on IType
        /// and ITypeReference.
        /// </summary>
        new IType ParentType { get; set; }
        IType EnumUnderlyingType { get; set; }
        new Boolean Sealed { get; set; }
        new Visibility Visibility { get; set; }

        Int32 EventCount { get; }
        Int32 FieldCount { get; }
        Int32 MethodCount { get; }
        Int32 PropertyCount { get; }
        IType GetSelfType();
        String GetUniqueIdentifier(String aBaseName);
    }
}
