/*
 * Builds and caches the scopes that names are resolved in, and keeps per-unit parse state. Session
 * wires a preprocessing Engine to the project's settings and handlers, turns its events into
 * project diagnostics, and owns a root ScopeContext. ScopeContext.Resolve reuses one scope per
 * member, class or key: it stores method and property scopes on the member's parentType, class
 * scopes on the ClassSymbol, and all other scopes in the project's ScopesByName table. Every scope
 * Resolve creates has the session's root scope as its parent, so it copies that session, rule set
 * and Kind. Many Session properties are aliases over the same few fields.
 */
using Compiler;
using Core;
using Metadata;
using CoreModel;
using FrontEnd;

#region ScopeContext

/// <summary>
/// A resolution scope for one type and member within a session; scopes chain through Parent, and
/// those shared through ScopesByName are marked cached.
/// </summary>
public class ScopeContext: ResolutionContext, TypeScope
{
    /// <summary>
    /// Set from the parent or by Create(Session); stays null for scopes built from a project alone.
    /// </summary>
    private Session session;
    /// <summary>
    /// True only for scopes stored in ScopesByName. Such a scope is shared, so the RuleSet and Mode
    /// setters ignore writes to it, and the Resolve overloads hand it back when type and member
    /// match.
    /// </summary>
    private bool isCached;
    private CompilerProject host;
    private CodeModel.TypeSymbol ruleSet;
    private SourceLocation hint;
    private BlockNode2 mode;
    private System.Collections.Generic.List<NamedValue> children = new System.Collections.Generic.List<NamedValue>();

    /// <summary>
    /// Only session, ruleSet and Kind pass from the parent; mode, hint and children start empty,
    /// and isCached starts false.
    /// </summary>
    private ScopeContext(ScopeContext parent, CompilerProject project, TypeReference type, DisplayContext member)
    : base(parent, project, type, member)
    {
        host = project;

        if (parent != null)
        {
            session = parent.Session;
            ruleSet = parent.RuleSet;
            Kind = parent.Kind;
        }
    }

    /// <summary>
    /// A new uncached child with the same type and member, which can be given its own RuleSet and
    /// Mode.
    /// </summary>
    public ScopeContext Derive()
    {
        return Derive(CurrentType, ContextReference);
    }

    public ScopeContext Derive(TypeReference type)
    {
        return Derive(type, null);
    }

    /// <summary>
    /// The child shares this scope's project and inherits its session through the constructor.
    /// </summary>
    public ScopeContext Derive(TypeReference type, DisplayContext member)
    {
        return new ScopeContext(this, Host, type, member);
    }

    /// <summary>
    /// The constructor only copies the session from a parent, so a root scope must have it assigned
    /// here; Session's constructor makes its scopeRoot this way.
    /// </summary>
    public static ScopeContext Create(Session session)
    {
        ScopeContext context = new ScopeContext(null, session.host, null, null);
        context.session = session;
        return context;
    }

    /// <summary>
    /// A scope is reused as is only if it came from the cache and was made for this type and
    /// member; otherwise lookup starts over in its session.
    /// </summary>
    public static ScopeContext Resolve(ScopeContext context, TypeReference type, DisplayContext member)
    {
        if (context.isCached && context.CurrentType == type && context.ContextReference == member)
        {
            return context;
        }

        return Resolve(context.Session, type, member);
    }

    public static ScopeContext Resolve(Session session, ScopeContext context, TypeReference type, DisplayContext member)
    {
        // Same as above, but the scope must also belong to the given session, since aFile returns
        // the scope's session.
        if (context.isCached && context.CurrentType == type && context.ContextReference == member && context.aFile == session)
        {
            return context;
        }

        return Resolve(session, type, member);
    }

    /// <summary>
    /// A class with a session goes through the session-aware Resolve; without one, the result is a
    /// new parentless, uncached scope that belongs to no session.
    /// </summary>
    internal static ScopeContext Resolve(CompilerProject project, ClassSymbol classSymbol, DisplayContext member)
    {
        if (classSymbol != null && classSymbol.Session != null)
        {
            return Resolve(classSymbol.Session as Session, (TypeReference) classSymbol, member);
        }

        return new ScopeContext(null, project, classSymbol, member);
    }

