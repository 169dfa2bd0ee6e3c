namespace CodeCompletion
{
  public partial class MethodElement
  {
    /// <summary>
    /// Whether the method is a class (static) method: "class method" in its declaration (its
    /// header's IsClassMember), else what was set on the symbol.
    /// </summary>
    public override bool IsStatic
    {
      get
      {
        if (node != null && node.Header != null && node.Header.IsClassMember)
          return true;
        return base.IsStatic;
      }
      set { base.IsStatic = value; }
    }
  }
}
