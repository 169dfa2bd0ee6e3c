namespace CodeCompletion
{
  using ParseTree;

  public partial class GenericParameter
  {
    /// <summary>
    /// The node the parameter is declared by: its place in the generic parameter list of the
    /// owner type's declaration, or of the owner method's header; null when neither is parsed.
    /// </summary>
    private SyntaxNode GetSourceNode()
    {
      ParameterList list = null;
      if (fOwnerType != null && fOwnerType.Node != null)
        list = fOwnerType.Node.GenericParameters;
      else if (fOwnerMethod is MethodElement && ((MethodElement)fOwnerMethod).Origin != null)
        list = ((MethodElement)fOwnerMethod).Origin.Header.GenericParams;
      if (list == null || fParameterNo < 0 || fParameterNo >= list.GetCount())
        return null;
      return list.GetItem(fParameterNo);
    }
  }
}
