namespace ParseTree
{
    /// <summary>
    /// The indentation the code model writes code with (SyntaxNode.AppendTabulation): tabs, or
    /// IndentSize spaces a level. The editor host sets it from its own options (its InsertTabs and
    /// IndentSize, where an unset size also means 2).
    /// </summary>
    public class FormatOptions
    {
        private static FormatOptions instance = new FormatOptions();

        public FormatOptions()
        {
            IndentSize = 2;
        }

        public static FormatOptions Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public virtual bool UseTabs { get; set; }

        public virtual int IndentSize { get; set; }
    }
}
