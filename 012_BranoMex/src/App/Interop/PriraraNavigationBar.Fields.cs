namespace App.Interop
{
    /// <summary>The field PriraraNavigationBar.cs reads and writes: the code document whose types and members the bar lists.</summary>
    public partial class PriraraNavigationBar
    {
        private global::ParseTree.CodeDocument FLanguage;
    }
}
