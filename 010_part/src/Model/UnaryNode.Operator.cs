namespace CoreModel
{
    /// <summary>
    /// A unary operation (or conversion) of Operand, typed Type; IsLifted when it applies to the
    /// underlying value of a nullable operand.
    /// </summary>
    public partial class UnaryNode
    {
        public UnaryNode()
        {
        }

        public UnaryNode(ExpressionNode operand, TypeReference type, OperatorKind op)
        {
            Operand = operand;
            Type = type;
            Operator = op;
        }

        public OperatorKind Operator { get; set; }
        public bool IsLifted { get; set; }
    }
}
