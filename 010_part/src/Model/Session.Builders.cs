// MemberBuilder's Session.Document (Session lives in Errors.cs, which comes in with the hub).
/// <summary>MemberBuilder's name for a unit's source text, read line by line.</summary>
public static class SessionDocumentNames
{
    extension(Session session)
    {
        /// <summary>The unit's source text as its engine holds it.</summary>
        public SourceDocument Document { get { return new SourceDocument(session.engine == null ? null : session.engine.SourceText); } }

        /// <summary>The unit's engine, as MetaClassBuilder asks it which symbols are defined at an offset (IsDefined).</summary>
        public CoreModel.Engine Conditionals { get { return session.engine; } }

        /// <summary>The current token's place (Position), as MemberResolver2 places a node at it.</summary>
        public CoreModel.SourcePosition Location { get { return session.Position; } }
    }
}
