/// <summary>
/// Declares an internal class with no state and only an empty internal constructor.
/// </summary>
internal class Placeholder
{
    internal Placeholder()
    {
    }
}
