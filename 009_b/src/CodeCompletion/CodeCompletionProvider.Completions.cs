// A method of the code model with a body scope (the anonymous methods' too) is a code element.
global using CodeMethod = CodeCompletion.ICodeElement;
// A lambda's signature (its parameters' names and types, or the parameters plus a result) is an
// anonymous class made over the names and types (ParseTree.AnonymousClass(context, provider, names, types)).
global using LambdaSignature = ParseTree.AnonymousClass;
// The Finish handlers' names for two nodes: a method with a body (its require/ensure sections) and a
// query's join clause.
global using MethodBodyNode = ParseTree.IMethodBody;
global using JoinClauseNode = ParseTree.JoinClause;
// An event's Invoke method is the delegate's Invoke wrapped in the event's owner under the event's
// name (an instantiated member with its EventName, = OverrideName).
global using DelegateInvokeMethod = CodeCompletion.InstantiatedMember;

namespace CodeCompletion
{
  using BranoMex.Prirara.CodeModel;

  // The provider's completion steps under the names its handlers call them by.
  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// The symbols in scope with nothing typed yet: what a statement or expression position offers
    /// after its keywords: the locals before the cursor, "result" and "self", the members of the type
    /// the code is in (instance members only from an instance member), then the types and namespaces
    /// in scope (CollectCompletions with an empty prefix).
    /// </summary>
    internal bool AddDefaultCompletions(SymbolContext context, IDEListItemCollection items)
    {
      // The locals before the cursor (parameters, variables, constants) come first.
      ResolveContext(context);
      foreach (object local in context.Items)
      {
        string name = LocalName(local);
        if (!string.IsNullOrEmpty(name))
          items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Value102, name, ""), true);
      }
      // "result" and "self" where they evaluate (ProcessSyntaxNode): a method with a result type, a type's code.
      CoreModel.MethodSymbol method = context.Member as CoreModel.MethodSymbol;
      if (method != null && method.Result != null && method.Result.Type != null)
        items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "result", ""), false);
      if (context.Scope != null)
      {
        items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "self", ""), false);
        CoreModel.MethodSymbol member = context.Member as CoreModel.MethodSymbol;
        if (member == null || !member.IsStatic)
          AddMembers(context, context.Scope, context.Scope, false, items);
        AddMembers(context, context.Scope, context.Scope, true, items);
      }
      return CollectCompletions(context, "", items);
    }

    /// <summary>The name typed so far at a node, which completion narrows the list by (GetQualifiedName).</summary>
    internal string GetExpressionText(SymbolContext context, ParseTree.SyntaxNode node, bool searchUp)
    {
      return GetQualifiedName(context, node, searchUp);
    }

    /// <summary>The same as GetExpressionText.</summary>
    internal string GetNodeText(SymbolContext context, ParseTree.SyntaxNode node, bool searchUp)
    {
      return GetQualifiedName(context, node, searchUp);
    }

    /// <summary>The qualifier typed before a node (GetQualifiedName without the name the caret is on, which the editor matches).</summary>
    internal string GetNodeName(SymbolContext context, ParseTree.SyntaxNode node)
    {
      string name = GetQualifiedName(context, node);
      return node != null && node.NodeType == ParseTree.MessageCode.Identifier && name.EndsWith(node.Token.Text, System.StringComparison.Ordinal) ? name.Substring(0, name.Length - node.Token.Text.Length) : name;
    }

    /// <summary>The context at a position of a document (GetSymbolContext).</summary>
    internal SymbolContext BuildContext(ParseTree.CodeDocument document, ParseTree.SourcePosition position, bool includeMembers, bool resolveTypes)
    {
      return GetSymbolContext(document, position, includeMembers, resolveTypes);
    }

    /// <summary>The type a type reference node names in a member's scope (ResolveType).</summary>
    internal CoreModel.TypeReference ResolveTypeNode(CoreModel.MethodSymbol member, CoreModel.TypeReference scope, ParseTree.CodeDocument document, ParseTree.IReturnReference node)
    {
      return ResolveType(member, scope, document, node);
    }

    /// <summary>The members of a type and its ancestors that the flags ask for (GetAllMembers).</summary>
    internal void CollectMembers(CoreModel.TypeReference type, CoreModel.MethodList result, LookupFlags flags, bool includeInterfaces, bool inheritedOnly)
    {
      GetAllMembers(type, result, flags, includeInterfaces, inheritedOnly);
    }

    /// <summary>The overloads a call's arguments can match, as parameter hints (AddMethodHints).</summary>
    internal void CollectOverloads(CoreModel.TypeReference type, SymbolContext context, ParseTree.GenericArgumentsNode typeArgs, System.Collections.Generic.IList<CoreModel.TypeReference> genericArgs, ParseTree.SyntaxNode node, CoreModel.MethodList members, bool isExtension)
    {
      AddMethodHints(type, context, typeArgs, genericArgs, node, members, isExtension);
    }

    /// <summary>The same as CollectOverloads.</summary>
    internal void AddOverloadHints(CoreModel.TypeReference type, SymbolContext context, ParseTree.GenericArgumentsNode typeArgs, System.Collections.Generic.IList<CoreModel.TypeReference> genericArgs, ParseTree.SyntaxNode node, CoreModel.MethodList members, bool isExtension)
    {
      AddMethodHints(type, context, typeArgs, genericArgs, node, members, isExtension);
    }

    /// <summary>The type a type reference node names in a member's scope (ResolveType).</summary>
    internal CoreModel.TypeReference ResolveTypeReference(CoreModel.MethodSymbol member, CoreModel.TypeReference scope, ParseTree.CodeDocument document, ParseTree.IReturnReference node)
    {
      return ResolveType(member, scope, document, node);
    }

    /// <summary>
    /// Completes an expression where the link is (the Finish handlers end here when nothing more
    /// particular applies): after "x." the members of x's type, else the symbols in scope
    /// (AddDefaultCompletions).
    /// </summary>
    internal bool FinishExpr(SymbolContext context, IDEListItemCollection items)
    {
      // After "x." (or on the name typed after it) the members of x's type are the answer.
      ParseTree.SyntaxNode dot = context.CurrentNode;
      if (dot != null && !(dot is ParseTree.MemberAccessNode))
        dot = dot.PrevSibling(true) as ParseTree.MemberAccessNode;
      if (dot != null && dot.Parent is ParseTree.ParseNode)
        return CompleteMemberAccess(context, (ParseTree.ParseNode)dot.Parent, dot, items);
      items.NonExclusive = true;
      AddDefaultCompletions(context, items);
      return true;
    }

    /// <summary>
    /// The type an expression node has in a context, with the type expected there (null for none):
    /// a constant's or variable's inferred type (ResolveExpressionType).
    /// </summary>
    internal CoreModel.TypeReference InferType(SymbolContext context, ParseTree.ParseNode node, CoreModel.TypeReference expectedType)
    {
      return ResolveExpressionType(context, node, expectedType);
    }

    /// <summary>The same as InferType (a for-in loop's collection type).</summary>
    internal CoreModel.TypeReference GetExpressionType(SymbolContext context, ParseTree.ParseNode node, CoreModel.TypeReference expectedType)
    {
      return ResolveExpressionType(context, node, expectedType);
    }

    /// <summary>A type as it reads in an owner type: its generic parameters instantiated there (InstantiateGenerics).</summary>
    internal CoreModel.TypeReference MapType(CoreModel.TypeReference owner, CoreModel.TypeReference type)
    {
      return InstantiateGenerics(owner, type);
    }

    /// <summary>The node GetContext climbs to past a node that carries no context of its own: its parent.</summary>
    internal ParseTree.SyntaxNode SkipNode(ParseTree.SyntaxNode node)
    {
      return node == null ? null : node.Parent;
    }
  }
}

