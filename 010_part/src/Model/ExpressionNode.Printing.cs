namespace ڄ
{
    /// <summary>The method whose body a scope resolves (null outside a method).</summary>
    public partial class ResolutionContext
    {
        public MethodDefinition Method { get { return ContextReference as MethodDefinition; } }
    }

    public partial class CallNode
    {
        /// <summary>The receiver of the call (the same as Self).</summary>
        public ExpressionNode Target { get { return Self; } set { Self = value; } }

        /// <summary>The type a constructor call creates (the same as InstantiatedType).</summary>
        public TypeReference InstanceType { get { return InstantiatedType; } set { InstantiatedType = value; } }

        /// <summary>The name called while Method is not resolved.</summary>
        public string MethodName { get; set; }
    }

    /// <summary>new T[d1, d2]: the element type and one slot per dimension.</summary>
    public partial class ArrayAccessNode
    {
        private readonly ArgumentList dimensions = new ArgumentList();

        public TypeReference ElementType { get; set; }
        public ArgumentList Dimensions { get { return dimensions; } }
    }

    /// <summary>p[i] on a pointer: Target is the pointer (Array), Value the index (Index).</summary>
    public partial class AssignOpNode
    {
        public ExpressionNode Array { get { return Target; } set { Target = value; } }
        public ExpressionNode Index { get { return Value; } set { Value = value; } }
    }
}

namespace Prirara.Compiler
{
    using ڄ;

    public abstract partial class TypedExpression
    {
        /// <summary>The next part of a member chain (a.b&lt;T&gt;(x)), or null.</summary>
        public ExpressionNode Next { get; set; }
    }
}
