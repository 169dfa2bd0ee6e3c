namespace BranoMex.Prirara.VisualStudio.Utilities;

using System.Collections.Generic;
using System.Collections.Specialized;
using SyntaxTree;

/// <summary>
/// The names BufferUtil's callers give its members (the view filter's commands, completion's
/// after-commit edits, the smart tags, the code model's class element): an edit batch is
/// BeginInsert/BeginEdit .. EndInsert/EndEdit (BeginUpdate .. EndUpdate); AddMethod, AddField and
/// AddCode insert a method, a field and a method body (InsertMethod, InsertField,
/// InsertMethodImplementation); Insert and Remove edit at a node (InsertAtNode, RemoveNode);
/// GetIndent is GetIndentation; the view filter's commands are the editing commands
/// (completeClass, gotoDefinition, renameClass, comment/uncommentSelection, the Enter and Tab
/// keys' requestEditModeCheck and openScopeInWindow = HandleNewLine and HandleTab); the text
/// before and after the caret is GetWordBefore/GetWordAfter; Root is the parsed file (Tree).
/// </summary>
public partial class BufferUtil
{
	public void BeginInsert(ContainerNode container)
	{
		BeginUpdate(container);
	}

	public void EndInsert(bool reparse)
	{
		EndUpdate(reparse);
	}

	public void BeginEdit(ContainerNode container)
	{
		BeginUpdate(container);
	}

	public void EndEdit(bool reparse)
	{
		EndUpdate(reparse);
	}

	public TextPosition AddMethod(string declaration, bool declarationAtEnd, string implementation, bool implementationAtStart, AccessLevel level, bool bySection)
	{
		return InsertMethod(declaration, declarationAtEnd, implementation, implementationAtStart, level, bySection);
	}

	public TextPosition AddField(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		return InsertField(code, atEnd, level, bySection);
	}

	public TextPosition AddCode(string code, bool atStart, bool bySection)
	{
		return InsertMethodImplementation(code, atStart, bySection);
	}

	public void Insert(SyntaxNode node, string text, bool before)
	{
		InsertAtNode(node, text, before);
	}

	public void Remove(SyntaxNode node)
	{
		RemoveNode(node);
	}

	/// <summary>A run of width blanks (Indent writes tabs where the options ask for them; this never does).</summary>
	public static string Spaces(int width)
	{
		return new string(' ', width);
	}

	public int GetIndent(int line)
	{
		return GetIndentation(line);
	}

	public void AddConstraint(MarkerItem container, StringCollection constraints)
	{
		AddConstraints(container, constraints);
	}

	public CodeFile Root
	{
		get { return Tree; }
	}

	public void completeClass()
	{
		CompleteClass();
	}

	public void gotoDefinition()
	{
		GoToDefinition();
	}

	public void renameClass(string oldName, string newName)
	{
		RenameClass(oldName, newName);
	}

	public void commentSelection(ref TextRange range)
	{
		CommentLines(ref range);
	}

	public void uncommentSelection(ref TextRange range)
	{
		UncommentLines(ref range);
	}

	public void requestEditModeCheck(bool expandBlocks, bool onlyCommands)
	{
		HandleNewLine(expandBlocks, onlyCommands);
	}

	public void openScopeInWindow()
	{
		HandleTab();
	}

	public string getNameBeforeCursor(TextPosition position)
	{
		return GetWordBefore(position);
	}

	public string getLineText(TextPosition position, int endColumn)
	{
		return GetWordAfter(position, endColumn);
	}

	/// <summary>
	/// The routine at a position (the debugger's name of a location): its name as its header
	/// writes it, the position's line offset from the routine's first line and the routine's range;
	/// an empty name and offset 0 outside any routine.
	/// </summary>
	public void GetIdentifierAt(TextPosition position, out string name, out int offset, ref TextRange range)
	{
		name = "";
		offset = 0;
		SyntaxNode node = Tree.Find(position, false);
		ClassMemberNode method = node == null ? null : (node.EnclosingMember() ?? node as ClassMemberNode);
		if (method == null || method.Header == null || method.Header.Name == null)
			return;
		TextPosition start = method.GetStartPoint();
		name = method.Header.Name.ToSource().Trim();
		offset = position.Line - start.Line;
		range = new TextRange(start, method.GetEndPoint(true));
	}

	/// <summary>An indexed property's parameters, as a method's (AppendParameters of its IParameterizedMember).</summary>
	private void AppendParameters(MetaProperty owner, MetaType type, System.Text.StringBuilder text)
	{
		AppendParameters((MetaParameterized)owner, type, text);
	}
}
