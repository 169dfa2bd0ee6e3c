namespace ڄ
{
    /// <summary>Options of a constructor the model makes on demand.</summary>
    [System.Flags]
    public enum ConstructorFlags
    {
        None = 0,
    }

    /// <summary>
    /// A constructor the compiler makes on demand rather than reads from a declaration: a generic
    /// parameter's parameterless public constructor under the new() constraint
    /// (GenericParameterSymbol.GetConstructors makes it with no parameters).
    /// </summary>
    public class ConstructorRef : MethodSymbol
    {
        public ConstructorRef(int parameterCount, TypeReference declaringType, OverloadResolver resolver, ConstructorFlags flags)
        {
            Name = ".ctor";
            MethodKind = MethodKind2.Constructor;
            DeclaringType = declaringType;
            Visibility = AccessLevel.Public;
            ParameterCountDeclared = parameterCount;
            ConstructorFlags = flags;
        }

        /// <summary>The number of parameters the constructor was made for.</summary>
        public int ParameterCountDeclared { get; private set; }

        public ConstructorFlags ConstructorFlags { get; private set; }
    }
}
