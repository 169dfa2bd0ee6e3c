/*
 * Defines data holders for a compiler and its output stage: a typed list of compiler messages,
 * descriptions of referenced assemblies and embedded resources, symbol and scope records, an error
 * message type, and a helper that expands path macros. A CompileReference is usually filled from
 * an AssemblyName through LoadAssemblyName, which routes the version through the same check as the
 * Version setter. A SymbolDefinition gets its names and hash from Initialize, and IsTopLevel
 * caches its answer after the first scan of the symbol's scopes. A TypeSymbol builds its
 * ScopeEntry on first access. PathMacroExpander.Expand replaces $(...) macros first and then
 * resolves a leading {MONO} or {MONOFRAMEWORK} prefix.
 */
using CoreModel;
using DeclarationInfo = Prirara.Compiler.DeclarationInfo;
namespace Compilation {
    /// <summary>
    /// Typed wrapper over CollectionBase for CompilerMessage items; the indexer casts each stored
    /// object back to CompilerMessage.
    /// </summary>
    public class MessageList : System.Collections.CollectionBase {

        public MessageList() {
        }
        public int Add(Compiler.CompilerMessage  message) {
            return List.Add(message);
        }
        /// <summary>
        /// Scans from the front and returns the first position whose item matches under the ==
        /// operator, or -1 when nothing matches.
        /// </summary>
        public int IndexOf(Compiler.CompilerMessage  message) {
            for (int index = 0; index < List.Count; index++)
                if (this[index] == message) return index;
            return -1;
        }
        public void Insert(int index, Compiler.CompilerMessage  message) {
            List.Insert(index, message);
        }
        public void Remove(Compiler.CompilerMessage  message) {
            List.Remove(message);
        }
        /// <summary>
        /// Returns the stored item that matches under ==, not the argument itself, or null when
        /// none matches.
        /// </summary>
        public Compiler.CompilerMessage  Find(Compiler.CompilerMessage  message) {
            Compiler.CompilerMessage  result = null;
            foreach (Compiler.CompilerMessage  item in this)
                if (item == message) {
                    result = item;
                    break;
                }
            return result;
        }
        /// <summary>
        /// Because Find returns null both for a stored null and for no match, Contains(null) is
        /// false even if the list holds a null.
        /// </summary>
        public bool Contains(Compiler.CompilerMessage  message) {
            return Find(message) != null;
        }
        /// <summary>
        /// The IndexerName attribute gives the indexer the name Item in metadata; the getter throws
        /// on an out-of-range index, as the underlying list does.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public Compiler.CompilerMessage  this[int index] { get { return (Compiler.CompilerMessage ) List[index]; } set { List[index] = value; } }
}
}
namespace Compilation {
    /// <summary>
    /// Adds a settable ReferenceName to the reference description it inherits.
    /// </summary>
    public class AssemblyReference : BranoMex.Prirara.Output.DotNet.CompileReference {
        private string referenceName;
        public string ReferenceName { get { return referenceName; } set { referenceName = value; } }
        public AssemblyReference() {
        }
    }
}
namespace BranoMex.Prirara.Output.DotNet {
    /// <summary>
    /// Serializable record of one referenced assembly: identity, key data, version and alias, plus
    /// friend-assembly settings.
    /// </summary>
    [System.Serializable()]
    public class CompileReference {
        private bool FIgnoreVersion;
        private bool FFriendly;
        private System.Collections.Generic.List<string> FFriendlyNames;
        private string FAlias;
        private string FFullAssemblyName;
        private byte[] FHash;
        private string FLocale;
        private string FName;
        private byte[] FPublicKey;
        private byte[] FPublicKeyToken;
        /// <summary>
        /// Four parts when filled by LoadAssemblyName (major, minor, build, revision); null means
        /// no version is known.
        /// </summary>
        private ushort[] FVersion;

