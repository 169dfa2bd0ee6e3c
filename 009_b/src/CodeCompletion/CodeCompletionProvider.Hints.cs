namespace CodeCompletion
{
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// Whether the request collects signature hints for the call whose arguments are node (or
    /// whose generic arguments are typeArgs): only a parameter-hint request (ParameterHints set)
    /// made inside that argument list does.
    /// </summary>
    internal bool ShouldCollectSignatures(SymbolContext context, GenericArgumentsNode typeArgs, IList<TypeReference> genericArgs, SyntaxNode node)
    {
      if (context == null || context.ParameterHints == null || context.OriginalNode == null)
        return false;
      return Contains(node, context.OriginalNode) || Contains(typeArgs, context.OriginalNode);
    }

    private static bool Contains(SyntaxNode outer, SyntaxNode node)
    {
      if (outer == null) return false;
      for (SyntaxNode current = node; current != null; current = current.Parent)
        if (current == outer) return true;
      return false;
    }

    /// <summary>
    /// Registers the language's own name of a system type (WideChar for System.Char, ShortInt
    /// for System.SByte...) as an alias of it, as the compiler does (RegisterTypeAlias).
    /// </summary>
    private void RegEquivalences(string displayName, string upperName, TypeReference target)
    {
      if (target == null)
        return;
      if (string.IsNullOrEmpty(target.UniqueName))
      {
        // A target without a name of its own (Pointer's unmanaged pointer type) is linked to
        // directly, as RegisterTypeAlias links a named one.
        TypeLinkDefinition link = new TypeLinkDefinition(target.SourceElement, this);
        link.SetNames(displayName, upperName);
        link.LinkTypeNo = target;
        RegisterType(link);
        return;
      }
      RegisterTypeAlias(upperName, displayName, target.UniqueName);
    }
  
    /// <summary>
    /// The type a type reference node names, in a member's scope: a name is looked up as
    /// FindType does; "array of T" gives an array of T and "^T" a pointer to T (a set type has no
    /// type of its own in the model, so it gives null), with T resolved the same way.
    /// </summary>
    internal TypeReference ResolveType(Member member, TypeReference scope, CodeDocument document, IReturnReference node)
    {
      if (node == null) return null;
      if (node.ElementType == null) return FindType(member, scope, document, node.Name, node.GenericArguments);
      TypeReference element = ResolveType(member, scope, document, node.ElementType);
      if (element == null || node.Token == null) return null;
      if (node.Token.Kind == Tokens.TokenKind.Array) return new ArrayType(this, element);
      if (node.Token.Kind == Tokens.TokenKind.Caret) return new UnmanagedPointer(this, element);
      return null;
    }

    /// <summary>The type a qualified name names, in a member's scope (FindType without generic arguments).</summary>
    internal TypeReference ResolveType(Member member, TypeReference scope, CodeDocument document, QualifiedName name)
    {
      return FindType(member, scope, document, name, null);
    }

    /// <summary>The same as ResolveType, under the name GetSymbolAt uses.</summary>
    public TypeReference FindType(Member member, TypeReference scope, CodeDocument document, IReturnReference node)
    {
      return ResolveType(member, scope, document, node);
    }
  
    /// <summary>
    /// Evaluates the arguments of a call's argument list, in order. A missing list gives false;
    /// an argument that does not evaluate leaves its error (or an ErrorValue for its node) in
    /// result and gives false.
    /// </summary>
    internal bool TryResolveArguments(ParseTree.ArgumentList argumentList, ref ExpressionNode result, ref ExpressionNode[] arguments, SymbolContext context)
    {
      if (argumentList == null) return false;
      arguments = new ExpressionNode[argumentList.Labels.Count];
      for (int i = 0; i < arguments.Length; i++)
      {
        ExpressionNode value = ResolveExpressionType(context, argumentList.Labels[i].Value);
        if (value == null || value.ValueKind == ValueKind.Error)
        {
          result = value ?? new ErrorValue(argumentList.Labels[i]);
          return false;
        }
        arguments[i] = value;
      }
      return true;
    }
  
    /// <summary>The type a name stands for where member, scope and document are (FindTypeByName's search).</summary>
    public TypeReference FindType(Member member, TypeReference scope, CodeDocument document, string name)
    {
      return FindTypeByName(member, scope, document, name);
    }
  }
}
