/*
 * Exposes one compiler field symbol, held in base.field, through the aspect-binding interfaces, so
 * reads come straight from the symbol and setters write straight into it. Types and values cross
 * between the two models through the CompilerHost: WrapType and UnwrapType for types,
 * ToCirrusValue and BuildValue for values. Setting InitialValue builds an expression, resolves it
 * and then checks it against the declaring class's scope before storing it. The attribute members
 * create the symbol's attribute list on demand and wrap its entries through the host, with the
 * field passed as their target.
 */
namespace AspectBinding
{
    using BranoMex.Prirara.Cirrus;
    using CirrusValues = BranoMex.Prirara.Cirrus.Values;
    using BranoMex.Prirara.Compiler.Properties;
    using System;

    class FieldDefinition : MemberBase, IMember, IElementDefinition, IPosition, IMemberDefinition, IAttributeDefinitionProvider, IAttributesProvider, IField, IFieldDefinition, IConstant
    {
        public FieldDefinition(CompilerHost host, CoreModel.FieldSymbol item)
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
            // A null method definition is passed, so the lookup has only the declaring class as
            // context; the soft cast passes null on when the declaring type is not a
            // CoreModel.ClassSymbol.
            return Host.GetType((base.field.DeclaringType as CoreModel.ClassSymbol), (CoreModel.MethodDefinition)null, typeName);
        }

        public IType FindContextType(string typeName)
        {
            return Host.ResolveTypeName((base.field.DeclaringType as CoreModel.ClassSymbol), null, typeName);
        }

        public string GetOwnerTypeName()
        {
            return base.field.DeclaringType.FullName;
        }

        public ITypeDefinition Owner
        {
            get
            {
                // Because of the soft cast, Owner is null whenever the wrapped declaring type does
                // not implement ITypeDefinition.
                return (Host.WrapType(base.field.DeclaringType)) as ITypeDefinition;
            }
        }

        public bool Volatile
        {
            get
            {
                return base.field.IsVolatile;
            }
            set
            {
                base.field.IsVolatile = value;
            }
        }

        public CirrusValues.Value InitialValue
        {
            get
            {
                return Host.ToCirrusValue(base.field.InitialValue);
            }
            set
            {
                // Null clears the initializer directly, with no building, resolving or checking.
                if (value == null)
                {
                    base.field.InitialValue = null;
                    return;
                }
                // The expression is built with no class or method context; the declaring class's
                // scope is supplied only in the two steps below.
                CoreModel.ExpressionNode resolved = Host.BuildValue(null, null, value);
                // The owner is cast directly, so an owner that is not a CoreModel.ClassSymbol throws
                // InvalidCastException here.
                if (!FrontEnd.ValueResolver.ResolveValueRef(Host.Context, Host.GetScope((CoreModel.ClassSymbol)base.field.DeclaringType), ref resolved)) {
                    // ResolveValueRef takes the expression by ref and may replace it, so the check
                    // below runs on its result; the error message is formatted from the original
                    // value.
                    throw new CirrusException(Resources.FormatResource04(value));
                }
                // The check runs only after resolution succeeds, and the field is assigned only
                // after both succeed, so a rejected value leaves the previous initializer in
                // place.
                if (!FrontEnd.CallBinder.Check(Host.Context, Host.GetScope((CoreModel.ClassSymbol)base.field.DeclaringType), resolved)) {
                    throw new CirrusException(Resources.FormatResource04(value));
                }
                base.field.InitialValue = resolved;
            }
        }

        public IType Type
        {
            get
            {
                return Host.WrapType(base.field.FieldType);
            }
            set
            {
                // Null is rejected before unwrapping, and the exception reports the parameter name
                // "type".
                if (value == null) {
                    throw new ArgumentNullException("type");
                }
                base.field.FieldType = CompilerHost.UnwrapType(value);
            }
        }
        
        public bool Static
        {
            get
            {
                return base.field.IsStatic;
            }
            set
            {
                base.field.IsStatic = value;
            }
        }

