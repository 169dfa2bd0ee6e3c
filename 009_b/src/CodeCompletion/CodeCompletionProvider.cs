/*
 * Supplies helpers for a code completion provider built on an overload resolver: it normalizes
 * include paths, renders constant values as source literals, and offers completion items for the
 * backing field and accessor methods of a property declaration. addGetter and addSetter scan the
 * caller's item list, add only the entries that are missing, and leave a chosen DefaultItem on
 * that shared list. LoadSystemTypes must run before anything that reads the inherited type
 * definition fields, because it fills them and registers their language aliases while holding the
 * provider lock. The remaining methods find the declaration that belongs to the current syntax
 * tree and walk backwards through a syntax tree.
 */
namespace CodeCompletion {
  using ParseTree;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Text;

  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public partial class CodeCompletionProvider : CoreModel.OverloadResolver {
    #region Fields
    private System.DateTime LastFleCacheHScanDate;
    /// <summary>
    /// Read by TriggerAddFileHooks: when true and the call is not flagged as coming from the UI,
    /// the assemblies are rebuilt.
    /// </summary>
    private bool MustScanInTodayCacheMode;
    private Loading.AssemblyLoader assemblyLoader;
    private List<string> PriraraCacheAssemblyFileList;
    private List<string> PriraraCacheFileList;
    private string currentUnitName;
    private string currentFileName;
    /// <summary>
    /// Overwritten with the mayBeUI argument on every TriggerAddFileHooks call.
    /// </summary>
    private bool IgnoreDefaultPath;
    private List<CoreModel.TypeReference> IgnoreDefaultPath_n;
    private System.Collections.Hashtable FileNameContexts;
    private List<CoreModel.TypeReference> _ScannedFileNames;
    private bool allowUnqualified;
    private bool RefreshingDocumentHierarchy;
    private System.Collections.Specialized.StringCollection ChildFilesToAdd;
    private string currentPath;
    private string RCO;
    private ScopeDictionary childScopes;
    private bool stateFlag1;
    private string outputName;
    private bool ignoreCase;
    private bool allowNested;
    private bool stateFlag2;
    /// <summary>
    /// Six consecutive ValueKind values cast from integers, from 65536 to 65541; a new one placed
    /// after them would be 65542.
    /// </summary>
    public const CoreModel.ValueKind CustomItemKind1 = (CoreModel.ValueKind)65536;
    public const CoreModel.ValueKind CustomItemKind2 = (CoreModel.ValueKind)65537;
    public const CoreModel.ValueKind CustomItemKind3 = (CoreModel.ValueKind)65538;
    public const CoreModel.ValueKind CustomItemKind4 = (CoreModel.ValueKind)65539;
    public const CoreModel.ValueKind CustomItemKind5 = (CoreModel.ValueKind)65540;
    public const CoreModel.ValueKind CustomItemKind6 = (CoreModel.ValueKind)65541;
    #endregion
    /// <summary> Fixes relative include paths. Takes the pth and processes any directive
    ///   to go up in the folder tree (like : C:\test\..\myApp turns to C:\myApp
    /// </summary>
    /// <param name="pth">The pth.</param>
    private static string Fix(string pth) {
      // A null path is passed through as null rather than throwing.
      if (pth == null) return null;
      // Paths without any ".." are returned unchanged, so the split and join below only run when
      // collapsing may be needed.
      if (pth.IndexOf("..") == -1) return pth;
      // Splits on the platform separator only, so on Windows a path written with forward slashes
      // stays one segment and is not collapsed.
      List<string> lst = new List<string>(pth.Split(Path.DirectorySeparatorChar));
      // Starts at 1 because a ".." needs a segment before it to cancel; a leading ".." at index 0
      // is never examined and stays in the result.
      int i = 1;
      while (i < lst.Count) {
        // Each ".." removes itself and the segment before it. Trace for C:\test\..\myApp: the list
        // is [C:, test, .., myApp]; at i=2 indexes 2 and 1 are removed, giving [C:, myApp], i
        // becomes 0 and then 1, and the join yields C:\myApp.
        if (lst[i] == "..") {
          lst.RemoveAt(i);
          lst.RemoveAt(i - 1);
          i -= 2;
        }
        i++;
        // When the removed pair started at index 0 (for example a\..\b), i drops to -1 and then 0,
        // and the loop stops here, leaving the rest of the list as it stands; a\..\b becomes b.
        if (i == 0) break;
      }
      // Rejoins the remaining segments with the same platform separator that was used for the
      // split.
      return string.Join(new string(Path.DirectorySeparatorChar, 1), lst.ToArray());
    }
    /// <summary>
    /// Returns true for two literal shapes. A string starting with # is accepted only when no
    /// further apostrophe or # follows, so "#13" is true and "#13#10" is false. A string starting
    /// with an apostrophe is accepted when it is exactly four apostrophes or exactly three
    /// characters long, as in "'a'". Anything else is false.
    /// </summary>
    private bool IsKindOfTrivia(string ms) {
      if (ms.StartsWith("#", System.StringComparison.Ordinal)) {
        ms = ms.Substring(1);
        // The # itself was removed by the Substring call, so only a second # or an apostrophe
        // after it makes the result false.
        if (ms.IndexOfAny(new char[] {'\'', '#'}) == -1)
          return true;
        return false;
      }
      else if (ms.StartsWith("'", System.StringComparison.Ordinal)) {
        if (ms == "''''") return true;
        return ms.Length == 3;
      }
      return false;
    }
    /// <summary>
    /// Offers completion items for the getter side of property p. It adds a backing field named "f"
    /// plus the property name and two getter methods, "get_" plus the name and "Get" plus the name,
    /// but only those not already in UL2. It also sets UL2.DefaultItem in this order of preference:
    /// an existing getter, then an existing field, then the newly added field, then the new get_
    /// method.
    /// </summary>
    private void addGetter(ParseTree.IndexerDeclaration p, BranoMex.Prirara.CodeModel.IDEListItemCollection UL2) {
      bool hasField = false,
        hasIndexed = false;
      StringBuilder sb = new StringBuilder();
      string fieldName, valueName, funcName, funcNameWoIs;
      ParseTree.CompletionItem fld, m = null, m2;
      NamedSymbol p1;
      string sF, intfT = "", cl = "";
      // For a property named Count these become fCount, get_Count and GetCount.
      fieldName = p.Name.GetString(false);
      valueName = "f" + fieldName;
      funcName = "get_" + fieldName;
      funcNameWoIs = "Get" + fieldName;
      string tpe = p.Type.Text.Trim();
      // The comparison keys are lowercased once here, while each list entry is lowercased with
      // ToLowerInvariant inside the loop, so matching ignores case.
      string compFieldName = CoreModel.Helpers.ToLowerFast(valueName);
      string compFuncName = CoreModel.Helpers.ToLowerFast(funcName);
      string compFuncNameWoIs = CoreModel.Helpers.ToLowerFast(funcNameWoIs);
      // Cleared first so that only this scan decides the default. If the method returns early
      // below, the default is whatever the scan found, or null.
      UL2.DefaultItem = null;
      // A matching field becomes the default only when nothing was chosen yet, while a matching
      // getter always replaces the default. An existing accessor therefore wins over an existing
      // field regardless of their order in the list.
      for (int i = 0; i < UL2.Count; i++) {
        if (!hasField && UL2[i].Name.ToLowerInvariant() == compFieldName) {
          hasField = true;
          if (UL2.DefaultItem == null) UL2.DefaultItem = UL2[i];
        }
        if (!hasIndexed && UL2[i].Name.ToLowerInvariant() == compFuncName) {
          hasIndexed = true;
          UL2.DefaultItem = UL2[i];
        }
        if (!hasIndexed && UL2[i].Name.ToLowerInvariant() == compFuncNameWoIs) {
          hasIndexed = true;
          UL2.DefaultItem = UL2[i];
        }
      }

      // The enclosing symbol provides both the Symbol stored on every new item and the qualifier
      // used in the implementation text.
      p1 = p.FindEnclosing(ParseTree.MessageCode.㾝, ParseTree.MessageCode.إ);
      // When the enclosing scope or type has no body yet, nothing is added, because there is
      // nowhere to place the declarations.
      if (p1 is ParseTree.Scope && (p1 as ParseTree.Scope).TypeBody == null)
        return;
      if (p1 is ParseTree.ITypeWithBody && (p1 as ParseTree.ITypeWithBody).TypeBody == null)
        return;
      // For one of the two searched node kinds the qualifier comes from the scope's
      // MethodQualifier; for any other enclosing symbol it is the symbol's FullName. With no
      // enclosing symbol it stays empty.
      if (p1 != null) if (p1.NodeType == ParseTree.MessageCode.إ)
          cl = ((ParseTree.Scope)p1).MethodQualifier;
        else
          cl = p1.FullName;
      // A backing field is only offered for a property without parameters, since an indexed
      // property cannot be backed by a single field.
      if (!hasField && !p.HasParameters) {
        // The new field is made the default at once if the scan found nothing, which puts it ahead
        // of the getters that are created afterwards.
        fld = new ParseTree.CompletionItem2(ParseTree.Operator.㻒, valueName, BranoMex.Prirara.Compiler.Properties.Resources.Field);
        if (p.IsClassMember)
          fld.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "class var {0}: {1};", valueName, tpe);
        else
          fld.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1};", valueName, tpe);
        (fld as ParseTree.CompletionItem).Symbol = p1;
        UL2.Add(fld, false);
        if (UL2.DefaultItem == null) UL2.DefaultItem = fld;
      }
      if (!hasIndexed) {
        // Both spellings are added together, or neither of them is: finding either spelling in the
        // list counts as having the getter.
        m = new ParseTree.CompletionItem2(ParseTree.Operator.㻓, funcName, BranoMex.Prirara.Compiler.Properties.Resources.Indexer);
        (m as ParseTree.CompletionItem).Symbol = p1;
        m2 = new ParseTree.CompletionItem2(ParseTree.Operator.㻓, funcNameWoIs, BranoMex.Prirara.Compiler.Properties.Resources.Indexer);
        (m2 as ParseTree.CompletionItem).Symbol = p1;
        if (p.IsClassMember)
          intfT = "class ";
        // Index parameters are copied as trimmed source text, joined by "; " and wrapped in
        // parentheses, so the parameters "i: Integer" and "j: Integer" give "(i: Integer; j:
        // Integer)".
        if (p.HasParameters) {
          sb.Append('(');
          for (int i = 0; i < p.ParameterCount; i++) {
            if (i > 0) sb.Append("; ");
            sb.Append(p.GetParameter(i).Text.Trim());
          }
          sb.Append(')');
          sF = sb.ToString();
          // The text before the bar is the declaration and the text after it is the
          // implementation, qualified with cl and given an empty begin/end body. For an instance
          // property Count: Integer in class TList, the no-parameter branch gives "method
          // get_Count: Integer;|method TList.get_Count: Integer;" followed by begin and end lines.
          m.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}{2}: {3};|{0}method {4}.{1}{2}: {3};\r\nbegin\r\nend;", intfT, funcName, sF, tpe, cl);
          m2.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}{2}: {3};|{0}method {4}.{1}{2}: {3};\r\nbegin\r\nend;", intfT, funcNameWoIs, sF, tpe, cl);
        }
        else {
          m.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}: {2};|{0}method {3}.{1}: {2};\r\nbegin\r\nend;", intfT, funcName, tpe, cl);
          m2.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}: {2};|{0}method {3}.{1}: {2};\r\nbegin\r\nend;", intfT, funcNameWoIs, tpe, cl);
        }
        // The items are added with the second argument false, and the loop above has already
        // finished, so these additions do not affect the scan.
        UL2.Add(m, false);
        UL2.Add(m2, false);
      }
      // This only applies when neither a default from the scan nor a new field exists; if a getter
      // already existed, m is null but the default was already set by the scan.
      if (UL2.DefaultItem == null) UL2.DefaultItem = m;
    }
    /// <summary>
    /// Setter counterpart of addGetter: it offers the field fName and the methods set_Name and
    /// SetName when they are missing. Unlike the getter, a new field does not become the default
    /// straight away; the final fallback prefers the new set_ method over the new field.
    /// </summary>
    private void addSetter(ParseTree.IndexerDeclaration p, BranoMex.Prirara.CodeModel.IDEListItemCollection UL2) {
      bool hasField = false,
        HandleDefault = false;
      StringBuilder sb = new StringBuilder();
      string fieldName, valueName, funcName, funcNameWoIs;
      ParseTree.CompletionItem fld = null, m = null, m2;
      NamedSymbol p1;
      string sF, intfT = "", cl = "";
      fieldName = p.Name.GetString(false);
      valueName = "f" + fieldName;
      funcName = "set_" + fieldName;
      funcNameWoIs = "Set" + fieldName;
      string tpe = p.Type.Text.Trim();
      string compFieldName = CoreModel.Helpers.ToLowerFast(valueName);
      string compFuncName = CoreModel.Helpers.ToLowerFast(funcName);
      string compFuncNameWoIs = CoreModel.Helpers.ToLowerFast(funcNameWoIs);
      // The same reset-then-scan rule as the getter applies: an existing setter replaces the
      // default, and an existing field only fills an empty default.
      UL2.DefaultItem = null;
      for (int i = 0; i < UL2.Count; i++) {
        if (!hasField && UL2[i].Name.ToLowerInvariant() == compFieldName) {
          hasField = true;
          if (UL2.DefaultItem == null) UL2.DefaultItem = UL2[i];
        }
        // HandleDefault plays the role that hasIndexed plays in addGetter: it is set once either
        // setter spelling is found, and it stops both new setter items from being added.
        if (!HandleDefault && UL2[i].Name.ToLowerInvariant() == compFuncName) {
          HandleDefault = true;
          UL2.DefaultItem = UL2[i];
        }
        if (!HandleDefault && UL2[i].Name.ToLowerInvariant() == compFuncNameWoIs) {
          HandleDefault = true;
          UL2.DefaultItem = UL2[i];
        }
      }
      
      p1 = p.FindEnclosing(ParseTree.MessageCode.㾝, ParseTree.MessageCode.إ);
      if (p1 is ParseTree.Scope && (p1 as ParseTree.Scope).TypeBody == null)
        return;
      if (p1 is ParseTree.ITypeWithBody && (p1 as ParseTree.ITypeWithBody).TypeBody == null)
        return;
      if (p1 != null) if (p1.NodeType == ParseTree.MessageCode.إ)
          cl = ((ParseTree.Scope)p1).MethodQualifier;
        else
          cl = p1.FullName;

      if (!hasField && !p.HasParameters) {
        fld = new ParseTree.CompletionItem2(ParseTree.Operator.㻒, valueName, BranoMex.Prirara.Compiler.Properties.Resources.Field);
        if (p.IsClassMember)
          fld.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "class var {0}: {1};", valueName, tpe);
        else
          fld.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1};", valueName, tpe);
        (fld as ParseTree.CompletionItem).Symbol = p1;
        UL2.Add(fld, false);
      }
      // Setters have no return type, so the templates below omit the ": type" part that the getter
      // templates carry.
      if (!HandleDefault) {
        m = new ParseTree.CompletionItem2(ParseTree.Operator.㻓, funcName, BranoMex.Prirara.Compiler.Properties.Resources.IndexerSetter);
        (m as ParseTree.CompletionItem).Symbol = p1;
        m2 = new ParseTree.CompletionItem2(ParseTree.Operator.㻓, funcNameWoIs, BranoMex.Prirara.Compiler.Properties.Resources.IndexerSetter);
        (m2 as ParseTree.CompletionItem).Symbol = p1;
        if (p.IsClassMember)
          intfT = "class ";
        if (p.HasParameters) {
          sb.Append('(');
          for (int i = 0; i < p.ParameterCount; i++) {
            if (i > 0) sb.Append("; ");
            sb.Append(p.GetParameter(i).Text.Trim());
          }
          // The new value is appended as the last parameter, so the index parameter "i: Integer"
          // with type String gives "(i: Integer; value: String)".
          sb.AppendFormat("; value: {0})", tpe);
          sF = sb.ToString();
          m.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}{2};|{0}method {3}.{1}{2};\r\nbegin\r\nend;", intfT, funcName, sF, cl);
          m2.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}{2};|{0}method {3}.{1}{2};\r\nbegin\r\nend;", intfT, funcNameWoIs, sF, cl);
        }
        else {
          // Without index parameters the value is the only parameter, for example "method
          // set_Count(value: Integer);" followed by the qualified implementation after the bar.
          m.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}(value: {2});|{0}method {3}.{1}(value: {2});\r\nbegin\r\nend;", intfT, funcName, tpe, cl);
          m2.InsertText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}method {1}(value: {2});|{0}method {3}.{1}(value: {2});\r\nbegin\r\nend;", intfT, funcNameWoIs, tpe, cl);
        }
        UL2.Add(m, false);
        UL2.Add(m2, false);
      }
      // When the scan chose nothing, the new set_ item is preferred; fld is used only when no
      // setter was created, which happens when one already existed and yet no default was set.
      if (UL2.DefaultItem == null) UL2.DefaultItem = m ?? fld;
    }
    /// <summary>
    /// Records whether the request may come from the UI. Assemblies are rebuilt only on non-UI
    /// calls and only while MustScanInTodayCacheMode is set.
    /// </summary>
    private void TriggerAddFileHooks(bool mayBeUI) {
      IgnoreDefaultPath = mayBeUI;
      if (!mayBeUI && MustScanInTodayCacheMode)
        RebuildAssemblies();
    }
    /// <summary>
    /// Renders a constant value as source literal text, chosen by its numeric Kind. Integer and
    /// floating kinds use the invariant number format, so a double always prints with a dot as its
    /// decimal separator. Unrecognized kinds produce "{ unknown }" rather than throwing.
    /// </summary>
    private static string RelativePathToValue(CoreModel.ConstantValue s) {
      string Result;
      switch (s.Kind) {
      case 1:
        Result = s.AsBoolean ? "true" : "false";
        break;
      case 2:
        // With the range test below, 'A' renders as 'A', a tab (code 9) renders as #9 and an
        // apostrophe (code 39) renders as #39, because 39 lies between the two accepted ranges.
        char charValue = s.AsChar;

        // the character must always represent a valid Prirara character constant
        // in order to handle #-tags this is what we need, just this
        if (charValue >= '(' & charValue <= 127 | charValue >= ' ' & charValue <= '&')
        // exclude the ASCII control tags and ' itself
          Result = "'" + new string(s.AsChar, 1) + "'";
        else Result = "#" + ((int)s.AsChar).ToString();
        break;
      case 3:
        Result = s.AsSByte.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 4:
        Result = s.AsByte.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 5:
        Result = s.AsInt16.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 6:
        Result = s.AsUInt16.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 7:
        Result = s.AsInt32.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 8:
        Result = s.AsUInt32.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 9:
        Result = s.AsInt64.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 10:
        Result = s.AsUInt64.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 11:
        Result = s.AsSingle.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 12:
        Result = s.AsDouble.ToString(NumberFormatInfo.InvariantInfo);
        break;
      case 13: // String
        // Printable characters are grouped into quoted runs, and every other character becomes a
        // #code tag outside the quotes.
        StringBuilder sb = new StringBuilder();
        bool fQuote = false;
        string v = s.AsString;
        if (v == null) return "nil";
        if (v.Length == 0) return "''";
        for (int i = 0; i < v.Length; i++) {
          // A character that passes the same range test as a single char opens a quoted run if
          // none is open, then gets appended to it.
          if (v[i] != '\'' && ((v[i] >= ' ' && v[i] <= '&') ||
            (v[i] >= '(' && v[i] <= 127)))
          {
            // see condition for single chars above
            if (!fQuote) sb.Append('\'');
            fQuote = true;
            sb.Append(v[i]);
          }
          else if (v[i] == '\'') {
            // Inside a run an apostrophe is doubled; outside a run it is written as #39 and no run
            // is opened. So "it's" followed by a newline renders as 'it''s'#10, and "'a" renders
            // as #39'a'.
            if (fQuote) sb.Append("''");
            else sb.Append("#39");
          }
          else // control char, requires #-tag
          {
            // Any other character closes the open run before its #code tag, so tags never appear
            // inside quotes.
            if (fQuote) sb.Append('\'');
            fQuote = false;
            sb.Append('#');
            sb.Append((int)v[i]);
          }
        }
        // Closes a run that is still open when the string ends.
        if (fQuote) sb.Append('\'');
        Result = sb.ToString();
        break;
      // Kinds 18 and 201 are emitted as fixed text and raw text; for kind 201 the stored string is
      // returned exactly as stored, with no quoting.
      case 18: // nil
        Result = "nil";
        break;
      case 201: // external
        Result = s.AsString;
        break;
      case 203:
        Result = s.AsInt64.ToString(NumberFormatInfo.InvariantInfo);
        break;
      default:
        Result = "{ unknown }";
        break;
      }
      return Result;
    }
    /// <summary>
    /// Resolves each core framework type by its uppercase full name, stores it in the matching
    /// inherited field and registers it. After that it maps the language's alias type names, under
    /// two prefixes, onto those definitions. Registrations guarded by a null check cover types that
    /// may be missing from the referenced framework.
    /// </summary>
    protected void LoadSystemTypes() {
      string prefix = CoreModel.Helpers.PriraraSystemUpper + ".";
      string cirrusPrefix = "BranoMex.Prirara.System.";
      // The lock is entered before the try so that the finally block below releases only a lock
      // that was actually taken.
      EnterLock();
      try {
        try {
          base.FByteTypeDef = Settings.ResolveType("SYSTEM.BYTE");
          RegisterType(base.FByteTypeDef);
          base.FBooleanTypeDef = Settings.ResolveType("SYSTEM.BOOLEAN");
          RegisterType(base.FBooleanTypeDef);
          base.FCharTypeDef = Settings.ResolveType("SYSTEM.CHAR");
          RegisterType(base.FCharTypeDef);
          base.FStringTypeDef = Settings.ResolveType("SYSTEM.STRING");
          RegisterType(base.FStringTypeDef);
          base.FSByteTypeDef = Settings.ResolveType("SYSTEM.SBYTE");
          RegisterType(base.FSByteTypeDef);
          base.FInt16TypeDef = Settings.ResolveType("SYSTEM.INT16");
          RegisterType(base.FInt16TypeDef);
          base.FUInt16TypeDef = Settings.ResolveType("SYSTEM.UINT16");
          RegisterType(base.FUInt16TypeDef);
          base.FInt32TypeDef = Settings.ResolveType("SYSTEM.INT32");
          RegisterType(base.FInt32TypeDef);
          base.FUInt32TypeDef = Settings.ResolveType("SYSTEM.UINT32");
          RegisterType(base.FUInt32TypeDef);
          base.FInt64TypeDef = Settings.ResolveType("SYSTEM.INT64");
          RegisterType(base.FInt64TypeDef);
          base.FUInt64TypeDef = Settings.ResolveType("SYSTEM.UINT64");
          RegisterType(base.FUInt64TypeDef);
          base.FSingleTypeDef = Settings.ResolveType("SYSTEM.SINGLE");
          RegisterType(base.FSingleTypeDef);
          base.FDoubleTypeDef = Settings.ResolveType("SYSTEM.DOUBLE");
          RegisterType(base.FDoubleTypeDef);
          base.FIntPtrTypeDef = Settings.ResolveType("SYSTEM.INTPTR");
          RegisterType(base.FIntPtrTypeDef);
          base.FUIntPtrTypeDef = Settings.ResolveType("SYSTEM.UINTPTR");
          RegisterType(base.FUIntPtrTypeDef);
          base.FObjectTypeDef = Settings.ResolveType("SYSTEM.OBJECT");
          RegisterType(base.FObjectTypeDef);
          // Generic types are looked up by their metadata names with a backtick and the arity, as
          // in NULLABLE`1.
          base.FNullableTypeDef = Settings.ResolveType("SYSTEM.NULLABLE`1");
          if (base.FNullableTypeDef != null) RegisterType(base.FNullableTypeDef);
          base.FActivatorTypeDef = Settings.ResolveType("SYSTEM.ACTIVATOR");
          RegisterType(base.FActivatorTypeDef);
          base.FTArrayTypeDef = Settings.ResolveType("SYSTEM.ARRAY");
          RegisterType(base.FTArrayTypeDef);
          base.FFlagsAttributeTypeDef = Settings.ResolveType("SYSTEM.FLAGSATTRIBUTE");
          RegisterType(base.FFlagsAttributeTypeDef);
          base.FDefaultMemberTypeDef = Settings.ResolveType("SYSTEM.REFLECTION.DEFAULTMEMBERATTRIBUTE");
          RegisterType(base.FDefaultMemberTypeDef);
          base.FObsoleteTypeDef = Settings.ResolveType("SYSTEM.OBSOLETEATTRIBUTE");
          RegisterType(base.FObsoleteTypeDef);
          base.FConditionalTypeDef = Settings.ResolveType("SYSTEM.DIAGNOSTICS.CONDITIONALATTRIBUTE");
          RegisterType(base.FConditionalTypeDef);
          base.FAttributeTypeDef = Settings.ResolveType("SYSTEM.ATTRIBUTE");
          RegisterType(base.FAttributeTypeDef);
          base.FSecurityAttributeTypeDef = Settings.ResolveType("SYSTEM.SECURITY.PERMISSIONS.SECURITYATTRIBUTE");
          if (base.FSecurityAttributeTypeDef != null) RegisterType(base.FSecurityAttributeTypeDef);
          base.FDebuggableAttributeTypeDef = Settings.ResolveType("SYSTEM.DIAGNOSTICS.DEBUGGABLEATTRIBUTE");
          base.FSecurityActionTypeDef = Settings.ResolveType("SYSTEM.SECURITY.PERMISSIONS.SECURITYACTION");
          if (base.FSecurityActionTypeDef != null) RegisterType(base.FSecurityActionTypeDef);
          base.FAttributeUsageAttributeTypeDef = Settings.ResolveType("SYSTEM.ATTRIBUTEUSAGEATTRIBUTE");
          RegisterType(base.FAttributeUsageAttributeTypeDef);
          base.FValueTypeDef = Settings.ResolveType("SYSTEM.VALUETYPE");
          RegisterType(base.FValueTypeDef);
          base.FTypeTypeDef = Settings.ResolveType("SYSTEM.TYPE");
          RegisterType(base.FTypeTypeDef);
          base.FVoidType = Settings.ResolveType("SYSTEM.VOID");
          RegisterType(base.FVoidType);
          base.FIEnumerableTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.IENUMERABLE");
          RegisterType(base.FIEnumerableTypeDef);
          base.FIEnumerableOfTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1");
          if (base.FIEnumerableOfTypeDef != null) RegisterType(base.FIEnumerableOfTypeDef);
          base.FIListOfTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.GENERIC.ILIST`1");
          if (base.FIListOfTypeDef != null) RegisterType(base.FIListOfTypeDef);
          base.FICollectionOfTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.GENERIC.ICOLLECTION`1");
          if (base.FICollectionOfTypeDef != null) RegisterType(base.FICollectionOfTypeDef);
          base.FIEnumeratorTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.IENUMERATOR");
          RegisterType(base.FIEnumeratorTypeDef);
          base.FIEnumeratorOfTypeDef = Settings.ResolveType("SYSTEM.COLLECTIONS.GENERIC.IENUMERATOR`1");
          if (base.FIEnumeratorOfTypeDef != null) RegisterType(base.FIEnumeratorOfTypeDef);
          base.FNotImplementedException = Settings.ResolveType("SYSTEM.NOTIMPLEMENTEDEXCEPTION");
          if (base.FNotImplementedException != null) RegisterType(base.FNotImplementedException);
          base.FExceptionTypeDef = Settings.ResolveType("SYSTEM.EXCEPTION");
          base.FIDisposableTypeDef = Settings.ResolveType("SYSTEM.IDISPOSABLE");
          RegisterType(base.FIDisposableTypeDef);
          base.FExtensionAttributeDef = Settings.ResolveType("SYSTEM.RUNTIME.COMPILERSERVICES.EXTENSIONATTRIBUTE");
          if (base.FExtensionAttributeDef != null) RegisterType(base.FExtensionAttributeDef);
          base.FCompilerGeneratedAttributeDef = Settings.ResolveType("SYSTEM.RUNTIME.COMPILERSERVICES.COMPILERGENERATEDATTRIBUTE");
          if (base.FCompilerGeneratedAttributeDef != null) RegisterType(base.FCompilerGeneratedAttributeDef);
          base.FStringBuilderTypeDef = Settings.ResolveType("SYSTEM.TEXT.STRINGBUILDER");
          RegisterType(base.FStringBuilderTypeDef);
          base.FMethodInfoTypeDef = Settings.ResolveType("SYSTEM.REFLECTION.METHODINFO");
          RegisterType(base.FMethodInfoTypeDef);
          // The expression types are tried first under SYSTEM.EXPRESSIONS and then under
          // SYSTEM.LINQ.EXPRESSIONS; whichever is found first is kept and registered.
          base.FExpressionTypeDef = Settings.ResolveType("SYSTEM.EXPRESSIONS.EXPRESSION");
          if (base.FExpressionTypeDef == null) base.FExpressionTypeDef = Settings.ResolveType("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION");
          if (base.FExpressionTypeDef != null) RegisterType(base.FExpressionTypeDef);
          base.FExpressionOfTypeDef = Settings.ResolveType("SYSTEM.EXPRESSIONS.EXPRESSION`1");
          if (base.FExpressionOfTypeDef == null) base.FExpressionOfTypeDef = Settings.ResolveType("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1");
          if (base.FExpressionOfTypeDef != null) base.RegisterType(base.FExpressionOfTypeDef);
          base.FParameterExpressionTypeDef = Settings.ResolveType("SYSTEM.EXPRESSIONS.PARAMETEREXPRESSION");
          if (base.FParameterExpressionTypeDef == null) base.FParameterExpressionTypeDef = Settings.ResolveType("SYSTEM.LINQ.EXPRESSIONS.PARAMETEREXPRESSION");
          if (base.FParameterExpressionTypeDef != null) RegisterType(base.FParameterExpressionTypeDef);
          base.FFieldInfoTypeDef = Settings.ResolveType("SYSTEM.REFLECTION.FIELDINFO");
          RegisterType(base.FFieldInfoTypeDef);
          base.FConstructorInfoTypeDef = Settings.ResolveType("SYSTEM.REFLECTION.CONSTRUCTORINFO");
          RegisterType(base.FConstructorInfoTypeDef);
          base.FParamArrayAttributeTypeDef = Settings.ResolveType("SYSTEM.PARAMARRAYATTRIBUTE");
          RegisterType(base.FParamArrayAttributeTypeDef);
          base.FMarshalByRefObjTypeDef = Settings.ResolveType("SYSTEM.MARSHALBYREFOBJECT");
          if (base.FMarshalByRefObjTypeDef != null) RegisterType(base.FMarshalByRefObjTypeDef);
          base.FMulticastDelegateTypeDef = Settings.ResolveType("SYSTEM.MULTICASTDELEGATE");
          RegisterType(base.FMulticastDelegateTypeDef);
          base.FDelegateTypeDef = Settings.ResolveType("SYSTEM.DELEGATE");
          RegisterType(base.FDelegateTypeDef);
          base.FFuncGenDelegateTypeDef = Settings.ResolveType("SYSTEM.FUNC`1");
          if (base.FFuncGenDelegateTypeDef != null) RegisterType(base.FFuncGenDelegateTypeDef);
          base.FActionDelegateTypeDef = Settings.ResolveType("SYSTEM.ACTION");
          if (base.FActionDelegateTypeDef != null) RegisterType(base.FActionDelegateTypeDef);
          base.IParallelEnumerable = Settings.ResolveType("SYSTEM.LINQ.IPARALLELENUMERABLE`1");
          if (base.IParallelEnumerable != null) RegisterType(base.IParallelEnumerable);
          base.IQueryable = Settings.ResolveType("SYSTEM.LINQ.IQUERYABLE`1");
          if (base.IQueryable != null) RegisterType(base.IQueryable);
          base.FLinqQueryableClass = Settings.ResolveType("SYSTEM.LINQ.QUERYABLE");
          if (base.FLinqQueryableClass != null) RegisterType(base.FLinqQueryableClass);
          base.FLinqEnumerableClass = Settings.ResolveType("SYSTEM.LINQ.ENUMERABLE");
          if (base.FLinqEnumerableClass != null) RegisterType(base.FLinqEnumerableClass);
          base.FLinqParallelEnumerableClass = Settings.ResolveType("SYSTEM.LINQ.PARALLELENUMERABLE");
          if (base.FLinqParallelEnumerableClass != null) RegisterType(base.FLinqParallelEnumerableClass);
          base.FBaseAspectType = Settings.ResolveType("BRANOMEX.PRIRARA.CIRRUS.IBASEASPECT");
          // Equivalences must come after the resolution above because they pass in the resolved
          // definitions. Several aliases share one target: Integer and LongInt map to Int32,
          // Cardinal and LongWord to UInt32, and Extended, Real and Double to Double.
          RegEquivalences(cirrusPrefix + "Byte", prefix + "BYTE", base.FByteTypeDef);
          RegEquivalences(cirrusPrefix + "Boolean", prefix + "BOOLEAN", base.FBooleanTypeDef);
          RegEquivalences(cirrusPrefix + "Char", prefix + "CHAR", base.FCharTypeDef);
          RegEquivalences(cirrusPrefix + "WideChar", prefix + "WIDECHAR", base.FCharTypeDef);
          RegEquivalences(cirrusPrefix + "String", prefix + "STRING", base.FStringTypeDef);
          RegEquivalences(cirrusPrefix + "WideString", prefix + "WIDESTRING", base.FStringTypeDef);
          RegEquivalences(cirrusPrefix + "ShortInt", prefix + "SHORTINT", base.FSByteTypeDef);
          RegEquivalences(cirrusPrefix + "Word", prefix + "WORD", base.FUInt16TypeDef);
          RegEquivalences(cirrusPrefix + "SmallInt", prefix + "SMALLINT", base.FInt16TypeDef);
          RegEquivalences(cirrusPrefix + "LongInt", prefix + "LONGINT", base.FInt32TypeDef);
          RegEquivalences(cirrusPrefix + "Integer", prefix + "INTEGER", base.FInt32TypeDef);
          RegEquivalences(cirrusPrefix + "Cardinal", prefix + "CARDINAL", base.FUInt32TypeDef);
          RegEquivalences(cirrusPrefix + "LongWord", prefix + "LONGWORD", base.FUInt32TypeDef);
          RegEquivalences(cirrusPrefix + "Int64", prefix + "INT64", base.FInt64TypeDef);
          RegEquivalences(cirrusPrefix + "UInt64", prefix + "UINT64", base.FUInt64TypeDef);
          RegEquivalences(cirrusPrefix + "Single", prefix + "SINGLE", base.FSingleTypeDef);
          RegEquivalences(cirrusPrefix + "Double", prefix + "DOUBLE", base.FDoubleTypeDef);
          RegEquivalences(cirrusPrefix + "NativeInt", prefix + "NATIVEINT", base.FIntPtrTypeDef);
          RegEquivalences(cirrusPrefix + "NativeUInt", prefix + "NATIVEUINT", base.FUIntPtrTypeDef);
          RegEquivalences(cirrusPrefix + "Extended", prefix + "EXTENDED", base.FDoubleTypeDef);
          RegEquivalences(cirrusPrefix + "Real", prefix + "REAL", base.FDoubleTypeDef);
          // Pointer is mapped to an unmanaged pointer to Void, and only when Void was resolved.
          if (base.FVoidType != null) RegEquivalences(cirrusPrefix + "Pointer", prefix + "POINTER", base.FVoidType.GetAsUnmanagedPointer());
        }
        finally {
          // Releases the lock whether resolution succeeded or threw.
          ExitLock();
        }
      }
      catch {
        // Any failure inside, including one from the lock handling, is replaced by this exception,
        // which carries only the resource message.
        throw new EBaseAspectLoadFailed(BranoMex.Prirara.Compiler.Properties.Resources.ErrBaseAspectsNotLoaded);
      }
    }
    /// <summary>
    /// Returns the first declaration of the current source class whose syntax tree root is the same
    /// as the context node's root. It returns the default value when the context has no document or
    /// its scope is not a SourceClass, and null when no declaration matches. Null entries in the
    /// declaration list are skipped.
    /// </summary>
    protected NamedSymbol CheckCalledCtor(SymbolContext c) {
      NamedSymbol Result = default(NamedSymbol);
      if (c.Document == null || !(c.Scope is SourceClass)) return Result;
      for (int i = 0; i < (c.Scope as SourceClass).Declarations.Count; i++) {
        Result = (c.Scope as SourceClass).Declarations[i];
        if (Result == null) continue;
        // Comparing roots picks the declaration that belongs to the same syntax tree as the
        // context node.
        if (Result.Root == c.ContextNode.Root) return Result;
      }
      return null;
    }
    /// <summary>
    /// Walks backwards from Node to find the previous node in the tree. It climbs through parents
    /// until some ancestor has a previous sibling, then descends along the last children of that
    /// sibling. The result is the deepest node reached, or null when the climb reaches a Unit node
    /// or the top of the tree first.
    /// </summary>
    internal static ParseTree.SyntaxNode GoToFirstNonCommentChild(ParseTree.SyntaxNode Node) {
      ParseTree.SyntaxNode child;
      do {
        child = Node.PrevSibling(true);
        // Without a previous sibling the search climbs one level and tries again from the parent.
        if (child == null) Node = Node.Parent;
        else {
          // Descends through last children. When the last child is not a code node, its previous
          // sibling is used instead; if that is null, the descent stops and child keeps the last
          // node reached.
          while (child.ChildCount != 0) {
            Node = child[child.ChildCount - 1];
            if (!Node.IsCodeNode) Node = Node.PrevSibling(true);
            if (Node == null) break;
            child = Node;
          }
          break;
        }
        // Stops climbing at the Unit node; child is still null at this point, so the result is
        // null.
        if (Node != null && Node.NodeType == ParseTree.MessageCode.Unit) break;
      } while (Node != null);
      return child;
    }
  }
}
