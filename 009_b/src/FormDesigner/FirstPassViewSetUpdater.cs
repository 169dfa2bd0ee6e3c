/*
 * Writes CodeDOM members back into source text held by unit builders. New methods, fields and
 * constructors are rendered to text and inserted, existing methods are rebound or wrapped in their
 * ifdef, and emptied methods or matching fields are removed. Each rendering helper points the
 * inherited Writer at a fresh StringWriter, runs one generator call and returns the text, so
 * renderings must run one after another. UserData keys on each CodeDOM member carry state:
 * "Prirara_FromSecondaryFile" routes a member to the design unit instead of the class unit, and
 * the present and new-this-pass keys mark what was written.
 */
namespace FormDesigner;

using System;
using System.CodeDom;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using ParseTree;
using Compilation;
using Tokens;

public class FirstPassViewSetUpdater : PriraraCodeGenerator
{
	private CodeDocument mDocument;
	private FileCodeGenerator mCodeGenerator;
	private StatementProcessing mStatementProcessing;
	/// <summary>
	/// Unit for the main source. mSourceDesign is the unit chosen for members marked as from the
	/// secondary file, and mSourceNew receives newly generated declarations.
	/// </summary>
	private IUnitBuilder mSourceClass;
	private IUnitBuilder mSourceDesign;
	private IUnitBuilder mSourceNew;
	private ArrayList mStatementEntries;
	private ArrayList mNewEntries;

	/// <summary>
	/// Adds a fixed resource text to the new-declarations unit before each field or method placed
	/// there.
	/// </summary>
	private void AddFieldAndMethodStatements()
	{
		mSourceNew.AddUnterminated(BranoMex.Prirara.Compiler.Properties.Resources.ᨀ);
	}

