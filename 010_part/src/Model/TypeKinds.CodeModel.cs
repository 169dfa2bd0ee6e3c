namespace ڄ
{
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
}
