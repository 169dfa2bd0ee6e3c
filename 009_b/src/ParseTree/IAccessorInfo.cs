namespace ParseTree
{
    /// <summary>
    /// What a property or indexer declaration tells of its accessors: IsEmpty is true when it is
    /// read (has a read part), HasWrite when it is written; ParameterCount counts its index
    /// parameters.
    /// </summary>
    public interface IAccessorInfo
    {
        bool IsEmpty { get; }
        bool HasWrite { get; }
        int ParameterCount { get; }
    }
}
