/*
 * Abstract completion item that holds a protected declaration node, exposes it read-only, and
 * leaves subclasses to build parse options for a named member, with a shared type-name normalizer.
 */
namespace ParseTree
{
#pragma warning disable 108


[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public abstract class MemberCodeProvider : CompletionItem
{

    protected DisplayNodeBase declaration;

    public abstract Configuration.ParseOptions[] GetMemberCode(string name);

    internal static string NormalizeTypeName(string name)
    {
        string typeName = Utilities.TextHelper.Normalize(name);
        // An ordinal match on the normalized name swaps the nine-character "array of " prefix for
        // "$", e.g. "array of int" becomes "$int".
        if (typeName.StartsWith("array of ", System.StringComparison.Ordinal)) typeName = "$" + typeName.Substring(9);
        return typeName;
    }

    protected MemberCodeProvider() : base()
    {
    }

    protected MemberCodeProvider(Operator op, string name) : base(op, name)
    {
    }

    protected MemberCodeProvider(CompletionItem source) : base(source)
    {
    }

    public DisplayNodeBase Declaration
    {
        get => declaration;
    }
}
}
