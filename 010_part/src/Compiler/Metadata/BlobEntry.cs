/*
 * Keeps a raw byte array under a named, scoped metadata entry and hands the entry to visitors.
 */
namespace Compiler.Metadata
{
public sealed class BlobEntry : NamedEntry
{
    private byte[] data;

    public byte[] Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }

    public BlobEntry(string name, ScopeKind scope) : base(name, scope)
    {
    }

    /// <summary>
    /// Keeps the caller's array reference itself, so later changes to that array show through Data.
    /// </summary>
    public BlobEntry(string name, ScopeKind scope, byte[] blob) : base(name, scope)
    {
        data = blob;
    }

    /// <summary>
    /// Passing this typed as BlobEntry lets overload resolution pick the visitor method for blob
    /// entries.
    /// </summary>
    public override void Accept(IElementVisitor visitor)
    {
        visitor.Visit(this);
    }
}
}
