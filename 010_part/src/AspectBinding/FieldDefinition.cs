namespace AspectBinding
{
    using BranoMex.Prirara.Cirrus;
    using CirrusValues = BranoMex.Prirara.Cirrus.Values;
    using BranoMex.Prirara.Compiler.Properties;
    using System;

    /// <summary>
    /// Wraps a compiler field record so aspects can read and change it. Every member reads or
    /// writes the wrapped record directly, so changes take effect at once.
    /// </summary>
    class FieldDefinition : MemberBase, IMember, IElementDefinition, IPosition, IMemberDefinition, IAttributeDefinitionProvider, IAttributesProvider, IField, IFieldDefinition, IConstant
    {
        public FieldDefinition(CompilerHost host, ڄ.ItemRecord item)
            : base(host, item)
        {
        }

        public ElementKind ElementKind
        {
            get
            {
                return ElementKind.Field;
            }
        }

        public IType GetContextType(string typeName)
        {
            // No method is passed, so the name is looked up without any method scope.
            return CirrusBridge.GetType(((ڄ.ItemRecord)base.field).jan, (ڄ.MethodDefinition)null, typeName);
        }

        public IType FindContextType(string typeName)
        {
            return CirrusBridge.ResolveTypeName(((ڄ.ItemRecord)base.field).jan, null, typeName);
        }

        public string GetOwnerTypeName()
        {
            return base.field.ᇞ.FullName;
        }

        public ITypeDefinition Owner
        {
            get
            {
                // Null when the wrapped owner type does not implement ITypeDefinition.
                return (CirrusBridge.WrapType(base.field.ᇞ)) as ITypeDefinition;
            }
        }

        public bool Volatile
        {
            get
            {
                return ((ڄ.ItemRecord)base.field).Hidden;
            }
            set
            {
                ((ڄ.ItemRecord)base.field).Hidden = value;
            }
        }

        public CirrusValues.Value InitialValue
        {
            get
            {
                return CirrusBridge.ԑ(((ڄ.ItemRecord)base.field).Attributes);
            }
            set
            {
                // Assigning null removes the initial value instead of building one.
                if (value == null)
                {
                    ((ڄ.ItemRecord)base.field).Attributes = null;
                    return;
                }
                // The value is built, resolved in the owning class's scope, then checked. It is
                // stored only if both steps succeed, so a rejected value leaves the previous
                // initial value in place.
                ڄ.ᄿ resolved = CirrusBridge.BuildValue(null, null, value);
                // The owner is cast directly, so an owner that is not a ڄ.ClassSymbol throws
                // InvalidCastException here.
                if (!ᅂ.Ɐ.ResolveValueRef(CirrusBridge.Context, CirrusBridge.GetScope((ڄ.ClassSymbol)base.field.ᇞ), ref resolved)) {
                    throw new CirrusException(Resources.FormatResource04(value));
                }
                if (!ᅂ.FieldWiring.Ⲝ(CirrusBridge.Context, CirrusBridge.GetScope((ڄ.ClassSymbol)base.field.ᇞ), resolved)) {
                    throw new CirrusException(Resources.FormatResource04(value));
                }
                ((ڄ.ItemRecord)base.field).Attributes = resolved;
            }
        }

        public IType Type
        {
            get
            {
                return CirrusBridge.WrapType(((ڄ.ItemRecord)base.field).Sig);
            }
            set
            {
                // Null is rejected before the record's type is touched.
                if (value == null) {
                    throw new ArgumentNullException("type");
                }
                ((ڄ.ItemRecord)base.field).Sig = CompilerHost.UnwrapType(value);
            }
        }
        
        public bool Static
        {
            get
            {
                return ((ڄ.ItemRecord)base.field).ላ;
            }
            set
            {
                ((ڄ.ItemRecord)base.field).ላ = value;
            }
        }

        public new bool ReadOnly
        {
            get
            {
                return ((ڄ.ItemRecord)base.field).Abstract;
            }
            set
            {
                ((ڄ.ItemRecord)base.field).Abstract = value;
            }
        }

        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // Null is rejected before the record's name is changed.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                ((ڄ.ItemRecord)base.field).apo(value, ڄ.ڇ.ڣ(value));
            }
        }

        public new Visibility Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                // Each listed visibility maps to its own record value. Any other enum value falls
                // through to the assignment after the switch.
                switch (value)
                {
                    case Visibility.Public:
                        ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፆ;
                        return;

                    case Visibility.Internal:
                        ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፅ;
                        return;

                    case Visibility.Protected:
                        ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፈ;
                        return;

                    case Visibility.Private:
                        ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፄ;
                        return;

                    case Visibility.ProtectedInternal:
                        ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፇ;
                        return;
                }
                ((ڄ.ItemRecord)base.field).ፂ = ڄ.ᄡ.ፉ;
            }
        }

        public int EndCol
        {
            get
            {
                // All position members read the same position record of the member.
                return ((ڄ.IMemberRef)base.field).ด.jtd;
            }
        }

        public int EndRow
        {
            get
            {
                return ((ڄ.IMemberRef)base.field).ด.jte;
            }
        }

        public string File
        {
            get
            {
                return ((ڄ.IMemberRef)base.field).ด.ከ;
            }
        }

        public int StartCol
        {
            get
            {
                return ((ڄ.IMemberRef)base.field).ด.jtf;
            }
        }

        public int StartRow
        {
            get
            {
                return ((ڄ.IMemberRef)base.field).ด.jtg;
            }
        }

        public object Value {
            // A direct cast, so a symbol that is not a ڄ.ᅒ throws InvalidCastException.
            get { return ((ڄ.ᅒ)base.field).irs.Value; }
        }

        public IAttributeDefinition GetAttribute(int value)
        {
            // The attribute list is created on first use, so indexing, adding, clearing and
            // removing never run on a null list.
            if (((ڄ.ItemRecord)base.field).jam == null)
            {
                ((ڄ.ItemRecord)base.field).jam = new ڄ.AttributeList();
            }
            return CirrusBridge.WrapAttributeDefinition(null, ((ڄ.ItemRecord)base.field).jam[value], base.field);
        }

        public IAttributeDefinition AddAttribute()
        {
            if (((ڄ.ItemRecord)base.field).jam == null)
            {
                ((ڄ.ItemRecord)base.field).jam = new ڄ.AttributeList();
            }
            return CirrusBridge.WrapAttributeDefinition(null, ((ڄ.ItemRecord)base.field).jam.ݯ(), base.field);
        }

        public IAttributeDefinition AddAttribute(IType caller, params CirrusValues.Value[] values)
        {
            IAttributeDefinition attribute = this.AddAttribute();
            // The type is set before any parameters are added. Parameters keep the order of the
            // array, and a null array adds none.
            attribute.Type = caller;
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    attribute.AddParameter(values[i]);
                }
            }
            return attribute;
        }

        public void ClearAttributes()
        {
            if (((ڄ.ItemRecord)base.field).jam == null)
            {
                ((ڄ.ItemRecord)base.field).jam = new ڄ.AttributeList();
            }
            ((ڄ.ItemRecord)base.field).jam.ݧ();
        }

        public void RemoveAttribute(int value)
        {
            if (((ڄ.ItemRecord)base.field).jam == null)
            {
                ((ڄ.ItemRecord)base.field).jam = new ڄ.AttributeList();
            }
            ((ڄ.ItemRecord)base.field).jam.ᓬ(value);
        }

        IAttribute IAttributesProvider.GetAttribute(int value)
        {
            return CirrusBridge.WrapAttributeDefinition(null, ((ڄ.ItemRecord)base.field).jam[value], base.field);
        }

        public int AttributeCount {
            get {
                return base.field.ird;
            }
        }
    }
}
