namespace EditorSupport {
    using AccessLevel = global::SyntaxTree.AccessLevel;
    using TextPosition = global::SyntaxTree.TextPosition;

    /// <summary>
    /// The four positions BlockPositions takes from a class body for one visibility section (SectionStart
    /// start: the start of the line after the section's keyword; SectionInner inner: the start of the line
    /// after the section's last member, SectionInner again for the end: where the section's text stops; SectionOuter the outer: the
    /// start of the line after the section's keyword too, where a field or constant not put at the
    /// end goes; a section beside it goes before the keyword, the saved position). BufferUtil inserts
    /// a member there as its own line, followed by the text that stood before the position on that
    /// line. A section the body lacks is pending: every position is then the end of the body's last
    /// child with the whitespace after it, or the body's start when it has none (where the body's end starts, the new section going before
    /// it), and the saved position (the line whose indent inserted code follows) is there too.
    /// </summary>
    public static class BlockPositionsSections
    {
        extension(ParseTree.TypeBodyNode body)
        {
            public TextPosition SectionStart(AccessLevel level, bool terminated, out bool pending, out TextPosition saved)
            {
                ParseTree.SyntaxNode keyword, last, tail;
                body.FindSection(level, out keyword, out last, out tail);
                pending = keyword == null;
                saved = pending ? (tail == body ? body.GetStartPoint() : tail.GetEndPoint(false)) : keyword.GetStartPoint();
                return pending ? saved : new TextPosition(keyword.GetEndPoint(true).Line + 1, 0);
            }

            public TextPosition SectionInner(AccessLevel level, bool terminated, out bool pending, out TextPosition saved)
            {
                ParseTree.SyntaxNode keyword, last, tail;
                body.FindSection(level, out keyword, out last, out tail);
                pending = keyword == null;
                saved = pending ? (tail == body ? body.GetStartPoint() : tail.GetEndPoint(false)) : keyword.GetStartPoint();
                return pending ? saved : new TextPosition(last.GetEndPoint(true).Line + 1, 0);
            }

            public TextPosition SectionOuter(AccessLevel level, bool terminated, out bool pending, out TextPosition saved)
            {
                ParseTree.SyntaxNode keyword, last, tail;
                body.FindSection(level, out keyword, out last, out tail);
                pending = keyword == null;
                saved = pending ? (tail == body ? body.GetStartPoint() : tail.GetEndPoint(false)) : keyword.GetStartPoint();
                return pending ? saved : new TextPosition(keyword.GetEndPoint(true).Line + 1, 0);
            }

            /// <summary>
            /// The last section keyword of the level (null when the body has none), the last node in
            /// that section (the keyword itself when it is empty) and the body's last child (the body
            /// when it has none).
            /// </summary>
            private void FindSection(AccessLevel level, out ParseTree.SyntaxNode keyword, out ParseTree.SyntaxNode last, out ParseTree.SyntaxNode tail)
            {
                ParseTree.ScopeKind scope = ScopeOf(level);
                keyword = null;
                last = null;
                tail = body;
                bool inSection = false;
                foreach (ParseTree.SyntaxNode child in body)
                {
                    tail = child;
                    ParseTree.VisibilityNode visibility = child as ParseTree.VisibilityNode;
                    if (visibility != null && visibility.Scope != ParseTree.ScopeKind.None)
                    {
                        inSection = visibility.Scope == scope;
                        if (inSection)
                        {
                            keyword = visibility;
                            last = visibility;
                        }
                    }
                    else if (inSection)
                        last = child;
                }
            }
        }

        /// <summary>The keyword's scope for a level; the combined assembly levels have no keyword of their own.</summary>
        private static ParseTree.ScopeKind ScopeOf(AccessLevel level)
        {
            switch (level)
            {
                case AccessLevel.Private: return ParseTree.ScopeKind.Private;
                case AccessLevel.Protected: return ParseTree.ScopeKind.Protected;
                case AccessLevel.Assembly: return ParseTree.ScopeKind.Assembly;
                case AccessLevel.Public: return ParseTree.ScopeKind.Public;
                default: return ParseTree.ScopeKind.None;
            }
        }
    }
}
