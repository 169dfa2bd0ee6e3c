/*
 * Registers .pas source documents with a code-completion provider, exposes its settings, turns
 * type references into display names and XML documentation IDs, and builds completion list items.
 * The second namespace holds one process-wide XML documentation cache. XmlDocCache maps a
 * documentation file path to an XmlMemberDocumentation, which loads an index of that file on a
 * work-queue thread and parses member entries into XmlMemberDoc objects only when first looked up.
 * A lookup through the cache tries each loaded file in dictionary order and returns the first hit.
 * The cache locks its dictionary and each file locks itself, in that order. XmlMemberDoc rewrites
 * see and seealso references in a summary to plain text when the summary is read.
 */
namespace CodeCompletion {
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.IO;
  using System.Text;
  using ParseTree;
  using BranoMex.Prirara.Compiler;
  using BranoMex.Prirara.CodeModel;

  public partial class CodeCompletionProvider : OverloadResolver {
    /// <summary>
    /// Only names whose extension is .pas, in any case, get a CodeDocument; any other name returns
    /// null and registers nothing. Registering under the file name replaces an earlier document
    /// with the same key in ChildScopes.
    /// </summary>
    public CodeDocument AddDocument(String aFileName, Boolean aLoad) {
      var l_ext = Path.GetExtension(aFileName);
      CodeDocument l_doc = null;
      if (l_ext.Length != 0 && String.Compare(l_ext, ".pas", StringComparison.InvariantCultureIgnoreCase) == 0) {
        l_doc = new CodeDocument(this, aFileName);
        ChildScopes[aFileName] = l_doc;
        if (aLoad)
          l_doc.ReadSource(1000);
      }
      return l_doc;
    }

    /// <summary>
    /// Calls ReadSource on every registered document, whereas SetConditionalDefines only asks each
    /// one to schedule a load.
    /// </summary>
    public void ReloadAllUnits() {
      foreach (CodeDocument l_doc in childScopes.Values)
        l_doc.ReadSource(1000);
    }

    /// <summary>
    /// Replaces the whole define list, and null leaves it empty. Split keeps empty entries, so
    /// "DEBUG;;TRACE" yields three items, one of them empty. Every registered document is then
    /// asked to schedule a load under the new defines.
    /// </summary>
    public void SetConditionalDefines(String aDefines) {
      conditionalDefines.Clear();
      if (aDefines != null)
        conditionalDefines.AddRange(aDefines.Split(new char[] { ';' }));

      foreach (CodeDocument l_doc in childScopes.Values)
        l_doc.ScheduleLoad(1000);
    }

    public Loading.AssemblyLoader Settings {
      get { return assemblyLoader; }
    }

    public Boolean Enabled {
      get { return enabled; }
      // The setter goes through SetEnabled rather than assigning the field directly.
      set { SetEnabled(value); }
    }

    public static XmlDocCache DocCache {
      get { return docCache; }
    }

    public AssemblyReferenceDictionary AssemblyReferences {
      get { return assemblyReferences; }
    }

    public Boolean AllowUnsafe {
      get { return allowUnsafe; }
      set { allowUnsafe = value; }
    }

    public Boolean AllowUnqualified {
      get { return allowUnqualified; }
      set { allowUnqualified = value; }
    }

    public SymbolTable GlobalScope {
      get { return globalScope; }
    }

    public StringCollection ConditionalDefines {
      get { return conditionalDefines; }
    }

    public String CurrentPath {
      get { return currentPath; }
      // The setter goes through SetCurrentPath; CurrentFolder has no setter here.
      set { SetCurrentPath(value); }
    }

    public ScopeDictionary ChildScopes {
      get { return childScopes; }
    }

    public String OutputName {
      get { return outputName; }
      set { outputName = value; }
    }

    public Boolean IgnoreCase {
      get { return ignoreCase; }
      set { ignoreCase = value; }
    }

    public Boolean AllowNested {
      get { return allowNested; }
      set { allowNested = value; }
    }

    public String CurrentFolder {
      get { return currentFolder; }
    }

    public Boolean HasErrors {
      // Computed by CheckHasErrors on each read and not stored.
      get { return CheckHasErrors(); }
    }

    public Boolean IsModified {
      get { return isModified; }
      set { isModified = value; }
    }

    private void CheckType(TypeReference aType) {
      if (aType == null)
        throw new Exception();
    }

    /// <summary>
    /// If a type with this full name is already registered, nothing happens, so the first
    /// registration of a name wins. Otherwise a link definition marked as an alias and pointing at
    /// aLinkType is registered.
    /// </summary>
    private void AddTypeAlias(String aName, String aFullName, TypeReference aLinkType) {
      if (typesByName.ContainsKey(aFullName))
        return;

      var l_link = new TypeLinkDefinition(null, this);
      l_link.LinkTypeNo = aLinkType;
      l_link.SetNames(aName, aFullName);
      l_link.IsAlias = true;
      RegisterType(l_link);
    }

