/*
 * Array type with per-dimension inclusive bounds, reported as a non-public value type.
 */
using CoreModel;

public class BoundedArray : ArrayType
{
    /// <summary>
    /// An out-of-range dimension gives 0; bounds 1..5 give 5.
    /// </summary>
    public int GetDimensionLength(int levels)
    {
        if (levels < 0 || (levels >= LowBounds.Length))
            return 0;
        return HighBounds[levels] - LowBounds[levels] + 1;
    }

    public BoundedArray(object owner, OverloadResolver resolver, TypeReference elementType)
        : base(owner, resolver, resolver.FValueTypeDef, elementType) { }

    public override bool IsValueType => true;
    public override bool IsPublic => false;
}
