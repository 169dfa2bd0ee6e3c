namespace ڄ
{
    public abstract partial class TypeReference
    {
        /// <summary>
        /// The type's metadata token, as the DTE code model reports it: the imported type's token where the importer keeps its definition, else 0.
        /// </summary>
        public virtual int MetadataToken => 0;
    }
}

namespace Metadata
{
    public partial class MetadataTypeReference
    {
        public override int MetadataToken => definition.MetadataToken.ToInt32();
    }
}
