namespace CoreModel
{
    /// <summary>
    /// An attribute class's [Conditional] symbols as CompilerProject reads them (attributeType.ConditionalSymbols):
    /// an attribute of that class is dropped where none of the symbols is defined.
    /// </summary>
    public abstract partial class TypeReference
    {
        /// <summary>The symbols of the type's System.Diagnostics.ConditionalAttribute marks, joined by '|'; "" when it has none.</summary>
        public virtual string ConditionalSymbols
        {
            get { return JoinConditionalSymbols(CustomAttributeCount, GetScope); }
        }

        /// <summary>The symbols of the ConditionalAttribute marks among count attributes, upper-case, each after a '|'.</summary>
        internal static string JoinConditionalSymbols(int count, System.Func<int, CustomAttribute> getAttribute)
        {
            string symbols = "";
            for (int i = 0; i < count; i++)
            {
                CustomAttribute attribute = getAttribute(i);
                TypeReference type = attribute.GetAttributeType();
                if (type == null || type.FullName != "System.Diagnostics.ConditionalAttribute" || attribute.ArgumentCount == 0)
                    continue;
                CodeModel.ConstantInitializer constant = attribute.GetArgument(0) as CodeModel.ConstantInitializer;
                string symbol = constant == null || constant.Value == null ? null : constant.Value.Value as string;
                if (!string.IsNullOrEmpty(symbol))
                    symbols = symbols + "|" + symbol.ToUpperInvariant();
            }
            return symbols;
        }
    }
}
