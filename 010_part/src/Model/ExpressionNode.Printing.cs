namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>The method whose body a scope resolves (null outside a method).</summary>
    public partial class ResolutionContext
    {
        public MethodDefinition Method { get { return ContextReference as MethodDefinition; } }
    }

    public partial class CallNode
    {
        /// <summary>The receiver of the call (the same as Self).</summary>
        public ExpressionNode Target { get { return Self; } set { Self = value; } }

        /// <summary>The type whose method is called, a constructor's the type it creates (the same as OwnerType).</summary>
        public TypeReference InstanceType { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The name called while Method is not resolved (the same as MemberName).</summary>
        public string MethodName { get { return MemberName; } set { MemberName = value; } }

        /// <summary>Sets the called name (the upper-case key is computed from it where needed).</summary>
        public void SetMethodName(string name, string upperName)
        {
            MemberName = name;
        }

        /// <summary>The type whose method is called, as the converter names it (the same as OwnerType).</summary>
        public TypeReference TargetType { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The type the call yields, as the converter names it (the same as ResolvedType).</summary>
        public TypeReference ReturnType { get { return ResolvedType; } set { ResolvedType = value; } }

        /// <summary>The node the call was built from (the same as Expression).</summary>
        public ExpressionNode SourceNode { get { return Expression; } set { Expression = value; } }

        /// <summary>The call's named arguments (an attribute's or an object initializer's), or null.</summary>
        public NamedArgumentList NamedArguments { get; set; }
    }

    public partial class NamedArgumentList
    {
        public void Clear() { items.Clear(); }
    }

    /// <summary>What a named argument sets: the property setter or field (DeclaringScope) and its type.</summary>
    public partial class NamedArgument
    {
        private readonly SourcePosition position = new SourcePosition();

        public SymbolOwner DeclaringScope { get; set; }
        public TypeReference ValueType { get; set; }
        public SourcePosition Position { get { return position; } }
    }

    public partial class ArrayExpression
    {
        /// <summary>The items in order (the list itself).</summary>
        public List<ExpressionNode> Items { get { return items; } }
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
    using CoreModel;

    public abstract partial class TypedExpression
    {
        /// <summary>The next part of a member chain (a.b&lt;T&gt;(x)), or null.</summary>
        public ExpressionNode Next { get; set; }
    }
}