    /// <summary>
    /// Three paths, checked in order. For a method or property declared on the type, the scope is
    /// stored lazily on the member. For no member and a Regular type of this session, it is stored
    /// on the class symbol. Anything else, including other member kinds, goes to the keyed table.
    /// </summary>
    public static ScopeContext Resolve(Session session, TypeReference type, DisplayContext member)
    {
        if (member != null && member.DeclaringType == type)
        {
            if (member is MethodDefinition)
            {
                if (((MethodDefinition) member).parentType == null)
                {
                    ((MethodDefinition) member).parentType = new ScopeContext(session.RootScope, session.host, type, member);
                }

                return (ScopeContext) ((MethodDefinition) member).parentType;
            }
            else if (member is Prirara.Compiler.PropertyDefinition)
            {
                if (((Prirara.Compiler.PropertyDefinition) member).parentType == null)
                {
                    ((Prirara.Compiler.PropertyDefinition) member).parentType = new ScopeContext(session.RootScope, session.host, type, member);
                }

                return (ScopeContext) ((Prirara.Compiler.PropertyDefinition) member).parentType;
            }
        }
        else if (member == null && type != null && type.Session == session && type.Kind == TypeKind.Regular)
        {
            if (((ClassSymbol) type).parentType == null)
            {
                ((ClassSymbol) type).parentType = new ScopeContext(session.RootScope, session.host, type, null);
            }

            return (ScopeContext) ((ClassSymbol) type).parentType;
        }

        // The key joins the parts with no separator; for session name "Main.pas", type text "TFoo"
        // and no member it is "Main.pasTFoo".
        string key = session.name + (type != null ? type.ToString() : "") + (member != null ? member.ToString() : "");

        ScopeContext context;

        if (!session.host.ScopesByName.TryGetValue(key, out context))
        {
            context = new ScopeContext(session.RootScope, session.host, type, member);
            // Marked so that later RuleSet and Mode writes leave this shared instance unchanged.
            context.isCached = true;
            session.host.ScopesByName.Add(key, context);
        }

        return context;
    }


    public CompilerProject
        Host
    {
        get
        {
            return host;
        }
    }


    public ScopeContext
        Parent
    {
        get
        {
            // Null when there is no parent or the parent is not a ScopeContext.
            return base.Parent as ScopeContext;
        }
    }


    public Session
        Session
    {
        get
        {
            return session;
        }
    }


    // The session as the parsers name it (context.Unit, context.Source, context.Parser, scope.Session).
    public Session Unit { get { return session; } }
    public Session Source { get { return session; } }
    public Session Parser { get { return session; } }


    /// <summary>
    /// Returns the session; Resolve compares it to tell which session a cached scope belongs to.
    /// </summary>
    public override object
        aFile
    {
        get
        {
            return session;
        }
    }


    public CodeModel.TypeSymbol
        RuleSet
    {
        get
        {
            return ruleSet;
        }

        // Writes to a cached scope are dropped, because every caller that resolved the same key
        // holds that instance.
        set
        {
            if (!isCached)
            {
                ruleSet = value;
            }
        }
    }


    public SourceLocation
        Hint
    {
        get
        {
            return hint;
        }

        set
        {
            hint = value;
        }
    }

    /// <summary>
    /// Empties the list that Children exposes; callers add to that list directly.
    /// </summary>
    public void ClearChildren()
    {
        children.Clear();
    }


    public System.Collections.Generic.List<NamedValue> Children
    {
        get
        {
            return children;
        }
    }


    public BlockNode2
        Mode
    {
        get
        {
            return mode;
        }

        set
        {
            if (!isCached)
            {
                mode = value;
            }
        }
    }

    /// <summary>A type by its upper-case full name, as the project knows it.</summary>
    public TypeReference FindType(string name)
    {
        return host.FindType(name);
    }

    /// <summary>
    /// A parentless scope with no session, so its Session, Unit, Source and Parser all return null.
    /// </summary>
    internal static ScopeContext Create(CompilerProject project)
    {
        return new ScopeContext(null, project, null, null);
    }
}

#endregion

#region Session

/// <summary>
/// Per-unit parse state: the preprocessing engine, the names and types found, the current class and
/// attribute state, and the unit's root scope.
/// </summary>
public class Session : SourceLocation, IBuildInfo
{
    internal ClassSymbol root;
    internal AttributeList source;
    internal string name;
    internal System.Collections.Generic.List<TypeReference> candidates;
    internal ClassSymbol parentNode;
    internal ScopeContext scopeRoot;
    /// <summary>
    /// One flag behind DeferResolve, SystemNamespacesAdded, IsInterfaceSection and SuppressErrors,
    /// so setting any of them changes all of them; ItemList.Bound also reads it.
    /// </summary>
    internal bool isBuilt;
    internal string label;
    internal string title;
    internal CompilerProject host;
    internal Engine engine;

