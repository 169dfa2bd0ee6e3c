namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using ParseTree;

  // The request state the provider's obfuscated half reads under its own names, joined to
  // SymbolContext's and ChainLink's named members.

  public partial class SymbolContext
  {
    private List<SyntaxNode> fScopes;
    private bool fLocalsCollected;

    /// <summary>
    /// The locals collected for the request (Locals), once they have been (null before): setting
    /// a list makes it the request's Locals, which the collection then fills.
    /// </summary>
    public List<object> LocalSymbols
    {
      get { return fLocalsCollected ? Locals : null; }
      set
      {
        fLocalsCollected = value != null;
        if (value != null) fLocals = value;
      }
    }

    /// <summary>The node of the link being looked at (Current's node); null without one.</summary>
    public SyntaxNode CurrentLinkNode
    {
      get { return Current != null ? Current.Node : null; }
    }

    /// <summary>Whether a named constant evaluates to its value (not only its type): a declaration's value is evaluated so (ResolveValue).</summary>
    public bool EvaluateConstants { get; set; }

    /// <summary>A value resolved ahead for the node being evaluated; it wins over what the node evaluates to.</summary>
    public CoreModel.ExpressionNode PrecomputedValue { get; set; }

    /// <summary>
    /// The nodes whose locals are in scope while a nested body (a lambda's, an anonymous method's)
    /// is resolved, innermost last (SetScope opens and closes them).
    /// </summary>
    public List<SyntaxNode> Scopes
    {
      get
      {
        if (fScopes == null) fScopes = new List<SyntaxNode>();
        return fScopes;
      }
    }
  }

  public partial class ChainLink
  {
  }

  public static class SymbolContextProviderNames
  {
    extension(CustomAttributeCollection hints)
    {
      /// <summary>Adds a signature to the hints.</summary>
      public void AddSignature(MethodSignature signature)
      {
        ((System.Collections.IList)hints).Add(signature);
      }

      /// <summary>The signatures the hints hold, in the order they were added.</summary>
      public List<MethodSignature> GetSignatures()
      {
        List<MethodSignature> result = new List<MethodSignature>();
        foreach (object item in (System.Collections.IEnumerable)hints)
          if (item is MethodSignature) result.Add((MethodSignature)item);
        return result;
      }
    }

    extension(CodeDocument document)
    {
      /// <summary>
      /// Whether the document sees a qualified type name unqualified: the name's namespace is the
      /// document's own, or is in its uses (the interface uses only when interfaceOnly).
      /// </summary>
      public bool SeesTypeUnqualified(bool interfaceOnly, string typeName)
      {
        int dot = typeName == null ? -1 : typeName.LastIndexOf('.');
        if (dot < 0) return true;
        string ns = typeName.Substring(0, dot);
        if (string.Equals(ns, document.Namespace, StringComparison.OrdinalIgnoreCase)) return true;
        List<string> uses = interfaceOnly ? document.SearchList : document.InternalSearchList;
        foreach (string name in uses)
          if (string.Equals(ns, name, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
      }
    }
  }
}

namespace CodeCompletion
{
  using ParseTree;

  public static class SyntaxNodeProviderNames
  {
    extension(SyntaxNode node)
    {
      /// <summary>Whether the node lies under (or is) a node of the kind (IsNodeUnderType).</summary>
      public bool IsOfKindOrUnder(MessageCode kind)
      {
        return node.NodeType == kind || node.IsNodeUnderType(kind);
      }
    }

    extension(CoreModel.MethodSymbol member)
    {
      /// <summary>What kind of member the method is as a symbol owner (a method; a field for a variable).</summary>
      public CoreModel.MemberKind OwnerKind
      {
        get { return ((CoreModel.SymbolOwner)member).Accessibility; }
      }
    }
  }
}
