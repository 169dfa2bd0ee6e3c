// the names ExpressionVerifier and the hub's resolvers read, forwarding to the
// model's members.
namespace CoreModel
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
        /// Set on a method that hides an inherited one on purpose (reintroduce, MemberResolver's interface
        /// delegation stubs), so no hiding warning is reported for it.
        /// </summary>
        public bool IsReintroduced { get; set; }

        /// <summary>The type that declares the method (DocCommentResolver's name; the same as DeclaringType).</summary>
        public TypeReference Namespace { get { return DeclaringType; } }
    }

    public static class ResolverNames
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

    public sealed partial class Helpers
    {
        /// <summary>Whether a field of the given declared visibility is reachable through relation (MemberResolver2).</summary>
        public static bool IsAccessible(MemberVisibility visibility, TypeFindMethodsMask relation)
        {
            return IsAccessible(ToAccessLevel(visibility), relation);
        }

        /// <summary>A declared visibility as an access level (Default for one not listed).</summary>
        public static AccessLevel ToAccessLevel(MemberVisibility visibility)
        {
            switch (visibility)
            {
                case MemberVisibility.Private: return AccessLevel.Private;
                case MemberVisibility.Protected: return AccessLevel.Protected;
                case MemberVisibility.Assembly: return AccessLevel.Assembly;
                case MemberVisibility.AssemblyAndProtected: return AccessLevel.AssemblyAndProtected;
                case MemberVisibility.AssemblyOrProtected: return AccessLevel.AssemblyOrProtected;
                case MemberVisibility.Public: return AccessLevel.Public;
                default: return AccessLevel.Default;
            }
        }

        /// <summary>The documentation id of a property or event a lookup gives (DocCommentResolver's crefs).</summary>
        public static string GetDocumentationId(IProperty property) { return GetDocumentationId((SymbolOwner)property); }
        public static string GetDocumentationId(IEvent @event) { return GetDocumentationId((SymbolOwner)@event); }
    }

    public partial class ClassSymbol
    {
        /// <summary>A new property / event of the class (the same as CreateProperty / CreateEvent).</summary>
        public Prirara.Compiler.PropertyDefinition AddProperty() { return CreateProperty(); }
        public Prirara.Compiler.EventDefinition AddEvent() { return CreateEvent(); }
    }

    /// <summary>
    /// The anonymous-type cache entry of a delegate signature (TypeSynthesizer.CreateDelegateType):
    /// the key made of the parameter modes and types and the result type.
    /// </summary>
    public class DelegateKey : TypeCacheEntry
    {
        public DelegateKey(string key)
        {
            Key = key;
        }
    }

    public static class ResolverStatementNames
    {
        extension(ReferenceTemp statement)
        {
            /// <summary>The returned value (TypeSynthesizer's name; the same as Value).</summary>
            public ExpressionNode Result { get { return statement.Value; } set { statement.Value = value; } }
        }
    }
}

namespace Prirara.Compiler
{
    public sealed partial class PropertyDefinition
    {
        /// <summary>Whether the property has a write accessor (ExplicitOwner); false drops it (a read-only property).</summary>
        public bool HasSetter
        {
            get { return ExplicitOwner != null; }
            set { if (!value) ExplicitOwner = null; }
        }
    }
}