    /// <summary>
    /// Returns "" for null or empty input. Otherwise ParseDocumentation wraps the fragment in a
    /// root element, and the summary, with see references already rewritten by the Summary getter,
    /// is returned trimmed.
    /// </summary>
    private String GetSummaryText(String aXml) {
      if (String.IsNullOrEmpty(aXml))
        return "";

      XmlMemberDoc l_doc = XmlMemberDocumentation.ParseDocumentation(aXml);
      return l_doc.Summary.Trim();
    }

    /// <summary>
    /// Builds the display name recursively, and the order of checks decides the result: wrapper
    /// kinds first, then generic instances, unmanaged pointers, arrays, by-ref types, nested types
    /// and finally the plain name.
    /// </summary>
    private String GetTypeName(TypeReference aType, Boolean aWithGenericParams = true) {
      if (aType == null)
        return "<unknown type>";
      if (aType is SequenceType)
        return "sequence of " + GetTypeName(((SequenceType)aType).ElementType);
      if (aType is NullableType)
        return "nullable " + GetTypeName(((NullableType)aType).ElementType);
      if (aType is FutureType)
        return "future " + GetTypeName(((FutureType)aType).ElementType);
      if (aType is UnspecifiedType)
        return "<untyped var>";
      // A compiler directive renders as its Name, unchanged.
      if (aType is CompilerDirective)
        return aType.Name;

      String l_result;
      var l_generic = aType as GenericInstance;
      if (l_generic != null) {
        // Passing false keeps the definition's own parameter names out, so only the instance's
        // arguments appear. For a definition named List`1 and an argument rendered as X, the
        // result is List<X>, with commas and no spaces between arguments.
        l_result = GetTypeName(l_generic.GenericType, false) + "<";
        for (var i = 0; i < l_generic.TypeArguments.Count; i++) {
          if (i != 0)
            l_result += ",";
          l_result += GetTypeName(l_generic.TypeArguments[i]);
        }
        l_result += ">";
        return l_result;
      }

      // Unmanaged pointers and by-ref types both render with a leading ^, so the two cannot be
      // told apart in the output.
      if (aType.IsUnmanagedPtr)
        return "^" + GetTypeName(aType.SubType);

      if (aType.IsArray) {
        // Each dimension shows its low..high bounds. Low bounds [0,1] with high bounds [9,5] give
        // T[0..9, 1..5]. A dimension with no matching high bound shows as 0.. with nothing after
        // it.
        if (aType is StaticArrayType) {
          Int32[] l_low = aType.LowBounds;
          Int32[] l_high = aType.HighBounds;
          l_result = GetTypeName(aType.SubType) + "[";
          for (var i = 0; i < l_low.Length; i++) {
            if (i != 0)
              l_result += ", ";
            l_result = l_result + l_low[i] + "..";
            if (i < l_high.Length)
              l_result = l_result + l_high[i];
          }
          l_result += "]";
          return l_result;
        }
        return GetTypeName(aType.SubType) + "[]";
      }

      if (aType.IsByRef)
        return "^" + GetTypeName(aType.SubType);

      // A nested type is prefixed with its enclosing type's display name and a dot.
      if (aType.NestedIn != null)
        return GetTypeName(aType.NestedIn) + "." + aType.Name;

      var l_name = aType.Name;
      if (l_name == null)
        return "";

      // The backtick suffix is cut only when the type has generic parameters and the name contains
      // '`'. With aWithGenericParams, Dictionary`2 with parameters TKey and TValue becomes
      // Dictionary<TKey,TValue>.
      if (aType.GenericParameterCount != 0 && l_name.IndexOf('`') != -1) {
        l_name = l_name.Substring(0, l_name.IndexOf('`'));
        if (aWithGenericParams) {
          l_name += "<";
          for (var i = 0; i < aType.GenericParameterCount; i++) {
            if (i != 0)
              l_name += ",";
            l_name += aType.GetGenericParameter(i).Name;
          }
          l_name += ">";
        }
      }

      // ".__Global" is 9 characters, and the +1 keeps its dot. "Foo.__Global" (length 12) keeps 12
      // - 9 + 1 = 4 characters, which gives "Foo.<Global>".
      if (l_name.EndsWith(".__Global", StringComparison.InvariantCulture))
        return l_name.Substring(0, l_name.Length - ".__Global".Length + 1) + "<Global>";

      return l_name;
    }