    internal System.Collections.Generic.List<string> nameList;
    internal System.Collections.Generic.List<string> tokenList;
    internal System.Collections.Hashtable indexTable;

    internal LineMap bucket;
    internal AttributeIndex sink;
    /// <summary>
    /// Refilled from the engine on every read of Lines.
    /// </summary>
    private LineMap lineMap = new LineMap();
    /// <summary>
    /// Filled from tokenList on the first read of IBuildInfo.Tokens.
    /// </summary>
    private string[] tokens;
    private object payload;

    /// <summary>
    /// host is assigned before the engine reads the project's options. The root scope is created
    /// last, once the session's fields are in place.
    /// </summary>
    public Session(CompilerProject project)
    {
        parentNode = null;
        bucket = new LineMap();
        host = project;
        engine = new Engine();
        engine.AllowUnsafe = host.AllowUnsafeCode;
        engine.DelphiCompatible = host.CompatibilityMode;
        // The engine calls back into the project to open references and to read settings.
        engine.Opening += new Engine.OpenHandler(host.TryResolveReference);
        engine.Binding += new Engine.BindHandler(host.GetSetting);
        engine.DebugInfo = project.EmitDebugSymbols;
        engine.Defines = project.Conditionals;
        engine.EventRaised += OnEngineEvent;
        candidates = new System.Collections.Generic.List<TypeReference>();

        nameList = new System.Collections.Generic.List<string>();
        tokenList = new System.Collections.Generic.List<string>();
        indexTable = new System.Collections.Hashtable();

        scopeRoot = ScopeContext.Create(this);
        // Scopes that Resolve creates use this root as their parent and copy its Kind, so they are
        // Nested too.
        scopeRoot.Kind = ContextKind.Nested;
    }


