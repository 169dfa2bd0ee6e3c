namespace ParseTree
{
  using System.Collections.Generic;

  /// <summary>
  /// Nodes gathered for a caller (attribute sections, matching keywords), kept apart from the
  /// children of the tree. The parent, when given, is the node the list belongs to.
  /// </summary>
  public class NodeList : List<SyntaxNode>
  {
    private SyntaxNode fParent;

    public NodeList()
    {
    }

    public NodeList(SyntaxNode parent)
    {
      fParent = parent;
    }

    public SyntaxNode Parent
    {
      get { return fParent; }
    }
  }
}
