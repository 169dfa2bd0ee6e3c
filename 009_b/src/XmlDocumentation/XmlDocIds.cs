namespace XmlDocumentation
{
  using CodeCompletion;
  using CoreModel;

  /// <summary>
  /// The ids the XML documentation files key their entries by ("T:Type", "E:Type.Name",
  /// "M:Type.Name(Types)"): a type's is its full name, a method's or property's the one the
  /// provider builds for it (GetMethodDocId, GetPropertyDocId).
  /// </summary>
  public static class XmlDocIds
  {
    /// <summary>The type's full name; without generic parameters the arity suffix ("`1") is dropped.</summary>
    public static string GetTypeId(TypeReference type, bool withGenericParams)
    {
      if (type == null) return "";
      string name = type.FullName ?? "";
      if (!withGenericParams)
      {
        int tick = name.IndexOf('`');
        if (tick >= 0) name = name.Substring(0, tick);
      }
      return name;
    }

    public static string GetMemberId(TypeReference declaringType, Member member, CodeCompletionProvider provider)
    {
      return provider.GetMethodDocId(member);
    }

    public static string GetMemberId(TypeReference declaringType, CoreModel.IPropertyElement property, CodeCompletionProvider provider)
    {
      return provider.GetPropertyDocId(property);
    }
  }
}
