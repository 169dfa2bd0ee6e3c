namespace b
{
    // The name the completion window (012 CompletionSet) takes a member's code by when the item is
    // committed: the code for the type completion runs in (contextType).
    public partial class MemberInfo
    {
        /// <summary>The member's code (GetMemberCode), its implementation headers qualified with the context type's name.</summary>
        public Configuration.ParseOptions[] ᆴ()
        {
            return GetMemberCode(contextType == null ? "" : contextType.Name);
        }
    }
}
