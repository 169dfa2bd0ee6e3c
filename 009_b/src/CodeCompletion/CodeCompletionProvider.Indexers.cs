// The index brackets after a name ("[i, j]") are ParseTree.ArrayBounds nodes, as the designator and
// member-access parsers make them; the provider names them IndexerArgumentsNode.
global using IndexerArgumentsNode = ParseTree.ArrayBounds;

namespace CodeCompletion
{
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

  public static class IndexerArgumentsNames
  {
    extension(ArrayBounds node)
    {
      /// <summary>The index expressions between the brackets, one a dimension, without the brackets, commas, spaces and comments.</summary>
      public IList<SyntaxNode> Items
      {
        get
        {
          List<SyntaxNode> result = new List<SyntaxNode>();
          foreach (SyntaxNode child in node.Children)
            if (child.IsCodeNode && !(child is BracketNode) && !(child is CommaNode)) result.Add(child);
          return result;
        }
      }
    }
  }

  public partial class CodeCompletionProvider
  {
    /// <summary>The value of an argument's expression (ResolveExpressionType: an anonymous method typed from the expected delegate).</summary>
    internal ExpressionNode GetValueFromNode(SymbolContext context, ParseNode node)
    {
      return ResolveExpressionType(context, node);
    }

    /// <summary>IEnumerable`1 (FIEnumerableOfTypeDef): a for-in loop's variable takes its argument.</summary>
    internal TypeReference GenericEnumerableType
    {
      get { return FIEnumerableOfTypeDef; }
    }

    /// <summary>The instance of a generic type (such as IEnumerable`1) that a type or one of its ancestors implements (FindGenericInstance).</summary>
    internal TypeReference FindGenericImplementation(TypeReference genericType, TypeReference type)
    {
      return FindGenericInstance(genericType, type);
    }

    /// <summary>A query method's result type as seen from its source type and generic arguments (InstantiateGenerics).</summary>
    internal TypeReference SubstituteGenericType(TypeReference type, IList<TypeReference> genericArguments, TypeReference resultType)
    {
      return InstantiateGenerics(type, genericArguments, resultType);
    }

    /// <summary>The type name typed at a node, which completion narrows the list by (GetQualifiedName, as GetNodeName).</summary>
    internal string GetTypeName(SymbolContext context, SyntaxNode node)
    {
      return GetQualifiedName(context, node);
    }
  }
}
