namespace CodeCompletion
{
  /// <summary>
  /// Which accessor of a property, indexer or event an AccessorMethod stands for: Active the read
  /// (get, add) accessor, Default the write (set, remove) accessor, as AccessorMethod reads them.
  /// </summary>
  public enum AccessorKind
  {
    Default,
    Active,
  }
}
