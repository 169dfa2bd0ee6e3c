// A type named as a value (a class reference) and what it was named in.
global using TypeReferenceValue = CoreModel.ClassReference;
global using ValueSource = CoreModel.SymbolOwner;
// What the locals of a request are collected as (the context's Locals hold elements of several kinds).
global using LocalSymbol = System.Object;
// What a node resolved to, as GetSymbolInfo tells it apart: a value that could not be evaluated
// (an ErrorValue), or any other value (its Info gives its kind).
global using UnresolvedResult = CodeCompletion.ErrorValue;
global using SymbolResult = CoreModel.ExpressionNode;

namespace CodeCompletion
{
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

  /// <summary>Whether the type list is built for an attribute (䎡: only the document's own types, no keywords).</summary>
  internal enum TypeListMode
  {
    None,
    䎡,
  }

  /// <summary>
  /// An anonymous method met while an expression is evaluated: its node (Node) and, once it has been
  /// matched against a delegate (ResolveAnonymousMethod), the type its body gives (BodyType).
  /// </summary>
  public class AnonymousMethodResult : ExpressionNode
  {
    public AnonymousMethodResult(AnonymousMethodExpression node)
    {
      Node = node;
    }

    public AnonymousMethodExpression Node { get; private set; }

    public TypeReference BodyType { get; set; }

    public override ValueKind ValueKind
    {
      get { return ValueKind.tyAnonymousMethod; }
    }
  }

  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// Opens (open) or closes the scope of a nested body's locals: the node the locals added to
    /// context.Locals belong to while the body is resolved.
    /// </summary>
    internal void SetScope(SymbolContext context, SyntaxNode node, bool open)
    {
      if (open)
      {
        context.Scopes.Add(node);
        return;
      }
      if (context.Scopes.Count > 0) context.Scopes.RemoveAt(context.Scopes.Count - 1);
    }

    /// <summary>
    /// What an expression node evaluates to: an anonymous method gives its value (typed once it is
    /// matched against a delegate), a binary expression the result of its operator on its two
    /// operands, an expression wrapping one expression that expression's value; any other node is
    /// read segment by segment from its first child (ProcessSyntaxNode), each segment applied to
    /// the value of the ones before, until a segment fails or none is left.
    /// </summary>
    internal ExpressionNode EvaluateExpression(SymbolContext context, SyntaxNode node)
    {
      if (node == null) return null;
      AnonymousMethodExpression anonymousMethod = node as AnonymousMethodExpression;
      if (anonymousMethod != null) return new AnonymousMethodResult(anonymousMethod);
      ParseTree.BinaryExpression binary = node as ParseTree.BinaryExpression;
      if (binary != null)
      {
        ExpressionNode left = EvaluateExpression(context, binary.Left);
        if (left == null || left.ValueKind == ValueKind.Error) return left;
        ExpressionNode right = EvaluateExpression(context, binary.Right);
        if (right == null || right.ValueKind == ValueKind.Error) return right;
        return GetBinaryOperatorResult(context, left, right, binary.OperatorKind);
      }
      ParseNode expression = node as ParseNode;
      if (expression == null) return null;
      if (expression.NodeType == MessageCode.Value129 && expression.ChildCount == 1 && expression[0] is ParseNode)
        return EvaluateExpression(context, expression[0]);
      ExpressionNode result = null;
      SyntaxNode segment = expression.GetFirstChild();
      while (segment != null)
      {
        // A literal starts a chain with a value of its type; the "." between two names is
        // stepped over (the next name is applied to the value so far).
        if (result == null && (segment is ParseTree.LiteralNode || segment is ParseTree.StringNode))
        {
          result = LiteralValue((ParseTree.TokenNode)segment);
          if (result == null) break;
          segment = segment.NextSibling(true);
          continue;
        }
        if (result != null && segment.NodeType == MessageCode.MemberAccess)
        {
          segment = segment.NextSibling(true);
          continue;
        }
        SyntaxNode before = segment;
        result = ProcessSyntaxNode(context, expression, result, ref segment);
        if (result == null || result.ValueKind == ValueKind.Error || segment == before) break;
      }
      return result;
    }

