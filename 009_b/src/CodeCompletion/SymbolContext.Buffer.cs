namespace CodeCompletion
{
    // The buffer editor's (012's BufferUtil) name for a context's unit scope.
    public partial class SymbolContext
    {
        /// <summary>The scope outside any type: the document's unit type, which holds its free-standing routines (as GetContext scopes a global routine).</summary>
        public CoreModel.TypeReference GlobalScope
        {
            get { return Provider == null || Document == null ? null : Provider.GetOrAddUnit(Document.FileName, true); }
        }
    }
}
