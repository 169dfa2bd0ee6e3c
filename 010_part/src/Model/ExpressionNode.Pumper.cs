namespace CoreModel
{
    public partial class ArgumentsNode
    {
        public ExpressionNode Target { get { return ArrayOperand; } set { ArrayOperand = value; } }
    }
}

namespace CoreModel
{
    public sealed partial class Helpers
    {
        /// <summary>An ordinal kind: an integer kind, Boolean (1) or Char (2) (the binary emitter's pointer-plus-ordinal test).</summary>
        public static bool IsOrdinalCode(int kind) { return IsIntegerKind(kind) || kind == 1 || kind == 2; }

        /// <summary>The unsigned integer kinds (IsIntegerKindCode's set): the binary emitter's unsigned instruction variants.</summary>
        public static bool IsUnsignedCode(int kind) { return IsIntegerKindCode(kind); }
    }
}

namespace CoreModel
{
    // The code generator's readable names for Helpers' kind tests and a few node members.
    public sealed partial class Helpers
    {
        public static bool IsNumericTypeCode(int code) { return IsNumericCode(code); }
        public static bool IsNumeric(int code) { return IsNumericCode(code); }
        /// <summary>Every integer kind.</summary>
        public static bool IsIntegerTypeCode(int kind) { return IsIntegerKind(kind); }
    }

    public partial class ArrayExpression
    {
        public int ItemCount { get { return Items.Count; } }

        /// <summary>The length of each dimension, as the code generator counts them while it flattens a literal.</summary>
        public int[] Dimensions { get; set; }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>MainCode's name for the new-array's dimension list (Dimensions).</summary>
        public ArgumentList Bounds { get { return Dimensions; } }
    }

    public partial class MethodDefinition
    {
        public void Release(int index) { ReleaseTemp(index); }

        /// <summary>The type the method is declared in (the same as DeclaringType).</summary>
        public TypeReference OwnerType { get { return DeclaringType; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The type the method is declared in (the same as DeclaringType).</summary>
        public TypeReference Owner { get { return DeclaringType; } }
    }
}

namespace CoreModel
{
    public abstract partial class ExpressionRef
    {
        /// <summary>MainCode's name for Parent (the conditional-access target, x?.y, it hangs on).</summary>
        public ExpressionNode Target { get { return Parent; } set { Parent = value; } }
    }
}

namespace CoreModel
{
    public partial class ConstNode
    {
        /// <summary>
        /// The address taken is of a movable location, so it may only be stored into a pinned local:
        /// ExpressionPumper rejects the node while this is set; MainCode clears it (CanFold)
        /// when the address is assigned to a pinned local.
        /// </summary>
        public bool RequiresPin { get; set; }
        public bool CanFold { get { return RequiresPin; } set { RequiresPin = value; } }
    }
}

namespace CodeModel
{
    public sealed partial class SymbolDefinition
    {
        /// <summary>A pinned local has been assigned (it may be set only once).</summary>
        public bool IsAssigned { get; set; }
    }
}

namespace CoreModel
{
    public partial class CallNode
    {
        /// <summary>MainCode's name for Kind.</summary>
        public CallKind CallType { get { return Kind; } set { Kind = value; } }
    }
}

// (global namespace, as ItemList.cs)
public sealed partial class ItemList
{
    /// <summary>ILMethods' name for the number of parameters a signature holds (Count).</summary>
    public int ParameterCount { get { return Count; } }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>
        /// A chained comparison's bound location (ConditionalExpression2.Location): the expression
        /// (Member, the item's Value) is evaluated once into Temp, and IsBound tells the references
        /// inside the comparison's Result to read Temp.
        /// </summary>
        public CoreModel.ExpressionNode Member { get { return Value; } set { Value = value; } }
        public bool IsBound { get; set; }
        public CoreModel.ExpressionNode Temp { get; set; }
    }
}