    /// <summary>
    /// Produces "M:" plus the namespace-qualified declaring type and the member name. Parameters
    /// are added in parentheses only when there are any. A compiler-directive parameter is written
    /// as a backtick and its ParameterNo, such as `0. Every other parameter uses GetTypeName, so
    /// that display format goes into the ID.
    /// </summary>
    internal String GetMethodDocId(Member aMember) {
      var l_count = aMember.ParameterCount;
      var l_builder = new StringBuilder();
      l_builder.AppendFormat("M:{0}.{1}", KeywordRegistry.GetNamespaceQualifiedName(aMember.DeclaringType), aMember.Name);
      if (l_count > 0) {
        l_builder.Append('(');
        for (var i = 0; i < l_count; i++) {
          ParameterSymbol l_param = aMember.GetParameter(i);
          if (i > 0)
            l_builder.Append(',');
          TypeReference l_paramType = l_param.ParameterType;
          if (l_paramType is CompilerDirective)
            l_builder.AppendFormat("`{0}", ((CompilerDirective)l_paramType).ParameterNo);
          else
            l_builder.Append(GetTypeName(l_param.ParameterType));
        }
        l_builder.Append(')');
      }
      return l_builder.ToString();
    }

    /// <summary>
    /// Same layout with a "P:" prefix for indexed properties. Each parameter type is first
    /// instantiated against the declaring type, and compiler directives get no special case.
    /// </summary>
    internal String GetPropertyDocId(CoreModel.IPropertyElement aProperty) {
      var l_builder = new StringBuilder();
      l_builder.AppendFormat("P:{0}.{1}", KeywordRegistry.GetNamespaceQualifiedName(aProperty.DeclaringType), aProperty.Name);
      if (aProperty.ParameterCount > 0) {
        l_builder.Append('(');
        var l_count = aProperty.ParameterCount;
        for (var i = 0; i < l_count; i++) {
          ParameterSymbol l_param = aProperty.GetParameter(i);
          if (i > 0)
            l_builder.Append(',');
          l_builder.Append(GetTypeName(base.InstantiateGenerics(aProperty.DeclaringType, l_param.ParameterType)));
        }
        l_builder.Append(')');
      }
      return l_builder.ToString();
    }

    /// <summary>
    /// A null element sets aError to a missing-labels ErrorValue and returns false. Labels are
    /// resolved in order, and resolution stops at the first null or error result. That result is
    /// stored both in aValues and in aError, which may then be null, and the entries after it stay
    /// null.
    /// </summary>
    private Boolean EvaluateLabels(CaseElement aElement, ref CoreModel.ExpressionNode aError, ref CoreModel.ExpressionNode[] aValues, SymbolContext aContext) {
      if (aElement == null) {
        aError = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.MissingCaseLabels);
        return false;
      }

