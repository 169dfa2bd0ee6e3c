/*
 * Base model for a type reference used in overload resolution. It holds the type's cased and
 * uncased names with a precomputed hash, a source position and its OverloadResolver context, and
 * supplies defaults that report no members, nesting or generics for subclasses to override. The
 * shared logic rests on those virtual hooks: Namespace strips nesting, EnumUnderlyingType reads
 * the enum's value field, conversion lists are built once from GetUnOperators and cached, and
 * IsAssignable and GetInheritanceDistance walk ParentType and Interfaces with
 * OverloadResolver.Compare. The GetAs methods wrap the type in a new pointer or array type and
 * register it with the context.
 */
namespace CoreModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public abstract partial class TypeReference : SourceLocation, IIdMapping, CodeModel.ModelElement
    {
        #region Fields

        /// <summary>
        /// Created on first read of CustomAttributes, and setting it to null only makes the next
        /// read create a new empty list, so that getter never returns null.
        /// </summary>
        AttributeList fOrigReferences;
        /// <summary>
        /// Backs Index, and the constructor sets it to -1.
        /// </summary>
        Int32 fOrigQueryPos;
        /// <summary>
        /// The aSender given to the constructor; every pointer and array wrapper built by the GetAs
        /// methods receives it as well.
        /// </summary>
        Object fRoslynSymbol;
        /// <summary>
        /// Shared by Tag and Extra, so writing either property changes what the other returns.
        /// </summary>
        Object fUITag;
        /// <summary>
        /// Paired with nameHash, and SetName is the only method in this class that writes both
        /// together.
        /// </summary>
        internal String name;
        internal Int32 nameHash;
        String fNameWithCase;
        SourcePosition fPosition;
        OverloadResolver fModuleContext;
        /// <summary>
        /// Conversion caches: null means not built yet, and a zero-length array means nothing was
        /// found or building failed.
        /// </summary>
        ConversionOperator[] fImplicitConversions;
        ConversionOperator[] fExplicitConversions;
        ConversionOperator[] fAllConversions;

        #endregion

        /// <summary>
        /// Kind drives several branches here: Regular gates registration in the GetAs methods,
        /// Modified is peeled off in EnumUnderlyingType and IsAssignable, and GenericParameter
        /// triggers the special cases in IsAssignable.
        /// </summary>
        public abstract TypeKind Kind { get; }
        public abstract String FullName { get; }
        public abstract Boolean HasMethodScope { get; }

        #region IHasPos members

        public AttributeList CustomAttributes
        {
            get
            {
                if (this.fOrigReferences == null)
                    this.fOrigReferences = new AttributeList();
                return this.fOrigReferences;
            }
            set { this.fOrigReferences = value; }
        }

        public MemberKind Primitive
        {
            get
            {
                // Not virtual, so every TypeReference reports MemberKind.Type.
                return MemberKind.Type;
            }
        }

        public Int32 Index
        {
            get { return this.fOrigQueryPos; }
            set { this.fOrigQueryPos = value; }
        }

        public Object RoslynSymbol
        {
            get
            {
                return this.fRoslynSymbol;
            }
            set
            {
                this.fRoslynSymbol = value;
            }
        }

        public object Tag
        {
            get { return this.fUITag; }
            set { this.fUITag = value; }
        }

        #endregion

        public String Name
        {
            get { return this.name; }
        }

        public Int32 NameHash
        {
            get { return this.nameHash; }
        }

        public String NameWithCase
        {
            get { return this.fNameWithCase; }
        }

        #region IIdMapping members

        String IIdMapping.NameWithCase
        {
            get { return this.NameWithCase; }
        }

        String IIdMapping.Name
        {
            get { return this.Name; }
        }

        #endregion

        /// <summary>
        /// In the base the member lookups (GetVar, GetConst, GetNestedClass and similar) return
        /// null, and the methods that fill a MethodList leave aResult untouched.
        /// </summary>
        public virtual FieldSymbol GetPropertyField(TypeFindMethodsMask aBindingContext, String aName, Boolean aIsWrite)
        {
            return null;
        }

        public virtual FieldSymbol GetStaticPropertyField(TypeFindMethodsMask aBindingContext, String aName, Boolean aIsWrite)
        {
            return null;
        }

        public virtual Boolean IsParallelSequence { get { return false; } }
        public virtual Boolean IsQueryableSequence { get { return false; } }

        /// <summary>
        /// A null aName is derived from aNameWithCase with Helpers.ToUpperFast. The hash is always
        /// computed from the stored name, so name and nameHash agree after this call.
        /// </summary>
        public void SetName(String aNameWithCase, String aName)
        {
            if (aName == null)
                aName = Helpers.ToUpperFast(aNameWithCase);
            this.fNameWithCase = aNameWithCase;
            this.name = aName;
            this.nameHash = Helpers.GetStringHash(this.name);
        }

        public SourcePosition Position
        {
            get { return this.fPosition; }
        }

        public virtual String Namespace
        {
            get
            {
                // Walks to the outermost enclosing type and takes its cased name up to the last
                // dot: "System.Collections.ArrayList" gives "System.Collections", and a name
                // without a dot gives an empty string.
                TypeReference lType = this;
                while (lType.NestedIn != null)
                    lType = lType.NestedIn;
                Int32 lIndex = lType.NameWithCase.LastIndexOf(".", StringComparison.Ordinal);
                if (lIndex >= 0)
                    return lType.NameWithCase.Substring(0, lIndex);
                return "";
            }
        }

        public virtual Boolean LinkIsClassRef { get { return false; } }
        public virtual Boolean LinkIsInInterface { get { return false; } }
        public virtual TypeReference LinkTarget { get { return null; } }

        public virtual String NamespaceUp
        {
            get
            {
                // Same walk as Namespace, but over Name (the form SetName stores), so the result
                // is in that form and not the cased one.
                TypeReference lType = this;
                while (lType.NestedIn != null)
                    lType = lType.NestedIn;
                Int32 lIndex = lType.Name.LastIndexOf(".", StringComparison.Ordinal);
                if (lIndex >= 0)
                    return lType.Name.Substring(0, lIndex);
                return "";
            }
        }

        public OverloadResolver ModuleContext
        {
            get { return this.fModuleContext; }
        }

        /// <summary>
        /// Index starts at -1 and a fresh SourcePosition is created. No name is set here, so Name,
        /// NameWithCase and NameHash stay null or 0 until SetName runs.
        /// </summary>
        protected TypeReference(Object aSender, OverloadResolver aModuleContext)
        {
            this.Index = -1;
            this.fRoslynSymbol = aSender;
            this.fModuleContext = aModuleContext;
            this.fPosition = new SourcePosition();
        }

        public virtual TypeReference[] GetNestedClasses()
        {
            return null;
        }

        public virtual Boolean IsNullable { get { return false; } }
        public virtual Boolean IsDynamic { get { return false; } }
        public virtual Boolean IsErrorDynamic { get { return false; } }
        /// <summary>
        /// Null by default, with a setter that discards values, which makes the walks in Namespace
        /// and NamespaceUp stop at this type.
        /// </summary>
        public virtual TypeReference NestedIn { get { return null; } set { } }
        public virtual AccessLevel NestedAccess { get { return AccessLevel.Public; } }
        public virtual Int32[] LowBounds { get { return null; } set { } }
        public virtual Int32[] HighBounds { get { return null; } set { } }
        public virtual Boolean IsIntegerRange { get { return false; } }
        public virtual Boolean IsSequence { get { return false; } }
        public virtual Boolean IsFuture { get { return false; } }
        public virtual String PropertyKey { get { return null; } }
        public virtual TypeReference SetType { get { return null; } }
        public virtual Boolean IsUnresolved { get { return false; } }

        public virtual String GetDefaultPropertyName()
        {
            return null;
        }

        /// <summary>
        /// The base range is Low 0 and High -1; only overrides give a type real bounds.
        /// </summary>
        public virtual Int64 Low { get { return 0L; } }
        public virtual Int64 High { get { return -1L; } }
        public virtual Boolean IsEnumFlags { get { return false; } }
        public virtual TypeReference MetaClass { get { return null; } }
        public virtual TypeReference IsMetaClassFor { get { return null; } }

        public TypeReference EnumUnderlyingType
        {
            get
            {
                // Only enums answer. The underlying type is the type of the field found as VALUE__
                // under every binding flag, followed through ModActualType past any Modified
                // wrappers so a modifier on the field does not hide the base type. The result is
                // null when no such field is found.
                if (!this.IsEnum)
                    return null;
                FieldSymbol lField = this.GetVar(TypeFindMethodsMask.All, "VALUE__");
                TypeReference lType = lField == null ? null : lField.FieldType;
                while (lType != null && lType.Kind == TypeKind.Modified)
                    lType = lType.ModActualType;
                return lType;
            }
        }

        public virtual TypeReference[] Interfaces
        {
            // The base returns the shared EmptyInterfaces array and not null, though
            // GetInheritanceDistance and IsAssignable still guard against null from overrides.
            get { return EmptyInterfaces; }
        }

        public virtual Int32 IsSet { get { return -1; } }

        public virtual MethodSymbol GetInterfaceImpl(TypeReference aInterface, TypeReference aImplementor, MethodSymbol aMethod)
        {
            return null;
        }

        /// <summary>
        /// Counts the steps from aType up its ParentType chain to a level that matches aTarget,
        /// where lower means closer. A resolver-reported implicit conversion or an exact Compare at
        /// a level returns that level's depth: for aType, parent P and grandparent aTarget, a match
        /// first at aTarget gives 2.
        /// </summary>
        public static Int32 GetInheritanceDistance(OverloadResolver aResolver, TypeReference aType, TypeReference aTarget, IList<TypeReference> aRestrictions)
        {
            Int32 lDistance = 0;
            TypeReference lCur = aType;
            while (lCur != null)
            {
                if (aResolver.HasImplicitConversion(aTarget, lCur))
                    return lDistance;

                // For an interface target, the interface found directly at position i scores depth
                // plus i + 1, so the second interface of aType scores 0 + 1 + 1 = 2. Failing that,
                // the first compatible interface scores the interface count plus i plus the
                // distance measured recursively from that interface.
                if (aTarget.IsInterface)
                {
                    TypeReference[] lInterfaces = lCur.Interfaces;
                    for (int i = 0; i < (lInterfaces == null ? 0 : lInterfaces.Length); i++)
                    {
                        if (OverloadResolver.Compare(lInterfaces[i], aTarget, false, aRestrictions, false))
                            return lDistance + i + 1;
                    }
                    for (int i = 0; i < (lInterfaces == null ? 0 : lInterfaces.Length); i++)
                    {
                        if (lInterfaces[i].IsCompatibleWith(aTarget, aRestrictions))
                            return lInterfaces.Length + i + GetInheritanceDistance(aResolver, lInterfaces[i], aTarget, aRestrictions);
                    }
                }

                if (OverloadResolver.Compare(lCur, aTarget, false, aRestrictions, false))
                    return lDistance;

                lCur = lCur.ParentType;
                lDistance++;
            }
            // Returned once the parent chain ends without any match.
            return 65536;
        }

        public virtual void GetAbstractMethods(MethodList aResult)
        {
        }

        public virtual void GetBinOperators(OperatorKind aOperator, MethodList aResult)
        {
        }

        public virtual TypeReference GetNestedClass(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual TypeReference[] GetGenericNestedClass(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual ConstantSymbol GetConst(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual void GetConstructors(TypeFindMethodsMask aBindingContext, MethodList aResult)
        {
        }

        public virtual ConstantSymbol[] GetConsts(TypeFindMethodsMask aBindingContext)
        {
            return null;
        }

        /// <summary>
        /// Built once and then cached. Each implicit operator from GetUnOperators becomes a pair of
        /// Source (its parameter 0 type) and Target (its result type), filled from the last index
        /// down.
        /// </summary>
        public ConversionOperator[] GetImplicitConversions()
        {
            if (this.fImplicitConversions != null)
                return this.fImplicitConversions;
            MethodList lOperators = new MethodList();
            this.GetUnOperators(OperatorKind.Implicit, lOperators);
            this.fImplicitConversions = new ConversionOperator[lOperators.Count];
            try
            {
                for (int i = lOperators.Count - 1; i >= 0; i--)
                {
                    this.fImplicitConversions[i].Source = lOperators.GetItem(i).GetParameter(0).Type;
                    this.fImplicitConversions[i].Target = lOperators.GetItem(i).Result.Type;
                }
            }
            catch
            {
                // An exception while reading any operator's parameter or result leaves an empty
                // array in the cache, so later calls return it without retrying.
                this.fImplicitConversions = new ConversionOperator[0];
            }
            return this.fImplicitConversions;
        }

        /// <summary>
        /// Keeps two caches, one for explicit operators only and one for explicit followed by
        /// implicit. GetImplicitConversions has its own cache, so the implicit operators are
        /// collected again here.
        /// </summary>
        public ConversionOperator[] GetConversions(Boolean aIncludeImplicit)
        {
            if (aIncludeImplicit)
            {
                if (this.fAllConversions != null)
                    return this.fAllConversions;
            }
            else if (this.fExplicitConversions != null)
                return this.fExplicitConversions;

            MethodList lOperators = new MethodList();
            this.GetUnOperators(OperatorKind.Explicit, lOperators);
            if (aIncludeImplicit)
                this.GetUnOperators(OperatorKind.Implicit, lOperators);

            // The array is cached before it is filled. On failure both the local result and the
            // matching cache are replaced by an empty array, so the partly filled one is never
            // returned.
            ConversionOperator[] lResult = new ConversionOperator[lOperators.Count];
            if (aIncludeImplicit)
                this.fAllConversions = lResult;
            else
                this.fExplicitConversions = lResult;
            try
            {
                for (int i = lOperators.Count - 1; i >= 0; i--)
                {
                    lResult[i].Source = lOperators.GetItem(i).GetParameter(0).Type;
                    lResult[i].Target = lOperators.GetItem(i).Result.Type;
                }
            }
            catch
            {
                lResult = new ConversionOperator[0];
                if (aIncludeImplicit)
                    this.fAllConversions = lResult;
                else
                    this.fExplicitConversions = lResult;
            }
            return lResult;
        }

        public virtual void GetEventProcs(TypeFindMethodsMask aBindingContext, String aName, EventProcKind aAccessor, MethodList aResult)
        {
        }

        public virtual void GetStaticEventProcs(TypeFindMethodsMask aBindingContext, String aName, EventProcKind aAccessor, MethodList aResult)
        {
        }

        public virtual void GetMethods(TypeFindMethodsMask aBindingContext, String aName, MethodList aResult)
        {
        }

        public virtual void GetMethodsWithAttribute(TypeReference aAttribute, MethodList aResult)
        {
        }

        public virtual void GetProperties(TypeFindMethodsMask aBindingContext, String aName, Boolean aIncludeIndexed, MethodList aResult)
        {
        }

        public virtual void GetStaticMethods(TypeFindMethodsMask aBindingContext, String aName, MethodList aResult)
        {
        }

        public virtual void GetStaticProperties(TypeFindMethodsMask aBindingContext, String aName, Boolean aIncludeIndexed, MethodList aResult)
        {
        }

        public virtual FieldSymbol GetStaticVar(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual void GetUnOperators(OperatorKind aOperator, MethodList aResult)
        {
        }

        public virtual FieldSymbol GetVar(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        /// <summary>
        /// In the base, each Has query returns false and leaves any ref aIsIndexed argument
        /// unchanged.
        /// </summary>
        public virtual Boolean HasConst(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasConstructor(TypeFindMethodsMask aBindingContext) { return false; }
        public virtual Boolean HasEvent(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasStaticEvent(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasMethod(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasGenericMethod(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasStaticGenericMethod(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasProperty(TypeFindMethodsMask aBindingContext, String aName, ref Boolean aIsIndexed) { return false; }
        public virtual Boolean HasStaticMethod(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasStaticProperty(TypeFindMethodsMask aBindingContext, String aName, ref Boolean aIsIndexed) { return false; }
        public virtual Boolean HasStaticVar(TypeFindMethodsMask aBindingContext, String aName) { return false; }
        public virtual Boolean HasVar(TypeFindMethodsMask aBindingContext, String aName) { return false; }

        public virtual String Module { get { return ""; } set { } }
        public virtual String FullModule { get { return ""; } }

        #region Properties

        /// <summary>
        /// Returns the parent class of this class (the class this class inherits from).
        /// </summary>
        public virtual TypeReference ParentType
        {
            get
            {
                return null;
            }
            // The base discards assignments, and only overrides keep a parent.
            set { }
        }

        /// <summary>
        /// Only a type whose code (TypeCode, the first commit's Index) is 203, an enum, reports a
        /// SubType, the context's FInt32TypeDef. Every other type gives null unless overridden.
        /// </summary>
        public virtual TypeReference SubType
        {
            get
            {
                if (this.TypeCode == 203)
                    return this.fModuleContext.FInt32TypeDef;
                return null;
            }
        }

        public virtual Int32 GenParametersCount
        {
            get { return 0; }
        }

        public virtual Boolean HasIsReferenceConstraint
        {
            get { return false; }
        }

        public virtual Boolean HasIsValueTypeConstraint
        {
            get { return false; }
        }

        /// <summary>
        /// If this class is wrapped with a modifier type, return the Class of that modifier type.
        /// </summary>
        public virtual TypeReference ModModifierType
        {
            get { return null; }
        }

        /// <summary>
        /// If this class is wrapped with a modifier type, return the Class of the type then wrapped.
        /// </summary>
        public virtual TypeReference ModActualType
        {
            get { return null; }
        }

        /// <summary>
        /// If this class is a generic parameter type, return the class that owns this parameter
        /// </summary>
        public virtual TypeReference GenOwnerType
        {
            get { return null; }
        }

        /// <summary>
        /// If this class is a generic parameter type, return the method that owns this parameter.
        /// </summary>
        public virtual MethodSymbol GenOwnerMethod
        {
            get { return null; }
        }

        /// <summary>
        /// If this class is a generic parameter type, return the index in the owner's list of generic parameter.
        /// </summary>
        public virtual Int32 GenParameterNo
        {
            get { return -1; }
        }

        public virtual GenericParameterSymbol GetGenParameter(Int32 paramNo)
        {
            return null;
        }

        /// <summary>
        /// If this class is a generic class instance, return the generic class this instance belongs to.
        /// </summary>        
        public virtual TypeReference GenInstType
        {
            get { return null; }
        }

        public virtual TypeReference GetGenInstParam(Int32 aIndex)
        {
            return null;
        }

        public virtual Int32 GenInstParamCount
        {
            get { return 0; }
        }

        public virtual Boolean IsDisabledInIn
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether this class is an Array.
        /// </summary>
        public virtual Boolean IsArray { get { return false; } }

        /// <summary>
        /// Returns whether this class is an unmanaged pointer.
        /// </summary>
        public virtual Boolean IsUnmanagedPtr { get { return false; } }

        /// <summary>
        /// True when this type or any ancestor is the module's FAttributeTypeDef. The recursion
        /// follows ParentType until it is null.
        /// </summary>
        public virtual Boolean IsAttribute
        {
            get
            {
                if (this == this.fModuleContext.FAttributeTypeDef)
                    return true;

                var lParent = ParentType;
                if (lParent == null)
                    return false;

                return lParent.IsAttribute;
            }
        }

        /// <summary>
        /// Returns the dimensionality of this Array (number of its "dimensions").
        /// </summary>
        public virtual Int32 ArrayDim { get { return 0; } }

        #endregion Properties

        #region For internal use during RTTI and generic class instantiation

        public virtual TypeReference GetAsByRef()
        {
            // Each call builds a new ManagedPointer, so repeated calls give distinct objects, and
            // only a Regular type's wrapper is registered with the context.
            TypeReference lResult = new ManagedPointer(this.fRoslynSymbol, this.fModuleContext, this);
            if (this.Kind == TypeKind.Regular)
                this.fModuleContext.RegisterType(lResult);
            return lResult;
        }

        public virtual TypeReference GetAsUnmanagedPointer()
        {
            // UnmanagedPointer takes the element type as its first argument, whereas
            // ManagedPointer takes it last.
            TypeReference lResult = new UnmanagedPointer(this, this.fRoslynSymbol, this.fModuleContext);
            if (this.Kind == TypeKind.Regular)
                this.fModuleContext.RegisterType(lResult);
            return lResult;
        }

        public virtual TypeReference GetAsSimpleArray()
        {
            // The array uses the context's FTArrayTypeDef as its base definition with this type as
            // element; GetAsMultiDimArray builds the same ArrayType in the base class.
            TypeReference lResult = new ArrayType(this.fRoslynSymbol, this.fModuleContext, this.fModuleContext.FTArrayTypeDef, this);
            if (this.Kind == TypeKind.Regular)
                this.fModuleContext.RegisterType(lResult);
            return lResult;
        }

        public virtual TypeReference GetAsMultiDimArray()
        {
            TypeReference lResult = new ArrayType(this.fRoslynSymbol, this.fModuleContext, this.fModuleContext.FTArrayTypeDef, this);
            if (this.Kind == TypeKind.Regular)
                this.fModuleContext.RegisterType(lResult);
            return lResult;
        }

        public virtual TypeReference GetAsInlineArray()
        {
            // Unlike the other wrappers, the bounded array is registered whatever this type's Kind
            // is.
            TypeReference lResult = new BoundedArray(this.fRoslynSymbol, this.ModuleContext, this);
            this.fModuleContext.RegisterType(lResult);
            return lResult;
        }

        #endregion

        public virtual AttributeUsageAttribute AttributeUsage
        {
            get { return null; }
        }

        public virtual Boolean IsByRef { get { return false; } }

        /// <summary>
        /// This type is the target and aType the source, so the result says whether aType can be
        /// assigned to this type.
        /// </summary>
        public virtual Boolean IsCompatibleWith(TypeReference aType, IList<TypeReference> aRestrictions)
        {
            return IsAssignable(this, aType, aRestrictions);
        }

        public static Boolean IsAssignable(TypeReference LeftClass, TypeReference RightClass, IList<TypeReference> aRestrictions)
        {
            TypeReference lCur = RightClass;
            // Nullable modifiers on the source are peeled first, so a nullable wrapper of T is
            // checked as T.
            while (lCur != null && lCur.Kind == TypeKind.Modified && ((ModifiedType)lCur).IsNullableModifier)
                lCur = lCur.ModActualType;

            while (lCur != null)
            {
                // A generic-parameter source matches by direct comparison or, failing that, by a
                // recursive check of the type it wraps.
                if (lCur.Kind == TypeKind.GenericParameter)
                {
                    if (OverloadResolver.Compare(lCur, LeftClass, false, aRestrictions, false))
                        return true;
                    if (IsAssignable(LeftClass, ((GenericParameterSymbol)lCur).Wrapped, aRestrictions))
                        return true;
                }

                // For an interface target, each interface of the current source level is compared
                // and also searched recursively through its own interfaces. The last Compare
                // argument here is true, unlike in GetInheritanceDistance.
                if (LeftClass != null && LeftClass.IsInterface)
                {
                    TypeReference[] lInterfaces = lCur.Interfaces;
                    for (int i = 0; i < (lInterfaces == null ? 0 : lInterfaces.Length); i++)
                    {
                        if (OverloadResolver.Compare(lInterfaces[i], LeftClass, false, aRestrictions, true))
                            return true;
                        if (IsAssignable(LeftClass, lInterfaces[i], aRestrictions))
                            return true;
                    }
                }

                if (OverloadResolver.Compare(lCur, LeftClass, false, aRestrictions, true))
                    return true;

                // Two reference-constrained generic parameters also match when the current source
                // level is assignable to the target parameter's SubType.
                if (LeftClass.Kind == TypeKind.GenericParameter && IsAssignable(LeftClass.SubType, lCur, aRestrictions)
                    && lCur.Kind == TypeKind.GenericParameter && lCur.HasIsReferenceConstraint && LeftClass.HasIsReferenceConstraint)
                    return true;

                // Continue with the parent (an interface's is Object, which it converts to). Reaching a type without one means no match.
                lCur = lCur.ParentType ?? (lCur.IsInterface && lCur.Resolver != null ? lCur.Resolver.FObjectTypeDef : null);
            }
            return false;
        }

        public virtual Boolean IsDelegate { get { return false; } set { } }
        public virtual Boolean IsExternal { get { return false; } }
        public virtual Boolean IsInterface { get { return false; } set { } }
        public virtual Boolean IsPublic { get { return true; } set { } }
        public virtual Boolean IsSealed { get { return false; } set { } }
        public virtual Boolean IsValueType { get { return false; } set { } }

        public virtual IProperty GetPropInfo(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual IProperty GetStaticPropInfo(TypeFindMethodsMask aBindingContext, String aName)
        {
            return null;
        }

        public virtual String DesignableCategory { get { return null; } }

        /// <summary>
        /// The base sets aResult to null, not to an empty array.
        /// </summary>
        public virtual void GetMembers(ref MemberEntry[] aResult)
        {
            aResult = null;
        }

        public virtual Boolean IsEnum { get { return false; } }

        public override string ToString()
        {
            // Uses Helpers.GetDisplayTypeName, so string formatting and debugger displays show
            // that name.
            return Helpers.GetDisplayTypeName(this);
        }

        public virtual EditorBrowsableState Browsability
        {
            get
            {
                return EditorBrowsableState.Always;
            }
        }

        public object Extra
        {
            get { return this.fUITag; }
            set { this.fUITag = value; }
        }

        #region Methods

        public virtual IProperty GetPropertyForMethod(MethodSymbol m) { return null; }
        public virtual IEvent GetEventForMethod(MethodSymbol m) { return null; }

        public virtual TypeReference CoClass
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The base returns the instance itself.
        /// </summary>
        public virtual TypeReference SelfType { get { return this; } }
        #endregion

        public virtual Int32 Rank { get { return 0; } }

        public virtual ModifiedType GetModifierAt(Int32 aIndex)
        {
            return null;
        }

        public virtual GenericVariance GenParameterVariance
        {
            get { return GenericVariance.None; }
        }

        /// <summary>
        /// One zero-length array serves as the default Interfaces result for every instance, since
        /// it holds no elements that could change.
        /// </summary>
        public static readonly TypeReference[] EmptyInterfaces = new TypeReference[0];
    }
}
