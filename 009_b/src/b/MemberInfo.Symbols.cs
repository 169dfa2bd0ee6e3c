namespace b
{
  using ڄ;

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
          if (symbol is a.EventSymbol)
            return KeywordRegistry.ToAccessLevel(((a.EventSymbol)symbol).Source.Scope);
          if (symbol is FieldSymbol)
          {
            switch (((FieldSymbol)symbol).Visibility)
            {
              case MemberVisibility.Private: return AccessLevel.Private;
              case MemberVisibility.Protected: return AccessLevel.Protected;
              case MemberVisibility.Assembly: return AccessLevel.Assembly;
              case MemberVisibility.AssemblyAndProtected: return AccessLevel.AssemblyAndProtected;
              case MemberVisibility.AssemblyOrProtected: return AccessLevel.AssemblyOrProtected;
              case MemberVisibility.Public: return AccessLevel.Public;
            }
          }
          return AccessLevel.Default;
        }
      }
    }
  }
}
