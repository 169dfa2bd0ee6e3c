namespace CoreModel
{
    // names the IDE code model (009) gives to resolver members held here under other names.
    public partial class OverloadResolver
    {
        /// <summary>The common type of a set of values (InferArrayElementType; 009's intrinsic calls read it so).</summary>
        public TypeReference ResolveCommonType(DisplayContext context, CompositeValue values)
        {
            return InferArrayElementType(context, values);
        }
    }
}
