namespace CoreModel
{
    // The names _/ExpressionParser.cs (and LambdaRewriter) read the model under; each forwards to
    // the member the other files name.
    public partial class ResolutionContext
    {
        /// <summary>The method the scope is in (Method), null outside one.</summary>
        public MethodDefinition ᒆ { get { return Method; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The type that declares the method (DeclaringType).</summary>
        public TypeReference irh { get { return DeclaringType; } }

        /// <summary>A class (static) method (IsStatic).</summary>
        public bool ላ { get { return IsStatic; } }
    }

    public partial class CallNode
    {
        /// <summary>How the method is called (Kind).</summary>
        public CallKind jjl { get { return Kind; } set { Kind = value; } }

        /// <summary>The type the method is looked up in (OwnerType).</summary>
        public TypeReference jji { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The positional arguments (Arguments).</summary>
        public ArgumentList jjn { get { return Arguments; } }

        /// <summary>Names the called method (SetMethodName).</summary>
        public void dno(string name, string upperName) { SetMethodName(name, upperName); }
    }

    public abstract partial class TypedNode
    {
        /// <summary>The node's type (Type).</summary>
        public TypeReference ԛ { get { return Type; } set { Type = value; } }
    }

    public partial class UnaryNode
    {
        /// <summary>The operator (Operator).</summary>
        public OperatorKind jjb { get { return Operator; } set { Operator = value; } }

        /// <summary>The operand (Operand).</summary>
        public ExpressionNode jjc { get { return Operand; } set { Operand = value; } }
    }

    public partial class BinaryNode
    {
        /// <summary>The operator (Operator).</summary>
        public OperatorKind jje { get { return Operator; } set { Operator = value; } }

        /// <summary>The left operand (Left).</summary>
        public ExpressionNode jjf { get { return Left; } set { Left = value; } }

        /// <summary>The right operand (Right).</summary>
        public ExpressionNode jjg { get { return Right; } set { Right = value; } }
    }
}

namespace Prirara.Compiler
{
    public abstract partial class TypedExpression
    {
        /// <summary>The next part of the chain (Next: ExpressionParser.____'s name).</summary>
        public CoreModel.ExpressionNode NextLink { get { return Next; } set { Next = value; } }
    }
}

namespace CoreModel
{
    public partial class ConstantValue
    {
        // The literal parsers' setters (ParseStringLiteral, ParseIntegerLiteral, ParseDoubleLiteral).
        public char ڑ { get { return AsChar; } set { AsChar = value; } }

        /// <summary>The constant's type (DeclaredType).</summary>
        public TypeReference ԛ { get { return DeclaredType; } set { DeclaredType = value; } }
    }

    public abstract partial class TypeReference
    {
        /// <summary>The number of generic parameters (GenericParameterCount).</summary>
        public int ᆸ { get { return GenericParameterCount; } }

        /// <summary>The generic parameter at index (GetGenericParameter).</summary>
        public GenericParameterSymbol ᆹ(int index) { return GetGenericParameter(index); }
    }

    public partial class MethodSymbol
    {
        /// <summary>The method's name (Name) and its key (UpperName).</summary>
        public string ጘ { get { return Name; } }
        public string irj { get { return UpperName; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>The method's kind (Kind).</summary>
        public MethodKind2 ᇪ { get { return Kind; } set { Kind = value; } }

        /// <summary>The method's parameters (Parameters).</summary>
        public ItemList iri { get { return Parameters; } }
    }

    public sealed partial class Helpers
    {
        /// <summary>A string literal's text without its quotes (Unquote).</summary>
        public static string ڟ(string value) { return Unquote(value); }

        /// <summary>A #n character literal's character (ParseCharLiteral).</summary>
        public static char ڠ(string value) { return ParseCharLiteral(value); }

        /// <summary>An integer literal's value (ParseIntegerLiteral).</summary>
        public static long ڢ(string value, out bool exceedsInt32) { return ParseIntegerLiteral(value, out exceedsInt32); }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>The array type created (Type) and the lengths given (Dimensions).</summary>
        public TypeReference ৼ { get { return Type; } set { Type = value; } }
        public ArgumentList ሄ { get { return Dimensions; } }
    }

    public partial class GenericInstance
    {
        /// <summary>The generic type (GenericType) and its arguments (TypeArguments).</summary>
        public TypeReference ᇳ { get { return GenericType; } }
    }

    public partial class NamedArgumentList
    {
        /// <summary>_/ExpressionParser.cs's name for Add().</summary>
        public NamedArgument ݯ() { return Add(); }
    }
}

