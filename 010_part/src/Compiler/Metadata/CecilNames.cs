namespace Compiler.Metadata
{
    /// <summary>
    /// The embedded metadata model's names for Mono.Cecil's members (the model's RawArrayInfo is
    /// Cecil's TypeDefinition, MetadataType its TypeReference, GenericParamRef its GenericParameter).
    /// </summary>
    public static class CecilNames
    {
        extension(Mono.Cecil.TypeReference type)
        {
            /// <summary>The reference a nested type reference follows in the TypeRef table: its declaring type's.</summary>
            public Mono.Cecil.TypeReference PreviousReference { get { return type.DeclaringType; } }
        }

        extension(Mono.Cecil.GenericParameter parameter)
        {
            /// <summary>The parameter's place in its owner's list (Position).</summary>
            public int Number { get { return parameter.Position; } }
        }

        extension(Mono.Cecil.IGenericParameterProvider owner)
        {
            /// <summary>The owner's metadata token (MetadataToken).</summary>
            public Mono.Cecil.MetadataToken Token { get { return owner.MetadataToken; } }
        }
    }
}
