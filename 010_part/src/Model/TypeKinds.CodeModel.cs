namespace CoreModel
{
    using System.Collections.Generic;

    // What the IDE code model (009) reads of an ordinal subrange: its deferred subrange
    // (DeferredOrdinalType) is made before its ordinal type and bounds are known.
    public partial class IntegerSubrangeType
    {
        public IntegerSubrangeType(object sourceElement, OverloadResolver resolver, TypeReference ordinalType)
            : base(sourceElement, resolver)
        {
            this.ordinalType = ordinalType;
        }

        /// <summary>The ordinal type as stored, without a subclass's resolution (the same field as OrdinalType).</summary>
        public TypeReference SubTypeValue { get { return ordinalType; } }
    }

    // A generic instance as the IDE code model (009) reads it.
    public partial class GenericInstance
    {
        /// <summary>The type arguments (the same list as TypeArguments).</summary>
        public List<TypeReference> GenericArguments { get { return TypeArguments; } }

        /// <summary>The first type argument: the element of a sequence, the value of a nullable or a future.</summary>
        public TypeReference ElementType { get { return GetGenInstParam(0); } }
    }
}
