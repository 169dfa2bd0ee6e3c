namespace CodeCompletion
{
  using CoreModel;

  // The properties of a source type as the compiler's lookups (HasProperty/GetProperties) find
  // them: each ParsedProperty is handed out through its read accessor, whose result is the
  // property's type (a getter view when the property makes none).
  public partial class SourceClass
  {
    private System.Collections.Generic.Dictionary<IPropertyElement, MethodSymbol> getterViews;

    private bool FindProperty(bool isStatic, string upperName, MethodList result, ref bool isIndexed)
    {
      bool found = false;
      foreach (object member in Members)
      {
        IPropertyElement property = member as IPropertyElement;
        if (property == null || property.IsStatic != isStatic || !string.Equals(property.Name, upperName, System.StringComparison.OrdinalIgnoreCase))
          continue;
        found = true;
        isIndexed = property.ParameterCount > 0;
        if (result != null)
          result.Add(Getter(property));
      }
      return found;
    }

    private MethodSymbol Getter(IPropertyElement property)
    {
      MethodSymbol getter = property.ReadAccessor as MethodSymbol;
      if (getter != null && getter.Result != null && getter.Result.Type != null)
        return getter;
      if (getterViews == null)
        getterViews = new System.Collections.Generic.Dictionary<IPropertyElement, MethodSymbol>();
      if (!getterViews.TryGetValue(property, out getter))
      {
        getter = new MethodSymbol();
        getter.Name = property.Name;
        getter.DeclaringType = this;
        getter.IsStatic = property.IsStatic;
        getter.Visibility = property.Accessibility;
        getter.Result = new ParameterSymbol(null, property.PropertyType);
        getterViews[property] = getter;
      }
      return getter;
    }

    public override bool HasProperty(TypeFindMethodsMask aBindingContext, string aName, ref bool aIsIndexed)
    {
      return FindProperty(false, aName, null, ref aIsIndexed) || (ParentType != null && ParentType.HasProperty(aBindingContext, aName, ref aIsIndexed));
    }

    public override bool HasStaticProperty(TypeFindMethodsMask aBindingContext, string aName, ref bool aIsIndexed)
    {
      return FindProperty(true, aName, null, ref aIsIndexed) || (ParentType != null && ParentType.HasStaticProperty(aBindingContext, aName, ref aIsIndexed));
    }

    public override void GetProperties(TypeFindMethodsMask aBindingContext, string aName, bool aIncludeIndexed, MethodList aResult)
    {
      bool indexed = false;
      FindProperty(false, aName, aResult, ref indexed);
      if (ParentType != null)
        ParentType.GetProperties(aBindingContext, aName, aIncludeIndexed, aResult);
    }

    public override void GetStaticProperties(TypeFindMethodsMask aBindingContext, string aName, bool aIncludeIndexed, MethodList aResult)
    {
      bool indexed = false;
      FindProperty(true, aName, aResult, ref indexed);
      if (ParentType != null)
        ParentType.GetStaticProperties(aBindingContext, aName, aIncludeIndexed, aResult);
    }
  }
}
