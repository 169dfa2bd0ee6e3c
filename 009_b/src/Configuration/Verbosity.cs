namespace Configuration {
  /// <summary>
  /// Levels are numbered from 0 upward in steps of one.
  /// </summary>
  public enum Verbosity {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
  }
}
