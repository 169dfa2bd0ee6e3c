namespace FrontEnd
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using CoreModel;
    using global::Metadata;
    using Cecil = Mono.Cecil;

    /// <summary>
    /// The resolver of referenced assemblies (the build sets it as CompilerProject.Resolver): it
    /// loads each reference (and mscorlib) with Mono.Cecil, knows the namespaces and type names
    /// they declare, and makes the compiler's model of a type (a MetadataTypeReference with its
    /// parent, interfaces, generic parameters, methods, fields, constants, properties and
    /// events) the first time the type is asked for. Only what other assemblies may use is
    /// imported: public and protected members, and the internal ones of a friend assembly.
    /// </summary>
    public class AssemblyImporter : TypeResolver
    {
        private static readonly byte[] CompactFrameworkToken = { 0x96, 0x9D, 0xB8, 0x05, 0x3D, 0x33, 0x22, 0xAC };

        private readonly OverloadResolver project;
        private readonly ReferenceResolver cecilResolver;
        private readonly List<LoadedAssembly> assemblies = new List<LoadedAssembly>();

        // Declared types by upper-case dotted full name ("SYSTEM.ENVIRONMENT.SPECIALFOLDER"), and
        // by the same name without generic arity ("SYSTEM.ACTION" for Action, Action`1, ...). The
        // keys compare without case: a unit's uses clause keeps its namespaces as written, and the
        // type resolver joins such a namespace with a type's upper-case key ("System.Text." +
        // "STRINGBUILDER").
        private readonly Dictionary<string, Declared> declared = new Dictionary<string, Declared>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<Declared>> byBaseName = new Dictionary<string, List<Declared>>(StringComparer.OrdinalIgnoreCase);

        // The namespaces that declare types and every namespace above them ("MICROSOFT" for
        // Microsoft.Win32), by upper-case name, with their spelling.
        private readonly Dictionary<string, string> allNamespaces = new Dictionary<string, string>();

        private readonly Dictionary<Cecil.TypeDefinition, MetadataTypeReference> types = new Dictionary<Cecil.TypeDefinition, MetadataTypeReference>();
        private readonly Dictionary<string, MetadataTypeReference> unresolved = new Dictionary<string, MetadataTypeReference>();
        private readonly HashSet<string> misses = new HashSet<string>();
        private readonly Queue<MetadataTypeReference> pending = new Queue<MetadataTypeReference>();
        private readonly List<GenericParameterSymbol> beforeObject = new List<GenericParameterSymbol>();
        private bool draining;
        private Cecil.AssemblyDefinition mscorlib;
        private bool useTypeCache = true;

        public AssemblyImporter(OverloadResolver project)
        {
            this.project = project;
            cecilResolver = new ReferenceResolver(this);
        }

        /// <summary>
        /// Whether a name that no loaded assembly declares is remembered as missing. The build
        /// turns it off once the references are loaded; turning it off forgets the misses.
        /// </summary>
        public bool UseTypeCache
        {
            get { return useTypeCache; }
            set
            {
                useTypeCache = value;
                if (!value) misses.Clear();
            }
        }

        /// <summary>The framework generation of the loaded mscorlib (the emitter's "MDVer").</summary>
        public BranoMex.Prirara.PERWAPI.NetVersion GetMetadataVersion()
        {
            if (mscorlib == null) return BranoMex.Prirara.PERWAPI.NetVersion.Version2;
            Version version = mscorlib.Name.Version;
            if (version.Major < 2)
                return version.Build <= 3300 ? BranoMex.Prirara.PERWAPI.NetVersion.Version1 : BranoMex.Prirara.PERWAPI.NetVersion.Version11;
            if (version.Major >= 4) return BranoMex.Prirara.PERWAPI.NetVersion.Version4;
            if (FindLoaded("System.Core") != null) return BranoMex.Prirara.PERWAPI.NetVersion.Version35;
            if (FindLoaded("WindowsBase") != null) return BranoMex.Prirara.PERWAPI.NetVersion.Version3;
            return BranoMex.Prirara.PERWAPI.NetVersion.Version2;
        }

        /// <summary>Whether the loaded mscorlib is the .NET Compact Framework's (its public key token).</summary>
        public bool IsCompactFramework()
        {
            if (mscorlib == null) return false;
            byte[] token = mscorlib.Name.PublicKeyToken;
            if (token == null || token.Length != CompactFrameworkToken.Length) return false;
            for (int i = 0; i < token.Length; i++)
                if (token[i] != CompactFrameworkToken[i]) return false;
            return true;
        }

        public override AssemblyName LoadAssembly(string file, bool friend, List<string> friendNames)
        {
            string path = Path.GetFullPath(file);
            Cecil.AssemblyDefinition assembly = null;
            foreach (LoadedAssembly loaded in assemblies)
                if (string.Equals(loaded.Path, path, StringComparison.OrdinalIgnoreCase)) assembly = loaded.Definition;
            if (assembly == null)
            {
                Cecil.ReaderParameters parameters = new Cecil.ReaderParameters(Cecil.ReadingMode.Deferred);
                parameters.AssemblyResolver = cecilResolver;
                assembly = Cecil.AssemblyDefinition.ReadAssembly(path, parameters);
                LoadedAssembly existing = FindLoaded(assembly.Name.Name);
                // The same assembly from another place: the first one loaded stays in use.
                if (existing != null && existing.Definition.Name.FullName == assembly.Name.FullName)
                    assembly = existing.Definition;
                else
                    Register(assembly, path, friend);
            }
            if (friendNames != null)
                foreach (Cecil.CustomAttribute attribute in assembly.CustomAttributes)
                    if (attribute.AttributeType.FullName == "System.Runtime.CompilerServices.InternalsVisibleToAttribute" && attribute.ConstructorArguments.Count == 1)
                        friendNames.Add(attribute.ConstructorArguments[0].Value as string);
            return ToAssemblyName(assembly, path);
        }

        public override AssemblyName LoadAssemblyName(string file, bool friend, Assembly assembly)
        {
            return LoadAssembly(assembly != null ? assembly.Location : file, friend, null);
        }

        public override int ReferenceCount { get { return assemblies.Count; } }

        public override AssemblyName GetReference(int index)
        {
            return ToAssemblyName(assemblies[index].Definition, assemblies[index].Path);
        }

        public override TypeReference ResolveType(string name)
        {
            if (name == null) return null;
            Declared entry;
            if (!declared.TryGetValue(name, out entry))
            {
                if (useTypeCache) misses.Add(name);
                return null;
            }
            return Drain(GetType(entry.Definition));
        }

        public override bool TypeExists(string name)
        {
            return name != null && declared.ContainsKey(name);
        }

        public override bool IsKnownType(string name)
        {
            return name != null && (declared.ContainsKey(name) || byBaseName.ContainsKey(name));
        }

        public override TypeReference FindCanonicalUserType(string name)
        {
            Declared entry;
            if (name == null || !declared.TryGetValue(name, out entry) || !IsUsable(entry)) return null;
            return Drain(GetType(entry.Definition));
        }

        public override TypeReference[] FindListOfAlternatesFor(string name)
        {
            List<Declared> entries;
            if (name == null || !byBaseName.TryGetValue(name, out entries)) return null;
            List<TypeReference> result = new List<TypeReference>();
            foreach (Declared entry in entries)
                if (IsUsable(entry)) result.Add(GetType(entry.Definition));
            Drain(null);
            return result.Count == 0 ? null : result.ToArray();
        }

        public override void CollectReferencedTypes(IList<string> namespaces, IList<TypeReference> result)
        {
            foreach (LoadedAssembly assembly in assemblies)
                foreach (Cecil.ModuleDefinition module in assembly.Definition.Modules)
                    foreach (Cecil.TypeDefinition definition in module.Types)
                    {
                        if (!(definition.IsPublic || assembly.Friend) || !namespaces.Contains(definition.Namespace.ToUpperInvariant()))
                            continue;
                        Declared entry;
                        // A type another loaded assembly declared first is that assembly's.
                        if (declared.TryGetValue(KeyOf(definition), out entry) && entry.Definition == definition)
                            result.Add(GetType(definition));
                    }
            Drain(null);
        }

        public override bool IsKnownNamespace(string name)
        {
            return name != null && allNamespaces.ContainsKey(name);
        }

        public override bool AddNamespaces(string name, int index, List<string> list)
        {
            bool found = false;
            foreach (string key in allNamespaces.Keys)
            {
                if (name.Length > 0 && key != name && !key.StartsWith(name + ".", StringComparison.Ordinal)) continue;
                if (!list.Contains(key)) list.Insert(index, key);
                found = true;
            }
            return found;
        }

        public override string GetNamespaceSpelling(string name)
        {
            string spelled;
            return name != null && allNamespaces.TryGetValue(name, out spelled) ? spelled : null;
        }

        /// <summary>
        /// The model of a type a signature names: arrays, pointers, by-refs and generic instances
        /// are built over their element types, generic parameters are the owner's, and a named
        /// type is the loaded assembly's (or, when none declares it, a placeholder of that name).
        /// </summary>
        public TypeReference ConvertType(Cecil.TypeReference type, TypeReference ownerType, MethodSymbol ownerMethod)
        {
            return Drain(Convert(type, ownerType, ownerMethod));
        }

        /// <summary>
        /// The custom attributes of a type or member as the model keeps them (its attribute lists
        /// hold AspectDeclarations: the type and the constant arguments); unreadable ones are left out.
        /// </summary>
        public List<AspectDeclaration> ReadAttributes(IList<Cecil.CustomAttribute> attributes, TypeReference ownerType)
        {
            List<AspectDeclaration> result = new List<AspectDeclaration>();
            foreach (Cecil.CustomAttribute attribute in attributes)
            {
                AspectDeclaration converted = new AspectDeclaration();
                converted.Type = Convert(attribute.AttributeType, ownerType, null);
                try
                {
                    // Reading the blob resolves the enum types of the arguments, which may live in
                    // an assembly that is not referenced.
                    foreach (Cecil.CustomAttributeArgument argument in attribute.ConstructorArguments)
                    {
                        TypeReference type = Convert(argument.Type, ownerType, null);
                        converted.Arguments.Add(AssemblyImporterValues.MakeConstant(type, argument.Value), type, ParameterMode.Positional);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                result.Add(converted);
            }
            Drain(null);
            return result;
        }

        private TypeReference Convert(Cecil.TypeReference type, TypeReference ownerType, MethodSymbol ownerMethod)
        {
            if (type == null) return null;
            if (type is Cecil.GenericParameter)
            {
                Cecil.GenericParameter parameter = (Cecil.GenericParameter)type;
                if (parameter.Type == Cecil.GenericParameterType.Method)
                    return ownerMethod == null ? null : ownerMethod.GetGenericParameter(parameter.Position);
                Cecil.TypeReference owner = parameter.Owner as Cecil.TypeReference;
                TypeReference declaring = owner == null ? ownerType : Convert(owner, ownerType, null);
                return declaring == null ? null : declaring.GetGenericParameter(parameter.Position);
            }
            if (type is Cecil.ArrayType)
            {
                Cecil.ArrayType array = (Cecil.ArrayType)type;
                TypeReference element = Convert(array.ElementType, ownerType, ownerMethod);
                if (element == null) return null;
                return array.IsVector ? element.GetAsSimpleArray() : element.GetAsMultiDimArray(array.Rank);
            }
            if (type is Cecil.ByReferenceType)
            {
                TypeReference element = Convert(((Cecil.ByReferenceType)type).ElementType, ownerType, ownerMethod);
                return element == null ? null : element.GetAsByRef();
            }
            if (type is Cecil.PointerType)
            {
                TypeReference element = Convert(((Cecil.PointerType)type).ElementType, ownerType, ownerMethod);
                return element == null ? null : element.GetAsUnmanagedPointer();
            }
            if (type is Cecil.GenericInstanceType)
            {
                Cecil.GenericInstanceType instance = (Cecil.GenericInstanceType)type;
                TypeReference definition = Convert(instance.ElementType, ownerType, ownerMethod);
                List<TypeReference> arguments = new List<TypeReference>();
                foreach (Cecil.TypeReference argument in instance.GenericArguments)
                    arguments.Add(Convert(argument, ownerType, ownerMethod));
                return project.InstantiateInterface(definition, arguments);
            }
            if (type is Cecil.FunctionPointerType)
                return LookUp("SYSTEM.INTPTR", "System.IntPtr");
            if (type is Cecil.TypeSpecification)
                // Required and optional modifiers, pinned and sentinel: the type they wrap.
                return Convert(((Cecil.TypeSpecification)type).ElementType, ownerType, ownerMethod);
            Cecil.TypeDefinition own = type as Cecil.TypeDefinition;
            if (own != null && types.ContainsKey(own)) return types[own];
            return LookUp(KeyOf(type), DisplayNameOf(type));
        }

        private TypeReference LookUp(string key, string displayName)
        {
            Declared entry;
            if (declared.TryGetValue(key, out entry)) return GetType(entry.Definition);
            MetadataTypeReference placeholder;
            if (!unresolved.TryGetValue(key, out placeholder))
            {
                placeholder = new MetadataTypeReference(this, null, false, project);
                placeholder.SetNames(displayName, key);
                unresolved.Add(key, placeholder);
            }
            return placeholder;
        }

        /// <summary>
        /// The model of a declared type, made once. A new type is queued: Drain fills its header
        /// and members, so a type's members are read without reading every type they name.
        /// </summary>
        private MetadataTypeReference GetType(Cecil.TypeDefinition definition)
        {
            MetadataTypeReference type;
            if (types.TryGetValue(definition, out type)) return type;
            LoadedAssembly owner = FindLoaded(definition.Module.Assembly.Name.Name);
            type = new MetadataTypeReference(this, definition, owner != null && owner.Friend, project);
            type.SetNames(DisplayNameOf(definition), KeyOf(definition));
            types.Add(definition, type);
            pending.Enqueue(type);
            return type;
        }

        private TypeReference Drain(TypeReference result)
        {
            if (draining) return result;
            draining = true;
            try
            {
                while (pending.Count > 0) Fill(pending.Dequeue());
                // a parameter read before System.Object was known (the system types' first fill) gets it as "no class constraint" now
                if (project.FObjectTypeDef != null && beforeObject.Count > 0)
                {
                    foreach (GenericParameterSymbol parameter in beforeObject) parameter.ComputeConstraints();
                    beforeObject.Clear();
                }
            }
            finally
            {
                draining = false;
            }
            return result;
        }

        private void Fill(MetadataTypeReference type)
        {
            Cecil.TypeDefinition definition = type.Reference;
            if (definition.IsNested) type.NestedIn = GetType(definition.DeclaringType);
            for (int i = 0; i < definition.GenericParameters.Count; i++)
                type.AddGenericParameter(MakeGenericParameter(definition.GenericParameters[i], type, null, i));
            for (int i = 0; i < definition.GenericParameters.Count; i++)
                AddConstraints(definition.GenericParameters[i], type.GetGenericParameter(i), type, null);
            if (definition.BaseType != null) type.ParentType = Convert(definition.BaseType, type, null);
            foreach (Cecil.InterfaceImplementation implementation in definition.Interfaces)
                type.AddInterface(Convert(implementation.InterfaceType, type, null));
            foreach (Cecil.TypeDefinition nested in definition.NestedTypes)
                if (IsVisible(nested, type.IsFriend)) type.NestedTypes.Add(GetType(nested));

            Dictionary<Cecil.MethodDefinition, MethodSymbol> methods = new Dictionary<Cecil.MethodDefinition, MethodSymbol>();
            foreach (Cecil.MethodDefinition method in definition.Methods)
            {
                if (!IsVisible(method, type.IsFriend)) continue;
                MethodSymbol symbol = MakeMethod(method, type);
                methods.Add(method, symbol);
                type.AddMember(symbol);
            }
            foreach (Cecil.FieldDefinition field in definition.Fields)
                if (IsVisible(field, type.IsFriend) && !(field.IsSpecialName && field.IsRuntimeSpecialName))
                    type.AddMember(MakeField(field, type));
            foreach (Cecil.PropertyDefinition property in definition.Properties)
            {
                MethodSymbol getter = Accessor(methods, property.GetMethod), setter = Accessor(methods, property.SetMethod);
                if (getter != null || setter != null) type.AddMember(new MetadataProperty(property.Name, getter, setter));
            }
            foreach (Cecil.EventDefinition @event in definition.Events)
            {
                MethodSymbol add = Accessor(methods, @event.AddMethod), remove = Accessor(methods, @event.RemoveMethod);
                if (add != null || remove != null)
                    type.AddMember(new MetadataEvent(this, @event, type, add, remove, Accessor(methods, @event.InvokeMethod)));
            }
        }

        private static MethodSymbol Accessor(Dictionary<Cecil.MethodDefinition, MethodSymbol> methods, Cecil.MethodDefinition method)
        {
            MethodSymbol symbol;
            return method != null && methods.TryGetValue(method, out symbol) ? symbol : null;
        }

        private GenericParameterSymbol MakeGenericParameter(Cecil.GenericParameter parameter, TypeReference ownerType, MethodSymbol ownerMethod, int index)
        {
            BranoMex.Prirara.Compiler.GenericParam result = new BranoMex.Prirara.Compiler.GenericParam(ownerType, ownerMethod, parameter, project);
            result.SetParameterNo(index);
            result.SetNames(parameter.Name, parameter.Name.ToUpperInvariant());
            if (parameter.IsCovariant) result.SetVariance(GenericVariance.Covariant);
            else if (parameter.IsContravariant) result.SetVariance(GenericVariance.Contravariant);
            result.SetIsReference(parameter.HasReferenceTypeConstraint);
            result.SetEmptyPublicCtors(parameter.HasDefaultConstructorConstraint);
            return result;
        }

        private void AddConstraints(Cecil.GenericParameter parameter, GenericParameterSymbol symbol, TypeReference ownerType, MethodSymbol ownerMethod)
        {
            foreach (Cecil.GenericParameterConstraint constraint in parameter.Constraints)
            {
                TypeReference type = Convert(constraint.ConstraintType, ownerType, ownerMethod);
                if (type == null) continue;
                if (!MetadataTypeReference.IsNamed(constraint.ConstraintType, "System.ValueType")) ((BranoMex.Prirara.Compiler.GenericParam)symbol).AddConstraint(type);
            }
            // Interfaces become Interfaces, a class constraint becomes Wrapped.
            symbol.ComputeConstraints();
            if (project.FObjectTypeDef == null) beforeObject.Add(symbol);
        }

        private MethodSymbol MakeMethod(Cecil.MethodDefinition method, MetadataTypeReference type)
        {
            MethodSymbol symbol = new MethodSymbol();
            symbol.Name = method.Name;
            symbol.DeclaringType = type;
            symbol.IsStatic = method.IsStatic;
            symbol.IsAbstract = method.IsAbstract;
            symbol.IsSpecialName = method.IsSpecialName;
            symbol.IsFinal = method.IsFinal;
            // The access the method is declared with, as a field's (below) is read.
            symbol.Visibility = method.IsPublic ? AccessLevel.Public : method.IsFamily ? AccessLevel.Protected
                : method.IsFamilyOrAssembly ? AccessLevel.AssemblyOrProtected : method.IsFamilyAndAssembly ? AccessLevel.AssemblyAndProtected
                : method.IsAssembly ? AccessLevel.Assembly : AccessLevel.Private;
            symbol.Flags = method.IsAbstract ? MethodFlags.Abstract : !method.IsVirtual ? MethodFlags.None : method.IsNewSlot ? MethodFlags.Virtual : MethodFlags.Override;
            if (method.IsConstructor) symbol.MethodKind = method.IsStatic ? MethodKind2.ClassConstructor : MethodKind2.Constructor;
            else if (method.Name == "Finalize" && method.IsVirtual && !method.HasParameters) symbol.MethodKind = MethodKind2.Finalizer;
            for (int i = 0; i < method.GenericParameters.Count; i++)
                symbol.AddGenericParameter(MakeGenericParameter(method.GenericParameters[i], null, symbol, i));
            for (int i = 0; i < method.GenericParameters.Count; i++)
                AddConstraints(method.GenericParameters[i], symbol.GetGenericParameter(i), type, symbol);
            foreach (Cecil.ParameterDefinition parameter in method.Parameters)
            {
                MetadataParameter converted = new MetadataParameter(this, parameter.ParameterType, parameter, type, symbol);
                converted.Name = parameter.Name;
                if (parameter.ParameterType is Cecil.ByReferenceType)
                    converted.Modifier = parameter.IsOut && !parameter.IsIn ? ParameterMode.Out : ParameterMode.Var;
                foreach (Cecil.CustomAttribute attribute in parameter.CustomAttributes)
                    if (attribute.AttributeType.FullName == "System.ParamArrayAttribute") converted.IsParams = true;
                symbol.AddParameter(converted);
            }
            symbol.Result = new MetadataParameter(this, method.ReturnType, null, type, symbol);
            if (method.IsSpecialName && method.IsStatic && method.Name.StartsWith("op_", StringComparison.Ordinal))
            {
                OperatorKind kind;
                if (Operators.TryGetValue(method.Name, out kind))
                {
                    symbol.MethodKind = MethodKind2.Operator;
                    symbol.OperatorKind = kind;
                }
            }
            if (method.HasCustomAttributes)
                foreach (AspectDeclaration attribute in ReadAttributes(method.CustomAttributes, type))
                    symbol.AddAttribute(attribute);
            return symbol;
        }

        private FieldSymbol MakeField(Cecil.FieldDefinition field, MetadataTypeReference type)
        {
            TypeReference fieldType = Convert(field.FieldType, type, null);
            FieldSymbol symbol;
            if (field.IsLiteral)
            {
                ConstantSymbol constant = new ConstantSymbol();
                if (field.HasConstant) constant.Value = AssemblyImporterValues.MakeValue(fieldType, field.Constant);
                symbol = constant;
            }
            else
                symbol = new FieldSymbol();
            symbol.Name = field.Name;
            symbol.DeclaringType = type;
            symbol.IsStatic = field.IsStatic;
            symbol.FieldType = fieldType;
            symbol.IsInitOnly = field.IsInitOnly;
            symbol.IsVolatile = field.FieldType is Cecil.RequiredModifierType
                && ((Cecil.RequiredModifierType)field.FieldType).ModifierType.FullName == "System.Runtime.CompilerServices.IsVolatile";
            symbol.Visibility = field.IsPublic ? MemberVisibility.Public : field.IsFamily ? MemberVisibility.Protected
                : field.IsFamilyOrAssembly ? MemberVisibility.AssemblyOrProtected : field.IsFamilyAndAssembly ? MemberVisibility.AssemblyAndProtected
                : field.IsAssembly ? MemberVisibility.Assembly : MemberVisibility.Private;
            return symbol;
        }

        internal static readonly Dictionary<string, OperatorKind> Operators = new Dictionary<string, OperatorKind>
        {
            { "op_Addition", OperatorKind.Add }, { "op_Subtraction", OperatorKind.Subtract }, { "op_Multiply", OperatorKind.Multiply },
            { "op_Division", OperatorKind.Divide }, { "op_Modulus", OperatorKind.Modulo }, { "op_LeftShift", OperatorKind.ShiftLeft },
            { "op_RightShift", OperatorKind.ShiftRight }, { "op_BitwiseAnd", OperatorKind.And }, { "op_BitwiseOr", OperatorKind.Or },
            { "op_ExclusiveOr", OperatorKind.Xor }, { "op_Equality", OperatorKind.Equal }, { "op_Inequality", OperatorKind.NotEqual },
            { "op_LessThan", OperatorKind.Less }, { "op_LessThanOrEqual", OperatorKind.LessOrEqual }, { "op_GreaterThan", OperatorKind.Greater },
            { "op_GreaterThanOrEqual", OperatorKind.GreaterOrEqual }, { "op_In", OperatorKind.In }, { "op_LogicalNot", OperatorKind.Not },
            { "op_OnesComplement", OperatorKind.BitwiseNot }, { "op_UnaryNegation", OperatorKind.Minus }, { "op_UnaryPlus", OperatorKind.Plus },
            { "op_Increment", OperatorKind.Increment }, { "op_Decrement", OperatorKind.Decrement }, { "op_Implicit", OperatorKind.Implicit },
            { "op_Explicit", OperatorKind.Explicit },
        };

        private static bool IsVisible(Cecil.TypeDefinition nested, bool friend)
        {
            return nested.IsNestedPublic || nested.IsNestedFamily || nested.IsNestedFamilyOrAssembly
                || (friend && (nested.IsNestedAssembly || nested.IsNestedFamilyAndAssembly));
        }

        private static bool IsVisible(Cecil.MethodDefinition method, bool friend)
        {
            return method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly || (friend && (method.IsAssembly || method.IsFamilyAndAssembly));
        }

        private static bool IsVisible(Cecil.FieldDefinition field, bool friend)
        {
            return field.IsPublic || field.IsFamily || field.IsFamilyOrAssembly || (friend && (field.IsAssembly || field.IsFamilyAndAssembly));
        }

        /// <summary>Whether code of this project may name the type: public (down its nesting), or declared in a friend assembly.</summary>
        private static bool IsUsable(Declared entry)
        {
            if (entry.Owner.Friend) return true;
            for (Cecil.TypeDefinition type = entry.Definition; type != null; type = type.DeclaringType)
                if (!(type.IsPublic || type.IsNestedPublic)) return false;
            return true;
        }

        private void Register(Cecil.AssemblyDefinition assembly, string path, bool friend)
        {
            LoadedAssembly loaded = new LoadedAssembly(assembly, path, friend);
            assemblies.Add(loaded);
            cecilResolver.AddSearchDirectory(Path.GetDirectoryName(path));
            if (assembly.Name.Name == "mscorlib") mscorlib = assembly;
            foreach (Cecil.ModuleDefinition module in assembly.Modules)
                foreach (Cecil.TypeDefinition type in module.Types)
                    Register(type, loaded);
            misses.Clear();
        }

        private void Register(Cecil.TypeDefinition type, LoadedAssembly owner)
        {
            string key = KeyOf(type);
            if (!declared.ContainsKey(key))
            {
                Declared entry = new Declared(type, owner);
                declared.Add(key, entry);
                int tick = key.LastIndexOf('`');
                string baseName = tick < 0 || key.IndexOf('.', tick) >= 0 ? key : key.Substring(0, tick);
                List<Declared> list;
                if (!byBaseName.TryGetValue(baseName, out list)) byBaseName.Add(baseName, list = new List<Declared>());
                list.Add(entry);
            }
            if (!type.IsNested && type.Namespace.Length > 0)
            {
                string spelled = type.Namespace;
                for (int dot = spelled.Length; dot > 0; dot = spelled.LastIndexOf('.', dot - 1))
                {
                    string part = spelled.Substring(0, dot);
                    if (allNamespaces.ContainsKey(part.ToUpperInvariant())) break;
                    allNamespaces.Add(part.ToUpperInvariant(), part);
                }
            }
            foreach (Cecil.TypeDefinition nested in type.NestedTypes)
                Register(nested, owner);
        }

        private LoadedAssembly FindLoaded(string name)
        {
            foreach (LoadedAssembly assembly in assemblies)
                if (string.Equals(assembly.Definition.Name.Name, name, StringComparison.OrdinalIgnoreCase)) return assembly;
            return null;
        }

        /// <summary>The dotted full name: a nested type follows its declaring type after a dot.</summary>
        private static string DisplayNameOf(Cecil.TypeReference type)
        {
            if (type.DeclaringType != null) return DisplayNameOf(type.DeclaringType) + "." + type.Name;
            return type.Namespace.Length == 0 ? type.Name : type.Namespace + "." + type.Name;
        }

        private static string KeyOf(Cecil.TypeReference type)
        {
            return DisplayNameOf(type).ToUpperInvariant();
        }

        private static AssemblyName ToAssemblyName(Cecil.AssemblyDefinition assembly, string path)
        {
            Cecil.AssemblyNameDefinition name = assembly.Name;
            AssemblyName result = new AssemblyName();
            result.Name = name.Name;
            result.Version = name.Version;
            result.CultureInfo = string.IsNullOrEmpty(name.Culture) ? System.Globalization.CultureInfo.InvariantCulture : new System.Globalization.CultureInfo(name.Culture);
            if (name.PublicKey != null && name.PublicKey.Length > 0)
            {
                result.SetPublicKey(name.PublicKey);
                result.Flags |= AssemblyNameFlags.PublicKey;
            }
            else if (name.PublicKeyToken != null && name.PublicKeyToken.Length > 0)
                result.SetPublicKeyToken(name.PublicKeyToken);
            if (name.IsRetargetable) result.Flags |= AssemblyNameFlags.Retargetable;
            result.CodeBase = path;
            return result;
        }

        private sealed class LoadedAssembly
        {
            public LoadedAssembly(Cecil.AssemblyDefinition definition, string path, bool friend)
            {
                Definition = definition;
                Path = path;
                Friend = friend;
            }

            public Cecil.AssemblyDefinition Definition { get; private set; }
            public string Path { get; private set; }
            public bool Friend { get; private set; }
        }

        private sealed class Declared
        {
            public Declared(Cecil.TypeDefinition definition, LoadedAssembly owner)
            {
                Definition = definition;
                Owner = owner;
            }

            public Cecil.TypeDefinition Definition { get; private set; }
            public LoadedAssembly Owner { get; private set; }
        }

        /// <summary>
        /// Finds the assemblies Mono.Cecil needs while it reads metadata (the enum types of
        /// attribute arguments): a loaded reference first, else the folders of the loaded ones.
        /// </summary>
        private sealed class ReferenceResolver : Cecil.DefaultAssemblyResolver
        {
            private readonly AssemblyImporter importer;

            public ReferenceResolver(AssemblyImporter importer)
            {
                this.importer = importer;
            }

            public override Cecil.AssemblyDefinition Resolve(Cecil.AssemblyNameReference name, Cecil.ReaderParameters parameters)
            {
                LoadedAssembly loaded = importer.FindLoaded(name.Name);
                if (loaded != null) return loaded.Definition;
                return base.Resolve(name, parameters);
            }
        }
    }
}