      aValues = new CoreModel.ExpressionNode[aElement.Labels.Count];
      for (var i = 0; i < aElement.Labels.Count; i++) {
        aValues[i] = ResolveExpressionType(aContext, aElement.Labels[i].Expression);
        if (aValues[i] == null || aValues[i].ValueKind == ValueKind.Error) {
          aError = aValues[i];
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// The same shared instance that XmlDocCache.GetInstance returns to every caller.
    /// </summary>
    private static XmlDocCache docCache = XmlDocCache.GetInstance();

    /// <summary>
    /// Holds the state of one completion request in public fields, which must all be set before
    /// AddCompletionItem is called. owner supplies the allowUnqualified setting and is passed to
    /// every item it creates.
    /// </summary>
    private sealed class CompletionBuilder {
      public String aReferenceSoFar;
      public SymbolContext aContext;
      public Int32 lDot;
      public Boolean lStripAttribute;
      public IDEListItemCollection aResult;
      public CodeCompletionProvider owner;

      public CompletionBuilder() {
      }

      public void AddCompletionItem(String aName, String aFullName, String aSuffix, CompletionKind aKind, TypeReference aType, Object aData) {
        String l_qualifier = null;
        // With nothing typed, a dotted name whose full name is not among the used namespaces is
        // skipped. When allowUnqualified is set, it is added with a qualifier instead. With a
        // typed prefix, the full name must start with it (case-sensitive) and have no dot after
        // lDot. For prefix "System.Co" with lDot 6, "System.Collections" passes, but
        // "System.Collections.Generic" (last dot at 18) is dropped.
        if (aReferenceSoFar.Length == 0) {
          if (aName.LastIndexOf('.') != -1 && !aContext.UsedNamespaces.Contains(!aContext.CaseSensitive, aFullName)) {
            if (owner.allowUnqualified)
              l_qualifier = "";
            else
              return;
          }
        } else if (!aFullName.StartsWith(aReferenceSoFar, StringComparison.InvariantCulture) || aFullName.LastIndexOf('.') > lDot)
          return;

        ParseTree.TyperefMessage l_item = null;
        // With nothing typed, the name is cut to the part after its last dot, and the part before
        // becomes the qualifier. With a prefix, the prefix length is cut off the front, so
        // "System.Collections" under "System.Co" becomes "llections".
        if (aReferenceSoFar.Length == 0) {
          var l_dot = aName.LastIndexOf('.');
          if (l_dot != -1) {
            if (l_qualifier != null)
              l_qualifier = aName.Substring(0, l_dot);
            aName = aName.Substring(l_dot + 1);
          }
        } else
          aName = aName.Substring(aReferenceSoFar.Length);

        // "ObsoleteAttribute" becomes "Obsolete", while a name that is exactly "Attribute" (length
        // 9) is kept.
        if (lStripAttribute && aName.EndsWith("Attribute", StringComparison.OrdinalIgnoreCase) && aName.Length > 9)
          aName = aName.Substring(0, aName.Length - 9);

        switch (aKind) {
          case CompletionKind.Class:
            l_item = new ParseTree.TyperefMessage(Operator.Value0, aName + aSuffix, owner, null);
            break;
          case CompletionKind.Enumeration:
            l_item = new ParseTree.TyperefMessage(Operator.Value18, aName + aSuffix, owner, null);
            break;
          case CompletionKind.Interface:
            l_item = new ParseTree.TyperefMessage(Operator.Value48, aName + aSuffix, owner, null);
            break;
          case CompletionKind.Record:
            l_item = new ParseTree.TyperefMessage(Operator.Value108, aName + aSuffix, owner, null);
            break;
          case CompletionKind.Namespace:
            l_item = new ParseTree.TyperefMessage(Operator.Namespace, aName + aSuffix, owner, null);
            break;
        }

        // The item is added first and renamed afterwards. A qualifier "A.B" makes FullName
        // "A.B.Foo" and the shown Name "Foo (A.B)", while InsertText stays the bare name.
        aResult.Add(l_item, false);
        if (l_qualifier != null) {
          l_item.FullName = l_qualifier + "." + l_item.Name;
          l_item.Name = l_item.Name + " (" + l_qualifier + ")";
        }
        l_item.Symbol = aType;
        l_item.InsertText = aName;

        // The first item whose type is the expected class type becomes the default item if none is
        // set. ExpectedType is then cleared, so later items are no longer compared.
        if (aContext.ExpectedType != null && aContext.ExpectedType.Kind == TypeKind.Class && aContext.ExpectedType == aType) {
          if (aResult.DefaultItem == null)
            aResult.DefaultItem = l_item;
          aContext.ExpectedType = null;
        }
      }
    }
  }

  /// <summary>
  /// A string list that also carries a modification date, which the list itself never sets.
  /// </summary>
  internal class StringList : List<string> {
    public StringList() {
    }

    public StringList(Int32 aCapacity) : base(aCapacity) {
    }

    public StringList(IEnumerable<String> aCollection) : base(aCollection) {
    }

    public DateTime LastModificationDate { get; set; }
  }
}

namespace BranoMex.Prirara.CodeModel {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;
    using ParseTree;
    using BranoMex.Prirara.Compiler;

  /// <summary>
  /// A string-keyed dictionary whose constructors pass straight to Dictionary. The protected one
  /// serves Dictionary's serialization support.
  /// </summary>
  public class AssemblyReferenceDictionary : Dictionary<String, AssemblyReferenceInfo> {
    public AssemblyReferenceDictionary() {
    }

    public AssemblyReferenceDictionary(Int32 capacity) : base(capacity) {
    }

    public AssemblyReferenceDictionary(IEqualityComparer<String> comparer) : base(comparer) {
    }

    public AssemblyReferenceDictionary(Int32 capacity, IEqualityComparer<String> comparer) : base(capacity, comparer) {
    }

    public AssemblyReferenceDictionary(IDictionary<String, AssemblyReferenceInfo> dictionary) : base(dictionary) {
    }
    public AssemblyReferenceDictionary(IDictionary<String, AssemblyReferenceInfo> dictionary, IEqualityComparer<String> comparer) : base(dictionary, comparer) {
    }

    protected AssemblyReferenceDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context) {
    }

  }

  /// <summary>
  /// Pairs an assembly name with an IsResolved flag, which starts false.
  /// </summary>
  public class AssemblyReferenceInfo {
    public AssemblyReferenceInfo(AssemblyName el) {
      Assembly = el;
    }