    /// <summary>A literal's value: one of the type its token writes (integer, real, character, string, boolean); null for nil or an unknown type.</summary>
    internal ExpressionNode LiteralValue(ParseTree.TokenNode literal)
    {
      if (literal.Token == null) return null;
      string typeName;
      switch (literal.Token.Kind)
      {
        case Tokens.TokenKind.IntegerLiteral:
        case Tokens.TokenKind.HexLiteral:
          typeName = "SYSTEM.INT32";
          break;
        case Tokens.TokenKind.FloatLiteral:
          typeName = "SYSTEM.DOUBLE";
          break;
        case Tokens.TokenKind.CharLiteral:
        case Tokens.TokenKind.CharCode:
          typeName = "SYSTEM.CHAR";
          break;
        case Tokens.TokenKind.StringLiteral:
          typeName = "SYSTEM.STRING";
          break;
        case Tokens.TokenKind.True:
        case Tokens.TokenKind.False:
          typeName = "SYSTEM.BOOLEAN";
          break;
        default:
          return null;
      }
      TypeReference type = FindType(typeName);
      return type != null ? new TypedValue(type) : null;
    }

    /// <summary>
    /// The type an anonymous method's body gives, seen from the delegate it is assigned to: the
    /// type of the first "exit value" or "Result := value" in it, evaluated where the body is.
    /// </summary>
    internal TypeReference GetBodyResultType(SymbolContext context, SyntaxNode body, TypeReference delegateType)
    {
      if (body == null) return null;
      foreach (SyntaxNode child in body.Children)
      {
        ParseNode value = null;
        if (child.Token != null && child.Token.Kind == Tokens.TokenKind.Exit)
          value = child.NextSibling(true) as ParseNode;
        else if (child.Token != null && child.Token.Kind == Tokens.TokenKind.Result && child.NextSibling(true) != null
          && child.NextSibling(true).Token != null && child.NextSibling(true).Token.Kind == Tokens.TokenKind.Assign)
          value = child.NextSibling(true).NextSibling(true) as ParseNode;
        if (value != null)
        {
          ExpressionNode result = EvaluateExpression(context, value);
          if (result != null && result.ValueKind != ValueKind.Error)
            return InstantiateGenerics(delegateType, GetArgumentType((DisplayContext)null, result));
        }
        TypeReference nested = GetBodyResultType(context, child, delegateType);
        if (nested != null) return nested;
      }
      return null;
    }

    /// <summary>
    /// A request made to evaluate one node outside a completion (a declaration's value): the
    /// document, scope and member it is read in, with the node as the cursor's link.
    /// </summary>
    internal SymbolContext NewEvaluationContext(CodeDocument document, TypeReference scope, MethodSymbol member, SyntaxNode node)
    {
      SymbolContext context = new SymbolContext();
      context.Document = document;
      context.Scope = scope;
      context.Member = member as ICodeElement;
      context.Provider = this;
      if (node != null) context.FirstLink = new ChainLink(node);
      return context;
    }

