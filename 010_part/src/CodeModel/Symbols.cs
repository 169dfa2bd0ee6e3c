namespace CodeModel
{
    using CoreModel;

    /// <summary>A symbol with the name it was written under and its resolved (upper-case) name.</summary>
    public interface INamedSymbol
    {
        string Name { get; }
        string FullName { get; }
        int NameHash { get; }
    }

    /// <summary>Something names are looked up in: its enclosing type.</summary>
    public interface IScope
    {
        TypeReference ParentScope { get; }
    }

    /// <summary>A declared member symbol: where it sits, its kind and its custom attributes.</summary>
    public interface IMemberSymbol
    {
        TypeReference ParentScope { get; }
        object UserData { get; set; }
        MemberKind Accessibility { get; }
        CustomAttribute GetScope(int index);
    }

    /// <summary>A symbol that holds member symbols.</summary>
    public interface IMemberContainer
    {
        int ItemCount { get; }
        IScope GetItem(int index);
    }

    /// <summary>The owner of a parameter list, as access checks see it.</summary>
    public interface IAccessibleMember
    {
        bool IsExternal { get; }
        System.ObsoleteAttribute ObsoleteInfo { get; }
        AccessLevel Access { get; }
        bool IsAccessible { get; }
    }

    /// <summary>The declaration a symbol was made in (a unit or a type body).</summary>
    public interface IDeclarationContext
    {
    }

    /// <summary>An entry of a scope (ScopeEntry.Entries).</summary>
    /// <summary>
    /// One captured value of a closure scope (ScopeEntry.Entries): the value (Value) that the
    /// scope's generated field holds.
    /// </summary>
    public partial class ScopeItem
    {
        public ScopeItem()
        {
        }

        public ScopeItem(ExpressionNode value)
        {
            Value = value;
        }

        public ExpressionNode Value { get; set; }
    }

    /// <summary>
    /// A captured value entered in a scope (Scope) whose field points to the scope that owns the
    /// value (Heap; null when no owning scope was found).
    /// </summary>
    public class Pointer : ScopeItem
    {
        public Pointer(ScopeEntry scope, ExpressionNode value) : base(value)
        {
            Scope = scope;
        }

        public ScopeEntry Scope { get; private set; }
        public ScopeEntry Heap { get; set; }
    }

    /// <summary>
    /// The kind of a statement element (NodeBase.cs names it ElementKind2, after its node classes).
    /// Where the files name one kind twice, the second name is an alias: a begin block is a Block
    /// (BlockNode2), a for loop a ConditionalNode, a for-in/for-each loop a NegatedConditional, a
    /// repeat loop a StateExpression, a while loop a WrappedOperand, a with a StatementBlock, a return a ReferenceTemp.
    /// </summary>
    public enum NodeKind2
    {
        Empty,
        Block,
        Assignment,
        ExpressionStatement,
        If,
        Case,
        While,
        Repeat,
        For,
        ForIn,
        With,
        Except,
        Exit,
        Return,
        /// <summary>A try statement (PairNode).</summary>
        PairNode,
        /// <summary>The except part of a try (Symbol2).</summary>
        Symbol2,
        /// <summary>A goto (ScopedContext).</summary>
        ScopedContext,
        /// <summary>A label (LeafContext).</summary>
        LeafContext,
        /// <summary>raise (ExprNodeD).</summary>
        Raise,
        Break,
        Continue,
        Yield,
        Begin = Block,
        WhileLoop = While,
        RepeatLoop = Repeat,
        ForLoop = For,
        ForEach = ForIn,
        ForEachLoop = ForIn,
        StatementBlock = With,
        StateExpression = Repeat,
        WrappedOperand = While,
        ConditionalNode = For,
        NegatedConditional = ForIn,
        ReferenceTemp = Return,
    }
}

/// <summary>An element with a description and a display name.</summary>
public interface INamedEntity
{
    string Description { get; }
    string DisplayName { get; }
}

/// <summary>A list of items that is a scope of its own.</summary>
public interface IItemContainer : CodeModel.IScope
{
}

/// <summary>A parameter list as a signature.</summary>
public interface ISignature : CoreModel.IParameterInfo
{
}

/// <summary>The element a list belongs to.</summary>
public interface ParentItem
{
}

namespace CodeModel
{
    using CoreModel;

    /// <summary>
    /// A local declared by a statement (a loop's iterator variable, a with item) or a temporary an
    /// expression shares (the middle of a range test): its place, type and name, and the value it
    /// holds, which an ExpressionWrapper reads; how that value is produced (MethodKind).
    /// </summary>
    public partial class ArgumentItem
    {
        private readonly SourcePosition position = new SourcePosition();

        public SourcePosition Position { get { return position; } }
        public TypeReference Type { get; set; }
        public string Name { get; set; }
        public ExpressionNode Value { get; set; }
        public bool IsReadOnly { get; set; }
        public MethodKind MethodKind { get; set; }
    }
}
