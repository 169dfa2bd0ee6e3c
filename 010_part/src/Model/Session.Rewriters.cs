// InvariantRewriter's Session.Documents.GetDocument(file) (Session lives in Errors.cs, which comes in with the hub).
/// <summary>A unit's documents as InvariantRewriter looks one up by file name for the statements it generates.</summary>
public static class SessionRewriterNames
{
    extension(Session session)
    {
        /// <summary>The unit's documents: the unit itself, which holds one source text.</summary>
        public Session Documents { get { return session; } }

        /// <summary>The document of that file: the unit's own text (a unit is one file).</summary>
        public SourceDocument GetDocument(string file) { return session.Document; }
    }
}
