namespace Metadata
{
    using System;
    using CoreModel;
    using Cecil = Mono.Cecil;

    /// <summary>
    /// A type read from a referenced assembly (FrontEnd.AssemblyImporter makes them; the aspect binder
    /// casts an external type to it to reach its metadata). Its header (parent, interfaces,
    /// generic parameters) and members are filled in by the importer right after it is made;
    /// the custom attributes are read on first use.
    /// </summary>
    public partial class MetadataTypeReference : ClassSymbol
    {
        private readonly FrontEnd.AssemblyImporter importer;
        private readonly Cecil.TypeDefinition definition;
        private readonly bool friend;
        private bool attributesRead;
        private bool? isFlags;

        public MetadataTypeReference(FrontEnd.AssemblyImporter importer, Cecil.TypeDefinition definition, bool friend, OverloadResolver resolver)
            : base(definition, resolver)
        {
            this.importer = importer;
            this.definition = definition;
            this.friend = friend;
            ResolveStage = 4; // compiled already: EnsureTypeMembersResolved has nothing to check in it
            if (definition != null)
            {
                IsValueType = definition.IsValueType && !IsNamed(definition, "System.Enum");
                IsInterface = definition.IsInterface;
                IsSealed = definition.IsSealed;
                IsPublic = definition.IsNested ? (definition.IsNestedPublic || (friend && (definition.IsNestedAssembly || definition.IsNestedFamilyOrAssembly))) : (definition.IsPublic || friend);
            }
        }

        /// <summary>The type's metadata row; null for a type named by a signature that no loaded assembly declares.</summary>
        public Cecil.TypeDefinition Reference { get { return definition; } }

        /// <summary>Whether the assembly declaring the type lets this project see its internals.</summary>
        public bool IsFriend { get { return friend; } }

        public override bool IsExternal { get { return true; } }

        /// <summary>The display name of the assembly that declares the type.</summary>
        public override string FullModule { get { return definition == null ? "" : definition.Module.Assembly.Name.FullName; } }
        public override string Module { get { return definition == null ? "" : definition.Module.Assembly.Name.Name; } }
        public override bool IsEnum { get { return definition != null && definition.BaseType != null && IsNamed(definition.BaseType, "System.Enum"); } }

        /// <summary>An enum's code is 203, as a declared enum's (ParserType gives it); the others' come from their name.</summary>
        public override int TypeCode { get { return IsEnum ? 203 : base.TypeCode; } set { base.TypeCode = value; } }

        /// <summary>An enum's lowest and highest value (of its constants), as a declared enum's; the others keep the defaults.</summary>
        public override long Low { get { return (IsEnum ? System.Linq.Enumerable.Min(GetConsts(TypeFindMethodsMask.None), c => (long?)c.Value.AsInt64) : null) ?? base.Low; } }
        public override long High { get { return (IsEnum ? System.Linq.Enumerable.Max(GetConsts(TypeFindMethodsMask.None), c => (long?)c.Value.AsInt64) : null) ?? base.High; } }

        /// <summary>
        /// String's + is its static Concat over strings (two to four of them, or an array of them):
        /// the validator binds a + b with it and folds a + b + c into one call
        /// (ValidatorBase.BindBinaryOperator); every type's other operators are its op_ methods.
        /// </summary>
        public override void GetBinOperators(OperatorKind op, MethodList methods)
        {
            if (op == OperatorKind.Add && TypeCode == Helpers.StringKind)
            {
                MethodList concat = new MethodList();
                GetStaticMethods(TypeFindMethodsMask.All, "CONCAT", concat);
                for (int i = 0; i < concat.Count; i++)
                {
                    MethodSymbol method = concat.GetItem(i);
                    bool strings = method.ParameterCount >= 1;
                    for (int p = 0; p < method.ParameterCount && strings; p++)
                    {
                        TypeReference type = method.GetParameter(p).Type;
                        strings = type != null && (type.TypeCode == Helpers.StringKind
                            || (method.ParameterCount == 1 && type.IsArray && type.SubType != null && type.SubType.TypeCode == Helpers.StringKind));
                    }
                    if (strings && (method.ParameterCount >= 2 || method.GetParameter(0).Type.IsArray) && !methods.ContainsSignature(method))
                        methods.Add(method);
                }
            }
            base.GetBinOperators(op, methods);
        }

