namespace FrontEnd
{
    using CodeModel;

    /// <summary>
    /// The statement blocks of bodies as the declaration and expression parsers start them; the
    /// statements themselves are ExpressionParser2's.
    /// </summary>
    internal static class InitializerBuilder
    {
        /// <summary>
        /// A method's or the main block's body (the scope's kind MethodBody or MainBlock): from its
        /// begin to its end and the ';' or '.' after it (ExpressionParser2.ParseExpressionList).
        /// </summary>
        internal static ElementBase2 ParseBody(ElementBase2 parent, ScopeContext scope)
        {
            return ExpressionParser2.ParseExpressionList(parent, scope);
        }

        /// <summary>
        /// An inline block (an anonymous method's begin ... end): parsed as a nested block in a
        /// scope derived from the given one, so it consumes begin and stops on end, which the
        /// caller steps past.
        /// </summary>
        internal static ElementBase2 ParseBlock(ElementBase2 parent, ScopeContext scope)
        {
            ScopeContext block = scope.Derive();
            block.Context = CoreModel.ContextKind.Block;
            return ExpressionParser2.ParseExpressionList(parent, block);
        }
    }
}
