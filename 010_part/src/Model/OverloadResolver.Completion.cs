namespace CoreModel
{
    using System.Collections.Generic;

    // The names 009's completion provider reads from its resolver base (base.X) for types the
    // resolver sets up and for an expression's type.
    public partial class OverloadResolver
    {
        /// <summary>System.Type (FTypeTypeDef): what typeOf gives.</summary>
        public TypeReference SystemTypeType { get { return FTypeTypeDef; } }

        /// <summary>System.Delegate (FDelegateTypeDef).</summary>
        public TypeReference DelegateType { get { return FDelegateTypeDef; } }

        /// <summary>System.MulticastDelegate (FMulticastDelegateTypeDef).</summary>
        public TypeReference MulticastDelegateType { get { return FMulticastDelegateTypeDef; } }

        /// <summary>A method's result type as seen from the type it is called on and with the call's generic arguments (InstantiateGenerics).</summary>
        public TypeReference ResolveMethodResultType(TypeReference type, IList<TypeReference> genericArguments, TypeReference resultType) { return InstantiateGenerics(type, genericArguments, resultType); }

        /// <summary>A method's result type as seen from the type it is called on (InstantiateGenerics).</summary>
        public TypeReference ResolveMethodResultType(TypeReference type, TypeReference resultType) { return InstantiateGenerics(type, resultType); }

        /// <summary>A generic type with its arguments (InstantiateInterface), as the provider names it for a type written with arguments.</summary>
        public GenericInstance MakeGenericInstance(TypeReference genericType, IList<TypeReference> arguments) { return InstantiateInterface(genericType, arguments); }

        /// <summary>The same as MakeGenericInstance, once all of a generic type's written arguments are found.</summary>
        public GenericInstance UseGenericsToConcretize(TypeReference genericType, IList<TypeReference> arguments) { return InstantiateInterface(genericType, arguments); }

        /// <summary>The type of an expression's value (GetArgumentType).</summary>
        public TypeReference GetTypeOf(DisplayContext context, ExpressionNode value) { return GetArgumentType(context, value); }

    }
}