        public bool IgnoreVersion { get { return FIgnoreVersion; } set { FIgnoreVersion = value; } }
        public bool Friendly { get { return FFriendly; } set { FFriendly = value; } }
        public System.Collections.Generic.List<string> FriendlyNames { get { return FFriendlyNames; } set { FFriendlyNames = value; } }
        public string Alias { get { return FAlias; } set { FAlias = value; } }
        public string FullAssemblyName { get { return FFullAssemblyName; } set { FFullAssemblyName = value; } }
        public byte[] Hash { get { return FHash; } set { FHash = value; } }
        public string Locale { get { return FLocale; } set { FLocale = value; } }
        public string Name { get { return FName; } set { FName = value; } }
        public byte[] PublicKey { get { return FPublicKey; } set { FPublicKey = value; } }
        public byte[] PublicKeyToken { get { return FPublicKeyToken; } set { FPublicKeyToken = value; } }
        /// <summary>
        /// The setter goes through SetVersion, so an empty array is rejected while null clears the
        /// version.
        /// </summary>
        public ushort[] Version { get { return FVersion; } set {
            SetVersion(value); } }

        public CompileReference() {
        }
        /// <summary>
        /// Copies name, full name and public key token from the AssemblyName. When the AssemblyName
        /// has no version, the existing Version value is left as it was.
        /// </summary>
        public void LoadAssemblyName(System.Reflection.AssemblyName  assemblyName) {
            Name = assemblyName.Name;
            FullAssemblyName = assemblyName.FullName;
            PublicKeyToken = assemblyName.GetPublicKeyToken();
            if (assemblyName.Version != null) {
                // Each Version part is an int cast to ushort without a range check; a part of -1,
                // which System.Version uses for an unset build or revision, becomes 65535.
                ushort[] version = new ushort[4];
                version[0] = (ushort)assemblyName.Version.Major;
                version[1] = (ushort)assemblyName.Version.Minor;
                version[2] = (ushort)assemblyName.Version.Build;
                version[3] = (ushort)assemblyName.Version.Revision;
                Version = version;
            }
        }

        /// <summary>
        /// Stores the array as given, so later changes to the caller's array show through Version;
        /// a zero-length array throws "Invalid version".
        /// </summary>
        private void SetVersion(ushort[] version) {
            if (version == null) {
                FVersion = null;
            } else {
                if ((version == null) || (version.Length == 0)) throw new System.Exception("Invalid version");
                FVersion = version;
            }
        }
    }
}
namespace BranoMex.Prirara.Output.AbstractOutput {
    /// <summary>
    /// Serializable record of a named resource: its raw bytes, a visibility flag and a language
    /// string.
    /// </summary>
    [System.Serializable()]
    public class Resource {
        private string FName;
        private bool FPublic;
        private byte[] FData;
        private string FLanguage;

        public Resource() {
        }
        public string Name { get { return FName; } set { FName = value; } }
        public bool Public { get { return FPublic; } set { FPublic = value; } }
        public byte[] Data { get { return FData; } set { FData = value; } }
        public string Language { get { return FLanguage; } set { FLanguage = value; } }
    }
}
namespace CodeModel {
    public sealed partial class SymbolDefinition : ParameterSymbol, SourceLocation, INamedSymbol, IMemberSymbol, IScope {

        /// <summary>
        /// The owner passed at construction; there is no setter, so it stays fixed for the symbol's
        /// lifetime.
        /// </summary>
        private IAccessibleMember owner;
        internal AttributeList scopes;
        private object userData;
        private IDeclarationContext declarationContext;
        private string resolvedFileName;
        /// <summary>
        /// Holds the outcome of name resolution for this symbol; it is null until assigned.
        /// </summary>
        private ResolutionInfo resolution;
        private string sourceName;
        private SourcePosition position;
        private bool isReferenced;
        /// <summary>
        /// Backing field shared by ParentScope, ScopeType and Type, so setting either ScopeType or
        /// Type changes all three.
        /// </summary>
        private TypeReference parentScope;
        /// <summary>
        /// Backing field for both Initializer and DefaultValue; the two properties always read and
        /// write the same value.
        /// </summary>
        private ExpressionNode initializer;
        private object tag;
        private bool isLocked;
        private int nameHash;
        /// <summary>
        /// Cache for IsTopLevel: 0 means not yet computed, 1 means true and 2 means false.
        /// </summary>
        private int topLevelState;

