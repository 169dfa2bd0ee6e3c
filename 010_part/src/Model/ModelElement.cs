namespace CodeModel
{
    /// <summary>
    /// An element of the compiler's model that the aspect host wraps for plug-ins (a type, member,
    /// parameter, attribute, attribute list or interface mapping); ElementKind tells which.
    /// </summary>
    public interface ModelElement
    {
        CoreModel.MemberKind ElementKind { get; }
    }
}

namespace CoreModel
{
    public abstract partial class TypeReference : CodeModel.ModelElement
    {
        MemberKind CodeModel.ModelElement.ElementKind { get { return Primitive; } }

        /// <summary>What OverloadResolver.ReadAttributes read from this type when it is an aspect (an AttributeInfo); null until read.</summary>
        public object CachedAttributeInfo { get; set; }
    }

    public abstract partial class MemberDefinition : CodeModel.ModelElement
    {
        /// <summary>Method, Constant, Field, or the Property/Event kind a declared member names.</summary>
        public MemberKind ElementKind
        {
            get
            {
                if (this is MethodSymbol) return MemberKind.Method;
                if (this is ConstantSymbol) return MemberKind.Constant;
                if (this is FieldSymbol) return MemberKind.Field;
                IMemberRef member = this as IMemberRef;
                return member != null ? member.Kind : MemberKind.None;
            }
        }

        /// <summary>The member as messages show it: a method with its owner and parameters, any other member with its owner.</summary>
        public string Digest
        {
            get
            {
                MethodSymbol method = this as MethodSymbol;
                if (method != null) return Helpers.FormatMethod(DeclaringType, method, null, true, true, true);
                return DeclaringType == null ? Name : Helpers.GetDisplayTypeName(DeclaringType) + "." + Name;
            }
        }
    }

    public partial class ParameterSymbol : CodeModel.ModelElement
    {
        MemberKind CodeModel.ModelElement.ElementKind { get { return MemberKind.Parameter; } }
    }

    public partial class AspectDeclaration : CodeModel.ModelElement
    {
        MemberKind CodeModel.ModelElement.ElementKind { get { return MemberKind.Attribute; } }
    }

    public partial class AttributeList : CodeModel.ModelElement
    {
        MemberKind CodeModel.ModelElement.ElementKind { get { return MemberKind.AttributeList; } }
    }
}

namespace Prirara.Compiler
{
    /// <summary>An interface mapping (Container: the interface method, ValueType: the interface, Owner: the implementing member).</summary>
    public partial class ConstantExpression : CodeModel.ModelElement
    {
        CoreModel.MemberKind CodeModel.ModelElement.ElementKind { get { return CoreModel.MemberKind.Implements; } }
    }
}