namespace CodeCompletion
{
  public partial class CodeCompletionProvider
  {
    /// <summary>The context at a position of a document (GetSymbolContext: the node there, then GetContext).</summary>
    public SymbolContext GetContext(ParseTree.CodeDocument document, ParseTree.SourcePosition position, bool ignoreInvalid, bool skipToParent)
    {
      return GetSymbolContext(document, position, ignoreInvalid, skipToParent);
    }

    /// <summary>The context at a node of a document (GetContext), as GetSymbolContext finds it for a position.</summary>
    public SymbolContext GetSymbolContext(ParseTree.CodeDocument document, ParseTree.SyntaxNode node, bool ignoreInvalid, bool skipToParent)
    {
      return GetContext(document, node, ignoreInvalid, skipToParent);
    }
  }
}

namespace CodeCompletion
{
  public partial class CodeCompletionProvider
  {
    /// <summary>The name a local of the request is written with (a parameter's, a variable's or a constant's); null for another element.</summary>
    private static string LocalName(object local)
    {
      ParseTree.ISymbolReference reference = local as ParseTree.ISymbolReference;
      if (reference != null) return reference.RawName;
      CoreModel.IConstant constant = local as CoreModel.IConstant;
      if (constant != null) return constant.RawName;
      CoreModel.ParameterSymbol parameter = local as CoreModel.ParameterSymbol;
      return parameter != null ? parameter.Name : null;
    }