    public Boolean IsResolved { get; set; }
    public AssemblyName Assembly { get; set; }
  }

  /// <summary>
  /// A single shared instance is created in the static field Instance, and the constructor is
  /// protected.
  /// </summary>
  public class XmlDocCache {
    /// <summary>
    /// Holds the cache lock while asking each loaded file in turn and returns the first non-null
    /// entry, or null. Each file's indexer takes that file's own lock, so the locks are nested
    /// cache first, file second.
    /// </summary>
    private XmlMemberDoc GetItemDocumentation(String aItemPath) {
      Monitor.Enter(mDocumentations);
      try {
        if (mDocumentations != null) {
          foreach (var el in mDocumentations) {
            var result = el.Value[aItemPath];
            if (result != null)
              return result;
          }
        }
      } finally {
        Monitor.Exit(mDocumentations);
      }
      return null;
    }

    private Dictionary<string, XmlMemberDocumentation> mDocumentations = new Dictionary<string, XmlMemberDocumentation>();

    protected XmlDocCache() {
    }

    public static XmlDocCache GetInstance() {
      return Instance;
    }

    /// <summary>
    /// Disposes every documentation file before emptying the dictionary, which stops any of their
    /// queued reloads that have not yet reached their path check.
    /// </summary>
    public void Clear() {
      Monitor.Enter(mDocumentations);
      try {
        if (mDocumentations != null) {
          foreach (var el in mDocumentations) {
            el.Value.Dispose();
          }
        }
        mDocumentations.Clear();
      } finally {
        Monitor.Exit(mDocumentations);
      }
    }

    /// <summary>
    /// The first call for a path creates its documentation, which queues a background load. Later
    /// calls reload only if the file's write time changed. Keys use the default case-sensitive
    /// comparer, so differently cased paths become separate entries.
    /// </summary>
    public void PreloadDocs(String apath) {
      XmlMemberDocumentation lMember;
      Monitor.Enter(mDocumentations);
      try {
        mDocumentations.TryGetValue(apath, out lMember);
        if (lMember == null) {
          lMember = new XmlMemberDocumentation(apath);
          mDocumentations.Add(apath, lMember);
        } else
          lMember.ReloadIfChanged();
      } finally {
        Monitor.Exit(mDocumentations);
      }
    }

    /// <summary>
    /// Returns "" when no file has the entry, whereas XmlMemberDocumentation.GetSummary returns
    /// null.
    /// </summary>
    public String GetSummary(String aItemPath) {
      var i = this[aItemPath];
      if (i != null)
        return i.Summary;
      else
        return string.Empty;
    }

    public XmlMemberDoc this[String aItemPath] {
      get {
        return GetItemDocumentation(aItemPath);
      }
    }

    private static XmlDocCache Instance = new XmlDocCache();
  }

  public class XmlMemberDocumentation : IDisposable {
    /// <summary>
    /// Entries parsed so far, keyed by member ID. Misses are not stored.
    /// </summary>
    private Dictionary<string, XmlMemberDoc> Documents;
    private XmlDocFileIndex mReader;
    /// <summary>
    /// One reader, reset and reused for every parse while the instance lock is held.
    /// </summary>
    private SimpleXmlReader mXmlContext;
    private String mDocumentationPath;
    private DateTime mDocumentationDate;

    /// <summary>
    /// Runs on a work-queue thread with the path passed as its argument. It returns at once after
    /// Dispose has set the path to null. Under the lock it replaces the index and drops cached
    /// entries. Any exception is swallowed, and if building the index throws after Clear, no index
    /// remains and lookups return null.
    /// </summary>
    private void ReloadDocs(Object apath) {
      //Wait here a little in case writing the file is not done yet
      if (mDocumentationPath == null)
        return;

      var p = (String)apath;

      try {
        System.Threading.Thread.Sleep(10);

        Monitor.Enter(this);
        try {
          Clear();
          mReader = new XmlDocFileIndex(p);
          Documents.Clear();
        } finally {
          Monitor.Exit(this);
        }
        System.Threading.Thread.Sleep(10);
      } catch {
      }
    }

    /// <summary>
    /// Looks first in the parsed-entry cache, then in the raw index. A non-empty raw entry is
    /// parsed into a new XmlMemberDoc and cached. Until the background load has set mReader, every
    /// lookup returns null.
    /// </summary>
    private XmlMemberDoc GetItemDocumentation(String aItemPath) {
      XmlMemberDoc result;
      Monitor.Enter(this);
      try {
        Documents.TryGetValue(aItemPath, out result);
        if (result == null && mReader != null) {
          var l_c = mReader[aItemPath];
          if (!String.IsNullOrEmpty(l_c)) {
            result = new XmlMemberDoc(aItemPath);
            mXmlContext.Reset(l_c);
            LoadXMLComment(result, mXmlContext);
            Documents.Add(aItemPath, result);
          }
        }
      } finally {
        Monitor.Exit(this);
      }

      return result;
    }