        public SymbolDefinition(IAccessibleMember  owner) {
            this.owner = owner;
            position = new SourcePosition();
        }
        public MemberKind Accessibility { get { return MemberKind.None; } }
        public string Prefix { get { return  ""; } }
        public ExpressionNode Initializer { get { return initializer; } set { initializer = value; } }
        public override ExpressionNode DefaultValue { get { return initializer; } set { initializer = value; } }
        public object Tag { get { return tag; } set { tag = value; } }
        /// <summary>
        /// Non-null only when the initializer is a ConstantInitializer; any other expression kind,
        /// or no initializer, gives null.
        /// </summary>
        public ConstantValue Value {
            get {
                if (Initializer == null) return null;
                return Initializer is ConstantInitializer constant ? constant.Value : null;
            }
        }

        public int NameHash { get { return nameHash; } }
        string INamedSymbol.Name { get { return sourceName; } }
        string INamedSymbol.FullName { get { return resolvedFileName; } }
        public TypeReference ParentScope { get { return parentScope; } }
        public object UserData { get { return userData; } set { userData = value; } }
        /// <summary>
        /// Sets the source name both here and on the inherited Name property. When resolvedName is
        /// null it is derived from the source name by Helpers.ToUpperFast. The hash is taken from
        /// the resolved name, so two symbols with equal resolved names get equal NameHash values.
        /// </summary>
        public void Initialize(string newSourceName, string resolvedName) {
            sourceName = newSourceName;
            Name = newSourceName;
            if (resolvedName == null) resolvedName = Helpers.ToUpperFast(sourceName);
            resolvedFileName = resolvedName;
            nameHash = Helpers.GetStringHash(resolvedFileName);
        }
        public AttributeList Scopes { get { return scopes; } set { scopes = value; } }
        public TypeReference  ScopeType { get { return parentScope; } set { parentScope = value; } }
        public override TypeReference Type { get { return parentScope; } set { parentScope = value; } }
        public IDeclarationContext  DeclarationContext { get { return declarationContext; } set { declarationContext = value; } }
        public string  ResolvedFileName { get { return resolvedFileName; } }
        public ResolutionInfo  Resolution { get { return resolution; } set { resolution = value; } }
        public string  SourceName { get { return sourceName; } }
        public SourcePosition  Position { get { return position; } }
        public bool  IsReferenced { get { return isReferenced; } set { isReferenced = value; } }
        public bool  IsLocked { get { return isLocked; } set { isLocked = value; } }
        /// <summary>
        /// A locked symbol reports true without touching the cache. Otherwise the first evaluation
        /// is stored in topLevelState and later calls return it, so scopes added or changed
        /// afterwards are not seen.
        /// </summary>
        public bool  IsTopLevel {
            get {
                if (isLocked) {
                    return true;
                }
                if (topLevelState == 1) {
                    return true;
                }
                if (topLevelState == 2) {
                    return false;
                }
                // Marked false before scanning, so a null scope list or a scan with no match
                // leaves the cached answer as false.
                topLevelState = 2;
                if (scopes == null) {
                    return false;
                }
                // Walks scopes from last to first and takes each entry's Type, or its Symbol's
                // ResolvedType when Type is null. For example, with three scopes where the last
                // has no Type but its Symbol resolves to T, and T.Info.CanonicalType is T itself,
                // the result is true and 1 is cached.
                for (int index = scopes.Count - 1; index >= 0; index--) {
                    TypeReference type = scopes[index].Type;
                    if (type == null && scopes[index].Symbol != null) type = scopes[index].Symbol.ResolvedType;
                    if (type != null && type.Info.CanonicalType == type) {
                        topLevelState = 1;
                        return true;
                    }
                }
                return false;
            }
        }
        public IAccessibleMember  Owner { get { return owner; } }

