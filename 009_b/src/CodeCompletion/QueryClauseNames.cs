// The Finish handlers' completion of a "group" query clause names it GroupClauseNode: it is the parsed
// ParseTree.GroupByClause ("group E by K" or "group by K select E").
global using GroupClauseNode = ParseTree.GroupByClause;
// A property declaration node (NodeType PropertyDeclaration; its type is FieldNode's Type).
global using PropertyNode = ParseTree.PropertyDeclaration;

namespace CodeCompletion
{
  using ParseTree;

  public static class QueryClauseNames
  {
    extension(MethodDeclaration method)
    {
      /// <summary>The method's body (Body: the declaration list its begin block is parsed into).</summary>
      public DeclarationList Declarations { get { return method.Body; } }
    }

    extension(GroupByClause clause)
    {
      /// <summary>Whether the clause is the element-first form "group E by K" (IsElementFirst).</summary>
      public bool IsGroupBy { get { return clause.IsElementFirst; } }

      /// <summary>The grouped element before "by" in the element-first form (Element).</summary>
      public ParseNode GroupExpression { get { return clause.Element; } }
    }
  }
}