    /// <summary>
    /// The members of what the designator's parts before the dot evaluate to: the static ones of
    /// a type named there, else the instance ones of the value's type. False when that part does
    /// not evaluate.
    /// </summary>
    internal bool CompleteMemberAccess(SymbolContext context, ParseTree.ParseNode designator, ParseTree.SyntaxNode dot, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      ResolveContext(context);
      CoreModel.ExpressionNode value = null;
      ParseTree.SyntaxNode segment = designator.GetFirstChild();
      while (segment != null && segment != dot)
      {
        // The "." between two names of the chain is stepped over.
        if (value != null && segment.NodeType == ParseTree.MessageCode.MemberAccess)
        {
          segment = segment.NextSibling(true);
          continue;
        }
        // A literal starts the chain with a value of its type, as the evaluator (EvaluateExpression) reads one.
        if (value == null && (segment is ParseTree.LiteralNode || segment is ParseTree.StringNode) && (value = LiteralValue((ParseTree.TokenNode)segment)) != null)
        {
          segment = segment.NextSibling(true);
          continue;
        }
        ParseTree.SyntaxNode before = segment;
        value = ProcessSyntaxNode(context, designator, value, ref segment);
        if (value == null || value.ValueKind == CoreModel.ValueKind.Error || segment == before)
          break;
      }
      if (value == null || value.ValueKind == CoreModel.ValueKind.Error || segment != dot)
      {
        // Names and dots that spell a namespace (System.Collections.) are no value: its types and namespaces are listed.
        string name = "";
        for (segment = designator.GetFirstChild(); segment != dot && (segment is ParseTree.NameNode || segment is ParseTree.MemberAccessNode); segment = segment.NextSibling(true))
          name += segment.GetString(false);
        return segment == dot && IsKnownNamespace(CoreModel.Helpers.ToUpperFast(name)) && CollectCompletions(context, name + ".", items);
      }
      CoreModel.ClassReference named = value as CoreModel.ClassReference;
      CoreModel.TypeReference type = named != null ? named.ReferencedType : GetArgumentType((CoreModel.DisplayContext)null, value);
      if (type == null)
        return false;
      AddMembers(context, type, type, named != null, items);
      return true;
    }

    /// <summary>Collects the locals, parameters and constants declared before the limit (CollectLocalItems).</summary>
    internal void CollectLocalSymbols(SymbolContext context, ChainLink limit)
    {
      CollectLocalItems(context, limit);
    }

    /// <summary>Inside a constructor call's or attribute's argument list: the "Name := " items for the type's visible properties (AddPropertyAssignments).</summary>
    internal void AddConstructorCompletions(SymbolContext context, CoreModel.TypeReference type, CoreModel.TypeFindMethodsMask visibility, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      AddPropertyAssignments(context, type, visibility, items);
    }

    /// <summary>A member's signature as source text, with its name when includeName is set (FormatMemberSignature).</summary>
    internal string MemberSignatureText(SymbolContext context, CoreModel.TypeReference type, CoreModel.MethodSymbol member, bool includeName)
    {
      return FormatMemberSignature(context, type, member, includeName);
    }

    /// <summary>Completes at the link a handler moved to (CompleteAt, as FinishExpr): the parent's items join the same list.</summary>
    internal bool CompleteInContext(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      return CompleteAt(context, items);
    }

    /// <summary>The same as MemberSignatureText (a delegate's signature is its Invoke's, without the name).</summary>
    internal string FormatSignature(SymbolContext context, CoreModel.TypeReference type, CoreModel.MethodSymbol member, bool includeName)
    {
      return FormatMemberSignature(context, type, member, includeName);
    }

    /// <summary>Whether the node lies inside a loop statement, where break and continue are offered (IsInsideSpecialStatement).</summary>
    internal bool IsInLoop(ParseTree.SyntaxNode node)
    {
      return IsInsideSpecialStatement(node);
    }

    /// <summary>
    /// The link the hinted call is read from: the expression (a designator, a new-expression) whose
    /// argument list (MethodCall) is nearest around the start link; else the whole expression around it (FindExpressionRoot).
    /// </summary>
    private void FindCallLink(SymbolContext context, out ChainLink callLink)
    {
      for (callLink = context.Start; callLink != null && callLink.Next != null; callLink = callLink.Next)
        if (callLink.NodeType == ParseTree.MessageCode.MethodCall && callLink.Next.Node is ParseTree.ParseNode)
        {
          callLink = callLink.Next;
          return;
        }
      FindExpressionRoot(context, out callLink);
    }
  }
}
