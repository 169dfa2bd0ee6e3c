// An assignment statement as the completion after ':=' reads it (a statement with its target, Left).
global using AssignmentNode = ParseTree.Statement;
// A member a class body can implement (an inherited virtual or abstract method).
global using MemberSymbol = CoreModel.MethodSymbol;

namespace CodeCompletion
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;
  using ParseTree;
  using CoreModel;

  /// <summary>
  /// The platform the project compiles for, as the method modifier completion asks it: Value0
  /// (the default) is .NET; Value1 and Value2 are the two platforms that have no "locked" or
  /// "async" methods.
  /// </summary>
  public enum TargetPlatform
  {
    Value0,
    Value1,
    Value2,
  }

  /// <summary>
  /// The accessor methods of one overridable property, paired by name (the accessor's name
  /// without its four-character "GET_"/"SET_" prefix), as the property completion offers them
  /// for "property Name: Type; override;".
  /// </summary>
  public class PropertyAccessors
  {
    public string Name { get; set; }
    public MethodSymbol Getter { get; set; }
    public MethodSymbol Setter { get; set; }

    /// <summary>The accessor the group was started with.</summary>
    private MethodSymbol First
    {
      get { return Getter ?? Setter; }
    }

    /// <summary>
    /// Whether an accessor belongs to this property: it is as static as the group's and reads or
    /// writes the same type (a getter's result, a setter's last parameter).
    /// </summary>
    public bool Matches(MethodSymbol member)
    {
      MethodSymbol first = First;
      if (first == null || member == null) return false;
      if (first.IsStatic != member.IsStatic) return false;
      return OverloadResolver.Compare(AccessorType(first), AccessorType(member), true);
    }

    /// <summary>Whether the property is sealed (its accessor is final): it is offered without "override".</summary>
    public bool IsFinal()
    {
      MethodSymbol first = First;
      return first != null && first.IsSealed;
    }

    /// <summary>Whether the property has no setter.</summary>
    public bool IsReadOnly()
    {
      return Setter == null;
    }

    /// <summary>The property's declaration as the completion inserts it: "property Name: Type".</summary>
    public string Format(CodeCompletionProvider provider, SymbolContext context)
    {
      StringBuilder builder = new StringBuilder("property ");
      builder.Append(Name);
      TypeReference type = AccessorType(First);
      if (type != null)
      {
        builder.Append(": ");
        builder.Append(provider.FormatContextTypeName(context, type));
      }
      return builder.ToString();
    }

    /// <summary>The type an accessor reads or writes: a getter's result, else its last parameter's type.</summary>
    private static TypeReference AccessorType(MethodSymbol accessor)
    {
      if (accessor == null) return null;
      if (accessor.Result != null && accessor.Result.Type != null) return accessor.Result.Type;
      return accessor.ParameterCount > 0 ? accessor.GetParameter(accessor.ParameterCount - 1).Type : null;
    }
  }

  public partial class CodeCompletionProvider
  {
    /// <summary>The type a name written as an identifier names, in a member's scope (FindType by its upper-case text).</summary>
    internal TypeReference ResolveType(MethodSymbol member, TypeReference scope, CodeDocument document, Identifier name)
    {
      if (name == null) return null;
      return FindType(member, scope, document, Helpers.ToUpperFast(name.GetString(false)));
    }

    /// <summary>
    /// Completes the arguments of the call an expression makes: the expression is evaluated with
    /// the completion list set (CompletionList), so the lookups it runs add what the call takes
    /// (a constructor's property assignments).
    /// </summary>
    internal void CompleteArguments(SymbolContext context, ParseNode expression)
    {
      if (expression == null) return;
      ResolveContext(context);
      ResolveExpressionType(context, expression);
    }

    /// <summary>
    /// The walk of CompleteBaseTypes: the methods of current (from the start type's view) that a
    /// descendant can implement (every one with includeAll or for an interface), as
    /// "signature;" items, then those of its parent type and, for an interface, of the
    /// interfaces it extends.
    /// </summary>
    public void CompleteBaseTypes(SymbolContext context, TypeReference start, TypeReference current, bool isInterface, BranoMex.Prirara.CodeModel.IDEListItemCollection items, bool includeAll)
    {
      if (current == null) return;
      MemberEntry[] entries = null;
      current.GetMembers(ref entries);
      TypeFindMethodsMask access = SymbolContext.GetAccessLevel(context.Scope, context.Document, current);
      for (int i = 0; entries != null && i < entries.Length; i++)
      {
        MethodSymbol method = entries[i].Target as MethodSymbol;
        if (method == null || entries[i].Kind != MemberEntryKind.Method || method.IsConstructor) continue;
        if (!Helpers.IsAccessible(entries[i].Access, access)) continue;
        if (!isInterface && !includeAll && !method.CanImplement()) continue;
        items.Add(new CompletionItem2(Operator.Value72, FormatMemberSignature(context, start, method, true) + ";", ToolTipText(method)), false);
      }
      CompleteBaseTypes(context, start, current.ParentType, isInterface, items, includeAll);
      if (isInterface && current.Interfaces != null)
        foreach (TypeReference extended in current.Interfaces)
          CompleteBaseTypes(context, start, extended, isInterface, items, includeAll);
    }

    /// <summary>
    /// The documentation of a parameter: the &lt;param&gt; entry of its method's XML
    /// documentation (the method a parameter element belongs to); "" when there is none.
    /// </summary>
    internal string GetDocText(ParameterSymbol parameter)
    {
      ParameterElement element = parameter as ParameterElement;
      MethodSymbol method = element != null ? element.Owner as MethodSymbol : null;
      if (method == null || method.DeclaringType == null || method is SourceMember) return "";
      BranoMex.Prirara.CodeModel.XmlMemberDoc entry = docCache[global::XmlDocumentation.XmlDocIds.GetMemberId(method.DeclaringType, method, this)];
      if (entry == null || entry.ParamDocs == null) return "";
      return entry.ParamDocs[parameter.Name] ?? "";
    }

    /// <summary>The hint a member's item shows: its documentation summary (GetDocSummary).</summary>
    internal string ToolTipText(MethodSymbol member)
    {
      return GetDocSummary(member);
    }

    /// <summary>Whether the cursor sits inside the parentheses the link's inner node opens.</summary>
    internal bool IsInBrackets(SymbolContext context)
    {
      ChainLink inner = context.Link != null ? context.Link.Inner : null;
      if (inner == null || inner.Node.Token == null || inner.Node.Token.Kind != Tokens.TokenKind.OpenParen) return false;
      SyntaxNode closing = inner.Node.NextSibling(true);
      while (closing != null && (closing.Token == null || closing.Token.Kind != Tokens.TokenKind.CloseParen))
        closing = closing.NextSibling(true);
      return closing == null || context.NodeAtOffset == null || !(closing.GetEndPoint(true) < context.NodeAtOffset.GetEndPoint(true));
    }

    /// <summary>The platform the project compiles for (.NET, Value0, unless the host sets another).</summary>
    public TargetPlatform Platform { get; set; }

    /// <summary>The project file the host opened (what "$(project)" in a reference path is relative to); none until it is set.</summary>
    public string ProjectFileName { get; set; }

    /// <summary>
    /// Sets the type a new type declaration derives from (NodeCompletionParentType) from the node
    /// that names it; none when the node names no type.
    /// </summary>
    internal void ClearTypeCompletion(SymbolContext context, ParseNode node)
    {
      context.NodeCompletionParentType = null;
      IReturnReference typeNode = (SyntaxNode)node as IReturnReference;
      if (typeNode != null)
        context.NodeCompletionParentType = FindType((MethodSymbol)context.Member, context.Scope, context.Document, typeNode);
    }

    /// <summary>The members of the class the cursor is in, instance and static, as a member list's items.</summary>
    internal void RequestClassMemberCompletionProposals(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      if (context.Scope == null) return;
      AddMembers(context, context.Scope, context.Scope, false, items);
      AddMembers(context, context.Scope, context.Scope, true, items);
    }

    /// <summary>
    /// The type an attribute argument's value refers to, in a document (and a member's scope):
    /// a type name names it; any other expression is evaluated there and gives its value's type.
    /// </summary>
    internal TypeReference ResolveTypeReference(MethodSymbol member, CodeDocument document, TypeReference scope, ParseNode value)
    {
      if (value == null) return null;
      IReturnReference typeNode = (SyntaxNode)value as IReturnReference;
      if (typeNode != null) return FindType(member, scope, document, typeNode);
      SymbolContext context = new SymbolContext();
      context.Document = document;
      context.Scope = scope;
      ExpressionNode result = EvaluateExpression(context, value);
      if (result == null || result.ValueKind == ValueKind.Error) return null;
      ClassReference named = result as ClassReference;
      return named != null ? named.ReferencedType : GetArgumentType((DisplayContext)null, result);
    }

    /// <summary>The resolver an untyped var parameter's type was made by in this context (the provider itself): such a parameter takes any argument.</summary>
    internal OverloadResolver ContextOwner
    {
      get { return this; }
    }

    /// <summary>A member's type as seen from the type that declares it (InstantiateGenerics).</summary>
    internal TypeReference ExpandMemberType(TypeReference declaringType, TypeReference type)
    {
      return declaringType != null ? InstantiateGenerics(declaringType, type) : type;
    }

    /// <summary>
    /// Whether a query selector fits a delegate parameter (an expression tree's delegate when the
    /// parameter wraps one): the delegate, seen from the owner type, has an Invoke whose parameters
    /// the selector gives (an implicit selector's own list; a callable selector passes its one
    /// argument on).
    /// </summary>
    internal bool CheckSelectorCompatibility(SymbolContext context, TypeReference delegateType, TypeReference ownerType, ExpressionNode selector, System.Collections.Generic.IList<TypeReference> genericArgs)
    {
      if (delegateType == null || selector == null) return false;
      GenericInstance wrapper = delegateType as GenericInstance;
      if (!delegateType.IsDelegate && wrapper != null && wrapper.TypeArguments.Count == 1) delegateType = wrapper.TypeArguments[0];
      if (delegateType == null || !delegateType.IsDelegate) return false;
      MethodSymbol invoke = OverloadResolver.GetDelegateInvoke(InstantiateGenerics(ownerType, genericArgs, delegateType));
      if (invoke == null) return false;
      CompilerCore.ImplicitSelectorValue implicitSelector = selector as CompilerCore.ImplicitSelectorValue;
      if (implicitSelector != null)
        return implicitSelector.Signature == null || implicitSelector.Signature.Parameters.Count == invoke.ParameterCount;
      return invoke.ParameterCount >= 1;
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength);

    /// <summary>
    /// A path in its short Windows (8.3) form, for a full path too long to use as it is; where the
    /// system gives no short form the path is returned as it is.
    /// </summary>
    internal static string WindowsShort(string path)
    {
      try
      {
        StringBuilder buffer = new StringBuilder(path.Length + 1);
        int length = GetShortPathName(path, buffer, buffer.Capacity);
        if (length > buffer.Capacity)
        {
          buffer = new StringBuilder(length);
          length = GetShortPathName(path, buffer, buffer.Capacity);
        }
        return length > 0 ? buffer.ToString() : path;
      }
      catch (DllNotFoundException)
      {
        return path;
      }
      catch (EntryPointNotFoundException)
      {
        return path;
      }
    }
  }
}