        /// <summary>
        /// Reports 0 when no scope list is attached, which GetScope does not guard against.
        /// </summary>
        public int ScopeCount { get { if (scopes != null) return scopes.Count; else return 0; } }

        /// <summary>
        /// Requires an attached scope list and an index below ScopeCount.
        /// </summary>
        public CustomAttribute GetScope(int index) {
            return scopes[index];
        }
    }
    /// <summary>
    /// Mutable record of a resolution attempt: whether it succeeded, was ambiguous, at what depth,
    /// and the expression it resolved to.
    /// </summary>
    public class ResolutionInfo {
        private bool isResolved;
        private bool isAmbiguous;
        private int depth;
        private ExpressionNode target;

        public bool IsResolved { get { return isResolved; } set { isResolved = value; } }
        public bool IsAmbiguous { get { return isAmbiguous; } set { isAmbiguous = value; } }
        public int Depth { get { return depth; } set { depth = value; } }
        public ExpressionNode Target { get { return target; } set { target = value; } }
        public ResolutionInfo() {
        }
    }
    /// <summary>
    /// Expression node holding a ConstantValue; each typed constructor creates the value for the
    /// given type and then sets it through the matching As... accessor or Value.
    /// </summary>
    public sealed class ConstantInitializer : ExpressionNode {
        private ConstantValue constantValue;
        private ExpressionNode expression;

        /// <summary>
        /// Leaves the constant value null, so SymbolDefinition.Value reports null for such an
        /// initializer until Value is assigned.
        /// </summary>
        public ConstantInitializer() {
        }
        public ConstantInitializer(TypeReference  type) {
            constantValue = new ConstantValue(type);
        }
        public ConstantInitializer(TypeReference  type, bool  flag) {
            constantValue = new ConstantValue(type);
            constantValue.AsBoolean = flag;
        }
        public ConstantInitializer(TypeReference  type, object  data) {
            constantValue = new ConstantValue(type);
            constantValue.Value = data;
        }
        public ConstantInitializer(TypeReference  type, string  text) {
            constantValue = new ConstantValue(type);
            constantValue.AsString = text;
        }
        public ConstantInitializer(TypeReference  type, int  number) {
            constantValue = new ConstantValue(type);
            constantValue.AsInt32 = number;
        }
        public override ValueKind ValueKind { get { return ValueKind.Constant; } }
        public ConstantValue Value { get { return constantValue; } set { constantValue = value; } }
        public ExpressionNode Expression { get { return expression; } set { expression = value; } }
    }
    /// <summary>
    /// List of ScopeEntry items that also carries member declarations, a container expression and
    /// sealed and generic flags.
    /// </summary>
    public class ScopeList : System.Collections.Generic.List<ScopeEntry> {
        private System.Collections.Generic.List<DeclarationInfo> members;
        private bool isSealed;
        private ExpressionNode container;
        private bool isGeneric;

        public System.Collections.Generic.List<DeclarationInfo> Members { get { return members; } set { members = value; } }
        public bool IsSealed { get { return isSealed; } set { isSealed = value; } }
        public ExpressionNode Container { get { return container; } set { container = value; } }
        public bool IsGeneric { get { return isGeneric; } set { isGeneric = value; } }
        public ScopeList() {
        }
    }
    /// <summary>
    /// One scope record tied to a TypeSymbol, with an optional child scope list, a method role and
    /// its own list of ScopeItem entries.
    /// </summary>
    public class ScopeEntry {
        private ScopeList childScopes;
        private TypeSymbol symbol;
        private MethodDefinition role;
        private bool isActive;

