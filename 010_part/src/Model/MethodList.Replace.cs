namespace CoreModel
{
    // 009's provider replaces an inherited member by the one that hides it, in place (GetAllMembers).
    public partial class MethodList
    {
        public void ReplaceItem(int index, MethodSymbol method) { items[index] = method; }
    }
}
