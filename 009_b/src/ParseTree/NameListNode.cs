/*
 * Parses a keyword followed by a comma-separated list of qualified names ending in a semicolon,
 * and keeps each name's text for lookups. Names and Namespaces return the same collection.
 * Terminator stays null unless the closing semicolon was reached.
 */
namespace ParseTree
{
    using System;
    using System.Collections.Specialized;

    public sealed class NameListNode : SyntaxNode
    {
        /// <summary>
        /// Null until DoParse runs, so ContainsName needs a parsed node.
        /// </summary>
        private StringCollection names;
        private SemicolonNode terminator;

        protected override void DoParse()
        {
            Consume(new KeywordNode(parser, parser.CurrentToken));
            parser.SkipTrivia(this);
            names = new StringCollection();
            while (true)
            {
                // Each entry is parsed in a mode that allows a wildcard.
                QualifiedName name = new QualifiedName(parser, QualifiedNameMode.AllowWildcard);
                Add(name);
                parser.SkipWhitespace(this);
                names.Add(name.GetString(false));
                if (parser.Peek() == Tokens.TokenKind.Semicolon)
                {
                    terminator = new SemicolonNode(parser, parser.CurrentToken);
                    AddNext(terminator);
                    break;
                }
                if (parser.Peek() == Tokens.TokenKind.Comma)
                    AddNext(new CommaNode(parser, parser.CurrentToken));
                else
                {
                    // A token that is neither a comma nor a semicolon ends the list with an error.
                    // The names read so far are kept and Terminator stays null.
                    ReportExpected(Tokens.TokenKind.Comma, MessageSeverity.Value1);
                    return;
                }
            }
        }

        /// <summary>
        /// The query is upper-cased before the lookup, and StringCollection.Contains compares
        /// case-sensitively, so a stored name matches only in that same upper-case form.
        /// </summary>
        public bool ContainsName(string name)
        {
            return names.Contains(CoreModel.Helpers.ToUpperFast(name));
        }

        public NameListNode()
        {
        }
        public NameListNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context)
        {
        }
        public NameListNode(TokenList parser) : base(parser)
        {
        }

        public SemicolonNode Terminator
        {
            get
            {
                return terminator;
            }
        }

        public override bool IsKeywordContainer
        {
            get
            {
                return true;
            }
        }

        /// <summary>The namespaces the uses clause names (Names).</summary>
        public StringCollection Namespaces
        {
            get { return names; }
        }

        public StringCollection Names
        {
            get
            {
                return names;
            }
        }

        public override MessageCode NodeType
        {
            get
            {
                return MessageCode.Value176;
            }
        }
    }
}
