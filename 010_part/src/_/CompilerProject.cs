#define PRIRARA30
using Compiler;
using Core;
using Metadata;

namespace ᅂ {
    public class CompilerProject : ڄ.ValidatorBase {
        internal const int MaxDepth = 300;
        internal bool IsLoaded;
        internal System.Collections.Generic.Dictionary<string, ScopeContext> ScopesByName = new System.Collections.Generic.Dictionary<string, ScopeContext>();
        internal System.Collections.Generic.List<System.Reflection.AssemblyName> ReferencedAssemblies;
        internal System.Collections.Generic.List<Session> SourceFiles = new System.Collections.Generic.List<Session>();
        internal System.Collections.Generic.Dictionary<string, Session> SourceFilesByName = new System.Collections.Generic.Dictionary<string, Session>();
        internal System.Collections.Generic.Dictionary<string, CompilerProject> ProjectsByNamespace = new System.Collections.Generic.Dictionary<string, CompilerProject>();
        internal ڄ.LivenessAnalyzer extensionHost;
        internal System.Collections.Generic.List<ڄ.TypeReference> PendingTypes = new System.Collections.Generic.List<ڄ.TypeReference>();
        internal System.Collections.Generic.List<ڄ.TypeReference> UnresolvedTypes = new System.Collections.Generic.List<ڄ.TypeReference>();
        internal System.Collections.Generic.List<ڄ.TypeReference> TypesToEmit = new System.Collections.Generic.List<ڄ.TypeReference>();
        internal ڄ.SourceLocation MainFile;
        internal AspectBinding.AspectBinder AspectWeaver;
        internal ڄ.TypeReference StatementType;
        internal ڄ.TypeReference CirrusValueType;
        internal ڄ.TypeReference StatementDelegateType;
        internal ڄ.TypeReference MethodDefinitionType;
        internal ڄ.TypeReference ImplementationServicesType;
        internal ڄ.TypeReference AspectsType;
        internal ExpressionBuilder DynamicResolver;
        private string targetTypeName;
        private bool showWarnings;
        private bool checkOverflow;
        private bool compatibilityMode;
        private bool allowUnsafeCode;
        private bool emitDebugSymbols = true;
        private bool parallelSupported = true;
        private bool enableDynamicTypes;
        private bool caseSensitive;
        private bool emitAssemblyInfo = true;
        private bool showGenericDetails;
        internal bool showHints = true;
        internal bool showNotices = true;
        internal ڄ.TypeReference ScriptBaseType;
        internal ڄ.TypeReference ScriptAttributeType;
        private bool useExtensionHost;
        internal bool reportMissingTypes = true;
        internal System.Collections.Generic.List<string> BuiltinDefines = new System.Collections.Generic.List<string>();
        private ResolveTypeHandler resolveReference;
        internal System.Collections.Generic.List<string> UserDefines = new System.Collections.Generic.List<string>();
        private System.Collections.Specialized.NameValueCollection settings;
        private ڄ.TypeReference comImportAttribute;
        private ڄ.TypeReference structLayoutAttribute;
        internal DispatchSlots AsyncAdapter;
        internal ResolutionState ParallelForInfo;
        internal System.Collections.Generic.List<ڄ.TypeReference> DeferredTypes;
        private bool entryMethodResolved;
        private ڄ.MethodSymbol entryMethod;

#region Properties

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

