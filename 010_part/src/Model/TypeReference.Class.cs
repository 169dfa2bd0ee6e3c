namespace ڄ
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// The members of BranoMex/Prirara/Compiler/Class.cs (the first commit's body of this type,
    /// under the name Class) that the model's TypeReference did not have yet. Class's own names for
    /// the model's kinds: BindingContext is TypeFindMethodsMask, VarInfo FieldSymbol, PropInfo
    /// IProperty, EventInfo IEvent, ModuleContext Resolver, NameWithCase the display Name.
    /// </summary>
    public abstract partial class TypeReference
    {
        private int index = -1;
        private object roslynSymbol;
        private object extra;

        /// <summary>Starts at -1 until a caller assigns it.</summary>
        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>The symbol of the (Roslyn) front end the type was made for, if any.</summary>
        public object RoslynSymbol
        {
            get { return this.roslynSymbol ?? this.SourceElement; }
            set { this.roslynSymbol = value; }
        }

        /// <summary>
        /// Tag and Extra read and write the same field, so setting one overwrites the other.
        /// </summary>
        public object Tag
        {
            get { return this.extra; }
            set { this.extra = value; }
        }

        public object Extra
        {
            get { return this.extra; }
            set { this.extra = value; }
        }

        /// <summary>The hash of the upper-case key (UniqueName).</summary>
        public int NameHash { get { return Helpers.GetStringHash(this.UniqueName); } }

        /// <summary>The name as written (the display name).</summary>
        public string NameWithCase { get { return this.Name; } }

        public OverloadResolver ModuleContext { get { return this.Resolver; } }

        /// <summary>
        /// When name is null it is derived from nameWithCase.
        /// </summary>
        public void SetName(string nameWithCase, string name)
        {
            if (name == null)
                name = Helpers.ToUpperFast(nameWithCase);
            this.SetNames(nameWithCase, name);
        }

        /// <summary>
        /// Walks out to the outermost enclosing type and returns its case-preserving name up to the
        /// last dot, e.g. "A.B.Outer" gives "A.B". A name with no dot gives an empty string, never
        /// null.
        /// </summary>
        public virtual string Namespace
        {
            get
            {
                TypeReference type = this;
                while (type.NestedIn != null)
                    type = type.NestedIn;
                int dot = type.NameWithCase == null ? -1 : type.NameWithCase.LastIndexOf(".", StringComparison.Ordinal);
                return dot >= 0 ? type.NameWithCase.Substring(0, dot) : "";
            }
        }

        /// <summary>
        /// Same walk as Namespace, but over the upper-case key, so the result follows it.
        /// </summary>
        public virtual string NamespaceUp
        {
            get
            {
                TypeReference type = this;
                while (type.NestedIn != null)
                    type = type.NestedIn;
                int dot = type.UniqueName == null ? -1 : type.UniqueName.LastIndexOf(".", StringComparison.Ordinal);
                return dot >= 0 ? type.UniqueName.Substring(0, dot) : "";
            }
        }

        public virtual string PropertyKey { get { return null; } }
        public virtual bool IsUnresolved { get { return false; } }

        public virtual string GetDefaultPropertyName()
        {
            return null;
        }

        /// <summary>
        /// Null when this is not an enum or has no field named VALUE__. Modified wrappers on the
        /// field type are peeled off, so the plain type is returned.
        /// </summary>
        public TypeReference EnumUnderlyingType
        {
            get
            {
                if (!this.IsEnum)
                    return null;
                FieldSymbol valueField = this.GetVar(TypeFindMethodsMask.All, "VALUE__");
                TypeReference type = valueField == null ? null : valueField.FieldType;
                while (type != null && type.Kind == TypeKind.Modified)
                    type = type.ModActualType;
                return type;
            }
        }

        public virtual MethodSymbol GetInterfaceImpl(TypeReference iface, TypeReference implementor, MethodSymbol method)
        {
            return null;
        }

        public virtual FieldSymbol GetPropertyField(TypeFindMethodsMask mask, string name, bool isWrite)
        {
            return null;
        }

        public virtual FieldSymbol GetStaticPropertyField(TypeFindMethodsMask mask, string name, bool isWrite)
        {
            return null;
        }

        public virtual bool HasConstructor(TypeFindMethodsMask mask) { return false; }
        public virtual bool HasEvent(TypeFindMethodsMask mask, string name) { return false; }
        public virtual bool HasStaticEvent(TypeFindMethodsMask mask, string name) { return false; }

        /// <summary>The number of generic parameters (GenericParameterCount under Class's name).</summary>
        public int GenParametersCount { get { return this.GenericParameterCount; } }

        public GenericParameterSymbol GetGenParameter(int paramNo)
        {
            return this.GetGenericParameter(paramNo);
        }

        public virtual bool HasIsValueTypeConstraint { get { return false; } }
        public virtual bool IsDisabledInIn { get { return false; } }

        /// <summary>
        /// True when this type or any ancestor is the module's ExceptionBaseType (the attribute base
        /// under the resolver's names). The recursion follows ParentType until it is null.
        /// </summary>
        public virtual bool IsAttribute
        {
            get
            {
                if (this == this.Resolver.ExceptionBaseType)
                    return true;
                TypeReference parent = this.ParentType;
                return parent != null && parent.IsAttribute;
            }
        }

        /// <summary>
        /// Unlike the other forms, the inline array is registered whatever this type's Kind is.
        /// </summary>
        public virtual TypeReference GetAsInlineArray()
        {
            TypeReference result = new BoundedArray(this.RoslynSymbol, this.Resolver, this);
            this.Resolver.RegisterType(result);
            return result;
        }

        public virtual AttributeUsageAttribute AttributeUsage { get { return null; } }

        public virtual bool IsByRef { get { return false; } }

        /// <summary>
        /// True when a value of right can be assigned to left (left.IsCompatibleWith(right)).
        /// </summary>
        public static bool IsAssignable(TypeReference left, TypeReference right, IList<TypeReference> restrictions)
        {
            return left.IsCompatibleWith(right, restrictions);
        }

        public virtual IProperty GetPropInfo(TypeFindMethodsMask mask, string name)
        {
            return null;
        }

        public virtual IProperty GetStaticPropInfo(TypeFindMethodsMask mask, string name)
        {
            return null;
        }

        public virtual string DesignableCategory { get { return null; } }

        public virtual EditorBrowsableState Browsability { get { return EditorBrowsableState.Always; } }

        public virtual TypeReference CoClass { get { return null; } }

        public virtual int Rank { get { return 0; } }

        /// <summary>
        /// A shared zero-length array, so many types can hand back the same instance.
        /// </summary>
        public static readonly TypeReference[] EmptyInterfaces = new TypeReference[0];
    }
}
