/// <summary>
/// What a condition's check would give without showing anything.
/// </summary>
internal enum PeekResult
{
    Valid,
    NeedsUser,
    Invalid
}