    public string
        Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }


    protected internal ScopeContext
        RootScope
    {
        get
        {
            return scopeRoot;
        }
    }


    public string
        Title
    {
        get
        {
            return title;
        }

        set
        {
            title = value;
        }
    }

    public System.Collections.Generic.List<string>
        Names
    {
        get
        {
            return nameList;
        }
    }

    /// <summary>
    /// Maps each engine event to a project report. Directive, expression, symbol, include,
    /// unsafe-code, string, setting and error events add a diagnostic and set HasFatalError. The
    /// two #endif mismatches go through ReportError. Message, Warning and Hint are reported without
    /// the flag, None is ignored, and any other kind is reported as UnknownEvent.
    /// </summary>
    private void OnEngineEvent(object sender, EngineEventKind kind, string text)
    {
        EngineEventKind current = kind;

        if (current == EngineEventKind.MissingEndIf)
        {
            host.ReportError(this, OpCode.MissingEndIf, "");
        }
        else if (current == EngineEventKind.UnmatchedEndIf)
        {
            host.ReportError(this, OpCode.UnmatchedEndIf, "");
        }
        else if (current == EngineEventKind.InvalidDirective)
        {
            host.AddDiagnostic(this, OpCode.InvalidDirective, "");
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.InvalidExpression)
        {
            host.AddDiagnostic(this, OpCode.InvalidExpression, "");
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.InvalidSymbol)
        {
            host.AddDiagnostic(this, OpCode.InvalidSymbol, "");
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.UnknownDirective)
        {
            host.AddDiagnostic(this, OpCode.UnknownDirective, "");
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.Message)
        {
            host.AddRejection(this, OpCode.UserMessage, text);
        }
        else if (current == EngineEventKind.Error)
        {
            host.AddDiagnostic(this, OpCode.UserError, text);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.Warning)
        {
            host.AddWarning(this, ElementType.EwGenericWarning, text);
        }
        else if (current == EngineEventKind.Hint)
        {
            host.AddNote(this, SignatureFlags.UserHint, text);
        }
        else if (current == EngineEventKind.CustomError)
        {
            host.AddDiagnostic(this, OpCode.CustomError, text);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.IncludeNotFound)
        {
            host.AddDiagnostic(this, OpCode.IncludeNotFound, text);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.RecursiveInclude)
        {
            // This and the next three event kinds pass null as the text and drop the engine's
            // text.
            host.AddDiagnostic(this, OpCode.RecursiveInclude, null);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.InvalidInclude)
        {
            host.AddDiagnostic(this, OpCode.InvalidInclude, null);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.UnsafeNotAllowed)
        {
            host.AddDiagnostic(this, OpCode.UnsafeNotAllowed, null);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.UnterminatedString)
        {
            host.AddDiagnostic(this, OpCode.UnterminatedString, null);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.InvalidSetting)
        {
            host.AddDiagnostic(this, OpCode.InvalidSetting, text);
            host.HasFatalError = true;
        }
        else if (current == EngineEventKind.None)
        {
        }
        else
        {
            // Any event kind not listed above lands here.
            host.ReportError(this, OpCode.UnknownEvent, "");
        }
    }


    // The unit's engine as the parsers name it. DeferResolve is isBuilt: while the
    // interface section is read (or an enum's values, a lambda's body whose parameters have no
    // types yet, a query), names are resolved once the whole expression stands.
    public Engine Tokenizer { get { return engine; } }
    public Engine Lexer { get { return engine; } }
    public Engine Scanner { get { return engine; } }
    public bool DeferResolve { get { return isBuilt; } set { isBuilt = value; } }
    // The unit as the parsers name it (context.Unit / context.Source): its fields under their names.
    public CompilerProject Project { get { return host; } }
    public string FileName { get { return name; } }
    public string NamespaceName { get { return title; } set { title = value; } }
    public string NamespaceKey { get { return label; } set { label = value; } }
    public string UpperNamespaceName { get { return label; } }
    public System.Collections.Generic.List<string> Namespaces { get { return nameList; } }
    public System.Collections.Hashtable UsesLocations { get { return indexTable; } }
    public System.Collections.Generic.List<TypeReference> Types { get { return candidates; } }
    public AttributeList PendingAttributes { get { return source; } set { source = value; } }
    public ClassSymbol DefaultClass { get { return root; } set { root = value; } }
    public ClassSymbol CurrentClass { get { return parentNode; } set { parentNode = value; } }
    public AttributeIndex AttributeIndex { get { return sink; } set { sink = value; } }
    public bool SystemNamespacesAdded { get { return isBuilt; } set { isBuilt = value; } }
    /// <summary>
    /// Read from the engine's cursor on each access, so it moves as scanning goes on.
    /// </summary>
    public SourcePosition Position { get { return engine.GetCursor(); } }
    /// <summary>
    /// Created once with the session; the property gives out the same instance every time.
    /// </summary>
    public SourcePosition UsesLocation { get; } = new SourcePosition();
    // isBuilt is set when the compilation unit's interface is parsed (TryParseCompilationUnit) and
    // cleared by ValidateProject before the types resolve: while it is set, type names stay forward
    // references (TypeResolver, ParserType) and public types are allowed.
    public bool IsInterfaceSection { get { return isBuilt; } set { isBuilt = value; } }
    // The statement parsers' name for it: in a lambda's body their type checks are left to the
    // lambda's type inference.
    public bool SuppressErrors { get { return isBuilt; } set { isBuilt = value; } }
    public bool AllowImplicitTypes { get; set; }
    public bool IsOutlineParse { get; set; }


    public LineMap
        Lines
    {
        get
        {
            // Called on every read, so the same LineMap is repopulated from the engine each time
            // and returned.
            engine.Populate(lineMap, false);
            return lineMap;
        }
    }


    /// <summary>
    /// The display name and the identifier are both the title, which NamespaceName also reads and
    /// writes.
    /// </summary>
    string IBuildInfo.DisplayName
    {
        get
        {
            return title;
        }
    }


    string IBuildInfo.Identifier
    {
        get
        {
            return title;
        }
    }


    /// <summary>
    /// The array is built once, so tokens added to tokenList after the first read do not appear in
    /// it.
    /// </summary>
    string[] IBuildInfo.Tokens
    {
        get
        {
            if (tokens != null)
            {
                return tokens;
            }

            tokens = tokenList.ToArray();

            return tokens;
        }
    }


    object IBuildInfo.Payload
    {
        get
        {
            return payload;
        }

        set
        {
            payload = value;
        }
    }
}

#endregion
