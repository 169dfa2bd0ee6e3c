namespace CoreModel
{
    public partial class ParameterSymbol
    {
        /// <summary>The constant a parameter's default is (its DefaultValue's value); null without a constant default.</summary>
        public ConstantValue DefaultConstant
        {
            get
            {
                CodeModel.ConstantInitializer initializer = DefaultValue as CodeModel.ConstantInitializer;
                return initializer == null ? null : initializer.Value;
            }
        }
    }

    public partial class OverloadResolver
    {
        /// <summary>A delegate type's Invoke method; null when the type has none or several.</summary>
        public static MethodSymbol GetDelegateInvoke(TypeReference delegateType)
        {
            if (delegateType == null) return null;
            MethodList methods = new MethodList();
            delegateType.GetMethods(TypeFindMethodsMask.All, "INVOKE", methods);
            return methods.Count == 1 ? methods.GetItem(0) : null;
        }
    }

}

namespace CoreModel
{
    /// <summary>
    /// A member as the code model's hint and lookup code reads it (a method, field, property or
    /// event): the type that declares it and its own type (a field's type, a method's result).
    /// </summary>
    public interface ITypedMember
    {
        TypeReference DeclaringType { get; }
        TypeReference Type { get; }
    }

    public abstract partial class MemberDefinition : ITypedMember
    {
        /// <summary>The member's own type (TypedSymbol.Type: a field's type, a method's result); null for a member without one.</summary>
        TypeReference ITypedMember.Type
        {
            get
            {
                TypedSymbol typed = this as TypedSymbol;
                return typed == null ? null : typed.Type;
            }
        }
    }

    public partial class OverloadResolver
    {
        /// <summary>
        /// The type a member is seen in from type: the instance of the member's (generic) declaring
        /// type that type derives from or implements (FindGenericInstance), so the member's
        /// parameter and result types instantiate on it; else type itself.
        /// </summary>
        public TypeReference GetDeclaringInstance(TypeReference type, ITypedMember member)
        {
            if (type == null || member == null || member.DeclaringType == null) return type;
            TypeReference declaring = member.DeclaringType.GenInstType ?? member.DeclaringType;
            GenericInstance instance = FindGenericInstance(declaring, type);
            return instance != null ? instance : type;
        }
    }
}

namespace CoreModel
{
    public partial class OverloadResolver
    {
        /// <summary>The name of a type as seen from owner (its generic parameters put in from owner: InstantiateGenerics).</summary>
        public string GetTypeName(TypeReference owner, TypeReference type)
        {
            return GetTypeName(owner != null ? InstantiateGenerics(owner, type) : type);
        }
    }
}

namespace CoreModel
{
    /// <summary>
    /// A named thing a completion list can show (a member, a local): the access it is declared
    /// with and the list item cached for it (Tag: one entity is always listed through one item).
    /// </summary>
    public interface IEntity
    {
        AccessLevel Visibility { get; }
        object Tag { get; set; }
    }

    /// <summary>A member of a type as a completion entry reads it: an entity that is static or not.</summary>
    public interface IMemberEntity : IEntity
    {
        bool IsStatic { get; }
    }

    public abstract partial class MemberDefinition : IMemberEntity
    {
        private object completionTag;

        /// <summary>The access the member is declared with: a method's Visibility, a field's as an access level.</summary>
        AccessLevel IEntity.Visibility
        {
            get
            {
                MethodSymbol method = this as MethodSymbol;
                if (method != null) return method.Visibility;
                FieldSymbol fieldSymbol = this as FieldSymbol;
                return fieldSymbol != null ? Helpers.ToAccessLevel(fieldSymbol.Visibility) : AccessLevel.Public;
            }
        }

        object IEntity.Tag { get { return completionTag; } set { completionTag = value; } }
    }

    public partial struct MemberEntry
    {
        /// <summary>
        /// An entry for a member found outside the type's own list (an extension method of the
        /// symbol table): its access, kind and static flag; the name is the member's. inherited
        /// tells a member the type inherits from one it declares (the entry keeps no flag for it).
        /// </summary>
        public MemberEntry(AccessLevel access, MemberEntryKind kind, bool isStatic, bool inherited, IMemberEntity target)
        {
            Member = target as MemberDefinition;
            Name = Member != null ? Member.Name : null;
            MemberType = kind == MemberEntryKind.Field ? System.Reflection.MemberTypes.Field
                : kind == MemberEntryKind.Property ? System.Reflection.MemberTypes.Property
                : kind == MemberEntryKind.Event ? System.Reflection.MemberTypes.Event
                : kind == MemberEntryKind.Constructor ? System.Reflection.MemberTypes.Constructor
                : System.Reflection.MemberTypes.Method;
            Access = access;
            IsStatic = isStatic;
            Target = target;
            Kind = kind;
        }
    }

    public partial class OverloadResolver
    {
        /// <summary>The type of what a node resolved to (GetArgumentType).</summary>
        public TypeReference GetSymbolType(DisplayContext context, ExpressionNode value)
        {
            return GetArgumentType(context, value);
        }
    }
}

namespace CoreModel
{
    public partial class OverloadResolver
    {
        /// <summary>
        /// Whether a converted value fails to fit a parameter type: the type it converts to
        /// (GetArgumentType) is not compatible with target (generic arguments are inferred into
        /// genericArgs). True reports the mismatch.
        /// </summary>
        public bool CheckConversion(DisplayContext context, ExpressionNode value, TypeReference target, System.Collections.Generic.IList<TypeReference> genericArgs)
        {
            TypeReference type = GetArgumentType(context, value);
            return type == null || target == null || !IsCompatibleWith(target, type, genericArgs);
        }
    }
}

namespace CoreModel
{
    public partial class OverloadResolver
    {
        /// <summary>The type the compiler's own attribute types derive from (FAttributeTypeDef, System.Attribute): the code model registers ExportAttribute on it too.</summary>
        public TypeReference GlobalScope { get { return FAttributeTypeDef; } }
    }
}