        public override bool IsDelegate
        {
            get { return definition != null && definition.BaseType != null && IsNamed(definition.BaseType, "System.MulticastDelegate"); }
        }

        public override bool IsStatic { get { return definition != null && definition.IsAbstract && definition.IsSealed && !definition.IsInterface; } }

        public override bool IsEnumFlags
        {
            get
            {
                if (isFlags == null)
                {
                    isFlags = false;
                    if (IsEnum)
                        foreach (Cecil.CustomAttribute attribute in definition.CustomAttributes)
                            if (IsNamed(attribute.AttributeType, "System.FlagsAttribute")) isFlags = true;
                }
                return isFlags.Value;
            }
        }

        /// <summary>The indexed property [DefaultMember] names (List`1's Item), which x[i] reads; null for none.</summary>
        public override string GetDefaultPropertyName()
        {
            if (definition != null)
                foreach (Cecil.CustomAttribute attribute in definition.CustomAttributes)
                    if (IsNamed(attribute.AttributeType, "System.Reflection.DefaultMemberAttribute")) return attribute.ConstructorArguments[0].Value as string;
            return base.GetDefaultPropertyName();
        }

        public override AccessLevel NestedAccess
        {
            get
            {
                if (definition == null || !definition.IsNested) return base.NestedAccess;
                if (definition.IsNestedPublic) return AccessLevel.Public;
                if (definition.IsNestedFamily) return AccessLevel.Protected;
                if (definition.IsNestedFamilyOrAssembly) return AccessLevel.AssemblyOrProtected;
                if (definition.IsNestedFamilyAndAssembly) return AccessLevel.AssemblyAndProtected;
                if (definition.IsNestedAssembly) return AccessLevel.Assembly;
                return AccessLevel.Private;
            }
        }

        public override int CustomAttributeCount
        {
            get
            {
                ReadAttributes();
                return base.CustomAttributeCount;
            }
        }

        public override CustomAttribute GetScope(int index)
        {
            ReadAttributes();
            return base.GetScope(index);
        }

        private void ReadAttributes()
        {
            if (attributesRead) return;
            attributesRead = true;
            if (definition != null && definition.HasCustomAttributes)
                foreach (AspectDeclaration attribute in importer.ReadAttributes(definition.CustomAttributes, this))
                    AddCustomAttribute(attribute);
        }

        internal static bool IsNamed(Cecil.TypeReference type, string fullName)
        {
            return type != null && type.FullName == fullName;
        }
    }

    /// <summary>
    /// A parameter or result of an imported method: its type is converted from the signature on
    /// first use, so reading a type's methods does not load every type their signatures name.
    /// </summary>
    public partial class MetadataParameter : ParameterSymbol
    {
        private readonly FrontEnd.AssemblyImporter importer;
        private readonly Cecil.TypeReference signatureType;
        private readonly TypeReference ownerType;
        private readonly MethodSymbol ownerMethod;
        private readonly Cecil.ParameterDefinition definition;
        private TypeReference type;
        private ExpressionNode defaultValue;
        private bool converted, defaultRead;

        public MetadataParameter(FrontEnd.AssemblyImporter importer, Cecil.TypeReference signatureType, Cecil.ParameterDefinition definition, TypeReference ownerType, MethodSymbol ownerMethod)
        {
            this.importer = importer;
            this.signatureType = signatureType;
            this.definition = definition;
            this.ownerType = ownerType;
            this.ownerMethod = ownerMethod;
        }

        /// <summary>The declared type (for a var or out parameter, the type it refers to); null for a void result.</summary>
        public override TypeReference Type
        {
            get
            {
                if (!converted)
                {
                    converted = true;
                    Cecil.TypeReference signature = signatureType;
                    if (signature is Cecil.ByReferenceType) signature = ((Cecil.ByReferenceType)signature).ElementType;
                    type = MetadataTypeReference.IsNamed(signature, "System.Void") ? null : importer.ConvertType(signature, ownerType, ownerMethod);
                }
                return type;
            }
            set
            {
                converted = true;
                type = value;
            }
        }

