namespace ڄ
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
    public class ContractClauseList : List<ContractClause>
    {
    }
}

namespace ڄ
{
    using System.Collections.Generic;

    /// <summary>
    /// A method's contract: its require and ensure clauses (null when it has none) and the old
    /// values its ensure clauses read (each a local assigned on entry: Target := Value).
    /// </summary>
    public class MethodContract
    {
        public ContractClauseList Requires { get; set; }
        public ContractClauseList Ensures { get; set; }
        public List<AssignNode> OldValues { get; set; }
    }

    public partial class MethodDefinition
    {
        /// <summary>The method's require/ensure contract, or null.</summary>
        public MethodContract Contract { get; set; }
    }

    /// <summary>
    /// A class's invariants, private and public, instance and static, and the methods the invariant
    /// rewriter generates to check each kind.
    /// </summary>
    public partial class ClassSymbol
    {
        private readonly ContractClauseList privateInvariants = new ContractClauseList();
        private readonly ContractClauseList publicInvariants = new ContractClauseList();
        private readonly ContractClauseList staticPrivateInvariants = new ContractClauseList();
        private readonly ContractClauseList staticPublicInvariants = new ContractClauseList();

        public ContractClauseList PrivateInvariants { get { return privateInvariants; } }
        public ContractClauseList PublicInvariants { get { return publicInvariants; } }
        public ContractClauseList StaticPrivateInvariants { get { return staticPrivateInvariants; } }
        public ContractClauseList StaticPublicInvariants { get { return staticPublicInvariants; } }

        public MethodDefinition PrivateInvariantMethod { get; set; }
        public MethodDefinition PublicInvariantMethod { get; set; }
        public MethodDefinition StaticPrivateInvariantMethod { get; set; }
        public MethodDefinition StaticPublicInvariantMethod { get; set; }
    }
}
