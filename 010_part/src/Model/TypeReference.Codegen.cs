namespace ڄ
{
    /// <summary>What the back end keeps on a type.</summary>
    public partial class TypeReference
    {
        /// <summary>The back end's handle of the type (an App.Codegen.ITypeScope, or its definition info); null until emitted.</summary>
        public object Payload { get; set; }

        /// <summary>The full name as an upper-case key (the names the back end compares attribute types with).</summary>
        public string UpperFullName { get { return Helpers.ToUpperFast(FullName); } }
    }

    public partial class ModifiedType
    {
        /// <summary>An optional modifier (modopt); otherwise it is required (modreq).</summary>
        public bool IsOptional { get; set; }
    }

    public partial class ArrayType
    {
        /// <summary>The type the array is emitted as instead (a fixed buffer's struct); null when none.</summary>
        public TypeReference ReplacementType { get; set; }
    }

    public partial class FutureType
    {
        /// <summary>The type a future is emitted as when it has one; null emits the future instance.</summary>
        public TypeReference ElementType { get; set; }
    }

    public partial class ContextInfo
    {
        /// <summary>The app domain the permission sets of security attributes are built in (made on first use).</summary>
        public Ӕ.AppDomainHolder SecurityDomain { get; set; }
    }
}
