namespace App.Codegen;

/// <summary>
/// What EmitNode leaves for a node: its value, its address (a temporary's when the node has no
/// place of its own), or a store into it. The codegen files name the modes two ways: ExpressionPumper
/// as get_value/get_default/get_or_address/set_value/set_indirect, the other emitters as
/// Value/Load/Normal, Address/LoadAddress, Store and StoreAddress.
/// </summary>
internal enum EmitMode {
  get_value,
  get_default,
  get_or_address,
  set_value,
  set_indirect,

  Value = get_value,
  Load = get_value,
  Normal = get_value,
  Address = get_or_address,
  LoadAddress = get_or_address,
  Store = set_value,
  StoreAddress = set_indirect,
}
