namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// One require, ensure or invariant clause: the condition checked and the message raised when
    /// it fails (null until the rewriter gives it the printed condition).
    /// </summary>
    public class ContractClause : SourceLocation
    {
        private readonly SourcePosition position = new SourcePosition();

        public ExpressionNode Condition { get; set; }
        public ExpressionNode Message { get; set; }
        public SourcePosition Position { get { return position; } }
    }

    /// <summary>The clauses of one contract section, in source order.</summary>
    public class ContractList : List<ContractClause>
    {
        /// <summary>Appends a clause: its condition, its message and its place in the source.</summary>
        public void Add(ExpressionNode condition, ExpressionNode message, SourcePosition span)
        {
            ContractClause clause = new ContractClause();
            clause.Condition = condition;
            clause.Message = message;
            clause.Position.Assign(span);
            Add(clause);
        }
    }
}

namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// A method's contract: its require and ensure clauses (null when it has none) and the old
    /// values its ensure clauses read (each a local assigned on entry: Target := Value).
    /// </summary>
    public partial class MethodContracts
    {
        public ContractList Requires { get; set; }
        public ContractList Ensures { get; set; }
        public List<ConstantCacheEntry> OldValues { get; set; }

        /// <summary>The same as Requires, as the parser names it.</summary>
        public ContractList Preconditions { get { return Requires; } set { Requires = value; } }

        /// <summary>The same as Ensures, as the parser names it.</summary>
        public ContractList Postconditions { get { return Ensures; } set { Ensures = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>The method's require/ensure contract, or null.</summary>
        public MethodContracts Contract { get; set; }

        /// <summary>The same as Contract, as the parser names it.</summary>
        public MethodContracts Contracts { get { return Contract; } set { Contract = value; } }
    }

    /// <summary>
    /// A class's invariants, private and public, instance and static, and the methods the invariant
    /// rewriter generates to check each kind.
    /// </summary>
    public partial class ClassSymbol
    {
        private readonly ContractList privateInvariants = new ContractList();
        private readonly ContractList publicInvariants = new ContractList();
        private readonly ContractList staticPrivateInvariants = new ContractList();
        private readonly ContractList staticPublicInvariants = new ContractList();

        public ContractList PrivateInvariants { get { return privateInvariants; } }
        public ContractList PublicInvariants { get { return publicInvariants; } }
        public ContractList StaticPrivateInvariants { get { return staticPrivateInvariants; } }
        public ContractList StaticPublicInvariants { get { return staticPublicInvariants; } }

        public MethodDefinition PrivateInvariantMethod { get; set; }
        public MethodDefinition PublicInvariantMethod { get; set; }
        public MethodDefinition StaticPrivateInvariantMethod { get; set; }
        public MethodDefinition StaticPublicInvariantMethod { get; set; }
    }
}
