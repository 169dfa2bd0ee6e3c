namespace ڄ
{
    using System.Collections.Generic;
    using Metadata;

    // The rewriters' and resolvers' names (ValueTrackingVisitor, LambdaRewriter, InvariantRewriter,
    // ExpressionResolver2, IntrinsicResolver) for members the model holds under other names.

    /// <summary>ڄ.ErrorCode.X as ExpressionResolver2 and IntrinsicResolver write it: the message codes (Metadata.OpCode).</summary>
    public static class ErrorCode
    {
        public const OpCode TypeMismatch = OpCode.TypeMismatch;
        public const OpCode GenTypeMismatch = OpCode.GenTypeMismatch;
        public const OpCode GenTypeMismatchAssign = OpCode.GenTypeMismatchAssign;
        public const OpCode GenMathError = OpCode.GenMathError;
        public const OpCode GenMathOverflowError = OpCode.GenMathOverflowError;
    }

    public partial class ResolutionContext
    {
        /// <summary>The member whose body is resolved (ContextReference), as the resolvers pass it on.</summary>
        public DisplayContext CallContext { get { return ContextReference; } }

        /// <summary>The method whose closures are gathered: a capture no nested scope owns is recorded in its ChildScopes.</summary>
        public MethodDefinition TypeScope { get { return Method; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>The closure scopes directly inside the method (the anonymous methods' scope data).</summary>
        public CodeModel.ScopeList ChildScopes { get; set; }

        public CodeModel.ScopeList ᙜ { get { return ChildScopes; } set { ChildScopes = value; } }
    }

    public abstract partial class ValidatorBase
    {
        /// <summary>The display name of an expression's type (DescribeType).</summary>
        public string GetDisplayTypeName(DisplayContext member, ExpressionNode expression) { return DescribeType(member, expression); }

        public string GetValueTypeName(DisplayContext member, ExpressionNode expression) { return DescribeType(member, expression); }
    }

    public partial class OverloadResolver
    {
        /// <summary>A generic type instantiated with the given arguments (MakeGenericInstance).</summary>
        public GenericInstance ᆺ(TypeReference genericType, IList<TypeReference> arguments) { return MakeGenericInstance(genericType, arguments); }
    }

    public partial class ClassSymbol
    {
        /// <summary>A new method of the class (AddMethod).</summary>
        public MethodDefinition NewMethod() { return AddMethod(); }
    }
}
