namespace Configuration {
  /// <summary>
  /// What a ParseOptions entry inserts (its Verbosity): the host's member generator reads 0 as a
  /// property, 1 an event, 2 a field and 3 a method, as MemberInfo and MemberHint fill them.
  /// </summary>
  public enum Verbosity {
    Property = 0,
    Value0 = Property,
    Event = 1,
    Value1 = Event,
    Field = 2,
    Value2 = Field,
    Method = 3,
    Value3 = Method,
  }
}
