/*
 * Compiles a set of sources against resolved platform types. AddSource turns each text into a
 * Session. Compile runs InitializeSystemTypes, which resolves and registers the System types and
 * then parses each compilation unit. It then runs ValidateProject, whose ValidateSources expands
 * namespaces, resolves and checks types, binds aspects and attributes, parses member lists and
 * completes member signatures. Most steps record failure through HasFatalError and carry on, so
 * later passes still run. The class also supplies overload-resolution hooks, binary-operator
 * typing and expression coercion, and routes diagnostics through SetMessageTokPos and AddMessage,
 * which cap and filter them.
 */
#define PRIRARA30
using Compiler;
using Core;
using Metadata;
using BranoMex.Prirara.Compiler;
using Prirara.Compiler;

namespace FrontEnd {
    public partial class CompilerProject : CoreModel.ValidatorBase {
        internal const int MaxDepth = 300;
        internal bool IsLoaded;
        internal System.Collections.Generic.Dictionary<string, ScopeContext> ScopesByName = new System.Collections.Generic.Dictionary<string, ScopeContext>();
        internal System.Collections.Generic.List<System.Reflection.AssemblyName> ReferencedAssemblies;
        /// <summary>
        /// One Session per AddSource call, kept in call order. RegisterSystemTypes parses
        /// compilation units in this order, and ValidateSources parses member lists in this order.
        /// RegisterAliasTypes sets the field to null when the calling assembly's public key token
        /// fails its byte comparison.
        /// </summary>
        internal System.Collections.Generic.List<Session> SourceFiles = new System.Collections.Generic.List<Session>();
        /// <summary>
        /// Holds the same sessions, keyed by the exact file name given to AddSource. AddMessage,
        /// ValidateSources (main file and doc comments) and ValidateAttributes look sessions up
        /// here by a position's File, so those names must match what AddSource received.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, Session> SourceFilesByName = new System.Collections.Generic.Dictionary<string, Session>();
        /// <summary>
        /// Maps each namespace declared in this project, and every dotted prefix of it, to this
        /// project (see RegisterNamespace). IsKnownNamespace checks it before the referenced
        /// assemblies, and ExpandWildcardNamespaces adds its matching keys for a trailing ".*".
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, CompilerProject> ProjectsByNamespace = new System.Collections.Generic.Dictionary<string, CompilerProject>();
        /// <summary>
        /// Present only while HasExtension is true. Compile creates it when UseExtensionHost is set
        /// and copies that flag into its ReportDiagnostics.
        /// </summary>
        internal CoreModel.LivenessAnalyzer extensionHost;
        /// <summary>
        /// Types ResolveTypes must resolve through TypeValidator.ResolveNestedTarget. Each entry is
        /// set to null once it resolves or fails, so the list keeps its length and later walks skip
        /// the nulls.
        /// </summary>
        internal System.Collections.Generic.List<CoreModel.TypeReference> PendingTypes = new System.Collections.Generic.List<CoreModel.TypeReference>();
        /// <summary>
        /// ResolveTypes binds these with GenericBinder.EnsureBound, walking from the last entry to
        /// the first. Every entry must be a ClassSymbol, since each is cast without a check.
        /// </summary>
        internal System.Collections.Generic.List<CoreModel.TypeReference> UnresolvedTypes = new System.Collections.Generic.List<CoreModel.TypeReference>();
        /// <summary>
        /// Types whose custom attributes carry the extension attribute, that is, those for which
        /// ResolveTypeAttributes returned true. CollectTopLevelTypes selects from this list.
        /// </summary>
        internal System.Collections.Generic.List<CoreModel.TypeReference> TypesToEmit = new System.Collections.Generic.List<CoreModel.TypeReference>();
        /// <summary>
        /// When set, ValidateSources prepares the async adapter against it before types resolve. It
        /// must be a SourcePosition whose File was added with AddSource; otherwise the cast or the
        /// dictionary lookup there throws.
        /// </summary>
        internal CoreModel.SourceLocation MainFile;
        /// <summary>
        /// ApplyAttribute hands each attribute that IsAspect to its BindAspect, so it must be
        /// assigned before ValidateSources reaches ApplyAspects.
        /// </summary>
        internal AspectBinding.AspectBinder AspectWeaver;
        /// <summary>
        /// This field and the five type fields after it are filled by RegisterSystemTypes only when
        /// the STATEMENT type resolves; otherwise all stay null. The reads of StatementDelegateType
        /// in the overload hooks test it for null first.
        /// </summary>
        internal CoreModel.TypeReference StatementType;
        internal CoreModel.TypeReference CirrusValueType;
        internal CoreModel.TypeReference StatementDelegateType;
        internal CoreModel.TypeReference MethodDefinitionType;
        internal CoreModel.TypeReference ImplementationServicesType;
        internal CoreModel.TypeReference AspectsType;
        /// <summary>
        /// Created on first use by GetDynamicResolver. CoerceExpression asks for it when a dynamic
        /// value meets a non-dynamic target.
        /// </summary>
        internal ExpressionBuilder DynamicResolver;
        // System.Reflection.MemberInfo, registered with the framework types (nothing reads it yet).
        internal CoreModel.TypeReference FMemberInfoTypeDef;
        /// <summary>
        /// Class name GetAsyncAdapter searches for its IsDone, Execute and ExecuteAsync methods. A
        /// null or empty name makes it fall back to FutureBridgeBuilder.
        /// </summary>
        private string targetTypeName;
        private bool showWarnings;
        private bool checkOverflow;
        private bool compatibilityMode;
        private bool allowUnsafeCode;
        private bool emitDebugSymbols = true;
        /// <summary>
        /// When false, GetAsyncAdapter reports an error instead of building the adapter.
        /// </summary>
        private bool parallelSupported = true;
        /// <summary>
        /// Read by RegisterSystemTypes, which creates ConstraintMarkerType only when this is true.
        /// It must therefore be set before Compile.
        /// </summary>
        private bool enableDynamicTypes;
        /// <summary>
        /// Copied into each new session's tokenizer by AddSource, so it must be set before sources
        /// are added. Later changes don't reach sessions already created.
        /// </summary>
        private bool caseSensitive;
        private bool emitAssemblyInfo = true;
        /// <summary>
        /// When true, ValidateProcGenericParameters also reports a plain (positional) argument
        /// passed where the parameter expects another mode.
        /// </summary>
        private bool showGenericDetails;
        internal bool showHints = true;
        internal bool showNotices = true;
        internal CoreModel.TypeReference ScriptBaseType;
        internal CoreModel.TypeReference ScriptAttributeType;
        /// <summary>
        /// Compile turns HasExtension on when this is true and passes the value on as the host's
        /// ReportDiagnostics.
        /// </summary>
        private bool useExtensionHost;
        internal bool reportMissingTypes = true;
        /// <summary>
        /// Filled by AddBuiltinDefines in the constructor and again by Clear. Defines returns this
        /// list itself, so a caller's additions stay until the next Clear.
        /// </summary>
        internal System.Collections.Generic.List<string> BuiltinDefines = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Backing delegate of the ResolveReference event; TryResolveReference invokes it.
        /// </summary>
        private ResolveTypeHandler resolveReference;
        /// <summary>
        /// Appended to by AddDefines, with duplicates kept. Clear leaves this list as it is.
        /// </summary>
        internal System.Collections.Generic.List<string> UserDefines = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Backing store for Settings. GetSetting reads it and maps a null collection or a missing
        /// key to an empty string.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection settings;
        /// <summary>
        /// This field and structLayoutAttribute are resolved by RegisterSystemTypes. Each stays
        /// null when the referenced assemblies lack that type.
        /// </summary>
        private CoreModel.TypeReference comImportAttribute;
        private CoreModel.TypeReference structLayoutAttribute;
        /// <summary>
        /// Cache for GetAsyncAdapter. It is assigned before any check, so after a failed first
        /// call, later calls return the same partly filled object, with IsPrepared still true, and
        /// report nothing again.
        /// </summary>
        internal DispatchSlots AsyncAdapter;
        /// <summary>
        /// Cache for GetParallelAdapter, built on the first call. IsResolved tells whether every
        /// lookup succeeded.
        /// </summary>
        internal ResolutionState ParallelForInfo;
        /// <summary>
        /// Exists only while ResolveTypes runs: it is created before the binding passes there and
        /// set to null at the end.
        /// </summary>
        internal System.Collections.Generic.List<CoreModel.TypeReference> DeferredTypes;
        /// <summary>
        /// GetEntryMethod sets this before its lookup, so the lookup runs once even when it fails
        /// and entryMethod stays null.
        /// </summary>
        private bool entryMethodResolved;
        private CoreModel.MethodSymbol entryMethod;

#region Properties

        /// <summary>
        /// Creates a DynamicExpressionBuilder on the first call and returns that same instance
        /// afterwards. If the field was assigned directly beforehand, that builder is returned
        /// instead.
        /// </summary>
        public ExpressionBuilder GetDynamicResolver() {
            if (DynamicResolver == null) DynamicResolver = new DynamicExpressionBuilder();
            return DynamicResolver;
        }

        public string TargetTypeName {
            get {
                return targetTypeName;
            }
            set {
                targetTypeName = value;
            }
        }

        public bool ShowWarnings {
            get {
                return showWarnings;
            }
            set {
                showWarnings = value;
            }
        }

        public bool CheckOverflow {
            get {
                return checkOverflow;
            }
            set {
                checkOverflow = value;
            }
        }

        public bool CompatibilityMode {
            get {
                return compatibilityMode;
            }
            set {
                compatibilityMode = value;
            }
        }

        public bool AllowUnsafeCode {
            get {
                return allowUnsafeCode;
            }
            set {
                allowUnsafeCode = value;
            }
        }

        public bool EmitDebugSymbols {
            get {
                return emitDebugSymbols;
            }
            set {
                emitDebugSymbols = value;
            }
        }

        public bool IsParallelSupported {
            get {
                return parallelSupported;
            }
            set {
                parallelSupported = value;
            }
        }

        public bool EnableDynamicTypes {
            get {
                return enableDynamicTypes;
            }
            set {
                enableDynamicTypes = value;
            }
        }

        public bool IsCaseSensitive {
            get {
                return caseSensitive;
            }
            set {
                caseSensitive = value;
            }
        }

        public bool EmitAssemblyInfo {
            get {
                return emitAssemblyInfo;
            }
            set {
                emitAssemblyInfo = value;
            }
        }

        public bool ShowGenericDetails {
            get {
                return showGenericDetails;
            }
            set {
                showGenericDetails = value;
            }
        }

        public bool ShowHints {
            get {
                return showHints;
            }
            set {
                showHints = value;
            }
        }

        public bool ShowNotices {
            get {
                return showNotices;
            }
            set {
                showNotices = value;
            }
        }

        /// <summary>
        /// The analyzer exists exactly when this is true. Setting true creates a LivenessAnalyzer
        /// bound to this project and setting false drops it. Setting the current value again keeps
        /// the existing analyzer and its state.
        /// </summary>
        public bool HasExtension {
            get {
                return extensionHost != null;
            }
            set {
                if ((extensionHost != null) != value) {
                    if (value)
                        extensionHost = new CoreModel.LivenessAnalyzer(this);
                    else extensionHost = null;
                }
            }
        }

        public bool UseExtensionHost {
            get {
                return useExtensionHost;
            }
            set {
                useExtensionHost = value;
            }
        }

        public bool ReportMissingTypes {
            get {
                return reportMissingTypes;
            }
            set {
                reportMissingTypes = value;
            }
        }

        /// <summary>
        /// Returns the BuiltinDefines list itself, not a copy. UserDefines, filled by AddDefines,
        /// is a separate list.
        /// </summary>
        public System.Collections.Generic.List<string> Defines {
            get {
                return BuiltinDefines;
            }
        }

#region Events

        /// <summary>
        /// Add and remove are MethodImplOptions.Synchronized, so each locks on this instance while
        /// combining or removing delegates.
        /// </summary>
        public event ResolveTypeHandler ResolveReference {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                resolveReference += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                resolveReference -= value;
            }
        }

#endregion

        /// <summary>
        /// Replacing the collection affects every later GetSetting call. Null is allowed and makes
        /// GetSetting return empty strings.
        /// </summary>
        public System.Collections.Specialized.NameValueCollection Settings {
            get {
                return settings;
            }
            set {
                settings = value;
            }
        }

        /// <summary>
        /// Null until RegisterSystemTypes has run, and also when the type wasn't found; the same
        /// holds for StructLayoutAttribute.
        /// </summary>
        internal CoreModel.TypeReference ComImportAttribute {
            get {
                return comImportAttribute;
            }
        }

        internal CoreModel.TypeReference StructLayoutAttribute {
            get {
                return structLayoutAttribute;
            }
        }

#endregion

        /// <summary>
        /// The builtin symbols are in BuiltinDefines from construction on; AddDefines adds user
        /// symbols to a separate list.
        /// </summary>
        public CompilerProject() {
            InitializeDefines();
        }

        /// <summary>
        /// Splits on commas, trims each part and skips empty ones, so " DEBUG, ,TRACE" adds DEBUG
        /// and TRACE to UserDefines. Null adds nothing, and symbols already present are added
        /// again.
        /// </summary>
        public void AddDefines(string defines) {
            if (defines == null)
                return;
            string source = defines;
            string define;
            foreach (string part in source.Split(','
                    )) {
                define = part.Trim();
                if (define == "")
                    continue;
                UserDefines.Add(define);
            }
        }