namespace CodeCompletion
{
  using ParseTree;

  public static class AssignmentNodeNames
  {
    extension(MethodNode method)
    {
      /// <summary>The project the method's document belongs to: the provider that holds the document.</summary>
      public CodeCompletionProvider Project
      {
        get
        {
          CompilationUnit unit = method.Root;
          CodeDocument document = unit != null ? unit.UnitOptions : null;
          return document != null ? document.Host : null;
        }
      }
    }

    extension(MemberEntry entry)
    {
      /// <summary>
      /// The type a field or property entry holds (a named argument's type): a member's own type,
      /// a property's its read accessor's result; null when the entry has none.
      /// </summary>
      public TypeReference Signature
      {
        get
        {
          ITypedMember member = entry.Target as ITypedMember;
          if (member != null) return member.Type;
          IProperty property = entry.Target as IProperty;
          if (property != null && property.ReadMethod != null && property.ReadMethod.Result != null) return property.ReadMethod.Result.Type;
          return null;
        }
      }
    }

    extension(AttributeNode attribute)
    {
      /// <summary>The attribute's target and prefix flags (Target; Flag, 128, marks the "aspect:" prefix).</summary>
      public AttributeTarget Flags
      {
        get { return attribute.Target; }
      }
    }

    extension(FieldMember fieldMember)
    {
      /// <summary>The field's type (ResolvedType).</summary>
      public TypeReference MemberType
      {
        get { return fieldMember.ResolvedType; }
      }
    }

