#define PRIRARA30
using Compiler;
using Core;
using Metadata;
using BranoMex.Prirara.Compiler;
using Prirara.Compiler;

namespace ᅂ {
    public partial class CompilerProject : ڄ.ValidatorBase {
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
        // System.Reflection.MemberInfo, registered with the framework types (nothing reads it under this name yet).
        internal ڄ.TypeReference ᄏ;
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
            // Its operands are resolved first, as an operator's are: a bound such as -1 is an operator node, with no type till then.
            if (!ValueResolver.ResolveValueRef(project, scope, ref left) || !ValueResolver.ResolveValueRef(project, scope, ref middle) || !ValueResolver.ResolveValueRef(project, scope, ref right))
                return null;
            ڄ.TypeReference leftType = project.GetArgumentType(scope.ContextReference, left);
            ڄ.TypeReference middleType = project.GetArgumentType(scope.ContextReference, middle);
            ڄ.TypeReference rightType = project.GetArgumentType(scope.ContextReference, right);
            if ((leftType == null) || (middleType == null) || (rightType == null))
                return null;
            Prirara.Compiler.ConditionalExpression2 expression;
            if ((ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(middleType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) || ((leftType.TypeCode == 2) && (middleType.TypeCode == 2) && (rightType.TypeCode == 2)) || (leftType.IsEnum && ڄ.OverloadResolver.Compare(leftType, middleType, true) && ڄ.OverloadResolver.Compare(leftType, rightType, true))) {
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
            if (!CallBinder.Check(project, scope, middle)) {
                project.HasFatalError = true;
                return null;
            }
            CodeModel.ArgumentItem shared = new CodeModel.ArgumentItem();
            shared.Position.Assign(location);
            shared.Value = middle;
            shared.Type = middleType;
            expression = new Prirara.Compiler.ConditionalExpression2();
            expression.Position.Assign(location);
            expression.Location = shared;
            ڄ.ConditionalExpression combined = new ڄ.ConditionalExpression();
            combined.Position.Assign(location);
            ڄ.ExpressionNode bound = null;
            switch (project.BindBinaryOperator(scope, left, new ڄ.ExpressionWrapper(shared), ref bound, leftOperator)) {
                case ڄ.ResolveResult.Error:
                    project.HasFatalError = true;
                    return null;
                case ڄ.ResolveResult.None:
                    return null;
                default:
                    combined.Condition = bound;
                    leftType = project.GetArgumentType(scope.ContextReference, bound);
                    if (leftType.TypeCode != 1) {
                        project.AddDiagnostic(left, OpCode.ᢥ, ڄ.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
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
                            combined.WhenTrue = bound;
                            leftType = project.GetArgumentType(scope.ContextReference, bound);
                            if (leftType.TypeCode != 1) {
                                project.AddDiagnostic(left, OpCode.ᢥ, ڄ.Helpers.GetDisplayTypeName(leftType) + "|Boolean");
                                project.HasFatalError = true;
                                return null;
                            }
                            combined.WhenFalse = new CodeModel.ConstantInitializer(project.FBooleanTypeDef, false);
                            combined.Type = project.FBooleanTypeDef;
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
                session.Tokenizer.CaseSensitive = true;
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
            if (FIDisposableTypeDef == null)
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
            ڄ.MethodList methods = new ڄ.MethodList();
            if (ParallelForInfo.IsResolved) {
                ParallelForInfo.ReturnType.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "FOR"
                    , methods);
                for (int i = 0; i < methods.Count; i++) {
                    ڄ.MethodSymbol method = methods.GetItem(i);
                    if ((method.ParameterCount == 4) && (method.Result.Type == null) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(2).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(3).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, FInt32TypeDef, false) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, FInt32TypeDef, false) && ڄ.OverloadResolver.Compare(method.GetParameter(2).Type, FInt32TypeDef, false)) {
                        ڄ.TypeReference bodyType = method.GetParameter(3).Type;
                        if (ڄ.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ElementType, false) && (bodyType.GenInstParamCount == 2) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(0), FInt32TypeDef, false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(1), ParallelForInfo.ContainerType, false)) {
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
                        if (ڄ.OverloadResolver.Compare(bodyType.GenInstType, ParallelForInfo.ParameterType, false) && (bodyType.GenInstParamCount == 3) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(0), method.GetGenericParameter(0), false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(1), FInt32TypeDef, false) && ڄ.OverloadResolver.Compare(bodyType.GetGenInstParam(2), ParallelForInfo.ContainerType, false)) {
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
            if ((FFuncGenDelegateTypeDef == null) || (FActionDelegateTypeDef == null)) {
                ReportError(location, OpCode.RequiredTypesMissing, "System.Func<TResult>/System.Action"
                    );
                return null;
            }
            if ((targetTypeName != null) && (targetTypeName.Length > 0)) {
                string upperName = ڄ.Helpers.ToUpperFast(targetTypeName);
                ڄ.TypeReference targetType = Resolver.ResolveType(upperName);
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
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.RemoveAt(i);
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
                    if ((method.GenericParameterCount == 1) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false))
                        continue;
                    methods.RemoveAt(i);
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
                    if ((method.GenericParameterCount == 2) && method.GetGenericParameter(0).IsUnconstrained() && (method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GenInstType, FFuncGenDelegateTypeDef, false) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type.GetGenInstParam(0), method.GetGenericParameter(0), false) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Type == FBooleanTypeDef))
                        continue;
                    methods.RemoveAt(i);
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
                    if ((method.ParameterCount == 1) && (method.Result.Type == FBooleanTypeDef) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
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
                    if ((method.ParameterCount == 1) && ڄ.OverloadResolver.Compare(method.Result.Type, FActionDelegateTypeDef, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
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
                    if ((method.ParameterCount == 2) && ڄ.OverloadResolver.Compare(method.Result.Type, FActionDelegateTypeDef, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, FActionDelegateTypeDef, true) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, FBooleanTypeDef, true))
                        continue;
                    methods.RemoveAt(i);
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
            CheckFileNameCase(location, fileName, member.NameWithCase);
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
                    ReportError(location, OpCode.NoOverloadedWithTheseParameters, text);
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

        protected internal override void AddMessage(CompilerMessage message) {
            if (message.IsError() || (message.Position.File == null) || (message.Position.File == "")) {
                base.AddMessage(message);
                return;
            }
            Session session;
            SourceFilesByName.TryGetValue(message.Position.File, out session);
            if ((session == null) || session.Tokenizer.ehp(message.Position.StartOffset, message.Code()))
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
            while (value.ValueKind == ڄ.ValueKind.Argument) {
                CodeModel.SymbolDefinition parameter = method.Parameters[((ڄ.ArgumentLoad)value).Index];
                if (parameter.Resolution == null)
                    return value;
                value = parameter.Resolution.Target;
                method = method.Parent;
            }
            return value;
        }

        internal static void AppendIndex(ڄ.ArgumentList arguments, int index) {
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

        static int GetLastExplicitIndex(ڄ.MethodDefinition method, ڄ.ArgumentList arguments) {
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

        internal ڄ.ResolveResult ProcessMemberChanges(Prirara.Compiler.ResolvedReference reference) {
            ڄ.MethodDefinition method = (ڄ.MethodDefinition)reference.Declaration.Method;
            ڄ.ResolveResult result = ڄ.ResolveResult.None;
            int index;
            for (index = 0; index < reference.Declaration.Arguments.Count; index++) {
                // the slot of an outer variable (after the declared ones), by its parameter's index
                int parameter = reference.Declaration.Arguments.Order == null ? index : reference.Declaration.Arguments.Order[index];
                ڄ.ArgumentSlot slot = reference.Declaration.Arguments[index];
                if (parameter >= method.ParameterCount && slot.Mode != method.Parameters[parameter].Modifier) {
                    ExpandReference(reference.Owner, reference.Owner, slot.Value, true);
                    slot.Mode = method.Parameters[parameter].Modifier;
                    result = ڄ.ResolveResult.Resolved;
                }
            }
            int first = GetLastExplicitIndex(method, reference.Declaration.Arguments) + 1;
            for (int i = first; i < method.Parameters.Count; i++) {
                ڄ.MethodDefinition owner = method.Parent;
                ڄ.ExpressionNode value = ResolveValueChain(ref owner, method.Parameters[i].Resolution.Target);
                value = ExpandReference(reference.Owner, owner, value, (method.Parameters[i].Modifier != ڄ.ParameterMode.Positional));
                if (value == null) {
                    AddDiagnostic(reference.Declaration.Position, OpCode.InternalError, "C01"
                        );
                    return ڄ.ResolveResult.Error;
                }
                if (method.Parameters[i].Modifier != ڄ.ParameterMode.Positional)
                    RequiresValidation(reference.Owner, value, true);
                ڄ.ArgumentSlot slot = reference.Declaration.Arguments.Add();
                AppendIndex(reference.Declaration.Arguments, i);
                slot.Value = value;
                slot.Type = method.Parameters[i].Type;
                slot.Mode = method.Parameters[i].Modifier;
                result = ڄ.ResolveResult.Resolved;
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
            return Resolver.IsKnownNamespace(name);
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
                BranoMex.Prirara.Compiler.GenericParam parameter = (BranoMex.Prirara.Compiler.GenericParam)type.GetGenericParameter(i);
                ڄ.GenericParameterSymbol source = null;
                for (int j = instance.TypeArguments.Count - 1; j >= 0; j--) {
                    if (ڄ.OverloadResolver.Compare(instance.TypeArguments[j], parameter, false)) {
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
                            case ڄ.ResolveResult.Resolved:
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
            // binding a class to an imported parent (StringWriter) can register the types its members name, so the walk reads a copy
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName)) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind == ڄ.TypeKind.Regular && !GenericBinder.Ⱚ(this, scope, type))
                    HasFatalError = true;
            }
            if (DeferredTypes.Count > 0) {
                for (int i = 0; i < DeferredTypes.Count; i++) {
                    ڄ.TypeReference type = DeferredTypes[i];
                    RegisterType(type);
                    if (type.Kind == ڄ.TypeKind.Regular && !GenericBinder.Ⱚ(this, scope, type))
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
                if (type.Kind != ڄ.TypeKind.Regular && type.Session != null && !GenericBinder.Ⱚ(this, scope, type))
                    HasFatalError = true;
            }
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if ((type.Kind == ڄ.TypeKind.TypeLink) && (type is global::ProjectedType)) {
                    global::ProjectedType projected = (global::ProjectedType)type;
                    if (projected.IsComplete)
                        continue;
                    if (!GenericBinder.CheckConstraints((Session)type.Session, type, (projected.Container ?? scope) as ScopeContext, projected.Container != null ? projected.Container.CurrentType : null, projected.LinkTypeNo as ڄ.GenericInstance, projected.UnderlyingType, projected.Members))
                        HasFatalError = true;
                } else if ((type.Kind == ڄ.TypeKind.Modified) && type.IsIntegerRange) {
                    if (!GenericBinder.BindSubrange(this, scope, (ڄ.IntegerSubrangeType)type))
                        HasFatalError = true;
                }
                if (type.Session != null && type.Kind == ڄ.TypeKind.Regular) {
                    ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                    if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                        HasFatalError = true;
                    if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                        TypesToEmit.Add(type);
                }
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != ڄ.TypeKind.Regular)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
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
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName)) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind == ڄ.TypeKind.Regular && type.Session != null && !TypeValidator.ValidateTypeSemantics(this, (ڄ.ClassSymbol)type))
                    HasFatalError = true;
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != ڄ.TypeKind.Regular)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
                    HasFatalError = true;
                else if (!TypeValidator.ValidateTypeHierarchy(this, classType))
                    HasFatalError = true;
                if ((FExtensionAttributeDef != null) && ResolveTypeAttributes(scope, classType, classType.CustomAttributes))
                    TypesToEmit.Add(type);
                if (!TypeValidator.ValidateTypeSemantics(this, classType))
                    HasFatalError = true;
            }
            DeferredTypes.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.Regular)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.ResolveAccessorBindings(this, (ڄ.ClassSymbol)type);
            }
            ڄ.MethodList members = new ڄ.MethodList();
            // a type's member signatures can register new array types, so the walk reads a copy
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName)) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.Regular)
                    continue;
                if (type.IsDelegate)
                    continue;
                if (type.IsInterface)
                    continue;
                MemberResolver.EnsureTypeMembersResolved(this, (ڄ.ClassSymbol)type, members);
                members.Clear();
            }
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName))
                BuildMetaClasses(entry.Value as ڄ.ClassSymbol);
            if (!ValidateAttributes(Target, scope, System.AttributeTargets.Module, null, false) || !ValidateAttributes(Source, scope, System.AttributeTargets.Assembly, null, false))
                HasFatalError = true;
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.Regular)
                    continue;
                if (type.Session == null)
                    continue;
                if (!GenericBinder.ValidateGenericClass(this, scope, (ڄ.ClassSymbol)type, false))
                    HasFatalError = true;
            }
            for (int i = 0; i < DeferredTypes.Count; i++) {
                ڄ.TypeReference type = DeferredTypes[i];
                RegisterType(type);
                if (type.Session == null || type.Kind != ڄ.TypeKind.Regular)
                    continue;
                ڄ.ClassSymbol classType = (ڄ.ClassSymbol)type;
                if (!GenericBinder.Ⱚ(this, scope, classType))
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
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName)) {
                if (entry.Value.Session != null && entry.Value is BranoMex.Prirara.Compiler.OrdinalTypeElement && !BranoMex.Prirara.Compiler.SetTypeEmitter.BuildSetType(this, (BranoMex.Prirara.Compiler.OrdinalTypeElement)entry.Value))
                    HasFatalError = true;
            }
            DeferredTypes = null;
            return true;
        }

        // A class with a virtual (abstract, override) class method, which a static method cannot be, one a class of names (its metaclass added, EnsureMetaClass),
        // and a descendant of one with a metaclass get their metaclass built (MetaClassBuilder), their ancestors' first.
        private void BuildMetaClasses(ڄ.ClassSymbol type) {
            if (type == null || type.Session == null || type.Kind != ڄ.TypeKind.Regular || type.IsInterface || type.IsValueType || type.IsDelegate)
                return;
            ڄ.TypeReference parent = ڄ.OverloadResolver.UnwrapLink(type.ParentType);
            BuildMetaClasses(parent as ڄ.ClassSymbol);
            bool build = type.MetaClassSymbol != null || (parent != null && parent.MetaClass != null);
            for (int i = 0; i < type.MethodCount && !build; i++)
                build = type.GetMethod(i).IsStatic && type.GetMethod(i).Flags != ڄ.MethodFlags.None;
            if (build)
                MetaClassBuilder.BuildMetaClassMembers(this, ScopeContext.Resolve(this, type, null), type);
        }

        internal bool ResolveTypeAttributes(ScopeContext scope, ڄ.ClassSymbol type, ڄ.AttributeList attributes) {
            if (attributes == null)
                return false;
            scope = ScopeContext.Resolve(type.Session == null ? scope.Session : type.Session as Session, scope, type, null);
            for (int i = 0; i < attributes.Count; i++) {
                ڄ.AspectDeclaration attribute = attributes[i];
                if (attribute.Type != null && attribute.Type.Kind == ڄ.TypeKind.Reference) {
                    BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                    string name = reference.Name;
                    string upperName = reference.UniqueName;
                    reference.SetNames(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                    ڄ.TypeReference resolved = ResolveTypeReference(scope, reference);
                    if (resolved == null) {
                        reference.SetNames(name, upperName);
                        resolved = ResolveTypeReference(scope, reference);
                        if (resolved == null) {
                            if (((type != null) && type.IsInterface) && scope.Session.Tokenizer.eic(reference.Position.StartOffset) && (attribute.Arguments.Count == 0)) {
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
                                if (type.CustomAttributes == null)
                                    type.CustomAttributes = new ڄ.AttributeList();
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
                                attribute.Arguments.Add(first, null, ڄ.ParameterMode.Positional);
                                continue;
                            }
                            ReportError(reference.Position, OpCode.UnknownIdentifier, name);
                            attribute.Type = null;
                            return false;
                        }
                    }
                    attribute.Type = resolved;
                }
                if (attribute.Type == FExtensionAttributeDef) {
                    // an extension class's methods are indexed (GetMethodsWithAttribute) as the unit's body parse begins, before their own attributes bind
                    for (int j = 0; attributes == type.CustomAttributes && j < type.MethodCount; j++)
                        ResolveTypeAttributes(scope, type, type.GetMethod(j).CustomAttributes);
                    return true;
                }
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
                if (type.Kind == ڄ.TypeKind.Regular)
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
                        case ڄ.ResolveResult.Resolved:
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
                case ڄ.TypeKind.MultiDimArray:
                    if (type is global::BoundedArray)
                        return true;
                    else return IsArrayLike(type.SubType);
                case ڄ.TypeKind.ByRef:
                case ڄ.TypeKind.Array:
                    return IsArrayLike(type.SubType);
                case ڄ.TypeKind.Pointer:
                    return true;
            }
            return false;
        }

        internal ڄ.MethodSymbol GetEntryMethod() {
            if (entryMethodResolved)
                return entryMethod;
            entryMethodResolved = true;
            string upperName = ڄ.Helpers.ToUpperFast(AssertClassName);
            ڄ.TypeReference type = Resolver.ResolveType(upperName);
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
                if ((method.ParameterCount == 2) && ڄ.OverloadResolver.Compare(method.GetParameter(0).Type, FBooleanTypeDef, true) && ڄ.OverloadResolver.Compare(method.GetParameter(1).Type, FStringTypeDef, true) && (method.GetParameter(0).Modifier == ڄ.ParameterMode.Positional) && (method.GetParameter(1).Modifier == ڄ.ParameterMode.Positional))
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
            ڄ.MethodDefinition method = owner.CreateMethod();
            method.SetNames(name, upperName);
            method.Position.Assign(owner.Position);
            method.MethodKind = kind;
            method.IsStatic = flag;
            method.Visibility = visibility;
            return method;
        }

        internal static void AddParameter(ڄ.MethodDefinition method, string name, string upperName, ڄ.TypeReference type, ڄ.ParameterMode modifier) {
            CodeModel.SymbolDefinition parameter = method.Parameters.AddItem();
            parameter.Initialize(name, upperName);
            parameter.Position.Assign(method.Position);
            parameter.Type = type;
            parameter.Modifier = modifier;
        }

        internal ڄ.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference) {
            return ResolveTypeReference(scope, reference, 0);
        }

        internal ڄ.TypeReference ResolveTypeReference(ScopeContext scope, BranoMex.Prirara.Compiler.ForwardTypeSymbol reference, int depth) {
            ScopeContext ownScope = reference.Compiler as ScopeContext;
            if (ownScope != null)
                scope = ownScope;
            if (reference.Parent != null) {
                if (reference.Parent.Kind == ڄ.TypeKind.Reference) {
                    ڄ.TypeReference outer = ResolveTypeReference(scope, reference.Parent as BranoMex.Prirara.Compiler.ForwardTypeSymbol);
                    if (outer == null) {
                        ReportError(reference.Parent.Position, OpCode.UnknownIdentifier, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)reference.Parent).Name);
                        HasFatalError = true;
                    }
                    reference.Parent = outer;
                } else if (!GenericBinder.Ⱚ(this, scope, reference.Parent))
                    return null;
                else reference.Parent = ڄ.OverloadResolver.UnwrapLink(reference.Parent);
            }
            if (depth > 15)
                return null;
            if (scope == null)
                return null;
            if ((reference.Compiler != null) && (reference.Compiler.CurrentType != null)) {
                TypeValidator.ValidateTypeDefinition(this, reference.Compiler.CurrentType as ڄ.ClassSymbol);
            }
            ڄ.TypeReference found;
            if (reference.Parent != null) {
                found = reference.Parent.GetNestedClass(ڄ.Helpers.GetTypeRelation(reference.Compiler, reference.Parent, true), reference.UniqueName);
                if ((found != null) && (reference.Parent != null) && (reference.Parent.Kind == ڄ.TypeKind.GenericInstance) && (found.Kind != ڄ.TypeKind.GenericInstance)) {
                    ڄ.GenericInstance instance = new ڄ.GenericInstance(scope.aFile, this, found);
                    instance.TypeArguments.AddRange(((ڄ.GenericInstance)reference.Parent).TypeArguments);
                    found = instance;
                }
            } else {
                found = TypeResolver.LookupTypeByName(scope, reference.Name, reference.UniqueName, ((reference.Position.File != null) ? reference : null));
            }
            if ((found != null) && (found.Kind == ڄ.TypeKind.TypeLink) && (found.LinkIsClassRef)) {
                if ((found.LinkTarget != null) && (found.LinkTarget.Kind == ڄ.TypeKind.Reference)) {
                    ((ڄ.TypeLinkDefinition)found).LinkTypeNo = ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)found.LinkTarget, depth + 1);
                }
                if ((found.LinkTarget == null))
                    return null;
                ScopeContext derived = scope.Derive();
                MetaClassBuilder.EnsureMetaClass(found.Position, derived, this, found.LinkTarget, true);
                found = found.LinkTarget.MetaClass;
                if (found == null)
                    return null;
                return found;
            } else if ((found != null) && (found.Kind == ڄ.TypeKind.TypeLink)) {
                GenericBinder.Ⱚ(this, scope, found);
                found = ڄ.OverloadResolver.UnwrapLink(found);
                if ((found != null) && (found.Kind == ڄ.TypeKind.TypeLink))
                    return null;
            } else if ((found != null) && (found.Kind == ڄ.TypeKind.Reference)) {
                System.Collections.Generic.List<string> visited = new System.Collections.Generic.List<string>();
                while ((found != null) && (found.Kind == ڄ.TypeKind.Reference)) {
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
            RegisterPrimitiveAliases();
            byte[] token = System.Reflection.Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();
            if ((token == null) || (token[7] != 152) || (token[1] != 243) || (token[6] != 80) || (token[2] != 202) || (token[4] != 183) || (token[0] != 61) || (token[3] != 209) || (token[5] != 170)) {
                SourceFiles = null;
            }
            RegisterOtherAliases();
        }

        /// <summary>The aliases RegisterAliasTypes registers before its key check.</summary>
        protected internal void RegisterPrimitiveAliases() {
            string upperPrefix = ڄ.Helpers.PriraraSystemUpper + ".";
            string prefix = ڄ.Helpers.PriraraSystemNamespace + ".";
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
            string upperPrefix = ڄ.Helpers.PriraraSystemUpper + ".";
            string prefix = ڄ.Helpers.PriraraSystemNamespace + ".";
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
            ڄ.TypeReference pointer = FindTypeByName("SYSTEM.VOID"
                );
            if (pointer != null) {
                pointer = pointer.GetAsUnmanagedPointer();
                pointer.SetNames(prefix + "Pointer", upperPrefix + "POINTER"
                    );
                RegisterType(pointer);
            }
        }

        protected internal override bool AnonIsCompatibleParameter(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (argument.Value.ValueKind == ڄ.ValueKind.MethodAddress) {
                if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false)) {
                    ڄ.MethodList methods = new ڄ.MethodList();
                    ڄ.TypeReference ownerType;
                    ڄ.MethodCallNode call = (ڄ.MethodCallNode)argument.Value;
                    if (call.Self != null && call.Self.ValueKind == ڄ.ValueKind.TypeName) {
                        ownerType = ((ڄ.LocalVariableExpression)call.Self).Type;
                        ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    } else {
                        ownerType = GetArgumentType(scope.ContextReference, call.Self);
                        ownerType.GetMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                        ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    }
                    if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0)
                        return false;
                    ownerType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.Resolver, (ScopeContext)scope, scope.CurrentType, methods.GetItem(0), argument.Value.Position);
                    {
                        ڄ.CallNode creation = new ڄ.CallNode();
                        creation.Position.Assign(argument.Value.Position);
                        creation.Self = new ڄ.LocalVariableExpression(null, ownerType);
                        creation.Kind = ڄ.CallKind.Constructor;
                        creation.ResolvedType = ownerType;
                        creation.OwnerType = ownerType;
                        creation.Arguments.Add(argument.Value, FDelegateTypeDef, ڄ.ParameterMode.Positional);
                        argument.Value = creation;
                        if (!CallBinder.CheckDelegateCreation((CompilerProject)scope.Resolver, (ScopeContext)scope, creation))
                            return false;
                    }
                } else {
                    if ((targetType != null) && targetType.IsDelegate) {
                        ڄ.ExpressionNode method = FindValidDelegateMethod(scope, (ڄ.MethodCallNode)argument.Value, genericType, ((ڄ.MethodCallNode)argument.Value).GenericArguments != null ? ((ڄ.MethodCallNode)argument.Value).GenericArguments : genericArguments, targetType);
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
            } else if (argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod) {
                if ((StatementDelegateType != null) && ڄ.OverloadResolver.Compare(targetType, StatementDelegateType, false)) {
                    ڄ.ExpressionNode statement = AspectBinding.sn.fty((CompilerProject)scope.Resolver, (ScopeContext)scope, (CodeModel.TypeSymbol)argument.Value, false);
                    if (statement == null)
                        return false;
                    argument.Value = statement;
                    return true;
                } else if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false)) {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType((CompilerProject)scope.Resolver, (ScopeContext)scope, scope.CurrentType, (ڄ.IParameterizedMember)argument.Value, argument.Value.Position);
                    if (delegateType != null) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, delegateType, (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else if ((FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                    ڄ.TypeReference innerType = targetType.GetGenInstParam(0);
                    if ((ڄ.OverloadResolver.GetDelegateArity(innerType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && !targetType.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), (CodeModel.TypeSymbol)argument.Value, genericType, genericArguments);
                        if (call == null)
                            return false;
                        argument.Value = call;
                        return true;
                    }
                } else return false;
            } else {
                ڄ.TypeReference argumentType = scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value);
                if (parameter.IsParams && targetType.IsArray && !IsCompatibleWith(targetType, argumentType)) targetType = targetType.SubType;
                if ((argumentType != null) && (targetType != null) && targetType.IsFuture && !argumentType.IsDelegate) {
                    argument.Value = ExpressionResolver.ResolveExpression((CompilerProject)scope.Resolver, (ScopeContext)scope, argument.Value, targetType);
                    if (argument.Value == null)
                        return false;
                    argument.Value = ValueResolver.CreateProcCallValue((CompilerProject)scope.Resolver, (ScopeContext)scope, argument.Value, targetType as ڄ.FutureType, false, true);
                    if (argument.Value == null)
                        return false;
                } else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate) {
                    argument.Value = BindDelegateInvoke(scope.ContextReference, argument.Value, argumentType);
                }
            }
            return true;
        }

        protected internal override bool AnonValidateLambda(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod) {
                CodeModel.TypeSymbol lambda = (CodeModel.TypeSymbol)argument.Value;
                if ((FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType.GetGenInstParam(0)) == lambda.MemberList.Count) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if ((targetType != null) && targetType.IsDelegate) {
                    if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == lambda.MemberList.Count) || lambda.IsAbstract) {
                        return ExpressionResolver.TryBindInvoke((CompilerProject)scope.Resolver, (ScopeContext)scope, ((parameter.Type.IsArray && parameter.IsParams) ? parameter.Type.SubType : parameter.Type), lambda, genericType, genericArguments);
                    }
                } else if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false, null, false))
                    return true;
                return false;
            }
            return true;
        }

        protected internal override bool IsCompatibleParameter(ڄ.ResolutionContext scope, ڄ.TypeReference genericType, System.Collections.Generic.IList<ڄ.TypeReference> genericArguments, ڄ.ArgumentSlot argument, ڄ.ParameterSymbol parameter, ڄ.TypeReference targetType) {
            if (parameter.Modifier != ڄ.ParameterMode.Positional) {
                if (scope.aFile is Session && targetType != null && targetType.Kind == ڄ.TypeKind.Modified && targetType.ModModifierType == ((Session)scope.aFile).host.VoidType)
                    return true;
                if (ڄ.OverloadResolver.AreDefinitelyDifferent(scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value), targetType, genericArguments))
                    return false;
            } else {
                if (targetType == null)
                    return false;
                if ((argument.Value.ValueKind == ڄ.ValueKind.TypeName) && (targetType != null) && (targetType.IsMetaClassFor != null)) {
                    ڄ.TypeReference classType = ((ڄ.LocalVariableExpression)argument.Value).Type;
                    if (classType != null) {
                        if ((classType.MetaClass != null) && targetType.IsCompatibleWith(classType.MetaClass, null)) {
                            ڄ.FieldSymbol instanceField = classType.MetaClass.GetVar(ڄ.TypeFindMethodsMask.None, "INSTANCE"
                                );
                            if (instanceField != null) {
                                ڄ.FieldAccessExpression access = new ڄ.FieldAccessExpression();
                                access.Type = classType.MetaClass;
                                access.Field = instanceField;
                                access.Type = instanceField.FieldType;
                                access.Position.Assign(argument.Value.Position);
                                argument.Value = access;
                                return true;
                            }
                            ڄ.CallNode call = new ڄ.CallNode();
                            call.Kind = ڄ.CallKind.Static;
                            call.OwnerType = classType.MetaClass;
                            call.ResolvedType = classType.MetaClass;
                            ڄ.MethodList getters = new ڄ.MethodList();
                            classType.MetaClass.GetStaticMethods(ڄ.TypeFindMethodsMask.None, "GET_INSTANCE"
                                , getters);
                            if (getters.Count == 0)
                                return false;
                            call.Method = getters.GetItem(0);
                            call.Position.Assign(argument.Value.Position);
                            argument.Value = call;
                        }
                    }
                } else {
                    if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (argument.Value.ValueKind == ڄ.ValueKind.MethodAddress))
                        return true;
                    if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod))
                        return true;
                    if ((StatementDelegateType != null) && ڄ.OverloadResolver.Compare(targetType, StatementDelegateType, false) && (argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod)) {
                        if (((CodeModel.TypeSymbol)argument.Value).MemberList.Count != 0 || ((CodeModel.TypeSymbol)argument.Value).MemberList.ResultType != null)
                            return false;
                        return true;
                    } else if ((argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod) && (FExpressionTypeDef != null) && FExpressionTypeDef.IsCompatibleWith(targetType, null) && (targetType != null) && (targetType.Kind == ڄ.TypeKind.GenericInstance) && (targetType.GenInstParamCount == 1)) {
                        ڄ.TypeReference innerType = targetType.GetGenInstParam(0);
                        if ((ڄ.OverloadResolver.GetDelegateArity(innerType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract) return true;
                    } else if ((argument.Value.ValueKind == ڄ.ValueKind.AnonymousMethod) && (targetType != null) && targetType.IsDelegate) {
                        if ((ڄ.OverloadResolver.GetDelegateArity(targetType) == ((CodeModel.TypeSymbol)argument.Value).MemberList.Count) || ((CodeModel.TypeSymbol)argument.Value).IsAbstract)
                            return true;
                    } else if ((argument.Value.ValueKind == ڄ.ValueKind.MethodAddress) && (targetType != null) && targetType.IsDelegate) {
                        ڄ.ExpressionNode method = FindValidDelegateMethod(scope, (ڄ.MethodCallNode)argument.Value, genericType, genericArguments, targetType);
                        if (method != null) {
                            argument.Value = method;
                            return true;
                        }
                        return false;
                    }
                }
                if (argument.Value.ValueKind == ڄ.ValueKind.InlineArray) {
                    if (!CanPassArguments(scope.ContextReference, (ڄ.ArrayExpression)argument.Value, targetType, genericArguments))
                        return false;
                } else {
                    if (targetType.IsNullable && (argument.Value.ValueKind == ڄ.ValueKind.Nil))
                        return true;
                    if (scope.Kind == ڄ.ContextKind.AttributeArgument) {
                        if (((argument.Value.ValueKind == ڄ.ValueKind.Nil) && (((ڄ.LiteralNode)argument.Value).LiteralType == null)) || ((argument.Value.ValueKind == ڄ.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.Value).Value.Kind == 0))) {
                            return !targetType.IsValueType && targetType != FObjectTypeDef;
                        }
                    }
                    if ((targetType.IsValueType && targetType.TypeCode != 15 && targetType.TypeCode != 16) || !(((argument.Value.ValueKind == ڄ.ValueKind.Nil) && (((ڄ.LiteralNode)argument.Value).LiteralType == null)) || ((argument.Value.ValueKind == ڄ.ValueKind.Constant) && (((CodeModel.ConstantInitializer)argument.Value).Value.Kind == 0)))) {
                        ڄ.TypeReference argumentType = scope.Resolver.GetArgumentType(scope.ContextReference, argument.Value);
                        if ((argumentType != null) && targetType.IsFuture && !argumentType.IsDelegate)
                            targetType = targetType.GetGenInstParam(0);
                        else if ((argumentType != null) && argumentType.IsFuture && !targetType.IsDelegate)
                            argumentType = argumentType.GetGenInstParam(0);
                        if (((scope.Flags & ڄ.ModifierFlags.LiftedNullable) != 0) && (argumentType != null) && argumentType.IsNullable) {
                            argumentType = argumentType.GetGenInstParam(0);
                        }
                        if (!scope.Resolver.IsCompatibleWith(targetType, argumentType, genericArguments))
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
            if (arguments.GenericArguments != null)
                for (int i = 0; i < arguments.GenericArguments.Count; i++) {
                    if (HasMissingType(arguments.GenericArguments[i])) {
                        ReportError(location, OpCode.ᡫ, method.GetGenericParameter(i).Name);
                        HasFatalError = true;
                        failed = true;
                    }
                    if (!GenericBinder.Ⰼ(this, location, scope.CurrentType, arguments.GenericArguments, method.GetGenericParameter(i), arguments.GenericArguments[i], 0)) {
                        HasFatalError = true;
                        failed = true;
                    }
                }
            if (failed)
                return false;
            for (int i = 0; i < arguments.Count; i++) {
                ڄ.ParameterMode given = arguments[i].Mode;
                ڄ.ParameterMode expected = method.GetParameter(arguments.Order[i]).Modifier;
                if (given != expected) {
                    if ((given != ڄ.ParameterMode.Positional) || showGenericDetails) {
                        ReportError(location, OpCode.ParameterModifierMismatchForParameter, (i + 1) + "|" + GetParameterModifierText(given) + "|" + GetParameterModifierText(expected));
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
                case ڄ.TypeKind.GenericInstance:
                    for (int i = 0; i < type.GenInstParamCount; i++) {
                        if (HasMissingType(type.GetGenInstParam(i)))
                            return true;
                    }
                    return false;
                case ڄ.TypeKind.Pointer:
                case ڄ.TypeKind.Array:
                case ڄ.TypeKind.MultiDimArray:
                    return HasMissingType(type.SubType);
                case ڄ.TypeKind.Modified:
                    return (HasMissingType(type.ModActualType) || HasMissingType(type.ModModifierType));
                default:
                    return false;
            }
        }

        protected override bool ValidateProcVarParameters(ڄ.ResolutionContext scope, ڄ.SourceLocation location, ڄ.ArgumentList arguments, ڄ.MethodSymbol method) {
            ڄ.ParameterSymbol paramsParameter = null;
            int paramsCount = 0;
            bool passedAsArray = false;
            for (int i = 0; i < arguments.Count; i++) {
                ڄ.ParameterSymbol parameter = method.GetParameter(arguments.Order[i]);
                ڄ.ExpressionNode value = arguments[i].Value;
                if (parameter.Modifier != ڄ.ParameterMode.Positional) {
                    if (!RequiresValidation(scope.ContextReference as ڄ.MethodDefinition, value, true) || ((value.ValueKind == ڄ.ValueKind.Local) && (((ڄ.MethodDefinition)scope.ContextReference).Locals[((ڄ.ConstantHandle)value).LocalIndex].IsReadOnly))) {
                        ReportError(value.Position, OpCode.ᥗ, (i + 1).ToString());
                        HasFatalError = true;
                        return false;
                    }
                }
                if (parameter.IsParams && (method.GetParameter((method.ParameterCount - 1)) == parameter) && parameter.Type.IsArray) {
                    paramsCount++;
                    if (paramsCount == 1) {
                        paramsParameter = parameter;
                        ڄ.TypeReference valueType = GetArgumentType(scope.ContextReference, value);
                        if (((valueType != null) && valueType.IsArray) || ((value.ValueKind == ڄ.ValueKind.InlineArray) || (value.ValueKind == ڄ.ValueKind.Nil)))
                            passedAsArray = true;
                    } else
                        passedAsArray = false;
                }
            }
            if ((paramsParameter != null) && !passedAsArray) {
                ڄ.ArrayExpression array = new ڄ.ArrayExpression();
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
                    ڄ.ArgumentSlot slot = arguments.Add();
                    slot.Value = array;
                    slot.Mode = ڄ.ParameterMode.Positional;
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
                    ڄ.ArrayExpression array = new ڄ.ArrayExpression();
                    array.Type = paramsParameter.Type;
                    ڄ.ArgumentSlot slot = arguments.Add();
                    slot.Value = array;
                    slot.Mode = ڄ.ParameterMode.Positional;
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

        public static string GetParameterModifierText(ڄ.ParameterMode modifier) {
            if (modifier == ڄ.ParameterMode.Out)
                return "out";
            if (modifier == ڄ.ParameterMode.Var)
                return "var";
            return ("[in]");
        }

        protected override void ShowBestMatchingHint(ڄ.ResolutionContext scope, ڄ.SourceLocation location, ڄ.TypeReference genericType, ڄ.ArgumentList arguments, ڄ.MethodList candidates) {
            int[] costs = new int[candidates.Count];
            bool anyMatch = false;
            for (int i = candidates.Count - 1; i >= 0; i--) {
                ڄ.MethodSymbol candidate = candidates.GetItem(i);
                if (candidate.ParameterCount != arguments.Count) {
                    costs[i] = int.MaxValue;
                    continue;
                }
                anyMatch = true;
                int cost = 0;
                for (int j = candidate.ParameterCount - 1; j >= 0; j--) {
                    ڄ.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[j].Value);
                    if (!IsCompatibleWith(candidate.GetParameter(j).Type, argumentType))
                        cost += 2000;
                    else cost += GetConversionCost(candidate.GetParameter(j).Type, argumentType, arguments.GenericArguments);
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
                if ((genericType != null) || (arguments.GenericArguments != null))
                    parameterType = InstantiateGenerics(genericType, arguments.GenericArguments, parameterType);
                if (IsCompatibleParameter(scope, genericType, arguments.GenericArguments, arguments[i], parameter, parameterType))
                    continue;
                if (parameter.IsParams && parameterType.IsArray && IsCompatibleParameter(scope, genericType, arguments.GenericArguments, arguments[i], parameter, parameterType.SubType))
                    continue;
                ڄ.TypeReference argumentType = GetArgumentType(scope.ContextReference, arguments[i].Value);
                string methodText = ڄ.Helpers.FormatMethod(genericType, bestMatch, arguments.GenericArguments, true);
                string actualText;
                if (argumentType == null)
                    actualText = GetTypeName(scope.ContextReference, arguments[i].Value);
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
            if ((!BranoMex.Prirara.Compiler.ExecutionGuard.Overridden && (System.Type.GetType("System.MonoType") != null)))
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
            constant.Position.Assign(position);
            constant.Value = new ڄ.ConstantValue(FBooleanTypeDef);
            constant.Value.AsBoolean = value;
            return constant;
        }

        protected internal ڄ.TypeReference ResolveBinaryOperatorType(ScopeContext scope, ڄ.ExpressionNode left, ڄ.ExpressionNode right, ڄ.OperatorKind op) {
            ڄ.TypeReference leftType = GetArgumentType(scope.ContextReference, left);
            ڄ.TypeReference rightType = GetArgumentType(scope.ContextReference, right);
            bool lifted = false;
            while (leftType != null && leftType.Kind == ڄ.TypeKind.Modified) leftType = leftType.ModActualType;
            while (rightType != null && rightType.Kind == ڄ.TypeKind.Modified) rightType = rightType.ModActualType;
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
            if ((right != null) && (right.ValueKind == ڄ.ValueKind.Nil) && (leftType != null)) {
                if (leftType.IsValueType && ((leftType.Kind != ڄ.TypeKind.GenericParameter) || !leftType.HasIsReferenceConstraint))
                    rightType = FObjectTypeDef;
                else rightType = leftType;
            }
            if ((left.ValueKind == ڄ.ValueKind.Nil) && (rightType != null)) {
                if (rightType.IsValueType && ((rightType.Kind != ڄ.TypeKind.GenericParameter) || !rightType.HasIsReferenceConstraint))
                    leftType = FTArrayTypeDef;
                else leftType = rightType;
            }
            if ((leftType != null) && (right.ValueKind == ڄ.ValueKind.InlineArray) && (((ڄ.ArrayExpression)right).Type == null) && (op == ڄ.OperatorKind.In)) {
                ((ڄ.ArrayExpression)right).Type = FObjectTypeDef.GetAsSimpleArray();
                return FBooleanTypeDef;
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
                    else if (ڄ.Helpers.IsIntegerKind(leftType.TypeCode) && ڄ.Helpers.IsIntegerKind(rightType.TypeCode))
                        result = GetCommonIntegerType(leftType, rightType);
                    else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode)) {
                        if (ڄ.Helpers.IsFloatKind(leftType.TypeCode))
                            result = leftType;
                        else result = rightType;
                    } else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2))
                        result = FStringTypeDef;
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
                    else if ((leftType == FBooleanTypeDef) && (rightType == leftType)) {
                        if ((left.ValueKind == ڄ.ValueKind.Constant) || (right.ValueKind == ڄ.ValueKind.Constant)) {
                            if (op == ڄ.OperatorKind.And) {
                                if (left.ValueKind == ڄ.ValueKind.Constant) {
                                    if (((CodeModel.ConstantInitializer)left).Value.AsByte != 0)
                                        ReportIssue(left, ElementType.ᦖ, "true and").Position.Assign(left.Position);
                                    else ReportIssue(left, ElementType.ᦉ, "false").Position.Assign(left.Position);
                                } else if (((CodeModel.ConstantInitializer)right).Value.AsByte != 0)
                                    ReportIssue(left, ElementType.ᦖ, "and true").Position.Assign(right.Position);
                                else ReportIssue(left, ElementType.ᦉ, "false").Position.Assign(right.Position);
                            } else if (op == ڄ.OperatorKind.Or) {
                                if (left.ValueKind == ڄ.ValueKind.Constant) {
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
                            result = FBooleanTypeDef;
                        } else result = null;
                    } else if (ڄ.Helpers.IsNumericCode(leftType.TypeCode) && ڄ.Helpers.IsNumericCode(rightType.TypeCode))
                        result = FBooleanTypeDef;
                    else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && ڄ.OverloadResolver.Compare(leftType, rightType, false))
                        result = FBooleanTypeDef;
                    else if ((leftType.TypeCode == 13 || leftType.TypeCode == 2) && (rightType.TypeCode == 13 || rightType.TypeCode == 2)) result = FBooleanTypeDef; else result = null;
                    break;
                case ڄ.OperatorKind.Equal:
                case ڄ.OperatorKind.NotEqual:
                    if (IsCompatibleWith(rightType, leftType) || IsCompatibleWith(leftType, rightType)) {
                        if ((leftType != null) && (leftType.Kind == ڄ.TypeKind.GenericParameter)) {
                            if ((leftType.HasIsReferenceConstraint && rightType != null && rightType.Kind == ڄ.TypeKind.GenericParameter) || (right.ValueKind == ڄ.ValueKind.Nil)) {
                                result = FBooleanTypeDef;
                            } else result = null;
                        } else if ((rightType != null) && (rightType.Kind == ڄ.TypeKind.GenericParameter)) {
                            if ((rightType.HasIsReferenceConstraint && leftType != null && leftType.Kind == ڄ.TypeKind.GenericParameter) || (left.ValueKind == ڄ.ValueKind.Nil)) {
                                result = FBooleanTypeDef;
                            } else result = null;
                        } else if (leftType.IsValueType && rightType.IsValueType && (leftType.TypeCode == -1)) {
                            result = null;
                        } else result = FBooleanTypeDef;
                    } else result = null;
                    if ((result == null) && lifted) {
                        ڄ.MethodList operators = new ڄ.MethodList();
                        leftType.GetBinOperators(op, operators);
                        for (int i = operators.Count - 1; i >= 0; i--) {
                            ڄ.MethodSymbol candidate = operators.GetItem(i);
                            if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != ڄ.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != ڄ.ParameterMode.Positional) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                operators.RemoveAt(i);
                        }
                        if (operators.Count > 0) {
                            result = FBooleanTypeDef;
                        } else {
                            rightType.GetBinOperators(op, operators);
                            for (int i = operators.Count - 1; i >= 0; i--) {
                                ڄ.MethodSymbol candidate = operators.GetItem(i);
                                if ((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Modifier != ڄ.ParameterMode.Positional) || (candidate.GetParameter(1).Modifier != ڄ.ParameterMode.Positional) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(0).Type), leftType, false) || !ڄ.OverloadResolver.Compare(base.InstantiateGenerics(leftType, null, candidate.GetParameter(1).Type), rightType, false))
                                    operators.RemoveAt(i);
                            }
                            if (operators.Count > 0) {
                                result = FBooleanTypeDef;
                            }
                        }
                    }
                    lifted = false;
                    break;
                case ڄ.OperatorKind.In:
                    if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203) && ڄ.OverloadResolver.Compare(leftType, rightType, false) && leftType.IsEnumFlags) result = FBooleanTypeDef;
                    else result = null;
                    break;
                case ڄ.OperatorKind.Is:
                case ڄ.OperatorKind.IsNot:
                    lifted = false;
                    if (right.ValueKind == ڄ.ValueKind.TypeName) result = FBooleanTypeDef;
                    else result = null;
                    break;
                case ڄ.OperatorKind.As:
                    lifted = false;
                    if (right.ValueKind == ڄ.ValueKind.TypeName) result = ((ڄ.LocalVariableExpression)right).Type;
                    else result = null;
                    break;
                default:
                    result = null;
                    break;
            }
            if ((result != null) && lifted && result.IsValueType && ((result.Kind != ڄ.TypeKind.GenericParameter) || result.HasIsValueTypeConstraint)) {
                result = new ڄ.NullableType(this, NullableTypeMarker, result);
            }
            return result;
        }

        protected internal bool CheckUnitFeature(Session session, Tokens.TokenKind feature, OpCode code) {
            if ((session.Tokenizer.Token == feature) || (session.Tokenizer.SoftToken == feature))
                return true;
            ReportError(session, code, "");
            HasFatalError = true;
            return false;
        }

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
                ᄏ = Resolver.ResolveType("SYSTEM.REFLECTION.MEMBERINFO"
                    );
                RegisterType(ᄏ);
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
                DynamicAttributeType = FindType("SYSTEM.RUNTIME.COMPILERSERVICES.DYNAMICATTRIBUTE"
                    );
                if (enableDynamicTypes)
                    ConstraintMarkerType = new ڄ.DynamicType(this);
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

        internal void AddCompilerGeneratedAttribute(ڄ.ClassSymbol type) {
            if (FCompilerGeneratedAttributeDef == null)
                return;
            if (type.CustomAttributes == null)
                type.CustomAttributes = new ڄ.AttributeList();
            ڄ.MethodList constructors = new ڄ.MethodList();
            FCompilerGeneratedAttributeDef.GetConstructors(ڄ.TypeFindMethodsMask.None, constructors);
            for (int i = constructors.Count - 1; i >= 0; i--) {
                if (constructors.GetItem(i).ParameterCount != 0)
                    constructors.RemoveAt(i);
            }
            if (constructors.Count == 0)
                return;
            ڄ.AspectDeclaration attribute = type.CustomAttributes.Add();
            attribute.Constructor = constructors.GetItem(0);
            attribute.Session = type.Session;
            attribute.Position.Assign(type.Position);
            attribute.Type = FCompilerGeneratedAttributeDef;
        }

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
        private void AddImplicitConstructor(ڄ.TypeReference type) {
            if (type.Session != null && !type.IsInterface && !type.IsValueType && !type.IsDelegate && !(type.IsAbstract && type.IsSealed) && !type.HasConstructor(ڄ.TypeFindMethodsMask.All))
                ((ڄ.ClassSymbol)type).ᕼ(0);
            foreach (ڄ.TypeReference nested in type.NestedTypes)
                if (nested.Kind == ڄ.TypeKind.Regular)
                    AddImplicitConstructor(nested);
        }

        /// <summary>The rest of ValidateProject, behind RegisterAliasTypes' key check: the sources are resolved and bound.</summary>
        protected internal bool ValidateSources() {
            RaiseFinished();
            for (int i = 0; i < SourceFiles.Count; i++) {
                SourceFiles[i].isBuilt = false;
            }
            if (!ExpandSourceNamespaces())
                HasFatalError = true;
            if (MainFile != null) {
                GetAsyncAdapter(MainFile, SourceFilesByName[((ڄ.SourcePosition)MainFile).File]);
            }
            if (!ResolveTypes())
                HasFatalError = true;
            ApplyAspects(true); // before the implicit constructors: an aspect's own parameterless one takes their place
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.TypeReference type = entry.Value;
                if (type.Kind != ڄ.TypeKind.Regular)
                    continue;
                if (((ڄ.ClassSymbol)type).ForwardState != Core.RoutineState.Value0) {
                    ((ڄ.ClassSymbol)type).ForwardState = Core.RoutineState.Value0;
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
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.NamespaceDocumentation> entry in ResultCache) {
                for (ڄ.NamespaceDocumentation comment = entry.Value; comment != null; comment = comment.Next) {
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
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference>>(typesByName)) {
                ڄ.ClassSymbol type = entry.Value as ڄ.ClassSymbol;
                if (type == null || type.Session == null || type.Kind != ڄ.TypeKind.Regular)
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

        private void ApplyAspects(ڄ.ClassSymbol type, ڄ.MemberDefinition member, ScopeContext scope, System.AttributeTargets target, bool interfacePass) {
            if (!ValidateAttributes(member.CustomAttributes, scope, target, (ڄ.SymbolOwner)member, interfacePass))
                HasFatalError = true;
            // the type's aspects that decorate members: the Flags ValidateAttributes handed on
            if ((member.CustomAttributes.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)
                AssociateAspects(type.CustomAttributes, member, interfacePass);
            // an aspect written at a method's implementation is bound with the body: both passes now
            if (!interfacePass)
                AssociateAspects(member.CustomAttributes, member, true);
            AssociateAspects(member.CustomAttributes, member, interfacePass);
        }

        private static void AssociateAspects(ڄ.AttributeList attributes, CodeModel.ModelElement member, bool interfacePass) {
            if (attributes != null)
                foreach (ڄ.AspectDeclaration aspect in attributes.Aspects)
                    if (aspect.Aspect != null)
                        aspect.Aspect.AssociateWith(member, interfacePass);
        }

        protected internal bool ApplyAttribute(Session session, ScopeContext scope, ڄ.AspectDeclaration attribute, ڄ.SymbolOwner member) {
            if (attribute.Type == null)
                return true;
            if (attribute.Type.Kind == ڄ.TypeKind.Reference) {
                BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = (BranoMex.Prirara.Compiler.ForwardTypeSymbol)attribute.Type;
                string name = reference.Name;
                string upperName = reference.UniqueName;
                reference.SetNames(reference.Name + "Attribute", reference.UniqueName + "ATTRIBUTE");
                ڄ.TypeReference resolved = ResolveTypeReference(scope, reference);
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
                ڄ.ExpressionNode value = attribute.Arguments[i].Value;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.Arguments[i].Value = value;
            }
            for (int i = 0; i < attribute.NamedArguments.Count; i++) {
                ڄ.ExpressionNode value = attribute.NamedArguments[i].Value;
                if (!MemberBuilder.EnsureResolvedTypeRef(this, scope, ref value, false, false))
                    return false;
                attribute.NamedArguments[i].Value = value;
            }
            {
                ڄ.MethodList candidates = new ڄ.MethodList();
                attribute.Type.GetConstructors(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), candidates);
                if (candidates.Count == 0) {
                    ReportError(attribute.Position, OpCode.NoAccessibleMember, ڄ.Helpers.GetDisplayTypeName(attribute.Type));
                }
                ڄ.ContextKind previousContext = scope.Kind;
                scope.Kind = ڄ.ContextKind.AttributeArgument;
                FindBestMatch(attribute.Position, ".ctor", scope, attribute.Type, candidates, attribute.Arguments);
                scope.Kind = previousContext;
                if (candidates.Count == 0)
                    return false;
                attribute.Constructor = candidates.GetItem(0);
                for (int i = 0; i < attribute.NamedArguments.Count; i++) {
                    candidates = new ڄ.MethodList();
                    attribute.Type.GetProperties(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), attribute.NamedArguments[i].UpperName, true, candidates);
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
                        ڄ.FieldSymbol field = attribute.Type.GetVar(ڄ.Helpers.BuildRelationFlags(false, (attribute.Type != null && (attribute.Type.Kind == ڄ.TypeKind.ᓰ))), attribute.NamedArguments[i].UpperName);
                        if (field == null) {
                            if (hasProperty)
                                ReportError(attribute.NamedArguments[i].Value.Position, OpCode.MethodNotFound, "set_" + attribute.NamedArguments[i].Name);
                            else ReportError(attribute.NamedArguments[i].Value.Position, OpCode.UnknownIdentifier, attribute.NamedArguments[i].Name);
                            return false;
                        }
                        attribute.NamedArguments[i].SetNames(field.Name, attribute.NamedArguments[i].UpperName);
                        attribute.NamedArguments[i].IsField = true;
                        try {
                            ((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value = ڄ.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value, field.FieldType);
                            if (attribute.NamedArguments[i].Value == null)
                                throw new System.Exception();
                        } catch  {
                            AddDiagnostic(attribute.NamedArguments[i].Value.Position, OpCode.ᢤ, "");
                            return false;
                        }
                    } else {
                        try {
                            if (candidates.GetItem(0).GetParameter(0).Type.TypeCode != 18)
                                ((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value = ڄ.ConstantValue.CloneAs(((CodeModel.ConstantInitializer)attribute.NamedArguments[i].Value).Value, candidates.GetItem(0).GetParameter(0).Type);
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
            if (attribute.IsAspect()) {
                attribute.Aspect = AspectWeaver.BindAspect(attribute, member);
            }
            attribute.Type = null;
            return true;
        }

        protected internal bool ValidateAttributes(ڄ.AttributeList attributes, ScopeContext scope, System.AttributeTargets targets, ڄ.SymbolOwner member, bool aspectsOnly) {
            if (attributes != null) {
                for (int i = 0; i < attributes.Count; i++) {
                    ڄ.AspectDeclaration attribute = attributes[i];
                    if (!attribute.IsAspect() && aspectsOnly)
                        continue;
                    if (!ApplyAttribute((Session)attribute.Session, scope, attribute, member)) {
                        return false;
                    }
                    {
                        ڄ.TypeReference attributeType = ڄ.Helpers.ResolveOwnerType(attribute);
                        if (attributeType == null)
                            return false;
                        if (attributeType.Kind == ڄ.TypeKind.Regular && attributeType.Session != null && !GenericBinder.ValidateGenericClass(this, ((Session)attributeType.Session).RootScope, (ڄ.ClassSymbol)attributeType, aspectsOnly))
                            HasFatalError = true;
                        {
                            System.AttributeUsageAttribute usage = attributeType.AttributeUsage;
                            if (usage != null) {
                                if ((usage.ValidOn & targets) == 0) {
                                    ReportError(attribute.Position, OpCode.CannotApplyAttribute, ڄ.Helpers.GetDisplayTypeName(attributeType));
                                    attribute.Constructor = null;
                                    attribute.Type = null;
                                    return false;
                                }
                                if (!usage.AllowMultiple) {
                                    for (int j = 0; j < i; j++) {
                                        if (ڄ.Helpers.ResolveOwnerType(attributes[j]) == attributeType) {
                                            ReportError(attribute.Position, OpCode.AttributesCanOnlyBeSpecifiedOnce, ڄ.Helpers.GetDisplayTypeName(attributeType));
                                            attribute.Constructor = null;
                                            attribute.Type = null;
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        if (attributeType != null && attributeType == FConditionalTypeDef && member.Accessibility == ڄ.MemberKind.Method) {
                            ڄ.MethodDefinition method = (ڄ.MethodDefinition)member;
                            if (method.Result.Type != null) {
                                ReportError(method, OpCode.ConditionalMethodCannotHaveResultType, "");
                                HasFatalError = true;
                            }
                            {
                                for (int j = 0; j < method.Parameters.Count; j++) {
                                    if (method.Parameters[j].Modifier == ڄ.ParameterMode.Out) {
                                        ReportError(method, OpCode.ConditionalMethodCannotHaveOutParameters, "");
                                        HasFatalError = true;
                                    }
                                }
                            }
                        }
                        string conditions = attributeType.ጄ;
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
                    Session session = ((attributes.Position.File != null) && SourceFilesByName.ContainsKey(attributes.Position.File)) ? SourceFilesByName[attributes.Position.File] : null;
                    if (session == null)
                        session = (Session)scope.aFile;
                    string text = attributes.DocComment;
                    DocCommentResolver.ResolveDocComment(session.RootScope, ref text, member, attributes.Position);
                    attributes.DocComment = text;
                }
            }
            if (aspectsOnly) {
                if (member is ڄ.MemberDefinition) {
                    ڄ.ClassSymbol owner = ((ڄ.MemberDefinition)member).DeclaringType as ڄ.ClassSymbol;
                    if ((owner != null) && (owner.CustomAttributes != null) && ((owner.CustomAttributes.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)) {
                        if (attributes == null) {
                            attributes = new ڄ.AttributeList();
                            ((ڄ.IMemberRef)member).CustomAttributes = attributes;
                        }
                        attributes.Flags |= owner.CustomAttributes.Flags;
                    }
                } else if ((member.Accessibility == ڄ.MemberKind.Type) && (Source != null) && ((Source.Flags & AspectBinding.AttributeFlags.InterfaceFor) != 0)) {
                    if (attributes == null) {
                        attributes = new ڄ.AttributeList();
                        ((ڄ.ClassSymbol)member).CustomAttributes = attributes;
                    }
                    attributes.Flags |= Source.Flags;
                }
            }
            return true;
        }

        public bool CoerceExpression(ScopeContext scope, ڄ.TypeReference targetType, ref ڄ.ExpressionNode value) {
            if (!ValueResolver.ⱴ(this, scope, targetType, ref value))
                return false;
            if ((value != null) && (value.ValueKind == ڄ.ValueKind.MethodAddress) && (targetType != null) && targetType.IsDelegate) {
                ڄ.CallNode creation = new ڄ.CallNode();
                creation.Kind = ڄ.CallKind.Constructor;
                creation.Self = new ڄ.LocalVariableExpression(value.Position, targetType);
                creation.Arguments.Add(value, null, ڄ.ParameterMode.Positional);
                creation.OwnerType = targetType;
                creation.ResolvedType = targetType;
                creation.Position.Assign(value.Position);
                if (!CallBinder.CheckDelegateCreation(this, scope, creation))
                    return false;
                value = creation;
                return true;
            }
            if ((value == null || ((value.ValueKind != ڄ.ValueKind.NewArray) && (value.ValueKind != ڄ.ValueKind.InlineArray) && !CallBinder.Check(this, scope, value))))
                return false;
            if ((ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) && (value.ValueKind == ڄ.ValueKind.MethodAddress))) {
                ڄ.MethodList methods = new ڄ.MethodList();
                ڄ.MethodCallNode call = (ڄ.MethodCallNode)value;
                if (call.Self != null && call.Self.ValueKind == ڄ.ValueKind.TypeName) {
                    ڄ.TypeReference ownerType = ((ڄ.LocalVariableExpression)call.Self).Type;
                    ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                } else {
                    ڄ.TypeReference ownerType = GetArgumentType(scope.ContextReference, call.Self);
                    ownerType.GetMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                    ownerType.GetStaticMethods(ڄ.Helpers.GetTypeRelation(scope.ContextReference, ownerType, false), call.MethodName, methods);
                }
                if (methods.Count != 1 || methods.GetItem(0).GenericParameterCount != 0) {
                    return false;
                }
                {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, methods.GetItem(0), value.Position);
                    ڄ.CallNode creation = new ڄ.CallNode();
                    creation.Position.Assign(value.Position);
                    creation.Self = new ڄ.LocalVariableExpression(null, delegateType);
                    creation.Kind = ڄ.CallKind.Constructor;
                    creation.ResolvedType = delegateType;
                    creation.OwnerType = delegateType;
                    creation.Arguments.Add(value, FDelegateTypeDef, ڄ.ParameterMode.Positional);
                    value = creation;
                    if (!CallBinder.CheckDelegateCreation(this, scope, creation))
                        return false;
                }
                return true;
            }
            if (ڄ.OverloadResolver.Compare(targetType, FDelegateTypeDef, false) || (targetType == null)) {
                if (value.ValueKind == ڄ.ValueKind.AnonymousMethod) {
                    ڄ.TypeReference delegateType = TypeSynthesizer.CreateDelegateType(this, scope, scope.CurrentType, (ڄ.IParameterizedMember)value, value.Position);
                    if (delegateType != null) {
                        ڄ.ExpressionNode call = ExpressionResolver.ResolveCall(this, scope, delegateType, (CodeModel.TypeSymbol)value, null, null);
                        if (call == null)
                            return false;
                        value = call;
                        return true;
                    }
                }
            }
            if ((value.ValueKind == ڄ.ValueKind.AnonymousMethod) && (targetType != null)) {
                value = ExpressionResolver.ResolveCall(this, scope, targetType, (CodeModel.TypeSymbol)value, null, null);
                if (value == null)
                    return false;
                return true;
            }
            if ((value != null) && (value.ValueKind == ڄ.ValueKind.Nil) && (targetType != null)) {
                if (targetType.IsNullable || !targetType.IsValueType) {
                    ((ڄ.LiteralNode)value).LiteralType = targetType;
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
                    value = ValueResolver.CreateProcCallValue(this, scope, value, targetType as ڄ.FutureType, false, true);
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
                queryType = Resolver.ResolveType("SYSTEM.LINQ.PARALLELQUERY"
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
                if ((asParallel.ParameterCount == 1) && (asParallel.GenericParameterCount == 1) && (asParallel.GetParameter(0).Type.Kind == ڄ.TypeKind.GenericInstance) && ڄ.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GenInstType, SequenceType, false) && ڄ.OverloadResolver.Compare(asParallel.GetParameter(0).Type.GetGenInstParam(0), asParallel.GetGenericParameter(0), false))
                    break;
                asParallel = null;
            }
            if (asParallel == null) {
                ReportError(value, OpCode.ᤝ, ""
                    );
                return false;
            }
            ڄ.CallNode call = new ڄ.CallNode();
            call.Method = asParallel;
            call.Kind = ڄ.CallKind.Static;
            call.Arguments.Add(value, InstantiateInterface(SequenceType, new ڄ.TypeReference[] {elementType
            }), ڄ.ParameterMode.Positional);
            call.Arguments.GenericArguments = new System.Collections.Generic.List<ڄ.TypeReference>();
            call.Arguments.GenericArguments.Add(elementType);
            call.ResolvedType = InstantiateInterface(ParallelEnumerableType, new ڄ.TypeReference[] {elementType
            });
            value = call;
            return true;
        }

        internal bool ValidateInitializerItems(ScopeContext scope, ڄ.CompositeValue composite) {
            composite.Type = InferArrayElementType(scope.ContextReference, composite);
            if (composite.Type == null) {
                AddDiagnostic(composite.Items[0].Value, OpCode.ᢤ, ""
                    );
                return false;
            }
            for (int i = 0; i < composite.Items.Count; i++) {
                ڄ.ExpressionNode item = composite.Items[i].Value;
                ڄ.TypeReference itemType = GetArgumentType(scope.ContextReference, item);
                if (((itemType.IsValueType && !itemType.IsNullable && ((itemType.Kind != ڄ.TypeKind.GenericParameter) || itemType.HasIsValueTypeConstraint)) || ((item.ValueKind == ڄ.ValueKind.Constant) || ((item.ValueKind == ڄ.ValueKind.Call) && (((ڄ.CallNode)item).Kind == ڄ.CallKind.Constructor))))) {
                    if (i + 1 < composite.Items.Count) {
                        ReportNotice(composite.Items[i + 1].Value, SignatureFlags.IgnoredItems, ""
                            );
                        for (int j = composite.Items.Count - 1; j > i; j--) {
                            composite.Items.RemoveAt(j);
                        }
                        break;
                    }
                }
                if (i == composite.Items.Count - 1 && !ڄ.OverloadResolver.Compare(itemType, composite.Type, false, null, false)) {
                    item = new ڄ.UnaryNode(item, composite.Type, ڄ.OperatorKind.Cast);
                    item.Position.Assign(item);
                    composite.Items[i].Value = item;
                    if (!CallBinder.Check(this, scope, item))
                        HasFatalError = true;
                }
            }
            return true;
        }

        public override string ValueToString(ڄ.ExpressionNode value) {
            return global::Compiler.Printing.Printer.Format(null, value);
        }

        public static bool IsPureValue(ScopeContext scope, ڄ.ExpressionNode value) {
            if (value.ValueKind == ڄ.ValueKind.Statement) {
                value = ((ڄ.BlockNode)value).ResultExpression;
                if (value == null)
                    return false;
            }
            if (value.ValueKind == ڄ.ValueKind.ᘣ) return true;
            if (value.ValueKind == ڄ.ValueKind.Call) return (((ڄ.CallNode)value).Expression == null) || IsPureValue(scope, ((ڄ.CallNode)value).Expression);
            if (value.ValueKind == ڄ.ValueKind.OutArgument) return IsPureValue(scope, ((ڄ.ByRefArgument)value).Inner);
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
                call.Position.Assign(target);
                call.Self = target;
                call.Method = invoke;
                call.Kind = ڄ.CallKind.Instance;
                call.ResolvedType = invoke.Result.Type;
                call.OwnerType = delegateType;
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
                type.ParentType = FObjectTypeDef;
                type.IsSealed = true;
                type.IsPublic = false;
                type.SetNames("<PrivateImplementationDetails>","<PRIVATEIMPLEMENTATIONDETAILS>");
                RegisterType(type);
                ڄ.MethodDefinition constructor = CreateMethod(type, ".ctor", ".CTOR", ڄ.MethodKind2.Constructor, false, ڄ.AccessLevel.Private);
                constructor.ᛒ = true;
                constructor.Body = new ScopeBlock2(null);
                ExpressionVerifier.CheckObjectCreation(this, constructor.Body as BlockNode2, type, constructor);
                AddCompilerGeneratedAttribute(type);
            }
            return type;
        }

        internal static void CopyGenericParameters(ScopeContext scope, ڄ.ClassSymbol type) {
            for (int i = 0; i < ((ڄ.MethodDefinition)scope.ContextReference).GenericParameterCount; i++) {
                BranoMex.Prirara.Compiler.GenericParam parameter = type.AddGenericParameter();
                ڄ.GenericParameterSymbol source = ((ڄ.MethodDefinition)scope.ContextReference).GetGenericParameter(i);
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

        internal static int FinalizerNameId = ڄ.Helpers.GetStringHash(FinalizerName);

        public class TooManyMessagesException : System.Exception {
        }

#endregion
    }
}
