namespace CoreModel
{
    // The form designer's (009 CodeModel/DesignerClassInfo.cs) names for the identifier helpers.
    public sealed partial class Helpers
    {
        /// <summary>A CodeDom name as the source writes it: a reserved word escaped with '&amp;' (as a project's names are made identifiers).</summary>
        public static string EscapeReservedWord(string name)
        {
            return Scanning.Scanner.IsReservedWord(name) ? "&" + name : name;
        }
    }
}