        public ScopeList ChildScopes { get { return childScopes; } set { childScopes = value; } }
        /// <summary>
        /// Set only by the constructor; there is no setter.
        /// </summary>
        public TypeSymbol Symbol { get { return symbol; } }
        public MethodDefinition Role { get { return role; } set { role = value; } }
        public bool IsActive { get { return isActive; } set { isActive = value; } }
        /// <summary>
        /// Created per instance, so each ScopeEntry starts with its own empty list.
        /// </summary>
        System.Collections.Generic.List<ScopeItem> entries = new System.Collections.Generic.List<ScopeItem>();

        public ScopeEntry(TypeSymbol owner) {
            symbol = owner;
        }
        public System.Collections.Generic.List<ScopeItem> Entries { get { return entries; } }
    }
    public sealed partial class TypeSymbol : ExpressionNode, INamedSymbol, IMemberSymbol, IMemberContainer, IAccessibleMember {
        /// <summary>
        /// Optional enclosing type symbol, set by callers; the constructors do not fill it.
        /// </summary>
        private TypeSymbol parent;
        private ScopeEntry scopeData;
        private ExpressionNode baseType;
        private ElementBase2 origin;
        private ItemList memberList;
        private ExpressionNode declaredType;
        private bool isAbstract;
        private bool isPublic;
        private bool isStaticClass;
        private bool isNested;
        private TypeReference declaringSymbol;
        public TypeSymbol Parent { get { return parent; } set { parent = value; } }
        int INamedSymbol.NameHash { get { return 0; } }
        string INamedSymbol.Name { get { return DisplayName; } }
        bool IAccessibleMember.IsExternal { get { return false; } }
        System.ObsoleteAttribute IAccessibleMember.ObsoleteInfo { get { return null; } }
        AccessLevel IAccessibleMember.Access { get { return AccessLevel.Public; } }
        /// <summary>
        /// Created on first read with this symbol as its owner and reused afterwards, so every
        /// caller sees the same ScopeEntry.
        /// </summary>
        public ScopeEntry ScopeData {
            get {
                if (scopeData == null) scopeData = new ScopeEntry(this);
                return scopeData;
            }
        }
        bool IAccessibleMember.IsAccessible { get { return true; } }
        public ExpressionNode BaseType { get { return baseType; } set { baseType = value; } }

        /// <summary>
        /// Starts with a new ItemList built with a null argument; the flags set here can be changed
        /// later through their setters.
        /// </summary>
        public TypeSymbol(bool  abstractType, bool  publicType, bool  nestedType) {
            memberList = new ItemList(null);
            isAbstract = abstractType;
            isPublic = publicType;
            isNested = nestedType;
        }
        public override ValueKind ValueKind { get { return ValueKind.AnonymousMethod; } }
        /// <summary>
        /// Uses the given list as the member list and leaves the abstract, public and nested flags
        /// false.
        /// </summary>
        public TypeSymbol(ItemList  members) {
            memberList = members;
        }
        public ElementBase2 Origin { get { return origin; } set { origin = value; } }
        public ItemList MemberList { get { return memberList; } }
        public ExpressionNode DeclaredType { get { return declaredType; } set { declaredType = value; } }
        public bool IsAbstract { get { return isAbstract; } set { isAbstract = value; } }
        public bool IsPublic { get { return isPublic; } set { isPublic = value; } }
        public bool IsStaticClass { get { return isStaticClass; } set { isStaticClass = value; } }
        public bool IsNested { get { return isNested; } set { isNested = value; } }
        public TypeReference DeclaringSymbol { get { return declaringSymbol; } set { declaringSymbol = value; } }

