namespace ParseTree
{
  /// <summary>
  /// The type of an untyped var or out parameter ("procedure P(var X)"): Object modified by Void,
  /// as the compiler models such a parameter (ModifiedType); SubType is the Object type and Owner
  /// the resolver that made it. Its display name is "&lt;untyped var&gt;".
  /// </summary>
  public class UnspecifiedType : CoreModel.ModifiedType
  {
    public UnspecifiedType(CoreModel.OverloadResolver owner, CoreModel.TypeReference objectType, CoreModel.TypeReference voidType)
      : base(owner, objectType)
    {
      ModifierType = voidType;
    }
  }
}
