namespace CoreModel
{
    /// <summary>
    /// A named entry of the compiler's tables as Class.cs (TypeReference) implements it: the
    /// case-insensitive key Name and the name as declared, NameWithCase.
    /// </summary>
    public interface IIdMapping
    {
        string NameWithCase { get; }
        string Name { get; }
    }
}
