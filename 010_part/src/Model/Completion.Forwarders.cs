namespace ڄ
{
    /// <summary>
    /// A named symbol as the code model's signature builder reads it (a method or a parameter):
    /// the name as written and its upper-case form, which keyword lookups key by.
    /// </summary>
    public interface ᄓ
    {
        string __n0f13580e8ceb19f112cc8606 { get; }
        string ᇒ { get; }
    }

    public partial class MethodSymbol : ᄓ
    {
        string ᄓ.__n0f13580e8ceb19f112cc8606 { get { return Name; } }
        string ᄓ.ᇒ { get { return UpperName; } }
    }

    public partial class ParameterSymbol : ᄓ
    {
        string ᄓ.__n0f13580e8ceb19f112cc8606 { get { return Name; } }
        string ᄓ.ᇒ { get { return UpperName; } }

        /// <summary>The constant a parameter's default is (its DefaultValue's value); null without a constant default.</summary>
        public ConstantValue ሎ
        {
            get
            {
                CodeModel.ConstantInitializer initializer = DefaultValue as CodeModel.ConstantInitializer;
                return initializer == null ? null : initializer.Value;
            }
        }
    }

    public partial class OverloadResolver
    {
        /// <summary>A delegate type's Invoke method; null when the type has none or several.</summary>
        public static MethodSymbol ᒛ(TypeReference delegateType)
        {
            if (delegateType == null) return null;
            MethodList methods = new MethodList();
            delegateType.GetMethods(TypeFindMethodsMask.All, "INVOKE", methods);
            return methods.Count == 1 ? methods.GetItem(0) : null;
        }

        /// <summary>The generic Nullable type a nullable result is made of (the same as NullableTypeMarker).</summary>
        public TypeReference ᏻ { get { return NullableTypeMarker; } }
    }

    public partial class ArgumentList
    {
        /// <summary>The generic arguments the resolution bound (the same as GenericArguments), as MethodCallNode.ᗩ.</summary>
        public System.Collections.Generic.List<TypeReference> ᗩ { get { return GenericArguments; } set { GenericArguments = value; } }
    }
}
