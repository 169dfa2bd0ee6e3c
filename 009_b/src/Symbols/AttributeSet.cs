namespace ڄ
{
  /// <summary>
  /// The attributes applied to a member, resolved (CodeCompletionProvider.ResolveAttributes): one
  /// b.CustomAttributeInfo each, compared by value.
  /// </summary>
  public class AttributeSet : b.CustomAttributeCollection
  {
    /// <summary>The applied attribute equal to attribute (FindAttribute), or null.</summary>
    public b.CustomAttributeInfo Find(b.CustomAttributeInfo attribute)
    {
      return attribute == null ? null : FindAttribute(attribute);
    }
  }
}