        /// <summary>The default value of an optional parameter; null when the parameter is required.</summary>
        public override ExpressionNode DefaultValue
        {
            get
            {
                if (!defaultRead)
                {
                    defaultRead = true;
                    if (definition != null && definition.HasDefault && definition.HasConstant)
                        defaultValue = AssemblyImporterValues.MakeConstant(Type, definition.Constant);
                }
                return defaultValue;
            }
            set
            {
                defaultRead = true;
                defaultValue = value;
            }
        }
    }

    /// <summary>A property of an imported type: its accessors and the type it reads.</summary>
    public class MetadataProperty : IMemberRef, IProperty, IParameterizedMember
    {
        private readonly MethodSymbol getter, setter;

        public MetadataProperty(string name, MethodSymbol getter, MethodSymbol setter)
            : base((getter ?? setter).DeclaringType as ClassSymbol)
        {
            Name = name;
            this.getter = getter;
            this.setter = setter;
            IsStatic = (getter ?? setter).IsStatic;
        }

        public override MemberKind Kind { get { return MemberKind.Property; } }
        public MethodSymbol ReadMethod { get { return getter; } }
        public MethodSymbol ImplementedAccessor { get { return setter; } }

        public override TypeReference ReturnType
        {
            get
            {
                if (getter != null) return getter.Result.Type;
                return setter.GetParameter(setter.ParameterCount - 1).Type;
            }
        }

        /// <summary>The index parameters (a setter's last parameter is the value, not an index).</summary>
        public int ParameterCount { get { return getter != null ? getter.ParameterCount : setter.ParameterCount - 1; } }
        public ParameterSymbol GetParameter(int index) { return (getter ?? setter).GetParameter(index); }
        ParameterSymbol IParameterizedMember.Result { get { return new ParameterSymbol(null, ReturnType); } }
    }

    /// <summary>An event of an imported type: its add, remove and raise methods.</summary>
    public partial class MetadataEvent : IMemberRef, IEvent
    {
        private readonly FrontEnd.AssemblyImporter importer;
        private readonly Cecil.EventDefinition definition;
        private readonly TypeReference ownerType;

        public MetadataEvent(FrontEnd.AssemblyImporter importer, Cecil.EventDefinition definition, TypeReference ownerType, MethodSymbol add, MethodSymbol remove, MethodSymbol raise)
            : base(ownerType as ClassSymbol)
        {
            this.importer = importer;
            this.definition = definition;
            this.ownerType = ownerType;
            Name = definition.Name;
            AddMethod = add;
            SetMethod = remove;
            GetMethod = raise;
            IsStatic = (add ?? remove).IsStatic;
        }

        public override MemberKind Kind { get { return MemberKind.Event; } }
        public MethodSymbol AddMethod { get; private set; }

        /// <summary>The remove method.</summary>
        public MethodSymbol SetMethod { get; private set; }

        /// <summary>The raise method, when the event has one.</summary>
        public MethodSymbol GetMethod { get; private set; }
        public override TypeReference ReturnType { get { return importer.ConvertType(definition.EventType, ownerType, null); } }
    }

    /// <summary>Constants read from metadata (field values, parameter defaults, attribute arguments).</summary>
    internal static class AssemblyImporterValues
    {
        /// <summary>A constant of the given type holding value; null when the value has no constant form.</summary>
        internal static CodeModel.ConstantInitializer MakeConstant(TypeReference type, object value)
        {
            ConstantValue constant = MakeValue(type, value);
            if (constant == null) return null;
            CodeModel.ConstantInitializer result = new CodeModel.ConstantInitializer(constant.DeclaredType);
            result.Value = constant;
            return result;
        }

        internal static ConstantValue MakeValue(TypeReference type, object value)
        {
            // A System.Type argument is kept as its type name, the form the attribute readers take
            // (OverloadResolver.ReadAttributes parses it back).
            if (value is Cecil.TypeReference) value = ((Cecil.TypeReference)value).FullName.Replace('/', '.');
            // a null (a class-typed parameter's nil default) stays untyped, as nil is
            ConstantValue constant = new ConstantValue(value == null ? null : type);
            try
            {
                constant.Value = value;
            }
            catch (Exception)
            {
                return null;
            }
            return constant;
        }
    }
}
