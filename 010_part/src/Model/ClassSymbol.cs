namespace CoreModel
{
    /// <summary>A class, record or interface that holds its own members: declared in source, made by an aspect or the back end, or read from an assembly (Metadata.MetadataTypeReference); callers also read it as a member's DeclaringType.</summary>
    public partial class ClassSymbol : TypeReference
    {
        public ClassSymbol(object sourceElement, OverloadResolver resolver) : base(sourceElement, resolver)
        {
        }

        /// <summary>The scope the class's own declarations resolve in, made once by ScopeContext.Resolve.</summary>
        internal TypeScope parentType;
    }
}
