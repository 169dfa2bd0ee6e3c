/*
 * Represents a type reference carrying an optional custom modifier, marked in IL by modopt.
 */
namespace Compiler.Metadata
{
    public sealed class OptionalModifier : ModifiedTypeRef
    {
        protected override string ModifierName
        {
            get { return "modopt"; }
        }

        /// <summary>
        /// Hands both Cecil references unchanged to the base constructor.
        /// </summary>
        public OptionalModifier(Mono.Cecil.TypeReference modifierType, Mono.Cecil.TypeReference elementType) : base(modifierType, elementType) { }
    }
}
