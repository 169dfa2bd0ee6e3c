namespace CoreModel
{
    // ExpressionPumper's (App/Codegen) names for members the model holds under its own names;
    // each forwards to that member (the callers show which: the receiver a field is read from,
    // the field, the declaring type of a member, a method's virtual flag, ...).

    public abstract partial class MemberDefinition
    {
        /// <summary>The type declaring the member (the same as DeclaringType).</summary>
        public TypeReference ᇞ { get { return DeclaringType; } }
    }

    public partial class ParamRefNode
    {
        /// <summary>The receiver the field is read from (the same as Instance).</summary>
        public ExpressionNode jtr { get { return Instance; } set { Instance = value; } }

        /// <summary>The field (the same as Member).</summary>
        public FieldSymbol jtq { get { return Member; } set { Member = value; } }
    }

    public partial class FieldAccessExpression
    {
        /// <summary>The static field (the same as Field).</summary>
        public FieldSymbol jja { get { return Field; } set { Field = value; } }
    }

    public partial class TypedNode
    {
        /// <summary>The node's type (the same as Type).</summary>
        public TypeReference ৼ { get { return Type; } set { Type = value; } }
    }

    public partial class MethodCallNode
    {
        /// <summary>The method named (the same as Method).</summary>
        public MethodSymbol jil { get { return Method; } set { Method = value; } }

        /// <summary>The type the method is taken from (the same as InstanceType).</summary>
        public TypeReference jii { get { return InstanceType; } set { InstanceType = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>The type the method is declared in (the same as SelfType).</summary>
        public TypeReference jan { get { return SelfType; } }
    }
}

namespace CoreModel
{
    public partial class ArgumentsNode
    {
        /// <summary>The array indexed (the same as ArrayOperand; the code generator also calls it Target).</summary>
        public ExpressionNode jiw { get { return ArrayOperand; } set { ArrayOperand = value; } }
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

        /// <summary>ExpressionPumper's names for Dimensions, Storage and Count.</summary>
        public int[] jiv { get { return Dimensions; } set { Dimensions = value; } }
        public object ጀ { get { return Storage; } set { Storage = value; } }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>MainCode's name for the new-array's dimension list (Dimensions).</summary>
        public ArgumentList Bounds { get { return Dimensions; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>ExpressionPumper's name for Source (the wrapped receiver).</summary>
        public ExpressionNode jid { get { return Source; } set { Source = value; } }
    }

    public partial class AssignOpNode
    {
        public ExpressionNode jih { get { return Value; } set { Value = value; } }
    }

    public partial class ArrayType
    {
        /// <summary>ExpressionPumper's name for Constructor.</summary>
        public MethodSymbol ᘁ { get { return Constructor; } }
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
    public partial class NullableExpr
    {
        /// <summary>The nullable type (the same as Type).</summary>
        public TypeReference ո { get { return Type; } set { Type = value; } }
    }
}

namespace CoreModel
{
    public partial class ConstNode
    {
        /// <summary>The operand whose address is taken (the same as Operand).</summary>
        public ExpressionNode jio { get { return Operand; } set { Operand = value; } }
    }

    public partial class AddressOfExpression
    {
        /// <summary>The pointer dereferenced (the same as Operand).</summary>
        public ExpressionNode jiq { get { return Operand; } set { Operand = value; } }
    }
}

namespace CoreModel
{
    public partial class ExpressionWrapper
    {
        /// <summary>The wrapped variable (the same as Target).</summary>
        public CodeModel.ArgumentItem ո { get { return Target; } set { Target = value; } }
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>How the value is produced (the same as MethodKind).</summary>
        public CoreModel.MethodKind jis { get { return MethodKind; } set { MethodKind = value; } }

        /// <summary>The variable's type (the same as Type).</summary>
        public CoreModel.TypeReference ৼ { get { return Type; } set { Type = value; } }

        /// <summary>The value's expression (the same as Value).</summary>
        public CoreModel.ExpressionNode ጀ { get { return Value; } set { Value = value; } }
    }
}

namespace CoreModel
{
    public abstract partial class ExpressionRef
    {
        /// <summary>The expression this one sits in (the same as Parent).</summary>
        public ExpressionNode Փ { get { return Parent; } set { Parent = value; } }

        /// <summary>MainCode's name for Parent (the conditional-access target, x?.y, it hangs on).</summary>
        public ExpressionNode Target { get { return Parent; } set { Parent = value; } }
    }
}

namespace CoreModel
{
    public partial class BlockNode
    {
        /// <summary>The block's value (the same as ResultExpression).</summary>
        public ExpressionNode ᚚ { get { return ResultExpression; } set { ResultExpression = value; } }
    }

    public partial class ByRefArgument
    {
        /// <summary>The argument passed by reference (the same as Inner).</summary>
        public ExpressionNode jjq { get { return Inner; } set { Inner = value; } }
    }

    public partial class LiteralNode
    {
        /// <summary>What nil stands for (the same as Kind).</summary>
        public LiteralKind ৼ { get { return Kind; } set { Kind = value; } }
    }
}

namespace CoreModel
{
    public partial class AnonymousFieldValue
    {
        /// <summary>The captured entry read (the same as Field).</summary>
        public CodeModel.ScopeItem jig { get { return Field; } set { Field = value; } }
    }
}

namespace CodeModel
{
    public partial class ScopeItem
    {
        /// <summary>The entry's value (the same as Value).</summary>
        public CoreModel.ExpressionNode ඨ { get { return Value; } set { Value = value; } }
    }
}

namespace CoreModel
{
    public partial class MethodDefinition
    {
        /// <summary>The method's parameters (the same as Parameters).</summary>
        public ItemList jsy { get { return Parameters; } }
    }
}

namespace CoreModel
{
    public partial class ConstNode
    {
        /// <summary>
        /// The address taken is of a movable location, so it may only be stored into a pinned local:
        /// ExpressionPumper rejects the node while this is set (jip); MainCode clears it (CanFold)
        /// when the address is assigned to a pinned local.
        /// </summary>
        public bool RequiresPin { get; set; }
        public bool jip { get { return RequiresPin; } set { RequiresPin = value; } }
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
