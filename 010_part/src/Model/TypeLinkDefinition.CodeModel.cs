namespace CoreModel {
    // What the IDE code model (009) sets on a type link: whether its target is known (a link
    // made over an expression is linked at once).
    public partial class TypeLinkDefinition {
        public bool IsLinked { get; set; }

        /// <summary>Whether the link is a type alias (the provider's AddTypeAlias registers it under the alias's full name).</summary>
        public bool IsAlias { get; set; }
    }
}
