namespace ڄ
{
    /// <summary>
    /// What the code model (009) reads on a parameter under its own names; its parameter elements
    /// derive from ParameterSymbol and answer Type from their nodes.
    /// </summary>
    public partial class ParameterSymbol
    {
        /// <summary>The declared type (the same as Type).</summary>
        public TypeReference ParameterType { get { return Type; } }

        /// <summary>The declared type once resolved (the same as Type).</summary>
        public TypeReference ResolvedType { get { return Type; } }

        public bool HasDefault { get { return DefaultValue != null; } }
    }
}
