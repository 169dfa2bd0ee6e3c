namespace CoreModel
{
    public abstract partial class MemberDefinition
    {
        /// <summary>
        /// The member's metadata token, as the DTE code model reports it: the imported member's token where the importer keeps its definition, else 0.
        /// </summary>
        public virtual int NativeId => 0;
    }
}

namespace Metadata
{
    public partial class MetadataEvent
    {
        public override int NativeId => definition.MetadataToken.ToInt32();
    }
}
