/*
 * Parses a free-standing run of member declarations from raw text into child nodes, one per
 * declaration. The constructor tokenizes the text and starts parsing. DoParse then walks the
 * tokens and dispatches on each keyword to a node type. A class keyword is carried as a prefix
 * into the declaration that follows it. Any exception during the walk stops parsing, sets
 * HasFatalError and attaches a compiler message that describes it.
 */
namespace ParseTree
{
    using System;
    using System.Globalization;

    public sealed class DeclarationListNode : SyntaxNode
    {
        public DeclarationListNode(string text)
        {
            TokenList tokens = new TokenList();
            // Text that is empty or only whitespace yields no tokens, and Initialize is not
            // called, so no parse runs for it.
            if (text.Trim().Length > 0)
            {
                tokens.AddRange(new BranoMex.Prirara.TokenWrapper.Tokenizer().Tokenize("", text, false, false, false));
                Initialize(tokens, true);
            }
        }

        protected override void DoParse()
        {
            parser.SetCurrentNode(this);
            // Holds a class keyword seen just before a declaration; it is reset after every
            // declaration, so it applies to one declaration only.
            SyntaxNode prefix = null;
            try
            {
                while (!parser.Finished)
                {
                    // Comment tokens come before the declaration. The const and var cases attach
                    // them to this list, while the method, property and event cases pass them to
                    // the new node.
                    TokenList tokens = TakeCommentTokens();
                    Tokens.TokenKind token = parser.Peek();
                    switch (token)
                    {
                        // The continue skips the prefix reset at the end of the loop, so the class
                        // keyword node reaches the next declaration as its prefix; for a Class
                        // token followed by a Method token, the MethodImplementation receives that
                        // keyword node.
                        case Tokens.TokenKind.Class:
                            prefix = new KeywordNode(parser, parser.CurrentToken);
                            parser.SkipTrivia(prefix);
                            continue;
                        case Tokens.TokenKind.Const:
                            AttachTokens(tokens);
                            // A const cannot take the class prefix. The keyword node is still
                            // added, but it carries a ModifierNotAllowed syntax notification.
                            if (prefix != null)
                            {
                                prefix.AttachNotification(MessageKind.Syntax, BranoMex.Prirara.Compiler.Properties.Resources.ModifierNotAllowed, MessageSeverity.Value2);
                                Add(prefix);
                            }
                            Add(new Clause(parser));
                            break;
                        case Tokens.TokenKind.Var:
                            AttachTokens(tokens);
                            Add(new FieldListNode(parser, prefix, false));
                            break;
                        case Tokens.TokenKind.Method:
                        case Tokens.TokenKind.Function:
                        case Tokens.TokenKind.Procedure:
                        case Tokens.TokenKind.Operator:
                        case Tokens.TokenKind.Constructor:
                            Add(new MethodImplementation(parser, tokens, prefix));
                            break;
                        case Tokens.TokenKind.Property:
                            Add(new IndexerDeclaration(parser, tokens, prefix, false));
                            break;
                        case Tokens.TokenKind.Event:
                            Add(new EventDeclaration(parser, tokens, prefix, false));
                            break;
                        default:
                            // Tokens the switch does not know are skipped one at a time, so
                            // parsing resumes at the next token it recognizes.
                            SkipToken(true);
                            break;
                    }
                    prefix = null;
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                // Running past the end of the token list surfaces as IndexOutOfRangeException and
                // is reported as an unexpected end of source, not as an internal error.
                HasFatalError = true;
                AttachNotification(new CompilerMessage(MessageKind.Fatal, BranoMex.Prirara.Compiler.Properties.Resources.UnexpectedEndOfSource, this, MessageSeverity.Value1, ex));
            }
            catch (ParseException ex)
            {
                // Parser, scanner and semantic failures are reported the same way and differ only
                // in message kind. The exception's message and stack trace go into the
                // internal-error text and one token is skipped. After any catch the loop does not
                // resume.
                HasFatalError = true;
                AttachNotification(new CompilerMessage(MessageKind.Parser, string.Format(CultureInfo.InvariantCulture, BranoMex.Prirara.Compiler.Properties.Resources.InternalError, ex.Message, ex.StackTrace), this, MessageSeverity.Value0, ex));
                SkipToken(true);
            }
            catch (Scanning.ScannerException ex)
            {
                HasFatalError = true;
                AttachNotification(new CompilerMessage(MessageKind.Lexer, string.Format(CultureInfo.InvariantCulture, BranoMex.Prirara.Compiler.Properties.Resources.InternalError, ex.Message, ex.StackTrace), this, MessageSeverity.Value0, ex));
                SkipToken(true);
            }
            catch (SemanticException ex)
            {
                HasFatalError = true;
                AttachNotification(new CompilerMessage(MessageKind.Semantic, string.Format(CultureInfo.InvariantCulture, BranoMex.Prirara.Compiler.Properties.Resources.InternalError, ex.Message, ex.StackTrace), this, MessageSeverity.Value0, ex));
                SkipToken(true);
            }
            catch (Exception ex)
            {
                // An IndexOutOfRangeException wrapped inside another exception still counts as end
                // of source.
                if (ex.InnerException is IndexOutOfRangeException)
                {
                    HasFatalError = true;
                    AttachNotification(new CompilerMessage(MessageKind.Fatal, BranoMex.Prirara.Compiler.Properties.Resources.UnexpectedEndOfSource, this, MessageSeverity.Value1, ex));
                }
                else
                {
                    // All other failures are reported on the root node rather than on this one.
                    HasFatalError = true;
                    SkipToken(true);
                    GetRoot().AttachNotification(new CompilerMessage(MessageKind.Fatal, string.Format(BranoMex.Prirara.Compiler.Properties.Resources.InternalError, ex.Message, ex.StackTrace), this, MessageSeverity.Value0, ex));
                }
            }
        }

        /// <summary>Whether the parse stopped on an internal failure (its message is on the node).</summary>
        public bool HasFatalError { get; private set; }

        public override MessageCode NodeType
        {
            get
            {
                return MessageCode.DeclarationList;
            }
        }
    }
}