        /// <summary>
        /// Reads straight from the member list and throws for an index outside 0..ItemCount-1.
        /// </summary>
        public IScope GetItem(int index) {
            return memberList[index];
        }
        public int ItemCount { get { return memberList.Count; } }
        public IScope Items { get { return memberList; } }
        public System.ComponentModel.EditorBrowsableState Browsability { get { return System.ComponentModel.EditorBrowsableState.Always; } }
        public TypeReference ResolvedType { get { return null; } }
        public string DisplayName { get { return null; } }
        public string FullName { get { return null; } }
        /// <summary>
        /// Taken from the member list, the same object Items returns.
        /// </summary>
        public TypeReference ParentScope { get { return Items.ParentScope; } }
        public object UserData { get { return null; } set { } }
        public MemberKind Accessibility { get { return MemberKind.Public; } }
        public int TypeArity { get { return 0; } }

        /// <summary>
        /// Returns null for any index; a TypeSymbol has no scope attributes of its own.
        /// </summary>
        public CustomAttribute GetScope(int index) {
            return null;
        }

        /// <summary>
        /// Compares the node's Owner to this instance with ==.
        /// </summary>
        internal bool IsOwnedBy(ConstantNode node) {
            return node.Owner == this;
        }
}
    public abstract partial class ElementBase2 : SourceLocation {
        /// <summary>
        /// Free-form payload a caller can attach to the node.
        /// </summary>
        private object data;
        private ElementBase2 parent;
        private SourcePosition position;
        private uint flags;
        public abstract NodeKind2 Kind { get; }

        /// <summary>
        /// Each element gets a fresh SourcePosition; the parent link can be replaced later through
        /// Parent.
        /// </summary>
        protected ElementBase2(ElementBase2 parentElement) {
            parent = parentElement;
            position = new SourcePosition();
        }
        public uint Flags { get { return flags; } set { flags = value; } }
        public object Data { get { return data; } set { data = value; } }
        public ElementBase2 Parent { get { return parent; } set { parent = value; } }
        public SourcePosition Position { get { return position; } set { position = value; } }
    }
}
namespace Build {
    /// <summary>
    /// Compiler message whose category comes from a type string compared against resource strings.
    /// </summary>
    public class ErrorMessage : Compiler.CompilerMessage  {
        private string errorType;
        private string message;
        private string code;

        /// <summary>
        /// Compares errorType against the Hint, Warning and Message resource strings in that order;
        /// any other value, null included, falls through to Error.
        /// </summary>
        public override Compiler.MessageKind   MessageType {
            get {
                if (errorType == BranoMex.Prirara.Compiler.Properties.Resources.StringHint) {
                    return Compiler.MessageKind.Hint;
                }
                if (errorType == BranoMex.Prirara.Compiler.Properties.Resources.StringWarning) {
                    return Compiler.MessageKind.Warning;
                }
                if (errorType == BranoMex.Prirara.Compiler.Properties.Resources.StringMessage) {
                    return Compiler.MessageKind.Message;
                }

                return Compiler.MessageKind.Error;
            }
        }

        /// <summary>
        /// Copies the base fields and then this class's three strings; the source must be an
        /// ErrorMessage, or the cast throws InvalidCastException.
        /// </summary>
        public override void Assign(Compiler.CompilerMessage  source) {
            base.Assign(source);
            errorType = ((ErrorMessage)source).errorType;
            message = ((ErrorMessage)source).message;
            code = ((ErrorMessage)source).code;
        }

        /// <summary>
        /// Builds an instance with empty strings and lets Assign overwrite every field, so the copy
        /// matches the original.
        /// </summary>
        public override Compiler.CompilerMessage  Clone() {
            Compiler.CompilerMessage  result = new ErrorMessage("", "", "");
            result.Assign(this);
            return result;
        }

