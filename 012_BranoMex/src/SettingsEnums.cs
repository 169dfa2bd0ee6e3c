/// <summary>
/// Order of the namespaces that completion adds to a uses clause (SettingsStore.NamespaceSorting).
/// The options page lists three entries in this order and casts the list index to it.
/// </summary>
public enum ViewMode
{
  Alphabetical,
  Unsorted,
  Reverse,
}

/// <summary>
/// Case branches get a begin/end block when On (SettingsStore.CaseBlockStyle); the options page
/// lists the two entries in this order.
/// </summary>
public enum SwitchState
{
  Off,
  On,
}
