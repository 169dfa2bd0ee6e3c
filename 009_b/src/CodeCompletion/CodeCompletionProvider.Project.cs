namespace CodeCompletion
{
  using System.Reflection;
  using ParseTree;
  using CoreModel;

  // The provider as the Visual Studio integration (012) holds a project's code model: its files,
  // references and framework folder, under the names the project code reads.
  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// The key a member is navigated to by among its overloads: its parameter types' full names,
    /// comma-separated, in parentheses ("(System.String,Int32)"); GetSignature gives the same key, so
    /// the project the member is declared in finds the overload GetSymbolName named.
    /// </summary>
    public string GetSymbolName(MethodSymbol method)
    {
      if (method == null) return "";
      var key = new System.Text.StringBuilder("(");
      for (int i = 0; i < method.ParameterCount; i++)
      {
        if (i > 0) key.Append(',');
        TypeReference type = method.GetParameter(i).Type;
        key.Append(type == null ? "?" : type.FullName);
      }
      return key.Append(')').ToString();
    }

    /// <summary>A method's overload key (GetSymbolName).</summary>
    public string GetSignature(MethodSymbol method)
    {
      return GetSymbolName(method);
    }

    /// <summary>The resolver's context at a node of the document (GetContext), under the name the editor's keyword states use.</summary>
    public SymbolContext GetCodeModel(CodeDocument document, SyntaxNode node, bool ignoreInvalid, bool skipToParent)
    {
      return GetContext(document, node, ignoreInvalid, skipToParent);
    }

    /// <summary>The type a type node names in the context: resolved in the context's member and type (ResolveTypeReference); hint is not read.</summary>
    public TypeReference Resolve(SymbolContext context, IReturnReference node, object hint)
    {
      if (context == null || node == null) return null;
      return ResolveTypeReference(context.Member as MethodSymbol, context.Scope, context.Document, node);
    }

    /// <summary>Adds a type's members, as seen from the context's type, to items (AddMembers); staticOnly lists only the static ones (an enum's values).</summary>
    public void GetMembersOf(SymbolContext context, TypeReference type, bool staticOnly, BranoMex.Prirara.CodeModel.IDEListItemCollection items, bool sorted)
    {
      if (context == null || type == null) return;
      AddMembers(context, type, context.Scope, staticOnly, items, sorted);
    }

    /// <summary>A type's name as it is written at the context (FormatContextTypeName: shortened by the uses in force there).</summary>
    public string FindOriginalText(SymbolContext context, TypeReference type)
    {
      return FormatContextTypeName(context, type);
    }

    /// <summary>The project's documents by path (ChildScopes).</summary>
    public ScopeDictionary Files
    {
      get { return ChildScopes; }
    }

    /// <summary>The project's documents by path (ChildScopes), as the open documents look theirs up.</summary>
    public ScopeDictionary Items
    {
      get { return ChildScopes; }
    }

    /// <summary>Adds a source file as a document (AddDocument), reading and parsing it when load is set.</summary>
    public CodeDocument CreateItem(string fileName, bool load)
    {
      return AddDocument(fileName, load);
    }

    /// <summary>Adds a source file as a document (AddDocument), reading and parsing it when updateCode is set.</summary>
    public CodeDocument AddFile(string fileName, bool updateCode)
    {
      return AddDocument(fileName, updateCode);
    }

    /// <summary>
    /// References an assembly (LoadAssembly): an external one shows only its exported types.
    /// The assembly's name, or null when it does not load.
    /// </summary>
    public AssemblyName AddReference(string fileName, bool external)
    {
      return LoadAssembly(fileName, external);
    }


    /// <summary>Whether the project's code model is complete: every document has been parsed once (AllDocumentsLoaded).</summary>
    public bool Initialized
    {
      get { return AllDocumentsLoaded(); }
    }

    /// <summary>The folder of the framework's assemblies (CurrentPath).</summary>
    public string FrameworkFolder
    {
      get { return CurrentPath; }
      set { CurrentPath = value; }
    }

    /// <summary>The Mono framework folder (GetMonoFrameworkDirectory), on any platform.</summary>
    public static string XPlatFrameworkDir()
    {
      return GetMonoFrameworkDirectory();
    }

    /// <summary>The Mono root folder (GetMonoRootDirectory), on any platform.</summary>
    public static string XPlatMonoDir()
    {
      return GetMonoRootDirectory();
    }

    /// <summary>The documentation summary of a property (GetDocSummary); empty for one the code model does not hold.</summary>
    public static string GetDocumentation(IProperty property)
    {
      return property is IPropertyElement ? GetDocSummary((IPropertyElement)property) : "";
    }

    /// <summary>The documentation summary of an event (GetDocSummary); empty for one the code model does not hold.</summary>
    public static string GetDocumentation(IEvent member)
    {
      return member is IEventSymbol ? GetDocSummary((IEventSymbol)member) : "";
    }

    /// <summary>The documentation summary of a field: a source field's own text; empty for a compiler's field, which keeps none.</summary>
    public static string GetDocumentation(FieldSymbol field)
    {
      return field is SourceMember ? ((SourceMember)field).DocText : "";
    }
  }
}