    extension(MethodSymbol member)
    {
      /// <summary>Whether a descendant can implement the member: it is virtual or abstract and not sealed.</summary>
      public bool CanImplement()
      {
        return (member.IsVirtual || member.IsAbstract) && !member.IsSealed;
      }
    }

    extension(SyntaxNode node)
    {
      /// <summary>The expression's operands: its children that are expressions.</summary>
      public System.Collections.Generic.List<ParseNode> Operands
      {
        get
        {
          System.Collections.Generic.List<ParseNode> operands = new System.Collections.Generic.List<ParseNode>();
          foreach (SyntaxNode child in node.Children)
            if (child is ParseNode) operands.Add((ParseNode)child);
          return operands;
        }
      }
    }

    extension(ParseNode node)
    {
      /// <summary>The node's parts (Children): an expression list's items.</summary>
      public System.Collections.Generic.IList<SyntaxNode> Items
      {
        get { return node.Children; }
      }
    }

    extension(ParseTree.Parameter parameter)
    {
      /// <summary>The names the parameter declaration declares ("a, b: T"), in order.</summary>
      public System.Collections.Generic.List<QualifiedName> Names
      {
        get
        {
          System.Collections.Generic.List<QualifiedName> names = new System.Collections.Generic.List<QualifiedName>();
          foreach (SyntaxNode child in parameter.Children)
            if (child is QualifiedName) names.Add((QualifiedName)child);
          return names;
        }
      }
    }

