namespace CoreModel
{
    /// <summary>What a nil literal stands for once it is typed or used by the code generator.</summary>
    public enum LiteralKind
    {
        NilReference,
        NilPointer,
        Pointer,
        /// <summary>A nil cast to a type (LiteralType).</summary>
        Typed,
    }

    public partial class LiteralNode
    {
        public LiteralKind Kind { get; set; }
    }

    public partial class ArrayExpression
    {
        /// <summary>The element type a cast gives the array's items (resolved against it).</summary>
        public TypeReference ElementType { get; set; }

        public ArrayExpression()
        {
        }

        /// <summary>An array literal of the given items (the dynamic-call builders pass the binder's arguments so).</summary>
        public ArrayExpression(ExpressionNode[] items)
        {
            foreach (ExpressionNode item in items)
            {
                Add(item);
            }
        }
    }

    /// <summary>A wrapped receiver (x?.): Expression is the value it wraps.</summary>
    public partial class AssignmentTarget
    {
        public AssignmentTarget()
        {
        }

        public AssignmentTarget(ExpressionNode expression)
        {
            Expression = expression;
        }

        public ExpressionNode Expression { get; set; }
    }

    public partial class ConditionalExpression
    {
        public ConditionalExpression()
        {
        }

        /// <summary>
        /// if condition then whenTrue else whenFalse, typed type; the resolver passes the else branch
        /// before the then branch ("a and b" is (a, false, b), "a or b" is (a, b, true)).
        /// </summary>
        public ConditionalExpression(ExpressionNode condition, ExpressionNode whenFalse, ExpressionNode whenTrue, TypeReference type)
        {
            Condition = condition;
            WhenFalse = whenFalse;
            WhenTrue = whenTrue;
            Type = type;
        }

        /// <summary>The node this conditional was rewritten from (a boolean and/or).</summary>
        public ExpressionNode OriginalExpression { get; set; }
    }
}

namespace CoreModel
{
    public partial class SourcePosition
    {
        /// <summary>Takes the place of node (a null node leaves this position as it is).</summary>
        public void CopyFrom(ExpressionNode node)
        {
            if (node != null) Assign(node.Position);
        }
    }
}

namespace CoreModel
{
    /// <summary>
    /// unquote&lt;T&gt;(expression): the expression tree spliced in (Expression; the converter names
    /// it Operand), with the optional type (Type).
    /// </summary>
    public partial class TypeOfExpression
    {
        public TypeOfExpression()
        {
        }

        public TypeOfExpression(ExpressionNode expression, TypeReference type)
        {
            Expression = expression;
            Type = type;
        }

        public ExpressionNode Expression { get; set; }

        public ExpressionNode Operand { get { return Expression; } set { Expression = value; } }
    }
}

namespace CoreModel
{
    using System.Collections.Generic;

    public abstract partial class ExpressionNode
    {
        private List<ExpressionNode> deref;

        /// <summary>
        /// The dereference steps applied to this value where it is read (a captured value's access
        /// keeps them when it is rewritten to the closure field).
        /// </summary>
        public List<ExpressionNode> Deref
        {
            get { return deref ?? (deref = new List<ExpressionNode>()); }
        }

        /// <summary>
        /// True when both nodes name the same variable: the same local, parameter, self, result,
        /// with variable or anonymous-method parameter (a captured value is entered once per scope).
        /// </summary>
        public static bool AreEqual(ExpressionNode left, ExpressionNode right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (left == null || right == null || left.GetType() != right.GetType()) return false;
            switch (left)
            {
                case ConstantHandle local: return local.LocalIndex == ((ConstantHandle)right).LocalIndex;
                case ArgumentLoad parameter: return parameter.Index == ((ArgumentLoad)right).Index;
                case Prirara.Compiler.NullExpression _: return true;
                case DefaultValueNode _: return true;
                case ExpressionWrapper with: return with.Target != null && ReferenceEquals(with.Target, ((ExpressionWrapper)right).Target);
                case ConstantNode lambdaParameter:
                    ConstantNode other = (ConstantNode)right;
                    return ReferenceEquals(lambdaParameter.Owner, other.Owner) && lambdaParameter.ParameterIndex == other.ParameterIndex;
                default: return false;
            }
        }
    }
}
