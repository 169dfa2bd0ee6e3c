// The code model's names for the member kinds its descriptions (ParseTree.MemberInfo) test: a constant
// is the compiler's ConstantSymbol; a member with its own documentation comment is a SourceMember.
global using CodeConstant = CoreModel.ConstantSymbol;
global using DocumentedEntity = CodeCompletion.SourceMember;
// An item of a var/using/with statement is a variable declaration.
global using StatementItem = ParseTree.VariableDeclaration;

namespace CodeCompletion
{
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

  public partial class CodeCompletionProvider
  {
    /// <summary>The XML documentation (DocCache), as the member hints name it.</summary>
    public static BranoMex.Prirara.CodeModel.XmlDocCache Documentation
    {
      get { return DocCache; }
    }

    /// <summary>The XML documentation (DocCache), as the member descriptions name it.</summary>
    public static BranoMex.Prirara.CodeModel.XmlDocCache XmlDocumentation
    {
      get { return DocCache; }
    }

    /// <summary>
    /// The description of a type's completion entry (ParseTree.TyperefMessage): the type's name and, when
    /// the XML documentation has one, its summary (T: id, as GetMethodDocId makes M: ids). A
    /// namespace entry (no value) has none.
    /// </summary>
    internal string GetMessage(object value)
    {
      TypeReference type = value as TypeReference;
      if (type == null)
        return string.Empty;
      string description = GetTypeName(type);
      string summary = DocCache.GetSummary("T:" + KeywordRegistry.GetNamespaceQualifiedName(type));
      if (!string.IsNullOrEmpty(summary))
        description = description + "\r\n" + summary;
      return description;
    }

    /// <summary>The value an expression node evaluates to (ResolveExpressionType), as an anonymous class's member reads it.</summary>
    internal ExpressionNode InferExpressionType(SymbolContext context, ParseNode node)
    {
      return ResolveExpressionType(context, node);
    }

    /// <summary>A value's type (GetArgumentType).</summary>
    internal TypeReference GetExpressionType(DisplayContext context, ExpressionNode value)
    {
      return GetArgumentType(context, value);
    }

    /// <summary>
    /// A generic method's arguments inferred from a parameter's type met by an argument's type
    /// (IsCompatibleWith fills in the ones it meets): how a method called in extension style on
    /// contextType gets its type arguments for display.
    /// </summary>
    internal bool InferGenericArguments(TypeReference parameterType, TypeReference argumentType, TypeReference[] arguments)
    {
      return IsCompatibleWith(parameterType, argumentType, arguments);
    }

    /// <summary>System.Type (set up as FTypeTypeDef).</summary>
    internal TypeReference SystemType
    {
      get { return FTypeTypeDef; }
    }

    /// <summary>
    /// A member's type as seen from contextType (a generic instance's arguments put in for its
    /// parameters): OverloadResolver.InstantiateGenerics under the name the member descriptions
    /// (ParseTree.MemberInfo) use.
    /// </summary>
    internal TypeReference ResolveType(TypeReference contextType, TypeReference type)
    {
      return InstantiateGenerics(contextType, type);
    }

    /// <summary>
    /// As ResolveType(contextType, type), with a generic method's inferred arguments put in for
    /// its own parameters.
    /// </summary>
    internal TypeReference ResolveType(TypeReference contextType, IList<TypeReference> methodArguments, TypeReference type)
    {
      return InstantiateGenerics(contextType, methodArguments, type);
    }

    /// <summary>
    /// The type a type node names with no member, scope or document to look in (FindType's
    /// defaults): what a parameter's resolved key is made from.
    /// </summary>
    internal TypeReference ResolveType(IReturnReference node)
    {
      return ResolveType(default(Member), default(TypeReference), default(CodeDocument), node);
    }
  }
}

namespace CodeCompletion
{
  public static class SourceMemberNames
  {
    extension(SourceMember member)
    {
      /// <summary>The documentation comment at the declaration (DocText), as the member descriptions read it.</summary>
      public string DocComment { get { return member.DocText; } }
    }
  }
}