    extension(Statement statement)
    {
      /// <summary>What an assignment assigns to (Left).</summary>
      public ParseNode Target
      {
        get { return statement.Left; }
      }
    }
  }
}

namespace BranoMex.Prirara.CodeModel.Queries
{
  using CoreModel;

  /// <summary>
  /// What a query expression evaluates to: a value of its result type, with the range its last
  /// clause left (a foreach over it names the range's identifier when the query did not).
  /// </summary>
  public class QueryValue : CodeCompletion.TypedValue
  {
    public QueryValue(TypeReference resultType) : base(resultType)
    {
    }

    public QueryRange Range { get; set; }

    /// <summary>The query's result type (Type).</summary>
    public TypeReference ResultType
    {
      get { return Type; }
    }
  }
}

namespace CoreModel
{
  public static partial class SymbolHelper
  {
    /// <summary>
    /// Whether a member declared with a level is seen at the required one: externally (outside
    /// its assembly, as a descendant sees it: public and protected members), within the assembly
    /// (every member but a private one), or else at that level exactly.
    /// </summary>
    public static bool IsVisible(AccessLevel level, AccessLevel required)
    {
      switch (required)
      {
        case AccessLevel.ExternallyVisible:
          return level == AccessLevel.Public || level == AccessLevel.Protected || level == AccessLevel.AssemblyOrProtected;
        case AccessLevel.AssemblyVisible:
          return level != AccessLevel.Private && level != AccessLevel.None;
        default:
          return level == required;
      }
    }
  }
}
