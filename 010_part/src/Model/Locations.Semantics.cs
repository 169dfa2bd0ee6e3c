namespace CoreModel
{
    // Where a node or member stands, under the name the resolvers (MemberResolver, MemberResolver2,
    // TypeSynthesizer, ExpressionVerifier) read it: the same object as Position.
    public abstract partial class ExpressionNode
    {
        /// <summary>The same as Position.</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>The same as Position.</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The same as Position.</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public partial class Engine
    {
        /// <summary>Marks the current token's start in position (the same as MarkLocation).</summary>
        public void SetLocation(SourcePosition position) { MarkStart(position); }
    }

    public partial class CallNode
    {
        /// <summary>The same as SetMethodName(name, upperName).</summary>
        public void SetName(string name, string upperName) { SetMethodName(name, upperName); }

        /// <summary>The call's result type (the same as ResolvedType).</summary>
        public TypeReference ResultType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class ResolutionContext
    {
        /// <summary>The member being resolved (the same as CurrentMember).</summary>
        public DisplayContext CurrentMethod { get { return CurrentMember; } }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>The name as written (the same as Name).</summary>
        public string SourceName { get { return Name; } }

        /// <summary>The class that declares the member (DeclaringType as a ClassSymbol).</summary>
        public ClassSymbol OwnerClass { get { return DeclaringType as ClassSymbol; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>Plain, virtual, abstract or override (the same as Flags; MemberResolver's name).</summary>
        public MethodFlags Virtuality { get { return Flags; } set { Flags = value; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>The class's interface mappings (the same list as ImplementsEntries).</summary>
        public System.Collections.Generic.List<Prirara.Compiler.ConstantExpression> Implementations { get { return ImplementsEntries; } }
    }


    public partial class UnaryNode
    {
        /// <summary>The operator (the same as Operator).</summary>
        public OperatorKind Kind { get { return Operator; } set { Operator = value; } }
    }

    public partial class MethodList
    {
        /// <summary>The candidate at index (the same as GetItem; the resolvers' names; Get is in TypeReference.CodeModel.cs).</summary>
        public MethodSymbol GetMethod(int index) { return GetItem(index); }
        public MethodSymbol GetAt(int index) { return GetItem(index); }
        public MethodSymbol Min(int index) { return GetItem(index); }
    }

    public partial class CallNode
    {
        /// <summary>The call's result type (the same as ResolvedType).</summary>
        public TypeReference Type { get { return ResolvedType; } set { ResolvedType = value; } }

        // CallKind (the same as Kind) is in Builders.Names.cs.
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>The variable's type (the same as Type).</summary>
        public CoreModel.TypeReference ResolvedType { get { return Type; } set { Type = value; } }
    }
}

namespace Prirara.Compiler
{
    public partial class ConstantExpression
    {
        /// <summary>For a property's or event's mapping: which accessor the mapped method is (None for a method).</summary>
        public CoreModel.AccessorKind AccessorKind { get; set; }

        /// <summary>Where the entry stands (the same as Span).</summary>
        public CoreModel.SourcePosition Location { get { return Span; } }
    }
}
