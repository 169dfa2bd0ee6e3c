namespace CoreModel
{
    public abstract partial class TypeReference
    {
        /// <summary>
        /// The type's metadata token in the assembly that declares it (012's code model hands it to
        /// Visual Studio): an imported type's row (Metadata.MetadataTypeReference.Reference); 0 for a
        /// type declared in source or named by no loaded assembly.
        /// </summary>
        public int MetadataToken
        {
            get
            {
                Metadata.MetadataTypeReference imported = this as Metadata.MetadataTypeReference;
                return imported == null || imported.Reference == null ? 0 : imported.Reference.MetadataToken.ToInt32();
            }
        }
    }
}
