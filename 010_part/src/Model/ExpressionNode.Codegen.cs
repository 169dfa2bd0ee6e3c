namespace CoreModel
{
    // The names the code generator (App/Codegen/*) reads the nodes' types under; each is the
    // node's own member.

    public partial class CallNode
    {
        /// <summary>The type whose method is called, whose instance a method reference is made on (the same as OwnerType).</summary>
        public TypeReference SelfType { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The type that declares the operator or method called (the same as OwnerType).</summary>
        public TypeReference DeclaringType { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The call's type (the same as ResolvedType).</summary>
        public TypeReference ExprType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class TypedNode
    {
        /// <summary>The node's type (the same as Type).</summary>
        public TypeReference ExpressionType { get { return Type; } set { Type = value; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>The assigned expression's type (the same as ResolvedType).</summary>
        public TypeReference ExprType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class LiteralNode
    {
        /// <summary>What nil stands for: a nil reference or pointer (the same as Kind).</summary>
        public LiteralKind Type { get { return Kind; } set { Kind = value; } }
    }

    public partial class ArgumentSlot
    {
        /// <summary>The bound parameter's type (the same as Type).</summary>
        public TypeReference ParameterType { get { return Type; } set { Type = value; } }

        /// <summary>The argument's expression (the same as Expression).</summary>
        public ExpressionNode Node { get { return Expression; } set { Expression = value; } }
    }

    public partial class UnaryNode
    {
        /// <summary>Applies to a nullable operand's value (the same as IsLifted).</summary>
        public bool Lifted { get { return IsLifted; } set { IsLifted = value; } }
    }
}

namespace CoreModel
{
    public partial class ArrayExpression
    {
        /// <summary>The array's type, as the call binder sets it for an open-array argument (the same as Type).</summary>
        public TypeReference ArrayType { get { return Type; } set { Type = value; } }

        /// <summary>
        /// Where the code generator keeps the built array or set while it fills it: the index of the
        /// method's local (boxed int); null until the first emit declares it.
        /// </summary>
        public object Storage { get; set; }
    }
}

namespace CoreModel
{
    public partial class CompositeValue
    {
        /// <summary>The parts of the composite value (the same as Items).</summary>
        public System.Collections.Generic.List<ArgumentSlot> Parts { get { return Items; } }
    }

    public partial class ConstantHandle
    {
        /// <summary>The local's index (the same as LocalIndex).</summary>
        public int Index { get { return LocalIndex; } set { LocalIndex = value; } }
    }

    public partial class ArgumentList
    {
        public int ItemCount { get { return Count; } }

        /// <summary>Adds an empty argument (the same as Add()).</summary>
        public ArgumentSlot AddNew() { return Add(); }
    }

    public partial class LocalVariableExpression
    {
        /// <summary>The type named (the same as Type).</summary>
        public TypeReference ResolvedType { get { return Type; } set { Type = value; } }
    }

    public partial class UnaryNode
    {
        /// <summary>The operation's type (the same as Type).</summary>
        public TypeReference ResolvedType { get { return Type; } set { Type = value; } }
    }

    public partial class OverloadResolver
    {
        // The code generator's names for the static type comparison (Compare).
        public static bool TypesMatch(TypeReference left, TypeReference right, bool couldBeConstraint)
        {
            return Compare(left, right, couldBeConstraint);
        }

        public static bool IsAssignableTo(TypeReference left, TypeReference right, bool couldBeConstraint)
        {
            return Compare(left, right, couldBeConstraint);
        }
    }
}

namespace CoreModel
{
    public partial class MethodSymbol
    {
        /// <summary>The method's result (the same as Result).</summary>
        public ParameterSymbol ReturnParameter { get { return Result; } }
    }
}

namespace CoreModel
{
    /// <summary>
    /// A wrapped receiver (x?.) as the code generator emits it (MainCode's Begin/EndConditionalAssignment):
    /// the receiver it wraps, the enclosing wrapped receiver of a chain a?.b?.c, and the labels and
    /// temporaries the emitter keeps on it while the chain is emitted.
    /// </summary>
    public partial class AssignmentTarget
    {
        /// <summary>The wrapped receiver (the same as Expression).</summary>
        public ExpressionNode Source { get { return Expression; } set { Expression = value; } }

        /// <summary>The outer wrapped receiver of a chain; its emitting state is shared.</summary>
        public AssignmentTarget Previous { get; set; }

        /// <summary>The emitter's state for this receiver (CodeGenerator.ConversionInfo); null until emitted.</summary>
        public object Data { get; set; }
    }
}

namespace CoreModel
{
    public partial class ByRefArgument
    {
        /// <summary>
        /// The temporary (a local read node) the code generator passes in place of the argument when
        /// it cannot be passed by reference in place; its value is written back after the call.
        /// </summary>
        public ExpressionNode TempHandle { get; set; }

        /// <summary>The argument passed by reference (the same as Inner).</summary>
        public ExpressionNode Value { get { return Inner; } set { Inner = value; } }
    }
}

namespace CoreModel
{
    public partial class BitSetBuilder
    {
        /// <summary>Includes every value from low to high (a set constructor's range a..b).</summary>
        public void SetRange(int low, int high)
        {
            for (int value = low; value <= high; value++)
            {
                Include(value);
            }
        }

        /// <summary>The set's 64-bit words, lowest first (the constants of a set's array constructor).</summary>
        public ulong[] ToArray() { return (ulong[])Words.Clone(); }
    }

    public partial class GenericInstance
    {
        /// <summary>The type arguments (the same as TypeArguments).</summary>
        public System.Collections.Generic.List<TypeReference> Arguments { get { return TypeArguments; } }
    }

    public partial class NamedArgument
    {
        /// <summary>The argument's place in the source (the same as Position).</summary>
        public SourcePosition Location { get { return Position; } }
    }
}
