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

        /// <summary>The expression-tree converter's name for the type comparison (Compare).</summary>
        public static bool AreSameType(TypeReference left, TypeReference right, bool couldBeConstraint) { return Compare(left, right, couldBeConstraint); }
    }

    public partial class ClassSymbol
    {
        /// <summary>A new method of the class (AddMethod).</summary>
        public MethodDefinition NewMethod() { return AddMethod(); }

        /// <summary>A new field of the class (CreateField).</summary>
        public FieldSymbol NewField() { return CreateField(); }
        public FieldSymbol ࢅ() { return CreateField(); }

        /// <summary>The member of that name (FindMember), as LambdaRewriter looks up a free name.</summary>
        public MemberDefinition ᖄ(string name, TypeReference context, CodeModel.LookupFlags flags, bool declaredOnly) { return FindMember(name, context, flags, declaredOnly); }

        public AccessLevel ᔩ { get { return Visibility; } set { Visibility = value; } }
        public TypeReference ᔬ { get { return DeclaringType; } set { DeclaringType = value; } }
        public TypeReference ᕂ { get { return BaseType; } set { BaseType = value; } }
        public System.Collections.Generic.List<TypeReference> ᔪ { get { return NestedTypes; } }
        public void acq(string name, string upperName) { SetName(name, upperName); }
        public BranoMex.Prirara.Compiler.GenericParam ᕷ() { return AddGenericParameter(); }
    }

    public partial class MethodDefinition
    {
        /// <summary>The place of the body's end (EndLocation), where the invariant calls go.</summary>
        public SourcePosition EndPosition { get { return EndLocation; } }
        public string ᇒ { get { return UpperName; } }
        public BranoMex.Prirara.Compiler.GenericParam ᕷ() { return AddGenericParameter(); }
    }

    public abstract partial class GenericParameterSymbol
    {
        public string ᆷ { get { return Name; } }
        public string iwf { get { return UpperName; } }
    }

    public partial class FieldSymbol
    {
        public void apo(string name, string upperName) { SetName(name, upperName); }
        public string DisplayName { get { return Name; } }
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        public string jit { get { return Name; } }
        public string ᇒ { get { return UpperName; } }
    }

    public sealed partial class SymbolDefinition
    {
        public string jtb { get { return UpperName; } }
        public string jru { get { return UpperName; } }
    }
}

namespace BranoMex.Prirara.Compiler
{
    // LambdaRewriter's names for copying a method's type parameter onto its display class.
    public partial class GenericParam
    {
        public void acq(string name, string upperName) { SetNames(name, upperName); }
        public void ᖡ(bool value) { SetEmptyPublicCtors(value); }
        public void ᖠ(bool value) { SetIsReference(value); }
        public void ᖤ(ڄ.TypeReference constraint) { AddConstraint(constraint); }
        public void ᒙ() { Complete(); }
    }
}

/// <summary>The expression-tree converter's name for the call site a generated anonymous type came from (Origin).</summary>
public partial class AnonymousType
{
    public TypeCacheEntry Definition { get { return Origin; } }
}
