namespace CoreModel
{
    // The names MemberBuilder (and the other builders: AddMetaClass, SetTypeEmitter) read the model
    // under; each forwards to the member the other files name.
    public partial class MethodDefinition
    {
        /// <summary>The method's virtuality (Flags), as the builders copy it from a property or event
        /// (PropertyDefinition/EventDefinition.Attributes), an abstract one's IsAbstract with it; the attribute list is CustomAttributes.</summary>
        public MethodFlags Attributes { get { return Flags; } set { Flags = value; IsAbstract = value == MethodFlags.Abstract; } }

        /// <summary>Declared override (Flags Override, as MemberParser sets it), or marked as redeclaring an inherited member (the builders copy the mark from a property or event; a plain constructor's metaclass new wrapper has it): the duplicate check passes it over. Setting it leaves Flags as they are.</summary>
        public bool IsOverride { get { return Flags == MethodFlags.Override || redeclares; } set { redeclares = value; } }
        private bool redeclares;

        /// <summary>Seen from outside the assembly: declared public, protected or assembly-or-protected in an
        /// exported type (the members GenericBinder.IsVisibleEnough checks); the types its signature names are
        /// then exported too.</summary>
        public bool IsPublished
        {
            get
            {
                return DeclaringType != null && DeclaringType.IsExported
                    && (Visibility == AccessLevel.Public || Visibility == AccessLevel.Protected || Visibility == AccessLevel.AssemblyOrProtected);
            }
        }
    }

    public partial class MethodCallNode
    {
        /// <summary>The reference names a property (IsProperty): MemberBuilder turns it into the get_/set_ accessor's name.</summary>
        public bool IsPropertyName { get { return IsProperty; } set { IsProperty = value; } }

        /// <summary>The type the method is taken from (InstanceType), as a call built from the reference takes it over.</summary>
        public TypeReference TargetType { get { return InstanceType; } set { InstanceType = value; } }

        /// <summary>The explicit generic arguments (GenericArguments), handed on to a call built from the reference.</summary>
        public System.Collections.Generic.List<TypeReference> ArgumentList { get { return GenericArguments; } set { GenericArguments = value; } }
    }

    public abstract partial class TypeReference
    {
        /// <summary>A value of source already converts to target without an operator (IsAssignable): a
        /// user-defined conversion between them is refused.</summary>
        public static bool ConversionExists(TypeReference target, TypeReference source, System.Collections.Generic.IList<TypeReference> restrictions)
        {
            return IsAssignable(target, source, restrictions);
        }
    }

    public partial class ClassSymbol
    {
        private string defaultPropertyName;

        /// <summary>The class's default (indexed) property, which MemberBuilder sets from the first property declared default.</summary>
        public new string DefaultPropertyName { get { return GetDefaultPropertyName(); } set { defaultPropertyName = value; } }

        public override string GetDefaultPropertyName()
        {
            // a body can be bound before MemberBuilder goes through the class's properties: the first declared default
            for (int i = 0; defaultPropertyName == null && i < PropertyCount; i++)
                if (GetProperty(i).IsVirtual) return GetProperty(i).SourceName;
            // none of its own: an interface's ancestor's (IB = interface(IA)), a class's parent's; the call finds the property there
            for (int i = 0; defaultPropertyName == null && IsInterface && i < InterfaceCount; i++)
                if (GetInterface(i) != null && GetInterface(i).GetDefaultPropertyName() != null) return GetInterface(i).GetDefaultPropertyName();
            return defaultPropertyName ?? (ParentType == null ? null : ParentType.GetDefaultPropertyName());
        }

        /// <summary>How far the member checks got for the class (ResolveStage).</summary>
        public int ValidationStage { get { return ResolveStage; } set { ResolveStage = value; } }

        /// <summary>Takes a constant out of the class's members (an array-literal constant that becomes a static field).</summary>
        public void RemoveConstant(ConstantSymbol constant) { DeclaredMembers.Remove(constant); }

        /// <summary>Adds an existing field (a constant turned into one) to the class's members.</summary>
        public void AddField(FieldSymbol field)
        {
            field.DeclaringType = this;
            AddMember(field);
        }
    }

    public partial class FieldSymbol
    {
        /// <summary>A volatile field (IsVolatile), as MemberBuilder checks its type.</summary>
        public bool Hidden { get { return IsVolatile; } set { IsVolatile = value; } }

        /// <summary>The field as a member whose visibility GenericBinder.IsVisibleEnough checks: its declaring type and access.</summary>
        public static explicit operator IMemberRef(FieldSymbol field)
        {
            return field == null ? null : new MemberView(field);
        }

        private sealed class MemberView : IMemberRef
        {
            private readonly FieldSymbol symbol;

            internal MemberView(FieldSymbol field) : base(field.DeclaringType as ClassSymbol)
            {
                symbol = field;
                Name = field.Name;
                IsStatic = field.IsStatic;
                Access = Helpers.ToAccessLevel(field.Visibility);
            }

            public override MemberKind Kind { get { return MemberKind.Field; } }

            public override TypeReference ReturnType { get { return symbol.FieldType; } }
        }
    }

    public sealed partial class Helpers
    {
        /// <summary>An access level as a field's declared visibility (FieldSymbol.Visibility); the reverse of ToAccessLevel.</summary>
        public static MemberVisibility ToMemberVisibility(AccessLevel access)
        {
            switch (access)
            {
                case AccessLevel.Private: return MemberVisibility.Private;
                case AccessLevel.Protected: return MemberVisibility.Protected;
                case AccessLevel.Assembly: return MemberVisibility.Assembly;
                case AccessLevel.AssemblyAndProtected: return MemberVisibility.AssemblyAndProtected;
                case AccessLevel.AssemblyOrProtected: return MemberVisibility.AssemblyOrProtected;
                case AccessLevel.Public: return MemberVisibility.Public;
                default: return MemberVisibility.None;
            }
        }
    }
}
