/*
 * Represents a type reference carrying a required custom modifier, marked in IL by modreq.
 */
namespace Compiler.Metadata
{
    public sealed class RequiredModifier : ModifiedTypeRef
    {
        protected override string ModifierName
        {
            get { return "modreq"; }
        }

        /// <summary>
        /// Hands both Cecil references unchanged to the base constructor.
        /// </summary>
        public RequiredModifier(Mono.Cecil.TypeReference modifierType, Mono.Cecil.TypeReference elementType) : base(modifierType, elementType) { }
    }
}
