namespace Compiler.Metadata
{
    public sealed class RequiredModifier : ModifiedTypeRef
    {
        protected override string ModifierName
        {
            // ILAsm keyword; tools must understand this modifier or reject the type.
            get { return "modreq"; }
        }

        public RequiredModifier(MetadataType modifierType, MetadataType elementType) : base(modifierType, elementType) { }
    }
}
