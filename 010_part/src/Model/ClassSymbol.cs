namespace ڄ
{
    /// <summary>A class, record or interface declared in source (callers also read it as a member's DeclaringType).</summary>
    public partial class ClassSymbol : TypeReference
    {
        public ClassSymbol(object sourceElement, OverloadResolver resolver) : base(sourceElement, resolver)
        {
        }

        /// <summary>The scope the class's own declarations resolve in, made once by ScopeContext.Resolve.</summary>
        internal TypeScope parentType;
    }
}
