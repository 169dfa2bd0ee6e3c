namespace ParseTree;

using BranoMex.Prirara.Compiler.Properties;
using Tokens;

/// <summary>
/// Parses a try statement: the protected body, then any except and finally sections in either
/// order, closed by end, and links the keyword markers (their MatchingKeywords) so each section can reach the others.
/// </summary>
public sealed class KeywordTry : SyntaxNode
{
    protected override void DoParse()
    {
        var skipped = false;

        KeywordNode exceptContent = null;
        KeywordNode finallyContent = null;
        KeywordNode endContent = null;
        SyntaxNode block;
        bool seenExcept = false;
        bool seenFinally = false;

        // The first marker stands on the 'try' keyword itself; every later section links back to
        // it.
        KeywordNode first = new KeywordNode(Parser, Parser.Current);
        Add(first);
        Parser.Advance(this);

        bool Done = false;
        while (!Done)
        {
            // KeywordTryExcept and KeywordTryFinally return with the current token still on the
            // keyword that stopped them, so the checks below see 'finally', 'except' or 'end'
            // unconsumed.
            switch (Parser.CurrentKind())
            {
                case Tokens.TokenKind.Except:
                    {
                        block = new KeywordTryExcept(Parser);
                        exceptContent = (KeywordNode)block.GetFirstChild();
                        Add(block);
                        seenExcept = true;

                        if (Parser.CurrentKind() == Tokens.TokenKind.Finally)
                        {
                            // A second 'finally' after one was already seen is skipped up to 'end'
                            // and reported; a first one just lets the loop go round again.
                            if (seenFinally)
                            {
                                ParseUntil(Tokens.TokenKind.End, true);
                                GetLastChild().AttachNotification(MessageKind.Syntax, "Extra 'finally' block", MessageSeverity.Warning);
                            }
                        }
                        else
                        {
                            // When the section ended on 'end', the closing marker belongs to the
                            // inner block, not to the try node.
                            if (Parser.CurrentKind() == Tokens.TokenKind.End)
                            {
                                endContent = new KeywordNode(Parser, Parser.Current);
                                block.Add(endContent);
                                Parser.Advance(block);
                            }
                            Done = true;
                        }

                        break;
                    }
                case Tokens.TokenKind.Finally:
                    {
                        block = new KeywordTryFinally(Parser);
                        finallyContent = (KeywordNode)block.GetFirstChild();
                        Add(block);
                        seenFinally = true;

                        if (Parser.CurrentKind() == Tokens.TokenKind.Except)
                        {
                            // Unlike the duplicate finally above, a duplicate except is reported
                            // as an error rather than a warning.
                            if (seenExcept)
                            {
                                ParseUntil(Tokens.TokenKind.End, true);
                                GetLastChild().AttachNotification(MessageKind.Syntax, "Extra 'except' block", MessageSeverity.Error);
                            }
                        }
                        else
                        {
                            if (Parser.CurrentKind() == Tokens.TokenKind.End)
                            {
                                endContent = new KeywordNode(Parser, Parser.Current);
                                block.Add(endContent);
                                Parser.Advance(block);
                            }
                            Done = true;
                        }

                        break;
                    }
                case Tokens.TokenKind.End:
                    {
                        endContent = new KeywordNode(Parser, Parser.Current);
                        Add(endContent);
                        Parser.Advance(this);

                        Done = true;
                        break;
                    }
                // The end of the text ends the try: its token is kept here and passed over.
                case Tokens.TokenKind.EndOfFile:
                    {
                        Add(new TokenNode(Parser));
                        Parser.Advance(this);
                        Done = true;
                        break;
                    }
                default:
                    {
                        int start = Parser.Position;
                        Add(new Statement(Parser));
                        SkipSeparator();
                        // A statement that reads nothing (a token no statement starts with, or
                        // another block's closing keyword) is tried once more, then ends the loop,
                        // leaving the token to the enclosing block.
                        if (Parser.Position == start)
                        {
                            if (skipped)
                            {
                                Done = true;
                                break;
                            }
                            skipped = true;
                        }

                        break;
                    }
            }
        }

        // Links are two-way: each section lists the others it can reach, and every section is tied
        // to the first marker.
        if (endContent != null)
        {
            first.MatchingKeywords.Add(endContent);
            endContent.MatchingKeywords.Add(first);
        }
        if (finallyContent != null)
        {
            finallyContent.MatchingKeywords.Add(first);
            if (endContent != null) finallyContent.MatchingKeywords.Add(endContent);
            first.MatchingKeywords.Add(finallyContent);
            // A try without a closing 'end' (endContent null) links only its other markers.
            if (endContent != null) endContent.MatchingKeywords.Add(finallyContent);
        }
        if (exceptContent != null)
        {
            exceptContent.MatchingKeywords.Add(first);
            if (endContent != null) exceptContent.MatchingKeywords.Add(endContent);
            first.MatchingKeywords.Add(exceptContent);
            if (endContent != null) endContent.MatchingKeywords.Add(exceptContent);
            if (finallyContent != null)
            {
                finallyContent.MatchingKeywords.Add(exceptContent);
                exceptContent.MatchingKeywords.Add(finallyContent);
            }
        }
    }
        
