namespace CoreModel
{
    // The names BranoMex/Prirara/Compiler/TypeResolver.cs (the type-name lookup) reads the model
    // by; each is the model's member of the same meaning.
    public abstract partial class TypeReference
    {
        /// <summary>The same as SetNames(name, key).</summary>
        public void AssignAsType(string name, string key) { SetNames(name, key); }

        /// <summary>The same as GenericParameterCount.</summary>
        public int TypeParameterCount { get { return GenericParameterCount; } }

        /// <summary>The same as GetGenericParameter(index).</summary>
        public GenericParameterSymbol TypeParameter(int index) { return GetGenericParameter(index); }

        /// <summary>The same as ParentType.</summary>
        public TypeReference Ancestor { get { return ParentType; } set { ParentType = value; } }

        /// <summary>The upper-case key the type is looked up by (the same as Name).</summary>
        public string NameKey { get { return Name; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The same as GenericParameterCount.</summary>
        public int TypeParameterCount { get { return GenericParameterCount; } }

        /// <summary>The same as GetGenericParameter(index).</summary>
        public GenericParameterSymbol TypeParameter(int index) { return GetGenericParameter(index); }

        /// <summary>The access the method is declared with (the same as Visibility).</summary>
        public AccessLevel Access { get { return Visibility; } set { Visibility = value; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>The same as IsGenerated: a class the compiler made.</summary>
        public bool IsCompilerGenerated { get { return IsGenerated; } set { IsGenerated = value; } }

        /// <summary>The same as CreateMethod(): a new method of the class.</summary>
        public MethodDefinition AddMethod() { return CreateMethod(); }
    }
}
