namespace CodeCompletion
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using AssemblyModel;
  using ParseTree;
  using CoreModel;

  // The provider's state its methods read and set that its first files do not declare (some
  // under the obfuscated names the callers use).
  public partial class CodeCompletionProvider
  {
    // Documents, units and types.
    // The type registry by upper-case full name (the resolver's typesByName): the loaded
    // assemblies' types and the documents' source types, which completion lists.
    internal Dictionary<string, TypeReference> GlobalTypes { get { return typesByName; } }
    private List<TypeReference> pendingTypes;                        // types collected from documents, waiting for their outer type
    private List<TypeReference> keptSourceTypes = new List<TypeReference>();   // source types kept across an assembly rebuild
    private List<TypeReference> 㿱 = new List<TypeReference>();
    private List<TypeReference> knownTypes;
    private Dictionary<string, TypeReference> symbolCache;
    private TypeReference callingConventionType;                              // the CALLINGCONVENTION enum symbol
    private Hashtable typeTable;

    // The project's extension methods, which every document sees (GlobalScope).
    private SymbolTable globalScope = new SymbolTable();

    // Referenced assemblies, by path.
    private BranoMex.Prirara.CodeModel.AssemblyReferenceDictionary assemblyReferences = new BranoMex.Prirara.CodeModel.AssemblyReferenceDictionary();

    // Recently chosen names per scope, and when expired scopes were last dropped.
    private Dictionary<string, RecentItems> recentItems = new Dictionary<string, RecentItems>();
    private DateTime lastRecentCleanup;

    // The context overload resolution runs in (the request is put in it before each match).
    private CompletionMatchContext resolutionContext;

    // Settings and flags.
    private StringCollection conditionalDefines = new StringCollection();
    private StringCollection searchPaths;
    private bool allLoaded;
    private bool initialized;
    private bool isModified;
    private bool allowUnsafe;
    private bool cirrusReferenced;
    private bool rebuildDue;
    private bool checkXmlDocOnLoad;                                       // load the XML documentation beside each assembly
    private bool isLoading;
    private string languageName;
    private ResolutionContext typeContext;
    private TokenList parser;
    private List<string> keywords;
    private List<string> directives;

    /// <summary>The source types by full name (GlobalTypes), where the name lookup (FindTypeByName) looks first.</summary>
    internal Dictionary<string, TypeReference> TypeCache
    {
      get { return GlobalTypes; }
    }

    /// <summary>
    /// The expression tree type (Expression`1): a lambda passed for it is checked against the
    /// delegate it wraps.
    /// </summary>
    internal TypeReference ExpressionType
    {
      get { return FExpressionOfTypeDef; }
    }

    /// <summary>The same as ExpressionType.</summary>
    internal TypeReference TargetType
    {
      get { return FExpressionOfTypeDef; }
    }

    private CompletionMatchContext MatchContext
    {
      get
      {
        if (resolutionContext == null) resolutionContext = new CompletionMatchContext(this);
        return resolutionContext;
      }
    }
  }
}
