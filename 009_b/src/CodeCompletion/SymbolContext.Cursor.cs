namespace CodeCompletion
{
  using ParseTree;
  using CoreModel;

  public partial class SymbolContext
  {
    /// <summary>The cursor's position as the caller gave it (Position).</summary>
    public ParseTree.SourcePosition CursorPosition
    {
      get { return Position; }
    }
  }

  public partial class ChainLink
  {
    /// <summary>The node's kind (NodeType), as the walk out of an expression reads it.</summary>
    public MessageCode Code
    {
      get { return NodeType; }
    }

    /// <summary>The outer node's kind (ParentNodeType).</summary>
    public MessageCode OuterCode
    {
      get { return ParentNodeType; }
    }
  }

  public static class ProviderJoinNames
  {
    extension(BranoMex.Prirara.CodeModel.XmlDocCache cache)
    {
      /// <summary>Loads the XML documentation file beside an assembly (PreloadDocs: read once, again when it changed).</summary>
      public void LoadFile(string path)
      {
        cache.PreloadDocs(path);
      }
    }

    extension(ResolutionContext context)
    {
      /// <summary>The resolver the scope resolves with (Resolver: the completion provider).</summary>
      public OverloadResolver Provider { get { return context.Resolver; } }

      /// <summary>The display context an argument's type is taken in (ContextReference).</summary>
      public DisplayContext TypeContext { get { return context.ContextReference; } }
    }

    extension(CustomAttributeCollection hints)
    {
      /// <summary>The node the parameter hints are for (Node).</summary>
      public SyntaxNode TargetNode { get { return hints.Node; } set { hints.Node = value; } }

      /// <summary>Where the hinted call starts (Position).</summary>
      public ParseTree.SourcePosition StartPoint { get { return hints.Position; } set { hints.Position = value; } }
    }

    extension(BranoMex.Prirara.TokenWrapper.TokenItem token)
    {
      /// <summary>Where the token starts, as a leaf node gives its start point (StartLine, StartColumn).</summary>
      public ParseTree.SourcePosition GetStartPoint()
      {
        ParseTree.SourcePosition result = new ParseTree.SourcePosition();
        result.Line = token.StartLine;
        result.Column = token.StartColumn;
        return result;
      }
    }

    extension(TypeReference type)
    {
      /// <summary>The type's generic parameter at the index (GetGenericParameter).</summary>
      public GenericParameterSymbol GetTypeParameter(int index)
      {
        return type.GetGenericParameter(index);
      }
    }
  }
}
