namespace ڄ
{
    // The code model's (009) names for what a type and its resolver hold.
    public partial class TypeReference
    {
        /// <summary>The resolver the type belongs to (Resolver), as 009's anonymous class reads its base types from it.</summary>
        public OverloadResolver Owner { get { return Resolver; } }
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