        public override bool IsError() {
            return true;
        }
        public ErrorMessage(string type, string text, string errorCode) {
            errorType = type;
            message = text;
            code = errorCode;
        }
        /// <summary>
        /// Sets the start line and column on the inherited sourceInfo after the three-string
        /// constructor has run.
        /// </summary>
        public ErrorMessage(string type, string text, string errorCode, string  fileName, int  row, int  column) :this(type, text, errorCode)  {
            sourceInfo.StartLine = row;
            sourceInfo.StartColumn = column;
        }
        public override string ErrorType() {
            return errorType;
        }
        public override string ShortMessageToString() {
            return message;
        }
        public override string Code() {
            return code;
        }
    }
    /// <summary>
    /// Expands $(name) macros in a path, with each instance holding the four paths that one Expand
    /// call needs.
    /// </summary>
    internal class PathMacroExpander {
        private string frameworkPath;
        private string monoFrameworkPath;
        private string monoPath;
        private string projectPath;

        /// <summary>
        /// Private, so instances are only made inside Expand.
        /// </summary>
        private PathMacroExpander() {
        }
        /// <summary>
        /// Receives a whole match such as "$(Framework)". Dropping the two leading characters and
        /// the last one gives "Framework", which is lowercased to "framework" and mapped to
        /// frameworkPath. "$(%TEMP)" becomes "TEMP" and is read from the environment with its case
        /// kept.
        /// </summary>
        private string EvaluateMacro(System.Text.RegularExpressions.Match  match) {
            string name = match.Groups[0].Value;
            if (name.Length < 3) return "";
            name = name.Substring(2, name.Length - 3);
            if (name.StartsWith("%", System.StringComparison.Ordinal)) {
                name = name.Substring(1);
                return System.Environment.GetEnvironmentVariable(name);
            }
            // Lowercasing happens before the fallback lookup too, so an unknown "$(HOME)" queries
            // the environment variable "home".
            name = name.ToLowerInvariant();
            if (name == "framework") {
                return frameworkPath;
            }
            if (name == "monoframework") {
                return monoFrameworkPath;
            }
            if (name == "mono") {
                return monoPath;
            }
            if (name == "project") {
                return projectPath;
            }
            return System.Environment.GetEnvironmentVariable(name);
        }
        public static string Expand(string text, string framework, string mono, string monoFramework, string project) {
            PathMacroExpander expander = new PathMacroExpander();
            expander.frameworkPath = framework;
            expander.monoPath = mono;
            expander.monoFrameworkPath = monoFramework;
            expander.projectPath = project;
            // The lazy pattern ends each macro at the first ")", so "$(a)$(b)" gives two matches.
            // Because "." excludes newlines by default, a macro cannot span lines.
            text = System.Text.RegularExpressions.Regex.Replace(text, @"\$\(.*?\)", new System.Text.RegularExpressions.MatchEvaluator(expander.EvaluateMacro), System.Text.RegularExpressions.RegexOptions.Multiline);
            // The prefix is checked after macro replacement, so a macro that expands to a text
            // starting with {MONO} is also resolved. "{MONOFRAMEWORK}" does not start with
            // "{MONO}" because its sixth character differs, so the two branches do not overlap.
            if (text.StartsWith("{MONO}", System.StringComparison.OrdinalIgnoreCase)) {
                // Six characters is the length of "{MONO}"; for example "{MONO}/lib/a.dll" on a
                // '/' system becomes "/lib/a.dll" here.
                text = text.Substring(6);
                // A leading separator is removed because Path.Combine returns the second path
                // alone when it is rooted, which would discard the mono directory.
                if (text.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString(), System.StringComparison.Ordinal)) {
                    text = text.Substring(1);
                }
                text = System.IO.Path.Combine(mono, text);
            } else if (text.StartsWith("{MONOFRAMEWORK}", System.StringComparison.OrdinalIgnoreCase)) {
                // Fifteen characters is the length of "{MONOFRAMEWORK}"; the separator is then
                // stripped for the same Path.Combine reason.
                text = text.Substring(15);
                if (text.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString(), System.StringComparison.Ordinal)) {
                    text = text.Substring(1);
                }
                text = System.IO.Path.Combine(monoFramework, text);
            }
            return text;
        }
    }
}
