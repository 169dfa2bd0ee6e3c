/*
 * Generates the block skeleton inserted after a type keyword. For class this is only a closing
 * end; for other keywords it is a list of visibility sections chosen by the settings, followed by
 * end. HandlesToken decides whether a token triggers the command. Execute builds the text,
 * delegates the insertion to BufferCommand.Execute, then checks whether the resulting line is
 * blank.
 */
using System;
using System.Text;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;

public class VisibilityKeywordState : BufferCommand
{
	#region Constructors

	/// <summary>
	/// For class the text is fixed once here. For other keywords the text is rebuilt on each
	/// Execute from the current settings, and the section keywords also count as block keywords.
	/// </summary>
	public VisibilityKeywordState(Keyword aWhat)
	{
		TokenKind = aWhat;
		AddNewLine = true;
		AppendSemicolon = true;
		keepLine = false;
		if (aWhat == Keyword.Class)
		{
			Text = "\x0001" + "end";
			BlockKeywords = new String[] { "end" };
		}
		else
			BlockKeywords = new String[] { "end", "private", "public", "protected", "assembly" };
	}
	#endregion

	#region Overrides

	public override bool Execute(BufferUtil aBuffer, TextPosition aContext, ref int rText, ref Severity rState, ref int rNewPos, ref bool rSecondary, ref bool rEnterKeyPressedOnWhiteSpace)
	{
		if (TokenKind != Keyword.Class)
		{
			caretOffset = 0;
			StringBuilder lSB = new StringBuilder();

			if (SettingsHolder.VisibilityOptions.ShowPrivate)
			{
				lSB.Append("\x0001" + "private\r\n");
				caretOffset++;
			}
			if (SettingsHolder.VisibilityOptions.ShowProtected)
			{
				lSB.Append("\x0001" + "protected\r\n");
				caretOffset++;
			}
			if (SettingsHolder.VisibilityOptions.ShowAssembly)
			{
				lSB.Append("\x0001" + "assembly\r\n");
				caretOffset++;
			}
			if (SettingsHolder.VisibilityOptions.ShowAssemblyOrProtected)
			{
				lSB.Append("\x0001" + "assembly or protected\r\n");
				caretOffset++;
			}
			if (SettingsHolder.VisibilityOptions.ShowAssemblyAndProtected)
			{
				lSB.Append("\x0001" + "assembly and protected\r\n");
				caretOffset++;
			}
			if (SettingsHolder.VisibilityOptions.ShowPublic)
			{
				lSB.Append("\x0001" + "public\r\n");
				caretOffset++;
			}

			// If, say, only ShowPrivate and ShowPublic are on, caretOffset ends at 2 and a blank
			// line precedes end. If no option is on, only "\x0001end" is produced.
			if (caretOffset > 0)
				lSB.Append("\r\n");
			lSB.Append("\x0001" + "end");
			Text = lSB.ToString();
		}

		var lResult = base.Execute(
			aBuffer,
			aContext,
			ref rText,
			ref rState,
			ref rNewPos,
			ref rSecondary,
			ref rEnterKeyPressedOnWhiteSpace);

		// rText, as updated by base.Execute, selects the line that is read back. Only a successful
		// non-class expansion on a blank line sets the whitespace flag; otherwise the flag keeps
		// the value left by the base call.
		string lLine = aBuffer.Host.GetLineText(rText);

		if (lResult && (TokenKind != Keyword.Class) && (lLine.Trim() == ""))
			rEnterKeyPressedOnWhiteSpace = true;

		return lResult;
	}

	/// <summary>
	/// Checks to see whether the given token opens a type declaration handled by this command
	/// </summary>
	public override bool HandlesToken(BufferUtil aBuffer, TextPosition context, ParseContext token, out int parameter)
	{
		parameter = 0;

		ParseContext lPrev = token.Prev();

		// A class keyword counts only when the nearest non-comment token before it is =, public or
		// partial.
		if (token.Token.Kind == TokenKind)
		{
			parameter = lPrev.Token.Position;

			if (TokenKind == Keyword.Class)
			{
				while ((lPrev != null) && (lPrev.Token.Kind == Keyword.Comment))
					lPrev = lPrev.Prev();

				Keyword lKind = lPrev.Token.Kind;
				return (lKind == Keyword.Equal) || (lKind == Keyword.Public) || (lKind == Keyword.Partial);
			}

			return true;
		}

		// A closing parenthesis also triggers the command: the code scans back to the nearest
		// OpenRound, and if the token just before it is the keyword, parameter holds that
		// keyword's position.
		if (token.Token.Kind == Keyword.CloseRound)
		{
			while ((lPrev != null) && (lPrev.Token.Kind != Keyword.OpenRound))
				lPrev = lPrev.Prev();

			if (lPrev != null)
				lPrev = lPrev.Prev();

			if ((lPrev != null) && (lPrev.Token.Kind == TokenKind))
			{
				parameter = lPrev.Token.Position;
				return true;
			}

			return false;
		}

		return false;
	}

	#endregion

}