	/// <summary>
	/// Returns the first class type in the compile unit's first namespace, and throws if that
	/// namespace has none.
	/// </summary>
	private static CodeTypeDeclaration GetTypeDeclaration(CodeCompileUnit aCodeCompileUnit)
	{
		foreach (CodeTypeDeclaration Declaration in aCodeCompileUnit.Namespaces[0].Types)
		if (Declaration.IsClass) return Declaration;

		throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__n8ecbaef4e0113d5a86e5dd31);
	}

	/// <summary>
	/// Handles three cases. If the method is already bound to a statement, that statement must
	/// belong to this method and is given the new signature. If there is no surrounding ifdef, a
	/// full implementation goes to the new-declarations unit and is marked new. Otherwise the ifdef
	/// block, which must contain an Ifdef child, is rewritten around the formatted signature.
	/// </summary>
	private void UpdateMethod(CodeMemberMethod aNewMethodCodeDom, CodeTypeDeclaration aOldMethod)
	{
		// Any non-null value under the key selects the design unit; a missing key reads as null
		// from the UserData dictionary.
		IUnitBuilder SourceForFile = !HasValue(aNewMethodCodeDom.UserData["Prirara_FromSecondaryFile"]) ? mSourceClass : mSourceDesign;
		try
		{
			var NewSignature = WriteMethod(aNewMethodCodeDom, aOldMethod);
			if (mStatementProcessing.mMethodInClassStatement != null)
			{
				if (mStatementProcessing.mMethodInClassStatementParent != aNewMethodCodeDom) throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.ᨮ);
				SourceForFile.BindType(mStatementProcessing.mMethodInClassStatement, NewSignature);
			}
			else
			if (mStatementProcessing.mIfdefAroundMethod == null)
			{
				// Marks the method so later updates and deletions route to the design unit.
				if (mSourceDesign != null) aNewMethodCodeDom.UserData["Prirara_FromSecondaryFile"] = 1;
				var NewDeclaration = GetMethodImplementation(aNewMethodCodeDom, aOldMethod);
				AddFieldAndMethodStatements();
				mSourceNew.AddDeclarationInt(NewDeclaration, false, NewSignature, false, AccessLevelToUserInterfaceLevel(aNewMethodCodeDom.Attributes), true);
				// Indexer assignment overwrites existing values, unlike the UserData.Add calls
				// used for fields and added methods.
				aNewMethodCodeDom.UserData["Prirara_MethodPresentInCM"] = 2;
				aNewMethodCodeDom.UserData["Prirara_NewMethodThisPass"] = 1;
			}
			else
			{
				if (!mStatementProcessing.mIfdefAroundMethod.ChildExistsOfType(KeywordToken.Ifdef)) throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__n54a735ad11e4d046b7a28d00);

				SourceForFile.WriteIfdefStatements(mStatementProcessing.mIfdefAroundMethod, KeywordToken.Ifdef);
				var Signature = string.Format(NumberFormatInfo.InvariantInfo, BranoMex.Prirara.Compiler.Properties.Resources.__n10346fb75c2c2ef3c34769cb, NewSignature);
				SourceForFile.WriteUnterminatedStatementAroundBrackets(Signature, false, false);
			}
		}
		finally
		{
		}
	}

	private void UpdateField(CodeMemberField aNewFieldCodeDom)
	{
		string CurrentFieldString;
		using (StringWriter LocalStringWriter = new StringWriter(CultureInfo.InvariantCulture))
		{
			Writer = LocalStringWriter;
			GenerateField(aNewFieldCodeDom);
			LocalStringWriter.Flush();
			CurrentFieldString = LocalStringWriter.ToString();
		}

		// Strips a leading "var ", so "var FButton: Button;" becomes "FButton: Button;", before
		// the text goes to the new-declarations unit.
		if (CurrentFieldString.StartsWith("var ", StringComparison.Ordinal)) CurrentFieldString = CurrentFieldString.Substring(4);

		AddFieldAndMethodStatements();
		mSourceNew.AddProperty(CurrentFieldString, false, AccessLevelToUserInterfaceLevel(aNewFieldCodeDom.Attributes), true);

		// UserData.Add throws on a key that is already present, so passing the same field object
		// through here twice throws.
		aNewFieldCodeDom.UserData.Add("Prirara_FieldPresentInCM", 2);
		if (mSourceDesign != null) aNewFieldCodeDom.UserData.Add("Prirara_FromSecondaryFile", 1);
	}

	/// <summary>
	/// Renders both the full implementation and the header, using the constructor variants for a
	/// CodeConstructor, and adds the declaration to the main class unit rather than the
	/// new-declarations unit.
	/// </summary>
	private void AddMethodStatement(CodeMemberMethod aNewMethodCodeDom, CodeTypeDeclaration aOldMethod)
	{
		string FullText;
		string CurrentStatementString;
		if (aNewMethodCodeDom is CodeConstructor)
		{
			FullText = WriteConstructorForCodeModelNode(aNewMethodCodeDom, aOldMethod);
			CurrentStatementString = WriteConstructor(aNewMethodCodeDom, aOldMethod);
		}
		else
		{
			FullText = GetMethodImplementation(aNewMethodCodeDom, aOldMethod);
			CurrentStatementString = WriteMethod(aNewMethodCodeDom, aOldMethod);
		}

		SourcePosition TheNewStatement = mSourceClass.AddDeclarationInt(FullText, false, CurrentStatementString, false, AccessLevelToUserInterfaceLevel(aNewMethodCodeDom.Attributes), false);
		aNewMethodCodeDom.UserData.Add(typeof(Point), new Point(TheNewStatement.GetNodeStartLine + 1, TheNewStatement.GetNodeEndLine + 1));
		aNewMethodCodeDom.UserData.Add("Prirara_MethodPresentInCM", 2);
		aNewMethodCodeDom.UserData.Add("Prirara_NewMethodThisPass", 1);
	}

	private void DeleteField(CodeMemberField aCodeDomField)
	{
		// Nothing is removed when no ifdef entry exists for the field's name.
		FieldNode ChildNodeField = mStatementProcessing.GetIfdefEntryForField(aCodeDomField.Name);
		if (ChildNodeField != null)
		{
			IUnitBuilder SourceForFile = !HasValue(aCodeDomField.UserData["Prirara_FromSecondaryFile"]) ? mSourceClass : mSourceDesign;
			SourceForFile.RemoveField(ChildNodeField, aCodeDomField.Name);
		}
	}

	private void EmitDeleteMethodStatements(CodeMemberMethod aNewMethodCodeDom)
	{
		// Removes the method header and its matching implementation, and only when both are found.
		MethodHeaderNode Header = mStatementProcessing.GetStatementParentFrom(aNewMethodCodeDom);
		if (Header != null)
		{
			MethodDeclaration Declaration = MethodMatcher.FindMatchingMethod(mStatementProcessing.ParsedUnit, Header, mDocument.Host);
			if (Declaration != null)
			{
				IUnitBuilder SourceForFile = !HasValue(aNewMethodCodeDom.UserData["Prirara_FromSecondaryFile"]) ? mSourceClass : mSourceDesign;
				SourceForFile.RemoveNode(Header);
				SourceForFile.RemoveNode(Declaration);
			}
		}
	}

	private void UpdateEmptyMethod(CodeMemberMethod aNewMethodCodeDom)
	{
		if (aNewMethodCodeDom.Statements.Count == 0)
			EmitDeleteMethodStatements(aNewMethodCodeDom);
	}

	/// <summary>
	/// Keeps only the access bits; an access value outside these six cases maps to
	/// default(ScopeKind).
	/// </summary>
	private static ScopeKind AccessLevelToUserInterfaceLevel(MemberAttributes aAccessLevel)
	{
		ScopeKind AccessLevel = default(ScopeKind);
		switch (aAccessLevel & MemberAttributes.AccessMask)
		{
			case MemberAttributes.Public:
				AccessLevel = ScopeKind.Public;
				break;

			case MemberAttributes.Private:
				AccessLevel = ScopeKind.Private;
				break;

			case MemberAttributes.Family:
				AccessLevel = ScopeKind.Protected;
				break;

			case MemberAttributes.Assembly:
				AccessLevel = ScopeKind.Assembly;
				break;

			case MemberAttributes.FamilyOrAssembly:
				AccessLevel = ScopeKind.AssemblyOrProtected;
				break;

			case MemberAttributes.FamilyAndAssembly:
				AccessLevel = ScopeKind.AssemblyAndProtected;
				break;
		}
		return AccessLevel;
	}

	private string WriteMethod(CodeMemberMethod aChildNodeMethodDom, CodeTypeDeclaration aOldMethod)
	{
		using (StringWriter LocalStringWriter = new StringWriter(CultureInfo.InvariantCulture))
		{
			Writer = LocalStringWriter;
			// Produces the header text that UpdateMethod and AddMethodStatement use as the
			// declaration's signature.
			GenerateMethodParts(aChildNodeMethodDom, aOldMethod, null, true, null);
			LocalStringWriter.Flush();
			return LocalStringWriter.ToString();
		}
	}

	private string GetMethodImplementation(CodeMemberMethod aChildNodeMethodDom, CodeTypeDeclaration aOldMethod)
	{
		using (StringWriter LocalStringWriter = new StringWriter(CultureInfo.InvariantCulture))
		{
			Writer = LocalStringWriter;
			GenerateMethod(aChildNodeMethodDom, aOldMethod);
			LocalStringWriter.Flush();
			return LocalStringWriter.ToString();
		}
	}

	private string WriteConstructor(CodeMemberMethod aChildNodeMethodDom, CodeTypeDeclaration aOldMethod)
	{
		using (StringWriter LocalStringWriter = new StringWriter(CultureInfo.InvariantCulture))
		{
			Writer = LocalStringWriter;
			GenerateConstructorParts(aChildNodeMethodDom as CodeConstructor, aOldMethod, null, null);
			LocalStringWriter.Flush();
			return LocalStringWriter.ToString();
		}
	}

	private string WriteConstructorForCodeModelNode(CodeMemberMethod aChildNodeMethodDom, CodeTypeDeclaration aOldMethod)
	{
		using (StringWriter LocalStringWriter = new StringWriter(CultureInfo.InvariantCulture))
		{
			Writer = LocalStringWriter;
			GenerateConstructor(aChildNodeMethodDom as CodeConstructor, aOldMethod);
			LocalStringWriter.Flush();
			return LocalStringWriter.ToString();
		}
	}

	/// <summary>
	/// Finds an unused backup name beside the file. "Main.pas" gives "Main (FormDesigner
	/// Backup).pas", then "Main (FormDesigner Backup 2).pas", then "3", and so on while each
	/// exists. The result always ends in ".pas".
	/// </summary>
	private static string GetNextAvailableBackupString(string aFilename)
	{
		int Next = 1;
		aFilename = Path.Combine(Path.GetDirectoryName(aFilename), Path.GetFileNameWithoutExtension(aFilename) + " (FormDesigner Backup");
		String result = aFilename + ").pas";
		while (File.Exists(result)) {
			Next++;
			result = aFilename + " " + Next.ToString(NumberFormatInfo.InvariantInfo) + ").pas";
		}

		return result;
	}

	protected virtual IUnitBuilder GetUpdater(TextWriter aOutputWriterToCheck) => mCodeGenerator.AlternateSourceUpdater;
	/// <summary>
	/// True for any non-null value, including 0, so the stored number itself is never read.
	/// </summary>
	internal static bool HasValue(object value) => value != null;

	public FirstPassViewSetUpdater(FileCodeGenerator ACodeGenerator, CodeDocument aDocument)
	{
		mDocument = aDocument;
		mCodeGenerator = ACodeGenerator;
	}

	public FirstPassViewSetUpdater(FileCodeGenerator ACodeGenerator, CodeDocument aDocument, CodeDocument aSecondDocument)
	{
		mDocument = aDocument;
		mCodeGenerator = ACodeGenerator;
	}

	protected CodeDocument Context
	{
		get
		{
			return mDocument;
		}
	}
}
