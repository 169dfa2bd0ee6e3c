namespace CodeCompletion
{
  using CoreModel;

  // The name a member, a parameter or a member entry is shown and inserted under, as the
  // provider's signature and hint builders read it (escaped with "&" where it is a keyword).
  public static class SymbolNames
  {
    extension(MethodSymbol member)
    {
      public string __n0f13580e8ceb19f112cc8606 { get { return member.Name; } }
    }

    extension(ParameterSymbol parameter)
    {
      public string __n0f13580e8ceb19f112cc8606 { get { return parameter.Name; } }
    }

    extension(TypeReference type)
    {
      /// <summary>A type registers under its full name (the key of the provider's types by name, which AddTypeAlias tests by full name).</summary>
      public string __n0f13580e8ceb19f112cc8606 { get { return type.FullName; } }
    }

    extension(MemberEntry entry)
    {
      public string __n0f13580e8ceb19f112cc8606 { get { return entry.Name; } }
    }
  }
}
