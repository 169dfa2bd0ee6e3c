// The names the member and type builders (MemberBuilder, FutureBridgeBuilder, SetTypeEmitter,
// MetaClassBuilder) read the model's members under; each forwards to the member named.
namespace CodeModel
{
    public abstract partial class ElementBase2
    {
        /// <summary>The statement's place in the source (the same as Position).</summary>
        public ڄ.SourcePosition Location { get { return Position; } }
    }
}

namespace ڄ
{
    public partial class MethodList
    {
        public MethodSymbol At(int index) { return GetItem(index); }
    }

    public partial class CallNode
    {
        /// <summary>How the method is called (the same as Kind).</summary>
        public CallKind CallKind { get { return Kind; } set { Kind = value; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The method's result (the same as Result).</summary>
        public ParameterSymbol ResultParameter { get { return Result; } }
    }
}

namespace ڄ
{
    public partial class FieldSymbol
    {
        /// <summary>A class (static) field (the same as IsStatic).</summary>
        public bool Static { get { return IsStatic; } set { IsStatic = value; } }
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>A class (static) method (the same as IsStatic).</summary>
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }
}
