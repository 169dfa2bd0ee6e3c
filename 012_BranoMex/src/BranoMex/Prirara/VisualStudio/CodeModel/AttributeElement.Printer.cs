namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>An attribute argument's source text, as AttributeElement prints it (the compiler's Printer.Format).</summary>
    internal static class CodeDOMPrinter
    {
        public static string PrintExpression(CoreModel.ResolutionContext context, CoreModel.ExpressionNode expression)
        {
            return global::Compiler.Printing.Printer.Format(context, expression);
        }
    }
}
