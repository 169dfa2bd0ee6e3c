namespace BranoMex.Prirara.CodeModel
{
    /// <summary>
    /// A type's built-in kind as the DTE code model (TypeReferenceElement) names it: the values are
    /// the compiler's type codes (CoreModel.TypeReference.TypeCode: Void 0 ... String 13, Object 18).
    /// </summary>
    public enum ElementType
    {
        ElementType_void = 0,
        ElementType_bool = 1,
        ElementType_char = 2,
        ElementType_int8 = 3,
        ElementType_uint8 = 4,
        ElementType_int16 = 5,
        ElementType_uint16 = 6,
        ElementType_int32 = 7,
        ElementType_uint32 = 8,
        ElementType_int64 = 9,
        ElementType_uint64 = 10,
        ElementType_r4 = 11,
        ElementType_r8 = 12,
        ElementType_string = 13,
        ElementType_object = 18,
    }

    /// <summary>What TypeReferenceElement and ClassElement read of a type (ITypeDeclaration is CoreModel.TypeReference).</summary>
    public static class TypeDeclarationKinds
    {
        extension(CoreModel.TypeReference type)
        {
            /// <summary>The class is declared abstract (ClassSymbol.IsAbstract); a type of another kind is not.</summary>
            public bool WAbstract
            {
                get
                {
                    CoreModel.ClassSymbol symbol = type as CoreModel.ClassSymbol;
                    return symbol != null && symbol.IsAbstract;
                }
            }

            /// <summary>The type's built-in kind (its TypeCode).</summary>
            public ElementType ElementType { get { return (ElementType)type.TypeCode; } }

            /// <summary>How many of the types it is nested in are generic (their parameters are part of its own).</summary>
            public int NestingCount
            {
                get
                {
                    int count = 0;
                    for (CoreModel.TypeReference outer = type.NestedIn; outer != null; outer = outer.NestedIn)
                    {
                        if (outer.GenericParameterCount > 0 || outer.GenInstParamCount > 0)
                            count++;
                    }
                    return count;
                }
            }
        }
    }
}
