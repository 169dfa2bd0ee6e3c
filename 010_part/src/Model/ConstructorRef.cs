namespace CoreModel
{
    /// <summary>How a constructor that no declaration holds was made (GenericParameterSymbol's new() constructor: None).</summary>
    [System.Flags]
    public enum ConstructorFlags
    {
        None = 0,
    }

    /// <summary>
    /// A constructor the compiler stands in for without a declaration: a generic parameter with the
    /// constructor constraint answers GetConstructors with one of these. Its parameters are the
    /// method's own list (none is added, so parameterCount is 0 at every call there is).
    /// </summary>
    public class ConstructorRef : MethodSymbol
    {
        public ConstructorRef(int parameterCount, TypeReference declaringType, OverloadResolver resolver, ConstructorFlags flags)
        {
            DeclaringType = declaringType;
            Resolver = resolver;
            Flags = flags;
            Name = ".ctor";
            MethodKind = MethodKind2.Constructor;
        }

        public OverloadResolver Resolver { get; private set; }
        public ConstructorFlags Flags { get; private set; }
    }
}
