namespace ParseTree
{
  using CoreModel;

  /// <summary>
  /// The declared access a member description reads on a found field or event (MemberInfo's
  /// CodeProperty and CodeEvent, which are the model's TypedSymbol: Type is the field's or the
  /// event's delegate type).
  /// </summary>
  public static class TypedSymbolVisibility
  {
    extension(TypedSymbol symbol)
    {
      /// <summary>A field's declared visibility, a source event's scope, as an access level.</summary>
      public AccessLevel Visibility
      {
        get
        {
          if (symbol is CodeCompletion.EventSymbol)
            return KeywordRegistry.ToAccessLevel(((CodeCompletion.EventSymbol)symbol).Source.Scope);
          if (symbol is FieldSymbol)
            return Helpers.ToAccessLevel(((FieldSymbol)symbol).Visibility);
          return AccessLevel.Default;
        }
      }
    }
  }
}
