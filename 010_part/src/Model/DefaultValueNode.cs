namespace CoreModel
{
    /// <summary>
    /// The Result variable of the current method: read like a local, and assignable.
    /// </summary>
    public class DefaultValueNode : ExpressionNode
    {
        public DefaultValueNode()
        {
            IsAssignable = true;
        }

        public override ValueKind ValueKind { get { return ValueKind.Result; } }
    }
}
