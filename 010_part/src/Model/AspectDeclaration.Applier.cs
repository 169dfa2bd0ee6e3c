namespace CoreModel
{
    public partial class AspectDeclaration
    {
        /// <summary>
        /// The aspect bound to the attribute (CompilerProject sets it from AspectBinder.BindAspect;
        /// BranoMex.Chrome.AspectMarker keeps its own); null for a plain attribute.
        /// </summary>
        public virtual AspectBinding.AttributeApplier Aspect { get; set; }
    }
}
