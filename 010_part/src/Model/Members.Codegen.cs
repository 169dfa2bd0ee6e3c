namespace CoreModel
{
    /// <summary>What the back end keeps on a member.</summary>
    public partial class MemberDefinition
    {
        /// <summary>The back end's handle of the member (an App.Codegen.IReference or IMemberReference); null until emitted.</summary>
        public object Payload { get; set; }
    }
}