    /// <summary>
    /// Skips an element by depth counting: it starts at 1, each open tag adds one and each close
    /// tag subtracts one. It returns on the close that brings the count to 0 and leaves the reader
    /// on that tag. If the reader is not on an open tag, it returns without moving.
    /// </summary>
    protected static void LoadUnknownSection(SimpleXmlReader aReader) {
      if (aReader.NodeType != XmlTokenType.Tag)
        return;
      if (aReader.TagKind != XmlTagKind.Open)
        return;

      var l_nl = 1;
      aReader.Read();
      while (aReader.NodeType != XmlTokenType.EndOfFile) {
        if (aReader.NodeType == XmlTokenType.Tag) {
          if (aReader.TagKind == XmlTagKind.Close) {
            if (--l_nl == 0)
              return;
          } else if (aReader.TagKind == XmlTagKind.Open)
            l_nl++;
        }
        aReader.Read();
      }
    }

    /// <summary>
    /// Optionally advances once, then keeps reading until the reader is on a tag or at end of file.
    /// </summary>
    protected static void SkipToTag(SimpleXmlReader aReader, Boolean aRead = true) {
      if (aRead)
        aReader.Read();
      while (aReader.NodeType != XmlTokenType.Tag && aReader.NodeType != XmlTokenType.EndOfFile)
        aReader.Read();
    }

    /// <summary>
    /// Matches attribute names exactly and case-sensitively. A null array, an absent name and a
    /// null value all give "".
    /// </summary>
    protected static String GetAttributeValue(TagAttribute[] aAttributes, String aName) {
      if (aAttributes == null)
        return "";

      for (var i = 0; i < aAttributes.Length; i++) {
        if (aAttributes[i].Name == aName) {
          var l_v = aAttributes[i].Value;
          if (l_v == null)
            l_v = "";
          return l_v;
        }
      }
      return "";
    }

    /// <summary>
    /// Returns null unless the reader is on an open tag. Nested tags are kept as raw text,
    /// including inner close tags, and other nodes by value, while comments are dropped. The
    /// matching close tag ends the loop and is not appended.
    /// </summary>
    protected static String GetNodeText(SimpleXmlReader aReader) {
      if (aReader.NodeType != XmlTokenType.Tag)
        return null;
      if (aReader.TagKind != XmlTagKind.Open)
        return null;

      aReader.Read();
      System.Text.StringBuilder F;
      var l_l = 1;
      F = new StringBuilder();
      while (aReader.NodeType != XmlTokenType.EndOfFile) {
        if (aReader.NodeType == XmlTokenType.Tag) {
          if (aReader.TagKind == XmlTagKind.Close) {
            if (--l_l == 0)
              break;
          } else if (aReader.TagKind == XmlTagKind.Open)
            l_l++;

          F.Append(aReader.RawText);
        } else if (aReader.NodeType != XmlTokenType.Comment)
          F.Append(aReader.Value);

        aReader.Read();
      }

      // CR, LF and tab become spaces, and pairs are collapsed until the length stops changing.
      // "a\r\n  b" becomes four spaces, then two, then "a b". The text is not trimmed.
      F = F.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');

      Int32 i;
      do {
        i = F.Length;
        F = F.Replace("  ", " ");
      } while (i != F.Length);

      return F.ToString();
    }

    /// <summary>
    /// Disposes and drops the index and empties parsed entries under the instance lock.
    /// </summary>
    protected void Clear() {
      Monitor.Enter(this);
      try {
        if (mReader != null)
          mReader.Dispose();
        mReader = null;
        Documents.Clear();
      } finally {
        Monitor.Exit(this);
      }
    }

