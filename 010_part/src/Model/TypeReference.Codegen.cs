namespace ڄ
{
    /// <summary>What the back end keeps on a type.</summary>
    public partial class TypeReference
    {
        /// <summary>The back end's handle of the type (an App.Codegen.ITypeScope, or its definition info); null until emitted.</summary>
        public object Payload { get; set; }
    }
}
