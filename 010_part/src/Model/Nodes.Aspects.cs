namespace CodeModel
{
    /// <summary>What the aspect host (AspectBinding/CompilerHost.cs) sets on the nodes it builds from plug-in statements.</summary>
    public abstract partial class ElementBase2
    {
        /// <summary>Overflow checking for the statement (1 or 0), kept in the node's Flags.</summary>
        public uint OverflowChecks { get { return Flags; } set { Flags = value; } }
    }

    public partial class ArgumentItem
    {
        /// <summary>The name as lookups compare it (Helpers.NormalizeTypeName of Name); CompilerHost finds a statement's local by it.</summary>
        public string NormalizedName { get; set; }

        /// <summary>The plug-in item the variable was built from (a with item), to find it again.</summary>
        public object Data { get; set; }
    }
}