        /// <summary>
        /// Hides the inherited ReadOnly and maps it onto the symbol's IsInitOnly flag.
        /// </summary>
        public new bool ReadOnly
        {
            get
            {
                return base.field.IsInitOnly;
            }
            set
            {
                base.field.IsInitOnly = value;
            }
        }

        /// <summary>
        /// The getter defers to the inherited Name, while the setter writes the symbol's Name
        /// directly and rejects null.
        /// </summary>
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                base.field.Name = value;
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
                // Five values map one to one; any other value, including AssemblyAndProtected or a
                // number cast to the enum, falls through to AssemblyAndProtected.
                switch (value)
                {
                    case Visibility.Public:
                        base.field.Visibility = CoreModel.MemberVisibility.Public;
                        return;

                    case Visibility.Assembly:
                        base.field.Visibility = CoreModel.MemberVisibility.Assembly;
                        return;

                    case Visibility.Protected:
                        base.field.Visibility = CoreModel.MemberVisibility.Protected;
                        return;

                    case Visibility.Private:
                        base.field.Visibility = CoreModel.MemberVisibility.Private;
                        return;

                    case Visibility.AssemblyOrProtected:
                        base.field.Visibility = CoreModel.MemberVisibility.AssemblyOrProtected;
                        return;
                }
                base.field.Visibility = CoreModel.MemberVisibility.AssemblyAndProtected;
            }
        }

        public int EndCol
        {
            get
            {
                return base.field.Position.EndColumn;
            }
        }

        public int EndRow
        {
            get
            {
                return base.field.Position.EndLine;
            }
        }

        public string File
        {
            get
            {
                return base.field.Position.File;
            }
        }

        public int StartCol
        {
            get
            {
                return base.field.Position.StartColumn;
            }
        }

        public int StartRow
        {
            get
            {
                return base.field.Position.StartRow;
            }
        }

        public object Value {
            // A direct cast, so a symbol that is not a CoreModel.ConstantSymbol throws InvalidCastException.
            get { return ((CoreModel.ConstantSymbol)base.field).Value.Value; }
        }

        public IAttributeDefinition GetAttribute(int value)
        {
            // Each attribute accessor here creates an empty list when the symbol has none, so
            // later calls find a non-null list.
            if (base.field.CustomAttributes == null)
            {
                base.field.CustomAttributes = new CoreModel.AttributeList();
            }
            return Host.WrapAttributeDefinition(null, base.field.CustomAttributes[value], base.field);
        }

        public IAttributeDefinition AddAttribute()
        {
            if (base.field.CustomAttributes == null)
            {
                base.field.CustomAttributes = new CoreModel.AttributeList();
            }
            return Host.WrapAttributeDefinition(null, base.field.CustomAttributes.Add(), base.field);
        }

        /// <summary>
        /// Adds an empty attribute, sets its type, then appends the values in array order; for
        /// example, two values give AddParameter calls for index 0 and then index 1, and a null
        /// array adds no parameters.
        /// </summary>
        public IAttributeDefinition AddAttribute(IType caller, params CirrusValues.Value[] values)
        {
            IAttributeDefinition attribute = this.AddAttribute();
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
            if (base.field.CustomAttributes == null)
            {
                base.field.CustomAttributes = new CoreModel.AttributeList();
            }
            // The list is created first if missing, so clearing always leaves an empty list on the
            // symbol rather than null.
            base.field.CustomAttributes.Clear();
        }

        public void RemoveAttribute(int value)
        {
            if (base.field.CustomAttributes == null)
            {
                base.field.CustomAttributes = new CoreModel.AttributeList();
            }
            base.field.CustomAttributes.RemoveAt(value);
        }

        IAttribute IAttributesProvider.GetAttribute(int value)
        {
            // Unlike the public GetAttribute, this explicit interface version indexes
            // CustomAttributes without creating the list first.
            return Host.WrapAttributeDefinition(null, base.field.CustomAttributes[value], base.field);
        }

        public int AttributeCount {
            get {
                // The count is read from the symbol's own AttributeCount rather than from the
                // CustomAttributes list that the other members use.
                return base.field.AttributeCount;
            }
        }
    }
}
