/*
 * Parses a declaration section: its header keyword, an optional uses list, then repeated const,
 * type, var and routine declarations. Parsing stops at an implementation keyword or at the end of
 * the tokens. It fills state inherited from SectionNode (header node, name list, type sections and
 * buffered comment tokens), which the section's accessors expose.
 */
namespace ParseTree
{
    using System;
    using System.Collections.Generic;

    public sealed class DeclarationSection : SectionNode
    {
        /// <summary>
        /// Computes the next visible node from the siblings on every call instead of reading the
        /// stored nextVisibleNode field.
        /// </summary>
        protected SyntaxNode GetNextVisibleNode()
        {
            return NextSibling(true);
        }

        protected override void DoParse()
        {
            headerNode = new KeywordNode(parser, parser.CurrentToken);
            Consume(headerNode);
            parser.SkipTrivia(this);
            // Records the first child as the last visible node once the header is in place.
            lastVisibleNode = this[0];
            if (parser.Peek() == Tokens.TokenKind.Uses)
            {
                nameList = new NameListNode(parser);
                AddNext(nameList);
            }
            bool done = false;
            while (!parser.Finished && !done)
            {
                // Comment tokens are collected into the section's buffer, which keeps growing
                // across iterations instead of being attached to each declaration.
                tokenBuffer.AddRange(TakeCommentTokens());
                Tokens.TokenKind token = parser.Peek();
                switch (token)
                {
                    case Tokens.TokenKind.Const:
                        Add(new Clause(parser));
                        break;
                    case Tokens.TokenKind.Type:
                        TypeSection section = new TypeSection(parser);
                        Add(section);
                        // Type sections are also recorded in usesClauses, which UsesClauses
                        // exposes.
                        usesClauses.Add(section);
                        break;
                    case Tokens.TokenKind.Var:
                        Add(new VariableSection(parser));
                        break;
                    default:
                        // Routine keywords start a MethodNode with an empty token list. The
                        // implementation keyword ends the loop without being consumed, so it is
                        // left for whatever parses next.
                        if (
                                (token == Tokens.TokenKind.Method)
                                |
                                (token == Tokens.TokenKind.Function)
                                |
                                (token == Tokens.TokenKind.Procedure)
                            )
                            Add(new MethodNode(parser, new TokenList()));
                        else if (token == Tokens.TokenKind.Implementation)
                            done = true;
                        else
                        {
                            // Any other token starts recovery: parsing proceeds up to the next
                            // token that can begin a declaration or end the section.
                            ParseUntil(new Tokens.TokenKind[]{Tokens.TokenKind.Const, Tokens.TokenKind.Type, Tokens.TokenKind.Var, Tokens.TokenKind.Method, Tokens.TokenKind.Function, Tokens.TokenKind.Procedure, Tokens.TokenKind.Implementation}, false);
                        }
                        break;
                }
            }
        }
        public DeclarationSection()
        {
        }
        public DeclarationSection(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context)
        {
        }
        public DeclarationSection(TokenList parser) : base(parser)
        {
        }

        public override bool IsKeywordContainer
        {
            get
            {
                return true;
            }
        }

        public override MessageCode NodeType
        {
            get
            {
                return MessageCode.Value145;
            }
        }

        public override SyntaxNode NextVisibleNode
        {
            get
            {
                return GetNextVisibleNode();
            }
        }
    }
}
