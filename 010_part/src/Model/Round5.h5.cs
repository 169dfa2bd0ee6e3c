// Round 5 (h5): the names ExpressionVerifier and the hub's resolvers read, forwarding to the
// model's members.
namespace ڄ
{
    using System.Collections.Generic;

    public partial class ConditionalExpression
    {
        /// <summary>The condition (the same as Condition).</summary>
        public ExpressionNode Value { get { return Condition; } set { Condition = value; } }
        public ExpressionNode ThenValue { get { return WhenTrue; } set { WhenTrue = value; } }
        public ExpressionNode ElseValue { get { return WhenFalse; } set { WhenFalse = value; } }
    }

    public partial class ArgumentsNode
    {
        /// <summary>The indexed value (the same as ArrayOperand).</summary>
        public ExpressionNode Source { get { return ArrayOperand; } set { ArrayOperand = value; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>The wrapped value (the same as Expression).</summary>
        public ExpressionNode Inner { get { return Expression; } set { Expression = value; } }
    }

    public partial class ByRefArgument
    {
        /// <summary>The argument passed by reference (Inner) and the temporary it is written back through (TempHandle).</summary>
        public ExpressionNode Left { get { return Inner; } set { Inner = value; } }
        public ExpressionNode Right { get { return TempHandle; } set { TempHandle = value; } }
    }

    public partial class FieldSymbol
    {
        /// <summary>
        /// Set by MemberBuilder when the field's initializer may run before the inherited
        /// constructor call; ExpressionVerifier warns on a read of a field that is not.
        /// </summary>
        public bool Visible { get; set; }
    }

    public partial class ClassSymbol
    {
        /// <summary>The type's source file (the same as Session).</summary>
        public object Context { get { return Session; } }
    }

    public partial class OverloadResolver
    {
        /// <summary>The result type of a call of member on owner, owner's generic arguments put in.</summary>
        public TypeReference GetCallResultType(TypeReference owner, MemberDefinition member)
        {
            MethodSymbol method = member as MethodSymbol;
            return method == null ? null : InstantiateType(owner, (IList<TypeReference>)null, method.ReturnParameter.Type);
        }
    }

    public abstract partial class TypeReference
    {
        /// <summary>Where the type is declared (the same as Position).</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>
        /// Set on a method that hides an inherited one on purpose (MemberResolver's interface
        /// delegation stubs), so no hiding warning is reported for it.
        /// </summary>
        public bool IsReintroduced { get; set; }
    }

    public static class Round5H5Names
    {
        extension(Prirara.Compiler.ConstantValue constant)
        {
            /// <summary>The named member's upper-case key (MemberResolver's implements clauses).</summary>
            public string UpperName { get { return constant.Name == null ? null : Helpers.ToUpperFast(constant.Name); } }
        }

        extension(Compiler.Printing.Printer)
        {
            /// <summary>A value as an error message names it (MemberResolver's ValueFormatter; the same as Format).</summary>
            public static string Describe(ResolutionContext context, ExpressionNode value) { return Compiler.Printing.Printer.Format(context, value); }
        }
    }
}