    /// <summary>
    /// Reads sections until end of file or any tag whose value is "member". Attributes are read
    /// before GetNodeText because that call moves the reader. An exception cref loses its
    /// two-character prefix, so "T:System.ArgumentException" becomes "System.ArgumentException". A
    /// cref of two characters or fewer falls back to the name attribute. Duplicate keys in
    /// NameValueCollection are joined with commas. Unknown sections are skipped whole, and
    /// SkipToTag then moves to the next tag.
    /// </summary>
    internal static void LoadXMLComment(XmlMemberDoc aDoc, SimpleXmlReader aReader) {
      while (aReader.NodeType != XmlTokenType.EndOfFile) {
        TagAttribute[] l_attrs;
        switch (aReader.Value) {
          case "member":
            return;
          case "summary":
            aDoc.Summary = GetNodeText(aReader);
            break;
          case "returns":
            aDoc.Returns = GetNodeText(aReader);
            break;
          case "remarks":
            aDoc.Remarks = GetNodeText(aReader);
            break;
          case "exception":
            l_attrs = aReader.GetAttributes();
            if (aDoc.Exceptions == null)
              aDoc.Exceptions = new NameValueCollection();
            var l_cref = GetAttributeValue(l_attrs, "cref");
            if (l_cref.Length <= 2)
              l_cref = GetAttributeValue(l_attrs, "name");
            else
              l_cref = l_cref.Substring(2);
            aDoc.Exceptions.Add(l_cref, GetNodeText(aReader));
            break;
          case "param":
            l_attrs = aReader.GetAttributes();
            if (aDoc.ParamDocs == null)
              aDoc.ParamDocs = new NameValueCollection();
            aDoc.ParamDocs.Add(GetAttributeValue(l_attrs, "name"), GetNodeText(aReader));
            break;
          default:
            LoadUnknownSection(aReader);
            break;
        }
        SkipToTag(aReader, true);
      }
    }

    /// <summary>
    /// Null input returns null. The wrapper gives the fragment one root: the first SkipToTag stops
    /// on &lt;doc&gt;, and the second moves to the first tag inside it. The entry's member ID is
    /// "".
    /// </summary>
    internal static XmlMemberDoc ParseDocumentation(String aXml) {
      XmlMemberDoc l_doc = null;
      if (aXml != null) {
        aXml = "<doc>" + aXml + "</doc>";
        var l_reader = new SimpleXmlReader(aXml);
        SkipToTag(l_reader, false);
        SkipToTag(l_reader, true);
        l_doc = new XmlMemberDoc("");
        LoadXMLComment(l_doc, l_reader);
      }
      return l_doc;
    }

    /// <summary>
    /// Records the write time, then queues the first load. Lookups find nothing until that load has
    /// run.
    /// </summary>
    public XmlMemberDocumentation(String aPath) {
      Documents = new Dictionary<string, XmlMemberDoc>();
      mXmlContext = new SimpleXmlReader("");
      mDocumentationPath = aPath;
      mDocumentationDate = File.GetLastWriteTime(aPath);
      WorkQueue.QueueUserWorkItem(new WaitCallback(ReloadDocs), aPath);
    }

    /// <summary>
    /// On a changed write time, cached entries and the index are dropped at once, and the reload
    /// runs later on the work queue.
    /// </summary>
    public void ReloadIfChanged() {
      var l_fd = File.GetLastWriteTime(mDocumentationPath);
      if (l_fd != mDocumentationDate) {
        mDocumentationDate = l_fd;
        Clear();
        WorkQueue.QueueUserWorkItem(new WaitCallback(ReloadDocs), mDocumentationPath);
      }
    }

    /// <summary>
    /// Setting the path to null first makes a queued ReloadDocs that has not reached its check
    /// return without loading.
    /// </summary>
    public void Dispose() {
      mDocumentationPath = null;
      Clear();
    }

    /// <summary>
    /// Returns null when the entry is not found.
    /// </summary>
    public String GetSummary(String aItemPath) {
      String l_s = null;
      var l_c = this[aItemPath];
      if (l_c != null)
        l_s = l_c.Summary;
      return l_s;
    }

    /// <summary>
    /// Counts only entries parsed so far, not every member in the file.
    /// </summary>
    public Int32 Count {
      get { return Documents.Count; }
    }

    public XmlMemberDoc this[String aItemPath] {
      get {
        return GetItemDocumentation(aItemPath);
      }
    }
  }

  /// <summary>
  /// Holds one member's documentation sections. The summary is stored as written, and its
  /// reference-rewritten form is computed on first read.
  /// </summary>
  public class XmlMemberDoc {
    private String mSummary = "";
    private NameValueCollection mParam;
    private NameValueCollection mException;

    private void SetReturns(String aValue) { mReturns = aValue; }
    private String GetReturns() { return mReturns; }
    private void SetSummary(String aValue) { mSummary = aValue; }
    /// <summary>
    /// The processed form is cached only when it is non-empty, so a summary that processes to "" is
    /// recomputed on every read. SetSummary does not reset mProcessedSummary, so after a non-empty
    /// read the earlier processed text is returned.
    /// </summary>
    private String GetSummary() {
      if ((mProcessedSummary.Length == 0) && (mSummary != null)) {
        string l_s = mSummary;
        mProcessedSummary = ProcessReferences(l_s);
      }
      return mProcessedSummary;
    }

