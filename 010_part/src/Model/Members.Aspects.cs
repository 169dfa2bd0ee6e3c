namespace CoreModel
{
    /// <summary>The binding and sealing of a method, as the aspect host reads and writes them (AspectBinding/CirrusWrappers.cs, TypeDefinitionAdapter).</summary>
    public partial class MethodSymbol
    {
        /// <summary>Plain, virtual, abstract or override (_.cs sets it on the methods it generates).</summary>
        public MethodFlags Flags { get; set; }

        /// <summary>A virtual method that descendants may not override (sealed/final).</summary>
        public bool IsFinal { get; set; }
    }

    public partial class FieldSymbol
    {
        /// <summary>A volatile field: every read and write goes to memory.</summary>
        public bool IsVolatile { get; set; }
    }
}

namespace CoreModel
{
    public partial class FieldSymbol
    {

        /// <summary>The value the field is initialised with where it is declared; null when it has none.</summary>
        public ExpressionNode InitialValue { get; set; }
    }
}
