namespace CoreModel
{
    /// <summary>
    /// What the code model (009) reads on a parameter under its own names; its parameter elements
    /// derive from ParameterSymbol and answer Type from their nodes.
    /// </summary>
    public partial class ParameterSymbol
    {
        /// <summary>The declared type (the same as Type).</summary>
        public TypeReference ParameterType { get { return Type; } set { Type = value; } }

        /// <summary>The declared type once resolved (the same as Type).</summary>
        public TypeReference ResolvedType { get { return Type; } }

        /// <summary>The declared type (the same as Type), as the property readers name it.</summary>
        public TypeReference ValueType { get { return Type; } }

        /// <summary>The name upper-cased, as lookups key it.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }

        /// <summary>The hash of the upper-case name.</summary>
        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }

        /// <summary>How the parameter is passed (the same as Modifier).</summary>
        public ParameterMode Direction { get { return Modifier; } }

        public bool HasDefault { get { return DefaultValue != null; } }
    }
}
