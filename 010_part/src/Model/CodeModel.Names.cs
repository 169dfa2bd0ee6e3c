namespace CoreModel
{
    // The code model's (009) names for what a type and its resolver hold.
    public partial class TypeReference
    {
        /// <summary>The resolver the type belongs to (Resolver), as 009's anonymous class reads its base types from it.</summary>
        public OverloadResolver Owner { get { return Resolver; } }

        /// <summary>
        /// Whether the type's source has been parsed again since it was made: an imported type's never
        /// is; a source type of the code model (009's SourceTypeBase) answers for its document.
        /// </summary>
        public virtual bool IsInvalid { get { return false; } }
    }

    public partial class OverloadResolver
    {
        /// <summary>System.Object (FObjectTypeDef).</summary>
        public TypeReference ObjectType { get { return FObjectTypeDef; } }

        /// <summary>System.ValueType (FValueTypeDef): a record's base.</summary>
        public TypeReference ValueTypeBase { get { return FValueTypeDef; } }

        /// <summary>The base of a unit's global type (System.Object).</summary>
        public TypeReference RootContainer { get { return FObjectTypeDef; } }
    }
}

namespace CoreModel
{
    public partial class ParameterSymbol
    {
        /// <summary>The parameter's default value (DefaultValue), as the code model's delegate view counts them.</summary>
        public ExpressionNode ConstantValue { get { return DefaultValue; } }
    }
}
