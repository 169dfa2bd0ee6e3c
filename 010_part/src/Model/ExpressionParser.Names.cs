namespace Prirara.Compiler
{
    public abstract partial class TypedExpression
    {
        /// <summary>The next part of the chain (Next: ResolutionRules's name).</summary>
        public CoreModel.ExpressionNode NextLink { get { return Next; } set { Next = value; } }
    }
}