    /// <summary>
    /// What a declaration's value (a constant's initializer) evaluates to where it is declared,
    /// with the constants it names standing for their values.
    /// </summary>
    internal ExpressionNode ResolveValue(ICodeElement member, CodeDocument document, TypeReference scope, ParseNode value)
    {
      if (value == null) return null;
      EnterLock();
      try
      {
        SymbolContext context = NewEvaluationContext(document, scope, member as MethodSymbol, value);
        context.EvaluateConstants = true;
        return EvaluateExpression(context, value);
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// The constant a parameter's default names (a declared constant or enum value), evaluated
    /// in the context given (its scope and uses) within the document; null when it names none.
    /// </summary>
    internal IConstant EvaluateConstant(SymbolContext context, CodeDocument document, TypeReference scope, ParseNode value)
    {
      if (value == null) return null;
      context.Document = document;
      context.Scope = scope;
      context.Provider = this;
      if (context.FirstLink == null) context.FirstLink = new ChainLink(value);
      EnterLock();
      try
      {
        ExpressionNode result = EvaluateExpression(context, value);
        IConstant constant = result as IConstant;
        return constant ?? context.ResultContext as IConstant;
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>The attribute type a member's attributes are asked for (HasAttributeValue); none until the host sets it.</summary>
    public TypeReference TargetAttribute { get; set; }

    /// <summary>Resolves attribute sections into the set (AddAssemblyAttributes: each attribute's type and its arguments' types).</summary>
    internal void ResolveAttributes(CodeDocument document, AttributeSectionCollection sections, AttributeSet attributes)
    {
      if (sections == null || attributes == null) return;
      AddAssemblyAttributes(document, sections, attributes);
    }

    /// <summary>
    /// Completion right after an operator token: what an operand can be (the names and types in
    /// scope), besides the expression's own items.
    /// </summary>
    internal bool CompleteAfterOperator(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      items.NonExclusive = true;
      return CollectCompletions(context, "", items);
    }
  }

  public static class EvaluationNames
  {
    extension(AnonymousMethodExpression node)
    {
      /// <summary>The names the anonymous method's parameters declare, in order.</summary>
      public List<QualifiedName> ParameterNames
      {
        get
        {
          List<QualifiedName> result = new List<QualifiedName>();
          if (node.Variables == null) return result;
          foreach (SyntaxNode parameter in node.Variables.Children)
          {
            if (!(parameter is ParseTree.Parameter)) continue;
            foreach (SyntaxNode name in parameter.Children)
              if (name is QualifiedName) result.Add((QualifiedName)name);
          }
          return result;
        }
      }
    }

    extension(ConstantValue)
    {
      /// <summary>An operator's spelling in messages (ConstantValue.OperatorSymbol of its kind).</summary>
      public static string BinaryOperatorSymbol(ParseTree.BinaryOperator op)
      {
        return ConstantValue.OperatorSymbol((OperatorKind)op);
      }
    }

    extension(MemberEntry entry)
    {
      /// <summary>The entry's kind with its static flag (a static property is Static_Property).</summary>
      public MemberKindWithStatic KindWithStatic
      {
        get
        {
          switch (entry.Kind)
          {
            case MemberEntryKind.Field: return entry.IsStatic ? MemberKindWithStatic.Static_Field : MemberKindWithStatic.Field;
            case MemberEntryKind.Property: return entry.IsStatic ? MemberKindWithStatic.Static_Property : MemberKindWithStatic.Property;
            case MemberEntryKind.Event: return entry.IsStatic ? MemberKindWithStatic.Static_Event : MemberKindWithStatic.Event;
            case MemberEntryKind.Constructor: return MemberKindWithStatic.Constructor;
            case MemberEntryKind.Method: return entry.IsStatic ? MemberKindWithStatic.Static_Method : MemberKindWithStatic.Method;
            default: return MemberKindWithStatic.None;
          }
        }
      }
    }

    extension(ExpressionNode value)
    {
      /// <summary>What the value is, as a symbol lookup reports it (its kind).</summary>
      public SymbolInfo Info
      {
        get
        {
          SymbolInfo info = new SymbolInfo();
          info.Kind = value.ValueKind;
          return info;
        }
      }
    }

    extension(ClassReference value)
    {
      /// <summary>The type the value names (ReferencedType).</summary>
      public TypeReference Type
      {
        get { return value.ReferencedType; }
      }
    }

    extension(BranoMex.Prirara.CodeModel.XmlMemberDoc entry)
    {
      /// <summary>The entry's summary with its references made readable (Summary); every caller asks for that form (false).</summary>
      public string GetSummary(bool raw)
      {
        return entry.Summary;
      }
    }

    extension(QualifiedName name)
    {
      /// <summary>The name as written (GetString(false)).</summary>
      public string sb
      {
        get { return name.GetString(false); }
      }
    }
  }
}

namespace CoreModel
{
  /// <summary>The resolved attributes of a member: each applied attribute's type, node and arguments.</summary>
  public class AttributeSet : AssemblyModel.CodeAttributeCollection
  {
    /// <summary>The first attribute of the type (or one derived from it); null when none.</summary>
    public AssemblyModel.CodeMemberAttribute Find(TypeReference attributeType)
    {
      foreach (AssemblyModel.CodeMemberAttribute attribute in this)
        if (attribute.AttributeType != null && (attribute.AttributeType == attributeType || attribute.AttributeType.IsCompatibleWith(attributeType, null)))
          return attribute;
      return null;
    }
  }

  /// <summary>What a member entry is, with static members told apart (MemberEntry's kind and static flag).</summary>
  public enum MemberKindWithStatic
  {
    None,
    Method,
    Static_Method,
    Constructor,
    Field,
    Static_Field,
    Property,
    Static_Property,
    Event,
    Static_Event,
  }
}