	public KeywordTry()
	{

	}

	public KeywordTry(TokenList aParser, BranoMex.Prirara.TokenWrapper.TokenItem aSource) : base(aParser, aSource)
	{
	}

	public KeywordTry(TokenList aParser) : base(aParser)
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
			return MessageCode.KeywordTry;
		}
	}
}

/// <summary>
/// Parses the except section: either 'on' handler clauses or plain statements, not both; stops,
/// without consuming it, at 'finally', 'end' or a token no statement reads, and at the end of the
/// text.
/// </summary>
public sealed class KeywordTryExcept : SyntaxNode
{
    protected override void DoParse()
    {
            Add(new KeywordNode(Parser, Parser.Current));
            Parser.Advance(this);

			bool seenOn = false;
			bool seenStatement = false;

			// Skipping a misplaced clause can pass the end-of-file token, so the end of the text
			// is checked here too.
			while (!Parser.AtEnd)
				switch (Parser.CurrentKind())
				{
					case Tokens.TokenKind.Finally:
						return;

					case Tokens.TokenKind.End:
                        return;

					// The end of the text ends the section: its token is kept here and passed over.
					case Tokens.TokenKind.EndOfFile:
						Add(new TokenNode(Parser));
						Parser.Advance(this);
						return;

					default:
						if (Parser.CurrentKind() == Tokens.TokenKind.On)
						{
							// An 'on' clause after a plain statement is reported and the rest of
							// the section is skipped to 'end'.
							if (seenStatement)
							{
								AttachNotification(MessageKind.Syntax, Resources.__n15f7bc604f70e3d49e8e055d, MessageSeverity.Error);
								ParseUntil(Tokens.TokenKind.End, true);
							}
							else
							{
								Add(new ExceptionHandler(Parser));
								SkipSeparator();
								seenOn = true;
							}
						}
						else
						if (seenOn)
						{
							ParseUntilStatementEnd(true);
							GetLastChild().AttachNotification(MessageKind.Syntax, Resources.__n55cb439adcc4f93b6e08bfc1, MessageSeverity.Error);
						}
						else
						{
							int start = Parser.Position;
							Add(new Statement(Parser));
							SkipSeparator();
							seenStatement = true;
							// A statement that reads nothing (a token no statement starts with, or
							// another block's closing keyword) ends the section; the token is left
							// to the try.
							if (Parser.Position == start)
								return;
						}
						break;
				}

    }

	public KeywordTryExcept()
	{
	}

	public KeywordTryExcept(TokenList aParser, BranoMex.Prirara.TokenWrapper.TokenItem aSource) : base(aParser, aSource)
	{
	}

	public KeywordTryExcept(TokenList aParser) : base(aParser)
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
			return MessageCode.KeywordTryExcept;
		}
	}
}

/// <summary>
/// Parses the finally section as plain statements; stops, without consuming it, at 'except',
/// 'end' or a token no statement reads, and at the end of the text.
/// </summary>
public sealed class KeywordTryFinally : SyntaxNode
{
    protected override void DoParse()
    {
        Add(new KeywordNode(Parser, Parser.Current));
        Parser.Advance(this);

        while (true)
            switch (Parser.CurrentKind())
            {
                case Tokens.TokenKind.Except:
                    return;

                case Tokens.TokenKind.End:
                    return;

                // The end of the text ends the section: its token is kept here and passed over.
                case Tokens.TokenKind.EndOfFile:
                    {
                        Add(new TokenNode(Parser));
                        Parser.Advance(this);
                        return;
                    }
                default:
                    {
                        int start = Parser.Position;
                        Add(new Statement(Parser));
                        SkipSeparator();
                        // A statement that reads nothing (a token no statement starts with, or
                        // another block's closing keyword) ends the section; the token is left to
                        // the try.
                        if (Parser.Position == start)
                            return;
                        break;
                    }
            }
    }
        
	public KeywordTryFinally()
	{

	}

	public KeywordTryFinally(TokenList aParser, BranoMex.Prirara.TokenWrapper.TokenItem aSource) : base(aParser, aSource)
	{
	}

	public KeywordTryFinally(TokenList aParser) : base(aParser)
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
			return MessageCode.KeywordTryFinally;
		}
	}
}
