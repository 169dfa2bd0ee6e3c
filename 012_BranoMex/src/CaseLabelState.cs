/*
 * Builds the text inserted when a case statement is typed. HandlesToken accepts the Of keyword
 * when smart case is on. Execute resolves the declared type of the variable declaration around the
 * cursor and, if that type is an enum, emits one labelled branch per member before the closing
 * end. The text is stored in Text and handed to BufferCommand.Execute. The state and enter-key
 * flags are then set according to whether enum branches were generated.
 */
using System;
using System.Text;
using IDEListItemCollection = BranoMex.Prirara.CodeModel.IDEListItemCollection;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using Metadata;

public class CaseLabelState : BufferCommand
{
	#region Private Methods

	/// <summary>
	/// Finds the syntax node at the position, climbs to its enclosing variable declaration and
	/// resolves that declaration's type. It returns null, leaving rCodeModel null, when there is no
	/// node, no declaration or no type reference.
	/// </summary>
	GlobalId FindEmbracingElement(
		BufferUtil aBuffer,
		TextPosition context, 
		out SyntaxNode rHash, 
		out IGridCodeModel rCodeModel) 
	{
		rCodeModel = null;

		rHash = ((SyntaxNode)aBuffer.globalIdCollection).Find(context, false);
		if (rHash == null)
			return null;

		VariableDeclarationNode lVarDef = rHash.FindAncestor(NodeKind.VariableDeclaration) as VariableDeclarationNode;

		if ((lVarDef == null) || (lVarDef.TypeReference == null))
			return null;

		// The code model is taken for the type reference node and returned to Execute, which
		// reuses it to list the enum's members and to read the type's source text.
		rCodeModel = aBuffer.Resolver.GetCodeModel(aBuffer.Document, (SyntaxNode)lVarDef.TypeReference, false, false);

		// (009's context resolves the type node itself: no simple type name is set before resolving.)

		return aBuffer.Resolver.Resolve(rCodeModel, lVarDef.TypeReference, null);
	}

	#endregion

	#region Constructors

	public CaseLabelState()
	{
		#region Init
		isInline = true;

		AddNewLine = true;
		AppendSemicolon = false;
		keepLine = false;

		BlockKeywords = new String[] { "end" };
		#endregion
	}
	#endregion

	#region Overrides

	public override bool Execute(BufferUtil aBuffer, TextPosition context, ref int rText, ref Severity rState, ref int rNewPos, ref bool rSecondary, ref bool rEnterKeyPressedOnWhiteSpace)
	{
		SyntaxNode lHash;
		IGridCodeModel lCodeModel;

		var lElement = FindEmbracingElement(aBuffer, context, out lHash, out lCodeModel);

		#region Add the enum members
		StringBuilder lSB = new StringBuilder();

		bool lHasEnum = (lElement != null) && (lElement.IsEnum);
		if (lHasEnum)
		{
			IDEListItemCollection lMembers = new IDEListItemCollection();
			aBuffer.Resolver.GetMembersOf(
				lCodeModel, 
				lElement, 
				true,
				lMembers, false);

			// caretOffset is set to zero only on the enum path; on the plain path it keeps
			// whatever value it already had.
			caretOffset = 0;

			string lText = aBuffer.Resolver.FindOriginalText(lCodeModel, lElement);

			foreach (EditContext member in lMembers)
			{
				// For an enum Color with members Red and Green, the text becomes
				// "\x0001\tColor.Red: ;\r\n\x0001\tColor.Green: ;\r\n\x0001end", with the type's
				// original text qualifying each member name.
				lSB.AppendFormat("\x0001" + "\t" + "{0}.{1}: ;\r\n", lText, member.mName);
			}

			lSB.Append("\x0001" + "end");
		}
		else
			lSB.Append("\x0001" + "end");
		#endregion

		// When rSecondary is set, a semicolon follows end and comes before the trailing case
		// marker.
		if (rSecondary)
			lSB.Append(";");

		lSB.Append(" // case");
		Text = lSB.ToString();

		var lResult = base.Execute(aBuffer, context, ref rText, ref rState, ref rNewPos, ref rSecondary, ref rEnterKeyPressedOnWhiteSpace);

		// The flags change only when the base command succeeds. An enum expansion sets Fatal and
		// marks enter as pressed on whitespace, while the plain form sets Warning and clears that
		// flag.
		if (lResult)
			if (lHasEnum)
			{
				rState = Severity.Fatal;
				rEnterKeyPressedOnWhiteSpace = true;
			}
			else
			{
				rState = Severity.Warning;
				rEnterKeyPressedOnWhiteSpace = false;
			}

		return lResult;
	}

	/// <summary>
	/// Comments are skipped backwards to the token before Of. If that token is As, Colon or an
	/// opening bracket, the Of is not treated as a case; otherwise its position is returned in
	/// parameter.
	/// </summary>
	public override bool HandlesToken(BufferUtil aBuffer, TextPosition context, ParseContext token, out int parameter)
	{
		parameter = 0;

		if (SettingsStore.UseSmartCase)
			if (token.Token.Kind == Keyword.Of)
			{
				ParseContext lOriginal = token.Prev();

				while ((lOriginal != null) && (lOriginal.Token.Kind == Keyword.Comment))
					lOriginal = lOriginal.Prev();

				if ((lOriginal.Token.Kind == Keyword.As) ||
					(lOriginal.Token.Kind == Keyword.Colon) ||
					(lOriginal.Token.Kind == Keyword.OpenBracket))
					return false;
				parameter = lOriginal.Token.Position;
				return true;
			}

		return false;
	}

	#endregion
}
