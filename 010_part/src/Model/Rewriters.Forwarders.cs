namespace CoreModel
{
    using System.Collections.Generic;
    using Metadata;

    // The rewriters' and resolvers' names (ValueTrackingVisitor, LambdaRewriter, InvariantRewriter,
    // ExpressionResolver2, IntrinsicResolver) for members the model holds under other names.

    /// <summary>CoreModel.ErrorCode.X as ExpressionResolver2 and IntrinsicResolver write it: the message codes (Metadata.OpCode).</summary>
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
        /// <summary>The closure scopes directly inside the method (the anonymous methods' scope data): the list MemberBuilder hands to LambdaRewriter.CreateClosureMethods (AnonymousMethods).</summary>
        public CodeModel.ScopeList ChildScopes { get { return AnonymousMethods; } set { AnonymousMethods = value; } }

    }

    public abstract partial class ValidatorBase
    {
        /// <summary>The display name of an expression's type (DescribeType).</summary>
        public string GetDisplayTypeName(DisplayContext member, ExpressionNode expression) { return DescribeType(member, expression); }

        public string GetValueTypeName(DisplayContext member, ExpressionNode expression) { return DescribeType(member, expression); }
    }

    public partial class OverloadResolver
    {
        /// <summary>The expression-tree converter's name for the type comparison (Compare).</summary>
        public static bool AreSameType(TypeReference left, TypeReference right, bool couldBeConstraint) { return Compare(left, right, couldBeConstraint); }
    }

    public partial class ClassSymbol
    {
        /// <summary>A new method of the class (AddMethod).</summary>
        public MethodDefinition NewMethod() { return AddMethod(); }

        /// <summary>A new field of the class (CreateField).</summary>
        public FieldSymbol NewField() { return CreateField(); }
    }

    public partial class MethodDefinition
    {
        /// <summary>The place of the body's end (EndLocation), where the invariant calls go.</summary>
        public SourcePosition EndPosition { get { return EndLocation; } }
    }

    public partial class FieldSymbol
    {
        public string DisplayName { get { return Name; } }
    }
}

/// <summary>The expression-tree converter's name for the call site a generated anonymous type came from (Origin).</summary>
public partial class AnonymousType
{
    public TypeCacheEntry Definition { get { return Origin; } }
}

namespace CodeModel
{
    public abstract partial class ElementBase2
    {
        /// <summary>The source document a generated statement stands in (InvariantRewriter's checks).</summary>
        public SourceDocument Document { get; set; }
    }
}

/// <summary>A method's locals as LambdaRewriter walks them while hoisting captured ones into the display class.</summary>
public sealed partial class ItemList : System.Collections.Generic.IEnumerable<CodeModel.SymbolDefinition>
{
    public int IndexOf(CodeModel.SymbolDefinition item) { return items.IndexOf(item); }

    public void RemoveAt(int index) { RemoveItem(index); }

    public System.Collections.Generic.IEnumerator<CodeModel.SymbolDefinition> GetEnumerator() { return items.GetEnumerator(); }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
}

// The expression-tree converter's (PriraraCompiler.RoslynExpressions.cs) names.
namespace CoreModel
{
    public partial class ConstantValue
    {
        /// <summary>The kind code of the value (Kind); 0 while a declared constant is not yet evaluated.</summary>
        public int Flags { get { return Kind; } }
    }

    public partial class ArrayAccessNode
    {
        public ArrayAccessNode()
        {
        }

        /// <summary>new T[...] over the bracket arguments already parsed (they become the dimensions).</summary>
        public ArrayAccessNode(ArgumentList dimensions)
        {
            this.dimensions = dimensions;
        }
    }

    public partial class AssignmentTarget
    {
        /// <summary>The type the target has (ResolvedType).</summary>
        public TypeReference Type { get { return ResolvedType; } set { ResolvedType = value; } }
    }
}

namespace CodeModel
{
    public sealed partial class SymbolDefinition
    {
        /// <summary>The hash of the upper-case name (NameHash), as a scope's members are compared.</summary>
        public int Hash { get { return NameHash; } }

        /// <summary>The symbol as the name-case check reads its declared name.</summary>
        public CoreModel.SymbolOwner Symbol { get { return this; } }
    }

    /// <summary>A statement's variable, as the name-case check reads its declared name.</summary>
    public partial class ArgumentItem : CoreModel.SymbolOwner
    {
        CoreModel.MemberKind CoreModel.SymbolOwner.Accessibility { get { return CoreModel.MemberKind.None; } }
        public string NameWithCase { get { return Name; } }
        public CoreModel.SymbolOwner Symbol { get { return this; } }
    }
}

public partial class AnonymousType
{
    /// <summary>The generated fields that hold the type's members.</summary>
    public System.Collections.Generic.List<CoreModel.FieldSymbol> Fields
    {
        get
        {
            System.Collections.Generic.List<CoreModel.FieldSymbol> fields = new System.Collections.Generic.List<CoreModel.FieldSymbol>();
            for (int i = 0; i < FieldCount; i++)
                fields.Add(GetField(i));
            return fields;
        }
    }
}

namespace CoreModel
{
    public partial class OverloadResolver
    {
        /// <summary>
        /// The type two operands share (FindCommonSuperType), as ExpressionResolver2 types two constants of a comparison:
        /// a number or one of their own types, which a constant can take; null for unrelated kinds ('x' and 1 share
        /// only System.ValueType), left to the operator's check to report.
        /// </summary>
        public TypeReference GetCommonType(TypeReference left, TypeReference right)
        {
            TypeReference common = FindCommonSuperType(left, right);
            return common != null && (Helpers.IsNumericCode(common.TypeCode) || common == left || common == right) ? common : null;
        }
    }
}

namespace CoreModel
{
    public partial class OverloadResolver
    {
        /// <summary>IntrinsicResolver's name for the static type comparison (Compare), as the other static forms.</summary>
        public static bool IsSubtypeOf(TypeReference left, TypeReference right, bool couldBeConstraint) { return Compare(left, right, couldBeConstraint); }
    }
}
