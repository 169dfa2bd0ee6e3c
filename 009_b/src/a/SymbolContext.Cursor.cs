namespace a
{
  using b;
  using ڄ;

  public partial class SymbolContext
  {
    /// <summary>The cursor's position as the caller gave it (Position).</summary>
    public b.SourcePosition CursorPosition
    {
      get { return Position; }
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
