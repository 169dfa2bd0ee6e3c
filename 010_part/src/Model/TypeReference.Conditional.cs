namespace ڄ
{
    /// <summary>
    /// An attribute class's [Conditional] symbols as CompilerProject reads them (attributeType.ጄ):
    /// an attribute of that class is dropped where none of the symbols is defined.
    /// </summary>
    public abstract partial class TypeReference
    {
        /// <summary>The symbols of the type's System.Diagnostics.ConditionalAttribute marks, joined by '|'; "" when it has none.</summary>
        public virtual string ConditionalSymbols
        {
            get
            {
                string symbols = "";
                for (int i = 0; i < CustomAttributeCount; i++)
                {
                    CustomAttribute attribute = GetScope(i);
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
        public string ጄ { get { return ConditionalSymbols; } }
    }
}
