/// <summary>
/// An entry of a type's anonymous-type cache (AnonymousTypes): the key of a call-site shape or
/// delegate signature and the type generated for it.
/// </summary>
public class TypeCacheEntry
{
    public string Key { get; set; }
    public AnonymousType GeneratedType { get; set; }
}
