namespace Prirara.Compiler
{
    public abstract partial class TypedExpression
    {
        /// <summary>The next part of the chain (Next: ExpressionParser.____'s name).</summary>
        public CoreModel.ExpressionNode NextLink { get { return Next; } set { Next = value; } }
    }
}

namespace CoreModel
{
    public sealed partial class Helpers
    {
        /// <summary>An integer literal's value (ParseIntegerLiteral).</summary>
        public static long ڢ(string value, out bool exceedsInt32) { return ParseIntegerLiteral(value, out exceedsInt32); }
    }
}

