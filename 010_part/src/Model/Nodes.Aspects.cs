using System.Collections.Generic;

namespace CodeModel
{
    /// <summary>What the aspect host (AspectBinding/CompilerHost.cs) sets on the nodes it builds from plug-in statements.</summary>
    public abstract partial class ElementBase2
    {
        /// <summary>Overflow checking for the statement (1 or 0), kept in the node's Flags.</summary>
        public uint OverflowChecks { get { return Flags; } set { Flags = value; } }
    }

    public partial class ArgumentItem
    {
        /// <summary>The name as lookups compare it (Helpers.NormalizeTypeName of Name); CompilerHost finds a statement's local by it.</summary>
        public string NormalizedName { get; set; }

        /// <summary>The plug-in item the variable was built from (a with item), to find it again.</summary>
        public object Data { get; set; }
    }
}

namespace CoreModel
{
    // The names the aspect host (AspectBinding/CompilerHost.cs: ToCirrusValue, BuildValue) reads and
    // writes on the expression nodes, forwarding to the model's members.

    public partial class CallNode
    {
        /// <summary>The call's arguments (Arguments), with its generic arguments.</summary>
        public ArgumentList Parameters { get { return Arguments; } }

        /// <summary>The named arguments of the call (NamedArguments), as MemberResolver3 names them.</summary>
        public NamedArgumentList TypeParameters { get { return NamedArguments; } set { NamedArguments = value; } }

        /// <summary>An inherited call (inherited X): the method is the parent type's, called without virtual dispatch.</summary>
        public bool IsInherited { get; set; }

        /// <summary>The call was written out (inherited X, X(...)), rather than implied.</summary>
        public bool IsExplicitCall { get; set; }
    }

    public partial class ParamRefNode
    {
        /// <summary>The instance the field is read on (Instance), as MemberResolver3 names it.</summary>
        public ExpressionNode Target { get { return Instance; } set { Instance = value; } }
    }

    public partial class CompositeValue
    {
        private ArgumentList arguments;

        /// <summary>The operands (Items), as an argument list over the same slots (CompilerHost adds and reads them so).</summary>
        public ArgumentList Arguments { get { return arguments ?? (arguments = new ArgumentList(Items)); } }
    }

    public partial class ArgumentList
    {
        public ArgumentList() { }

        /// <summary>A list over slots kept elsewhere (CompositeValue.Items).</summary>
        internal ArgumentList(List<ArgumentSlot> items) { this.items = items; }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>The dimension lengths of the new array (Dimensions).</summary>
        public ArgumentList Arguments { get { return Dimensions; } }

        /// <summary>The array type created (the node's Type).</summary>
        public TypeReference ArrayType { get { return Type; } set { Type = value; } }
    }

    public partial class ArgumentLoad
    {
        public int ParameterIndex { get { return Index; } set { Index = value; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>A non-nil view of an expression, with the type it has once not nil.</summary>
        public AssignmentTarget(ExpressionNode expression, TypeReference type) : this(expression)
        {
            ResolvedType = type;
        }

        public ExpressionNode Operand { get { return Expression; } set { Expression = value; } }
    }

    public partial class ConditionalExpression
    {
        public ExpressionNode FirstValue { get { return WhenTrue; } set { WhenTrue = value; } }
        public ExpressionNode SecondValue { get { return WhenFalse; } set { WhenFalse = value; } }
    }

    public partial class BlockNode
    {
        /// <summary>The value the block leaves (Value) and the statement run before it (Prelude).</summary>
        public ExpressionNode PushValue { get { return Value; } set { Value = value; } }
        public CodeModel.ElementBase2 Statement { get { return Prelude; } set { Prelude = value; } }
    }

    public partial class MethodCallNode
    {
        /// <summary>The type the method is taken from (InstanceType).</summary>
        public TypeReference SelfType { get { return InstanceType; } set { InstanceType = value; } }

        /// <summary>The type the implicit self of the reference belongs to, or a named property's found on (InstanceType), as MemberResolver3 names it.</summary>
        public TypeReference DeclaringType { get { return InstanceType; } set { InstanceType = value; } }

        /// <summary>The reference names a property, taken by its read accessor.</summary>
        public bool IsProperty { get; set; }

        /// <summary>An inherited method reference: bound to the ancestor's method without virtual dispatch.</summary>
        public bool IsInherited { get; set; }

        /// <summary>Names the method to bind later (MethodName); the lookup key is derived from it.</summary>
        public void SetName(string name, string key) { MethodName = name; }
    }

    public partial class ModifiedType
    {
        /// <summary>The modifier type (ModifierType), as the aspect host names it.</summary>
        public TypeReference Modifier { get { return ModifierType; } set { ModifierType = value; } }
    }

    public partial class BinaryExpression
    {
        public BinaryExpression() { }

        /// <summary>A range left..right (the aspect host builds it from a plug-in range value).</summary>
        public BinaryExpression(ExpressionNode left, ExpressionNode right)
        {
            Left = left;
            Right = right;
        }
    }

    public partial class NamedArgument
    {
        /// <summary>Names the field or property the argument sets (SetNames), as CompilerHost.BuildValue does for a new object's named arguments.</summary>
        public void Initialize(string name, string upperName) { SetNames(name, upperName); }
    }

}

namespace Prirara.Compiler
{
    public partial class ConstantExpression
    {
        /// <summary>The mapping's modifier (Modifier), as the aspect host hashes it.</summary>
        public CoreModel.AccessorKind Modifiers { get { return Modifier; } }
    }
}
