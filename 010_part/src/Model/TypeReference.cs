namespace ڄ
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Kind of a type in the compiler's model (callers also name it ᄙ).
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
        IntegerDivide = IntDivide, Modulus = Modulo,
        LogicalAnd, Not, Minus, Plus, BitwiseNot, Dereference, AddressOf, Increment, Decrement,
        Implies,

        // The rest of the unary operators (the files also name this enum UnaryOperator): assigned(),
        // the casts and conversions; a cast's user operators are op_Explicit/op_Implicit.
        Assigned, NotAssigned, Cast, Convert, InterfaceCast,
        Negate = Minus, UnaryMinus = Minus, Negative = Minus, IsAssigned = Assigned, TypeCast = Cast,
        ExplicitCast = Explicit, ImplicitCast = Implicit, ImplicitConvert = Implicit,
        // The back end's names (App/Codegen) for the binary operators.
        Addition = Add, Subtraction = Subtract, Multiplication = Multiply, Division = Divide, IntegerDivision = IntDivide,
        LeftShift = ShiftLeft, RightShift = ShiftRight, BooleanAnd = And, BooleanOr = Or, BooleanXor = Xor,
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

        /// <summary>The back end's names for a plain lookup (LookupFlags.Default, MemberFilter.Public).</summary>
        Public = None, Default = None,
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
    }

    /// <summary>The access a member is declared with (callers also name it ᄡ); a lookup takes the relation TypeFindMethodsMask.</summary>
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
    }

    /// <summary>
    /// A symbol that can own generic parameters: a type or a method.
    /// </summary>
    public interface SymbolOwner
    {
        MemberKind Accessibility { get; }
    }

    /// <summary>
    /// A user-defined conversion operator of a type.
    /// </summary>
    public class ConversionOperator
    {
        public ConversionOperator(MethodSymbol method, TypeReference sourceType, TypeReference targetType, bool isExplicit)
        {
            Method = method;
            SourceType = sourceType;
            TargetType = targetType;
            IsExplicit = isExplicit;
        }

        public MethodSymbol Method { get; private set; }
        public TypeReference SourceType { get; private set; }
        public TypeReference TargetType { get; private set; }
        public bool IsExplicit { get; private set; }
    }

    /// <summary>
    /// One member of a type as GetMembers lists it.
    /// </summary>
    public partial struct MemberEntry
    {
        public MemberEntry(MemberDefinition member)
        {
            Member = member;
        }

        public MemberDefinition Member;
    }

    /// <summary>
    /// A type of the compiler's model: the one class behind the names IType, ڎ, TypeNode and
    /// TypeReference that the files use. Every kind answers the whole surface; members that do not
    /// apply to a kind answer null, 0 or false, and the kinds override what they hold.
    /// </summary>
    public abstract partial class TypeReference : SymbolOwner
    {
        private readonly object sourceElement;
        private readonly OverloadResolver resolver;
        private string name;
        private string uniqueName;
        private TypeReference parentTypeValue;
        private TypeReference nestedIn;
        private readonly List<TypeReference> interfaces = new List<TypeReference>();
        private readonly List<GenericParameterSymbol> genericParameters = new List<GenericParameterSymbol>();
        private readonly List<GenericInstance> instantiations = new List<GenericInstance>();
        private AttributeList customAttributes = new AttributeList();
        private readonly List<MemberDefinition> members = new List<MemberDefinition>();
        private readonly List<ConversionOperator> conversions = new List<ConversionOperator>();
        private TypeReference simpleArray, pointer, byRef;
        private Dictionary<int, TypeReference> multiDimArrays;
        private int typeCode = -1;

        protected TypeReference(object sourceElement, OverloadResolver resolver)
        {
            this.sourceElement = sourceElement;
            this.resolver = resolver;
        }

        /// <summary>The declaration this type was made from (a parse node or a metadata row).</summary>
        public object SourceElement { get { return sourceElement; } }
        public OverloadResolver Resolver { get { return resolver; } }
        public virtual TypeKind Kind { get { return TypeKind.Regular; } }
        MemberKind SymbolOwner.Accessibility { get { return MemberKind.Type; } }

        public string Name { get { return name; } }

        /// <summary>Display name and the upper-case key the resolver registers the type under.</summary>
        public void SetNames(string displayName, string key)
        {
            name = displayName;
            uniqueName = key;
        }

        public virtual string FullName { get { return name; } }
        public virtual string UniqueName { get { return uniqueName; } }

        /// <summary>
        /// The type's code for the built-in scalar types (see Helpers.GetTypeCode), found from its full
        /// name; 0 for every other type.
        /// </summary>
        public virtual int TypeCode
        {
            get
            {
                if (typeCode < 0) typeCode = Helpers.GetTypeCode(FullName);
                return typeCode;
            }
        }

        public virtual TypeReference ParentType { get { return parentTypeValue; } set { parentTypeValue = value; } }
        public virtual TypeReference NestedIn { get { return nestedIn; } set { nestedIn = value; } }
        public virtual TypeReference[] Interfaces { get { return interfaces.ToArray(); } }
        public void AddInterface(TypeReference type) { interfaces.Add(type); }

        public virtual TypeReference SelfType { get { return this; } }

        /// <summary>The type's descriptive data as the symbols read it (type.Info.CanonicalType).</summary>
        public TypeReference Info { get { return this; } }

        /// <summary>The type that stands for this one: a generic instance's definition, else the type itself.</summary>
        public TypeReference CanonicalType { get { return GenInstType ?? this; } }
        public virtual TypeReference SubType { get { return null; } }
        public virtual bool IsValueType { get { return declaredValueType; } set { declaredValueType = value; } }
        public virtual bool IsInterface { get { return declaredInterface; } set { declaredInterface = value; } }
        public virtual bool IsEnum { get { return false; } }
        public virtual bool IsDelegate { get { return false; } }
        public virtual bool IsDynamic { get { return false; } }
        public virtual bool IsErrorDynamic { get { return false; } }
        public virtual bool IsReference { get { return !IsValueType; } }
        public virtual bool IsPublic { get { return !declaredNotPublic; } set { declaredNotPublic = !value; } }
        public virtual bool IsNullable { get { return false; } }
        public virtual bool IsFuture { get { return false; } }
        public virtual bool IsSequence { get { return false; } }
        public virtual bool IsParallelSequence { get { return false; } }
        public virtual bool IsQueryableSequence { get { return false; } }
        public virtual bool IsArray { get { return Kind == TypeKind.Array || Kind == TypeKind.MultiDimArray; } }
        public virtual bool IsUnmanagedPtr { get { return Kind == TypeKind.Pointer; } }
        public virtual bool HasMethodScope { get { return false; } }
        public virtual bool LinkIsClassRef { get { return false; } }
        public virtual bool LinkIsInInterface { get { return false; } }
        public virtual TypeReference LinkTarget { get { return null; } }

        /// <summary>Set on a type link that stands as a type of its own rather than an alias.</summary>
        public bool IsOpaque { get; set; }

        /// <summary>Number of 64-bit words of a set type; 0 when the type is not a set.</summary>
        public virtual int IsSet { get { return 0; } }
        public virtual TypeReference SetType { get { return null; } }

        public virtual bool IsIntegerRange { get { return false; } }
        public virtual long Low { get { return 0; } }
        public virtual long High { get { return 0; } }

        public virtual int ArrayDim { get { return 0; } }
        /// <summary>Bounds of a multi-dimensional array; only array types keep what is set.</summary>
        public virtual int[] LowBounds { get { return null; } set { } }
        public virtual int[] HighBounds { get { return null; } set { } }

        public virtual TypeReference ModModifierType { get { return null; } }
        public virtual TypeReference ModActualType { get { return null; } }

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
        public virtual TypeReference GenInstType { get { return null; } }
        public virtual int GenInstParamCount { get { return 0; } }
        public virtual TypeReference GetGenInstParam(int index) { return null; }

        // Generic parameters.
        public virtual TypeReference GenOwnerType { get { return null; } }
        public virtual MethodSymbol GenOwnerMethod { get { return null; } }
        public virtual int GenParameterNo { get { return -1; } }
        public virtual GenericVariance GenParameterVariance { get { return GenericVariance.None; } }
        public virtual bool HasIsReferenceConstraint { get { return false; } }

        // Attributes and members.
        public virtual int CustomAttributeCount { get { return customAttributes.Count; } }
        public virtual CustomAttribute GetScope(int index) { return customAttributes[index]; }
        public void AddCustomAttribute(AspectDeclaration attribute) { customAttributes.Add(attribute); }

        public void AddMember(MemberDefinition member)
        {
            members.Add(member);
            if (member is MethodSymbol && ((MethodSymbol)member).Conversion != null)
                conversions.Add(((MethodSymbol)member).Conversion);
        }

        /// <summary>Fills members with this type's own members (null when it has none).</summary>
        public virtual void GetMembers(ref MemberEntry[] result)
        {
            if (members.Count == 0)
            {
                result = null;
                return;
            }
            result = new MemberEntry[members.Count];
            for (int i = 0; i < members.Count; i++) result[i] = new MemberEntry(members[i]);
        }

        /// <summary>
        /// Adds the methods called name (upper-case, as the parser keys them) of this type and its
        /// parents to list; a method a subclass already added hides an equal signature further up.
        /// Instance and static methods both count; the model keeps no access level on methods, so
        /// the relation does not narrow the list.
        /// </summary>
        public virtual void GetMethods(TypeFindMethodsMask relation, string name, MethodList list)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
            {
                foreach (MemberDefinition member in type.members)
                {
                    MethodSymbol method = member as MethodSymbol;
                    if (method == null || method.IsConstructor || !string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!list.ContainsSignature(method)) list.Add(method);
                }
            }
        }

        /// <summary>
        /// Whether the type or a parent has a method called name (upper-case). The model
        /// keeps no access level on methods, so every method counts for any access asked for.
        /// </summary>
        public virtual bool HasMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetMethods(TypeFindMethodsMask.None, name, list);
            return list.Count != 0;
        }

        /// <summary>Whether the type or a parent has a static method called name (upper-case).</summary>
        public virtual bool HasStaticMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetStaticMethods(TypeFindMethodsMask.None, name, list);
            return list.Count != 0;
        }

        /// <summary>
        /// Whether the type or a parent has an instance property called name (upper-case);
        /// isIndexed tells whether the one found takes parameters.
        /// </summary>
        public virtual bool HasProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed)
        {
            return FindProperty(false, name, ref isIndexed);
        }

        /// <summary>Whether the type or a parent has a static property called name (upper-case).</summary>
        public virtual bool HasStaticProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed)
        {
            return FindProperty(true, name, ref isIndexed);
        }

        private bool FindProperty(bool isStatic, string name, ref bool isIndexed)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
                foreach (MemberDefinition member in type.members)
                {
                    IMemberRef property = member as IMemberRef;
                    if (property == null || property.Kind != MemberKind.Property || property.IsStatic != isStatic
                        || !string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    Prirara.Compiler.PropertyDefinition definition = property as Prirara.Compiler.PropertyDefinition;
                    isIndexed = definition != null && definition.Parameters.Count > 0;
                    return true;
                }
            return false;
        }

        /// <summary>Whether the type or a parent has a field called name (upper-case).</summary>
        public virtual bool HasVar(TypeFindMethodsMask relation, string name)
        {
            return GetVar(relation, name) != null;
        }

        /// <summary>The field called name (upper-case) of the type or a parent; null when there is none.</summary>
        public virtual FieldSymbol GetVar(TypeFindMethodsMask relation, string name)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
                foreach (MemberDefinition member in type.members)
                {
                    FieldSymbol field = member as FieldSymbol;
                    if (field != null && string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase)) return field;
                }
            return null;
        }

        /// <summary>Whether the type or a parent has a static field called name (upper-case).</summary>
        public virtual bool HasStaticVar(TypeFindMethodsMask relation, string name)
        {
            return GetStaticVar(relation, name) != null;
        }

        /// <summary>The static field called name (upper-case) of the type or a parent; null when there is none.</summary>
        public virtual FieldSymbol GetStaticVar(TypeFindMethodsMask relation, string name)
        {
            FieldSymbol field = GetVar(relation, name);
            return field != null && field.IsStatic ? field : null;
        }

        /// <summary>Whether the type or a parent declares a constant called name (upper-case).</summary>
        public virtual bool HasConst(TypeFindMethodsMask relation, string name)
        {
            return GetConst(relation, name) != null;
        }

        /// <summary>The constant called name (upper-case) of the type or a parent; null when there is none.</summary>
        public virtual ConstantSymbol GetConst(TypeFindMethodsMask relation, string name)
        {
            return GetVar(relation, name) as ConstantSymbol;
        }

        /// <summary>The constants this type itself declares (none when it has none).</summary>
        public virtual ConstantSymbol[] GetConsts(TypeFindMethodsMask relation)
        {
            List<ConstantSymbol> result = new List<ConstantSymbol>();
            foreach (MemberDefinition member in members)
                if (member is ConstantSymbol) result.Add((ConstantSymbol)member);
            return result.ToArray();
        }

        /// <summary>Whether the type or a parent has a generic instance method called name (upper-case).</summary>
        public virtual bool HasGenericMethod(TypeFindMethodsMask relation, string name)
        {
            return HasGenericMethod(false, name);
        }

        /// <summary>Whether the type or a parent has a generic static method called name (upper-case).</summary>
        public virtual bool HasStaticGenericMethod(TypeFindMethodsMask relation, string name)
        {
            return HasGenericMethod(true, name);
        }

        private bool HasGenericMethod(bool staticsOnly, string name)
        {
            MethodList list = new MethodList();
            if (staticsOnly) GetStaticMethods(TypeFindMethodsMask.None, name, list);
            else GetMethods(TypeFindMethodsMask.None, name, list);
            for (int i = 0; i < list.Count; i++)
                if (list.GetItem(i).GenericParameterCount > 0) return true;
            return false;
        }

        /// <summary>Whether no type can derive from this one: value types (enums too) always; a declared class when it says so.</summary>
        public virtual bool IsSealed { get { return declaredSealed || IsValueType; } set { declaredSealed = value; } }

        /// <summary>A static class: it holds static members only and has no instances.</summary>
        public virtual bool IsStatic { get { return isStaticType; } set { isStaticType = value; } }

        /// <summary>A type that source code cannot name or instantiate as an ordinary type (such as a unit's global-members holder).</summary>
        public virtual bool IsRestricted { get { return false; } }

        /// <summary>For a metaclass (class of T): the type T it stands for; null for every other type.</summary>
        public virtual TypeReference IsMetaClassFor { get { return null; } }

        /// <summary>Whether the type is visible outside the assembly that declares it.</summary>
        public virtual bool IsExported { get { return isExported ?? IsPublic; } set { isExported = value; } }

        /// <summary>The access a nested type is declared with, checked against the access of whoever looks it up.</summary>
        public virtual AccessLevel NestedAccess { get { return IsPublic ? AccessLevel.Public : AccessLevel.Assembly; } }

        /// <summary>Whether the type is the definition of a class (not a value type, interface, delegate or constructed type).</summary>
        public virtual bool IsClassDefinition
        {
            get { return Kind == TypeKind.Regular && !IsValueType && !IsInterface && !IsDelegate && !IsEnum; }
        }

        /// <summary>The assembly the type comes from, as written after a type name in attribute blobs.</summary>
        public string FullModule { get; set; }

        /// <summary>The static methods among those GetMethods finds for the same relation.</summary>
        public virtual void GetStaticMethods(TypeFindMethodsMask relation, string name, MethodList list)
        {
            MethodList all = new MethodList();
            GetMethods(relation, name, all);
            for (int i = 0; i < all.Count; i++)
                if (all.GetItem(i).IsStatic) list.Add(all.GetItem(i));
        }

        public virtual void GetConstructors(TypeFindMethodsMask mask, MethodList list)
        {
            foreach (MemberDefinition member in members)
            {
                MethodSymbol method = member as MethodSymbol;
                if (method != null && method.IsConstructor) list.Add(method);
            }
        }

        /// <summary>
        /// Adds the operator methods of this type and its parents for an operator class (unary,
        /// binary, conversion or comparison); their names start with "OP_".
        /// </summary>
        public virtual void GetBinOperators(OperatorKind op, MethodList methods)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
            {
                foreach (MemberDefinition member in type.members)
                {
                    MethodSymbol method = member as MethodSymbol;
                    if (method == null || !method.IsStatic || method.MethodKind != MethodKind2.Operator || method.OperatorKind != op)
                        continue;
                    if (!methods.ContainsSignature(method)) methods.Add(method);
                }
            }
        }

        public virtual ConversionOperator[] GetImplicitConversions()
        {
            return GetConversions(false);
        }

        /// <summary>The conversion operators of this type; explicit ones only when asked for.</summary>
        public virtual ConversionOperator[] GetConversions(bool explicitAllowed)
        {
            List<ConversionOperator> result = new List<ConversionOperator>();
            foreach (ConversionOperator op in conversions)
                if (explicitAllowed || !op.IsExplicit) result.Add(op);
            return result.ToArray();
        }

        /// <summary>
        /// True when a value of type other can be used where this type is expected: the same type,
        /// a parent class or an implemented interface; generic instances compare through
        /// OverloadResolver.Compare, binding method generic parameters in tags.
        /// </summary>
        public virtual bool IsCompatibleWith(TypeReference other, IList<TypeReference> tags)
        {
            if (other == null) return false;
            if (OverloadResolver.Compare(this, other, false, tags, false)) return true;
            if (other.Kind == TypeKind.GenericParameter)
            {
                GenericParameterSymbol parameter = other as GenericParameterSymbol;
                if (parameter != null)
                    for (int i = 0; i < parameter.ConstraintCount; i++)
                        if (IsCompatibleWith(parameter.GetConstraint(i), tags)) return true;
                return other.SubType != null && IsCompatibleWith(other.SubType, tags);
            }
            if (other.ParentType != null && IsCompatibleWith(other.ParentType, tags)) return true;
            foreach (TypeReference intf in other.Interfaces)
                if (IsCompatibleWith(intf, tags)) return true;
            return false;
        }

        public TypeReference GetAsSimpleArray()
        {
            if (simpleArray == null) simpleArray = new ArrayType(resolver, this);
            return simpleArray;
        }

        /// <summary>A new multi-dimensional array of this element type; the caller sets its bounds.</summary>
        public TypeReference GetAsMultiDimArray()
        {
            return new ArrayType(resolver, this, 2, null, null);
        }

        public TypeReference GetAsMultiDimArray(int dimensions)
        {
            if (multiDimArrays == null) multiDimArrays = new Dictionary<int, TypeReference>();
            TypeReference result;
            if (!multiDimArrays.TryGetValue(dimensions, out result))
            {
                result = new ArrayType(resolver, this, dimensions, null, null);
                multiDimArrays.Add(dimensions, result);
            }
            return result;
        }

        public TypeReference GetAsUnmanagedPointer()
        {
            if (pointer == null) pointer = new UnmanagedPointer(resolver, this);
            return pointer;
        }

        public TypeReference GetAsByRef()
        {
            if (byRef == null) byRef = new ManagedPointer(resolver, this);
            return byRef;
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

        /// <summary>
        /// Number of steps from type up to target through parent classes; an interface counts one
        /// step beyond the class that implements it. 1000 when target is not reached.
        /// </summary>
        public static int GetInheritanceDistance(OverloadResolver resolver, TypeReference type, TypeReference target, IList<TypeReference> genericArgs)
        {
            int distance = 0;
            for (TypeReference current = type; current != null; current = current.ParentType, distance++)
            {
                if (OverloadResolver.Compare(target, current, false, genericArgs, false)) return distance;
                foreach (TypeReference intf in current.Interfaces)
                    if (OverloadResolver.Compare(target, intf, false, genericArgs, false)) return distance + 1;
            }
            return 1000;
        }

        public override string ToString()
        {
            return FullName ?? base.ToString();
        }
    }
}