    /// <summary>
    /// Replaces each match with its cref text, working from the last match to the first so earlier
    /// indexes stay valid as lengths change. A second character of ':' marks a prefix, so
    /// "M:Foo.Bar" becomes "Foo.Bar".
    /// </summary>
    private static void AssemblyNameMatch(MatchCollection aMatch, StringBuilder B) {
      if (aMatch != null) {
        for (var i = aMatch.Count - 1; i >= 0; i--) {
          var l_lp = aMatch[i];
          string l_s = l_lp.Groups["text"].Value;
          
          //Cut off the Z: prefixes
          if ((l_s.Length > 2) && (l_s[1] == ':'))
            l_s = l_s.Substring(2);

          B.Remove(l_lp.Index, l_lp.Length);
          B.Insert(l_lp.Index, l_s);
        }
      }
    }

    private String mReturns = "";
    private String mProcessedSummary = "";
    private String mPath = "";

    public XmlMemberDoc(String aPath) {
      mPath = aPath;
    }

    /// <summary>
    /// Builds a doc element with an optional member child holding the raw summary, returns, params
    /// and exceptions. Remarks is not written. InnerText escapes markup, and a key added more than
    /// once gives its comma-joined values.
    /// </summary>
    public String ToXML(Boolean aMemberElement) {
      XmlElement aChild;
      var l_x = new XmlDocument();

      var l_e = l_x.CreateElement("doc");
      l_x.AppendChild(l_e);

      if (aMemberElement) {
        l_e = l_x.CreateElement("member");
        l_x.DocumentElement.AppendChild(l_e);
      }

      if (mSummary.Length > 0) {
        aChild = l_x.CreateElement("summary");
        aChild.InnerText = mSummary;
        l_e.AppendChild(aChild);
      }

      if (mReturns.Length > 0) {
        aChild = l_x.CreateElement("returns");
        aChild.InnerText = mReturns;
        l_e.AppendChild(aChild);
      }

      string l_an;
      int i;
      string[] l_a;
      string l_av;
      if (mParam != null && mParam.Count > 0) {
        l_a = mParam.AllKeys;
        if (l_a != null) {
          for (i = 0; i < l_a.Length; i++) {
            l_an = l_a[i];
            l_av = mParam[l_an];
            aChild = l_x.CreateElement("param");
            aChild.SetAttribute("name", l_an);
            aChild.InnerText = l_av;
            l_e.AppendChild(aChild);
          }
        }
      }

      if (mException != null && mException.Count > 0) {
        l_a = mException.AllKeys;
        if (l_a != null) {
          for (i = 0; i < l_a.Length; i++) {
            l_an = l_a[i];
            l_av = mException[l_an];
            aChild = l_x.CreateElement("exception");
            aChild.SetAttribute("cref", l_an);
            aChild.InnerText = l_av;
            l_e.AppendChild(aChild);
          }
        }
      }
      return l_x.OuterXml;
    }

    /// <summary>
    /// Makes four passes: see and seealso, each in empty-pair and self-closing form, and each
    /// matching the current builder text. Only the exact forms match, so a space before "/&gt;"
    /// leaves the tag unchanged. Use &lt;see cref="T:System.String"/&gt; here becomes "Use
    /// System.String here".
    /// </summary>
    public static String ProcessReferences(String aAssemblyStr) {
      var builder = new StringBuilder(aAssemblyStr);
      //See
      var matches = Regex.Matches(aAssemblyStr, @"<see cref=""(?<text>.+?)""></see>");
      AssemblyNameMatch(matches, builder);

      matches = Regex.Matches(builder.ToString(), @"<see cref=""(?<text>.+?)""/>");
      AssemblyNameMatch(matches, builder);

      // SeeAlso
      matches = Regex.Matches(builder.ToString(), @"<seealso cref=""(?<text>.+?)""></seealso>");
      AssemblyNameMatch(matches, builder);

      matches = Regex.Matches(builder.ToString(), @"<seealso cref=""(?<text>.+?)""/>");
      AssemblyNameMatch(matches, builder);

      return builder.ToString();
    }

    public String MemberId {
      // The ID given to the constructor; entries from ParseDocumentation have "".
      get { return mPath; }
      set {
        mPath = value;
      }
    }

    public String Returns {
      get { return GetReturns(); }
      set { SetReturns(value); }
    }

    public String Summary {
      get { return GetSummary(); }
      set { SetSummary(value); }
    }

    public NameValueCollection ParamDocs {
      get { return mParam; }
      set { mParam = value; }
    }

    public NameValueCollection Exceptions {
      get { return mException; }
      set { mException = value; }
    }

    /// <summary>The entry's remarks section as written ("" when it has none).</summary>
    public String Remarks { get; set; } = "";
  }
}
