namespace CoreModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Kind of a type in the compiler's model.
    /// </summary>
    public enum TypeKind
    {
        Regular,
        Array,
        MultiDimArray,
        Pointer,
        ByRef,
        Modified,
        GenericParameter,
        GenericFreeParameter,
        GenericInstance,
        Composite,
        TypeLink,
        GenericArity,

        /// <summary>A forward-declared type not resolved yet.</summary>
        Reference,

        /// <summary>The dynamic type (late-bound calls, shown as "dynamic").</summary>
        Dynamic,

        /// <summary>A delegate type (the code model's metaclass view reports itself so).</summary>
        Delegate,

        /// <summary>TypeResolver's name for a plain declared type (the same as Regular).</summary>
        Class = Regular,
        // the builders' names: a type not resolved yet, a type link
        Unresolved = Reference, Link = TypeLink,
        // ExpressionPumper's: an array with bounds (its nested get/set/address methods), a generic
        // parameter (a receiver of that type is boxed)
        ᓵ = MultiDimArray, ᓶ = GenericParameter,
        // CompilerProject's: a plain declared type (its lookups then see the assembly's own members)
        ᓰ = Regular,
        // the code generator's: an array with declared bounds (ArrayType's LowBounds/HighBounds),
        // an array of open length (ArrayTypeBase's ElementType)
        StaticArray = MultiDimArray, DynamicArray = Array,
        // FrontEnd/ExpressionParser.cs's: an instantiated generic type
        ᓷ = GenericInstance,

        /// <summary>
        /// The type of an untyped nil (ExpressionEmitter's conversion skips the cast of nil to a
        /// class). The model gives nil no type of its own (LiteralNode.LiteralType is null until
        /// the nil takes its target's type), so no type reports this kind.
        /// </summary>
        Nil = Delegate + 1,
        // ExpressionParser2's: a plain type read from metadata (IsExternal), whose value a with
        // item copies; one over a source record is held by reference
        Simple = Regular,
        // DeclarationParser's (SubstituteTypeParameters): a set, nullable and sequence type of their
        // own kind; no type of the model has these (a set is an OrdinalTypeElement, a nullable or
        // sequence a GenericInstance)
        Set = Nil + 1, Nullable, Sequence,
    }

    /// <summary>The class of an operator method a lookup asks for.</summary>
    public enum OperatorKind
    {
        Unary,
        Binary,
        Conversion,
        Comparison,
        Add, Subtract, Multiply, Divide, IntDivide, Modulo, ShiftLeft, ShiftRight,
        And, Or, Xor, Equal, NotEqual, Less, LessOrEqual, Greater, GreaterOrEqual,
        In, Is, IsNot, As, Implicit, Explicit,
        NotIn, Coalesce,
        LogicalAnd, Not, Minus, Plus, BitwiseNot, Dereference, AddressOf, Increment, Decrement,
        Implies,

        // The rest of the unary operators (the files also name this enum UnaryOperator): assigned(),
        // the casts and conversions; a cast's user operators are op_Explicit/op_Implicit.
        Assigned, NotAssigned, Cast, Convert, InterfaceCast,
        // a binary node that assigns (CodeGenerator.EmitBinaryOperation emits only its left side)
        Assign,
        // aliases stand after the plain members: a member written after an alias takes the alias's value + 1
        IntegerDivide = IntDivide, Modulus = Modulo,
        Negate = Minus, UnaryMinus = Minus, Negative = Minus, IsAssigned = Assigned, TypeCast = Cast,
        ExplicitCast = Explicit, ImplicitCast = Implicit, ImplicitConvert = Implicit,
        // The back end's names (App/Codegen) for the binary operators.
        Addition = Add, Subtraction = Subtract, Multiplication = Multiply, Division = Divide, IntegerDivision = IntDivide,
        LeftShift = ShiftLeft, RightShift = ShiftRight, BooleanAnd = And, BooleanOr = Or, BooleanXor = Xor,
        Div = Divide, BitwiseAnd = And, BitwiseOr = Or, BitwiseXor = Xor,
    }

    public enum GenericVariance
    {
        None,
        Covariant,
        Contravariant,
    }

    /// <summary>
    /// The relation of the code doing a member lookup to the type looked in (callers also name it
    /// ᄔ): Helpers.GetTypeRelation and BuildRelationFlags build it, the lookups take it, and
    /// Helpers.IsAccessible checks a member's AccessLevel against it. None is no relation (what
    /// any code sees); All is the type itself.
    /// </summary>
    [Flags]
    public enum TypeFindMethodsMask
    {
        None = 0,

        /// <summary>A plain lookup of the members anyone sees (the same as None).</summary>
        Instances = None,

        /// <summary>Code inside the type itself (its private members).</summary>
        SameType = 1,

        /// <summary>Code of the class the type is the metaclass of.</summary>
        MetaClass = 2,

        /// <summary>Code of a descendant (protected members).</summary>
        Inherited = 4,

        /// <summary>Code of the same assembly (assembly members).</summary>
        SameAssembly = 8,

        /// <summary>Code of the same module; cleared for a type from a referenced assembly.</summary>
        SameModule = 16,

        All = SameType | MetaClass | Inherited | SameAssembly | SameModule,

        /// <summary>The same as All (Class.cs's BindingContext.Any; DocCommentResolver's lookups).</summary>
        Any = All,

        /// <summary>The back end's names for a plain lookup (LookupFlags.Default, MemberFilter.Public).</summary>
        Public = None, Default = None,

        /// <summary>The resolvers' names (MemberResolver2, ExpressionVerifier): no relation, code of the type itself, a plain lookup.</summary>
        Unrelated = None, Self = SameType, Instance = None,
        // LambdaRewriter's name: every nested class and constructor, whatever its visibility.
        ᔀ = All,
        // MetaClassBuilder's name for a lookup of the type's own nested types (code of the type itself).
        DeclaredOnly = SameType,
        // CompilerHost's: the non-public members a descendant in the same assembly also sees (an inherited call's lookup in a class parent)
        NonPublic = SameAssembly,
    }

    /// <summary>
    /// Which kind of symbol owns a type name being resolved (SymbolOwner.Accessibility).
    /// </summary>
    public enum MemberKind
    {
        Type,
        Method,
        Field,
        Property,
        Event,
        Parameter,
        ParameterList,
        List,
        None,
        Public,
        Constant,
        Attribute,
        AttributeList,
        Implements,
        // ParserType's kind of the scope a routine's local types are declared in (only procedural,
        // record, class, interface and delegate types may be); a kind of its own, not Method: a
        // method body's local variables are read in the method's scope and name any type. No
        // context reports it yet.
        Routine,
        // TypeResolver's name for the kind of a method's type-parameter list being parsed
        // (ClassContainer, whose Kind is None)
        Class = None,
        // the code model's name for a field (a member that is a variable: its signature shows no name of its own)
        _variable = Field,
    }

    /// <summary>The access a member is declared with; a lookup takes the relation TypeFindMethodsMask.</summary>
    public enum AccessLevel
    {
        None,
        Default,
        Private,
        Protected,
        AssemblyAndProtected,
        Assembly,
        AssemblyOrProtected,
        Public,
        Any,
        All,
        // the names the code model (009) gives the same levels; AssemblyVisible and
        // ExternallyVisible are what members of a source and of an imported type must reach
        ProtectedAndAssembly = AssemblyAndProtected,
        ProtectedOrAssembly = AssemblyOrProtected,
        Family = Protected,
        FamilyAndAssembly = AssemblyAndProtected,
        FamilyOrAssembly = AssemblyOrProtected,
        AssemblyVisible = Assembly,
        ExternallyVisible = Public,
        // MemberBuilder's name for no visibility written
        Unspecified = None,
        // LambdaRewriter's names: its display class is private, the class's fields and closure methods public.
        ፄ = Private, ፉ = Public,

        /// <summary>
        /// Visible within its unit (012's code model reports it as project access, as assembly);
        /// the compiler's members carry no unit level, so none reports it.
        /// </summary>
        Unit = All + 1,
    }

    /// <summary>
    /// A symbol that can own generic parameters: a type or a method.
    /// </summary>
    public interface SymbolOwner
    {
        MemberKind Accessibility { get; }

        /// <summary>The name as declared (a type's Name is its upper-case key).</summary>
        string NameWithCase { get; }
    }

    /// <summary>
    /// A user-defined conversion of a type (Class.cs's ConversionInfo): the source and the target
    /// type of one implicit or explicit operator, as GetImplicitConversions/GetConversions list them.
    /// </summary>
    public struct ConversionOperator
    {
        public TypeReference Source;
        public TypeReference Target;

        public TypeReference SourceType { get { return Source; } }
        public TypeReference TargetType { get { return Target; } }
    }

    /// <summary>
    /// One member of a type as GetMembers lists it.
    /// </summary>
    public partial struct MemberEntry
    {
        public MemberEntry(MemberDefinition member)
        {
            Member = member;
            // What the code model's member lists read of an entry: the member's name, kind,
            // access and static flag, and the member itself.
            Target = member;
            Name = member != null ? member.Name : null;
            IsStatic = member != null && member.IsStatic;
            Access = member != null ? ((IEntity)member).Visibility : AccessLevel.None;
            MethodSymbol method = member as MethodSymbol;
            MemberType = method != null ? (method.IsConstructor ? System.Reflection.MemberTypes.Constructor : System.Reflection.MemberTypes.Method)
                : member is FieldSymbol ? System.Reflection.MemberTypes.Field
                : member is IProperty ? System.Reflection.MemberTypes.Property
                : member is IEvent ? System.Reflection.MemberTypes.Event
                : (System.Reflection.MemberTypes)0;
            Kind = KindOf(MemberType);
        }

        public MemberDefinition Member;
    }

    /// <summary>
    /// A type of the compiler's model: the one class behind the names IType, Kind, TypeNode and
    /// TypeReference that the files use; its first-commit body is BranoMex/Prirara/Compiler/Class.cs.
    /// Members that do not apply to a kind answer null, 0 or false, and the kinds override what
    /// they hold (ClassSymbol the lookups over its declared members).
    /// </summary>
    public abstract partial class TypeReference : SymbolOwner
    {
        private readonly List<TypeReference> interfaces = new List<TypeReference>();
        private readonly List<GenericParameterSymbol> genericParameters = new List<GenericParameterSymbol>();
        private readonly List<GenericInstance> instantiations = new List<GenericInstance>();
        private readonly List<MemberDefinition> members = new List<MemberDefinition>();
        private Dictionary<int, TypeReference> multiDimArrays;
        private int typeCode = int.MinValue;

        /// <summary>The declaration this type was made from (a parse node or a metadata row).</summary>
        public object SourceElement { get { return RoslynSymbol; } }
        public OverloadResolver Resolver { get { return ModuleContext; } }
        MemberKind SymbolOwner.Accessibility { get { return MemberKind.Type; } }

        private string uniqueName;

        /// <summary>Display name and the upper-case key the resolver registers the type under.</summary>
        public void SetNames(string displayName, string key)
        {
            SetName(displayName, key);
            uniqueName = key;
        }

        /// <summary>
        /// The key the resolver registers the type under: the one SetNames gave, else the upper-case
        /// name a declaration gave it (Class.cs's SetName, as the parsers name a declared type);
        /// null for an unnamed type (an array, an instance), which gets a key of its own.
        /// </summary>
        public virtual string UniqueName { get { return uniqueName ?? Name; } }

        /// <summary>
        /// The type's code for the built-in scalar types (see Helpers.GetTypeCode), found from its full
        /// name; 0 for every other type.
        /// </summary>
        public virtual int TypeCode
        {
            get
            {
                if (typeCode == int.MinValue) typeCode = Helpers.GetTypeCode(FullName);
                return typeCode;
            }
            // ParserType gives a declared enum its code (203) when it parses it
            set { typeCode = value; }
        }

        /// <summary>The interfaces AddInterface gave the type (what a declared class reports as Interfaces).</summary>
        protected List<TypeReference> DeclaredInterfaces { get { return interfaces; } }
        public void AddInterface(TypeReference type) { interfaces.Add(type); }

        /// <summary>The type's descriptive data as the symbols read it (type.Info.CanonicalType).</summary>
        public TypeReference Info { get { return this; } }

        /// <summary>The type that stands for this one: a generic instance's definition, else the type itself.</summary>
        public TypeReference CanonicalType { get { return GenInstType ?? this; } }
        public virtual bool IsReference { get { return !IsValueType; } }

        /// <summary>Set on a type link that stands as a type of its own rather than an alias.</summary>
        public bool IsOpaque { get; set; }

        // Generic definitions and instances.
        public virtual int GenericParameterCount { get { return genericParameters.Count; } }
        public virtual GenericParameterSymbol GetGenericParameter(int index)
        {
            return index >= 0 && index < genericParameters.Count ? genericParameters[index] : null;
        }
        /// <summary>The number of generic parameters the type declares.</summary>
        public virtual int GenericArity { get { return GenericParameterCount; } }
        /// <summary>The generic parameter at index, as a type.</summary>
        public virtual TypeReference GetGenericType(int index) { return GetGenericParameter(index); }
        public void AddGenericParameter(GenericParameterSymbol parameter) { genericParameters.Add(parameter); }
        public List<GenericInstance> Instantiations { get { return instantiations; } }

        // Attributes and members.
        public virtual int CustomAttributeCount { get { return CustomAttributes.Count; } }
        public virtual CustomAttribute GetScope(int index) { return CustomAttributes[index]; }
        public void AddCustomAttribute(AspectDeclaration attribute) { CustomAttributes.Add(attribute); }

        public void AddMember(MemberDefinition member)
        {
            members.Add(member);
        }

        /// <summary>A static class: it holds static members only and has no instances.</summary>
        public virtual bool IsStatic { get { return isStaticType; } set { isStaticType = value; } }

        /// <summary>A type that source code cannot name or instantiate as an ordinary type (such as a unit's global-members holder).</summary>
        public virtual bool IsRestricted { get { return false; } }

        /// <summary>Whether the type is visible outside the assembly that declares it.</summary>
        public virtual bool IsExported { get { return isExported ?? IsPublic; } set { isExported = value; } }

        /// <summary>Whether the type is the definition of a class (not a value type, interface, delegate or constructed type).</summary>
        public virtual bool IsClassDefinition
        {
            get { return Kind == TypeKind.Regular && !IsValueType && !IsInterface && !IsDelegate && !IsEnum; }
        }

        public TypeReference GetAsMultiDimArray(int dimensions)
        {
            if (multiDimArrays == null) multiDimArrays = new Dictionary<int, TypeReference>();
            TypeReference result;
            if (!multiDimArrays.TryGetValue(dimensions, out result))
            {
                result = new ArrayType(ModuleContext, this, dimensions, null, null);
                multiDimArrays.Add(dimensions, result);
            }
            return result;
        }

        /// <summary>
        /// Binds the generic parameters of the interface type iface (its instance) so that it
        /// matches one of the interfaces implemented by type; true when one matches.
        /// </summary>
        public static bool RetrieveSupportedGenericInterfaceParams(TypeReference iface, TypeReference type, IList<TypeReference> tags)
        {
            for (TypeReference current = type; current != null; current = current.ParentType)
            {
                if (OverloadResolver.Compare(iface, current, false, tags, false)) return true;
                foreach (TypeReference intf in current.Interfaces)
                    if (RetrieveSupportedGenericInterfaceParams(iface, intf, tags)) return true;
            }
            return false;
        }
    }
}