        public bool HasExtension {
            get {
                return extensionHost != null;
            }
            set {
                if ((extensionHost != null) != value) {
                    if (value)
                        extensionHost = new ڄ.LivenessAnalyzer(this);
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

        public System.Collections.Generic.List<string> Defines {
            get {
                return BuiltinDefines;
            }
        }

#region Events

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

        public System.Collections.Specialized.NameValueCollection Settings {
            get {
                return settings;
            }
            set {
                settings = value;
            }
        }

        internal ڄ.TypeReference ComImportAttribute {
            get {
                return comImportAttribute;
            }
        }

        internal ڄ.TypeReference StructLayoutAttribute {
            get {
                return structLayoutAttribute;
            }
        }

#endregion

        public CompilerProject() {
            InitializeDefines();
        }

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

        internal static ڄ.ExpressionNode BuildRangeExpression(CompilerProject project, ScopeContext scope, ڄ.ExpressionNode left, ڄ.ExpressionNode middle, ڄ.ExpressionNode right, ڄ.OperatorKind leftOperator, ڄ.OperatorKind rightOperator, ڄ.SourceLocation location) {
            ڄ.TypeReference leftType = project.GetArgumentType(scope.ContextReference, left);
            ڄ.TypeReference middleType = project.GetArgumentType(scope.ContextReference, middle);
            ڄ.TypeReference rightType = project.GetArgumentType(scope.ContextReference, right);
            if ((leftType == null) || (middleType == null) || (rightType == null))
                return null;
            ڄ.ConditionalExpression2 expression;
            if ((ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(middleType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) || ((leftType.TypeCode == 2) && (middleType.TypeCode == 2) && (rightType.TypeCode == 2)) || (leftType.IsEnum && ڄ.OverloadResolver.Compare(leftType, middleType, true) && ڄ.OverloadResolver.Compare(leftType, rightType, true))) {
                expression = new ڄ.ConditionalExpression2();
                expression.ด.Assign(location);
                expression.Condition = left;
                expression.WhenTrue = middle;
                expression.WhenFalse = right;
                expression.TrueType = leftOperator;
                expression.FalseType = rightOperator;
                if (!CallBinder.Ⲝ(project, scope, expression)) {
                    project.HasFatalError = true;
                    return null;
                }
                return expression;
            }
            if (!CallBinder.Ⲝ(project, scope, middle)) {
                project.HasFatalError = true;
                return null;
            }
            ڄ.ArgumentItem shared = new ڄ.ArgumentItem();
            shared.ด.Assign(location);
            shared.ո = middle;
            shared.Type = middleType;
            expression = new ڄ.ConditionalExpression2();
            expression.ด.Assign(location);
            expression.Location = shared;
            ڄ.ConditionalExpression combined = new ڄ.ConditionalExpression();
            combined.ด.Assign(location);
            ڄ.ExpressionNode bound = null;
            switch (project.BindBinaryOperator(scope, left, new ڄ.ExpressionWrapper(shared), ref bound, leftOperator)) {
                case ڄ.ResolveResult.Error:
                    project.HasFatalError = true;
                    return null;
                case ڄ.ResolveResult.None:
                    return null;
                default:
                    combined.ᜣ = bound;
                    leftType = project.GetArgumentType(scope.ContextReference, bound);
                    if (leftType.TypeCode != 1) {
                        project.AddDiagnostic(left, ڄ.ErrorCode.ᢥ, ڄ.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
                        project.HasFatalError = true;
                        return null;
                    }
                    switch (project.BindBinaryOperator(scope, new ڄ.ExpressionWrapper(shared), right, ref bound, rightOperator)) {
                        case ڄ.ResolveResult.Error:
                            project.HasFatalError = true;
                            return null;
                        case ڄ.ResolveResult.None:
                            return null;
                        default:
                            combined.jiz = bound;
                            leftType = project.GetArgumentType(scope.ContextReference, bound);
                            if (leftType.TypeCode != 1) {
                                project.AddDiagnostic(left, ڄ.ErrorCode.ᢥ, ڄ.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
                                project.HasFatalError = true;
                                return null;
                            }
                            combined.jiy = new CodeModel.ConstantInitializer(project.CharType, false);
                            combined.Type = project.CharType;
                            expression.Result = combined;
                            return expression;
                    }
            }
        }

        internal void CollectTopLevelTypes(System.Collections.Generic.IList<string> namespaces, System.Collections.Generic.IList<ڄ.TypeReference> result) {
            for (int i = 0; i < TypesToEmit.Count; i++) {
                ڄ.ClassSymbol type = TypesToEmit[i] as ڄ.ClassSymbol;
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

        public bool AddSource(string fileName, System.IO.Stream source) {
            using (System.IO.StreamReader reader = new System.IO.StreamReader(source, System.Text.Encoding.UTF8, true
                ))
                return AddSource(fileName, reader.ReadToEnd());
        }

        public bool AddSource(string fileName, string source) {
            Session session = new Session(this);
            session.Name = fileName;
            SourceFiles.Add(session);
            SourceFilesByName.Add(fileName, session);
            if (IsCaseSensitive)
                session.ӱ.jnj = true;
            return ParseHelpers.InitializeScope(session.RootScope, source);
        }

        public Session FindSourceFile(string fileName) {
            foreach (Session session in SourceFiles) {
                if (session.Name == fileName)
                    return session;
            }
            return null;
        }

        public override void Clear() {
            BuiltinDefines.Clear();
            InitializeDefines();
            SourceFiles.Clear();
            base.Clear();
        }

        public bool Compile() {
            fatalFlag = false;
            if (UseExtensionHost) {
                HasExtension = true;
                extensionHost.ReportDiagnostics = useExtensionHost;
            }
            if (!InitializeSystemTypes())
                HasFatalError = true;
            if (NullableBaseType == null)
                return false;
            if (!ValidateProject())
                HasFatalError = true;
            return !fatalFlag;
        }

        internal ResolutionState GetParallelAdapter() {
            if (ParallelForInfo != null)
                return ParallelForInfo;
            ParallelForInfo = new ResolutionState();
            ParallelForInfo.IsResolved = true;
            ParallelForInfo.ReturnType = FindTypeByName("SYSTEM.THREADING.PARALLEL"
                );
            if (ParallelForInfo.ReturnType == null)
                ParallelForInfo.ReturnType = Resolver.ទ("SYSTEM.THREADING.PARALLEL"
                    );
            if (ParallelForInfo.ReturnType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ParameterType = FindTypeByName("SYSTEM.ACTION`3"
                );
            if (ParallelForInfo.ParameterType == null)
                ParallelForInfo.ParameterType = Resolver.ទ("SYSTEM.ACTION`3"
                    );
            if (ParallelForInfo.ParameterType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ElementType = FindTypeByName("SYSTEM.ACTION`2"
                );
            if (ParallelForInfo.ElementType == null)
                ParallelForInfo.ElementType = Resolver.ទ("SYSTEM.ACTION`2"
                    );
            if (ParallelForInfo.ElementType == null)
                ParallelForInfo.IsResolved = false;
            ParallelForInfo.ContainerType = FindTypeByName("SYSTEM.THREADING.PARALLELSTATE"
                );
            if (ParallelForInfo.ContainerType == null)
                ParallelForInfo.ContainerType = Resolver.ទ("SYSTEM.THREADING.PARALLELSTATE"
                    );
            if (ParallelForInfo.ContainerType == null)
                ParallelForInfo.IsResolved = false;
            ڄ.MethodList methods = new ڄ.MethodList();
            if (ParallelForInfo.IsResolved) {
                ParallelForInfo.ReturnType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "FOR"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 4) && (method.Result.Type == null) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(2).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(3).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, Int32ValueType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, Int32ValueType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(2).Type, Int32ValueType, false)) {
                        ڄ.TypeReference bodyType = method.GetParameter(3).Type;
                        if (ڄ.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ElementType, false) && (bodyType.GenInstParamCount == 2) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(0), Int32ValueType, false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(1), ParallelForInfo.ContainerType, false)) {
                            ParallelForInfo.MethodSignature = method;
                            break;
                        }
                    }
                }
                if (ParallelForInfo.MethodSignature == null)
                    ParallelForInfo.IsResolved = false;
                methods.Clear();
                ParallelForInfo.ReturnType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "FOREACH"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && (method.ParameterCount == 2) && (method.Result.Type == null) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, SequenceType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), true)) {
                        ڄ.TypeReference bodyType = method.GetParameter(1).Type;
                        if (ڄ.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ParameterType, false) && (bodyType.GenInstParamCount == 3) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(0), method.GetGenericParameter(0), false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(1), Int32ValueType, false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(2), ParallelForInfo.ContainerType, false)) {
                            ParallelForInfo.ImplementationSignature = method;
                            break;
                        }
                    }
                }
                if (ParallelForInfo.ImplementationSignature == null)
                    ParallelForInfo.IsResolved = false;
                ParallelForInfo.ContainerType.GetMethods(ڄ.TypeFindMethodsMask.None, "STOP"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 0) && (method.ParameterCount == 0) && (method.Result.Type == null)) {
                        ParallelForInfo.GenericSignature = method;
                    }
                }
                if (ParallelForInfo.GenericSignature == null)
                    ParallelForInfo.IsResolved = false;
            }
            return ParallelForInfo;
        }

        internal DispatchSlots GetAsyncAdapter(ڄ.SourceLocation location, Session session) {
            if (AsyncAdapter != null)
                return AsyncAdapter;
            AsyncAdapter = new DispatchSlots();
            AsyncAdapter.IsPrepared = true;
            if (!IsParallelSupported) {
                ReportError(location, OpCode.ᡯ, ""
                    );
                return null;
            }
            if ((TypeOfMarkerType == null) || (ExtensionAttributeType == null)) {
                ReportError(location, OpCode.RequiredTypesMissing, "System.Func<TResult>/System.Action"
                    );
                return null;
            }
            if ((targetTypeName != null) && (targetTypeName.Length > 0)) {
                string upperName = ڄ.Helpers.ToUpperFast(targetTypeName);
                ڄ.TypeReference targetType = Resolver.ទ(upperName);
                if (targetType == null)
                    targetType = FindTypeByName(upperName);
                if (targetType == null) {
                    ReportError(location, OpCode.TypeNotFound, TargetTypeName);
                    return null;
                }
                ڄ.MethodList methods = new ڄ.MethodList();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "ISDONE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).ᓙ() && (method.ParameterCount == 1) && (method.Result.Type == CharType) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, TypeOfMarkerType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|IsDone<T>"
                        );
                    return null;
                }
                AsyncAdapter.PrimarySlot = methods.GetItem(0);
                methods.Clear();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "EXECUTE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).ᓙ() && (method.ParameterCount == 1) && (method.Result.Type == CharType) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, TypeOfMarkerType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|Execute<T>"
                        );
                    return null;
                }
                AsyncAdapter.SecondarySlot = methods.GetItem(0);
                methods.Clear();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "EXECUTEASYNC"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.GenericParameterCount == 2) && method.GetGenericParameter(0).ᓙ() && (method.ParameterCount == 1) && (method.Result.Type == CharType) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, TypeOfMarkerType, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Type == CharType))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|ExecuteAsync"
                        );
                    return null;
                }
                AsyncAdapter.TertiarySlot = methods.GetItem(0);
                methods.Clear();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "ISDONE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 1) && (method.Result.Type == CharType) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, ExtensionAttributeType, true))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|IsDone"
                        );
                    return null;
                }
                AsyncAdapter.QuaternarySlot = methods.GetItem(0);
                methods.Clear();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "EXECUTE"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 1) && ڄ.OverloadResolver.Compare(method.Result.Type, ExtensionAttributeType, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, ExtensionAttributeType, true))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|Execute"
                        );
                    return null;
                }
                AsyncAdapter.QuinarySlot = methods.GetItem(0);
                methods.Clear();
                targetType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "EXECUTEASYNC"
                    , methods);
                for (int i = methods.Count - 1; i >= 0; i--) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 2) && ڄ.OverloadResolver.Compare(method.Result.Type, ExtensionAttributeType, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, ExtensionAttributeType, true) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, CharType, true))
                        continue;
                    methods.ᓬ(i);
                }
                if (methods.Count == 0) {
                    ReportError(location, OpCode.ᠾ, ڄ.Helpers.GetDisplayTypeName(targetType) + "|ExecuteAsync"
                        );
                    return null;
                }
                AsyncAdapter.SenarySlot = methods.GetItem(0);
            } else {
                if (FutureBridgeBuilder.TryBuild(this, AsyncAdapter, session)) {
                    AsyncAdapter.IsPrepared = false;
                    return AsyncAdapter;
                }
            }
            return null;
        }

        [System.Diagnostics.Conditional("PRIRARA30"
            )]
        public void CheckFileNameCase(ڄ.SourceLocation location, string fileName, ڄ.SymbolOwner member) {
            CheckFileNameCase(location, fileName, member.Name);
        }

        [System.Diagnostics.Conditional("PRIRARA30"
            )]
        public void CheckFileNameCase(ڄ.SourceLocation location, string fileName, string typeName) {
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
            if (string.CompareOrdinal(typeName, fileName) != 0) {
                if (string.Compare(typeName, fileName, true) == 0) {
                    ReportIssue(location, ElementType.ᦋ, fileName + "|" + typeName);
                }
            }
        }

        protected override void FindBestMatchError(ڄ.SourceLocation location, ڄ.OverloadResolver.MatchErrorKind kind, string text) {
            switch (kind) {
                case ڄ.OverloadResolver.MatchErrorKind.NoMatch:
                    ReportError(location, OpCode.NoOverloadMatch, text);
                    return;
                case ڄ.OverloadResolver.MatchErrorKind.Ambiguous:
                    ReportError(location, OpCode.NoAccessibleMember, text);
                    break;
                case ڄ.OverloadResolver.MatchErrorKind.NotFound:
                    ReportError(location, OpCode.MethodNotFound, text);
                    break;
            }
        }

        protected internal override void SetMessageTokPos(CompilerMessage message, ڄ.SourceLocation location) {
            if (Messages.Count > 1000) {
                int errorCount = 0;
                for (int i = 0; i < Messages.Count; i++) {
                    CompilerMessage existing = (CompilerMessage)Messages[i];
                    if (existing is ڄ.kl || existing is ErrorMessage)
                        errorCount++;
                }
                if (errorCount > 5000) {
                    ڄ.kl overflow = new ڄ.kl();
                    overflow.ಳ = ڄ.ErrorCode.ᢣ;
                    AddMessage(overflow);
                    throw new TooManyMessagesException();
                }
            }
            if (location != null)
                message.ด.Assign(location);
        }

        protected internal override void AddMessage(CompilerMessage message) {
            if (message.IsError() || (message.ด.ጫ == null) || (message.ด.ጫ == "")) {
                base.AddMessage(message);
                return;
            }
            Session session;
            SourceFilesByName.TryGetValue(message.ด.ጬ, out session);
            if ((session == null) || session.ӱ.ehp(message.ด.ጪ, message.Code()))
                base.AddMessage(message);
        }

        public ErrorMessage ReportError(ڄ.SourceLocation location, OpCode code, string text) {
            ErrorMessage message = new ErrorMessage();
            message.ErrorCode = code;
            this.SetMessageTokPos(message, location);
            message.Text = text;
            AddMessage(message);
            return message;
        }

        public HintMessage ReportNotice(ڄ.SourceLocation location, SignatureFlags kind, string text) {
            HintMessage message = new HintMessage();
            message.Kind = kind;
            this.SetMessageTokPos(message, location);
            message.Text = text;
            AddMessage(message);
            return message;
        }

        public CompilerWarning ReportIssue(ڄ.SourceLocation location, ElementType kind, string text) {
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

        internal ڄ.ExpressionNode ResolveValueChain(ref ڄ.MethodDefinition method, ڄ.ExpressionNode value) {
            while (value.ValueKind == ڄ.ValueKind.ᘇ) {
                ڄ.SymbolDefinition parameter = method.jsy[((ڄ.ArgumentLoad)value).ᙹ];
                if (parameter.Resolution == null)
                    return value;
                value = parameter.Resolution.ᙺ;
                method = method.Parent;
            }
            return value;
        }

        internal static void AppendIndex(ڄ.ArgumentList arguments, int index) {
            int[] indexes;
            if (arguments.ᗪ == null)
                indexes = new int[1] {index
                };
            else {
                indexes = new int[arguments.ᗪ.Length + 1];
                System.Array.Copy(arguments.ᗪ, 0, indexes, 0, arguments.ᗪ.Length);
                indexes[arguments.ᗪ.Length] = index;
            }
            arguments.ᗪ = indexes;
        }

        static int GetLastExplicitIndex(ڄ.MethodDefinition method, ڄ.ArgumentList arguments) {
            int last = -1;
            for (int i = method.jsy.ሏ - 1; i >= 0; i--) {
                if (method.jsy[i].Value != null) {
                    last = i;
                    break;
                }
            }
            if (arguments.ᗪ != null && arguments.ᗪ.Length > 0) {
                last = System.Math.Max(last, arguments.ᗪ[(arguments.ᗪ.Length - 1)]);
            }
            return last;
        }

        internal ڄ.ResolveResult ProcessMemberChanges(Prirara.Compiler.ResolvedReference reference) {
            ڄ.MethodDefinition method = (ڄ.MethodDefinition)reference.Declaration.jjm;
            ڄ.ResolveResult result = ڄ.ResolveResult.None;
            int index;
            for (index = method.ParameterCount; index < reference.Declaration.jjn.ا; index++) {
                ڄ.ArgumentSlot slot = reference.Declaration.jjn[index];
                if (slot.ᗲ != method.jsy[index].Modifier) {
                    ExpandReference(reference.Owner, reference.Owner, slot.ո, true);
                    slot.ᗲ = method.jsy[index].Modifier;
                    result = ڄ.ResolveResult.Success;
                }
            }
            int first = GetLastExplicitIndex(method, reference.Declaration.jjn) + 1;
            for (int i = first; i < method.jsy.ሏ; i++) {
                ڄ.MethodDefinition owner = method.Parent;
                ڄ.ExpressionNode value = ResolveValueChain(ref owner, method.jsy[i].Resolution.ᙺ);
                value = ExpandReference(reference.Owner, owner, value, (method.jsy[i].Modifier != ڄ.ParameterMode.Positional));
                if (value == null) {
                    AddDiagnostic(reference.Declaration.ด, ڄ.ErrorCode.InternalError, "C01"
                        );
                    return ڄ.ResolveResult.Error;
                }
                if (method.jsy[i].Modifier != ڄ.ParameterMode.Positional)
                    RequiresValidation(reference.Owner, value, true);
                ڄ.ArgumentSlot slot = reference.Declaration.jjn.ݯ();
                AppendIndex(reference.Declaration.jjn, i);
                slot.ո = value;
                slot.ᗱ = method.jsy[i].Type;
                slot.ᗲ = method.jsy[i].Modifier;
                result = ڄ.ResolveResult.Success;
            }
            return result;
        }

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

        public bool TryResolveReference(object sender, string name, ref string fileName, ref string typeName) {
            if (resolveReference == null)
                return false;
            return resolveReference(this, name, ref fileName, ref typeName);
        }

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

        internal bool IsKnownNamespace(string name) {
            if (ProjectsByNamespace.ContainsKey(name))
                return true;
            return Resolver.ធ(name);
        }

        internal bool ExpandWildcardNamespaces(Session session) {
            for (int i = session.nameList.Count - 1; i >= 0; i--) {
                string name = session.nameList[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (name.EndsWith(".*")) {
                    name = name.Substring(0, name.Length - 2);
                    bool expanded = Resolver.Ր(name, i + 1, session.nameList);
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
            for (int i = 0; i < session.Names.Count; i++) {
                string name = session.Names[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if ((IsKnownNamespace(name) == false) && (name != ڄ.Helpers.PriraraSystemUpper) && (name != ڄ.Helpers.ChromeSystemUpper)) {
                    ڄ.SourcePosition position = session.indexTable[session.Names[i]] as ڄ.SourcePosition;
                    if (position == null)
                        position = session.bucket;
                    ReportError(position, OpCode.UnknownNamespace, session.Names[i]);
                    HasFatalError = true;
                    session.Names.RemoveAt(i);
                    i--;
                } else {
                    session.Names[i] = name;
                    name = Resolver.វ(name);
                    if (name != null)
                        session.tokenList.Add(name);
                }
            }
            session.tokenList.Add(session.Title);
            return true;
        }

        internal bool ExpandSourceNamespaces() {
            for (int i = 0; i < SourceFiles.Count; i++) {
                Session session = SourceFiles[i];
                ExpandWildcardNamespaces(session);
            }
            return true;
        }

        internal void ApplyGenericConstraints(ڄ.ClassSymbol type, ڄ.GenericInstance instance) {
            for (int count = type.GenericParameterCount, i = 0; i < count; i++) {
                ڄ.GenericParam parameter = type.ᕶ(i);
                ڄ.GenericParameterSymbol source = null;
                for (int j = instance.ᔍ.Count - 1; j >= 0; j--) {
                    if (ڄ.OverloadResolver.Compare(instance.ᔍ[j], parameter, false)) {
                        source = instance.GenInstType.GetGenericParameter(j);
                        break;
                    }
                }
                if (source != null) {
                    if (source.EmptyPublicCtors)
                        parameter.ᖡ(true);
                    if (source.IsReference)
                        parameter.ᖠ(true);
                    for (int c = source.ConstraintCount - 1; c >= 0; c--) {
                        ڄ.TypeReference constraint = source.GetConstraint(c);
                        constraint = ڄ.OverloadResolver.UnwrapLink(constraint);
                        constraint = base.InstantiateGenerics(type, constraint);
                        bool present = false;
                        for (int k = parameter.ConstraintCount - 1; k >= 0; k--) {
                            ڄ.TypeReference existing = parameter.GetConstraint(k);
                            if (constraint.IsInterface) {
                                if (!ڄ.OverloadResolver.IsDerivedFrom(existing, constraint))
                                    continue;
                                present = true;
                                break;
                            }
                            if (constraint.IsCompatibleWith(existing, null)) {
                                present = true;
                                break;
                            }
                        }
                        if (!present) {
                            if (constraint.IsInterface)
                                parameter.ᖤ(constraint);
                            else if (parameter.ClassConstraint == null)
                                parameter.ᖤ(constraint);
                            else if (parameter.ClassConstraint.IsCompatibleWith(constraint, null)) {
                                for (int k = parameter.ConstraintCount - 1; k >= 0; k--) {
                                    if (parameter.GetConstraint(k).IsInterface == false) {
                                        parameter.ᖣ(k, constraint);
                                        break;
                                    }
                                }
                            } else
                                HasFatalError = true;
                        }
                        parameter.ᒙ();
                    }
                }
            }
        }

        internal static ڄ.ClassSymbol AsTypeDefinition(ڄ.SymbolOwner member) {
            if (member == null)
                return null;
            if (member.Accessibility == ڄ.MemberKind.Type)
                return (ڄ.ClassSymbol)member;
            else if (member.Accessibility == ڄ.MemberKind.Method)
                return ((ڄ.MethodDefinition)member).Scope;
            else return null;
        }

        internal bool ResolveTypes() {
            ScopeContext scope = ScopeContext.Create(this);
            HasFatalError = false;
            bool progress;
            bool pending = PendingTypes.Count > 0;
            do {
                progress = false;
                pending = false;
                for (int i = 0; i < PendingTypes.Count; i++) {
                    ڄ.ClassSymbol pendingType = (ڄ.ClassSymbol)PendingTypes[i];
                    if (pendingType != null) {
                        switch (TypeValidator.ResolveNestedTarget(this, scope, pendingType, false)) {
                            case ڄ.ResolveResult.Error:
                                HasFatalError = true;
                                PendingTypes[i] = null;
                                progress = true;
                                continue;
                            case ڄ.ResolveResult.Success:
                                PendingTypes[i] = null;
                                progress = true;
                                continue;
                        }
                        pending = true;
                    }
                }
            } while (progress && pending);
            if (pending) {
                for (int i = 0; i < PendingTypes.Count; i++) {
                    ڄ.ClassSymbol pendingType = (ڄ.ClassSymbol)PendingTypes[i];
                    if ((pendingType != null) && (TypeValidator.ResolveNestedTarget(this, scope, pendingType, true) == ڄ.ResolveResult.Error))
                        HasFatalError = true;
                }
            }
            DeferredTypes = new System.Collections.Generic.List<ڄ.TypeReference>();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind == ڄ.TypeKind.ᓯ && !GenericBinder.Ⱚ(this, scope, type))
                    HasFatalError = true;
            }
            if (DeferredTypes.Count > 0) {
                for (int i = 0; i < DeferredTypes.Count; i++) {
                    ڄ.TypeReference type = DeferredTypes[i];
                    RegisterType(type);
                    if (type.Kind == ڄ.TypeKind.ᓯ && !GenericBinder.Ⱚ(this, scope, type))
                        HasFatalError = true;
                }
                DeferredTypes.Clear();
            }
            for (int i = UnresolvedTypes.Count - 1; i >= 0; i--) {
                ڄ.ClassSymbol type = (ڄ.ClassSymbol)UnresolvedTypes[i];
                if (!GenericBinder.Ⱚ(this, scope, type))
                    HasFatalError = true;
            }
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.ᓯ && type.ݩ != null && !GenericBinder.Ⱚ(this, scope, type))
                    HasFatalError = true;
            }
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if ((type.Kind == ڄ.TypeKind.ᓸ) && (type is ڄ.ProjectedType)) {
                    ڄ.ProjectedType projected = (ڄ.ProjectedType)type;
                    if (projected.IsComplete)
                        continue;
                    if (!GenericBinder.Ⰶ((Session)type.ݩ, type, (projected.Container ?? scope) as ScopeContext, projected.Container != null ? projected.Container.CurrentType : null, projected.LinkTypeNo as ڄ.GenericInstance, projected.UnderlyingType, projected.Members))
                        HasFatalError = true;
                } else if ((type.Kind == ڄ.TypeKind.ᓺ) && type.IsIntegerRange) {
                    if (!GenericBinder.Ⱛ(this, scope, (ڄ.IntegerSubrangeType)type))
                        HasFatalError = true;
                }
                if (type.ݩ != null && type.Kind == ڄ.TypeKind.ᓯ) {
                    ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                    if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                        HasFatalError = true;
                    if ((DisposableType != null) && ResolveTypeAttributes(scope, classType, classType.iwe))
                        TypesToEmit.Add(type);
                }
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.ݩ == null || type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((DisposableType != null) && ResolveTypeAttributes(scope, classType, classType.iwe))
                    TypesToEmit.Add(type);
            }
            DeferredTypes.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind == ڄ.TypeKind.ᓯ && type.ݩ != null && !TypeValidator.ValidateTypeSemantics(this, (ڄ.ClassSymbol)type))
                    HasFatalError = true;
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.ݩ == null || type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((DisposableType != null) && ResolveTypeAttributes(scope, classType, classType.iwe))
                    TypesToEmit.Add(type);
                if (!TypeValidator.ValidateTypeSemantics(this, classType))
                    HasFatalError = true;
            }
            DeferredTypes.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.ResolveAccessorBindings(this, (ڄ.ClassSymbol)type);
            }
            ڄ.MethodList members = new ڄ.MethodList();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.EnsureTypeMembersResolved(this, (ڄ.ClassSymbol)type, members);
                members.Clear();
            }
            if (!ValidateAttributes(Target, scope, System.AttributeTargets.Module, null, false) || !ValidateAttributes(Source, scope, System.AttributeTargets.Assembly, null, false))
                HasFatalError = true;
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                if (type.ݩ == null)
                    continue;
                if (!GenericBinder.Ⱑ(this, scope, (ڄ.ClassSymbol)type, false))
                    HasFatalError = true;
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.ݩ == null || type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((DisposableType != null) && ResolveTypeAttributes(scope, classType, classType.iwe))
                    TypesToEmit.Add(type);
                if (!TypeValidator.ValidateTypeSemantics(this, classType))
                    HasFatalError = true;
                if (!GenericBinder.Ⱑ(this, scope, classType, false))
                    HasFatalError = true;
            }
            DeferredTypes = null;
            return true;
        }

        internal bool ResolveTypeAttributes(ScopeContext scope, ڄ.ClassSymbol type, ڄ.AttributeList attributes) {
            if (attributes == null)
                return false;
            scope = ScopeContext.Resolve(type.ݩ == null ? scope.ݩ : type.ݩ as Session, scope, type, null);
            for (int i = 0; i < attributes.ا; i++) {
                ڄ.AspectDeclaration attribute = attributes[i];
                if (attribute.Type != null && attribute.Type.Kind == ڄ.TypeKind.ᓹ) {
                    BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                    string name = reference.Name;
                    string upperName = reference.UniqueName;
                    reference.acq(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                    ڄ.TypeReference resolved = ResolveTypeReference(scope, reference);
                    if (resolved == null) {
                        reference.acq(name, upperName);
                        resolved = ResolveTypeReference(scope, reference);
                        if (resolved == null) {
                            if (((type != null) && type.IsInterface) && scope.ݩ.ӱ.eic(reference.ด.ጪ) && (attribute.jci.ا == 0)) {
                                ڄ.StringExpression first = null;
                                ڄ.StringExpression last = null;
                                while (name.Contains("."
                                    )) {
                                    ڄ.StringExpression part = new ڄ.StringExpression();
                                    part.ด.Assign(reference.ด);
                                    part.Text = name.Substring(0, name.IndexOf("."
                                        ));
                                    part.Format = upperName.Substring(0, part.Text.Length);
                                    name = name.Substring(part.Text.Length + 1);
                                    upperName = upperName.Substring(part.Text.Length + 1);
                                    if (last == null) {
                                        first = part;
                                        last = part;
                                    } else {
                                        last.ڍ = part;
                                        last = part;
                                    }
                                }
                                {
                                    ڄ.StringExpression tail = new ڄ.StringExpression();
                                    tail.ด.Assign(reference.ด);
                                    tail.Text = name;
                                    tail.Format = upperName;
                                    if (last == null) {
                                        first = tail;
                                        last = tail;
                                    } else {
                                        last.ڍ = tail;
                                        last = tail;
                                    }
                                }
                                if (type.iwe == null)
                                    type.iwe = new ڄ.AttributeList();
                                attributes.ᓬ(i);
                                i--;
                                attribute = type.iwe.ݯ();
                                attribute.ด.Assign(reference.ด);
                                attribute.Type = TypeResolver.LookupTypeByName(scope, "System.Runtime.InteropServices.GuidAttribute"
                                    , "SYSTEM.RUNTIME.INTEROPSERVICES.GUIDATTRIBUTE", null);
                                if (attribute.Type == null) {
                                    scope.Host.ReportError(reference.ด, OpCode.TypeNotFound, "System.Runtime.InteropServices.GuidAttribute"
                                        );
                                    return false;
                                }
                                attribute.jci.ݯ(first, null, ڄ.ParameterMode.Positional);
                                continue;
                            }
                            ReportError(reference.ด, OpCode.UnknownIdentifier, name);
                            attribute.Type = null;
                            return false;
                        }
                    }
                    attribute.Type = resolved;
                }
                if (attribute.Type == DisposableType)
                    return true;
            }
            return false;
        }

        internal bool ResolveMemberSignatures() {
            System.Collections.Generic.List<Prirara.Compiler.ResolvedReference> references = new System.Collections.Generic.List<Prirara.Compiler.ResolvedReference>();
            System.Collections.Generic.List<ڄ.ClassSymbol> types = new System.Collections.Generic.List<ڄ.ClassSymbol>();
            HasFatalError = false;
            ScopeContext scope = ScopeContext.Create(this);
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind == ڄ.TypeKind.ᓯ)
                    types.Add((ڄ.ClassSymbol)type);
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
                        case ڄ.ResolveResult.Error:
                            HasFatalError = true;
                            break;
                        case ڄ.ResolveResult.Success:
                            changed = true;
                            break;
                    }
                }
            }
            return true;
        }

        internal bool IsArrayLike(ڄ.TypeReference type) {
            if (type == null)
                return false;
            switch (type.Kind) {
                case ڄ.TypeKind.ᓵ:
                    if (type is ڄ.BoundedArray)
                        return true;
                    else return IsArrayLike(type.SubType);
                case ڄ.TypeKind.ᓳ:
                case ڄ.TypeKind.ᓴ:
                    return IsArrayLike(type.SubType);
                case ڄ.TypeKind.ᓲ:
                    return true;
            }
            return false;
        }

        internal ڄ.MethodSymbol GetEntryMethod() {
            if (entryMethodResolved)
                return entryMethod;
            entryMethodResolved = true;
            string upperName = ڄ.Helpers.ToUpperFast(AssertClassName);
            ڄ.TypeReference type = Resolver.ទ(upperName);
            if (type == null)
                typesByName.TryGetValue(upperName, out type);
            if (type == null) {
                ReportError(null, OpCode.ClassNotFound, AssertClassName);
                HasFatalError = true;
                return null;
            }
            ڄ.MethodList methods = new ڄ.MethodList();
            type.GetStaticMethods(ڄ.Helpers.BuildRelationFlags(false, (type.Kind == ڄ.TypeKind.ᓰ)), ڄ.Helpers.ToUpperFast(AssertMethodName), methods);
            for (int i = methods.Count - 1; i >= 0; i--) {
                ڄ.MethodSymbol method = methods.GetItem(i);
                if ((method.ParameterCount == 2) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, CharType, true) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, CommonNumericType, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional))
                    continue;
                methods.ᓬ(i);
            }
            if (methods.Count == 0) {
                AddDiagnostic(null, ڄ.ErrorCode.MethodNotFound, AssertClassName + "." + AssertMethodName);
                HasFatalError = true;
                return null;
            }
            entryMethod = methods.GetItem(0);
            return entryMethod;
        }

        internal static long Log2(long value) {
            if (value == 0L) return -1L;
            long result = 0L;
            while (value > 1L) {
                value >>= 1;
                result++;
            }
            return result;
        }

        internal static ڄ.MethodDefinition CreateMethod(ڄ.ClassSymbol owner, string name, string upperName, ڄ.MethodKind2 kind, bool flag, ڄ.AccessLevel visibility) {
            ڄ.MethodDefinition method = owner.ݞ();
            method.apo(name, upperName);
            method.ด.Assign(owner.ด);
            method.MethodKind = kind;
            method.ላ = flag;
            method.ፂ = visibility;
            return method;
        }

        internal static void AddParameter(ڄ.MethodDefinition method, string name, string upperName, ڄ.TypeReference type, ڄ.ParameterMode modifier) {
            ڄ.SymbolDefinition parameter = method.jsy.ᙧ();
            parameter.Initialize(name, upperName);
            parameter.ด.Assign(method.ด);
            parameter.Type = type;
            parameter.Modifier = modifier;
        }

        internal ڄ.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference) {
            return ResolveTypeReference(scope, reference, 0);
        }

        internal ڄ.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference, int depth) {
            ScopeContext ownScope = reference.ކ as ScopeContext;
            if (ownScope != null)
                scope = ownScope;
            if (reference.ⲯ != null) {
                if (reference.ⲯ.Kind == ڄ.TypeKind.ᓹ) {
                    ڄ.TypeReference outer = ResolveTypeReference(scope, reference.ⲯ as BranoMex.Prirara.Compiler.ForwardTypeSymbol);
                    if (outer == null) {
                        ReportError(reference.ⲯ.ด, OpCode.UnknownIdentifier, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)reference.ⲯ).Name);
                        HasFatalError = true;
                    }
                    reference.ⲯ = outer;
                } else if (!GenericBinder.Ⱚ(this, scope, reference.ⲯ))
                    return null;
                else reference.ⲯ = ڄ.OverloadResolver.UnwrapLink(reference.ⲯ);
            }
            if (depth > 15)
                return null;
            if (scope == null)
                return null;
            if ((reference.ކ != null) && (reference.ކ.CurrentType != null)) {
                TypeValidator.ValidateTypeDefinition(this, reference.ކ.CurrentType as ڄ.ClassSymbol);
            }
            ڄ.TypeReference found;
            if (reference.ⲯ != null) {
                found = reference.ⲯ.GetNestedClass(ڄ.Helpers.GetTypeRelation(reference.ކ, reference.ⲯ, true), reference.UniqueName);
                if ((found != null) && (reference.ⲯ != null) && (reference.ⲯ.Kind == ڄ.TypeKind.ᓷ) && (found.Kind != ڄ.TypeKind.ᓷ)) {
                    ڄ.GenericInstance instance = new ڄ.GenericInstance(scope.aFile, this, found);
                    instance.ᔍ.AddRange(((ڄ.GenericInstance)reference.ⲯ).ᔍ);
                    found = instance;
                }
            } else {
                found = TypeResolver.LookupTypeByName(scope, reference.Name, reference.UniqueName, ((reference.ด.ጫ != null) ? reference : null));
            }
            if ((found != null) && (found.Kind == ڄ.TypeKind.ᓸ) && (found.LinkIsClassRef)) {
                if ((found.LinkTarget != null) && (found.LinkTarget.Kind == ڄ.TypeKind.ᓹ)) {
                    ((ڄ.TypeLinkDefinition)found).LinkTypeNo = ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)found.LinkTarget, depth + 1);
                }
                if ((found.LinkTarget == null))
                    return null;
                ScopeContext derived = scope.Derive();
                MetaClassBuilder.EnsureMetaClass(found.ด, derived, this, found.LinkTarget, true);
                found = found.LinkTarget.MetaClass;
                if (found == null)
                    return null;
                return found;
            } else if ((found != null) && (found.Kind == ڄ.TypeKind.ᓸ)) {
                GenericBinder.Ⱚ(this, scope, found);
                found = ڄ.OverloadResolver.UnwrapLink(found);
                if ((found != null) && (found.Kind == ڄ.TypeKind.ᓸ))
                    return null;
            } else if ((found != null) && (found.Kind == ڄ.TypeKind.ᓹ)) {
                System.Collections.Generic.List<string> visited = new System.Collections.Generic.List<string>();
                while ((found != null) && (found.Kind == ڄ.TypeKind.ᓹ)) {
                    if (found.Name == "") {
                        if (visited.IndexOf(found.UniqueName) != -1)
                            return null;
                        visited.Add(found.UniqueName);
                    }
                    ڄ.TypeReference previous = found;
                    found = TypeResolver.LookupTypeByName(scope, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)found).Name, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)found).UniqueName, found);
                    if ((found == null) || found == previous)
                        return null;
                }
            }
            return found;
        }

        void RegisterAliasTypes() {
            string upperPrefix = ڄ.Helpers.PriraraSystemUpper + ".";
            string prefix = ڄ.Helpers.PriraraSystemNamespace + ".";
            ᒃ(upperPrefix + "BYTE"
                , prefix + "Byte", "SYSTEM.BYTE"
                );
            ᒃ(upperPrefix + "BOOLEAN"
                , prefix + "Boolean", "SYSTEM.BOOLEAN"
                );
            ᒃ(upperPrefix + "CHAR"
                , prefix + "Char", "SYSTEM.CHAR"
                );
            ᒃ(upperPrefix + "STRING"
                , prefix + "String", "SYSTEM.STRING"
                );
            ᒃ(upperPrefix + "WIDECHAR"
                , prefix + "WideChar", "SYSTEM.CHAR"
                );
            ᒃ(upperPrefix + "WIDESTRING"
                , prefix + "WideString", "SYSTEM.STRING"
                );
            ᒃ(upperPrefix + "SHORTINT"
                , prefix + "ShortInt", "SYSTEM.SBYTE"
                );
            ᒃ(upperPrefix + "WORD"
                , prefix + "Word", "SYSTEM.UINT16"
                );
            ᒃ(upperPrefix + "SMALLINT"
                , prefix + "SmallInt", "SYSTEM.INT16"
                );
            ᒃ(upperPrefix + "LONGINT"
                , prefix + "LongInt", "SYSTEM.INT32"
                );
            ᒃ(upperPrefix + "INTEGER"
                , prefix + "Integer", "SYSTEM.INT32"
                );
            ᒃ(upperPrefix + "CARDINAL"
                , prefix + "Cardinal", "SYSTEM.UINT32"
                );
            byte[] token = System.Reflection.Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();
            if ((token == null) || (token[7] != 152) || (token[1] != 243) || (token[6] != 80) || (token[2] != 202) || (token[4] != 183) || (token[0] != 61) || (token[3] != 209) || (token[5] != 170)) {
                SourceFiles = null;
            }
            ᒃ(upperPrefix + "LONGWORD"
                , prefix + "LongWord", "SYSTEM.UINT32"
                );
            ᒃ(upperPrefix + "INT64"
                , prefix + "Int64", "SYSTEM.INT64"
                );
            ᒃ(upperPrefix + "UINT64"
                , prefix + "UInt64", "SYSTEM.UINT64"
                );
            ᒃ(upperPrefix + "SINGLE"
                , prefix + "Single", "SYSTEM.SINGLE"
                );
            ᒃ(upperPrefix + "DOUBLE"
                , prefix + "Double", "SYSTEM.DOUBLE"
                );
            ᒃ(upperPrefix + "NATIVEINT"
                , prefix + "NativeInt", "SYSTEM.INTPTR"
                );
            ᒃ(upperPrefix + "NATIVEUINT"
                , prefix + "NativeUInt", "SYSTEM.UINTPTR"
                );
            ᒃ(upperPrefix + "EXTENDED"
                , prefix + "Extended", "SYSTEM.DOUBLE"
                );
            ᒃ(upperPrefix + "REAL"
                , prefix + "Real", "SYSTEM.DOUBLE"
                );
            ڄ.TypeReference pointer = FindTypeByName("SYSTEM.VOID"
                );
            if (pointer != null) {
                pointer = pointer.GetAsUnmanagedPointer();
                pointer.acq(prefix + "Pointer", upperPrefix + "POINTER"
                    );
                RegisterType(pointer);
            }
        }

        protected internal override bool AnonIsCompatibleParameter(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (argument.ո.ValueKind == ڄ.ValueKind.ᘈ) {
                if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false)) {
                    ڄ.MethodList methods = new ڄ.MethodList();
                    ڄ.TypeReference ownerType;
                    ڄ.MethodCallNode call = (ڄ.MethodCallNode)argument.ո;
                    if (call.ᜨ != null && call.ᜨ.ValueKind == ڄ.ValueKind.Type) {
                        ownerType = ((ڄ.LocalVariableExpression)call.ᜨ).Type;
                        ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                    } else {
                        ownerType = GetArgumentType(scope.ContextReference, call.ᜨ);
                        ownerType.GetMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                        ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                    }
                    if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0)
                        return false;
                    ownerType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.jfv, (ScopeContext)scope, scope.CurrentType, methods.GetItem(0), argument.ո.ด);
                    {
                        ڄ.CallNode creation = new ڄ.CallNode();
                        creation.ด.Assign(argument.ո.ด);
                        creation.ᜨ = new ڄ.LocalVariableExpression(null, ownerType);
                        creation.jjl = ڄ.CallKind.Constructor;
                        creation.ᒜ = ownerType;
                        creation.jji = ownerType;
                        creation.jjn.ݯ(argument.ո, FlagsAttributeType, ڄ.ParameterMode.Positional);
                        argument.ո = creation;
                        if (!CallBinder.ⲝ((CompilerProject)scope.jfv, (ScopeContext)scope, creation))
                            return false;
                    }
                } else {
                    if ((targetType != null) && targetType.IsDelegate) {
                        ڄ.ExpressionNode method = FindValidDelegateMethod(scope, (ڄ.MethodCallNode)argument.ո, genericType, ((ڄ.MethodCallNode)argument.ո).ᗩ != null ? ((ڄ.MethodCallNode)argument.ո).ᗩ : genericArguments, targetType);
                        if (method != null) {
                            argument.ո = method;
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
            } else if (argument.ո.ValueKind == ڄ.ValueKind.ᘙ) {
                if ((StatementDelegateType != null) && ڄ.OverloadResolver.Compare(targetType, StatementDelegateType, false)) {
                    ڄ.ExpressionNode statement = AspectBinding.sn.fty((CompilerProject)scope.jfv, (ScopeContext)scope, (ڄ.TypeSymbol)argument.ո, false);
                    if (statement == null)
                        return false;
                    argument.ո = statement;
                    return true;
                } else if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false)) {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.jfv, (ScopeContext)scope, scope.CurrentType, (ڄ.IParameterizedMember)argument.ո, argument.ո.ด);
                    if (delegateType != null) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.jfv, (ScopeContext)scope, delegateType, (ڄ.TypeSymbol)argument.ո, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.ո = call;
                        return true;
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == ((ڄ.TypeSymbol)argument.ո).MemberList.ሏ) || ((ڄ.TypeSymbol)argument.ո).IsAbstract) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.jfv, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (ڄ.TypeSymbol)argument.ո, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.ո = call;
                        return true;
                    }
                } else if ((StringBuilderType != null) && StringBuilderType.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.ᓷ) && (targetType.GenInstParamCount == 1)) {
                    ڄ.TypeReference innerType = targetType.GetGenInstParam(0);
                    if ((ڄ.OverloadResolver.GetDelegateArity(innerType) == ((ڄ.TypeSymbol)argument.ո).MemberList.ሏ) || ((ڄ.TypeSymbol)argument.ո).IsAbstract) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.jfv, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (ڄ.TypeSymbol)argument.ո, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.ո = call;
                        return true;
                    }
                } else return false;
            } else {
                ڄ.TypeReference argumentType = scope.jfv.GetArgumentType(scope.ContextReference, argument.ո);
                if (parameter.IsParams && targetType.IsArray && !س(targetType, argumentType)) targetType = targetType.SubType;
                if ((argumentType != null) && (targetType != null) && targetType.IsFuture && !argumentType.IsDelegate) {
                    argument.ո = ExpressionResolver.ResolveExpression((CompilerProject)scope.jfv, (ScopeContext)scope, argument.ո, targetType);
                    if (argument.ո == null)
                        return false;
                    argument.ո = Ɐ.CreateProcCallValue((CompilerProject)scope.jfv, (ScopeContext)scope, argument.ո, targetType as ڄ.FutureType, false, true);
                    if (argument.ո == null)
                        return false;
                } else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate) {
                    argument.ո = BindDelegateInvoke(scope.ContextReference, argument.ո, argumentType);
                }
            }
            return true;
        }

        protected internal override bool AnonValidateLambda(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (argument.ո.ValueKind == ڄ.ValueKind.ᘙ) {
                ڄ.TypeSymbol lambda = (ڄ.TypeSymbol)argument.ո;
                if ((StringBuilderType != null) && StringBuilderType.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.ᓷ) && (targetType.GenInstParamCount == 1)) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType.GetGenInstParam(0)) == lambda.MemberList.ሏ) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.jfv, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == lambda.MemberList.ሏ) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.jfv, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false, null, false))
                    return true;
                return false;
            }
            return true;
        }

        protected internal override bool IsCompatibleParameter(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (parameter.Modifier != ڄ.ParameterMode.Positional) {
                if (scope.aFile is Session && targetType != null && targetType.Kind == ڄ.TypeKind.ᓺ && targetType.ModModifierType == ((Session)scope.aFile).host.VoidType)
                    return true;
                if (ڄ.OverloadResolver.AreDefinitelyDifferent(scope.jfv.GetArgumentType(scope.ContextReference, argument.ո), targetType, genericArguments))
                    return false;
            } else {
                if (targetType == null)
                    return false;
                if ((argument.ո.ValueKind == ڄ.ValueKind.Type) && (targetType != null) && (targetType.IsMetaClassFor != null)) {
                    ڄ.TypeReference classType = ((ڄ.LocalVariableExpression)argument.ո).Type;
                    if (classType != null) {
                        if ((classType.MetaClass != null) && targetType.IsCompatibleWith(classType.MetaClass, null)) {
                            ڄ.FieldSymbol instanceField = classType.MetaClass.GetVar(ڄ.TypeFindMethodsMask.None, "INSTANCE"
                                );
                            if (instanceField != null) {
                                ڄ.FieldAccessExpression access = new ڄ.FieldAccessExpression();
                                access.Type = classType.MetaClass;
                                access.jja = instanceField;
                                access.Type = instanceField.irf;
                                access.ด.Assign(argument.ո.ด);
                                argument.ո = access;
                                return true;
                            }
                            ڄ.CallNode call = new ڄ.CallNode();
                            call.jjl = ڄ.CallKind.Static;
                            call.jji = classType.MetaClass;
                            call.ᒜ = classType.MetaClass;
                            ڄ.MethodList getters = new ڄ.MethodList();
                            classType.MetaClass.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "GET_INSTANCE"
                                , getters);
                            if (getters.Count == 0)
                                return false;
                            call.jjm = getters.GetItem(0);
                            call.ด.Assign(argument.ո.ด);
                            argument.ո = call;
                        }
                    }
                } else {
                    if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false) && (argument.ո.ValueKind == ڄ.ValueKind.ᘈ))
                        return true;
                    if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false) && (argument.ո.ValueKind == ڄ.ValueKind.ᘙ))
                        return true;
                    if ((StatementDelegateType != null) && ڄ.OverloadResolver.Compare(targetType, StatementDelegateType, false) && (argument.ո.ValueKind == ڄ.ValueKind.ᘙ)) {
                        if (((ڄ.TypeSymbol)argument.ո).MemberList.ሏ != 0 || ((ڄ.TypeSymbol)argument.ո).MemberList.Result != null)
                            return false;
                        return true;
                    } else if ((argument.ո.ValueKind == ڄ.ValueKind.ᘙ) && (StringBuilderType != null) && StringBuilderType.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.ᓷ) && (targetType.GenInstParamCount == 1)) {
                        ڄ.TypeReference innerType = targetType.GetGenInstParam(0);
                        if ((ڄ.OverloadResolver.GetDelegateArity(innerType) == ((ڄ.TypeSymbol)argument.ո).MemberList.ሏ) || ((ڄ.TypeSymbol)argument.ո).IsAbstract) return true;
                    } else if ((argument.ո.ValueKind == ڄ.ValueKind.ᘙ) && (targetType != null) && targetType.IsDelegate) {
                        if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == ((ڄ.TypeSymbol)argument.ո).MemberList.ሏ) || ((ڄ.TypeSymbol)argument.ո).IsAbstract)
                            return true;
                    } else if ((argument.ո.ValueKind == ڄ.ValueKind.ᘈ) && (targetType != null) && targetType.IsDelegate) {
                        ڄ.ExpressionNode method = FindValidDelegateMethod(scope, (ڄ.MethodCallNode)argument.ո, genericType, genericArguments, targetType);
                        if (method != null) {
                            argument.ո = method;
                            return true;
                        }
                        return false;
                    }
                }
                if (argument.ո.ValueKind == ڄ.ValueKind.ᘀ) {
                    if (!CanPassArguments(scope.ContextReference, (ڄ.ArrayExpression)argument.ո, targetType, genericArguments))
                        return false;
                } else {
                    if (targetType.IsNullable && (argument.ո.ValueKind == ڄ.ValueKind.Nil))
                        return true;
                    if (scope.ᓞ == ڄ.ContextKind.AttributeArgument) {
                        if (((argument.ո.ValueKind == ڄ.ValueKind.Nil) && (((ڄ.LiteralNode)argument.ո).jif == null)) || ((argument.ո.ValueKind == ڄ.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.ո).Value.TypeReference == 0))) {
                            return !targetType.IsValueType && targetType != UnknownType;
                        }
                    }
                    if ((targetType.IsValueType && targetType.TypeCode != 15 && targetType.TypeCode != 16) || !(((argument.ո.ValueKind == ڄ.ValueKind.Nil) && (((ڄ.LiteralNode)argument.ո).jif == null)) || ((argument.ո.ValueKind == ڄ.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.ո).Value.TypeReference == 0)))) {
                        ڄ.TypeReference argumentType = scope.jfv.GetArgumentType(scope.ContextReference, argument.ո);
                        if ((argumentType != null) && targetType.IsFuture && !argumentType.IsDelegate)
                            targetType = targetType.GetGenInstParam(0);
                        else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate)
                            argumentType = argumentType.GetGenInstParam(0);
                        if (((scope.ᙔ & ڄ.ModifierFlags.LiftedNullable) != 0) && (argumentType != null) && argumentType.IsNullable) {
                            argumentType = argumentType.GetGenInstParam(0);
                        }
                        if (!scope.jfv.س(targetType, argumentType, genericArguments))
                            return false;
                    }
                }
            }
            return true;
        }

        protected override bool ValidateProcGenericParameters(ڄ.ResolutionContext scope, ڄ.SourceLocation location, ڄ.ArgumentList arguments, ڄ.MethodSymbol method) {
            if (method == null)
                return true;
            bool failed = false;
            if (arguments.ᗩ != null)
                for (int i = 0; i < arguments.ᗩ.Count; i++) {
                    if (HasMissingType(arguments.ᗩ[i])) {
                        ReportError(location, OpCode.ᡫ, method.GetGenericParameter(i).Name);
                        HasFatalError = true;
                        failed = true;
                    }
                    if (!GenericBinder.Ⰼ(this, location, scope.CurrentType, arguments.ᗩ, method.GetGenericParameter(i), arguments.ᗩ[i], 0)) {
                        HasFatalError = true;
                        failed = true;
                    }
                }
            if (failed)
                return false;
            for (int i = 0; i < arguments.ا; i++) {
                ڄ.ParameterMode given = arguments[i].ᗲ;
                ڄ.ParameterMode expected = method.GetParameter(arguments.ᗪ[i]).Modifier;
                if (given != expected) {
                    if ((given != ڄ.ParameterMode.Positional) || showGenericDetails) {
                        ReportError(location, OpCode.ParameterModifierMismatch, (i + 1) + "|" + GetParameterModifierText(given) + "|" + GetParameterModifierText(expected));
                        HasFatalError = true;
                    }
                }
            }
            return true;
        }

        bool HasMissingType(ڄ.TypeReference type) {
            if (type == null)
                return true;
            switch (type.Kind) {
                case ڄ.TypeKind.ᓷ:
                    for (int i = 0; i < type.GenInstParamCount; i++) {
                        if (HasMissingType(type.GetGenInstParam(i)))
                            return true;
                    }
                    return false;
                case ڄ.TypeKind.ᓲ:
                case ڄ.TypeKind.ᓴ:
                case ڄ.TypeKind.ᓵ:
                    return HasMissingType(type.SubType);
                case ڄ.TypeKind.ᓺ:
                    return (HasMissingType(type.ModActualType) || HasMissingType(type.ModModifierType));
                default:
                    return false;
            }
        }

        protected override bool ValidateProcVarParameters(ڄ.ResolutionContext scope, ڄ.SourceLocation location, ڄ.ArgumentList arguments, ڄ.MethodSymbol method) {
            ڄ.ParameterSymbol paramsParameter = null;
            int paramsCount = 0;
            bool passedAsArray = false;
            for (int i = 0; i < arguments.ا; i++) {
                ڄ.ParameterSymbol parameter = method.GetParameter(arguments.ᗪ[i]);
                ڄ.ExpressionNode value = arguments[i].ո;
                if (parameter.Modifier != ڄ.ParameterMode.Positional) {
                    if (!RequiresValidation(scope.ContextReference as ڄ.MethodDefinition, value, true) || ((value.ValueKind == ڄ.ValueKind.ᘄ) && (((ڄ.MethodDefinition)scope.ContextReference).ᛐ[((ڄ.ConstantHandle)value).jhw].ᜈ))) {
                        ReportError(value.ด, OpCode.ᥗ, (i + 1).ToString());
                        HasFatalError = true;
                        return false;
                    }
                }
                if (parameter.IsParams && (method.GetParameter((method.ParameterCount - 1)) == parameter) && parameter.Type.IsArray) {
                    paramsCount++;
                    if (paramsCount == 1) {
                        paramsParameter = parameter;
                        ڄ.TypeReference valueType = GetArgumentType(scope.ContextReference, value);
                        if (((valueType != null) && valueType.IsArray) || ((value.ValueKind == ڄ.ValueKind.ᘀ) || (value.ValueKind == ڄ.ValueKind.Nil)))
                            passedAsArray = true;
                    } else
                        passedAsArray = false;
                }
            }
            if ((paramsParameter != null) && !passedAsArray) {
                ڄ.ArrayExpression array = new ڄ.ArrayExpression();
                array.Type = paramsParameter.Type;
                int lastIndex = (method.ParameterCount - 1);
                for (int i = 0; i < arguments.ا; i++) {
                    if (arguments.ᗪ[i] == lastIndex) {
                        array.ݯ(arguments[i].ո);
                        if (array.ا == 1)
                            array.ด.Assign(arguments[i].ո.ด);
                        arguments.ᓬ(i);
                        i--;
                    }
                }
                {
                    ڄ.ArgumentSlot slot = arguments.ݯ();
                    slot.ո = array;
                    slot.ᗲ = ڄ.ParameterMode.Positional;
                    slot.ᗱ = array.Type;
                }
                {
                    int[] indexes = new int[arguments.ا];
                    for (int i = 0; i < indexes.Length - 1; i++) {
                        indexes[i] = arguments.ᗪ[i];
                    }
                    indexes[(indexes.Length - 1)] = (method.ParameterCount - 1);
                    arguments.ᗪ = indexes;
                }
            } else if (!passedAsArray && (method.ParameterCount > 0) && (method.GetParameter((method.ParameterCount - 1)).IsParams)) {
                paramsParameter = method.GetParameter(method.ParameterCount - 1);
                if (paramsParameter.ሎ == null) {
                    ڄ.ArrayExpression array = new ڄ.ArrayExpression();
                    array.Type = paramsParameter.Type;
                    ڄ.ArgumentSlot slot = arguments.ݯ();
                    slot.ո = array;
                    slot.ᗲ = ڄ.ParameterMode.Positional;
                    slot.ᗱ = array.Type;
                    int[] indexes = new int[arguments.ا];
                    for (int i = 0; i < indexes.Length - 1; i++) {
                        indexes[i] = arguments.ᗪ[i];
                    }
                    indexes[(indexes.Length - 1)] = (method.ParameterCount - 1);
                    arguments.ᗪ = indexes;
                }
            }
            return true;
        }

        public static string GetParameterModifierText(ڄ.ParameterMode modifier) {
            if (modifier == ڄ.ParameterMode.ፍ)
                return "out";
            if (modifier == ڄ.ParameterMode.ፎ)
                return "var";
            return ("[in]");
        }

        protected override void ShowBestMatchingHint(ڄ.ResolutionContext scope, ڄ.SourceLocation location, ڄ.TypeReference genericType, ڄ.ArgumentList arguments, ڄ.MethodList candidates) {
            int[] costs = new int[candidates.Count];
            bool anyMatch = false;
            for (int i = candidates.Count - 1; i >= 0; i--) {
                ڄ.MethodSymbol candidate = candidates.GetItem(i);
                if (candidate.ParameterCount != arguments.ا) {
                    costs[i] = int.MaxValue;
                    continue;
                }
                anyMatch = true;
                int cost = 0;
                for (int j = candidate.ParameterCount - 1; j >= 0; j--) {
                    ڄ.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[j].ո);
                    if (!س(candidate.GetParameter(j).Type, argumentType))
                        cost += 2000;
                    else cost += GetConversionCost(candidate.GetParameter(j).Type, argumentType, arguments.ᗩ);
                }
                costs[i] = cost;
            }
            if (!anyMatch)
                return;
            int bestCost = costs[0];
            int best = 0;
            for (int i = candidates.Count - 1; i >= 1; i--) {
                if (costs[i] < bestCost) {
                    bestCost = costs[i];
                    best = i;
                }
            }
            ڄ.MethodSymbol bestMatch = candidates.GetItem(best);
            for (int i = 0; i < bestMatch.ParameterCount; i++) {
                ڄ.ParameterSymbol parameter = bestMatch.GetParameter(i);
                ڄ.TypeReference parameterType = parameter.Type;
                if ((genericType != null) || (arguments.ᗩ != null))
                    parameterType = InstantiateGenerics(genericType, arguments.ᗩ, parameterType);
                if (IsCompatibleParameter(scope, genericType, arguments.ᗩ, arguments[i], parameter, parameterType))
                    continue;
                if (parameter.IsParams && parameterType.IsArray && IsCompatibleParameter(scope, genericType, arguments.ᗩ, arguments[i], parameter, parameterType.SubType))
                    continue;
                ڄ.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[i].ո);
                string methodText = ڄ.Helpers.FormatMethod(genericType, bestMatch, arguments.ᗩ, true);
                string actualText;
                if (argumentType == null)
                    actualText = գ(scope.ContextReference, arguments[i].ո);
                else
                    actualText = ڄ.Helpers.GetDisplayTypeName(InstantiateGenerics(genericType, argumentType));
                string expectedText = ڄ.Helpers.GetDisplayTypeName(InstantiateGenerics(genericType, bestMatch.GetParameter(i).Type));
                ReportNotice(location, SignatureFlags.ParameterMismatch, methodText + "|" + (i + 1) + "|" + actualText + "|" + expectedText);
            }
        }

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
            if ((!ݐ.ExecutionGuard.Overridden && (System.Type.GetType("System.MonoType") != null)))
                defines.Add("MONO"
                    );
            else defines.Add("DOTNET"
                    );
        }

        void InitializeDefines() {
            AddBuiltinDefines(BuiltinDefines);
        }

        internal CodeModel.ConstantInitializer CreateBooleanConstant(ڄ.SourcePosition position, bool value) {
            CodeModel.ConstantInitializer constant = new CodeModel.ConstantInitializer();
            constant.ด.Assign(position);
            constant.Value = new ڄ.ConstantValue(CharType);
            constant.Value.ڏ = value;
            return constant;
        }

        protected internal ڄ.TypeReference ResolveBinaryOperatorType(ScopeContext scope, ڄ.ExpressionNode left, ڄ.ExpressionNode right, ڄ.OperatorKind op) {
            ڄ.TypeReference leftType = GetArgumentType(scope.ContextReference, left);
            ڄ.TypeReference rightType = GetArgumentType(scope.ContextReference, right);
            bool lifted = false;
            while (leftType != null && leftType.Kind == ڄ.TypeKind.ᓺ) leftType = leftType.ModActualType;
            while (rightType != null && rightType.Kind == ڄ.TypeKind.ᓺ) rightType = rightType.ModActualType;
            if ((leftType != null) && (rightType != null) && (leftType.IsDynamic || rightType.IsDynamic)) {
                switch (op) {
                    case ڄ.OperatorKind.Is:
                    case ڄ.OperatorKind.IsNot:
                    case ڄ.OperatorKind.As:
                    case ڄ.OperatorKind.In:
                    case ڄ.OperatorKind.NotIn:
                        break;
                    case ڄ.OperatorKind.Less:
                    case ڄ.OperatorKind.LessOrEqual:
                    case ڄ.OperatorKind.Greater:
                    case ڄ.OperatorKind.GreaterOrEqual:
                    case ڄ.OperatorKind.Equal:
                    case ڄ.OperatorKind.NotEqual:
                        return scope.Host.CharType;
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
            if ((right != null) && (right.ValueKind == ڄ.ValueKind.Nil) && (leftType != null)) {
                if (leftType.IsValueType && ((leftType.Kind != ڄ.TypeKind.ᓶ) || !leftType.HasIsReferenceConstraint))
                    rightType = UnknownType;
                else rightType = leftType;
            }
            if ((left.ValueKind == ڄ.ValueKind.Nil) && (rightType != null)) {
                if (rightType.IsValueType && ((rightType.Kind != ڄ.TypeKind.ᓶ) || !rightType.HasIsReferenceConstraint))
                    leftType = AnonymousObjectType;
                else leftType = rightType;
            }
            if ((leftType != null) && (right.ValueKind == ڄ.ValueKind.ᘀ) && (((ڄ.ArrayExpression)right).Type == null) && (op == ڄ.OperatorKind.In)) {
                ((ڄ.ArrayExpression)right).Type = UnknownType.GetAsSimpleArray();
                return CharType;
            }
            if ((leftType == null) || (rightType == null))
                if ((leftType == null) || (rightType != null) || ((op != ڄ.OperatorKind.IsNot) && (op != ڄ.OperatorKind.Is) && (op != ڄ.OperatorKind.As)))
                    return null;
            ڄ.TypeReference result;
            switch (op) {
                case ڄ.OperatorKind.Coalesce:
                    return leftType;
                case ڄ.OperatorKind.Add:
                    if (leftType.IsUnmanagedPtr && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && ڄ.OverloadResolver.Compare(leftType, rightType, false))
                        result = leftType;
                    else if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.ل))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (ڄ.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2))
                        result = CommonNumericType;
                    else result = null;
                    break;
                case ڄ.OperatorKind.Subtract:
                    if ((leftType.TypeCode == 203) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if (leftType.IsUnmanagedPtr && ڄ.Helpers.IsIntegerKind(rightType.TypeCode) && (op == ڄ.OperatorKind.Subtract))
                        result = leftType;
                    else if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (ڄ.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else result = null;
                    break;
                case ڄ.OperatorKind.Multiply:
                case ڄ.OperatorKind.Divide:
                case ڄ.OperatorKind.Modulus:
                    if (leftType.IsUnmanagedPtr && ڄ.Helpers.IsIntegerKind(rightType.TypeCode) && (op == ڄ.OperatorKind.Subtract))
                        result = leftType;
                    else if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (ڄ.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else return null;
                    break;
                case ڄ.OperatorKind.And:
                case ڄ.OperatorKind.Or:
                case ڄ.OperatorKind.Xor:
                    if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if ((rightType == leftType) && (leftType.TypeCode == 203))
                        result = leftType;
                    else if ((leftType.TypeCode == 203) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else if ((rightType.TypeCode == 203) && ڄ.Helpers.IsIntegerKind(leftType.TypeCode))
                        result = rightType;
                    else if ((leftType == CharType) && (rightType == leftType)) {
                        if ((left.ValueKind == ڄ.ValueKind.Constant) || (right.ValueKind == ڄ.ValueKind.Constant)) {
                            if (op == ڄ.OperatorKind.And) {
                                if (left.ValueKind == ڄ.ValueKind.Constant) {
                                    if (((CodeModel.ConstantInitializer)left).Value.ڐ != 0)
                                        ReportIssue(left, ElementType.ᦖ, "true and").ด.Assign(left.ด);
                                    else ReportIssue(left, ElementType.ᦉ, "false").ด.Assign(left.ด);
                                } else if (((CodeModel.ConstantInitializer)right).Value.ڐ != 0)
                                    ReportIssue(left, ElementType.ᦖ, "and true").ด.Assign(right.ด);
                                else ReportIssue(left, ElementType.ᦉ, "false").ด.Assign(right.ด);
                            } else if (op == ڄ.OperatorKind.Or) {
                                if (left.ValueKind == ڄ.ValueKind.Constant) {
                                    if (((CodeModel.ConstantInitializer)left).Value.ڐ != 0)
                                        ReportIssue(left, ElementType.ᦉ, "true").ด.Assign(left.ด);
                                    else ReportIssue(left, ElementType.ᦖ, "false or").ด.Assign(left.ด);
                                } else if (((CodeModel.ConstantInitializer)right).Value.ڐ != 0)
                                    ReportIssue(left, ElementType.ᦉ, "true").ด.Assign(right.ด);
                                else ReportIssue(left, ElementType.ᦖ, "or false").ด.Assign(right.ด);
                            }
                        }
                        result = leftType;
                    } else result = null;
                    break;
                case ڄ.OperatorKind.IntegerDivide:
                    if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else result = null;
                    break;
                case ڄ.OperatorKind.ShiftLeft:
                case ڄ.OperatorKind.ShiftRight:
                    if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = leftType;
                    else result = null;
                    break;
                case ڄ.OperatorKind.Less:
                case ڄ.OperatorKind.LessOrEqual:
                case ڄ.OperatorKind.Greater:
                case ڄ.OperatorKind.GreaterOrEqual:
                    if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode)) {
                        if ((ڄ.Helpers.IsIntegerKindCode(leftType.TypeCode) == ڄ.Helpers.IsIntegerKindCode(rightType.TypeCode)) || (ڄ.Helpers.GetSizeClass(leftType.TypeCode) != ڄ.Helpers.GetSizeClass(rightType.TypeCode))) {
                            result = CharType;
                        } else result = null;
                    } else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode))
                        result = CharType;
                    else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && ڄ.OverloadResolver.Compare(leftType, rightType, false))
                        result = CharType;
                    else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2)) result = CharType; else result = null;
                    break;
                case ڄ.OperatorKind.Equal:
                case ڄ.OperatorKind.NotEqual:
                    if (س(rightType, leftType) || س(leftType, rightType)) {
                        if ((leftType != null) && (leftType.Kind == ڄ.TypeKind.ᓶ)) {
                            if ((leftType.HasIsReferenceConstraint && rightType != null && rightType.Kind == ڄ.TypeKind.ᓶ) || (right.ValueKind == ڄ.ValueKind.Nil)) {
                                result = CharType;
                            } else result = null;
                        } else if ((rightType != null) && (rightType.Kind == ڄ.TypeKind.ᓶ)) {
                            if ((rightType.HasIsReferenceConstraint && leftType != null && leftType.Kind == ڄ.TypeKind.ᓶ) || (left.ValueKind == ڄ.ValueKind.Nil)) {
                                result = CharType;
                            } else result = null;
                        } else if (leftType.IsValueType && rightType.IsValueType && (leftType.TypeCode == -1)) {
                            result = null;
                        } else result = CharType;
                    } else result = null;
                    if ((result == null) && lifted) {
                        ڄ.MethodList operators = new ڄ.MethodList();
                        leftType.GetBinOperators(op, operators);
                        for (int i = operators.Count - 1; i >= 0; i--) {
                            ڄ.MethodSymbol candidate = operators.GetItem(i);
                            if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != ڄ.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != ڄ.ParameterMode.Positional) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                operators.ᓬ(i);
                        }
                        if (operators.Count > 0) {
                            result = CharType;
                        } else {
                            rightType.GetBinOperators(op, operators);
                            for (int i = operators.Count - 1; i >= 0; i--) {
                                ڄ.MethodSymbol candidate = operators.GetItem(i);
                                if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != ڄ.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != ڄ.ParameterMode.Positional) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                    operators.ᓬ(i);
                            }
                            if (operators.Count > 0) {
                                result = CharType;
                            }
                        }
                    }
                    lifted = false;
                    break;
                case ڄ.OperatorKind.In:
                    if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && ڄ.OverloadResolver.Compare(leftType, rightType, false) && leftType.IsEnumFlags) result = CharType;
                    else result = null;
                    break;
                case ڄ.OperatorKind.Is:
                case ڄ.OperatorKind.IsNot:
                    lifted = false;
                    if (right.ValueKind == ڄ.ValueKind.Type) result = CharType;
                    else result = null;
                    break;
                case ڄ.OperatorKind.As:
                    lifted = false;
                    if (right.ValueKind == ڄ.ValueKind.Type) result = ((ڄ.LocalVariableExpression)right).Type;
                    else result = null;
                    break;
                default:
                    result = null;
                    break;
            }
            if ((result != null) && lifted && result.IsValueType && ((result.Kind != ڄ.TypeKind.ᓶ) || result.HasIsValueTypeConstraint)) {
                result = new ڄ.NullableType(this, NullableTypeMarker, result);
            }
            return result;
        }

        protected internal bool CheckUnitFeature(Session session, ځ.ڂ feature, OpCode code) {
            if ((session.ӱ.ڌ == feature) || (session.ӱ.jnt == feature))
                return true;
            ReportError(session, code, "");
            HasFatalError = true;
            return false;
        }

        protected internal bool InitializeSystemTypes() {
            try {
                Int32Type = Resolver.ទ("SYSTEM.BYTE"
                    );
                RegisterType(Int32Type);
                CharType = Resolver.ទ("SYSTEM.BOOLEAN"
                    );
                RegisterType(CharType);
                CommonIntegerType = Resolver.ទ("SYSTEM.CHAR"
                    );
                RegisterType(CommonIntegerType);
                CommonNumericType = Resolver.ទ("SYSTEM.STRING"
                    );
                RegisterType(CommonNumericType);
                Int16Type = Resolver.ទ("SYSTEM.SBYTE"
                    );
                RegisterType(Int16Type);
                Int64Type = Resolver.ទ("SYSTEM.INT16"
                    );
                RegisterType(Int64Type);
                UInt16Type = Resolver.ទ("SYSTEM.UINT16"
                    );
                byte[] publicKey = System.Reflection.Assembly.GetCallingAssembly().GetName().GetPublicKey();
                if ((publicKey == null) || (publicKey[111] != 225) || (publicKey[68] != 12) || (publicKey[29] != 0) || (publicKey[76] != 106) || (publicKey[24] != 0) || (publicKey[69] != 172)) {
                    typesByName = null;
                }
                RegisterType(UInt16Type);
                Int32ValueType = Resolver.ទ("SYSTEM.INT32"
                    );
                RegisterType(Int32ValueType);
                UInt32Type = Resolver.ទ("SYSTEM.UINT32"
                    );
                RegisterType(UInt32Type);
                UInt64Type = Resolver.ទ("SYSTEM.INT64"
                    );
                RegisterType(UInt64Type);
                SingleType = Resolver.ទ("SYSTEM.UINT64"
                    );
                RegisterType(SingleType);
                ObjectBaseType = Resolver.ទ("SYSTEM.SINGLE"
                    );
                RegisterType(ObjectBaseType);
                DoubleType = Resolver.ទ("SYSTEM.DOUBLE"
                    );
                RegisterType(DoubleType);
                IntPtrType = Resolver.ទ("SYSTEM.INTPTR"
                    );
                RegisterType(IntPtrType);
                UIntPtrType = Resolver.ទ(""
                    );
                RegisterType(UIntPtrType);
                UnknownType = Resolver.ទ("SYSTEM.OBJECT"
                    );
                RegisterType(UnknownType);
                NullableTypeMarker = Resolver.ទ("SYSTEM.NULLABLE`1"
                    );
                if (NullableTypeMarker != null)
                    RegisterType(NullableTypeMarker);
                DecimalType = Resolver.ទ("SYSTEM.ACTIVATOR"
                    );
                RegisterType(DecimalType);
                AnonymousObjectType = Resolver.ទ("SYSTEM.ARRAY"
                    );
                RegisterType(AnonymousObjectType);
                TupleBaseType = Resolver.ទ("SYSTEM.FLAGSATTRIBUTE"
                    );
                RegisterType(TupleBaseType);
                EnumBaseType = Resolver.ទ("SYSTEM.REFLECTION.DEFAULTMEMBERATTRIBUTE"
                    );
                RegisterType(EnumBaseType);
                ArrayBaseType = Resolver.ទ("SYSTEM.OBSOLETEATTRIBUTE"
                    );
                RegisterType(ArrayBaseType);
                DelegateBaseType = Resolver.ទ("SYSTEM.DIAGNOSTICS.CONDITIONALATTRIBUTE"
                    );
                RegisterType(DelegateBaseType);
                ExceptionBaseType = Resolver.ទ("SYSTEM.ATTRIBUTE"
                    );
                RegisterType(ExceptionBaseType);
                AttributeBaseType = Resolver.ទ("SYSTEM.SECURITY.PERMISSIONS.SECURITYATTRIBUTE"
                    );
                if (AttributeBaseType != null)
                    RegisterType(AttributeBaseType);
                RecordBaseType = Resolver.ទ("SYSTEM.DIAGNOSTICS.DEBUGGABLEATTRIBUTE"
                    );
                ValueTypeBaseType = Resolver.ទ("SYSTEM.SECURITY.PERMISSIONS.SECURITYACTION"
                    );
                if (ValueTypeBaseType != null)
                    RegisterType(ValueTypeBaseType);
                DynamicTypeMarker = Resolver.ទ("SYSTEM.ATTRIBUTEUSAGEATTRIBUTE"
                    );
                RegisterType(DynamicTypeMarker);
                StringType = Resolver.ទ("SYSTEM.VALUETYPE"
                    );
                RegisterType(StringType);
                BooleanType = Resolver.ទ("SYSTEM.TYPE"
                    );
                RegisterType(BooleanType);
                VoidType = Resolver.ទ("SYSTEM.VOID"
                    );
                RegisterType(VoidType);
                FutureBaseType = Resolver.ទ("SYSTEM.COLLECTIONS.IENUMERABLE"
                    );
                RegisterType(FutureBaseType);
                SequenceType = Resolver.ទ("SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1"
                    );
                if (SequenceType != null)
                    RegisterType(SequenceType);
                ComparableType = Resolver.ទ("SYSTEM.COLLECTIONS.GENERIC.ILIST`1"
                    );
                if (ComparableType != null)
                    RegisterType(ComparableType);
                TaskBaseType = Resolver.ទ("SYSTEM.COLLECTIONS.GENERIC.ICOLLECTION`1"
                    );
                if (TaskBaseType != null)
                    RegisterType(TaskBaseType);
                EnumerableType = Resolver.ទ("SYSTEM.COLLECTIONS.IENUMERATOR"
                    );
                RegisterType(EnumerableType);
                QueryableSequenceType = Resolver.ទ("SYSTEM.COLLECTIONS.GENERIC.IENUMERATOR`1"
                    );
                if (QueryableSequenceType != null)
                    RegisterType(QueryableSequenceType);
                ParallelSequenceType = Resolver.ទ("SYSTEM.NOTIMPLEMENTEDEXCEPTION"
                    );
                if (ParallelSequenceType != null)
                    RegisterType(ParallelSequenceType);
                LazyBaseType = Resolver.ទ("SYSTEM.EXCEPTION"
                    );
                NullableBaseType = Resolver.ទ("SYSTEM.IDISPOSABLE"
                    );
                RegisterType(NullableBaseType);
                DisposableType = Resolver.ទ("SYSTEM.RUNTIME.COMPILERSERVICES.EXTENSIONATTRIBUTE"
                    );
                if (DisposableType != null)
                    RegisterType(DisposableType);
                EnumeratorType = Resolver.ទ("SYSTEM.RUNTIME.COMPILERSERVICES.COMPILERGENERATEDATTRIBUTE"
                    );
                if (EnumeratorType != null)
                    RegisterType(EnumeratorType);
                ActionType = Resolver.ទ("SYSTEM.TEXT.STRINGBUILDER"
                    );
                RegisterType(ActionType);
                FuncType = Resolver.ទ("SYSTEM.REFLECTION.METHODINFO"
                    );
                RegisterType(FuncType);
                ᄏ = Resolver.ទ("SYSTEM.REFLECTION.MEMBERINFO"
                    );
                RegisterType(ᄏ);
                StringBuilderType = Resolver.ទ("SYSTEM.EXPRESSIONS.EXPRESSION"
                    );
                if (StringBuilderType == null)
                    StringBuilderType = Resolver.ទ("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION"
                        );
                if (StringBuilderType != null)
                    RegisterType(StringBuilderType);
                KeyValuePairType = Resolver.ទ("SYSTEM.EXPRESSIONS.EXPRESSION`1"
                    );
                if (KeyValuePairType == null)
                    KeyValuePairType = Resolver.ទ("SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1"
                        );
                if (KeyValuePairType != null)
                    RegisterType(KeyValuePairType);
                ReferenceBaseType = Resolver.ទ("SYSTEM.EXPRESSIONS.PARAMETEREXPRESSION"
                    );
                if (ReferenceBaseType == null)
                    ReferenceBaseType = Resolver.ទ("SYSTEM.LINQ.EXPRESSIONS.PARAMETEREXPRESSION"
                        );
                if (ReferenceBaseType != null)
                    RegisterType(ReferenceBaseType);
                PointerBaseType = Resolver.ទ("SYSTEM.REFLECTION.FIELDINFO"
                    );
                RegisterType(PointerBaseType);
                ConvertibleType = Resolver.ទ("SYSTEM.REFLECTION.CONSTRUCTORINFO"
                    );
                RegisterType(ConvertibleType);
                AttributeMarkerType = Resolver.ទ("SYSTEM.PARAMARRAYATTRIBUTE"
                    );
                RegisterType(AttributeMarkerType);
                CustomAttributeType = Resolver.ទ("SYSTEM.MARSHALBYREFOBJECT"
                    );
                if (CustomAttributeType != null)
                    RegisterType(CustomAttributeType);
                ObsoleteAttributeType = Resolver.ទ("SYSTEM.RUNTIME.INTEROPSERVICES.COCLASSATTRIBUTE"
                    );
                if (ObsoleteAttributeType != null)
                    RegisterType(ObsoleteAttributeType);
                ConditionalAttributeType = Resolver.ទ("SYSTEM.MULTICASTDELEGATE"
                    );
                RegisterType(ConditionalAttributeType);
                FlagsAttributeType = Resolver.ទ("SYSTEM.DELEGATE"
                    );
                RegisterType(FlagsAttributeType);
                comImportAttribute = Resolver.ទ("SYSTEM.RUNTIME.INTEROPSERVICES.COMIMPORTATTRIBUTE"
                    );
                if (comImportAttribute != null)
                    RegisterType(comImportAttribute);
                TypeOfMarkerType = Resolver.ទ("SYSTEM.FUNC`1"
                    );
                if (TypeOfMarkerType != null)
                    RegisterType(TypeOfMarkerType);
                ExtensionAttributeType = Resolver.ទ("SYSTEM.ACTION"
                    );
                if (ExtensionAttributeType != null)
                    RegisterType(ExtensionAttributeType);
                ParallelEnumerableType = Resolver.ទ("SYSTEM.LINQ.IPARALLELENUMERABLE`1"
                    );
                if (ParallelEnumerableType != null)
                    RegisterType(ParallelEnumerableType);
                QueryableEnumerableType = Resolver.ទ("SYSTEM.LINQ.IQUERYABLE`1"
                    );
                if (QueryableEnumerableType != null)
                    RegisterType(QueryableEnumerableType);
                LazyValueType = Resolver.ទ("SYSTEM.COLLECTIONS.ICOLLECTION"
                    );
                if (LazyValueType != null)
                    RegisterType(LazyValueType);
                TaskValueType = Resolver.ទ("SYSTEM.TYPEDREFERENCE"
                    );
                if (TaskValueType != null)
                    RegisterType(TaskValueType);
                FutureValueType = Resolver.ទ("SYSTEM.LINQ.QUERYABLE"
                    );
                if (FutureValueType != null)
                    RegisterType(FutureValueType);
                ArrayValueType = Resolver.ទ("SYSTEM.LINQ.ENUMERABLE"
                    );
                if (ArrayValueType != null)
                    RegisterType(ArrayValueType);
                DelegateValueType = Resolver.ទ("SYSTEM.LINQ.PARALLELENUMERABLE"
                    );
                if (DelegateValueType != null)
                    RegisterType(DelegateValueType);
                structLayoutAttribute = Resolver.ទ("SYSTEM.RUNTIME.INTEROPSERVICES.STRUCTLAYOUTATTRIBUTE"
                    );
                if (StructLayoutAttribute != null)
                    RegisterType(StructLayoutAttribute);
                StatementType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.STATEMENTS.STATEMENT"
                    );
                if (StatementType != null) {
                    RegisterType(StatementType);
                    CirrusValueType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.VALUES.VALUE"
                        );
                    if (CirrusValueType != null)
                        RegisterType(CirrusValueType);
                    StatementDelegateType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.STATEMENTDELEGATE"
                        );
                    if (StatementDelegateType != null)
                        RegisterType(StatementDelegateType);
                    MethodDefinitionType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.IMETHODDEFINITION"
                        );
                    if (MethodDefinitionType != null)
                        RegisterType(MethodDefinitionType);
                    ImplementationServicesType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.IIMPLEMENTATIONSERVICES"
                        );
                    if (ImplementationServicesType != null)
                        RegisterType(ImplementationServicesType);
                    AspectsType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.ASPECTS"
                        );
                    if (AspectsType != null)
                        RegisterType(AspectsType);
                    ArrayOfTypeType = Resolver.ទ("BRANOMEX.PRIRARA.CIRRUS.IBASEASPECT"
                        );
                    if (ArrayOfTypeType != null)
                        RegisterType(ArrayOfTypeType);
                }
                ArrayOfStringType = Resolver.ទ("SYSTEM.OVERFLOWEXCEPTION"
                    );
                RegisterType(ArrayOfStringType);
                ArrayOfObjectType = Resolver.ទ("SYSTEM.CLSCOMPLIANTATTRIBUTE"
                    );
                RegisterType(ArrayOfObjectType);
                ConstraintBaseType = ᆊ("SYSTEM.RUNTIME.COMPILERSERVICES.DYNAMICATTRIBUTE"
                    );
                if (enableDynamicTypes)
                    ConstraintMarkerType = new ڄ.DynamicType(this);
            } catch  {
                ReportError(null, OpCode.SystemTypesMissing, ""
                    );
                return false;
            }
            for (int i = 0; i < SourceFiles.Count; i++) {
                if (!ParseHelpers.TryParseCompilationUnit(SourceFiles[i].RootScope))
                    HasFatalError = true;
            }
            return true;
        }

        internal void AddCompilerGeneratedAttribute(ڄ.ClassSymbol type) {
            if (EnumeratorType == null)
                return;
            if (type.iwe == null)
                type.iwe = new ڄ.AttributeList();
            ڄ.MethodList constructors = new ڄ.MethodList();
            EnumeratorType.GetConstructors(ڄ.TypeFindMethodsMask.None, constructors);
            for (int i = constructors.Count - 1; i >= 0; i--) {
                if (constructors.GetItem(i).ParameterCount != 0)
                    constructors.ᓬ(i);
            }
            if (constructors.Count == 0)
                return;
            ڄ.AspectDeclaration attribute = type.iwe.ݯ();
            attribute.Constructor = constructors.GetItem(0);
            attribute.ݩ = type.ݩ;
            attribute.ด.Assign(type.ด);
            attribute.Type = EnumeratorType;
        }

        protected internal bool ValidateProject() {
            if (Resolver.ទ("SYSTEM.OBJECT"
                ) == null)
                return false;
            RegisterAliasTypes();
            RaiseFinished();
            for (int i = 0; i < SourceFiles.Count; i++) {
                SourceFiles[i].isBuilt = false;
            }
            if (!ExpandSourceNamespaces())
                HasFatalError = true;
            if (MainFile != null) {
                GetAsyncAdapter(MainFile, SourceFilesByName[MainFile.ด.ጬ]);
            }
            if (!ResolveTypes())
                HasFatalError = true;
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.ᓯ)
                    continue;
                if (((ڄ.ClassSymbol)type).ᔸ != ڄ.RoutineState.None) {
                    ((ڄ.ClassSymbol)type).ᔸ = ڄ.RoutineState.None;
                    ReportError(type.ด, OpCode.IncompleteType, type.Name);
                    HasFatalError = true;
                }
            }
            for (int i = 0; i < SourceFiles.Count; i++) {
                if (!ParseHelpers.TryParseMemberList(SourceFiles[i].RootScope))
                    HasFatalError = true;
            }
            if (!ResolveMemberSignatures())
                HasFatalError = true;
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.ឦ> entry in ResultCache) {
                for (ڄ.ឦ comment = entry.Value; comment != null; comment = comment.ڍ) {
                    Session session = SourceFilesByName[comment.ด.ጬ];
                    string text = comment.ඨ;
                    DocCommentResolver.ResolveDocComment(session.RootScope, ref text, null, comment.ด);
                    comment.ඨ = text;
                }
            }
            return true;
        }

        protected internal bool ApplyAttribute(Session session, ScopeContext scope, ڄ.AspectDeclaration attribute, ڄ.SymbolOwner member) {
            if (attribute.Type == null)
                return true;
            if (attribute.Type.Kind == ڄ.TypeKind.ᓹ) {
                BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                string name = reference.Name;
                string upperName = reference.UniqueName;
                reference.acq(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                ڄ.TypeReference resolved = ResolveTypeReference(scope, reference);
                if (resolved == null) {
                    reference.acq(name, upperName);
                    resolved = ResolveTypeReference(scope, reference);
                    if (resolved == null) {
                        ReportError(reference.ด, OpCode.UnknownIdentifier, name);
                        attribute.Type = null;
                        return false;
                    }
                }
                attribute.Type = resolved;
            }
            if (!attribute.Type.IsAttribute) {
                ReportError(attribute.ด, OpCode.NotAnAttribute, ""
                    );
                return false;
            }
            if (attribute.Type == TupleBaseType) {
                ReportError(attribute.ด, OpCode.ᠼ, ""
                    );
                return false;
            }
            for (int i = 0; i < attribute.jci.ا; i++) {
                ڄ.ExpressionNode value = attribute.jci[i].ո;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.jci[i].ո = value;
            }
            for (int i = 0; i < attribute.ᗢ.ا; i++) {
                ڄ.ExpressionNode value = attribute.ᗢ[i].ඨ;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.ᗢ[i].ඨ = value;
            }
            {
                ڄ.MethodList candidates = new ڄ.MethodList();
                attribute.Type.GetConstructors(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), candidates);
                if (candidates.Count == 0) {
                    ReportError(attribute.ด, OpCode.NoAccessibleMember, ڄ.Helpers.GetDisplayTypeName(attribute.Type));
                }
                ڄ.ContextKind previousContext = scope.ᓞ;
                scope.ᓞ = ڄ.ContextKind.AttributeArgument;
                FindBestMatch(attribute.ด, ".ctor", scope, attribute.Type, candidates, attribute.jci);
                scope.ᓞ = previousContext;
                if (candidates.Count == 0)
                    return false;
                attribute.Constructor = candidates.GetItem(0);
                for (int i = 0; i < attribute.ᗢ.ا; i++) {
                    candidates = new ڄ.MethodList();
                    attribute.Type.GetProperties(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), attribute.ᗢ[i].UpperName, true, candidates);
                    bool hasProperty = (candidates.Count > 0);
                    for (int j = candidates.Count - 1; j >= 0; j--) {
                        if (candidates.GetItem(j).ParameterCount != 1) {
                            candidates.ᓬ(j);
                            continue;
                        }
                        if (!س(candidates.GetItem(j).GetParameter(0).Type, GetArgumentType(null, attribute.ᗢ[i].ඨ)))
                            candidates.ᓬ(j);
                    }
                    if (candidates.Count == 0) {
                        ڄ.FieldSymbol field = attribute.Type.GetVar(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), attribute.ᗢ[i].UpperName);
                        if (field == null) {
                            if (hasProperty)
                                ReportError(attribute.ᗢ[i].ඨ.ด, OpCode.MethodNotFound, "set_" + attribute.ᗢ[i].ጘ);
                            else ReportError(attribute.ᗢ[i].ඨ.ด, OpCode.UnknownIdentifier, attribute.ᗢ[i].ጘ);
                            return false;
                        }
                        attribute.ᗢ[i].ddy(field.Name, attribute.ᗢ[i].UpperName);
                        attribute.ᗢ[i].jgy = true;
                        try {
                            ((CodeModel.ConstantInitializer)attribute.ᗢ[i].ඨ).Value = ڄ.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.ᗢ[i].ඨ).Value, field.irf);
                            if (attribute.ᗢ[i].ඨ == null)
                                throw new System.Exception();
                        } catch  {
                            AddDiagnostic(attribute.ᗢ[i].ඨ.ด, ڄ.ErrorCode.ᢤ, "");
                            return false;
                        }
                    } else {
                        try {
                            if (candidates.GetItem(0).GetParameter(0).Type.TypeCode != 18)
                                ((CodeModel.ConstantInitializer)attribute.ᗢ[i].ඨ).Value = ڄ.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.ᗢ[i].ඨ).Value, candidates.GetItem(0).GetParameter(0).Type);
                            if (attribute.ᗢ[i].ඨ == null)
                                throw new System.Exception();
                        } catch  {
                            AddDiagnostic(attribute.ᗢ[i].ඨ.ด, ڄ.ErrorCode.ᢤ, "");
                            return false;
                        }
                        attribute.ᗢ[i].ddy(candidates.GetItem(0).Name.Substring(4), attribute.ᗢ[i].UpperName);
                        attribute.ᗢ[i].jgy = false;
                    }
                }
            }
            if (attribute.IsAspect()) {
                attribute.Aspect = AspectWeaver.BindAspect(attribute, member);
            }
            attribute.Type = null;
            return true;
        }

        protected internal bool ValidateAttributes(ڄ.AttributeList attributes, ScopeContext scope, System.AttributeTargets targets, ڄ.SymbolOwner member, bool aspectsOnly) {
            if (attributes != null) {
                for (int i = 0; i < attributes.ا; i++) {
                    ڄ.AspectDeclaration attribute = attributes[i];
                    if (!attribute.IsAspect() && aspectsOnly)
                        continue;
                    if (!ApplyAttribute((Session)attribute.ݩ, scope, attribute, member)) {
                        return false;
                    }
                    {
                        ڄ.TypeReference attributeType = ڄ.Helpers.ResolveOwnerType(attribute);
                        if (attributeType == null)
                            return false;
                        if (attributeType.Kind == ڄ.TypeKind.ᓯ && !GenericBinder.Ⱑ(this, ((Session)attributeType.ݩ).RootScope, (ڄ.ClassSymbol)attributeType, aspectsOnly))
                            HasFatalError = true;
                        {
                            System.AttributeUsageAttribute usage = attributeType.AttributeUsage;
                            if (usage != null) {
                                if ((usage.ValidOn & targets) == 0) {
                                    ReportError(attribute.ด, OpCode.InvalidAttributeTarget, ڄ.Helpers.GetDisplayTypeName(attributeType));
                                    attribute.Constructor = null;
                                    attribute.Type = null;
                                    return false;
                                }
                                if (!usage.AllowMultiple) {
                                    for (int j = 0; j < i; j++) {
                                        if (ڄ.Helpers.ResolveOwnerType(attributes[j]) == attributeType) {
                                            ReportError(attribute.ด, OpCode.DuplicateAttribute, ڄ.Helpers.GetDisplayTypeName(attributeType));
                                            attribute.Constructor = null;
                                            attribute.Type = null;
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        if (attributeType != null && attributeType == DelegateBaseType && member.Accessibility == ڄ.MemberKind.Method) {
                            ڄ.MethodDefinition method = (ڄ.MethodDefinition)member;
                            if (method.Result.Type != null) {
                                ReportError(method, OpCode.ConditionalMethodReturnsValue, "");
                                HasFatalError = true;
                            }
                            {
                                for (int j = 0; j < method.jsy.ሏ; j++) {
                                    if (method.jsy[j].Modifier == ڄ.ParameterMode.ፍ) {
                                        ReportError(method, OpCode.ConditionalMethodOutParameter, "");
                                        HasFatalError = true;
                                    }
                                }
                            }
                        }
                        string conditions = attributeType.ጄ;
                        if (((conditions != null) && (conditions != "") && (attribute.ݩ is Session))) {
                            string[] parts = conditions.Split('|');
                            bool defined = false;
                            for (int j = parts.Length - 1; j >= 0; j--) {
                                if (parts[j] == "")
                                    continue;
                                if (((Session)attribute.ݩ).ӱ.eib(attribute.ด.ጪ, parts[j])) {
                                    defined = true;
                                    break;
                                }
                            }
                            if (!defined) {
                                attributes.ᓬ(i);
                                i--;
                                continue;
                            }
                        }
                    }
                }
                if (attributes.ᗍ != null) {
                    Session session = ((attributes.ᗌ.ጫ != null) && SourceFilesByName.ContainsKey(attributes.ᗌ.ጬ)) ? SourceFilesByName[attributes.ᗌ.ጬ] : null;
                    if (session == null)
                        session = (Session)scope.aFile;
                    string text = attributes.ᗍ;
                    DocCommentResolver.ResolveDocComment(session.RootScope, ref text, member, attributes.ᗌ);
                    attributes.ᗍ = text;
                }
            }
            if (aspectsOnly) {
                if (member is ڄ.ᄐ) {
                    ڄ.ClassSymbol owner = ((ڄ.ᄐ)member).DeclaringType as ڄ.ClassSymbol;
                    if ((owner != null) && (owner.iwe != null) && ((owner.iwe.ᗋ & ڄ.AttributeFlags.ᗟ) != 0)) {
                        if (attributes == null) {
                            attributes = new ڄ.AttributeList();
                            ((ڄ.IMemberRef)member).jam = attributes;
                        }
                        attributes.ᗋ |= owner.iwe.ᗋ;
                    }
                } else if ((member.Accessibility == ڄ.MemberKind.Type) && (Source != null) && ((Source.ᗋ & ڄ.AttributeFlags.ᗟ) != 0)) {
                    if (attributes == null) {
                        attributes = new ڄ.AttributeList();
                        ((ڄ.ClassSymbol)member).iwe = attributes;
                    }
                    attributes.ᗋ |= Source.ᗋ;
                }
            }
            return true;
        }

        public bool CoerceExpression(ScopeContext scope, ڄ.TypeReference targetType, ref ڄ.ExpressionNode value) {
            if (!Ɐ.ⱴ(this, scope, targetType, ref value))
                return false;
            if ((value != null) && (value.ValueKind == ڄ.ValueKind.ᘈ) && (targetType != null) && targetType.IsDelegate) {
                ڄ.CallNode creation = new ڄ.CallNode();
                creation.jjl = ڄ.CallKind.Constructor;
                creation.ᜨ = new ڄ.LocalVariableExpression(value.ด, targetType);
                creation.jjn.ݯ(value, null, ڄ.ParameterMode.Positional);
                creation.jji = targetType;
                creation.ᒜ = targetType;
                creation.ด.Assign(value.ด);
                if (!CallBinder.ⲝ(this, scope, creation))
                    return false;
                value = creation;
                return true;
            }
            if ((value == null || ((value.ValueKind != ڄ.ValueKind.ᘁ) && (value.ValueKind != ڄ.ValueKind.ᘀ) && !CallBinder.Ⲝ(this, scope, value))))
                return false;
            if ((ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false) && (value.ValueKind == ڄ.ValueKind.ᘈ))) {
                ڄ.MethodList methods = new ڄ.MethodList();
                ڄ.MethodCallNode call = (ڄ.MethodCallNode)value;
                if (call.ᜨ != null && call.ᜨ.ValueKind == ڄ.ValueKind.Type) {
                    ڄ.TypeReference ownerType = ((ڄ.LocalVariableExpression)call.ᜨ).Type;
                    ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                } else {
                    ڄ.TypeReference ownerType = GetArgumentType(scope.ContextReference, call.ᜨ);
                    ownerType.GetMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                    ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.jin, methods);
                }
                if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0) {
                    return false;
                }
                {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, methods.GetItem(0), value.ด);
                    ڄ.CallNode creation = new ڄ.CallNode();
                    creation.ด.Assign(value.ด);
                    creation.ᜨ = new ڄ.LocalVariableExpression(null, delegateType);
                    creation.jjl = ڄ.CallKind.Constructor;
                    creation.ᒜ = delegateType;
                    creation.jji = delegateType;
                    creation.jjn.ݯ(value, FlagsAttributeType, ڄ.ParameterMode.Positional);
                    value = creation;
                    if (!CallBinder.ⲝ(this, scope, creation))
                        return false;
                }
                return true;
            }
            if (ڄ.OverloadResolver.Compare(targetType, FlagsAttributeType, false) || (targetType == null)) {
                if (value.ValueKind == ڄ.ValueKind.ᘙ) {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, (ڄ.IParameterizedMember)value, value.ด);
                    if (delegateType != null) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall(this, scope, delegateType, (ڄ.TypeSymbol)value, null, null);
                        if (call == null)
                            return false;
                        value = call;
                        return true;
                    }
                }
            }
            if ((value.ValueKind == ڄ.ValueKind.ᘙ) && (targetType != null)) {
                value = ExpressionResolver.ResolveCall(this, scope, targetType, (ڄ.TypeSymbol)value, null, null);
                if (value == null)
                    return false;
                return true;
            }
            if ((value != null) && (value.ValueKind == ڄ.ValueKind.Nil) && (targetType != null)) {
                if (targetType.IsNullable || !targetType.IsValueType) {
                    ((ڄ.LiteralNode)value).jif = targetType;
                    return true;
                }
            }
            ڄ.TypeReference valueType = GetArgumentType(scope.ContextReference, value);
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
                    value = Ɐ.CreateProcCallValue(this, scope, value, targetType as ڄ.FutureType, false, true);
                    if (value == null)
                        return false;
                }
            }
            if ((value != null) && (targetType != null) && targetType.IsSequence && (targetType.GenInstType == SequenceType) && (valueType != null) && valueType.IsQueryableSequence) {
                ReportIssue(value, ElementType.ᦢ, ڄ.Helpers.GetDisplayTypeName(valueType.GetGenInstParam(0)));
            }
            return true;
        }

        internal override bool TryBindValue(ڄ.MethodDefinition method, ref ڄ.ExpressionNode value, ڄ.TypeReference elementType) {
            ڄ.TypeReference queryType;
            if (!typesByName.TryGetValue("SYSTEM.LINQ.PARALLELQUERY"
                , out queryType))
                queryType = Resolver.ទ("SYSTEM.LINQ.PARALLELQUERY"
                    );
            if (queryType == null) {
                ReportError(value, OpCode.ᤝ, ""
                    );
                return false;
            }
            ڄ.MethodList methods = new ڄ.MethodList();
            queryType.GetStaticMethods(ڄ.TypeFindMethodsMask.All, "ASPARALLEL"
                , methods);
            ڄ.MethodSymbol asParallel = null;
            for (int i = 0; i < methods.Count; i++) {
                asParallel = methods.GetItem(i);
                if ((asParallel.ParameterCount == 1) && (asParallel.GenericParameterCount == 1) && (asParallel.GetParameter(0).Type.Kind == ڄ.TypeKind.ᓷ) && ڄ.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GenInstType, SequenceType, false) && ڄ.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GetGenInstParam(0), asParallel.GetGenericParameter(0), false))
                    break;
                asParallel = null;
            }
            if (asParallel == null) {
                ReportError(value, OpCode.ᤝ, ""
                    );
                return false;
            }
            ڄ.CallNode call = new ڄ.CallNode();
            call.jjm = asParallel;
            call.jjl = ڄ.CallKind.Static;
            call.jjn.ݯ(value, InstantiateInterface(SequenceType, new ڄ.TypeReference[] {elementType
            }), ڄ.ParameterMode.Positional);
            call.jjn.ᗩ = new System.Collections.Generic.List<ڄ.TypeReference>();
            call.jjn.ᗩ.Add(elementType);
            call.ᒜ = InstantiateInterface(ParallelEnumerableType, new ڄ.TypeReference[] {elementType
            });
            value = call;
            return true;
        }

        internal bool ValidateInitializerItems(ScopeContext scope, ڄ.CompositeValue composite) {
            composite.Type = InferArrayElementType(scope.ContextReference, composite);
            if (composite.Type == null) {
                AddDiagnostic(composite.jia[0].ո, ڄ.ErrorCode.ᢤ, ""
                    );
                return false;
            }
            for (int i = 0; i < composite.jia.ا; i++) {
                ڄ.ExpressionNode item = composite.jia[i].ո;
                ڄ.TypeReference itemType = GetArgumentType(scope.ContextReference, item);
                if (((itemType.IsValueType && !itemType.IsNullable && ((itemType.Kind != ڄ.TypeKind.ᓶ) || itemType.HasIsValueTypeConstraint)) || ((item.ValueKind == ڄ.ValueKind.Constant) || ((item.ValueKind == ڄ.ValueKind.ContextReference) && (((ڄ.CallNode)item).jjl == ڄ.CallKind.Constructor))))) {
                    if (i + 1 < composite.jia.ا) {
                        ReportNotice(composite.jia[i + 1].ո, SignatureFlags.IgnoredItems, ""
                            );
                        for (int j = composite.jia.ا - 1; j > i; j--) {
                            composite.jia.ᓬ(j);
                        }
                        break;
                    }
                }
                if (i == composite.jia.ا - 1 && !ڄ.OverloadResolver.Compare(itemType, composite.Type, false, null, false)) {
                    item = new ڄ.UnaryNode(item, composite.Type, ڄ.څ.Cast);
                    item.ด.Assign(item);
                    composite.jia[i].ո = item;
                    if (!CallBinder.Ⲝ(this, scope, item))
                        HasFatalError = true;
                }
            }
            return true;
        }

        public override string ValueToString(ڄ.ExpressionNode value) {
            return ᅁ.ሑ(null, value);
        }

        public static bool IsPureValue(ScopeContext scope, ڄ.ExpressionNode value) {
            if (value.ValueKind == ڄ.ValueKind.ᘊ) {
                value = ((ڄ.BlockNode)value).ᚚ;
                if (value == null)
                    return false;
            }
            if (value.ValueKind == ڄ.ValueKind.ᘣ) return true;
            if (value.ValueKind == ڄ.ValueKind.ContextReference) return (((ڄ.CallNode)value).ᙿ == null) || IsPureValue(scope, ((ڄ.CallNode)value).ᙿ);
            if (value.ValueKind == ڄ.ValueKind.ᘉ) return IsPureValue(scope, ((ڄ.ByRefArgument)value).jjq);
            return false;
        }

        public static ڄ.ExpressionNode CreateDelegateInvoke(ScopeContext scope, ڄ.TypeReference delegateType, ڄ.ExpressionNode target) {
            ڄ.MethodList methods = new ڄ.MethodList();
            delegateType.GetMethods(ڄ.TypeFindMethodsMask.None, "INVOKE"
                , methods);
            if (methods.Count == 0)
                return null;
            ڄ.MethodSymbol invoke = methods.GetItem(0);
            if (invoke.GenericParameterCount != 0 || invoke.ParameterCount != 0)
                return null;
            {
                ڄ.CallNode call = new ڄ.CallNode();
                call.ด.Assign(target);
                call.ᜨ = target;
                call.jjm = invoke;
                call.jjl = ڄ.CallKind.Instance;
                call.ᒜ = invoke.Result.Type;
                call.jji = delegateType;
                return call;
            }
        }

        public static bool CoerceExpression(ScopeContext scope, ڄ.ExpressionNode source, ref ڄ.ExpressionNode value) {
            ڄ.TypeReference targetType = scope.Host.GetArgumentType(scope.ContextReference, source);
            return scope.Host.CoerceExpression(scope, targetType, ref value);
        }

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

        internal ڄ.ClassSymbol GetPrivateImplementationDetails(Session session) {
            ڄ.TypeReference existing;
            ڄ.ClassSymbol type = null;
            if (typesByName.TryGetValue("<PRIVATEIMPLEMENTATIONDETAILS>"
                , out existing))
                type = existing as ڄ.ClassSymbol;
            if (type == null) {
                type = new ڄ.ClassSymbol(session, this);
                type.ᕂ = UnknownType;
                type.ᔹ = true;
                type.ᔻ = false;
                type.acq("<PrivateImplementationDetails>","<PRIVATEIMPLEMENTATIONDETAILS>");
                RegisterType(type);
                ڄ.MethodDefinition constructor = CreateMethod(type, ".ctor", ".CTOR", ڄ.MethodKind2.Constructor, false, ڄ.AccessLevel.Private);
                constructor.ᛒ = true;
                constructor.ᘊ = new ڄ.ScopeBlock2(null);
                ExpressionVerifier.CheckObjectCreation(this, constructor.ᘊ as ڄ.BlockNode2, type, constructor);
                AddCompilerGeneratedAttribute(type);
            }
            return type;
        }

        internal static void CopyGenericParameters(ScopeContext scope, ڄ.ClassSymbol type) {
            for (int i = 0; i < ((ڄ.MethodDefinition)scope.ContextReference).GenericParameterCount; i++) {
                ڄ.GenericParam parameter = type.ᕷ();
                ڄ.GenericParameterSymbol source = ((ڄ.MethodDefinition)scope.ContextReference).GetGenericParameter(i);
                parameter.acq(source.Name, source.UniqueName);
                parameter.ᖡ(source.EmptyPublicCtors);
                parameter.ᖠ(source.IsReference);
                parameter.ᖢ(source.Variance);
                for (int j = 0; j < source.ConstraintCount; j++) {
                    parameter.ᖤ(source.GetConstraint(j));
                }
            }
        }

#region Extra

        internal static string FinalizerName = "FINALIZE";

        internal static int FinalizerNameId = ڄ.Helpers.GetStringHash(FinalizerName);

        public class TooManyMessagesException : System.Exception {
        }

#endregion
    }
}