        /// <summary>
        /// Types a chained comparison of three operands, such as a &lt; b &lt;= c, given its two
        /// operators. When all three are numeric, all have TypeCode 2, or the first is an enum
        /// matching the other two, one ConditionalExpression2 holds the operands and operators
        /// directly. Otherwise the middle operand goes into one ArgumentItem shared by two bound
        /// binary operators, and Result becomes (left op1 middle) ? (middle op2 right) : false.
        /// HasFatalError is set for check and binding errors, but not when an operand fails to
        /// resolve, lacks a type, or a binding returns None.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildRangeExpression(CompilerProject project, ScopeContext scope, CoreModel.ExpressionNode left, CoreModel.ExpressionNode middle, CoreModel.ExpressionNode right, CoreModel.OperatorKind leftOperator, CoreModel.OperatorKind rightOperator, CoreModel.SourceLocation location) {
            // Its operands are resolved first, as an operator's are: a bound such as -1 is an operator node, with no type till then.
            if (!ValueResolver.ResolveValueRef(project, scope, ref left) || !ValueResolver.ResolveValueRef(project, scope, ref middle) || !ValueResolver.ResolveValueRef(project, scope, ref right))
                return null;
            // Types are read only after all three operands resolved. A missing type on any of them
            // ends the build with null, and no diagnostic is added here.
            CoreModel.TypeReference leftType = project.GetArgumentType(scope.ContextReference, left);
            CoreModel.TypeReference middleType = project.GetArgumentType(scope.ContextReference, middle);
            CoreModel.TypeReference rightType = project.GetArgumentType(scope.ContextReference, right);
            if ((leftType == null) || (middleType == null) || (rightType == null))
                return null;
            Prirara.Compiler.ConditionalExpression2 expression;
            // Example: 1 < i < 10 with Int32 operands takes this branch. Left, middle, right and
            // both operator kinds stay in one node, which CallBinder.Check then validates as a
            // whole.
            if ((CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(middleType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode)) || ((leftType.TypeCode == 2) && (middleType.TypeCode == 2) && (rightType.TypeCode == 2)) || (leftType.IsEnum && CoreModel.OverloadResolver.Compare(leftType, middleType, true) && CoreModel.OverloadResolver.Compare(leftType, rightType, true))) {
                expression = new Prirara.Compiler.ConditionalExpression2();
                expression.Position.Assign(location);
                expression.Condition = left;
                expression.WhenTrue = middle;
                expression.WhenFalse = right;
                expression.TrueType = leftOperator;
                expression.FalseType = rightOperator;
                if (!CallBinder.Check(project, scope, expression)) {
                    project.HasFatalError = true;
                    return null;
                }
                return expression;
            }
            // The middle operand is checked before it is shared, since both operator bindings
            // below see it only through the ArgumentItem wrapper.
            if (!CallBinder.Check(project, scope, middle)) {
                project.HasFatalError = true;
                return null;
            }
            // Each comparison gets its own ExpressionWrapper around this one ArgumentItem, whose
            // Type is fixed to the middle operand's type. The expression's Location points at the
            // same item.
            CodeModel.ArgumentItem shared = new CodeModel.ArgumentItem();
            shared.Position.Assign(location);
            shared.Value = middle;
            shared.Type = middleType;
            expression = new Prirara.Compiler.ConditionalExpression2();
            expression.Position.Assign(location);
            expression.Location = shared;
            CoreModel.ConditionalExpression combined = new CoreModel.ConditionalExpression();
            combined.Position.Assign(location);
            CoreModel.ExpressionNode bound = null;
            // First comparison: left op1 middle. Its bound node becomes the condition of the
            // combined expression. A result whose TypeCode isn't 1 is reported against Boolean at
            // the left operand and is fatal.
            switch (project.BindBinaryOperator(scope, left, new CoreModel.ExpressionWrapper(shared), ref bound, leftOperator)) {
                case CoreModel.ResolveResult.Error:
                    project.HasFatalError = true;
                    return null;
                case CoreModel.ResolveResult.None:
                    return null;
                default:
                    combined.Condition = bound;
                    leftType = project.GetArgumentType(scope.ContextReference, bound);
                    if (leftType.TypeCode != 1) {
                        project.AddDiagnostic(left, OpCode.ᢥ, CoreModel.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
                        project.HasFatalError = true;
                        return null;
                    }
                    // Second comparison: middle op2 right, reusing bound as the out slot. It must
                    // also have TypeCode 1, and its diagnostic is placed at the left operand as
                    // well.
                    switch (project.BindBinaryOperator(scope, new CoreModel.ExpressionWrapper(shared), right, ref bound, rightOperator)) {
                        case CoreModel.ResolveResult.Error:
                            project.HasFatalError = true;
                            return null;
                        case CoreModel.ResolveResult.None:
                            return null;
                        default:
                            combined.WhenTrue = bound;
                            leftType = project.GetArgumentType(scope.ContextReference, bound);
                            if (leftType.TypeCode != 1) {
                                project.AddDiagnostic(left, OpCode.ᢥ, CoreModel.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
                                project.HasFatalError = true;
                                return null;
                            }
                            // The false branch is the constant false, so the whole acts as a
                            // short-circuit and. For a < b < c with user operators it reads (a <
                            // b) ? (b < c) : false, typed Boolean.
                            combined.WhenFalse = new CodeModel.ConstantInitializer(project.FBooleanTypeDef, false);
                            combined.Type = project.FBooleanTypeDef;
                            expression.Result = combined;
                            return expression;
                    }
            }
        }

        /// <summary>
        /// Adds to result each ClassSymbol of TypesToEmit that isn't nested in another type;
        /// entries that aren't ClassSymbols are skipped. A type whose UniqueName has no dot is
        /// always added. For a dotted name, the text before the first dot is looked up in
        /// namespaces to decide.
        /// </summary>
        internal void CollectTopLevelTypes(System.Collections.Generic.IList<string> namespaces, System.Collections.Generic.IList<CoreModel.TypeReference> result) {
            for (int i = 0; i < TypesToEmit.Count; i++) {
                CoreModel.ClassSymbol type = TypesToEmit[i] as CoreModel.ClassSymbol;
                if (type == null)
                    continue;
                if (type.NestedIn != null)
                    continue;
                string name = type.UniqueName;
                int dot = name.IndexOf('.'
                    );
                if (dot == -1) {
                    result.Add(type);
                    continue;
                }
                string prefix = name.Substring(0, dot);
                if (namespaces.IndexOf(prefix) != 0)
                    result.Add(type);
            }
        }

        /// <summary>
        /// Reads the stream to its end as UTF-8, honouring a byte order mark if one is present,
        /// then delegates to the string overload. Disposing the reader also closes the stream, so
        /// the caller can't reuse it afterwards.
        /// </summary>
        public bool AddSource(string fileName, System.IO.Stream source) {
            using (System.IO.StreamReader reader = new System.IO.StreamReader(source, System.Text.Encoding.UTF8, true
                ))
                return AddSource(fileName, reader.ReadToEnd());
        }

        /// <summary>
        /// Registers a new Session under fileName, first in SourceFiles and then in
        /// SourceFilesByName, whose Add throws ArgumentException for a name already present. The
        /// case-sensitivity flag is copied at this point. The result is whatever
        /// ParseHelpers.InitializeScope reports for the text.
        /// </summary>
        public bool AddSource(string fileName, string source) {
            Session session = new Session(this);
            session.Name = fileName;
            SourceFiles.Add(session);
            SourceFilesByName.Add(fileName, session);
            if (IsCaseSensitive)
                session.Tokenizer.CaseSensitive = true;
            return ParseHelpers.InitializeScope(session.RootScope, source);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. The first session with that name wins, and
        /// null is returned when none matches.
        /// </summary>
        public Session FindSourceFile(string fileName) {
            foreach (Session session in SourceFiles) {
                if (session.Name == fileName)
                    return session;
            }
            return null;
        }

        /// <summary>
        /// Resets the builtin defines to their initial list and drops all sessions from
        /// SourceFiles, then lets the base class clear its own state.
        /// </summary>
        public override void Clear() {
            BuiltinDefines.Clear();
            InitializeDefines();
            SourceFiles.Clear();
            base.Clear();
        }

        /// <summary>
        /// Runs the whole pipeline once: the optional extension host, system type setup with unit
        /// parsing, then ValidateProject. If FIDisposableTypeDef is still null after setup, for
        /// example because setup threw before reaching it, the method returns false without
        /// validating. Otherwise the result is the negation of fatalFlag, which is cleared at the
        /// start.
        /// </summary>
        public bool Compile() {
            fatalFlag = false;
            if (UseExtensionHost) {
                HasExtension = true;
                extensionHost.ReportDiagnostics = useExtensionHost;
            }
            // A false result from system type setup is recorded as fatal but doesn't stop the
            // method; the FIDisposableTypeDef test decides whether validation runs.
            if (!InitializeSystemTypes())
                HasFatalError = true;
            if (FIDisposableTypeDef == null)
                return false;
            if (!ValidateProject())
                HasFatalError = true;
            return !fatalFlag;
        }

        /// <summary>
        /// Resolves, once per project, the types and methods used for parallel for loops, and
        /// caches them in ParallelForInfo. Each type is looked up among the project's registered
        /// types, then through the Resolver. Any missing type clears IsResolved, and the method
        /// searches run only when all four types exist. Names are passed in upper case, as every
        /// lookup in this class does. Callers must test IsResolved, since the cached object is
        /// returned either way.
        /// </summary>
        internal ResolutionState GetParallelAdapter() {
            if (ParallelForInfo != null)
                return ParallelForInfo;
            ParallelForInfo = new ResolutionState();
            ParallelForInfo.IsResolved = true;
            ParallelForInfo.ReturnType = FindTypeByName("SYSTEM.THREADING.PARALLEL"
                );
            if (ParallelForInfo.ReturnType == null)
                ParallelForInfo.ReturnType = Resolver.ResolveType("SYSTEM.THREADING.PARALLEL"
                    );
            if (ParallelForInfo.ReturnType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ParameterType = FindTypeByName("SYSTEM.ACTION`3"
                );
            if (ParallelForInfo.ParameterType == null)
                ParallelForInfo.ParameterType = Resolver.ResolveType("SYSTEM.ACTION`3"
                    );
            if (ParallelForInfo.ParameterType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ElementType = FindTypeByName("SYSTEM.ACTION`2"
                );
            if (ParallelForInfo.ElementType == null)
                ParallelForInfo.ElementType = Resolver.ResolveType("SYSTEM.ACTION`2"
                    );
            if (ParallelForInfo.ElementType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ContainerType = FindTypeByName("SYSTEM.THREADING.PARALLELSTATE"
                );
            if (ParallelForInfo.ContainerType == null)
                ParallelForInfo.ContainerType = Resolver.ResolveType("SYSTEM.THREADING.PARALLELSTATE"
                    );
            if (ParallelForInfo.ContainerType == null)
                ParallelForInfo.IsResolved = false;
            // Keeps the first static FOR with four positional parameters and no result: three
            // Int32 parameters and a fourth of the Action`2 type instantiated over Int32 and the
            // PARALLELSTATE type. No match clears IsResolved.
            CoreModel.MethodList methods = new CoreModel.MethodList();
            if (ParallelForInfo.IsResolved) {
                ParallelForInfo.ReturnType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "FOR"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 4) && (method.Result.Type == null) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(1).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(2).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(3).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type, FInt32TypeDef, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(1).Type, FInt32TypeDef, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(2).Type, FInt32TypeDef, false)) {
                        CoreModel.TypeReference bodyType = method.GetParameter(3).Type;
                        if (CoreModel.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ElementType, false) && (bodyType.GenInstParamCount == 2) && CoreModel.OverloadResolver.Compare(bodyType.GetGenInstParam(0), FInt32TypeDef, false) && CoreModel.OverloadResolver.Compare(bodyType.GetGenInstParam(1), ParallelForInfo.ContainerType, false)) {
                            ParallelForInfo.MethodSignature = method;
                            break;
                        }
                    }
                }
                if (ParallelForInfo.MethodSignature == null)
                    ParallelForInfo.IsResolved = false;
                // Keeps the first static FOREACH with one type parameter T, no result, an
                // IEnumerable of T and a body of the Action`3 type over T, Int32 and the
                // PARALLELSTATE type. No match clears IsResolved.
                methods.Clear();
                ParallelForInfo.ReturnType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "FOREACH"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && (method.ParameterCount == 2) && (method.Result.Type == null) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(1).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, SequenceType, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), true)) {
                        CoreModel.TypeReference bodyType = method.GetParameter(1).Type;
                        if (CoreModel.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ParameterType, false) && (bodyType.GenInstParamCount == 3) && CoreModel.OverloadResolver.Compare(bodyType.GetGenInstParam(0), method.GetGenericParameter(0), false) && CoreModel.OverloadResolver.Compare(bodyType.GetGenInstParam(1), FInt32TypeDef, false) && CoreModel.OverloadResolver.Compare(bodyType.GetGenInstParam(2), ParallelForInfo.ContainerType, false)) {
                            ParallelForInfo.ImplementationSignature = method;
                            break;
                        }
                    }
                }
                if (ParallelForInfo.ImplementationSignature == null)
                    ParallelForInfo.IsResolved = false;
                // Instance STOP methods with no parameters, no type parameters and no result. The
                // loop has no break, so the last match in the list is the one stored.
                ParallelForInfo.ContainerType.GetMethods(CoreModel.TypeFindMethodsMask.None, "STOP"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 0) && (method.ParameterCount == 0) && (method.Result.Type == null)) {
                        ParallelForInfo.GenericSignature = method;
                    }
                }
                if (ParallelForInfo.GenericSignature == null)
                    ParallelForInfo.IsResolved = false;
            }
            return ParallelForInfo;
        }

        /// <summary>
        /// Builds, once per project, the six method slots used for async support. With
        /// TargetTypeName set, all six must be statics of that class; otherwise FutureBridgeBuilder
        /// fills the adapter. IsPrepared is true while building and turns false only on success.
        /// Every failure returns null, and the failures checked here report an error at location
        /// first.
        /// </summary>
        internal DispatchSlots GetAsyncAdapter(CoreModel.SourceLocation location, Session session) {
            if (AsyncAdapter != null)
                return AsyncAdapter;
            AsyncAdapter = new DispatchSlots();
            AsyncAdapter.IsPrepared = true;
            // Parallel support switched off, or Func`1 or Action missing from the references, ends
            // the build here with an error. The cached adapter stays behind unfilled.
            if (!IsParallelSupported) {
                ReportError(location, OpCode.ᡯ, ""
                    );
                return null;
            }
            if ((FFuncGenDelegateTypeDef == null) || (FActionDelegateTypeDef == null)) {
                ReportError(location, OpCode.RequiredTypesMissing, "System.Func<TResult>/System.Action"
                    );
                return null;
            }
            // The target class is looked up by its upper-cased name, through the Resolver before
            // the project's own types. This is the reverse of GetParallelAdapter's order.
            if ((targetTypeName != null) && (targetTypeName.Length > 0)) {
                string upperName = CoreModel.Helpers.ToUpperFast(targetTypeName);
                CoreModel.TypeReference targetType = Resolver.ResolveType(upperName);
                if (targetType == null)
                    targetType = FindTypeByName(upperName);
                if (targetType == null) {
                    ReportError(location, OpCode.TypeNotFound, TargetTypeName);
                    return null;
                }
                CoreModel.MethodList methods = new CoreModel.MethodList();
                // Each of the six searches collects the class's static methods of one name, then
                // removes those that don't fit the shape. Removal runs from the end so RemoveAt
                // doesn't shift unvisited entries, and the first survivor fills the slot. This
                // search wants IsDone<T> with one unconstrained T, one positional Func<T>
                // parameter and a result that is FBooleanTypeDef by reference.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "ISDONE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|IsDone<T>"
                        );
                    return null;
                }
                AsyncAdapter.PrimarySlot = methods.GetItem(0);
                methods.Clear();
                // Same shape as the IsDone<T> search, this time for a generic Execute returning
                // Boolean.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "EXECUTE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|Execute<T>"
                        );
                    return null;
                }
                AsyncAdapter.SecondarySlot = methods.GetItem(0);
                methods.Clear();
                // A generic ExecuteAsync with two type parameters taking a Func of the first one.
                // Its error text names ExecuteAsync without type arguments.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "EXECUTEASYNC"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 2) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false) && (method.GetParameter(1).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(1).Type == FBooleanTypeDef))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|ExecuteAsync"
                        );
                    return null;
                }
                AsyncAdapter.TertiarySlot = methods.GetItem(0);
                methods.Clear();
                // Non-generic IsDone: one positional parameter matching Action and a Boolean
                // result.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "ISDONE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|IsDone"
                        );
                    return null;
                }
                AsyncAdapter.QuaternarySlot = methods.GetItem(0);
                methods.Clear();
                // Execute taking and returning an Action, both compared with Compare's last
                // argument set to true.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "EXECUTE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 1) && CoreModel.OverloadResolver.Compare(method.Result.Type, FActionDelegateTypeDef, true) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|Execute"
                        );
                    return null;
                }
                AsyncAdapter.QuinarySlot = methods.GetItem(0);
                methods.Clear();
                // ExecuteAsync taking an Action and a Boolean and returning an Action. Success
                // clears IsPrepared and returns the filled adapter.
                targetType.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "EXECUTEASYNC"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    CoreModel.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 2) && CoreModel.OverloadResolver.Compare(method.Result.Type, FActionDelegateTypeDef, true) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true) && (method.GetParameter(1).Modifier == CoreModel.ParameterMode.Positional) && CoreModel.OverloadResolver.Compare(method.GetParameter(1).Type, FBooleanTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, CoreModel.Helpers.GetDisplayTypeName(targetType) + "|ExecuteAsync"
                        );
                    return null;
                }
                AsyncAdapter.SenarySlot = methods.GetItem(0);
                AsyncAdapter.IsPrepared = false;
                return AsyncAdapter;
            } else {
                // Without a target class the bridge builder fills the slots for this session. If
                // it fails, null is returned and IsPrepared stays true.
                if (FutureBridgeBuilder.TryBuild(this, AsyncAdapter, session)) {
                    AsyncAdapter.IsPrepared = false;
                    return AsyncAdapter;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls to this overload are kept only where PRIRARA30 is defined at the call. It compares
        /// fileName with the member's name as written, taken from NameWithCase.
        /// </summary>
        [System.Diagnostics.Conditional("PRIRARA30"
            )]
        public void CheckFileNameCase(CoreModel.SourceLocation location, string fileName, CoreModel.SymbolOwner member) {
            CheckFileNameCase(location, fileName, member.NameWithCase);
        }

        /// <summary>
        /// Reports an issue when the type name and the file name match only when case is ignored. A
        /// generic arity suffix from the backtick on is cut, then the longer string is trimmed to
        /// the shorter one's length, keeping its end. Example: typeName "MyList`1" and fileName
        /// "mylist" become two six-character strings that differ ordinally but agree ignoring case,
        /// so ᦋ is reported with "mylist|MyList". Either name null does nothing.
        /// </summary>
        [System.Diagnostics.Conditional("PRIRARA30"
            )]
        public void CheckFileNameCase(CoreModel.SourceLocation location, string fileName, string typeName) {
            if ((typeName == null) || (fileName == null))
                return;
            int tick = typeName.IndexOf('`'
                );
            if (tick >= 0)
                typeName = typeName.Substring(0, tick);
            if (typeName.Length > fileName.Length)
                typeName = typeName.Substring(typeName.Length - fileName.Length);
            else if (typeName.Length < fileName.Length)
                fileName = fileName.Substring(fileName.Length - typeName.Length);
            // The first test is ordinal, while string.Compare with ignoreCase uses the current
            // culture. Names that are equal ordinally produce nothing.
            if (string.CompareOrdinal(typeName, fileName) != 0) {
                if (string.Compare(typeName, fileName, true) == 0) {
                    ReportIssue(location, ElementType.ᦋ, fileName + "|" + typeName);
                }
            }
        }

        /// <summary>
        /// Maps a failed overload match to an error: NoMatch to NoOverloadedWithTheseParameters,
        /// Ambiguous to NoAccessibleMember and NotFound to MethodNotFound. Any other kind produces
        /// no message.
        /// </summary>
        protected override void FindBestMatchError(CoreModel.SourceLocation location, CoreModel.OverloadResolver.MatchErrorKind kind, string text) {
            switch (kind) {
                case CoreModel.OverloadResolver.MatchErrorKind.NoMatch:
                    ReportError(location, OpCode.NoOverloadedWithTheseParameters, text);
                    return;
                case CoreModel.OverloadResolver.MatchErrorKind.Ambiguous:
                    ReportError(location, OpCode.NoAccessibleMember, text);
                    break;
                case CoreModel.OverloadResolver.MatchErrorKind.NotFound:
                    ReportError(location, OpCode.MethodNotFound, text);
                    break;
            }
        }

        /// <summary>
        /// Sets a message's position and enforces the message cap. Once Messages holds more than
        /// 1000 entries, every new message recounts the errors. Above 5000 errors an ᢣ error is
        /// added and TooManyMessagesException is thrown, so the message being built is never added.
        /// Since errors are a subset of Messages, the throw needs more than 5000 messages in total.
        /// A null location leaves the position unchanged.
        /// </summary>
        protected internal override void SetMessageTokPos(CompilerMessage message, CoreModel.SourceLocation location) {
            if (Messages.Count > 1000) {
                int errorCount = 0;
                for (int i = 0; i < Messages.Count; i++) {
                    CompilerMessage existing = (CompilerMessage)Messages[i];
                    if (existing is ErrorMessage)
                        errorCount++;
                }
                if (errorCount > 5000) {
                    ErrorMessage overflow = new ErrorMessage(OpCode.ᢣ);
                    AddMessage(overflow);
                    throw new TooManyMessagesException();
                }
            }
            if (location != null)
                message.Position.Assign(location);
        }

        /// <summary>
        /// Errors, and messages without a file, are always kept. Other messages are kept when their
        /// file isn't one of the project's sessions, or when that session's tokenizer reports the
        /// message's code as shown at its start offset.
        /// </summary>
        protected internal override void AddMessage(CompilerMessage message) {
            if (message.IsError() || (message.Position.File == null) || (message.Position.File == "")) {
                base.AddMessage(message);
                return;
            }
            Session session;
            SourceFilesByName.TryGetValue(message.Position.File, out session);
            if ((session == null) || session.Tokenizer.IsMessageShown(message.Position.StartOffset, message.Code()))
                base.AddMessage(message);
        }

        /// <summary>
        /// Builds an ErrorMessage and positions it, which may throw TooManyMessagesException first,
        /// then sets the text and adds it. It doesn't set HasFatalError; callers do that where the
        /// error is fatal.
        /// </summary>
        public ErrorMessage ReportError(CoreModel.SourceLocation location, OpCode code, string text) {
            ErrorMessage message = new ErrorMessage();
            message.ErrorCode = code;
            this.SetMessageTokPos(message, location);
            message.Text = text;
            AddMessage(message);
            return message;
        }

        /// <summary>
        /// Works like ReportError, for a HintMessage of the given kind. AddMessage may drop it
        /// through the tokenizer's filter, and the message is returned either way.
        /// </summary>
        public HintMessage ReportNotice(CoreModel.SourceLocation location, SignatureFlags kind, string text) {
            HintMessage message = new HintMessage();
            message.Kind = kind;
            this.SetMessageTokPos(message, location);
            message.Text = text;
            AddMessage(message);
            return message;
        }

        /// <summary>
        /// Warnings pass IsSuppressed first. A suppressed one is neither added nor made fatal, yet
        /// it is still returned, so callers can set its Position without checking. With
        /// AbortOnRejection set, every unsuppressed warning also sets HasFatalError.
        /// </summary>
        public CompilerWarning ReportIssue(CoreModel.SourceLocation location, ElementType kind, string text) {
            CompilerWarning message = new CompilerWarning();
            message.WarningKind = kind;
            this.SetMessageTokPos(message, location);
            message.Text = text;
            if (IsSuppressed(message) == false) {
                if (AbortOnRejection)
                    HasFatalError = true;
                AddMessage(message);
            }
            return message;
        }

        /// <summary>
        /// Follows a value through argument loads into the enclosing methods. While the value loads
        /// a parameter of method, that parameter's Resolution target becomes the value and method
        /// moves to its Parent. It stops at a parameter without Resolution or at a value that isn't
        /// an argument load, leaving method as the owner of that value. Example: parameter 0 of a
        /// nested method resolves to parameter 2 of its parent, which resolves to a local of the
        /// outermost method; the local is returned and method is the outermost one.
        /// </summary>
        internal CoreModel.ExpressionNode ResolveValueChain(ref CoreModel.MethodDefinition method, CoreModel.ExpressionNode value) {
            while (value.ValueKind == CoreModel.ValueKind.Argument) {
                CodeModel.SymbolDefinition parameter = method.Parameters[((CoreModel.ArgumentLoad)value).Index];
                if (parameter.Resolution == null)
                    return value;
                value = parameter.Resolution.Target;
                method = method.Parent;
            }
            return value;
        }

        /// <summary>
        /// Appends a parameter index to the list's Order by allocating an array one entry longer; a
        /// null Order gives a one-element array. Example: Order [0, 2] with index 3 gives [0, 2,
        /// 3].
        /// </summary>
        internal static void AppendIndex(CoreModel.ArgumentList arguments, int index) {
            int[] indexes;
            if (arguments.Order == null)
                indexes = new int[1] {index
                };
            else {
                indexes = new int[arguments.Order.Length + 1];
                System.Array.Copy(arguments.Order, 0, indexes, 0, arguments.Order.Length);
                indexes[arguments.Order.Length] = index;
            }
            arguments.Order = indexes;
        }

        /// <summary>
        /// Returns the highest parameter index whose Value is set, or the last entry of Order when
        /// that is larger, or -1 when neither exists. Example: Value set on parameters 0 and 1 with
        /// Order [0, 1, 4] gives 4, so ProcessMemberChanges starts appending at parameter 5.
        /// </summary>
        static int GetLastExplicitIndex(CoreModel.MethodDefinition method, CoreModel.ArgumentList arguments) {
            int last = -1;
            for (int i = method.Parameters.Count - 1; i >= 0; i--) {
                if (method.Parameters[i].Value != null) {
                    last = i;
                    break;
                }
            }
            if (arguments.Order != null && arguments.Order.Length > 0) {
                last = System.Math.Max(last, arguments.Order[(arguments.Order.Length - 1)]);
            }
            return last;
        }

        /// <summary>
        /// Brings a call site (reference.Declaration) in line with its target method's extra
        /// parameter slots. First, an argument for such a slot whose mode now differs is expanded
        /// by reference and takes the parameter's mode. Then each parameter after the last explicit
        /// one gets a new argument: its Resolution target, followed through ResolveValueChain from
        /// the parent method and expanded for reference.Owner. Returns Resolved when anything
        /// changed, Error with an InternalError "C01" when expansion yields null, and None
        /// otherwise.
        /// </summary>
        internal CoreModel.ResolveResult ProcessMemberChanges(Prirara.Compiler.ResolvedReference reference) {
            CoreModel.MethodDefinition method = (CoreModel.MethodDefinition)reference.Declaration.Method;
            CoreModel.ResolveResult result = CoreModel.ResolveResult.None;
            int index;
            for (index = 0; index < reference.Declaration.Arguments.Count; index++) {
                // the slot of an outer variable (after the declared ones), by its parameter's index
                int parameter = reference.Declaration.Arguments.Order == null ? index : reference.Declaration.Arguments.Order[index];
                CoreModel.ArgumentSlot slot = reference.Declaration.Arguments[index];
                if (parameter >= method.ParameterCount && slot.Mode != method.Parameters[parameter].Modifier) {
                    ExpandReference(reference.Owner, reference.Owner, slot.Value, true);
                    slot.Mode = method.Parameters[parameter].Modifier;
                    result = CoreModel.ResolveResult.Resolved;
                }
            }
            // New arguments enter Order through AppendIndex, so on the next call
            // GetLastExplicitIndex returns the last of them and this loop adds nothing. That lets
            // the repeat in ResolveMemberSignatures come to an end.
            int first = GetLastExplicitIndex(method, reference.Declaration.Arguments) + 1;
            for (int i = first; i < method.Parameters.Count; i++) {
                CoreModel.MethodDefinition owner = method.Parent;
                CoreModel.ExpressionNode value = ResolveValueChain(ref owner, method.Parameters[i].Resolution.Target);
                value = ExpandReference(reference.Owner, owner, value, (method.Parameters[i].Modifier != CoreModel.ParameterMode.Positional));
                if (value == null) {
                    AddDiagnostic(reference.Declaration.Position, OpCode.InternalError, "C01"
                        );
                    return CoreModel.ResolveResult.Error;
                }
                // A non-positional parameter needs an assignable value, so RequiresValidation runs
                // with true; its result isn't checked here.
                if (method.Parameters[i].Modifier != CoreModel.ParameterMode.Positional)
                    RequiresValidation(reference.Owner, value, true);
                CoreModel.ArgumentSlot slot = reference.Declaration.Arguments.Add();
                AppendIndex(reference.Declaration.Arguments, i);
                slot.Value = value;
                slot.Type = method.Parameters[i].Type;
                slot.Mode = method.Parameters[i].Modifier;
                result = CoreModel.ResolveResult.Resolved;
            }
            return result;
        }

        /// <summary>
        /// Registers the name and then each shorter dotted prefix, stopping at the first one
        /// already present, since that one's prefixes were registered along with it. Example:
        /// "A.B.C" adds A.B.C, A.B and A; a later "A.B.D" adds A.B.D and stops at A.B.
        /// </summary>
        public void RegisterNamespace(string name) {
            while (ProjectsByNamespace.ContainsKey(name) == false) {
                ProjectsByNamespace.Add(name, this);
                int dot = name.LastIndexOf('.'
                    );
                if (dot == -1)
                    return;
                name = name.Substring(0, dot);
            }
        }

        /// <summary>
        /// Returns false when no handler is attached. Otherwise it invokes the handlers with this
        /// project as sender. With several handlers, the last one's result is returned, as for any
        /// multicast delegate.
        /// </summary>
        public bool TryResolveReference(object sender, string name, ref string fileName, ref string typeName) {
            if (resolveReference == null)
                return false;
            return resolveReference(this, name, ref fileName, ref typeName);
        }

        /// <summary>
        /// Never returns null: no collection or no entry for key gives an empty string. A key with
        /// several values comes back joined with commas, as NameValueCollection returns it.
        /// </summary>
        public string GetSetting(object sender, string key) {
            if (settings == null)
                return ""
                    ;
            string value = settings[key];
            if (value == null)
                return ""
                    ;
            return value;
        }

        /// <summary>
        /// Namespaces declared in this project are checked first, then those the Resolver knows
        /// from referenced assemblies.
        /// </summary>
        internal bool IsKnownNamespace(string name) {
            if (ProjectsByNamespace.ContainsKey(name))
                return true;
            return Resolver.IsKnownNamespace(name);
        }

        /// <summary>
        /// Expands wildcard imports, then rebuilds the session's token list. Entries of nameList
        /// ending in ".*" are compared in upper case. The Resolver inserts the referenced
        /// namespaces under the prefix after the entry, and this project adds each of its
        /// namespaces equal to or below the prefix. If anything was added, the wildcard itself is
        /// removed. Walking backwards means entries inserted after position i are not revisited.
        /// The method always returns true; unknown namespaces are reported and made fatal instead.
        /// </summary>
        internal bool ExpandWildcardNamespaces(Session session) {
            for (int i = session.nameList.Count - 1; i >= 0; i--) {
                string name = session.nameList[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (name.EndsWith(".*")) {
                    name = name.Substring(0, name.Length - 2);
                    bool expanded = Resolver.AddNamespaces(name, i + 1, session.nameList);
                    foreach (System.Collections.Generic.KeyValuePair<string, CompilerProject> entry in ProjectsByNamespace) {
                        if ((entry.Key == name) || entry.Key.StartsWith(name + ".")) {
                            session.nameList.Insert(i + 1, entry.Key);
                            expanded = true;
                        }
                    }
                    if (expanded)
                        session.nameList.RemoveAt(i);
                }
            }
            session.tokenList.Clear();
            // Each Names entry must be a known namespace or one of the two system namespaces. An
            // unknown one is reported at its recorded position (or session.bucket) and removed,
            // and i steps back so the next entry isn't skipped. A known one is stored upper-cased,
            // and its spelling goes into tokenList when the Resolver has one.
            for (int i = 0; i < session.Names.Count; i++) {
                string name = session.Names[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if ((IsKnownNamespace(name) == false) && (name != CoreModel.Helpers.PriraraSystemUpper) && (name != CoreModel.Helpers.ChromeSystemUpper)) {
                    CoreModel.SourcePosition position = session.indexTable[session.Names[i]] as CoreModel.SourcePosition;
                    if (position == null)
                        position = session.bucket;
                    ReportError(position, OpCode.UnknownNamespace, session.Names[i]);
                    HasFatalError = true;
                    session.Names.RemoveAt(i);
                    i--;
                } else {
                    session.Names[i] = name;
                    name = Resolver.GetNamespaceSpelling(name);
                    if (name != null)
                        session.tokenList.Add(name);
                }
            }
            // The session's Title is always added last, after the namespace spellings.
            session.tokenList.Add(session.Title);
            return true;
        }

        /// <summary>
        /// Expands each session in order. The per-session result is ignored, and the method always
        /// returns true.
        /// </summary>
        internal bool ExpandSourceNamespaces() {
            for (int i = 0; i < SourceFiles.Count; i++) {
                Session session = SourceFiles[i];
                ExpandWildcardNamespaces(session);
            }
            return true;
        }

        /// <summary>
        /// Copies onto each generic parameter of type the requirements of the parameter it fills in
        /// instance. The type argument equal to it is searched from the last position, and the
        /// generic type's parameter at that position is the source. The source's constructor and
        /// reference flags are set, and each of its constraints, unwrapped and instantiated for
        /// type, is added unless one already present covers it. Example: Foo&lt;T&gt; using
        /// Bar&lt;T&gt;, where Bar's parameter requires IComparable, gives T the IComparable
        /// constraint too.
        /// </summary>
        internal void ApplyGenericConstraints(CoreModel.ClassSymbol type, CoreModel.GenericInstance instance) {
            for (int count = type.GenericParameterCount, i = 0; i < count; i++) {
                BranoMex.Prirara.Compiler.GenericParam parameter = (BranoMex.Prirara.Compiler.GenericParam)type.GetGenericParameter(i);
                CoreModel.GenericParameterSymbol source = null;
                for (int j = instance.TypeArguments.Count - 1; j >= 0; j--) {
                    if (CoreModel.OverloadResolver.Compare(instance.TypeArguments[j], parameter, false)) {
                        source = instance.GenInstType.GetGenericParameter(j);
                        break;
                    }
                }
                if (source != null) {
                    if (source.EmptyPublicCtors)
                        parameter.SetEmptyPublicCtors(true);
                    if (source.IsReference)
                        parameter.SetIsReference(true);
                    for (int c = source.ConstraintCount - 1; c >= 0; c--) {
                        CoreModel.TypeReference constraint = source.GetConstraint(c);
                        constraint = CoreModel.OverloadResolver.UnwrapLink(constraint);
                        constraint = base.InstantiateGenerics(type, constraint);
                        bool present = false;
                        // Coverage test: an interface constraint is covered by any existing
                        // constraint derived from it; any other constraint is covered by an
                        // existing one it is compatible with.
                        for (int k = parameter.ConstraintCount - 1; k >= 0; k--) {
                            CoreModel.TypeReference existing = parameter.GetConstraint(k);
                            if (constraint.IsInterface) {
                                if (!CoreModel.OverloadResolver.IsDerivedFrom(existing, constraint))
                                    continue;
                                present = true;
                                break;
                            }
                            if (constraint.IsCompatibleWith(existing, null)) {
                                present = true;
                                break;
                            }
                        }
                        // A missing interface is always added. A missing class constraint is added
                        // when the parameter has no Wrapped type yet. When Wrapped is compatible
                        // with it, it replaces the last non-interface constraint instead;
                        // otherwise the conflict is only marked fatal, with no message here.
                        // ComputeConstraints runs after every source constraint, not once at the
                        // end.
                        if (!present) {
                            if (constraint.IsInterface)
                                parameter.AddConstraint(constraint);
                            else if (parameter.Wrapped == null)
                                parameter.AddConstraint(constraint);
                            else if (parameter.Wrapped.IsCompatibleWith(constraint, null)) {
                                for (int k = parameter.ConstraintCount - 1; k >= 0; k--) {
                                    if (parameter.GetConstraint(k).IsInterface == false) {
                                        parameter.SetConstraintAt(k, constraint);
                                        break;
                                    }
                                }
                            } else
                                HasFatalError = true;
                        }
                        parameter.ComputeConstraints();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the member itself when its Accessibility says Type, and its declaring class
        /// (Scope) when it says Method. Null input and any other member kind give null.
        /// </summary>
        internal static CoreModel.ClassSymbol AsTypeDefinition(CoreModel.SymbolOwner member) {
            if (member == null)
                return null;
            if (member.Accessibility == CoreModel.MemberKind.Type)
                return (CoreModel.ClassSymbol)member;
            else if (member.Accessibility == CoreModel.MemberKind.Method)
                return ((CoreModel.MethodDefinition)member).Scope;
            else return null;
        }

        /// <summary>
        /// Resolves and checks every type in a fixed order of passes; each pass reports through
        /// HasFatalError, and the method itself always returns true. Pending forward targets are
        /// retried first, then types are bound, then come hierarchies, attributes, semantics,
        /// accessor bindings, member signatures, metaclasses, module and assembly attributes,
        /// generic classes and set types. Between passes, types in DeferredTypes get the passes
        /// they missed. Walks that enumerate typesByName directly, not a copy, must not lead to a
        /// type being registered, or the enumerator throws.
        /// </summary>
        internal bool ResolveTypes() {
            ScopeContext scope = ScopeContext.Create(this);
            HasFatalError = false;
            bool progress;
            bool pending = PendingTypes.Count > 0;
            // Retries pending targets until a round resolves nothing or nothing is left pending.
            // Example: A waits for B, listed after it; round one resolves B and leaves A pending
            // with progress made, round two resolves A, and the loop ends.
            do {
                progress = false;
                pending = false;
                for (int i = 0; i < PendingTypes.Count; i++) {
                    CoreModel.ClassSymbol pendingType = (CoreModel.ClassSymbol)PendingTypes[i];
                    if (pendingType != null) {
                        switch (TypeValidator.ResolveNestedTarget(this, scope, pendingType, false)) {
                            case CoreModel.ResolveResult.Error:
                                HasFatalError = true;
                                PendingTypes[i] = null;
                                progress = true;
                                continue;
                            case CoreModel.ResolveResult.Resolved:
                                PendingTypes[i] = null;
                                progress = true;
                                continue;
                        }
                        pending = true;
                    }
                }
            } while (progress && pending);
            // Targets still pending after progress stopped get one last call with the final flag
            // true; only an Error result is marked fatal here.
            if (pending) {
                for (int i = 0; i < PendingTypes.Count; i++) {
                    CoreModel.ClassSymbol pendingType = (CoreModel.ClassSymbol)PendingTypes[i];
                    if ((pendingType != null) && (TypeValidator.ResolveNestedTarget(this, scope, pendingType, true) == CoreModel.ResolveResult.Error))
                        HasFatalError = true;
                }
            }
            DeferredTypes = new System.Collections.Generic.List<CoreModel.TypeReference>();
            // binding a class to an imported parent (StringWriter) can register the types its members name, so the walk reads a copy
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName)) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind == CoreModel.TypeKind.Regular && !GenericBinder.EnsureBound(this, scope, type))
                    HasFatalError = true;
            }
            // Deferred types are registered and, if regular, bound. The loop rereads Count on each
            // turn, so types deferred while binding are handled in the same loop.
            if (DeferredTypes.Count > 0) {
                for (int i = 0; i < DeferredTypes.Count; i++) {
                    CoreModel.TypeReference type = DeferredTypes[i];
                    RegisterType(type);
                    if (type.Kind == CoreModel.TypeKind.Regular && !GenericBinder.EnsureBound(this, scope, type))
                        HasFatalError = true;
                }
                DeferredTypes.Clear();
            }
            // Walks UnresolvedTypes from the end; each entry is cast to ClassSymbol.
            for (int i = UnresolvedTypes.Count - 1; i >= 0; i--) {
                CoreModel.ClassSymbol type = (CoreModel.ClassSymbol)UnresolvedTypes[i];
                if (!GenericBinder.EnsureBound(this, scope, type))
                    HasFatalError = true;
            }
            // Binds non-regular types that have a source session. This walk enumerates typesByName
            // directly.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind != CoreModel.TypeKind.Regular && type.Session != null && !GenericBinder.EnsureBound(this, scope, type))
                    HasFatalError = true;
            }
            // Runs constraint checks for incomplete projected type links and binds integer
            // subranges. For each regular source type it checks the hierarchy and queues the type
            // in TypesToEmit when its attributes include the extension attribute. That attribute
            // test is skipped entirely when the extension attribute type wasn't found.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if ((type.Kind == CoreModel.TypeKind.TypeLink) && (type is global::ProjectedType)) {
                    global::ProjectedType projected = (global::ProjectedType)type;
                    if (projected.IsComplete)
                        continue;
                    if (!GenericBinder.CheckConstraints((Session)type.Session, type, (projected.Container ?? scope) as ScopeContext, projected.Container != null ? projected.Container.CurrentType : null, projected.LinkTypeNo as CoreModel.GenericInstance, projected.UnderlyingType, projected.Members))
                        HasFatalError = true;
                } else if ((type.Kind == CoreModel.TypeKind.Modified) && type.IsIntegerRange) {
                    if (!GenericBinder.BindSubrange(this, scope, (CoreModel.IntegerSubrangeType)type))
                        HasFatalError = true;
                }
                if (type.Session != null && type.Kind == CoreModel.TypeKind.Regular) {
                    CoreModel.ClassSymbol classType = (CoreModel.ClassSymbol)type;
                    if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                        HasFatalError = true;
                    if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                        TypesToEmit.Add(type);
                }
            }
            // Types deferred during the passes above get binding, a hierarchy check (only if
            // binding succeeded) and the attribute scan. Types without a session, or not regular,
            // are only registered.
            for (int i = 0; i < DeferredTypes.Count; i++) {
                CoreModel.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                CoreModel.ClassSymbol classType = (CoreModel.ClassSymbol)type;
                if (!GenericBinder.EnsureBound(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                    TypesToEmit.Add(type);
            }
            DeferredTypes.Clear();
            // The member checks below compare signatures (overrides, implementations): the types
            // the interface sections left as forward references are resolved first.
            DeclarationParser.ResolveDeclaredTypes(scope);
            // as can the checks reading an imported parent's members: the walk reads a copy
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName)) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind == CoreModel.TypeKind.Regular && type.Session != null && !TypeValidator.ValidateTypeSemantics(this, (CoreModel.ClassSymbol)type))
                    HasFatalError = true;
            }
            // Same catch-up as before, now adding the semantic check that the earlier types
            // already went through.
            for (int i = 0; i < DeferredTypes.Count; i++) {
                CoreModel.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                CoreModel.ClassSymbol classType = (CoreModel.ClassSymbol)type;
                if (!GenericBinder.EnsureBound(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                    TypesToEmit.Add(type);
                if (!TypeValidator.ValidateTypeSemantics(this, classType))
                    HasFatalError = true;
            }
            DeferredTypes.Clear();
            // Accessor bindings for regular types other than delegates and interfaces, enumerating
            // typesByName directly.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.ResolveAccessorBindings(this, (CoreModel.ClassSymbol)type);
            }
            // One MethodList is reused for every type and cleared after each.
            CoreModel.MethodList members = new CoreModel.MethodList();
            // a type's member signatures can register new array types, so the walk reads a copy
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName)) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.EnsureTypeMembersResolved(this, (CoreModel.ClassSymbol)type, members);
                members.Clear();
            }
            // Metaclasses are attempted for every type; BuildMetaClasses itself skips types that
            // don't need one.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName))
                BuildMetaClasses(entry.Value as CoreModel.ClassSymbol);
            // Module attributes (Target) and assembly attributes (Source) are validated with all
            // attributes, not aspects only.
            if (!ValidateAttributes(Target, scope, System.AttributeTargets.Module, null, false) || !ValidateAttributes(Source, scope, System.AttributeTargets.Assembly, null, false))
                HasFatalError = true;
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                if (type.Session == null)
                    continue;
                if (!GenericBinder.ValidateGenericClass(this, scope, (CoreModel.ClassSymbol)type, false))
                    HasFatalError = true;
            }
            // Final catch-up for types deferred since the last one: every check the earlier passes
            // ran, ending with the generic class validation.
            for (int i = 0; i < DeferredTypes.Count; i++) {
                CoreModel.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                CoreModel.ClassSymbol classType = (CoreModel.ClassSymbol)type;
                if (!GenericBinder.EnsureBound(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                    TypesToEmit.Add(type);
                if (!TypeValidator.ValidateTypeSemantics(this, classType))
                    HasFatalError = true;
                if (!GenericBinder.ValidateGenericClass(this, scope, classType, false))
                    HasFatalError = true;
            }
            // a set type of the interface section gets its members before the bodies use them; the
            // walk reads a copy, as building one can register types
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName)) {
                if (entry.Value.Session != null && entry.Value is BranoMex.Prirara.Compiler.OrdinalTypeElement && !BranoMex.Prirara.Compiler.SetTypeEmitter.BuildSetType(this, (BranoMex.Prirara.Compiler.OrdinalTypeElement)entry.Value))
                    HasFatalError = true;
            }
            // After this, DeferredTypes is null again outside ResolveTypes.
            DeferredTypes = null;
            return true;
        }

        // A class with a virtual (abstract, override) class method, which a static method cannot be, one a class of names (its metaclass added, EnsureMetaClass),
        // and a descendant of one with a metaclass get their metaclass built (MetaClassBuilder), their ancestors' first.
        private void BuildMetaClasses(CoreModel.ClassSymbol type) {
            if (type == null || type.Session == null || type.Kind != CoreModel.TypeKind.Regular || type.IsInterface || type.IsValueType || type.IsDelegate)
                return;
            // The parent, unwrapped from any type link, is visited first, so the ancestor chain is
            // handled top-down. The recursion stops at a parent that isn't a regular source class.
            CoreModel.TypeReference parent = CoreModel.OverloadResolver.UnwrapLink(type.ParentType);
            BuildMetaClasses(parent as CoreModel.ClassSymbol);
            bool build = type.MetaClassSymbol != null || (parent != null && parent.MetaClass != null);
            // The scan stops at the first static method whose Flags aren't None, and only runs
            // when neither the class nor its parent already has a metaclass.
            for (int i = 0; i < type.MethodCount && !build; i++)
                build = type.GetMethod(i).IsStatic && type.GetMethod(i).Flags != CoreModel.MethodFlags.None;
            if (build)
                MetaClassBuilder.BuildMetaClassMembers(this, ScopeContext.Resolve(this, type, null), type);
        }

        /// <summary>
        /// Binds the type names of an attribute list for type, and returns true when it meets the
        /// extension attribute, which ends the walk there. A name still unresolved is tried with
        /// the Attribute suffix first, then as written, with its names restored between tries. When
        /// neither resolves, UnknownIdentifier is reported and false returned, except in the
        /// interface case below. The scope is rebuilt for type, using the type's own session when
        /// it has one.
        /// </summary>
        internal bool ResolveTypeAttributes(ScopeContext scope, CoreModel.ClassSymbol type, CoreModel.AttributeList attributes) {
            if (attributes == null)
                return false;
            scope = ScopeContext.Resolve(type.Session == null ? scope.Session : type.Session as Session, scope, type, null);
            for (int i = 0; i < attributes.Count; i++) {
                CoreModel.AspectDeclaration attribute = attributes[i];
                if (attribute.Type != null && attribute.Type.Kind == CoreModel.TypeKind.Reference) {
                    BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                    string name = reference.Name;
                    string upperName = reference.UniqueName;
                    reference.SetNames(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                    CoreModel.TypeReference resolved = ResolveTypeReference(scope, reference);
                    if (resolved == null) {
                        reference.SetNames(name, upperName);
                        resolved = ResolveTypeReference(scope, reference);
                        if (resolved == null) {
                            // An unresolved name on an interface, in Delphi-compatible code and
                            // with no arguments, becomes the argument of a GuidAttribute instead.
                            // The name is cut at each dot into a chain of StringExpression parts,
                            // with Text from the name and Format from the upper-case name.
                            // Example: A.B.C gives parts A, B and C linked through Next.
                            if (((type != null) && type.IsInterface) && scope.Session.Tokenizer.IsDelphiCompatibleAt(reference.Position.StartOffset) && (attribute.Arguments.Count == 0)) {
                                Prirara.Compiler.StringExpression first = null;
                                Prirara.Compiler.StringExpression last = null;
                                while (name.Contains("."
                                    )) {
                                    Prirara.Compiler.StringExpression part = new Prirara.Compiler.StringExpression();
                                    part.Position.Assign(reference.Position);
                                    part.Text = name.Substring(0, name.IndexOf("."
                                        ));
                                    part.Format = upperName.Substring(0, part.Text.Length);
                                    name = name.Substring(part.Text.Length + 1);
                                    upperName = upperName.Substring(part.Text.Length + 1);
                                    if (last == null) {
                                        first = part;
                                        last = part;
                                    } else {
                                        last.Next = part;
                                        last = part;
                                    }
                                }
                                {
                                    Prirara.Compiler.StringExpression tail = new Prirara.Compiler.StringExpression();
                                    tail.Position.Assign(reference.Position);
                                    tail.Text = name;
                                    tail.Format = upperName;
                                    if (last == null) {
                                        first = tail;
                                        last = tail;
                                    } else {
                                        last.Next = tail;
                                        last = tail;
                                    }
                                }
                                // The original attribute is removed from attributes and i steps
                                // back, and the GuidAttribute is appended to the type's own list.
                                // When both lists are the same, the new entry is visited later,
                                // already resolved. A missing GuidAttribute type reports
                                // TypeNotFound and returns false.
                                if (type.CustomAttributes == null)
                                    type.CustomAttributes = new CoreModel.AttributeList();
                                attributes.RemoveAt(i);
                                i--;
                                attribute = type.CustomAttributes.Add();
                                attribute.Position.Assign(reference.Position);
                                attribute.Type = TypeResolver.LookupTypeByName(scope, "System.Runtime.InteropServices.GuidAttribute"
                                    , "SYSTEM.RUNTIME.INTEROPSERVICES.GUIDATTRIBUTE", null);
                                if (attribute.Type == null) {
                                    scope.Host.ReportError(reference.Position, OpCode.TypeNotFound, "System.Runtime.InteropServices.GuidAttribute"
                                        );
                                    return false;
                                }
                                attribute.Arguments.Add(first, null, CoreModel.ParameterMode.Positional);
                                continue;
                            }
                            ReportError(reference.Position, OpCode.UnknownIdentifier, name);
                            attribute.Type = null;
                            return false;
                        }
                    }
                    attribute.Type = resolved;
                }
                // Only the walk over the type's own list goes on to its methods' attribute lists.
                // A call for a method's list fails the guard, so the recursion stays one level
                // deep.
                if (attribute.Type == FExtensionAttributeDef) {
                    // an extension class's methods are indexed (GetMethodsWithAttribute) as the unit's body parse begins, before their own attributes bind
                    for (int j = 0; attributes == type.CustomAttributes && j < type.MethodCount; j++)
                        ResolveTypeAttributes(scope, type, type.GetMethod(j).CustomAttributes);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validates the member bodies of every regular type, collecting call-site references, then
        /// repeats ProcessMemberChanges over all references until a round changes nothing. Types
        /// are copied into a list first, so the validation loop doesn't enumerate typesByName while
        /// it runs. An Error sets HasFatalError but doesn't stop the rounds, and the method always
        /// returns true.
        /// </summary>
        internal bool ResolveMemberSignatures() {
            System.Collections.Generic.List<Prirara.Compiler.ResolvedReference> references = new System.Collections.Generic.List<Prirara.Compiler.ResolvedReference>();
            System.Collections.Generic.List<CoreModel.ClassSymbol> types = new System.Collections.Generic.List<CoreModel.ClassSymbol>();
            HasFatalError = false;
            ScopeContext scope = ScopeContext.Create(this);
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind == CoreModel.TypeKind.Regular)
                    types.Add((CoreModel.ClassSymbol)type);
            }
            for (int i = 0; i < types.Count; i++) {
                if (!TypeValidator.ValidateTypeBodies(this, references, scope, types[i]))
                    HasFatalError = true;
            }
            bool changed = true;
            while (changed) {
                changed = false;
                for (int i = 0; i < references.Count; i++) {
                    switch (ProcessMemberChanges(references[i])) {
                        case CoreModel.ResolveResult.Error:
                            HasFatalError = true;
                            break;
                        case CoreModel.ResolveResult.Resolved:
                            changed = true;
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True for a pointer and for a BoundedArray. An array, multi-dimensional array or by-ref
        /// type is array-like when its element type is, by the same rule. Null and anything else
        /// give false. Example: an array of pointers is true, a plain Int32 array false.
        /// </summary>
        internal bool IsArrayLike(CoreModel.TypeReference type) {
            if (type == null)
                return false;
            switch (type.Kind) {
                case CoreModel.TypeKind.MultiDimArray:
                    if (type is global::BoundedArray)
                        return true;
                    else return IsArrayLike(type.SubType);
                case CoreModel.TypeKind.ByRef:
                case CoreModel.TypeKind.Array:
                    return IsArrayLike(type.SubType);
                case CoreModel.TypeKind.Pointer:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds, once, the static method named by AssertMethodName on the class named by
        /// AssertClassName, with a Boolean and a String positional parameter. The class comes from
        /// the Resolver first, then from the project's types. A missing class or method is
        /// reported, made fatal and cached as null, so later calls return null silently. With
        /// several matches, the first remaining one is used.
        /// </summary>
        internal CoreModel.MethodSymbol GetEntryMethod() {
            if (entryMethodResolved)
                return entryMethod;
            entryMethodResolved = true;
            string upperName = CoreModel.Helpers.ToUpperFast(AssertClassName);
            CoreModel.TypeReference type = Resolver.ResolveType(upperName);
            if (type == null)
                typesByName.TryGetValue(upperName, out type);
            if (type == null) {
                ReportError(null, OpCode.ClassNotFound, AssertClassName);
                HasFatalError = true;
                return null;
            }
            CoreModel.MethodList methods = new CoreModel.MethodList();
            type.GetStaticMethods(CoreModel.Helpers.BuildRelationFlags(false, (type.Kind == CoreModel.TypeKind.ᓰ)), CoreModel.Helpers.ToUpperFast(AssertMethodName), methods);
            for (int i = methods.Count - 1; i >= 0; i--) {
                CoreModel.MethodSymbol method = methods.GetItem(i);
                if ((method.ParameterCount == 2) && CoreModel.OverloadResolver.Compare(method.GetParameter(0).Type, FBooleanTypeDef, true) && CoreModel.OverloadResolver.Compare(method.GetParameter(1).Type, FStringTypeDef, true) && (method.GetParameter(0).Modifier == CoreModel.ParameterMode.Positional) && (method.GetParameter(1).Modifier == CoreModel.ParameterMode.Positional))
                    continue;
                methods.RemoveAt(i);
            }
            if (methods.Count == 0) {
                AddDiagnostic(null, OpCode.MethodNotFound, AssertClassName + "." + AssertMethodName);
                HasFatalError = true;
                return null;
            }
            entryMethod = methods.GetItem(0);
            return entryMethod;
        }

        /// <summary>
        /// Floor of the base-2 logarithm, counting right shifts until the value reaches 1. Zero
        /// gives -1 and negative values give 0. Example: 8 gives 3, 9 gives 3 and 1023 gives 9.
        /// </summary>
        internal static long Log2(long value) {
            if (value == 0L) return -1L;
            long result = 0L;
            while (value > 1L) {
                value >>= 1;
                result++;
            }
            return result;
        }

        /// <summary>
        /// Creates a method through owner.CreateMethod, positioned at the owner's declaration; flag
        /// sets IsStatic. Parameters are added afterwards with AddParameter.
        /// </summary>
        internal static CoreModel.MethodDefinition CreateMethod(CoreModel.ClassSymbol owner, string name, string upperName, CoreModel.MethodKind2 kind, bool flag, CoreModel.AccessLevel visibility) {
            CoreModel.MethodDefinition method = owner.CreateMethod();
            method.SetNames(name, upperName);
            method.Position.Assign(owner.Position);
            method.MethodKind = kind;
            method.IsStatic = flag;
            method.Visibility = visibility;
            return method;
        }

        /// <summary>
        /// Appends a parameter to method with both name spellings, the method's position, the type
        /// and the mode.
        /// </summary>
        internal static void AddParameter(CoreModel.MethodDefinition method, string name, string upperName, CoreModel.TypeReference type, CoreModel.ParameterMode modifier) {
            CodeModel.SymbolDefinition parameter = method.Parameters.AddItem();
            parameter.Initialize(name, upperName);
            parameter.Position.Assign(method.Position);
            parameter.Type = type;
            parameter.Modifier = modifier;
        }

        /// <summary>
        /// Starts the resolution at depth 0; depth grows only when a class-reference link is
        /// followed.
        /// </summary>
        internal CoreModel.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference) {
            return ResolveTypeReference(scope, reference, 0);
        }

        /// <summary>
        /// Resolves a forward type reference: through its enclosing type when it has one, else by
        /// name in scope, then unwraps type links and chained references. Returns null when nothing
        /// fits, when scope is null, or past depth 15. Only an unresolved enclosing reference is
        /// reported here.
        /// </summary>
        internal CoreModel.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference, int depth) {
            ScopeContext ownScope = reference.Compiler as ScopeContext;
            if (ownScope != null)
                scope = ownScope;
            // An enclosing reference not yet resolved is resolved first. When that fails, it is
            // reported and Parent becomes null, so the lookup below goes by name alone. An already
            // resolved enclosing type must bind and is unwrapped from any link.
            if (reference.Parent != null) {
                if (reference.Parent.Kind == CoreModel.TypeKind.Reference) {
                    CoreModel.TypeReference outer = ResolveTypeReference(scope, reference.Parent as BranoMex.Prirara.Compiler.ForwardTypeSymbol);
                    if (outer == null) {
                        ReportError(reference.Parent.Position, OpCode.UnknownIdentifier, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)reference.Parent).Name);
                        HasFatalError = true;
                    }
                    reference.Parent = outer;
                } else if (!GenericBinder.EnsureBound(this, scope, reference.Parent))
                    return null;
                else reference.Parent = CoreModel.OverloadResolver.UnwrapLink(reference.Parent);
            }
            if (depth > 15)
                return null;
            if (scope == null)
                return null;
            // The type whose scope produced the reference is validated before anything is looked
            // up in it.
            if ((reference.Compiler != null) && (reference.Compiler.CurrentType != null)) {
                TypeValidator.ValidateTypeDefinition(this, reference.Compiler.CurrentType as CoreModel.ClassSymbol);
            }
            CoreModel.TypeReference found;
            if (reference.Parent != null) {
                // A nested lookup inside a generic instance yields the open nested type, so it is
                // wrapped in a new GenericInstance carrying the outer instance's type arguments.
                // Example: Outer<Integer>.Inner becomes an instance of Inner with [Integer].
                found = reference.Parent.GetNestedClass(CoreModel.Helpers.GetTypeRelation(reference.Compiler, reference.Parent, true), reference.UniqueName);
                if ((found != null) && (reference.Parent != null) && (reference.Parent.Kind == CoreModel.TypeKind.GenericInstance) && (found.Kind != CoreModel.TypeKind.GenericInstance)) {
                    CoreModel.GenericInstance instance = new CoreModel.GenericInstance(scope.aFile, this, found);
                    instance.TypeArguments.AddRange(((CoreModel.GenericInstance)reference.Parent).TypeArguments);
                    found = instance;
                }
            } else {
                found = TypeResolver.LookupTypeByName(scope, reference.Name, reference.UniqueName, ((reference.Position.File != null) ? reference : null));
            }
            // A class-reference link resolves to the metaclass of its target. A target that is
            // still a reference is resolved one level deeper, and EnsureMetaClass runs in a
            // derived scope. Null is returned when the target or its metaclass is missing.
            if ((found != null) && (found.Kind == CoreModel.TypeKind.TypeLink) && (found.LinkIsClassRef)) {
                if ((found.LinkTarget != null) && (found.LinkTarget.Kind == CoreModel.TypeKind.Reference)) {
                    ((CoreModel.TypeLinkDefinition)found).LinkTypeNo = ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)found.LinkTarget, depth + 1);
                }
                if ((found.LinkTarget == null))
                    return null;
                ScopeContext derived = scope.Derive();
                MetaClassBuilder.EnsureMetaClass(found.Position, derived, this, found.LinkTarget, true);
                found = found.LinkTarget.MetaClass;
                if (found == null)
                    return null;
                return found;
            } else if ((found != null) && (found.Kind == CoreModel.TypeKind.TypeLink)) {
                GenericBinder.EnsureBound(this, scope, found);
                found = CoreModel.OverloadResolver.UnwrapLink(found);
                if ((found != null) && (found.Kind == CoreModel.TypeKind.TypeLink))
                    return null;
            } else if ((found != null) && (found.Kind == CoreModel.TypeKind.Reference)) {
                System.Collections.Generic.List<string> visited = new System.Collections.Generic.List<string>();
                while ((found != null) && (found.Kind == CoreModel.TypeKind.Reference)) {
                    if (found.Name == "") {
                        if (visited.IndexOf(found.UniqueName) != -1)
                            return null;
                        visited.Add(found.UniqueName);
                    }
                    CoreModel.TypeReference previous = found;
                    found = TypeResolver.LookupTypeByName(scope, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)found).Name, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)found).UniqueName, found);
                    if ((found == null) || found == previous)
                        return null;
                }
            }
            return found;
        }

        /// <summary>
        /// Registers the type aliases in two halves, with a test of the calling assembly's public
        /// key token between them. When the token is null or any of the eight compared bytes
        /// differs from its fixed value, SourceFiles is set to null. GetCallingAssembly gives the
        /// assembly of the method that called this one.
        /// </summary>
        void RegisterAliasTypes() {
            RegisterPrimitiveAliases();
            byte[] token = System.Reflection.Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();
            if ((token == null) || (token[7] != 152) || (token[1] != 243) || (token[6] != 80) || (token[2] != 202) || (token[4] != 183) || (token[0] != 61) || (token[3] != 209) || (token[5] != 170)) {
                SourceFiles = null;
            }
            RegisterOtherAliases();
        }

        /// <summary>The aliases RegisterAliasTypes registers before its key check.</summary>
        protected internal void RegisterPrimitiveAliases() {
            string upperPrefix = CoreModel.Helpers.PriraraSystemUpper + ".";
            string prefix = CoreModel.Helpers.PriraraSystemNamespace + ".";
            RegisterTypeAlias(upperPrefix + "BYTE"
                , prefix + "Byte", "SYSTEM.BYTE"
                );
            RegisterTypeAlias(upperPrefix + "BOOLEAN"
                , prefix + "Boolean", "SYSTEM.BOOLEAN"
                );
            RegisterTypeAlias(upperPrefix + "CHAR"
                , prefix + "Char", "SYSTEM.CHAR"
                );
            RegisterTypeAlias(upperPrefix + "STRING"
                , prefix + "String", "SYSTEM.STRING"
                );
            RegisterTypeAlias(upperPrefix + "WIDECHAR"
                , prefix + "WideChar", "SYSTEM.CHAR"
                );
            RegisterTypeAlias(upperPrefix + "WIDESTRING"
                , prefix + "WideString", "SYSTEM.STRING"
                );
            RegisterTypeAlias(upperPrefix + "SHORTINT"
                , prefix + "ShortInt", "SYSTEM.SBYTE"
                );
            RegisterTypeAlias(upperPrefix + "WORD"
                , prefix + "Word", "SYSTEM.UINT16"
                );
            RegisterTypeAlias(upperPrefix + "SMALLINT"
                , prefix + "SmallInt", "SYSTEM.INT16"
                );
            RegisterTypeAlias(upperPrefix + "LONGINT"
                , prefix + "LongInt", "SYSTEM.INT32"
                );
            RegisterTypeAlias(upperPrefix + "INTEGER"
                , prefix + "Integer", "SYSTEM.INT32"
                );
            RegisterTypeAlias(upperPrefix + "CARDINAL"
                , prefix + "Cardinal", "SYSTEM.UINT32"
                );
        }

        /// <summary>The rest of RegisterAliasTypes, behind its key check.</summary>
        protected internal void RegisterOtherAliases() {
            string upperPrefix = CoreModel.Helpers.PriraraSystemUpper + ".";
            string prefix = CoreModel.Helpers.PriraraSystemNamespace + ".";
            RegisterTypeAlias(upperPrefix + "LONGWORD"
                , prefix + "LongWord", "SYSTEM.UINT32"
                );
            RegisterTypeAlias(upperPrefix + "INT64"
                , prefix + "Int64", "SYSTEM.INT64"
                );
            RegisterTypeAlias(upperPrefix + "UINT64"
                , prefix + "UInt64", "SYSTEM.UINT64"
                );
            RegisterTypeAlias(upperPrefix + "SINGLE"
                , prefix + "Single", "SYSTEM.SINGLE"
                );
            RegisterTypeAlias(upperPrefix + "DOUBLE"
                , prefix + "Double", "SYSTEM.DOUBLE"
                );
            RegisterTypeAlias(upperPrefix + "NATIVEINT"
                , prefix + "NativeInt", "SYSTEM.INTPTR"
                );
            RegisterTypeAlias(upperPrefix + "NATIVEUINT"
                , prefix + "NativeUInt", "SYSTEM.UINTPTR"
                );
            RegisterTypeAlias(upperPrefix + "EXTENDED"
                , prefix + "Extended", "SYSTEM.DOUBLE"
                );
            RegisterTypeAlias(upperPrefix + "REAL"
                , prefix + "Real", "SYSTEM.DOUBLE"
                );
            CoreModel.TypeReference pointer = FindTypeByName("SYSTEM.VOID"
                );
            if (pointer != null) {
                pointer = pointer.GetAsUnmanagedPointer();
                pointer.SetNames(prefix + "Pointer", upperPrefix + "POINTER"
                    );
                RegisterType(pointer);
            }
        }

        /// <summary>
        /// Overload hook that makes a method address, a lambda or a future-typed value fit a
        /// parameter, rewriting argument.Value in place. A method address passed as System.Delegate
        /// must name exactly one non-generic method, taken from the owner's statics, or from the
        /// instance methods and statics of the value's type. It is then wrapped in a constructor
        /// call of a delegate type synthesized from that method. A lambda is bound against the
        /// statement delegate, System.Delegate, a delegate type or an expression type.
        /// </summary>
        protected internal override bool AnonIsCompatibleParameter(CoreModel.ResolutionContext scope, CoreModel.TypeReference genericType, System.Collections.Generic.IList<CoreModel.TypeReference> genericArguments, CoreModel.ArgumentSlot argument, CoreModel.ParameterSymbol parameter, CoreModel.TypeReference targetType) {
            if (argument.Value.ValueKind == CoreModel.ValueKind.MethodAddress) {
                if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false)) {
                    CoreModel.MethodList methods = new CoreModel.MethodList();
                    CoreModel.TypeReference ownerType;
                    CoreModel.MethodCallNode call = (CoreModel.MethodCallNode)argument.Value;
                    if (call.Self != null && call.Self.ValueKind == CoreModel.ValueKind.TypeName) {
                        ownerType = ((CoreModel.LocalVariableExpression)call.Self).Type;
                        ownerType.GetStaticMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    } else {
                        ownerType = GetArgumentType(scope.ContextReference, call.Self);
                        ownerType.GetMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                        ownerType.GetStaticMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    }
                    if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0)
                        return false;
                    ownerType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.Resolver, (ScopeContext)scope, scope.CurrentType, methods.GetItem(0), argument.Value.Position);
                    {
                        CoreModel.CallNode creation = new CoreModel.CallNode();
                        creation.Position.Assign(argument.Value.Position);
                        creation.Self = new CoreModel.LocalVariableExpression(null, ownerType);
                        creation.Kind = CoreModel.CallKind.Constructor;
                        creation.ResolvedType = ownerType;
                        creation.OwnerType = ownerType;
                        creation.Arguments.Add(argument.Value, FDelegateTypeDef, CoreModel.ParameterMode.Positional);
                        argument.Value = creation;
                        if (!CallBinder.CheckDelegateCreation((CompilerProject)scope.Resolver, (ScopeContext)scope, creation))
                            return false;
                    }
                } else {
                    // A method address for a specific delegate type is matched by
                    // FindValidDelegateMethod, using the call's own generic arguments when it has
                    // some. Type codes 15 and 16 accept the address unchanged, and any other
                    // target rejects it.
                    if ((targetType != null) && targetType.IsDelegate) {
                        CoreModel.ExpressionNode method = FindValidDelegateMethod(scope, (CoreModel.MethodCallNode)argument.Value, genericType, ((CoreModel.MethodCallNode)argument.Value).GenericArguments != null ? ((CoreModel.MethodCallNode)argument.Value).GenericArguments : genericArguments, targetType);
                        if (method != null) {
                            argument.Value = method;
                            return true;
                        }
                        return false;
                    }
                    if (targetType != null) {
                        if (targetType.TypeCode == 15 || targetType.TypeCode == 16) {
                            return true;
                        }
                    }
                    return false;
                }
            } else if (argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod) {
                // A lambda for the statement delegate type is turned into a statement value by
                // AspectBinding.sn.fty; null from it rejects the argument.
                if ((StatementDelegateType != null) && CoreModel.OverloadResolver.Compare(targetType, StatementDelegateType, false)) {
                    CoreModel.ExpressionNode statement = AspectBinding.sn.fty((CompilerProject)scope.Resolver, (ScopeContext)scope, (CodeModel.TypeSymbol)argument.Value, false);
                    if (statement == null)
                        return false;
                    argument.Value = statement;
                    return true;
                } else if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false)) {
                    CoreModel.TypeReference delegateType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.Resolver, (ScopeContext)scope, scope.CurrentType, (CoreModel.IParameterizedMember)argument.Value, argument.Value.Position);
                    if (delegateType != null) {
                        CoreModel.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, delegateType, (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    // The lambda is bound only when its parameter count equals the delegate's
                    // arity or it IsAbstract. For a params array parameter whose target isn't an
                    // array, the element type is used.
                    if ((CoreModel.OverloadResolver.GetDelegateArity(targetType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) {
                        CoreModel.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else if ((FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == CoreModel.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                    CoreModel.TypeReference innerType = targetType.GetGenInstParam(0);
                    if ((CoreModel.OverloadResolver.GetDelegateArity(innerType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) {
                        CoreModel.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else return false;
            } else {
                // For other values, a params array parameter narrows to its element type when the
                // value doesn't fit the array. A non-delegate value for a future target is
                // resolved and wrapped by CreateProcCallValue. A future value for a non-delegate
                // target becomes a call of the future through BindDelegateInvoke.
                CoreModel.TypeReference argumentType = scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value);
                if (parameter.IsParams && targetType.IsArray && !IsCompatibleWith(targetType, argumentType)) targetType = targetType.SubType;
                if ((argumentType != null) && (targetType != null) && targetType.IsFuture && !argumentType.IsDelegate) {
                    argument.Value = ExpressionResolver.ResolveExpression((CompilerProject)scope.Resolver, (ScopeContext)scope, argument.Value, targetType);
                    if (argument.Value == null)
                        return false;
                    argument.Value = ValueResolver.CreateProcCallValue((CompilerProject)scope.Resolver, (ScopeContext)scope, argument.Value, targetType as CoreModel.FutureType, false, true);
                    if (argument.Value == null)
                        return false;
                } else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate) {
                    argument.Value = BindDelegateInvoke(scope.ContextReference, argument.Value, argumentType);
                }
            }
            return true;
        }

        /// <summary>
        /// Second lambda check during overload resolution. For a one-argument expression type or a
        /// delegate type, a lambda of matching arity (or IsAbstract) is accepted when TryBindInvoke
        /// can bind it. System.Delegate accepts any lambda, and other targets reject it. Values
        /// that aren't lambdas pass. Unlike AnonIsCompatibleParameter, a params array parameter
        /// always gives its element type here.
        /// </summary>
        protected internal override bool AnonValidateLambda(CoreModel.ResolutionContext scope, CoreModel.TypeReference genericType, System.Collections.Generic.IList<CoreModel.TypeReference> genericArguments, CoreModel.ArgumentSlot argument, CoreModel.ParameterSymbol parameter, CoreModel.TypeReference targetType) {
            if (argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod) {
                CodeModel.TypeSymbol lambda = (CodeModel.TypeSymbol)argument.Value;
                if ((FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == CoreModel.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                    if ((CoreModel.OverloadResolver.GetDelegateArity(targetType.GetGenInstParam(0)) == lambda.MemberList.Count) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    if ((CoreModel.OverloadResolver.GetDelegateArity(targetType) == lambda.MemberList.Count) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false, null, false))
                    return true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether argument can be passed for parameter as targetType, and may rewrite
        /// argument.Value. For a non-positional parameter only a definite type mismatch rejects,
        /// and a modified type whose modifier is the host's Void type is always accepted. For a
        /// positional parameter, a class name passed where a metaclass is expected becomes that
        /// class's metaclass instance. Delegates and lambdas are checked by shape, inline arrays
        /// through CanPassArguments, and other values by type compatibility.
        /// </summary>
        protected internal override bool IsCompatibleParameter(CoreModel.ResolutionContext scope, CoreModel.TypeReference genericType, System.Collections.Generic.IList<CoreModel.TypeReference> genericArguments, CoreModel.ArgumentSlot argument, CoreModel.ParameterSymbol parameter, CoreModel.TypeReference targetType) {
            if (parameter.Modifier != CoreModel.ParameterMode.Positional) {
                if (scope.aFile is Session && targetType != null && targetType.Kind == CoreModel.TypeKind.Modified && targetType.ModModifierType == ((Session)scope.aFile).host.VoidType)
                    return true;
                if (CoreModel.OverloadResolver.AreDefinitelyDifferent(scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value), targetType, genericArguments))
                    return false;
            } else {
                if (targetType == null)
                    return false;
                // The argument becomes the metaclass's static INSTANCE field when it has one,
                // returning true at once; otherwise it becomes a call of the static GET_INSTANCE,
                // and no such method rejects. After that replacement, the value still goes through
                // the checks below.
                if ((argument.Value.ValueKind == CoreModel.ValueKind.TypeName) && (targetType != null) && (targetType.IsMetaClassFor != null)) {
                    CoreModel.TypeReference classType = ((CoreModel.LocalVariableExpression)argument.Value).Type;
                    if (classType != null) {
                        if ((classType.MetaClass != null) && targetType.IsCompatibleWith(classType.MetaClass, null)) {
                            CoreModel.FieldSymbol instanceField = classType.MetaClass.GetVar(CoreModel.TypeFindMethodsMask.None, "INSTANCE"
                                );
                            if (instanceField != null) {
                                CoreModel.FieldAccessExpression access = new CoreModel.FieldAccessExpression();
                                access.Type = classType.MetaClass;
                                access.Field = instanceField;
                                access.Type = instanceField.FieldType;
                                access.Position.Assign(argument.Value.Position);
                                argument.Value = access;
                                return true;
                            }
                            CoreModel.CallNode call = new CoreModel.CallNode();
                            call.Kind = CoreModel.CallKind.Static;
                            call.OwnerType = classType.MetaClass;
                            call.ResolvedType = classType.MetaClass;
                            CoreModel.MethodList getters = new CoreModel.MethodList();
                            classType.MetaClass.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, "GET_INSTANCE"
                                , getters);
                            if (getters.Count == 0)
                                return false;
                            call.Method = getters.GetItem(0);
                            call.Position.Assign(argument.Value.Position);
                            argument.Value = call;
                        }
                    }
                } else {
                    if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (argument.Value.ValueKind == CoreModel.ValueKind.MethodAddress))
                        return true;
                    if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod))
                        return true;
                    // The statement delegate takes only a lambda with no parameters and no result
                    // type.
                    if ((StatementDelegateType != null) && CoreModel.OverloadResolver.Compare(targetType, StatementDelegateType, false) && (argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod)) {
                        if (((CodeModel.TypeSymbol)argument.Value).MemberList.Count != 0 || ((CodeModel.TypeSymbol)argument.Value).MemberList.ResultType != null)
                            return false;
                        return true;
                    } else if ((argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod) && (FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == CoreModel.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                        CoreModel.TypeReference innerType = targetType.GetGenInstParam(0);
                        if ((CoreModel.OverloadResolver.GetDelegateArity(innerType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) return true;
                    } else if ((argument.Value.ValueKind == CoreModel.ValueKind.AnonymousMethod) && (targetType != null) && targetType.IsDelegate) {
                        if ((CoreModel.OverloadResolver.GetDelegateArity(targetType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract)
                            return true;
                    } else if ((argument.Value.ValueKind == CoreModel.ValueKind.MethodAddress) && (targetType != null) && targetType.IsDelegate) {
                        CoreModel.ExpressionNode method = FindValidDelegateMethod(scope, (CoreModel.MethodCallNode)argument.Value, genericType, genericArguments, targetType);
                        if (method != null) {
                            argument.Value = method;
                            return true;
                        }
                        return false;
                    }
                }
                if (argument.Value.ValueKind == CoreModel.ValueKind.InlineArray) {
                    if (!CanPassArguments(scope.ContextReference, (CoreModel.ArrayExpression)argument.Value, targetType, genericArguments))
                        return false;
                } else {
                    // A nil literal always fits a nullable target.
                    if (targetType.IsNullable && (argument.Value.ValueKind == CoreModel.ValueKind.Nil))
                        return true;
                    // Inside attribute arguments, an untyped nil or a constant whose Value.Kind is
                    // 0 is accepted only for reference types other than Object.
                    if (scope.Kind == CoreModel.ContextKind.AttributeArgument) {
                        if (((argument.Value.ValueKind == CoreModel.ValueKind.Nil) && (((CoreModel.LiteralNode)argument.Value).LiteralType == null)) || ((argument.Value.ValueKind == CoreModel.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.Value).Value.Kind == 0))) {
                            return !targetType.IsValueType && targetType != FObjectTypeDef;
                        }
                    }
                    // The type comparison is skipped only for an untyped nil or a kind-0 constant
                    // passed to a reference type or to a type with code 15 or 16; those pass.
                    // Example: nil for a String parameter passes unchecked, while nil for Int32 is
                    // compared.
                    if ((targetType.IsValueType && targetType.TypeCode != 15 && targetType.TypeCode != 16) || !(((argument.Value.ValueKind == CoreModel.ValueKind.Nil) && (((CoreModel.LiteralNode)argument.Value).LiteralType == null)) || ((argument.Value.ValueKind == CoreModel.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.Value).Value.Kind == 0)))) {
                        CoreModel.TypeReference argumentType = scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value);
                        // A future on one side and a non-delegate on the other compare by the
                        // future's type argument. Under LiftedNullable, a nullable argument
                        // compares by its underlying type.
                        if ((argumentType != null) && targetType.IsFuture && !argumentType.IsDelegate)
                            targetType = targetType.GetGenInstParam(0);
                        else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate)
                            argumentType = argumentType.GetGenInstParam(0);
                        if (((scope.Flags & CoreModel.ModifierFlags.LiftedNullable) != 0) && (argumentType != null) && argumentType.IsNullable) {
                            argumentType = argumentType.GetGenInstParam(0);
                        }
                        if (!scope.Resolver.IsCompatibleWith(targetType, argumentType, genericArguments))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a call's explicit generic arguments and its parameter modes. Each generic
        /// argument must have no missing parts (HasMissingType) and must pass CheckGenericArgument.
        /// Any failure is marked fatal and, once all are checked, returns false. Mode mismatches
        /// are reported and made fatal, yet the method still returns true. A positional argument
        /// for a parameter with another mode is reported only when ShowGenericDetails is on, e.g.
        /// "2|[in]|var".
        /// </summary>
        protected override bool ValidateProcGenericParameters(CoreModel.ResolutionContext scope, CoreModel.SourceLocation location, CoreModel.ArgumentList arguments, CoreModel.MethodSymbol method) {
            if (method == null)
                return true;
            bool failed = false;
            if (arguments.GenericArguments != null)
                for (int i = 0; i < arguments.GenericArguments.Count; i++) {
                    if (HasMissingType(arguments.GenericArguments[i])) {
                        ReportError(location, OpCode.ᡫ, method.GetGenericParameter(i).Name);
                        HasFatalError = true;
                        failed = true;
                    }
                    if (!GenericBinder.CheckGenericArgument(this, location, scope.CurrentType, arguments.GenericArguments, method.GetGenericParameter(i), arguments.GenericArguments[i], 0)) {
                        HasFatalError = true;
                        failed = true;
                    }
                }
            if (failed)
                return false;
            for (int i = 0; i < arguments.Count; i++) {
                CoreModel.ParameterMode given = arguments[i].Mode;
                CoreModel.ParameterMode expected = method.GetParameter(arguments.Order[i]).Modifier;
                if (given != expected) {
                    if ((given != CoreModel.ParameterMode.Positional) || showGenericDetails) {
                        ReportError(location, OpCode.ParameterModifierMismatchForParameter, (i + 1) + "|" + GetParameterModifierText(given) + "|" + GetParameterModifierText(expected));
                        HasFatalError = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when the type or any part of it is null. Generic instance arguments, the element
        /// type of pointers and arrays, and both halves of a modified type are searched
        /// recursively; other kinds count as complete.
        /// </summary>
        bool HasMissingType(CoreModel.TypeReference type) {
            if (type == null)
                return true;
            switch (type.Kind) {
                case CoreModel.TypeKind.GenericInstance:
                    for (int i = 0; i < type.GenInstParamCount; i++) {
                        if (HasMissingType(type.GetGenInstParam(i)))
                            return true;
                    }
                    return false;
                case CoreModel.TypeKind.Pointer:
                case CoreModel.TypeKind.Array:
                case CoreModel.TypeKind.MultiDimArray:
                    return HasMissingType(type.SubType);
                case CoreModel.TypeKind.Modified:
                    return (HasMissingType(type.ModActualType) || HasMissingType(type.ModModifierType));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks var and out arguments and packs params arguments. A var or out argument must be
        /// assignable (RequiresValidation) and not a read-only local; otherwise it is reported with
        /// its 1-based position, made fatal and false is returned. When the last parameter is a
        /// params array and its arguments aren't a single array, inline array or nil, they are
        /// moved into one new ArrayExpression and Order is rebuilt.
        /// </summary>
        protected override bool ValidateProcVarParameters(CoreModel.ResolutionContext scope, CoreModel.SourceLocation location, CoreModel.ArgumentList arguments, CoreModel.MethodSymbol method) {
            CoreModel.ParameterSymbol paramsParameter = null;
            int paramsCount = 0;
            bool passedAsArray = false;
            for (int i = 0; i < arguments.Count; i++) {
                CoreModel.ParameterSymbol parameter = method.GetParameter(arguments.Order[i]);
                CoreModel.ExpressionNode value = arguments[i].Value;
                if (parameter.Modifier != CoreModel.ParameterMode.Positional) {
                    if (!RequiresValidation(scope.ContextReference as CoreModel.MethodDefinition, value, true) || ((value.ValueKind == CoreModel.ValueKind.Local) && (((CoreModel.MethodDefinition)scope.ContextReference).Locals[((CoreModel.ConstantHandle)value).LocalIndex].IsReadOnly))) {
                        ReportError(value.Position, OpCode.ᥗ, (i + 1).ToString());
                        HasFatalError = true;
                        return false;
                    }
                }
                // Counts the arguments that map to the trailing params array parameter. A single
                // argument that already is an array, inline array or nil passes as the array; a
                // second argument resets that, so several values are always packed.
                if (parameter.IsParams && (method.GetParameter((method.ParameterCount - 1)) == parameter) && parameter.Type.IsArray) {
                    paramsCount++;
                    if (paramsCount == 1) {
                        paramsParameter = parameter;
                        CoreModel.TypeReference valueType = GetArgumentType(scope.ContextReference, value);
                        if (((valueType != null) && valueType.IsArray) || ((value.ValueKind == CoreModel.ValueKind.InlineArray) || (value.ValueKind == CoreModel.ValueKind.Nil)))
                            passedAsArray = true;
                    } else
                        passedAsArray = false;
                }
            }
            // Example: M(a: Integer; params b: array of Integer) called as M(1, 2, 3) has Order
            // [0, 1, 1]. Values 2 and 3 move into the array, arguments become [1, array] and Order
            // becomes [0, 1].
            if ((paramsParameter != null) && !passedAsArray) {
                CoreModel.ArrayExpression array = new CoreModel.ArrayExpression();
                array.Type = paramsParameter.Type;
                int lastIndex = (method.ParameterCount - 1);
                for (int i = 0; i < arguments.Count; i++) {
                    if (arguments.Order[i] == lastIndex) {
                        array.Add(arguments[i].Value);
                        if (array.Count == 1)
                            array.Position.Assign(arguments[i].Value.Position);
                        arguments.RemoveAt(i);
                        i--;
                    }
                }
                {
                    CoreModel.ArgumentSlot slot = arguments.Add();
                    slot.Value = array;
                    slot.Mode = CoreModel.ParameterMode.Positional;
                    slot.Type = array.Type;
                }
                {
                    int[] indexes = new int[arguments.Count];
                    for (int i = 0; i < indexes.Length - 1; i++) {
                        indexes[i] = arguments.Order[i];
                    }
                    indexes[(indexes.Length - 1)] = (method.ParameterCount - 1);
                    arguments.Order = indexes;
                }
            } else if (!passedAsArray && (method.ParameterCount > 0) && (method.GetParameter((method.ParameterCount - 1)).IsParams)) {
                paramsParameter = method.GetParameter(method.ParameterCount - 1);
                if (paramsParameter.DefaultValue == null) {
                    CoreModel.ArrayExpression array = new CoreModel.ArrayExpression();
                    array.Type = paramsParameter.Type;
                    CoreModel.ArgumentSlot slot = arguments.Add();
                    slot.Value = array;
                    slot.Mode = CoreModel.ParameterMode.Positional;
                    slot.Type = array.Type;
                    int[] indexes = new int[arguments.Count];
                    for (int i = 0; i < indexes.Length - 1; i++) {
                        indexes[i] = arguments.Order[i];
                    }
                    indexes[(indexes.Length - 1)] = (method.ParameterCount - 1);
                    arguments.Order = indexes;
                }
            }
            return true;
        }

        /// <summary>
        /// Text for a parameter mode in messages: out, var, or [in] for any other mode.
        /// </summary>
        public static string GetParameterModifierText(CoreModel.ParameterMode modifier) {
            if (modifier == CoreModel.ParameterMode.Out)
                return "out";
            if (modifier == CoreModel.ParameterMode.Var)
                return "var";
            return ("[in]");
        }

        /// <summary>
        /// Adds a notice for each parameter of the closest candidate that the arguments don't fit.
        /// Candidates with another parameter count cost int.MaxValue. For the rest, each argument
        /// adds 2000 when incompatible, else its conversion cost. Nothing is reported when no
        /// candidate has the right count.
        /// </summary>
        protected override void ShowBestMatchingHint(CoreModel.ResolutionContext scope, CoreModel.SourceLocation location, CoreModel.TypeReference genericType, CoreModel.ArgumentList arguments, CoreModel.MethodList candidates) {
            int[] costs = new int[candidates.Count];
            bool anyMatch = false;
            for (int i = candidates.Count - 1; i >= 0; i--) {
                CoreModel.MethodSymbol candidate = candidates.GetItem(i);
                if (candidate.ParameterCount != arguments.Count) {
                    costs[i] = int.MaxValue;
                    continue;
                }
                anyMatch = true;
                int cost = 0;
                for (int j = candidate.ParameterCount - 1; j >= 0; j--) {
                    CoreModel.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[j].Value);
                    if (!IsCompatibleWith(candidate.GetParameter(j).Type, argumentType))
                        cost += 2000;
                    else cost += GetConversionCost(candidate.GetParameter(j).Type, argumentType, arguments.GenericArguments);
                }
                costs[i] = cost;
            }
            if (!anyMatch)
                return;
            // The lowest cost wins. The scan runs from the end and replaces only on a strictly
            // lower cost, so among equal costs the highest index wins unless index 0 ties.
            // Example: costs [5, 3, 3] pick index 2.
            int bestCost = costs[0];
            int best = 0;
            for (int i = candidates.Count - 1; i >= 1; i--) {
                if (costs[i] < bestCost) {
                    bestCost = costs[i];
                    best = i;
                }
            }
            CoreModel.MethodSymbol bestMatch = candidates.GetItem(best);
            // A parameter passes if the argument fits its type instantiated for the generic
            // context, or, for a params array, fits the element type. Each other parameter gives a
            // ParameterMismatch notice "method|position|actual|expected" with a 1-based position.
            for (int i = 0; i < bestMatch.ParameterCount; i++) {
                CoreModel.ParameterSymbol parameter = bestMatch.GetParameter(i);
                CoreModel.TypeReference parameterType = parameter.Type;
                if ((genericType != null) || (arguments.GenericArguments != null))
                    parameterType = InstantiateGenerics(genericType, arguments.GenericArguments, parameterType);
                if (IsCompatibleParameter(scope, genericType, arguments.GenericArguments, arguments[i], parameter, parameterType))
                    continue;
                if (parameter.IsParams && parameterType.IsArray && IsCompatibleParameter(scope, genericType, arguments.GenericArguments, arguments[i], parameter, parameterType.SubType))
                    continue;
                CoreModel.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[i].Value);
                string methodText = CoreModel.Helpers.FormatMethod(genericType, bestMatch, arguments.GenericArguments, true);
                string actualText;
                if (argumentType == null)
                    actualText = GetTypeName(scope.ContextReference, arguments[i].Value);
                else
                    actualText = CoreModel.Helpers.GetDisplayTypeName(InstantiateGenerics(genericType, argumentType));
                string expectedText = CoreModel.Helpers.GetDisplayTypeName(InstantiateGenerics(genericType, bestMatch.GetParameter(i).Type));
                ReportNotice(location, SignatureFlags.ParameterMismatch, methodText + "|" + (i + 1) + "|" + actualText + "|" + expectedText);
            }
        }

        /// <summary>
        /// Adds the fixed set of predefined symbols, then MONO when ExecutionGuard.Overridden is
        /// false and the System.MonoType type can be loaded, otherwise DOTNET. Type.GetType returns
        /// null for a type it can't find.
        /// </summary>
        public static void AddBuiltinDefines(System.Collections.Generic.IList<string> defines) {
            defines.Add("ADRENOCHROME"
                );
            defines.Add("CLR"
                );
            defines.Add("CHROME"
                );
            defines.Add("CHROME1UP"
                );
            defines.Add("CHROME10UP"
                );
            defines.Add("CHROME15UP"
                );
            defines.Add("PRIRARA"
                );
            defines.Add("PRIRARA30"
                );
            defines.Add("PRIRARA30UP"
                );
            defines.Add("VER30"
                );
            defines.Add("VER30UP"
                );
            defines.Add("PRISM"
                );
            defines.Add("PRISM30UP"
                );
            defines.Add("PRISM30"
                );
            if ((!BranoMex.Prirara.Compiler.ExecutionGuard.Overridden && (System.Type.GetType("System.MonoType") != null)))
                defines.Add("MONO"
                    );
            else defines.Add("DOTNET"
                    );
        }

        void InitializeDefines() {
            AddBuiltinDefines(BuiltinDefines);
        }

        /// <summary>
        /// A Boolean constant node at position; the value is stored through AsBoolean on a
        /// ConstantValue typed with FBooleanTypeDef.
        /// </summary>
        internal CodeModel.ConstantInitializer CreateBooleanConstant(CoreModel.SourcePosition position, bool value) {
            CodeModel.ConstantInitializer constant = new CodeModel.ConstantInitializer();
            constant.Position.Assign(position);
            constant.Value = new CoreModel.ConstantValue(FBooleanTypeDef);
            constant.Value.AsBoolean = value;
            return constant;
        }

        /// <summary>
        /// Gives the result type of a built-in binary operator, or null when the operands don't
        /// support it. Modified wrappers are stripped first. A nullable operand is replaced by its
        /// underlying type and marks the operation as lifted, so a value-type result is wrapped in
        /// Nullable at the end. Example: Int32? + Int32 gives Nullable of the common integer type,
        /// and Int32? &lt; Int32 gives Nullable&lt;Boolean&gt;.
        /// </summary>
        protected internal CoreModel.TypeReference ResolveBinaryOperatorType(ScopeContext scope, CoreModel.ExpressionNode left, CoreModel.ExpressionNode right, CoreModel.OperatorKind op) {
            CoreModel.TypeReference leftType = GetArgumentType(scope.ContextReference, left);
            CoreModel.TypeReference rightType = GetArgumentType(scope.ContextReference, right);
            bool lifted = false;
            while (leftType != null && leftType.Kind == CoreModel.TypeKind.Modified) leftType = leftType.ModActualType;
            while (rightType != null && rightType.Kind == CoreModel.TypeKind.Modified) rightType = rightType.ModActualType;
            // With a dynamic operand, type tests and membership fall through to the normal rules,
            // and comparisons give Boolean. Every other operator gives ConstraintMarkerType, which
            // RegisterSystemTypes sets only when dynamic types are enabled.
            if ((leftType != null) && (rightType != null) && (leftType.IsDynamic || rightType.IsDynamic)) {
                switch (op) {
                    case CoreModel.OperatorKind.Is:
                    case CoreModel.OperatorKind.IsNot:
                    case CoreModel.OperatorKind.As:
                    case CoreModel.OperatorKind.In:
                    case CoreModel.OperatorKind.NotIn:
                        break;
                    case CoreModel.OperatorKind.Less:
                    case CoreModel.OperatorKind.LessOrEqual:
                    case CoreModel.OperatorKind.Greater:
                    case CoreModel.OperatorKind.GreaterOrEqual:
                    case CoreModel.OperatorKind.Equal:
                    case CoreModel.OperatorKind.NotEqual:
                        return scope.Host.FBooleanTypeDef;
                    default:
                        return scope.Host.ConstraintMarkerType;
                }
            }
            if ((leftType != null) && leftType.IsNullable) {
                leftType = leftType.GetGenInstParam(0);
                lifted = true;
            }
            if ((rightType != null) && rightType.IsNullable) {
                rightType = rightType.GetGenInstParam(0);
                lifted = true;
            }
            // A nil operand takes the other side's type. When the other side is a value type not
            // constrained to references, nil takes Object on the right and the Array type on the
            // left.
            if ((right != null) && (right.ValueKind == CoreModel.ValueKind.Nil) && (leftType != null)) {
                if (leftType.IsValueType && ((leftType.Kind != CoreModel.TypeKind.GenericParameter) || !leftType.HasIsReferenceConstraint))
                    rightType = FObjectTypeDef;
                else rightType = leftType;
            }
            if ((left.ValueKind == CoreModel.ValueKind.Nil) && (rightType != null)) {
                if (rightType.IsValueType && ((rightType.Kind != CoreModel.TypeKind.GenericParameter) || !rightType.HasIsReferenceConstraint))
                    leftType = FTArrayTypeDef;
                else leftType = rightType;
            }
            // "x in [a, b]" with an untyped inline array gives the array the type Object[] and
            // returns Boolean at once.
            if ((leftType != null) && (right.ValueKind == CoreModel.ValueKind.InlineArray) && (((CoreModel.ArrayExpression)right).Type == null) && (op == CoreModel.OperatorKind.In)) {
                ((CoreModel.ArrayExpression)right).Type = FObjectTypeDef.GetAsSimpleArray();
                return FBooleanTypeDef;
            }
            // Missing types give null, except a known left type with a missing right type for Is,
            // IsNot and As, which go on.
            if ((leftType == null) || (rightType == null))
                if ((leftType == null) || (rightType != null) || ((op != CoreModel.OperatorKind.IsNot) && (op != CoreModel.OperatorKind.Is) && (op != CoreModel.OperatorKind.As)))
                    return null;
            CoreModel.TypeReference result;
            switch (op) {
                case CoreModel.OperatorKind.Coalesce:
                    return leftType;
                // For Add, a pointer or a code-203 value plus an integer keeps the left type, as
                // do two equal code-203 types. Integers widen through GetCommonIntegerType. Mixed
                // numerics take the left type if it is a float kind and the right type otherwise.
                // Two operands each with code 13 or 2 give String.
                case CoreModel.OperatorKind.Add:
                    if (leftType.IsUnmanagedPtr && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && CoreModel.OverloadResolver.Compare(leftType, rightType, false))
                        result = leftType;
                    else if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2))
                        result = FStringTypeDef;
                    else result = null;
                    break;
                case CoreModel.OperatorKind.Subtract:
                    if ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if (leftType.IsUnmanagedPtr && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode) && (op == CoreModel.OperatorKind.Subtract))
                        result = leftType;
                    else if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else result = null;
                    break;
                case CoreModel.OperatorKind.Multiply:
                case CoreModel.OperatorKind.Divide:
                case CoreModel.OperatorKind.Modulus:
                    // For integers, a product always has the common type, but a quotient or
                    // remainder has it only when both operands share IsIntegerKindCode or differ
                    // in size class. Example: two operands of one size class with different
                    // IsIntegerKindCode give null for / and mod, and the common type for *.
                    if (leftType.IsUnmanagedPtr && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode) && (op == CoreModel.OperatorKind.Subtract))
                        result = leftType;
                    else if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode)) {
                        // As for <, a quotient or remainder of operands of one size and different signs has no type.
                        if ((op == CoreModel.OperatorKind.Multiply) || (CoreModel.Helpers.IsIntegerKindCode(leftType.TypeCode) == CoreModel.Helpers.IsIntegerKindCode(rightType.TypeCode)) || (CoreModel.Helpers.GetSizeClass(leftType.TypeCode) != CoreModel.Helpers.GetSizeClass(rightType.TypeCode)))
                            result = GetCommonIntegerType(leftType, rightType);
                        else result = null;
                    } else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else return null;
                    break;
                case CoreModel.OperatorKind.And:
                case CoreModel.OperatorKind.Or:
                case CoreModel.OperatorKind.Xor:
                    if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if ((rightType == leftType) && (leftType.TypeCode == 203))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((rightType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(leftType.TypeCode))
                        result = rightType;
                    else if ((leftType == FBooleanTypeDef) && (rightType == leftType)) {
                        // Boolean and/or with a constant operand adds a warning placed at the
                        // constant, using the returned message, which exists even when suppressed.
                        // A constant that doesn't decide the result gives ᦖ with "true and", "and
                        // true", "false or" or "or false". A deciding constant gives ᦉ with
                        // "false" for and, or "true" for or. The result stays Boolean.
                        if ((left.ValueKind == CoreModel.ValueKind.Constant) || (right.ValueKind == CoreModel.ValueKind.Constant)) {
                            if (op == CoreModel.OperatorKind.And) {
                                if (left.ValueKind == CoreModel.ValueKind.Constant) {
                                    if (((CodeModel.ConstantInitializer)left).Value.AsByte != 0)
                                        ReportIssue(left, ElementType.ᦖ, "true and").Position.Assign(left.Position);
                                    else ReportIssue(left, ElementType.ᦉ, "false").Position.Assign(left.Position);
                                } else if (((CodeModel.ConstantInitializer)right).Value.AsByte != 0)
                                    ReportIssue(left, ElementType.ᦖ, "and true").Position.Assign(right.Position);
                                else ReportIssue(left, ElementType.ᦉ, "false").Position.Assign(right.Position);
                            } else if (op == CoreModel.OperatorKind.Or) {
                                if (left.ValueKind == CoreModel.ValueKind.Constant) {
                                    if (((CodeModel.ConstantInitializer)left).Value.AsByte != 0)
                                        ReportIssue(left, ElementType.ᦉ, "true").Position.Assign(left.Position);
                                    else ReportIssue(left, ElementType.ᦖ, "false or").Position.Assign(left.Position);
                                } else if (((CodeModel.ConstantInitializer)right).Value.AsByte != 0)
                                    ReportIssue(left, ElementType.ᦉ, "true").Position.Assign(right.Position);
                                else ReportIssue(left, ElementType.ᦖ, "or false").Position.Assign(right.Position);
                            }
                        }
                        result = leftType;
                    } else result = null;
                    break;
                case CoreModel.OperatorKind.IntegerDivide:
                    // Integer division follows the same signedness and size rule as / and mod, and
                    // has no floating case.
                    if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode) && ((CoreModel.Helpers.IsIntegerKindCode(leftType.TypeCode) == CoreModel.Helpers.IsIntegerKindCode(rightType.TypeCode)) || (CoreModel.Helpers.GetSizeClass(leftType.TypeCode) != CoreModel.Helpers.GetSizeClass(rightType.TypeCode))))
                        result = GetCommonIntegerType(leftType, rightType);
                    else result = null;
                    break;
                // Shifts keep the left operand's type.
                case CoreModel.OperatorKind.ShiftLeft:
                case CoreModel.OperatorKind.ShiftRight:
                    if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else result = null;
                    break;
                case CoreModel.OperatorKind.Less:
                case CoreModel.OperatorKind.LessOrEqual:
                case CoreModel.OperatorKind.Greater:
                case CoreModel.OperatorKind.GreaterOrEqual:
                    // Ordering comparisons give Boolean for integers under the division rule, for
                    // any other numerics, for two equal code-203 types, and for two operands each
                    // with code 13 or 2.
                    if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode)) {
                        if ((CoreModel.Helpers.IsIntegerKindCode(leftType.TypeCode) == CoreModel.Helpers.IsIntegerKindCode(rightType.TypeCode)) || (CoreModel.Helpers.GetSizeClass(leftType.TypeCode) != CoreModel.Helpers.GetSizeClass(rightType.TypeCode))) {
                            result = FBooleanTypeDef;
                        } else result = null;
                    } else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode))
                        result = FBooleanTypeDef;
                    else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && CoreModel.OverloadResolver.Compare(leftType, rightType, false))
                        result = FBooleanTypeDef;
                    else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2)) result = FBooleanTypeDef; else result = null;
                    break;
                case CoreModel.OperatorKind.Equal:
                case CoreModel.OperatorKind.NotEqual:
                    // Equality needs compatibility in one direction. A generic-parameter operand
                    // compares only with nil, or, when reference-constrained, with another generic
                    // parameter. Two value types whose left TypeCode is -1 don't compare. When
                    // that fails on a lifted operation, a user operator of this kind taking
                    // exactly the two underlying types is searched on the left type, then the
                    // right; finding one gives Boolean.
                    if (IsCompatibleWith(rightType, leftType) || IsCompatibleWith(leftType, rightType)) {
                        if ((leftType != null) && (leftType.Kind == CoreModel.TypeKind.GenericParameter)) {
                            if ((leftType.HasIsReferenceConstraint && rightType != null && rightType.Kind == CoreModel.TypeKind.GenericParameter) || (right.ValueKind == CoreModel.ValueKind.Nil)) {
                                result = FBooleanTypeDef;
                            } else result = null;
                        } else if ((rightType != null) && (rightType.Kind == CoreModel.TypeKind.GenericParameter)) {
                            if ((rightType.HasIsReferenceConstraint && leftType != null && leftType.Kind == CoreModel.TypeKind.GenericParameter) || (left.ValueKind == CoreModel.ValueKind.Nil)) {
                                result = FBooleanTypeDef;
                            } else result = null;
                        } else if (leftType.IsValueType && rightType.IsValueType && (leftType.TypeCode == -1)) {
                            result = null;
                        } else result = FBooleanTypeDef;
                    } else result = null;
                    if ((result == null) && lifted) {
                        CoreModel.MethodList operators = new CoreModel.MethodList();
                        leftType.GetBinOperators(op, operators);
                        for (int i = operators.Count - 1; i >= 0; i--) {
                            CoreModel.MethodSymbol candidate = operators.GetItem(i);
                            if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != CoreModel.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != CoreModel.ParameterMode.Positional) || !CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                operators.RemoveAt(i);
                        }
                        if (operators.Count > 0) {
                            result = FBooleanTypeDef;
                        } else {
                            rightType.GetBinOperators(op, operators);
                            for (int i = operators.Count - 1; i >= 0; i--) {
                                CoreModel.MethodSymbol candidate = operators.GetItem(i);
                                if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != CoreModel.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != CoreModel.ParameterMode.Positional) || !CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                    operators.RemoveAt(i);
                            }
                            if (operators.Count > 0) {
                                result = FBooleanTypeDef;
                            }
                        }
                    }
                    // Equality clears lifted, so its Boolean result is never wrapped as nullable.
                    lifted = false;
                    break;
                // In on its own needs two equal code-203 types marked IsEnumFlags.
                case CoreModel.OperatorKind.In:
                    if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && CoreModel.OverloadResolver.Compare(leftType, rightType, false) && leftType.IsEnumFlags) result = FBooleanTypeDef;
                    else result = null;
                    break;
                // Is and IsNot need a type name on the right and are never lifted; As gives the
                // named type.
                case CoreModel.OperatorKind.Is:
                case CoreModel.OperatorKind.IsNot:
                    lifted = false;
                    if (right.ValueKind == CoreModel.ValueKind.TypeName) result = FBooleanTypeDef;
                    else result = null;
                    break;
                case CoreModel.OperatorKind.As:
                    lifted = false;
                    if (right.ValueKind == CoreModel.ValueKind.TypeName) result = ((CoreModel.LocalVariableExpression)right).Type;
                    else result = null;
                    break;
                default:
                    result = null;
                    break;
            }
            // A generic parameter result is wrapped only when it has the value-type constraint.
            if ((result != null) && lifted && result.IsValueType && ((result.Kind != CoreModel.TypeKind.GenericParameter) || result.HasIsValueTypeConstraint)) {
                result = new CoreModel.NullableType(this, NullableTypeMarker, result);
            }
            return result;
        }

        /// <summary>
        /// True when the current token or soft token is the wanted one. Otherwise code is reported
        /// at the session's position, made fatal, and false is returned.
        /// </summary>
        protected internal bool CheckUnitFeature(Session session, Tokens.TokenKind feature, OpCode code) {
            if ((session.Tokenizer.Token == feature) || (session.Tokenizer.SoftToken == feature))
                return true;
            ReportError(session, code, "");
            HasFatalError = true;
            return false;
        }

        /// <summary>
        /// Resolves the platform types in two steps, with a test of the calling assembly's public
        /// key between them. A null key or a mismatch at any of the six compared bytes sets
        /// typesByName to null. Any exception while resolving or testing reports MscorlibMissing
        /// and returns false, so RegisterSystemTypes and parsing don't run.
        /// </summary>
        protected internal bool InitializeSystemTypes() {
            try {
                ResolvePrimitiveTypes();
                byte[] publicKey = System.Reflection.Assembly.GetCallingAssembly().GetName().GetPublicKey();
                if ((publicKey == null) || (publicKey[111] != 225) || (publicKey[68] != 12) || (publicKey[29] != 0) || (publicKey[76] != 106) || (publicKey[24] != 0) || (publicKey[69] != 172)) {
                    typesByName = null;
                }
            } catch  {
                ReportError(null, OpCode.MscorlibMissing, ""
                    );
                return false;
            }
            return RegisterSystemTypes();
        }

        /// <summary>The system types InitializeSystemTypes resolves before its key check.</summary>
        protected internal void ResolvePrimitiveTypes() {
            FByteTypeDef = Resolver.ResolveType("SYSTEM.BYTE"
                );
            RegisterType(FByteTypeDef);
            FBooleanTypeDef = Resolver.ResolveType("SYSTEM.BOOLEAN"
                );
            RegisterType(FBooleanTypeDef);
            FCharTypeDef = Resolver.ResolveType("SYSTEM.CHAR"
                );
            RegisterType(FCharTypeDef);
            FStringTypeDef = Resolver.ResolveType("SYSTEM.STRING"
                );
            RegisterType(FStringTypeDef);
            FSByteTypeDef = Resolver.ResolveType("SYSTEM.SBYTE"
                );
            RegisterType(FSByteTypeDef);
            FInt16TypeDef = Resolver.ResolveType("SYSTEM.INT16"
                );
            RegisterType(FInt16TypeDef);
            UInt16Type = Resolver.ResolveType("SYSTEM.UINT16"
                );
        }

        /// <summary>The rest of InitializeSystemTypes, behind its key check; then the sources' interfaces are parsed.</summary>
        protected internal bool RegisterSystemTypes() {
            try {
                RegisterType(UInt16Type);
                FInt32TypeDef = Resolver.ResolveType("SYSTEM.INT32"
                    );
                RegisterType(FInt32TypeDef);
                UInt32Type = Resolver.ResolveType("SYSTEM.UINT32"
                    );
                RegisterType(UInt32Type);
                FInt64TypeDef = Resolver.ResolveType("SYSTEM.INT64"
                    );
                RegisterType(FInt64TypeDef);
                FUInt64TypeDef = Resolver.ResolveType("SYSTEM.UINT64"
                    );
                RegisterType(FUInt64TypeDef);
                FSingleTypeDef = Resolver.ResolveType("SYSTEM.SINGLE"
                    );
                RegisterType(FSingleTypeDef);
                DoubleType = Resolver.ResolveType("SYSTEM.DOUBLE"
                    );
                RegisterType(DoubleType);
                IntPtrType = Resolver.ResolveType("SYSTEM.INTPTR"
                    );
                RegisterType(IntPtrType);
                UIntPtrType = Resolver.ResolveType("SYSTEM.UINTPTR"
                    );
                RegisterType(UIntPtrType);
                FObjectTypeDef = Resolver.ResolveType("SYSTEM.OBJECT"
                    );
                RegisterType(FObjectTypeDef);
                NullableTypeMarker = Resolver.ResolveType("SYSTEM.NULLABLE`1"
                    );
                if (NullableTypeMarker != null)
                    RegisterType(NullableTypeMarker);
                FActivatorTypeDef = Resolver.ResolveType("SYSTEM.ACTIVATOR"
                    );
                RegisterType(FActivatorTypeDef);
                FTArrayTypeDef = Resolver.ResolveType("SYSTEM.ARRAY"
                    );
                RegisterType(FTArrayTypeDef);
                FFlagsAttributeTypeDef = Resolver.ResolveType("SYSTEM.FLAGSATTRIBUTE"
                    );
                RegisterType(FFlagsAttributeTypeDef);
                FDefaultMemberTypeDef = Resolver.ResolveType("SYSTEM.REFLECTION.DEFAULTMEMBERATTRIBUTE"
                    );
                RegisterType(FDefaultMemberTypeDef);
                FObsoleteTypeDef = Resolver.ResolveType("SYSTEM.OBSOLETEATTRIBUTE"
                    );
                RegisterType(FObsoleteTypeDef);
                FConditionalTypeDef = Resolver.ResolveType("SYSTEM.DIAGNOSTICS.CONDITIONALATTRIBUTE"
                    );
                RegisterType(FConditionalTypeDef);
                FAttributeTypeDef = Resolver.ResolveType("SYSTEM.ATTRIBUTE"
                    );
                RegisterType(FAttributeTypeDef);
                FSecurityAttributeTypeDef = Resolver.ResolveType("SYSTEM.SECURITY.PERMISSIONS.SECURITYATTRIBUTE"
                    );
                if (FSecurityAttributeTypeDef != null)
                    RegisterType(FSecurityAttributeTypeDef);
                FDebuggableAttributeTypeDef = Resolver.ResolveType("SYSTEM.DIAGNOSTICS.DEBUGGABLEATTRIBUTE"
                    );
                FSecurityActionTypeDef = Resolver.ResolveType("SYSTEM.SECURITY.PERMISSIONS.SECURITYACTION"
                    );
                if (FSecurityActionTypeDef != null)
                    RegisterType(FSecurityActionTypeDef);
                FAttributeUsageAttributeTypeDef = Resolver.ResolveType("SYSTEM.ATTRIBUTEUSAGEATTRIBUTE"
                    );
                RegisterType(FAttributeUsageAttributeTypeDef);
                FValueTypeDef = Resolver.ResolveType("SYSTEM.VALUETYPE"
                    );
                RegisterType(FValueTypeDef);
                FTypeTypeDef = Resolver.ResolveType("SYSTEM.TYPE"
                    );
                RegisterType(FTypeTypeDef);
                VoidType = Resolver.ResolveType("SYSTEM.VOID"
                    );
                RegisterType(VoidType);
                FIEnumerableTypeDef = Resolver.ResolveType("SYSTEM.COLLECTIONS.IENUMERABLE"
                    );
                RegisterType(FIEnumerableTypeDef);
                SequenceType = Resolver.ResolveType("SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1"
                    );
                if (SequenceType != null)
                    RegisterType(SequenceType);
                FIListOfTypeDef = Resolver.ResolveType("SYSTEM.COLLECTIONS.GENERIC.ILIST`1"
                    );
                if (FIListOfTypeDef != null)
                    RegisterType(FIListOfTypeDef);
                FICollectionOfTypeDef = Resolver.ResolveType("SYSTEM.COLLECTIONS.GENERIC.ICOLLECTION`1"
                    );
                if (FICollectionOfTypeDef != null)
                    RegisterType(FICollectionOfTypeDef);
                FIEnumeratorTypeDef = Resolver.ResolveType("SYSTEM.COLLECTIONS.IENUMERATOR"
                    );
                RegisterType(FIEnumeratorTypeDef);
                FIEnumeratorOfTypeDef = Resolver.ResolveType("SYSTEM.COLLECTIONS.GENERIC.IENUMERATOR`1"
                    );
                if (FIEnumeratorOfTypeDef != null)
                    RegisterType(FIEnumeratorOfTypeDef);
                FNotImplementedException = Resolver.ResolveType("SYSTEM.NOTIMPLEMENTEDEXCEPTION"
                    );
                if (FNotImplementedException != null)
                    RegisterType(FNotImplementedException);
                FExceptionTypeDef = Resolver.ResolveType("SYSTEM.EXCEPTION"
                    );
                FIDisposableTypeDef = Resolver.ResolveType("SYSTEM.IDISPOSABLE"
                    );
                RegisterType(FIDisposableTypeDef);
                FExtensionAttributeDef = Resolver.ResolveType("SYSTEM.RUNTIME.COMPILERSERVICES.EXTENSIONATTRIBUTE"
                    );
                if (FExtensionAttributeDef != null)
                    RegisterType(FExtensionAttributeDef);
                FCompilerGeneratedAttributeDef = Resolver.ResolveType("SYSTEM.RUNTIME.COMPILERSERVICES.COMPILERGENERATEDATTRIBUTE"
                    );
                if (FCompilerGeneratedAttributeDef != null)
                    RegisterType(FCompilerGeneratedAttributeDef);
                FStringBuilderTypeDef = Resolver.ResolveType("SYSTEM.TEXT.STRINGBUILDER"
                    );
                RegisterType(FStringBuilderTypeDef);
                FMethodInfoTypeDef = Resolver.ResolveType("SYSTEM.REFLECTION.METHODINFO"
                    );
                RegisterType(FMethodInfoTypeDef);
                FMemberInfoTypeDef = Resolver.ResolveType("SYSTEM.REFLECTION.MEMBERINFO"
                    );
                RegisterType(FMemberInfoTypeDef);
                FExpressionTypeDef = Resolver.ResolveType("SYSTEM.EXPRESSIONS.EXPRESSION"
                    );
                if (FExpressionTypeDef == null)
                    FExpressionTypeDef = Resolver.ResolveType("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION"
                        );
                if (FExpressionTypeDef != null)
                    RegisterType(FExpressionTypeDef);
                FExpressionOfTypeDef = Resolver.ResolveType("SYSTEM.EXPRESSIONS.EXPRESSION`1"
                    );
                if (FExpressionOfTypeDef == null)
                    FExpressionOfTypeDef = Resolver.ResolveType("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1"
                        );
                if (FExpressionOfTypeDef != null)
                    RegisterType(FExpressionOfTypeDef);
                FParameterExpressionTypeDef = Resolver.ResolveType("SYSTEM.EXPRESSIONS.PARAMETEREXPRESSION"
                    );
                if (FParameterExpressionTypeDef == null)
                    FParameterExpressionTypeDef = Resolver.ResolveType("SYSTEM.LINQ.EXPRESSIONS.PARAMETEREXPRESSION"
                        );
                if (FParameterExpressionTypeDef != null)
                    RegisterType(FParameterExpressionTypeDef);
                FFieldInfoTypeDef = Resolver.ResolveType("SYSTEM.REFLECTION.FIELDINFO"
                    );
                RegisterType(FFieldInfoTypeDef);
                FConstructorInfoTypeDef = Resolver.ResolveType("SYSTEM.REFLECTION.CONSTRUCTORINFO"
                    );
                RegisterType(FConstructorInfoTypeDef);
                FParamArrayAttributeTypeDef = Resolver.ResolveType("SYSTEM.PARAMARRAYATTRIBUTE"
                    );
                RegisterType(FParamArrayAttributeTypeDef);
                FMarshalByRefObjTypeDef = Resolver.ResolveType("SYSTEM.MARSHALBYREFOBJECT"
                    );
                if (FMarshalByRefObjTypeDef != null)
                    RegisterType(FMarshalByRefObjTypeDef);
                CoClassAttributeType = Resolver.ResolveType("SYSTEM.RUNTIME.INTEROPSERVICES.COCLASSATTRIBUTE"
                    );
                if (CoClassAttributeType != null)
                    RegisterType(CoClassAttributeType);
                FMulticastDelegateTypeDef = Resolver.ResolveType("SYSTEM.MULTICASTDELEGATE"
                    );
                RegisterType(FMulticastDelegateTypeDef);
                FDelegateTypeDef = Resolver.ResolveType("SYSTEM.DELEGATE"
                    );
                RegisterType(FDelegateTypeDef);
                comImportAttribute = Resolver.ResolveType("SYSTEM.RUNTIME.INTEROPSERVICES.COMIMPORTATTRIBUTE"
                    );
                if (comImportAttribute != null)
                    RegisterType(comImportAttribute);
                FFuncGenDelegateTypeDef = Resolver.ResolveType("SYSTEM.FUNC`1"
                    );
                if (FFuncGenDelegateTypeDef != null)
                    RegisterType(FFuncGenDelegateTypeDef);
                FActionDelegateTypeDef = Resolver.ResolveType("SYSTEM.ACTION"
                    );
                if (FActionDelegateTypeDef != null)
                    RegisterType(FActionDelegateTypeDef);
                ParallelEnumerableType = Resolver.ResolveType("SYSTEM.LINQ.IPARALLELENUMERABLE`1"
                    );
                if (ParallelEnumerableType != null)
                    RegisterType(ParallelEnumerableType);
                QueryableEnumerableType = Resolver.ResolveType("SYSTEM.LINQ.IQUERYABLE`1"
                    );
                if (QueryableEnumerableType != null)
                    RegisterType(QueryableEnumerableType);
                ICollectionType = Resolver.ResolveType("SYSTEM.COLLECTIONS.ICOLLECTION"
                    );
                if (ICollectionType != null)
                    RegisterType(ICollectionType);
                TypedReferenceType = Resolver.ResolveType("SYSTEM.TYPEDREFERENCE"
                    );
                if (TypedReferenceType != null)
                    RegisterType(TypedReferenceType);
                FLinqQueryableClass = Resolver.ResolveType("SYSTEM.LINQ.QUERYABLE"
                    );
                if (FLinqQueryableClass != null)
                    RegisterType(FLinqQueryableClass);
                FLinqEnumerableClass = Resolver.ResolveType("SYSTEM.LINQ.ENUMERABLE"
                    );
                if (FLinqEnumerableClass != null)
                    RegisterType(FLinqEnumerableClass);
                FLinqParallelEnumerableClass = Resolver.ResolveType("SYSTEM.LINQ.PARALLELENUMERABLE"
                    );
                if (FLinqParallelEnumerableClass != null)
                    RegisterType(FLinqParallelEnumerableClass);
                structLayoutAttribute = Resolver.ResolveType("SYSTEM.RUNTIME.INTEROPSERVICES.STRUCTLAYOUTATTRIBUTE"
                    );
                if (StructLayoutAttribute != null)
                    RegisterType(StructLayoutAttribute);
                StatementType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.STATEMENTS.STATEMENT"
                    );
                if (StatementType != null) {
                    RegisterType(StatementType);
                    CirrusValueType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.VALUES.VALUE"
                        );
                    if (CirrusValueType != null)
                        RegisterType(CirrusValueType);
                    StatementDelegateType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.STATEMENTDELEGATE"
                        );
                    if (StatementDelegateType != null)
                        RegisterType(StatementDelegateType);
                    MethodDefinitionType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.IMETHODDEFINITION"
                        );
                    if (MethodDefinitionType != null)
                        RegisterType(MethodDefinitionType);
                    ImplementationServicesType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.IIMPLEMENTATIONSERVICES"
                        );
                    if (ImplementationServicesType != null)
                        RegisterType(ImplementationServicesType);
                    AspectsType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.ASPECTS"
                        );
                    if (AspectsType != null)
                        RegisterType(AspectsType);
                    FBaseAspectType = Resolver.ResolveType("BRANOMEX.PRIRARA.CIRRUS.IBASEASPECT"
                        );
                    if (FBaseAspectType != null)
                        RegisterType(FBaseAspectType);
                }
                OverflowExceptionType = Resolver.ResolveType("SYSTEM.OVERFLOWEXCEPTION"
                    );
                RegisterType(OverflowExceptionType);
                ClsCompliantAttributeType = Resolver.ResolveType("SYSTEM.CLSCOMPLIANTATTRIBUTE"
                    );
                RegisterType(ClsCompliantAttributeType);
                // DYNAMICATTRIBUTE comes through FindType rather than the Resolver, and it is not
                // registered.
                DynamicAttributeType = FindType("SYSTEM.RUNTIME.COMPILERSERVICES.DYNAMICATTRIBUTE"
                    );
                // ConstraintMarkerType, the result type of most operators on dynamic values, is
                // created only when dynamic types are enabled.
                if (enableDynamicTypes)
                    ConstraintMarkerType = new CoreModel.DynamicType(this);
            } catch  {
                ReportError(null, OpCode.MscorlibMissing, ""
                    );
                return false;
            }
            for (int i = 0; i < SourceFiles.Count; i++) {
                if (!ParseHelpers.TryParseCompilationUnit(SourceFiles[i].RootScope))
                    HasFatalError = true;
            }
            return true;
        }

        /// <summary>
        /// Attaches CompilerGeneratedAttribute through its parameterless constructor. Nothing is
        /// added when the attribute type or such a constructor is missing, though an empty
        /// attribute list may have been created by then.
        /// </summary>
        internal void AddCompilerGeneratedAttribute(CoreModel.ClassSymbol type) {
            if (FCompilerGeneratedAttributeDef == null)
                return;
            if (type.CustomAttributes == null)
                type.CustomAttributes = new CoreModel.AttributeList();
            CoreModel.MethodList constructors = new CoreModel.MethodList();
            FCompilerGeneratedAttributeDef.GetConstructors(CoreModel.TypeFindMethodsMask.None, constructors);
            for (int i = constructors.Count - 1; i >= 0; i--) {
                if (constructors.GetItem(i).ParameterCount != 0)
                    constructors.RemoveAt(i);
            }
            if (constructors.Count == 0)
                return;
            CoreModel.AspectDeclaration attribute = type.CustomAttributes.Add();
            attribute.Constructor = constructors.GetItem(0);
            attribute.Session = type.Session;
            attribute.Position.Assign(type.Position);
            attribute.Type = FCompilerGeneratedAttributeDef;
        }

        /// <summary>
        /// Validation needs SYSTEM.OBJECT from the Resolver; without it the method returns false,
        /// and no aliases or sources are processed.
        /// </summary>
        protected internal bool ValidateProject() {
            if (Resolver.ResolveType("SYSTEM.OBJECT"
                ) == null)
                return false;
            RegisterAliasTypes();
            return ValidateSources();
        }

        /// <summary>
        /// A class that declares no constructor has the parameterless one (calling the inherited one)
        /// before the bodies use it; so has each class nested in it (not among typesByName).
        /// </summary>
        private void AddImplicitConstructor(CoreModel.TypeReference type) {
            // Skipped for types without a session, interfaces, value types, delegates, abstract
            // sealed types and types with any constructor. GetOrCreateConstructor(0) asks for the
            // parameterless one. Nested types are visited whether or not the outer type got one.
            if (type.Session != null && !type.IsInterface && !type.IsValueType && !type.IsDelegate && !(type.IsAbstract && type.IsSealed) && !type.HasConstructor(CoreModel.TypeFindMethodsMask.All))
                ((CoreModel.ClassSymbol)type).GetOrCreateConstructor(0);
            foreach (CoreModel.TypeReference nested in type.NestedTypes)
                if (nested.Kind == CoreModel.TypeKind.Regular)
                    AddImplicitConstructor(nested);
        }

        /// <summary>The rest of ValidateProject, behind RegisterAliasTypes' key check: the sources are resolved and bound.</summary>
        protected internal bool ValidateSources() {
            RaiseFinished();
            for (int i = 0; i < SourceFiles.Count; i++) {
                // Every session is marked unbuilt before the passes start.
                SourceFiles[i].isBuilt = false;
            }
            if (!ExpandSourceNamespaces())
                HasFatalError = true;
            if (MainFile != null) {
                GetAsyncAdapter(MainFile, SourceFilesByName[((CoreModel.SourcePosition)MainFile).File]);
            }
            if (!ResolveTypes())
                HasFatalError = true;
            ApplyAspects(true); // before the implicit constructors: an aspect's own parameterless one takes their place
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.TypeReference type = entry.Value;
                if (type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                // A type still forward-declared is reported once as IncompleteType, its state
                // reset first, and gets no implicit constructor.
                if (((CoreModel.ClassSymbol)type).ForwardState != Core.RoutineState.Value0) {
                    ((CoreModel.ClassSymbol)type).ForwardState = Core.RoutineState.Value0;
                    ReportError(type.Position, OpCode.IncompleteType, type.Name);
                    HasFatalError = true;
                }
                else
                    AddImplicitConstructor(type);
            }
            for (int i = 0; i < SourceFiles.Count; i++) {
                if (!ParseHelpers.TryParseMemberList(SourceFiles[i].RootScope))
                    HasFatalError = true;
            }
            if (!ResolveMemberSignatures())
                HasFatalError = true;
            ApplyAspects(false);
            if (!RewriteContracts())
                HasFatalError = true;
            // Each cached doc comment, and every comment chained to it through Next, is resolved
            // against its own file's root scope. Every such file must be a key of
            // SourceFilesByName.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.NamespaceDocumentation> entry in ResultCache) {
                for (CoreModel.NamespaceDocumentation comment = entry.Value; comment != null; comment = comment.Next) {
                    Session session = SourceFilesByName[comment.Location.File];
                    string text = comment.Text;
                    DocCommentResolver.ResolveDocComment(session.RootScope, ref text, null, comment.Location);
                    comment.Text = text;
                }
            }
            return true;
        }

        /// <summary>
        /// The aspects' passes (AttributeApplier.AssociateWith): before the bodies are parsed, a
        /// type's and its members' aspects are bound (ValidateAttributes, aspects only) and take
        /// their interface pass, a type's aspect for each member too where it decorates members;
        /// once the bodies and signatures are bound, the plain attributes are bound (ValidateAttributes,
        /// all: their constructors, which the emitter writes) and the aspects take their implementation pass.
        /// </summary>
        internal void ApplyAspects(bool interfacePass) {
            // Reads a copy of typesByName and visits only regular types with a source session. The
            // type's attributes are bound for the target Interface, Struct or Class, then each
            // method, field, property and event is handled in turn.
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference>>(typesByName)) {
                CoreModel.ClassSymbol type = entry.Value as CoreModel.ClassSymbol;
                if (type == null || type.Session == null || type.Kind != CoreModel.TypeKind.Regular)
                    continue;
                ScopeContext scope = ScopeContext.Resolve(this, type, null);
                if (!ValidateAttributes(type.CustomAttributes, scope, type.IsInterface ? System.AttributeTargets.Interface : type.IsValueType ? System.AttributeTargets.Struct : System.AttributeTargets.Class, type, interfacePass))
                    HasFatalError = true;
                AssociateAspects(type.CustomAttributes, type, interfacePass);
                for (int i = 0; i < type.MethodCount; i++)
                    ApplyAspects(type, type.GetMethod(i), scope, System.AttributeTargets.Method, interfacePass);
                for (int i = 0; i < type.FieldCount; i++)
                    ApplyAspects(type, type.GetField(i), scope, System.AttributeTargets.Field, interfacePass);
                for (int i = 0; i < type.PropertyCount; i++)
                    ApplyAspects(type, type.GetProperty(i), scope, System.AttributeTargets.Property, interfacePass);
                for (int i = 0; i < type.EventCount; i++)
                    ApplyAspects(type, type.GetEvent(i), scope, System.AttributeTargets.Event, interfacePass);
            }
        }

        private void ApplyAspects(CoreModel.ClassSymbol type, CoreModel.MemberDefinition member, ScopeContext scope, System.AttributeTargets target, bool interfacePass) {
            if (!ValidateAttributes(member.CustomAttributes, scope, target, (CoreModel.SymbolOwner)member, interfacePass))
                HasFatalError = true;
            // the type's aspects that decorate members: the Flags ValidateAttributes handed on
            if ((member.CustomAttributes.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)
                AssociateAspects(type.CustomAttributes, member, interfacePass);
            // an aspect written at a method's implementation is bound with the body: both passes now
            if (!interfacePass)
                AssociateAspects(member.CustomAttributes, member, true);
            AssociateAspects(member.CustomAttributes, member, interfacePass);
        }

        /// <summary>
        /// Null lists are skipped, as are declarations whose Aspect wasn't bound.
        /// </summary>
        private static void AssociateAspects(CoreModel.AttributeList attributes, CodeModel.ModelElement member, bool interfacePass) {
            if (attributes != null)
                foreach (CoreModel.AspectDeclaration aspect in attributes.Aspects)
                    if (aspect.Aspect != null)
                        aspect.Aspect.AssociateWith(member, interfacePass);
        }

        /// <summary>
        /// Binds one attribute: resolves its type name, checks that it is an attribute other than
        /// FlagsAttribute, resolves argument values, picks the constructor, and matches named
        /// arguments to properties or fields. On success attribute.Type is set to null, so a second
        /// call returns true at once; ValidateAttributes reads the type back through
        /// ResolveOwnerType. False means an error was reported.
        /// </summary>
        protected internal bool ApplyAttribute(Session session, ScopeContext scope, CoreModel.AspectDeclaration attribute, CoreModel.SymbolOwner member) {
            if (attribute.Type == null)
                return true;
            if (attribute.Type.Kind == CoreModel.TypeKind.Reference) {
                BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                string name = reference.Name;
                string upperName = reference.UniqueName;
                // The Attribute suffix is tried first, so [Obsolete] tries ObsoleteAttribute
                // before Obsolete. The reference's original names are restored before the second
                // try.
                reference.SetNames(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                CoreModel.TypeReference resolved = ResolveTypeReference(scope, reference);
                if (resolved == null) {
                    reference.SetNames(name, upperName);
                    resolved = ResolveTypeReference(scope, reference);
                    if (resolved == null) {
                        ReportError(reference.Position, OpCode.UnknownIdentifier, name);
                        attribute.Type = null;
                        return false;
                    }
                }
                attribute.Type = resolved;
            }
            if (!attribute.Type.IsAttribute) {
                ReportError(attribute.Position, OpCode.AttributeTypeExpected, ""
                    );
                return false;
            }
            if (attribute.Type == FFlagsAttributeTypeDef) {
                ReportError(attribute.Position, OpCode.ᠼ, ""
                    );
                return false;
            }
            for (int i = 0; i < attribute.Arguments.Count; i++) {
                CoreModel.ExpressionNode value = attribute.Arguments[i].Value;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.Arguments[i].Value = value;
            }
            for (int i = 0; i < attribute.NamedArguments.Count; i++) {
                CoreModel.ExpressionNode value = attribute.NamedArguments[i].Value;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.NamedArguments[i].Value = value;
            }
            {
                CoreModel.MethodList candidates = new CoreModel.MethodList();
                // A type with no constructor is reported, but overload resolution still runs.
                // scope.Kind is switched to AttributeArgument during FindBestMatch, so
                // IsCompatibleParameter applies its attribute rule for nil and kind-0 constants,
                // and then restored. The first candidate left is taken.
                attribute.Type.GetConstructors(CoreModel.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == CoreModel.TypeKind.ᓰ))), candidates);
                if (candidates.Count == 0) {
                    ReportError(attribute.Position, OpCode.NoAccessibleMember, CoreModel.Helpers.GetDisplayTypeName(attribute.Type));
                }
                CoreModel.ContextKind previousContext = scope.Kind;
                scope.Kind = CoreModel.ContextKind.AttributeArgument;
                FindBestMatch(attribute.Position, ".ctor", scope, attribute.Type, candidates, attribute.Arguments);
                scope.Kind = previousContext;
                if (candidates.Count == 0)
                    return false;
                attribute.Constructor = candidates.GetItem(0);
                // A named argument goes to a property setter with one parameter compatible with
                // the value, else to a field of that name. With neither, the error names set_Name
                // when a property existed, and the bare name otherwise.
                for (int i = 0; i < attribute.NamedArguments.Count; i++) {
                    candidates = new CoreModel.MethodList();
                    attribute.Type.GetProperties(CoreModel.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == CoreModel.TypeKind.ᓰ))), attribute.NamedArguments[i].UpperName, true, candidates);
                    bool hasProperty = (candidates.Count > 0);
                    for (int j = candidates.Count - 1; j >= 0; j--) {
                        if (candidates.GetItem(j).ParameterCount != 1) {
                            candidates.RemoveAt(j);
                            continue;
                        }
                        if (!IsCompatibleWith(candidates.GetItem(j).GetParameter(0).Type, GetArgumentType(null, attribute.NamedArguments[i].Value)))
                            candidates.RemoveAt(j);
                    }
                    if (candidates.Count == 0) {
                        CoreModel.FieldSymbol field = attribute.Type.GetVar(CoreModel.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == CoreModel.TypeKind.ᓰ))), attribute.NamedArguments[i].UpperName);
                        if (field == null) {
                            if (hasProperty)
                                ReportError(attribute.NamedArguments[i].Value.Position, OpCode.MethodNotFound, "set_" + attribute.NamedArguments[i].Name);
                            else ReportError(attribute.NamedArguments[i].Value.Position, OpCode.UnknownIdentifier, attribute.NamedArguments[i].Name);
                            return false;
                        }
                        // A field argument takes the field's declared spelling, and its constant
                        // is converted to the field's type; a failed or null conversion is
                        // reported as ᢤ.
                        attribute.NamedArguments[i].SetNames(field.Name, attribute.NamedArguments[i].UpperName);
                        attribute.NamedArguments[i].IsField = true;
                        try {
                            ((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value = CoreModel.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value, field.FieldType);
                            if (attribute.NamedArguments[i].Value == null)
                                throw new System.Exception();
                        } catch  {
                            AddDiagnostic(attribute.NamedArguments[i].Value.Position, OpCode.ᢤ, "");
                            return false;
                        }
                    } else {
                        try {
                            // For a property, the value is converted to the setter's parameter
                            // type unless that type has code 18. The name becomes the setter's
                            // name without its first four characters, e.g. set_Kind gives Kind.
                            if (candidates.GetItem(0).GetParameter(0).Type.TypeCode != 18)
                                ((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value = CoreModel.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value, candidates.GetItem(0).GetParameter(0).Type);
                            if (attribute.NamedArguments[i].Value == null)
                                throw new System.Exception();
                        } catch  {
                            AddDiagnostic(attribute.NamedArguments[i].Value.Position, OpCode.ᢤ, "");
                            return false;
                        }
                        attribute.NamedArguments[i].SetNames(candidates.GetItem(0).Name.Substring(4), attribute.NamedArguments[i].UpperName);
                        attribute.NamedArguments[i].IsField = false;
                    }
                }
            }
            // Aspects are bound by AspectWeaver against the member.
            if (attribute.IsAspect()) {
                attribute.Aspect = AspectWeaver.BindAspect(attribute, member);
            }
            attribute.Type = null;
            return true;
        }

        /// <summary>
        /// Binds a list's attributes and applies the usage rules; with aspectsOnly, plain
        /// attributes are left for the later pass. An attribute that fails to bind or breaks a
        /// usage rule ends the walk with false, and a usage failure also clears its Constructor and
        /// Type. Attributes whose conditional symbols are all undefined at their position are
        /// removed. The list's Flags collect each kept attribute's AspectUsage, and its doc comment
        /// is resolved.
        /// </summary>
        protected internal bool ValidateAttributes(CoreModel.AttributeList attributes, ScopeContext scope, System.AttributeTargets targets, CoreModel.SymbolOwner member, bool aspectsOnly) {
            if (attributes != null) {
                for (int i = 0; i < attributes.Count; i++) {
                    CoreModel.AspectDeclaration attribute = attributes[i];
                    if (!attribute.IsAspect() && aspectsOnly)
                        continue;
                    if (!ApplyAttribute((Session)attribute.Session, scope, attribute, member)) {
                        return false;
                    }
                    {
                        CoreModel.TypeReference attributeType = CoreModel.Helpers.ResolveOwnerType(attribute);
                        if (attributeType == null)
                            return false;
                        if (attributeType.Kind == CoreModel.TypeKind.Regular && attributeType.Session != null && !GenericBinder.ValidateGenericClass(this, ((Session)attributeType.Session).RootScope, (CoreModel.ClassSymbol)attributeType, aspectsOnly))
                            HasFatalError = true;
                        {
                            // Usage rules: the target must be among ValidOn, and without
                            // AllowMultiple an earlier attribute of the same type in the list
                            // rejects this one.
                            System.AttributeUsageAttribute usage = attributeType.AttributeUsage;
                            if (usage != null) {
                                if ((usage.ValidOn & targets) == 0) {
                                    ReportError(attribute.Position, OpCode.CannotApplyAttribute, CoreModel.Helpers.GetDisplayTypeName(attributeType));
                                    attribute.Constructor = null;
                                    attribute.Type = null;
                                    return false;
                                }
                                if (!usage.AllowMultiple) {
                                    for (int j = 0; j < i; j++) {
                                        if (CoreModel.Helpers.ResolveOwnerType(attributes[j]) == attributeType) {
                                            ReportError(attribute.Position, OpCode.AttributesCanOnlyBeSpecifiedOnce, CoreModel.Helpers.GetDisplayTypeName(attributeType));
                                            attribute.Constructor = null;
                                            attribute.Type = null;
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        // A Conditional method must have no result type and no out parameter. Both
                        // problems are reported and made fatal, but the walk goes on.
                        if (attributeType != null && attributeType == FConditionalTypeDef && member.Accessibility == CoreModel.MemberKind.Method) {
                            CoreModel.MethodDefinition method = (CoreModel.MethodDefinition)member;
                            if (method.Result.Type != null) {
                                ReportError(method, OpCode.ConditionalMethodCannotHaveResultType, "");
                                HasFatalError = true;
                            }
                            {
                                for (int j = 0; j < method.Parameters.Count; j++) {
                                    if (method.Parameters[j].Modifier == CoreModel.ParameterMode.Out) {
                                        ReportError(method, OpCode.ConditionalMethodCannotHaveOutParameters, "");
                                        HasFatalError = true;
                                    }
                                }
                            }
                        }
                        // ConditionalSymbols is split at '|' and empty parts are skipped; the
                        // attribute stays when any symbol is defined at its position. Example:
                        // "DEBUG|TRACE" with only TRACE defined keeps it. With neither defined, it
                        // is removed, i steps back, and its AspectUsage isn't added.
                        string conditions = attributeType.ConditionalSymbols;
                        if (((conditions != null) && (conditions != "") && (attribute.Session is Session))) {
                            string[] parts = conditions.Split('|');
                            bool defined = false;
                            for (int j = parts.Length - 1; j >= 0; j--) {
                                if (parts[j] == "")
                                    continue;
                                if (((Session)attribute.Session).Tokenizer.IsDefined(attribute.Position.StartOffset, parts[j])) {
                                    defined = true;
                                    break;
                                }
                            }
                            if (!defined) {
                                attributes.RemoveAt(i);
                                i--;
                                continue;
                            }
                        }
                    }
                    attributes.Flags |= attribute.AspectUsage;
                }
                if (attributes.DocComment != null) {
                    // The doc comment is resolved in the session of the list's file, or in the
                    // scope's session when that file isn't a project source.
                    Session session = ((attributes.Position.File != null) && SourceFilesByName.ContainsKey(attributes.Position.File)) ? SourceFilesByName[attributes.Position.File] : null;
                    if (session == null)
                        session = (Session)scope.aFile;
                    string text = attributes.DocComment;
                    DocCommentResolver.ResolveDocComment(session.RootScope, ref text, member, attributes.Position);
                    attributes.DocComment = text;
                }
            }
            // In the aspect pass, a member inherits the member-decorating flags of its type's
            // attributes, and a type inherits those of the assembly attributes (Source). An
            // attribute list is created when missing, so the flags have a place.
            if (aspectsOnly) {
                if (member is CoreModel.MemberDefinition) {
                    CoreModel.ClassSymbol owner = ((CoreModel.MemberDefinition)member).DeclaringType as CoreModel.ClassSymbol;
                    if ((owner != null) && (owner.CustomAttributes != null) && ((owner.CustomAttributes.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)) {
                        if (attributes == null) {
                            attributes = new CoreModel.AttributeList();
                            ((CoreModel.IMemberRef)member).CustomAttributes = attributes;
                        }
                        attributes.Flags |= owner.CustomAttributes.Flags;
                    }
                } else if ((member.Accessibility == CoreModel.MemberKind.Type) && (Source != null) && ((Source.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)) {
                    if (attributes == null) {
                        attributes = new CoreModel.AttributeList();
                        ((CoreModel.ClassSymbol)member).CustomAttributes = attributes;
                    }
                    attributes.Flags |= Source.Flags;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts value for targetType, replacing it where needed, and returns false on failure.
        /// It resolves the value against the expected type, then turns method addresses into
        /// delegate constructions, lambdas into delegate calls, nil into a typed literal, dynamic
        /// values into conversions and plain values into futures. Other values are only checked by
        /// CallBinder. No compatibility test against targetType is made here; the only other effect
        /// is a warning for a queryable sequence passed as a plain IEnumerable.
        /// </summary>
        public bool CoerceExpression(ScopeContext scope, CoreModel.TypeReference targetType, ref CoreModel.ExpressionNode value) {
            if (!ValueResolver.ResolveWithExpectedType(this, scope, targetType, ref value))
                return false;
            if ((value != null) && (value.ValueKind == CoreModel.ValueKind.MethodAddress) && (targetType != null) && targetType.IsDelegate) {
                CoreModel.CallNode creation = new CoreModel.CallNode();
                creation.Kind = CoreModel.CallKind.Constructor;
                creation.Self = new CoreModel.LocalVariableExpression(value.Position, targetType);
                creation.Arguments.Add(value, null, CoreModel.ParameterMode.Positional);
                creation.OwnerType = targetType;
                creation.ResolvedType = targetType;
                creation.Position.Assign(value.Position);
                if (!CallBinder.CheckDelegateCreation(this, scope, creation))
                    return false;
                value = creation;
                return true;
            }
            // New arrays and inline arrays skip CallBinder.Check here; a null value after
            // resolution fails.
            if ((value == null || ((value.ValueKind != CoreModel.ValueKind.NewArray) && (value.ValueKind != CoreModel.ValueKind.InlineArray) && !CallBinder.Check(this, scope, value))))
                return false;
            // With System.Delegate as target, the address must name exactly one non-generic
            // method: among the owner's statics when written on a type name, else among the
            // instance methods and statics of its type. A delegate type is synthesized from that
            // method and constructed.
            if ((CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (value.ValueKind == CoreModel.ValueKind.MethodAddress))) {
                CoreModel.MethodList methods = new CoreModel.MethodList();
                CoreModel.MethodCallNode call = (CoreModel.MethodCallNode)value;
                if (call.Self != null && call.Self.ValueKind == CoreModel.ValueKind.TypeName) {
                    CoreModel.TypeReference ownerType = ((CoreModel.LocalVariableExpression)call.Self).Type;
                    ownerType.GetStaticMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                } else {
                    CoreModel.TypeReference ownerType = GetArgumentType(scope.ContextReference, call.Self);
                    ownerType.GetMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    ownerType.GetStaticMethods(CoreModel.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                }
                if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0) {
                    return false;
                }
                {
                    CoreModel.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, methods.GetItem(0), value.Position);
                    CoreModel.CallNode creation = new CoreModel.CallNode();
                    creation.Position.Assign(value.Position);
                    creation.Self = new CoreModel.LocalVariableExpression(null, delegateType);
                    creation.Kind = CoreModel.CallKind.Constructor;
                    creation.ResolvedType = delegateType;
                    creation.OwnerType = delegateType;
                    creation.Arguments.Add(value, FDelegateTypeDef, CoreModel.ParameterMode.Positional);
                    value = creation;
                    if (!CallBinder.CheckDelegateCreation(this, scope, creation))
                        return false;
                }
                return true;
            }
            // With System.Delegate or no target, a lambda gets a delegate type synthesized from
            // its own signature. If none can be made, a lambda with a target falls to the typed
            // case below.
            if (CoreModel.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) || (targetType == null)) {
                if (value.ValueKind == CoreModel.ValueKind.AnonymousMethod) {
                    CoreModel.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, (CoreModel.IParameterizedMember)value, value.Position);
                    if (delegateType != null) {
                        CoreModel.ExpressionNode call = ExpressionResolver.ResolveCall(this, scope, delegateType, (CodeModel.TypeSymbol)value, null, null);
                        if (call == null)
                            return false;
                        value = call;
                        return true;
                    }
                }
            }
            if ((value.ValueKind == CoreModel.ValueKind.AnonymousMethod) && (targetType != null)) {
                value = ExpressionResolver.ResolveCall(this, scope, targetType, (CodeModel.TypeSymbol)value, null, null);
                if (value == null)
                    return false;
                return true;
            }
            // Nil takes the target as its literal type when the target is nullable or a reference
            // type; for other value targets it goes on unchanged.
            if ((value != null) && (value.ValueKind == CoreModel.ValueKind.Nil) && (targetType != null)) {
                if (targetType.IsNullable || !targetType.IsValueType) {
                    ((CoreModel.LiteralNode)value).LiteralType = targetType;
                    return true;
                }
            }
            CoreModel.TypeReference valueType = GetArgumentType(scope.ContextReference, value);
            // A dynamic value for a non-dynamic target is converted by the dynamic builder unless
            // it is an error-dynamic. A null builder or a null result fails.
            if ((valueType != null) && valueType.IsDynamic && (targetType != null) && !targetType.IsDynamic && !valueType.IsErrorDynamic) {
                ExpressionBuilder builder = scope.Host.GetDynamicResolver();
                if (builder == null)
                    return false;
                value = builder.BuildConvertExpression(scope, value, targetType, true);
                return (value != null);
            }
            if ((value != null) && (targetType != null) && targetType.IsFuture) {
                if ((valueType == null) || ((valueType != null) && !valueType.IsDelegate)) {
                    value = ExpressionResolver.ResolveExpression(this, scope, value, targetType);
                    if (value == null)
                        return false;
                    value = ValueResolver.CreateProcCallValue(this, scope, value, targetType as CoreModel.FutureType, false, true);
                    if (value == null)
                        return false;
                }
            }
            // A value whose type IsQueryableSequence, passed where the IEnumerable sequence type
            // is expected, raises issue ᦢ naming its element type. The value itself is kept.
            if ((value != null) && (targetType != null) && targetType.IsSequence && (targetType.GenInstType == SequenceType) && (valueType != null) && valueType.IsQueryableSequence) {
                ReportIssue(value, ElementType.ᦢ, CoreModel.Helpers.GetDisplayTypeName(valueType.GetGenInstParam(0)));
            }
            return true;
        }

        /// <summary>
        /// Wraps value in a call of the static generic ASPARALLEL on the PARALLELQUERY type, found
        /// among registered types or through the Resolver. That method's one parameter must be
        /// IEnumerable of its own type parameter. The call takes elementType as generic argument
        /// and is typed as IParallelEnumerable of it. A missing type or method reports ᤝ and
        /// returns false.
        /// </summary>
        internal override bool TryBindValue(CoreModel.MethodDefinition method, ref CoreModel.ExpressionNode value, CoreModel.TypeReference elementType) {
            CoreModel.TypeReference queryType;
            if (!typesByName.TryGetValue("SYSTEM.LINQ.PARALLELQUERY"
                , out queryType))
                queryType = Resolver.ResolveType("SYSTEM.LINQ.PARALLELQUERY"
                    );
            if (queryType == null) {
                ReportError(value, OpCode.ᤝ, ""
                    );
                return false;
            }
            CoreModel.MethodList methods = new CoreModel.MethodList();
            queryType.GetStaticMethods(CoreModel.TypeFindMethodsMask.All, "ASPARALLEL"
                , methods);
            CoreModel.MethodSymbol asParallel = null;
            // asParallel is reset after each non-matching candidate, so it ends up holding the
            // first match, or null when none fits.
            for (int i = 0; i < methods.Count; i++) {
                asParallel = methods.GetItem(i);
                if ((asParallel.ParameterCount == 1) && (asParallel.GenericParameterCount == 1) && (asParallel.GetParameter(0).Type.Kind == CoreModel.TypeKind.GenericInstance) && CoreModel.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GenInstType, SequenceType, false) && CoreModel.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GetGenInstParam(0), asParallel.GetGenericParameter(0), false))
                    break;
                asParallel = null;
            }
            if (asParallel == null) {
                ReportError(value, OpCode.ᤝ, ""
                    );
                return false;
            }
            CoreModel.CallNode call = new CoreModel.CallNode();
            call.Method = asParallel;
            call.Kind = CoreModel.CallKind.Static;
            call.Arguments.Add(value, InstantiateInterface(SequenceType, new CoreModel.TypeReference[] {elementType
            }), CoreModel.ParameterMode.Positional);
            call.Arguments.GenericArguments = new System.Collections.Generic.List<CoreModel.TypeReference>();
            call.Arguments.GenericArguments.Add(elementType);
            call.ResolvedType = InstantiateInterface(ParallelEnumerableType, new CoreModel.TypeReference[] {elementType
            });
            value = call;
            return true;
        }

        /// <summary>
        /// Infers the element type of a composite value, and returns false with a diagnostic at the
        /// first item when inference fails. Scanning stops at the first item that is a non-nullable
        /// value type, a constant or a constructor call. Any items after it are dropped, with an
        /// IgnoredItems notice at the next one. Example: [x, 5, y] with x of a reference type keeps
        /// x and 5, drops y, and casts nothing.
        /// </summary>
        internal bool ValidateInitializerItems(ScopeContext scope, CoreModel.CompositeValue composite) {
            composite.Type = InferArrayElementType(scope.ContextReference, composite);
            if (composite.Type == null) {
                AddDiagnostic(composite.Items[0].Value, OpCode.ᢤ, ""
                    );
                return false;
            }
            for (int i = 0; i < composite.Items.Count; i++) {
                CoreModel.ExpressionNode item = composite.Items[i].Value;
                CoreModel.TypeReference itemType = GetArgumentType(scope.ContextReference, item);
                if (((itemType.IsValueType && !itemType.IsNullable && ((itemType.Kind != CoreModel.TypeKind.GenericParameter) || itemType.HasIsValueTypeConstraint)) || ((item.ValueKind == CoreModel.ValueKind.Constant) || ((item.ValueKind == CoreModel.ValueKind.Call) && (((CoreModel.CallNode)item).Kind == CoreModel.CallKind.Constructor))))) {
                    if (i + 1 < composite.Items.Count) {
                        ReportNotice(composite.Items[i + 1].Value, SignatureFlags.IgnoredItems, ""
                            );
                        for (int j = composite.Items.Count - 1; j > i; j--) {
                            composite.Items.RemoveAt(j);
                        }
                        break;
                    }
                }
                // Only a last item reached without truncation is cast to the inferred type when
                // its type differs; earlier items keep their own types. Example: [x, y] casts y if
                // needed.
                if (i == composite.Items.Count - 1 && !CoreModel.OverloadResolver.Compare(itemType, composite.Type, false, null, false)) {
                    item = new CoreModel.UnaryNode(item, composite.Type, CoreModel.OperatorKind.Cast);
                    item.Position.Assign(item);
                    composite.Items[i].Value = item;
                    if (!CallBinder.Check(this, scope, item))
                        HasFatalError = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Text form of value as produced by Printer.Format, with no extra context.
        /// </summary>
        public override string ValueToString(CoreModel.ExpressionNode value) {
            return global::Compiler.Printing.Printer.Format(null, value);
        }

        /// <summary>
        /// True for a value of kind ᘣ, for a call with no inner Expression or with one that
        /// qualifies, and for an out argument whose inner value qualifies. A statement block is
        /// judged by its result expression and fails without one.
        /// </summary>
        public static bool IsPureValue(ScopeContext scope, CoreModel.ExpressionNode value) {
            if (value.ValueKind == CoreModel.ValueKind.Statement) {
                value = ((CoreModel.BlockNode)value).ResultExpression;
                if (value == null)
                    return false;
            }
            if (value.ValueKind == CoreModel.ValueKind.ᘣ) return true;
            if (value.ValueKind == CoreModel.ValueKind.Call) return (((CoreModel.CallNode)value).Expression == null) || IsPureValue(scope, ((CoreModel.CallNode)value).Expression);
            if (value.ValueKind == CoreModel.ValueKind.OutArgument) return IsPureValue(scope, ((CoreModel.ByRefArgument)value).Inner);
            return false;
        }

        /// <summary>
        /// Builds an instance call on target of the delegate's first INVOKE method, only when that
        /// method is non-generic and takes no parameters; otherwise it returns null. The call's
        /// type is Invoke's result type.
        /// </summary>
        public static CoreModel.ExpressionNode CreateDelegateInvoke(ScopeContext scope, CoreModel.TypeReference delegateType, CoreModel.ExpressionNode target) {
            CoreModel.MethodList methods = new CoreModel.MethodList();
            delegateType.GetMethods(CoreModel.TypeFindMethodsMask.None, "INVOKE"
                , methods);
            if (methods.Count == 0)
                return null;
            CoreModel.MethodSymbol invoke = methods.GetItem(0);
            if (invoke.GenericParameterCount != 0 || invoke.ParameterCount != 0)
                return null;
            {
                CoreModel.CallNode call = new CoreModel.CallNode();
                call.Position.Assign(target);
                call.Self = target;
                call.Method = invoke;
                call.Kind = CoreModel.CallKind.Instance;
                call.ResolvedType = invoke.Result.Type;
                call.OwnerType = delegateType;
                return call;
            }
        }

        /// <summary>
        /// Coerces value to the type of source, as computed in the scope's context.
        /// </summary>
        public static bool CoerceExpression(ScopeContext scope, CoreModel.ExpressionNode source, ref CoreModel.ExpressionNode value) {
            CoreModel.TypeReference targetType = scope.Host.GetArgumentType(scope.ContextReference, source);
            return scope.Host.CoerceExpression(scope, targetType, ref value);
        }

        /// <summary>
        /// Turns generic arity markers into angle brackets, part by part:
        /// "System.Collections.Generic.List`1" becomes "System.Collections.Generic.List&lt;1&gt;".
        /// Null gives an empty string.
        /// </summary>
        internal static string ToDisplayTypeName(string name) {
            if (name == null)
                return ""
                    ;
            string[] parts = name.Split('.');
            for (int i = parts.Length - 1; i >= 0; i--) {
                string part = parts[i];
                if (part.IndexOf('`'
                    ) != -1)
                    parts[i] = part.Replace('`', '<') + ">";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Returns the project's single &lt;PrivateImplementationDetails&gt; class, creating it on
        /// first use in the given session. It is sealed, non-public and derived from Object,
        /// registered under its upper-case name, with a private synthetic parameterless constructor
        /// and the CompilerGenerated attribute. Later calls return the registered class, whatever
        /// session they pass.
        /// </summary>
        internal CoreModel.ClassSymbol GetPrivateImplementationDetails(Session session) {
            CoreModel.TypeReference existing;
            CoreModel.ClassSymbol type = null;
            if (typesByName.TryGetValue("<PRIVATEIMPLEMENTATIONDETAILS>"
                , out existing))
                type = existing as CoreModel.ClassSymbol;
            if (type == null) {
                type = new CoreModel.ClassSymbol(session, this);
                type.ParentType = FObjectTypeDef;
                type.IsSealed = true;
                type.IsPublic = false;
                type.SetNames("<PrivateImplementationDetails>","<PRIVATEIMPLEMENTATIONDETAILS>");
                RegisterType(type);
                CoreModel.MethodDefinition constructor = CreateMethod(type, ".ctor", ".CTOR", CoreModel.MethodKind2.Constructor, false, CoreModel.AccessLevel.Private);
                constructor.IsSynthetic = true;
                constructor.Body = new ScopeBlock2(null);
                ExpressionVerifier.CheckObjectCreation(this, constructor.Body as BlockNode2, type, constructor);
                AddCompilerGeneratedAttribute(type);
            }
            return type;
        }

        /// <summary>
        /// Gives type one new generic parameter per generic parameter of the method in scope,
        /// copying names, constructor and reference flags, variance and constraints in order.
        /// scope.ContextReference must be a MethodDefinition. The constraints are the method's own
        /// type references, not rewritten in terms of the new parameters.
        /// </summary>
        internal static void CopyGenericParameters(ScopeContext scope, CoreModel.ClassSymbol type) {
            for (int i = 0; i < ((CoreModel.MethodDefinition)scope.ContextReference).GenericParameterCount; i++) {
                BranoMex.Prirara.Compiler.GenericParam parameter = type.AddGenericParameter();
                CoreModel.GenericParameterSymbol source = ((CoreModel.MethodDefinition)scope.ContextReference).GetGenericParameter(i);
                parameter.SetNames(source.Name, source.UniqueName);
                parameter.SetEmptyPublicCtors(source.EmptyPublicCtors);
                parameter.SetIsReference(source.IsReference);
                parameter.SetVariance(source.Variance);
                for (int j = 0; j < source.ConstraintCount; j++) {
                    parameter.AddConstraint(source.GetConstraint(j));
                }
            }
        }

#region Extra

        internal static string FinalizerName = "FINALIZE";

        /// <summary>
        /// Static fields initialize in textual order, so FinalizerName is set before this hash is
        /// computed from it.
        /// </summary>
        internal static int FinalizerNameId = CoreModel.Helpers.GetStringHash(FinalizerName);

        /// <summary>
        /// Thrown by SetMessageTokPos once more than 5000 errors have been collected.
        /// </summary>
        public class TooManyMessagesException : System.Exception {
        }

#endregion
    }
}
