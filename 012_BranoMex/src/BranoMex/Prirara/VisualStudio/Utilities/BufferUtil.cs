/*
 * Serves editor commands over one code buffer: going between declarations and implementations,
 * generating members (implementing interfaces or abstract members, completing a class, declaring
 * an identifier at the caret, extracting a string constant), commenting lines, smart newline and
 * tab handling, help keywords, quick info and block ranges. Edits are made in batches: BeginUpdate
 * fills lineMap, which maps each parse-tree line to its current buffer line, and builds the
 * insertion points of a container. Inside a batch, the Insert methods, RemoveNode and ReplaceNode
 * change the text through model and then shift lineMap and the insertion points, so positions
 * taken from the unchanged tree stay usable. EndUpdate applies the queued variable removals and
 * then refreshes the tokens or the document text. Most editing commands also wrap their batch in
 * model.Load and model.Save, calling model.Validate when an edit throws.
 */
namespace BranoMex.Prirara.VisualStudio.Utilities;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using BranoMex.Prirara;
using BranoMex.Prirara.CodeModel;
using SyntaxTree;
// A directive node's kind (TokenNode.Kind: region, ifdef, ...) is ParseTree.ElementKind.
using TokenKind = ParseTree.ElementKind;
using Metadata;
using Editing;
// A declaration with modifiers and a written type (a method's or an operator's declaration in a
// class: HasModifier, DataType) is the code model's ParseTree.DisplayNodeBase (ParseTree.MethodNode's base).
using DeclarationNode = ParseTree.DisplayNodeBase;

[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[ComVisible(false)]
public partial class BufferUtil : CodeEditorBase
{
	/// <summary>
	/// Translates a tree position into the buffer through lineMap, keeping the column. A line
	/// already removed or replaced in this batch maps to -1, and that value is passed on unchanged.
	/// </summary>
	private TextPosition MapPosition(TextPosition position)
	{
		return new TextPosition(lineMap[position.Line], position.Column);
	}
	
	/// <summary>
	/// The alternation tries "\r\n" first, so a CRLF pair counts once; for example "a\r\nb\nc"
	/// gives 2.
	/// </summary>
	private int CountLineBreaks(string text)
	{
		MatchCollection matches = Regex.Matches(text, "(\\r\\n|\\r|\\n)");
		return matches.Count;
	}
	
	/// <summary>
	/// Rebuilds the column by walking the line's text up to the old column, restarting the count
	/// from zero. When the line is empty, the position is left as it is.
	/// </summary>
	private void ExpandTabs(ref TextPosition position)
	{
		string text = model.GetNameAt(position.Line);
		if (text != "")
			text = text.Substring(0, position.Column);
		else
			return;
		position.Column = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\t')
				NextTabStop(ref position.y);
			else
				position.Column = position.Column + 1;
		}
	}
	
	/// <summary>
	/// Turns a visual column into a character index, stepping tabs to the next tab stop. With a tab
	/// size of 4, "\tab" and column 5 give index 2. A column that falls inside a tab gives the
	/// tab's own index, so "\tx" and column 2 give 0. A column past the text comes back unchanged,
	/// not clamped to the length.
	/// </summary>
	private int ColumnToIndex(string text, int column)
	{
		int visual = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (visual >= column)
				return i;
			if (text[i] == '\t')
			{
				NextTabStop(ref visual);
				if (visual > column)
					return i;
			}
			else
				visual++;
		}
		return column;
	}
	
	/// <summary>
	/// Returns the text that starts at a visual column. It returns "" when that column is at or
	/// beyond the end of the line.
	/// </summary>
	private string TextFromColumn(string text, int column)
	{
		int index = ColumnToIndex(text, column);
		if (index >= text.Length)
			return "";
		else
			return text.Substring(index);
	}
	
	/// <summary>
	/// Returns null when the host has no parsed document, so the Tree property can be null and
	/// callers test it first.
	/// </summary>
	private CodeFile GetTree()
	{
		if (Document == null)
			return null;
		return Document.Tree;
	}
	
	/// <summary>
	/// Builds the command list that HandleNewLine matches against, only once per instance. Each
	/// keyword rule pairs an opening token with the words listed beside it and a template string.
	/// The visibility and case-label states take only a token, or no argument at all.
	/// </summary>
	private void InitCommands()
	{
		if (commands != null)
			return;
		commands = new BufferCommandList();
		commands.Add(new KeywordTokenRule(TokenId.Begin, new string[] { "end", "ensure" }, "\u0001end", true, true));
		commands.Add(new KeywordTokenRule(TokenId.Record, new string[] { "begin", "end" }, "\u0001end", true, true));
		commands.Add(new KeywordTokenRule(TokenId.Require, new string[] { "begin", "ensure" }, "\u0001begin", false, true));
		commands.Add(new KeywordTokenRule(TokenId.Try, new string[] { "finally", "end" }, "\u0001end", true, true));
		commands.Add(new KeywordTokenRule(TokenId.Except, new string[] { "except", "end" }, "\u0001end", true, true));
		commands.Add(new KeywordTokenRule(TokenId.Repeat, "until", "\u0001until true", true, true));
		commands.Add(new VisibilityKeywordState(TokenId.Public));
		commands.Add(new VisibilityKeywordState(TokenId.Interface));
		commands.Add(new VisibilityKeywordState(TokenId.Const));
		commands.Add(new CaseLabelState());
	}
	
	/// <summary>
	/// Prefers the token of the declared name and falls back to the declaration's first token when
	/// the header or its name is missing.
	/// </summary>
	private void SetTargetFromDeclaration(NamedCodeNode declaration, NavigationTarget target)
	{
		if (declaration.Header == null || declaration.Header.Name == null)
		{
			target.Column = declaration.Token.Column;
			target.Line = declaration.Token.Line;
		}
		else
		{
			target.Column = ((SyntaxNode)declaration.Header.Name).Token.Column;
			target.Line = ((SyntaxNode)declaration.Header.Name).Token.Line;
		}
	}
	
	/// <summary>
	/// Walks up from the caret node to the binary node to learn which operand holds it. If neither
	/// operand is met on the way, which happens when the node is the binary node itself, both sides
	/// are tried with the left first. A side is resolved only when it is a single identifier. If
	/// nothing resolves, the target is left as it was created, and the caller tests its line to see
	/// whether anything was found.
	/// </summary>
	private void FindInterfaceInBinary(BinaryNode binary, SyntaxNode node, NavigationTarget target)
	{
		bool inLeft = false;
		bool inRight = false;
		SyntaxNode current = node;
		while (current != binary)
		{
			if (current == binary.Left)
			{
				inLeft = true;
				break;
			}
			if (current == binary.Right)
			{
				inRight = true;
				break;
			}
			current = current.Parent;
		}
		if (!inRight && !inLeft)
		{
			inRight = true;
			inLeft = true;
		}
		DeclarationNode declaration;
		if (inLeft && ((SyntaxNode)binary.Left).ChildCount == 1 && ((SyntaxNode)binary.Left).GetChild(0) is IdentifierNode)
		{
			declaration = Tree.FindLeftDeclaration(binary, Resolver);
			if (declaration != null)
			{
				// A named declaration is shown at its name; any other declaration is shown at its
				// first token.
				if (declaration is NamedCodeNode)
					SetTargetFromDeclaration((NamedCodeNode)declaration, target);
				else
				{
					target.Column = ((SyntaxNode)declaration).Token.Column;
					target.Line = ((SyntaxNode)declaration).Token.Line;
				}
				return;
			}
		}
		if (inRight && ((SyntaxNode)binary.Right).ChildCount == 1 && ((SyntaxNode)binary.Right).GetChild(0) is IdentifierNode)
		{
			declaration = Tree.FindRightDeclaration(binary, Resolver);
			if (declaration != null)
			{
				if (declaration is NamedCodeNode)
					SetTargetFromDeclaration((NamedCodeNode)declaration, target);
				else
				{
					target.Column = ((SyntaxNode)declaration).Token.Column;
					target.Line = ((SyntaxNode)declaration).Token.Line;
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Takes the implementation that encloses the node, or the node itself when it is a member, and
	/// looks up its declaration. When no declaration is found, the target falls back to the name of
	/// the enclosing container. A member without a header name leaves the target unset.
	/// </summary>
	private void FindMemberDeclaration(SyntaxNode node, NavigationTarget target)
	{
		SyntaxNode current = node;
		ClassMemberNode member = current.EnclosingMember();
		if (member == null && current is ClassMemberNode)
			member = (ClassMemberNode)current;
		if (member == null || member.Header == null || member.Header.Name == null)
			return;
		// The declaration is looked up through Resolver, so overloads are told apart by more than
		// the name.
		NamedCodeNode declaration = Tree.FindDeclaration(member, Resolver);
		if (declaration == null)
		{
			ContainerNode container = member.EnclosingContainer();
			if (container != null)
			{
				target.Column = ((SyntaxNode)container.NameNode).Token.Column;
				target.Line = ((SyntaxNode)container.NameNode).Token.Line;
			}
			return;
		}
		if (declaration.Header == null || declaration.Header.Name == null)
		{
			target.Column = declaration.Token.Column;
			target.Line = declaration.Token.Line;
		}
		else
		{
			target.Column = ((SyntaxNode)declaration.Header.Name).Token.Column;
			target.Line = ((SyntaxNode)declaration.Header.Name).Token.Line;
		}
	}
	
	/// <summary>
	/// Moves only when the unit has an interface section and that section has a uses clause;
	/// otherwise the target stays unset.
	/// </summary>
	private void GoToInterfaceUses(SyntaxNode node, NavigationTarget target)
	{
		if (node.File.Unit.InterfaceSection != null && ((MarkerListHolder)node.File.Unit.InterfaceSection).Uses != null)
		{
			target.Line = ((SyntaxNode)((MarkerListHolder)node.File.Unit.InterfaceSection).Uses).Token.Line;
			target.Column = ((SyntaxNode)((MarkerListHolder)node.File.Unit.InterfaceSection).Uses).Token.Column;
		}
	}
	
	private void GoToInterfaceSection(SyntaxNode node, NavigationTarget target)
	{
		if (node.File.Unit.InterfaceSection != null)
		{
			target.Line = ((SyntaxNode)node.File.Unit.InterfaceSection).Token.Line;
			target.Column = ((SyntaxNode)node.File.Unit.InterfaceSection).Token.Column;
		}
	}
	
	/// <summary>
	/// Finds the operand side in the same way as FindInterfaceInBinary, but only a NamedCodeNode
	/// declaration can lead to an implementation. A declaration of another kind found on the left
	/// does not end the search, and the right side is still tried.
	/// </summary>
	private void FindImplementationInBinary(BinaryNode binary, SyntaxNode node, NavigationTarget target)
	{
		bool inLeft = false;
		bool inRight = false;
		SyntaxNode current = node;
		while (current != binary)
		{
			if (current == binary.Left)
			{
				inLeft = true;
				break;
			}
			if (current == binary.Right)
			{
				inRight = true;
				break;
			}
			current = current.Parent;
		}
		if (!inRight && !inLeft)
		{
			inRight = true;
			inLeft = true;
		}
		DeclarationNode declaration;
		if (inLeft && ((SyntaxNode)binary.Left).ChildCount == 1 && ((SyntaxNode)binary.Left).GetChild(0) is IdentifierNode)
		{
			declaration = Tree.FindLeftDeclaration(binary, Resolver);
			if (declaration != null && declaration is NamedCodeNode)
			{
				FindImplementation((NamedCodeNode)declaration, Resolver, target);
				return;
			}
		}
		if (inRight && ((SyntaxNode)binary.Right).ChildCount == 1 && ((SyntaxNode)binary.Right).GetChild(0) is IdentifierNode)
		{
			declaration = Tree.FindRightDeclaration(binary, Resolver);
			if (declaration != null && declaration is NamedCodeNode)
			{
				FindImplementation((NamedCodeNode)declaration, Resolver, target);
				return;
			}
		}
	}
	
	/// <summary>
	/// Steps past attributes to the declaration they annotate. When the caret is inside an
	/// attribute block, the walk climbs to the block and moves to its next sibling, and the loop
	/// repeats for several blocks in a row. Then it climbs to the enclosing method declaration
	/// unless the node is already a named declaration.
	/// </summary>
	private void FindMethodImplementation(SyntaxNode node, NavigationTarget target)
	{
		SyntaxNode current = node;
		while (current is AttributeNode || current.IsInside(NodeKind.AttributeBlock))
		{
			if (!(current is AttributeNode))
				current = current.FindParent(NodeKind.AttributeBlock);
			current = current.NextSibling(true);
		}
		if (!(current is NamedCodeNode))
			current = current.FindParent(NodeKind.MethodDeclaration);
		if (current != null)
			FindImplementation((NamedCodeNode)current, Resolver, target);
	}
	
	private void GoToImplementationUses(SyntaxNode node, NavigationTarget target)
	{
		if (node.File.Unit.ImplementationSection != null && ((MarkerListHolder)node.File.Unit.ImplementationSection).Uses != null)
		{
			target.Line = ((SyntaxNode)((MarkerListHolder)node.File.Unit.ImplementationSection).Uses).Token.Line;
			target.Column = ((SyntaxNode)((MarkerListHolder)node.File.Unit.ImplementationSection).Uses).Token.Column;
		}
	}
	
	private void GoToImplementationSection(SyntaxNode node, NavigationTarget target)
	{
		if (node.File.Unit.ImplementationSection != null)
		{
			target.Line = ((SyntaxNode)node.File.Unit.ImplementationSection).Token.Line;
			target.Column = ((SyntaxNode)node.File.Unit.ImplementationSection).Token.Column;
		}
	}
	
	/// <summary>
	/// Inserts generated members in one batch. For each CodeListItem, the member code is taken for
	/// the container's type name, and each step is dispatched by its kind. Events, fields and
	/// properties are inserted with atEnd false at the step's visibility. Methods get both a
	/// declaration, with " override;" appended when addOverride is set, and an implementation. When
	/// anything throws, model.Validate runs before the exception goes on, and EndUpdate runs in
	/// every case.
	/// </summary>
	private void InsertMembers(MarkerItem container, MetaType type, IDEListItemCollection items, bool addOverride)
	{
		BeginUpdate(container);
		model.Load();
		try
		{
			if (items != null)
			{
				foreach (object entry in (CollectionBase)items)
				{
					CodeListItem item = entry as CodeListItem;
					if (item == null)
						continue;
					ExecutionStep[] steps = item.GetMemberCode(((ContainerNode)container).TypeName);
					if (steps == null)
						continue;
					foreach (ExecutionStep step in steps)
					{
						// A kind that none of the cases handles is skipped without any error.
						switch ((int)step.Kind)
						{
							case 1:
								InsertEvent(step.Declaration, false, step.Visibility, false);
								break;
							case 2:
								InsertField(step.Declaration, false, step.Visibility, false);
								break;
							case 3:
								string declaration = step.Declaration;
								if (addOverride)
									declaration += " override;";
								InsertMethodDeclaration(declaration, false, step.Visibility, false);
								InsertMethodImplementation(step.Implementation, false, false);
								break;
							case 0:
								InsertProperty(step.Declaration, false, step.Visibility, false);
								break;
						}
					}
				}
			}
			model.Save();
		}
		catch (Exception)
		{
			model.Validate();
			throw;
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	private bool InheritsFrom(MetaType type, MetaType ancestor)
	{
		bool result = false;
		MetaType parent = type.ParentType;
		if (parent != null)
			if (parent == ancestor || InheritsFrom(parent, ancestor))
				return true;
		MetaType[] interfaces = type.Interfaces;
		if (interfaces != null)
		{
			foreach (MetaType implemented in interfaces)
			{
				if (implemented == ancestor || InheritsFrom(implemented, ancestor))
					return true;
			}
		}
		return result;
	}
	
	/// <summary>
	/// CRLF is replaced before a lone CR. The other order would turn each CRLF into two breaks and
	/// add an empty line. So "a\r\nb\rc" gives ["a","b","c"], and text that ends with a break gives
	/// a final empty element.
	/// </summary>
	private string[] SplitLines(string text)
	{
		text = text.Replace("\r\n", "\n");
		text = text.Replace('\r', '\n');
		return text.Split(new char[]{'\n'});
	}
	
	/// <summary>
	/// Gives the word written as a new section header by AddSectionHeader. AccessLevel.None, or any
	/// level not listed, gives "".
	/// </summary>
	private string AccessLevelName(AccessLevel level)
	{
		string name = "";
		switch (level) {
			case AccessLevel.Public:
				name = "public";
				break;
			case AccessLevel.Protected:
				name = "protected";
				break;
			case AccessLevel.Private:
				name = "private";
				break;
			case AccessLevel.AssemblyOrProtected:
				name = "assembly or protected";
				break;
			case AccessLevel.AssemblyAndProtected:
				name = "assembly and protected";
				break;
			case AccessLevel.Assembly:
				name = "assembly";
				break;
		}
		return name;
	}
	
	/// <summary>
	/// Runs from EndUpdate while lineMap is still valid, since the removals go through RemoveNode
	/// and ReplaceNode. When every name of a declaration is marked, the whole declaration is
	/// removed, or its enclosing var section under the count test below. Otherwise the declaration
	/// is rewritten with only the kept names: "a, b, c: Integer;" with b marked becomes "a, c:
	/// Integer;".
	/// </summary>
	private void ApplyPendingRemovals()
	{
		foreach (VariableDeclarationNode declaration in pendingRemovals.Keys)
		{
			List<string> removed = pendingRemovals[declaration];
			if (declaration.NameCount == removed.Count)
			{
				if (declaration.Parent is VarSectionNode && ((VarSectionNode)declaration.Parent).DeclarationCount == removed.Count)
					RemoveNode(declaration.Parent);
				else
					RemoveNode(declaration);
			}
			else
			{
				// The flag means that a name has already been written, so a separator goes before
				// every later name.
				bool first = false;
				StringBuilder text = new StringBuilder();
				for (int i = 0; i < declaration.NameCount; i++)
				{
					string name = declaration.Names[i].GetString(false);
					// Names are compared normalized, the same way MarkForRemoval stores them, so
					// differences in spelling that normalizing removes do not matter.
					if (!removed.Contains(NameUtil.Normalize(name)))
					{
						if (first)
							text.Append(", ");
						text.Append(name);
						first = true;
					}
				}
				text.Append(": ");
				((SyntaxNode)declaration.Type).CodeGen(0, text);
				text.Append(';');
				ReplaceNode(declaration, text.ToString());
			}
		}
	}
	
	/// <summary>
	/// Stores the point at the array index equal to the level's numeric value. For section points,
	/// the first level whose section exists becomes defaultAccess, in the order
	/// CreateInsertionPoints uses, and only while defaultAccess is still None.
	/// </summary>
	private void CreateInsertionPoint(InsertionPoint[] points, AccessLevel level, bool bySection)
	{
		// The container is the class declaration (ParseTree.Scope); the points lie in its body of members.
		InsertionPoint point = new InsertionPoint(((MarkerItem)currentContainer).TypeBody, level, bySection);
		points[(int)level] = point;
		if (bySection && defaultAccess == AccessLevel.None && !point.IsMissing)
			defaultAccess = level;
	}
	
	/// <summary>
	/// Fills two arrays of six points, indexed by the level's numeric value, so every level used
	/// must fall between 0 and 5. insertionPoints are placed by position within the body, and
	/// sectionPoints by the visibility section of each level.
	/// </summary>
	private void CreateInsertionPoints()
	{
		insertionPoints = new InsertionPoint[6];
		CreateInsertionPoint(insertionPoints, AccessLevel.Private, false);
		CreateInsertionPoint(insertionPoints, AccessLevel.Protected, false);
		CreateInsertionPoint(insertionPoints, AccessLevel.Assembly, false);
		CreateInsertionPoint(insertionPoints, AccessLevel.AssemblyAndProtected, false);
		CreateInsertionPoint(insertionPoints, AccessLevel.AssemblyOrProtected, false);
		CreateInsertionPoint(insertionPoints, AccessLevel.Public, false);
		sectionPoints = new InsertionPoint[6];
		CreateInsertionPoint(sectionPoints, AccessLevel.Private, true);
		CreateInsertionPoint(sectionPoints, AccessLevel.Protected, true);
		CreateInsertionPoint(sectionPoints, AccessLevel.Assembly, true);
		CreateInsertionPoint(sectionPoints, AccessLevel.AssemblyAndProtected, true);
		CreateInsertionPoint(sectionPoints, AccessLevel.AssemblyOrProtected, true);
		CreateInsertionPoint(sectionPoints, AccessLevel.Public, true);
		// Every missing section point is reset to the position of the default section, so a member
		// of a missing level goes next to an existing section, where AddSectionHeader writes its
		// header.
		if (defaultAccess != AccessLevel.None)
		{
			TextPosition start = sectionPoints[(int)defaultAccess].Position;
			for (int i = 0; i <= 5; i++)
			{
				if (sectionPoints[i].IsMissing)
					sectionPoints[i].Reset(start);
			}
		}
	}
	
	private InsertionPoint GetInsertionPoint(AccessLevel level, bool bySection)
	{
		if (bySection)
			return sectionPoints[(int)level];
		else
			return insertionPoints[(int)level];
	}
	
	/// <summary>
	/// The point that the caller has already moved for its own insertion is skipped so it is not
	/// shifted twice. An array is skipped when it is null, which happens after BeginUpdate(null).
	/// </summary>
	private void ShiftInsertionPoints(InsertionPoint except, int line, int delta)
	{
		if (insertionPoints != null)
		{
			foreach (InsertionPoint point in insertionPoints)
			{
				if (point != except)
					point.ShiftPositions(line, delta);
			}
		}
		if (sectionPoints != null)
		{
			foreach (InsertionPoint point in sectionPoints)
			{
				if (point != except)
					point.ShiftPositions(line, delta);
			}
		}
	}
	
	/// <summary>
	/// Reads the text from column 0 up to the position and returns it as prefix, so the inserted
	/// code can end with it and the line keeps its leading text. A tab counts as a full TabSize
	/// here, not up to the next tab stop, and other characters count as nothing. With a tab size of
	/// 4, "\t  " gives 6.
	/// </summary>
	private void ReadIndent(out int indent, TextPosition position, out string prefix)
	{
		TextRange range = new TextRange(position, position);
		range.StartColumn = 0;
		prefix = model.GetNameOf(range);
		indent = 0;
		if (prefix != null)
		{
			foreach (char c in prefix)
			{
				if (c == '\t')
					indent = indent + EditorOptions.TabSize;
				else if (c == ' ')
					indent = indent + 1;
			}
		}
	}
	
	/// <summary>
	/// Only when the section is missing: the visibility word goes on a line of its own, and the
	/// code is pushed one level deeper. With an indent of 0 and an IndentSize of 2, "x: Integer;"
	/// becomes "private\r\n  x: Integer;". The line count and the returned position each go down
	/// one line, and the position moves IndentSize columns right.
	/// </summary>
	private void AddSectionHeader(ref string code, AccessLevel level, InsertionPoint point, int indent, ref TextPosition target, ref int lines)
	{
		if (point.IsMissing)
		{
			code = string.Concat(AccessLevelName(level), "\r\n", Indent(indent + EditorOptions.IndentSize), code);
			lines = lines + 1;
			target.Line = target.Line + 1;
			target.Column = target.Column + EditorOptions.IndentSize;
		}
	}
	
	/// <summary>
	/// Compares the mapped values, which are buffer lines, with the position's line, so the
	/// position must be in buffer terms. Entries set to -1 are always below a line of 0 or more, so
	/// they are never shifted.
	/// </summary>
	private void ShiftLinesFrom(TextPosition position, int delta)
	{
		for (int i = 0; i < lineMap.Length; i++)
		{
			if (lineMap[i] >= position.Line)
				lineMap[i] = lineMap[i] + delta;
		}
	}
	
	/// <summary>
	/// ShiftMappedLines moves the mapped lines from the position's line (a tree position, in
	/// original-line terms) on; lines already unmapped stay at -1.
	/// </summary>
	private void ShiftMappedLines(TextPosition position, int delta)
	{
		for (int i = position.Line; i < lineMap.Length; i++)
		{
			if (lineMap[i] != -1)
				lineMap[i] = lineMap[i] + delta;
		}
	}
	
	/// <summary>
	/// Finds the source node of a member: the node of a source member, the first node of a member
	/// with several declarations, or the same through a ComWrapper. It returns null for a member
	/// known only from metadata. GoToDefinition then calls model.Attach, and AddMethod and
	/// DeclareIdentifier treat null as "not yet defined".
	/// </summary>
	private SyntaxNode GetDefinitionNode(MetaMember member)
	{
		SourceMember source = member as SourceMember;
		if (source != null)
			return source.Node;
		SourceDeclarations declarations = member as SourceDeclarations;
		if (declarations != null && declarations.Declarations.Count > 0)
			return declarations.GetNode(0);
		ComWrapper wrapper = member as ComWrapper;
		if (wrapper != null && wrapper.Target is SourceDeclarations)
		{
			SourceDeclarations wrapped = (SourceDeclarations)wrapper.Target;
			if (wrapped.Declarations.Count > 0)
				return wrapped.GetNode(0);
		}
		return null;
	}
	
	/// <summary>
	/// Writes the type as it is seen from the node's context. A null type gives "", which AddField
	/// and AddLocalVariable use to place the caret after "name: ".
	/// </summary>
	private string FormatTypeName(SyntaxNode node, MetaType type)
	{
		if (type == null)
			return "";
		ResolveContext context = Resolver.CreateContext(Document, node, false, false);
		return Resolver.TypeToString(context, type);
	}
	
	/// <summary>
	/// Applies CollectNames to each direct child of the parent, passing the line limit on. A null
	/// parent collects nothing.
	/// </summary>
	private void CollectLocals(SyntaxNode parent, int line, List<string> names)
	{
		if (parent != null)
		{
			foreach (SyntaxNode child in parent)
				CollectNames(child, line, names);
		}
	}
	
	/// <summary>
	/// defaultAccess starts at None so that the first container's section points can choose it.
	/// </summary>
	public BufferUtil(IDesignModel host, EditorView cursor)
	{
		defaultAccess = AccessLevel.None;
		model = host;
		view = cursor;
		InitCommands();
	}
	
	/// <summary>
	/// Without a view, the members that read the caret or navigate cannot be used from this
	/// instance.
	/// </summary>
	public BufferUtil(IDesignModel host)
	{
		defaultAccess = AccessLevel.None;
		model = host;
		view = null;
		InitCommands();
	}
	
	/// <summary>
	/// Raises Changed with empty arguments; nothing happens when no handler is attached.
	/// </summary>
	public void OnChanged()
	{
		if (changed != null)
			changed(this, new EventArgs());
	}
	
	/// <summary>
	/// Inside a binary expression, the identifier operand under the caret is resolved. Otherwise
	/// the node of the caret's whole line decides what happens: in a method implementation, go to
	/// its declaration; in a uses clause, go to the interface uses; on a bare implementation
	/// keyword, go to the interface section. Exceptions are swallowed, so the command fails
	/// silently.
	/// </summary>
	public void GoToInterface()
	{
		if (Tree == null)
			return;
		try
		{
			NavigationTarget target = new NavigationTarget();
			TextPosition caret = view.Caret;
			SyntaxNode node = Tree.Find(caret, false);
			BinaryNode binary = node.FindParent(NodeKind.Binary) as BinaryNode;
			if (binary != null)
				FindInterfaceInBinary(binary, node, target);
			else
			{
				node = Tree.FindByLine(caret.Line);
				if (node != null)
				{
					if (node is ClassMemberNode || node.IsInside(NodeKind.MethodImplementation))
						FindMemberDeclaration(node, target);
					else if (node is UsesClauseNode || node.IsInside(NodeKind.UsesClause))
						GoToInterfaceUses(node, target);
					else if (node.GetType() == typeof(SyntaxNode) && node.Token.Kind == TokenId.Implementation)
						GoToInterfaceSection(node, target);
				}
			}
			// An unset target is reported through model.Rename. The text names errors when the
			// tree's highest message severity is 2 or more.
			if (target.Line != -1)
				view.NavigateTo(target);
			else if (Tree.Messages.Count > 0 && (int)Tree.Messages.HighestSeverity() >= 2)
				model.Rename(BranoMex.Prirara.VisualStudio.Properties.Resources.strNoInterfaceWithErrors);
			else
				model.Rename(BranoMex.Prirara.VisualStudio.Properties.Resources.strNoInterface);
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Points the target at the implementation that matches the declaration. The selection runs
	/// from the implementation's first token to the end of its body, or to the end of the member
	/// when it has no body. With a body, the caret goes to column 0 of the line after the body's
	/// first token. The method returns the begin block, or the body, or the member. It returns
	/// null, and leaves the target untouched, when there is no header or no implementation is
	/// found.
	/// </summary>
	public static SyntaxNode FindImplementation(NamedCodeNode declaration, MonoPathProvider resolver, NavigationTarget target)
	{
		if (declaration == null || declaration.Header == null)
			return null;
		ClassMemberNode member = declaration.File.FindImplementation(declaration, resolver);
		if (member == null)
			return null;
		target.HasSelection = true;
		target.Selection.StartLine = member.Token.Line;
		target.Selection.StartColumn = member.Token.Column;
		TextPosition end;
		if (member.Body != null)
		{
			target.Column = 0;
			target.Line = ((SyntaxNode)member.Body).Token.Line + 1;
			end = ((SyntaxNode)member.Body).GetEndPoint();
			target.Selection.EndLine = end.Line;
			target.Selection.EndColumn = end.Column;
			if (member.Body.BeginBlock != null)
				return member.Body.BeginBlock;
			return member.Body;
		}
		target.Column = member.Token.Column;
		target.Line = member.Token.Line;
		end = member.GetEndPoint();
		target.Selection.EndLine = end.Line;
		target.Selection.EndColumn = end.Column;
		return member;
	}
	
	public void GoToImplementation()
	{
		if (Tree == null)
			return;
		try
		{
			NavigationTarget target = new NavigationTarget();
			TextPosition caret = view.Caret;
			SyntaxNode node = Tree.Find(caret, false);
			BinaryNode binary = node.FindParent(NodeKind.Binary) as BinaryNode;
			if (binary != null)
				FindImplementationInBinary(binary, node, target);
			else
			{
				// A node found on an earlier line means the caret is in trailing space, so the
				// node that starts the caret's line is used instead.
				if (node.Token.Line < caret.Line)
					node = Tree.FindByLine(caret.Line);
				if (node != null)
				{
					// When trivia covers the caret, the command stops if the trivia runs past the
					// caret's line. Otherwise it looks again at the trivia's end column on that
					// line.
					if (node is TriviaNode && node.Token.Line < caret.Line)
					{
						if (node.Token.EndLine > caret.Line)
							return;
						node = Tree.Find(new TextPosition(caret.Line, node.Token.EndColumn), false);
					}
					// An annotation on the same line as the next node stands for that node, so the
					// command acts on the annotated code.
					SyntaxNode annotation = node.FindParent(NodeKind.Annotation, true);
					if (annotation != null)
					{
						SyntaxNode next = annotation.NextSibling(true);
						if (annotation.Token.Line == next.Token.Line)
							node = next;
					}
					// Within a class, interface or method declaration, go to the method
					// implementation; in a uses clause, go to the implementation uses; on a bare
					// interface keyword, go to the implementation section.
					if (node.IsInside(NodeKind.ClassDeclaration, NodeKind.InterfaceDeclaration, NodeKind.MethodDeclaration))
						FindMethodImplementation(node, target);
					else if (node is UsesClauseNode || node.IsInside(NodeKind.UsesClause))
						GoToImplementationUses(node, target);
					else if (node.GetType() == typeof(SyntaxNode) && node.Token.Kind == TokenId.Interface)
						GoToImplementationSection(node, target);
				}
			}
			if (target.Line != -1)
				view.NavigateTo(target);
			else if (Tree.Messages.Count > 0 && (int)Tree.Messages.HighestSeverity() >= 2)
				model.Rename(BranoMex.Prirara.VisualStudio.Properties.Resources.strNoImplementationWithErrors);
			else
				model.Rename(BranoMex.Prirara.VisualStudio.Properties.Resources.strNoImplementation);
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// First gathers the abstract methods as MissingMethodItem entries. Then it groups the abstract
	/// accessors into properties by the name after the first four characters, so "GET_Count" and
	/// "SET_Count" both give "Count". A new entry takes the accessor as its getter when the raw
	/// name starts with "GET_", and as its setter otherwise. When there is nothing to implement,
	/// that is reported through model.Rename. Otherwise the members are inserted with override
	/// added.
	/// </summary>
	public void ImplementAbstractMembers(MarkerItem container, MetaType baseType)
	{
		IDEListItemCollection items = new IDEListItemCollection();
		MetaType type = Resolver.FindType(NameUtil.Normalize(((ContainerNode)container).FullName));
		MemberList members = new MemberList();
		Resolver.CollectAbstractMembers(type, members, MemberFilter.Methods, true, true);
		for (int i = 0; i < members.Count; i++)
		{
			ElementKey member = members.GetItem(i);
			items.Add(new MissingMethodItem(baseType, member, Resolver), false);
		}
		members.Clear();
		Resolver.CollectAbstractMembers(type, members, MemberFilter.Accessors, true, true);
		IDEListItemCollection properties = new IDEListItemCollection();
		for (int i = 0; i < members.Count; i++)
		{
			ElementKey accessor = members.GetItem(i);
			string name = ((MetaMember)accessor).RawName.Substring(4);
			MissingPropertyItem property = null;
			// An existing entry is reused only when it has the same name and Accepts the accessor;
			// otherwise the search ends with null.
			for (int j = 0; j < ((CollectionBase)properties).Count; j++)
			{
				property = (MissingPropertyItem)properties[j];
				if (property.Name == name && property.Accepts(accessor))
					break;
				property = null;
			}
			if (property == null)
			{
				property = new MissingPropertyItem();
				properties.Add(property, false);
				property.Name = name;
				if (((MetaMember)accessor).RawName.StartsWith("GET_"))
					property.Getter = accessor;
				else
					property.Setter = accessor;
			}
		}
		items.AddRange(properties, false);
		if (((CollectionBase)items).Count == 0)
		{
			model.Rename("Nothing to implement");
			return;
		}
		InsertMembers(container, baseType, items, true);
	}
	
	/// <summary>
	/// Collects the interface's members as seen from the container, skips the ones the type already
	/// implements, and inserts the rest without override. The type is found by the container's
	/// normalized full name, and its parent type decides which interface members are provided
	/// already.
	/// </summary>
	public void ImplementInterface(MarkerItem container, MetaType interfaceType)
	{
		MetaType type = Resolver.FindType(null, null, Document, NameUtil.Normalize(((ContainerNode)container).FullName));
		MetaType baseType = type.ParentType;
		IDEListItemCollection candidates = new IDEListItemCollection();
		ResolveContext context = Resolver.CreateContext(Document, (SyntaxNode)container, false, false);
		Resolver.CollectInterfaceMembers(context, interfaceType, false, candidates, false);
		IDEListItemCollection missing = new IDEListItemCollection();
		foreach (object entry in (CollectionBase)candidates)
		{
			MemberListItem item = entry as MemberListItem;
			if (item == null)
				continue;
			// Members of an interface that the base type already inherits are skipped, since the
			// base already provides them (a class naming no base has none here).
			if (((CodeListItem)item).DeclaringType.IsInterface && baseType != null && InheritsFrom(baseType, ((CodeListItem)item).DeclaringType))
				continue;
			MemberRef reference = item.Member;
			// The check depends on how the member is cast. The MetaEvent case checks its add
			// method. The var case checks for a var with the upper-cased name. The ElementKey case
			// checks the method itself. The MetaProperty case skips the member when either its
			// read or its write accessor is implemented.
			switch ((int)reference.Kind)
			{
				case 3:
					if (Resolver.IsImplemented(type, ((CodeListItem)item).DeclaringType, (reference.Member as MetaEvent).AddMethod))
						continue;
					break;
				case 4:
					if (type.HasVar(VarFlags.All, CoreModel.Helpers.ToUpperFast(item.Name)))
						continue;
					break;
				case 1:
					if (Resolver.IsImplemented(type, ((CodeListItem)item).DeclaringType, reference.Member as ElementKey))
						continue;
					break;
				case 2:
					ElementKey accessor = (reference.Member as MetaProperty).ReadMethod;
					if (accessor != null && Resolver.IsImplemented(type, ((CodeListItem)item).DeclaringType, accessor))
						continue;
					accessor = (reference.Member as MetaProperty).WriteMethod;
					if (accessor != null && Resolver.IsImplemented(type, ((CodeListItem)item).DeclaringType, accessor))
						continue;
					break;
			}
			missing.Add(item, false);
		}
		if (((CollectionBase)missing).Count == 0)
		{
			model.Rename("Nothing to implement");
			return;
		}
		InsertMembers(container, interfaceType, missing, false);
	}
	
	/// <summary>
	/// Writes generic constraints. Without a where clause, a new indented "where" line is placed
	/// after the ancestor list, or after the type keyword when there is none. For example, with an
	/// IndentSize of 2, ["A", "B"] gives "  where A, B;\r\n", followed by indentation up to the
	/// container's starting column.
	/// </summary>
	public void AddConstraints(MarkerItem container, StringCollection constraints)
	{
		TextPosition insertAt;
		string prefix = "where ";
		GenericParameterList generics = container != null ? ((ContainerNode)container).GenericParameters : null;
		WhereClauseNode whereClause = generics != null ? generics.WhereClause : null;
		if (whereClause != null)
		{
			// With an existing where clause, the text goes in at the clause's first constraint,
			// and each new constraint is joined with ", ".
			insertAt = ((ConstraintNode)whereClause).GetStartPoint();
			prefix = "";
		}
		else if (((ClassDeclarationNode)container).Ancestors != null)
			insertAt = ((SyntaxNode)((ClassDeclarationNode)container).Ancestors).GetEndPoint(false);
		else
			insertAt = ((SyntaxNode)((ClassDeclarationNode)container).TypeKeyword).GetEndPoint(false);
		TextPosition start = ((SyntaxNode)container).GetStartPoint();
		StringBuilder text = new StringBuilder();
		if (prefix != "")
		{
			text.Append(Indent(EditorOptions.IndentSize));
			text.Append(prefix);
		}
		for (int i = 0; i < constraints.Count; i++)
		{
			if (i > 0 || prefix == "")
				text.Append(", ");
			text.Append(constraints[i]);
		}
		if (prefix != "")
		{
			text.Append(";\r\n");
			text.Append(Indent(start.Column));
		}
		model.ReplaceText(text.ToString(), insertAt);
	}
	
	/// <summary>
	/// Matches the class's declarations against its implementations in both directions. It writes
	/// an empty implementation for each declaration that has none, and a declaration for each
	/// implementation that has none. The command stops if the tree has any messages, because
	/// matching on a tree with errors is not reliable. Only classes and records are handled.
	/// </summary>
	public void CompleteClass()
	{
		if (Tree == null)
			return;
		if (Tree.Messages.Count > 0)
		{
			model.Rename(BranoMex.Prirara.VisualStudio.Properties.Resources.strErrors_in_code_model_cant_complete_class);
			return;
		}
		SyntaxNode node = Tree.Find(view.Caret, false);
		if (node == null)
			return;
		ArrayList declarations = new ArrayList();
		ArrayList implementations = new ArrayList();
		ArrayList undeclared = new ArrayList();
		ArrayList unimplemented = new ArrayList();
		ContainerNode container = node.EnclosingContainer();
		// A class declared forward ("class;") is completed in its full declaration.
		if (container is MarkerItem && ((MarkerItem)container).IsForward)
			container = Tree.FindSymbol(container.TypeName);
		if (container == null || !(container.Kind == ContainerKind.Class || container.Kind == ContainerKind.Record))
			return;
		for (int i = 0; i < container.ChildCount; i++)
		{
			SyntaxNode child = container.GetChild(i);
			switch (child.NodeType)
			{
				case NodeKind.MethodDeclaration:
					DeclarationNode method = (DeclarationNode)(child as NamedCodeNode);
					// Abstract, empty and external methods, and abstract and empty operators, need
					// no body, so they are not checked.
					if (!method.HasModifier(TokenId.Abstract) && !method.HasModifier(TokenId.Empty) && !method.HasModifier(TokenId.External))
						declarations.Add(child);
					break;
				case NodeKind.OperatorDeclaration:
					DeclarationNode op = (DeclarationNode)(child as OperatorDeclarationNode);
					if (!op.HasModifier(TokenId.Abstract) && !op.HasModifier(TokenId.Empty))
						declarations.Add(child);
					break;
			}
		}
		// Matching is done on lower-cased "type.member" names, with signatures compared by
		// Matches. Constructors and finalizers match by kind whatever their names. The type is named
		// as its implementations qualify it (Scope.MethodQualifier: a generic class with its parameters, Box<T>).
		string qualified = container is MarkerItem ? ((MarkerItem)container).MethodQualifier : container.TypeName;
		string className = qualified.ToLower();
		Tree.FindMethods(className, implementations);
		bool found;
		string name;
		for (int i = 0; i < declarations.Count; i++)
		{
			found = false;
			switch (((SyntaxNode)declarations[i]).NodeType)
			{
				case NodeKind.OperatorDeclaration:
					OperatorDeclarationNode op = (OperatorDeclarationNode)declarations[i];
					name = string.Concat(className, ".", op.Header.Name.GetString(false).ToLower());
					foreach (ClassMemberNode implementation in implementations)
					{
						if (implementation.Header.Name.GetString(false).ToLower() == name && implementation.Header.Matches(op.Header, Resolver))
						{
							found = true;
							break;
						}
					}
					if (!found)
						unimplemented.Add(op);
					break;
				case NodeKind.MethodDeclaration:
					NamedCodeNode method = (NamedCodeNode)declarations[i];
					// A declaration without a name is matched under the class name alone.
					if (method.Header.Name == null)
						name = className;
					else
						name = string.Concat(className, ".", method.Header.Name.GetString(false).ToLower());
					foreach (ClassMemberNode implementation in implementations)
					{
						if ((implementation.Header.Name.GetString(false).ToLower() == name
							|| (implementation.Header.Kind == MethodKind.Constructor && method.Header.Kind == MethodKind.Constructor)
							|| (implementation.Header.Kind == MethodKind.Finalizer && method.Header.Kind == MethodKind.Finalizer))
							&& implementation.Header.Matches(method.Header, Resolver))
						{
							found = true;
							break;
						}
					}
					if (!found)
						unimplemented.Add(method);
					break;
			}
		}
		MethodHeader header;
		foreach (ClassMemberNode implementation in implementations)
		{
			found = false;
			name = implementation.Header.Name.FullName.ToLower();
			// A constructor or finalizer with its own name has that name swapped for a word
			// without a dot. Every "class.member" string built below contains a dot, so only the
			// kind test can match such an implementation.
			if ((implementation.Header.Kind == MethodKind.Constructor && !name.EndsWith(".create", StringComparison.InvariantCulture))
				|| (implementation.Header.Kind == MethodKind.Finalizer && !name.EndsWith(".finalize", StringComparison.InvariantCulture)))
			{
				switch (implementation.Header.Kind)
				{
					case MethodKind.Constructor:
						name = "constructor";
						break;
					case MethodKind.Finalizer:
						name = "finalizer";
						break;
				}
			}
			for (int i = 0; i < declarations.Count; i++)
			{
				header = null;
				if (declarations[i] is NamedCodeNode)
					header = ((NamedCodeNode)declarations[i]).Header;
				else if (declarations[i] is OperatorDeclarationNode)
					header = ((OperatorDeclarationNode)declarations[i]).Header;
				// A declaration without a name is matched by its signature alone.
				if (header.Name == null)
				{
					if (header.Matches(implementation.Header, Resolver))
					{
						found = true;
						break;
					}
				}
				else if ((string.Concat(className, ".", header.Name.GetString(false).ToLower()) == name
					|| (implementation.Header.Kind == MethodKind.Constructor && header.Kind == MethodKind.Constructor)
					|| (implementation.Header.Kind == MethodKind.Finalizer && header.Kind == MethodKind.Finalizer))
					&& header.Matches(implementation.Header, Resolver))
				{
					found = true;
					break;
				}
			}
			if (!found)
				undeclared.Add(implementation);
		}
		if (undeclared.Count > 0 || unimplemented.Count > 0)
		{
			BeginUpdate(container);
			model.Load();
			// The inner finally runs EndUpdate before the outer catch calls model.Validate. This
			// is the reverse of InsertMembers, where Validate runs first.
			try
			{
				try
				{
					bool caretSet = false;
					TextPosition position;
					for (int i = 0; i < unimplemented.Count; i++)
					{
						StringBuilder code = new StringBuilder("");
						header = null;
						switch (((SyntaxNode)unimplemented[i]).NodeType)
						{
							case NodeKind.MethodDeclaration:
								header = ((NamedCodeNode)unimplemented[i]).Header;
								break;
							case NodeKind.OperatorDeclaration:
								header = ((OperatorDeclarationNode)unimplemented[i]).Header;
								break;
						}
						string owner = qualified;
						// An owner name that is a reserved word gets an "&" in front so it can be
						// written as an identifier.
						if (Keywords.Reserved.ContainsKey(owner.ToLower()))
							owner = "&" + owner;
						if (header.Name != null)
							name = string.Format(header.GetTemplate(), " " + owner + "." + ((SyntaxNode)header.Name).ToSource());
						else
							name = string.Format(header.GetTemplate(), " " + owner);
						model.Rename("Implementing " + name);
						code.Append(name);
						// Only the first implementation gets an empty line between begin and end.
						// InsertMethodImplementation returns that line, and the caret goes there.
						if (i == 0)
							code.Append("\r\nbegin\r\n\r\nend;");
						else
							code.Append("\r\nbegin\r\nend;");
						position = InsertMethodImplementation(code.ToString(), false, false);
						if (i == 0)
						{
							view.Caret = position;
							view.ScrollToCaret();
							caretSet = true;
						}
					}
					// Undeclared implementations are declared from the last to the first, so the
					// first one is inserted last and can take the caret when no implementation has
					// taken it.
					for (int i = undeclared.Count - 1; i >= 0; i--)
					{
						ClassMemberNode implementation = (ClassMemberNode)undeclared[i];
						name = implementation.Header.Name.Name;
						AccessLevel level = AccessLevel.Private;
						// A constructor or finalizer with its own name is declared without a name,
						// in the public section unless it is a class method. Every other
						// implementation is declared private under its own name.
						if ((implementation.Header.Kind == MethodKind.Constructor && !name.EndsWith(".create", StringComparison.InvariantCulture))
							|| (implementation.Header.Kind == MethodKind.Finalizer && !name.EndsWith(".finalize", StringComparison.InvariantCulture)))
						{
							switch (implementation.Header.Kind)
							{
								case MethodKind.Constructor:
									name = "";
									break;
								case MethodKind.Finalizer:
									name = "";
									break;
							}
							if (!implementation.Header.IsClassMethod)
								level = AccessLevel.Public;
						}
						else
							name = " " + name;
						string declaration = string.Format(implementation.Header.GetTemplate(), name);
						model.Rename(string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strDeclaring_0, declaration));
						position = InsertMethodDeclaration(declaration, true, level, false);
						if (i == 0 && !caretSet)
						{
							view.Caret = position;
							view.ScrollToCaret();
						}
					}
					model.Save();
				}
				finally
				{
					EndUpdate(false);
				}
			}
			catch
			{
				model.Validate();
				throw;
			}
		}
	}
	
	/// <summary>
	/// With tabs on, the width is filled with as many whole tabs as fit and then spaces; a width of
	/// 10 with a tab size of 4 gives "\t\t  ". Otherwise it is all spaces, and a width of 0 or less
	/// gives "".
	/// </summary>
	public static string Indent(int width)
	{
		if (EditorOptions.InsertTabs)
		{
			StringBuilder text = new StringBuilder();
			int column = 0;
			int tabSize = EditorOptions.TabSize;
			while (column + tabSize <= width)
			{
				text.Append('\t');
				column += tabSize;
			}
			while (column < width)
			{
				text.Append(' ');
				column++;
			}
			return text.ToString();
		}
		else
			return "".PadLeft(width, ' ');
	}
	
	/// <summary>
	/// Widens the range to whole lines. A selection that ends at column 0 of a later line leaves
	/// out that last line. Each line gets "//" after its leading whitespace, so "  x" becomes "
	/// //x". The caller sees the widened range through ref.
	/// </summary>
	public void CommentLines(ref TextRange range)
	{
		range.StartColumn = 0;
		if (range.EndColumn == 0 && range.EndLine != range.StartLine)
			range.EndLine = range.EndLine - 1;
		range.EndColumn = model.GetIndex(range.EndLine);
		string text = model.GetNameOf(range);
		string[] lines = SplitLines(text);
		StringBuilder result = new StringBuilder("");
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
				result.Append("\r\n");
			string content = lines[i].TrimStart(new char[]{' ', '\t'});
			string indent = lines[i].Substring(0, lines[i].Length - content.Length);
			result.AppendFormat("{0}//{1}", indent, content);
		}
		text = result.ToString();
		model.ReplaceText(text, range);
	}
	
	public void UncommentLines(ref TextRange range)
	{
		range.StartColumn = 0;
		if (range.EndColumn == 0 && range.EndLine != range.StartLine)
			range.EndLine = range.EndLine - 1;
		range.EndColumn = model.GetIndex(range.EndLine);
		string text = model.GetNameOf(range);
		string[] lines = SplitLines(text);
		StringBuilder result = new StringBuilder("");
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
				result.Append("\r\n");
			// Removes the first "//" wherever it stands on the line, so a line that has only a
			// trailing comment loses that comment's marker.
			int index = lines[i].IndexOf("//");
			if (index > -1)
				lines[i] = lines[i].Remove(index, 2);
			result.Append(lines[i]);
		}
		text = result.ToString();
		model.ReplaceText(text, range);
	}
	
	/// <summary>
	/// Starts from the token's own text. Trivia gives way to its previous sibling. Within a type
	/// reference or a qualified name, the child directly under that parent is passed to
	/// Resolver.GetHelpKeyword, and if that fails the token text stays. Otherwise the keyword is
	/// built from the token's category: keyword, directive kind, string or comment. context is
	/// always "".
	/// </summary>
	public void GetHelpKeyword(TextPosition position, out string keyword, out string context)
	{
		keyword = "";
		context = "";
		if (Tree == null)
			return;
		SyntaxNode node = Tree.NodeAt(position.Line, position.Column);
		if (node != null)
		{
			if (node is TriviaNode)
				node = node.PrevSibling(false);
			keyword = node.Token.Text;
			SyntaxNode parent = node.FindParent(NodeKind.TypeReference);
			if (parent != null)
			{
				// Climbs to the direct child of the type reference so the resolver sees the whole
				// name part, not one piece of it.
				while (node.Parent != parent)
					node = node.Parent;
				try
				{
					keyword = Resolver.GetHelpKeyword(Document, node);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				parent = node.FindParent(NodeKind.QualifiedName);
				if (parent != null)
				{
					while (node.Parent != parent)
						node = node.Parent;
					try
					{
						keyword = Resolver.GetHelpKeyword(Document, node);
					}
					catch (Exception)
					{
					}
				}
				else if (node.Token.Type == TokenWrapper.TokenType.Keyword)
					keyword = "prirara.keyword." + keyword;
				else if (node is TokenNode)
					keyword = "prirara.directive." + ((TokenNode)node).Kind.ToString().ToLower();
				else if (node is StringLiteralNode)
					keyword = "prirara.string";
				else if (node is CommentNode)
					keyword = "prirara.comment";
			}
		}
	}
	
	/// <summary>
	/// oldName must already be lower case, since it is compared with lower-cased names; RenameClass
	/// lowers it. For each class declaration named oldName, or qualified by it, the range of that
	/// name or qualifier is recorded under the key "c:" + oldName. The name ranges in that class's
	/// method implementations are recorded under the same key.
	/// </summary>
	public void CollectRenameRanges(TypeSection section, string oldName, string newName)
	{
		if (section != null)
		{
			TextPosition start, end;
			foreach (SyntaxNode node in (SyntaxNode)section)
			{
				if (node.NodeType != NodeKind.ClassDeclaration)
					continue;
				MarkerItem declaration = (MarkerItem)node;
				ContainerNode container = (ContainerNode)declaration;
				string key = "c:" + oldName;
				if (container.BaseName.ToLower() == oldName || (container.IsQualified && ((SyntaxNode)container.Qualifier.Qualifier).Text.ToLower() == oldName))
				{
					if (!container.IsQualified)
						renameRanges.Add(key, new KeyedRange(((SyntaxNode)container.NameNode).GetStartPoint(), ((SyntaxNode)container.NameNode).GetEndPoint(true)));
					else
						renameRanges.Add(key, new KeyedRange(((SyntaxNode)container.Qualifier.Qualifier).GetStartPoint(), ((SyntaxNode)container.Qualifier.Qualifier).GetEndPoint(true)));
					ArrayList methods = new ArrayList();
					// A class declared forward ("class;") is declared again with its members: its methods are collected there, once.
					if (!declaration.IsForward)
						node.File.FindMethods(declaration.MethodQualifier.ToLower(), methods);
					foreach (ClassMemberNode method in methods)
					{
						// A constructor or finalizer not named "create" or "finalize" is renamed
						// over the tail of its header name (a generic class's up to its parameters, Box of Box<T>).
						// For a qualified container, the start is moved back by the container name's length.
						if ((method.Header.Kind == MethodKind.Constructor && !method.Header.Name.FullName.EndsWith(".create", StringComparison.InvariantCulture))
							|| (method.Header.Kind == MethodKind.Finalizer && !method.Header.Name.FullName.EndsWith(".finalize", StringComparison.InvariantCulture)))
						{
							end = declaration.IsGeneric ? method.Header.Name.GetNameEndPoint(true) : ((SyntaxNode)method.Header.Name).GetEndPoint(true);
							if (container.IsQualified)
							{
								start = end;
								start.Column = start.Column - container.Name.Length;
							}
							else
								start = ((SyntaxNode)method.Header.Name).GetStartPoint();
						}
						else if (container.IsQualified)
						{
							start = ((SyntaxNode)method.Header.Name).GetStartPoint();
							end = method.Header.Name.GetNameEndPoint(true);
							end.Column = end.Column - container.Name.Length + 1;
						}
						else
						{
							start = ((SyntaxNode)method.Header.Name).GetStartPoint();
							end = method.Header.Name.GetNameEndPoint(true);
						}
						renameRanges.Add(key, new KeyedRange(start, end));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Calls to this method are compiled only when the DebugUpdater symbol is defined. Each entry
	/// is formatted as "tree -&gt; buffer", for example "3 -&gt; 5".
	/// </summary>
	[System.Diagnostics.Conditional("DebugUpdater")]
	public void DumpLineMap()
	{
		string[] lines = new string[lineMap.Length];
		for (int i = 0; i < lineMap.Length; i++)
			lines[i] = string.Format("{0} -> {1}", i, lineMap[i]);
	}
	
	/// <summary>
	/// Resolves the member at the caret and jumps to its source. A declaration name inside a method
	/// declaration leads to the method's implementation body, and one inside a method
	/// implementation leads to its begin block. The navigation history is pushed before the jump. A
	/// member without source goes to model.Attach. Any exception is reported with its message.
	/// </summary>
	public void GoToDefinition()
	{
		try
		{
			TextPosition caret = view.Caret;
			SyntaxNode node = Tree.NodeAt(caret.Line, caret.Column);
			SyntaxNode definition = null;
			MetaMember member = Resolver.ResolveMember(Document, node);
			if (member == null)
				return;
			definition = GetDefinitionNode(member);
			if (definition != null)
			{
				NavigationTarget target = new NavigationTarget();
				if (definition.NodeType == NodeKind.DeclarationName)
				{
					SyntaxNode declaration = definition.FindParent(NodeKind.MethodDeclaration);
					if (declaration != null)
					{
						// The target built here only carries FindImplementation's selection; the
						// jump uses the returned node.
						SyntaxNode implementation = FindImplementation((NamedCodeNode)declaration, Resolver, target);
						if (implementation != null)
							definition = implementation;
					}
					else
					{
						ClassMemberNode method = definition.FindParent(NodeKind.MethodImplementation) as ClassMemberNode;
						if (method != null)
						{
							if (method.Body.BeginBlock != null)
								definition = method.Body.BeginBlock;
							else
								definition = method.Body;
						}
					}
				}
				view.PushNavigation();
				view.NavigateTo(definition);
			}
			else
				model.Attach(member);
		}
		catch (Exception e)
		{
			model.Rename(string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strCant_go_to_definition, e.Message));
		}
	}
	
	/// <summary>
	/// A typed member gives its member type, and a type gives itself. A type defined in source is
	/// opened at its node, and any other type goes to model.Attach. When nothing resolves, nothing
	/// happens.
	/// </summary>
	public void GoToTypeDefinition()
	{
		try
		{
			TextPosition caret = view.Caret;
			SyntaxNode node = Tree.NodeAt(caret.Line, caret.Column);
			MetaMember member = Resolver.ResolveMember(Document, node);
			MetaType type = null;
			if (member is MetaTypedMember)
				type = ((MetaTypedMember)member).MemberType;
			else if (member is MetaType)
				type = (MetaType)member;
			if (type != null)
			{
				if (type is SourceTypeInfo)
				{
					SourceTypeInfo source = (SourceTypeInfo)type;
					view.PushNavigation();
					view.NavigateTo((SyntaxNode)source.Node);
				}
				else
					model.Attach(type);
			}
		}
		catch (Exception e)
		{
			model.Rename(string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strCant_go_to_type_definition, e.Message));
		}
	}
	
	/// <summary>
	/// Builds a one-line summary of the member at the position, followed by its documentation after
	/// a CRLF when there is any. For example, a method gives "T.M(a: Integer; var b: string):
	/// Boolean", with parentheses only when it has parameters. The return type is instantiated
	/// against the declaring type.
	/// </summary>
	public string GetQuickInfo(TextPosition position)
	{
		StringBuilder text;
		SyntaxNode node = Tree.NodeAt(position.Line, position.Column);
		MetaMember member = Resolver.ResolveMember(Document, node);
		string summary = "";
		string documentation = "";
		MetaType type;
		if (member is MetaEvent)
		{
			MetaEvent evt = (MetaEvent)member;
			summary = string.Format("{0}.{1} : {2}", NameUtil.DisplayName(((MetaTypedMember)evt).DeclaringType), ((MetaMember)evt).Name, NameUtil.DisplayName(((MetaTypedMember)evt).MemberType));
			documentation = MonoPathProvider.GetDocumentation(evt);
		}
		else if (member is ElementKey)
		{
			ElementKey method = (ElementKey)member;
			text = new StringBuilder();
			text.AppendFormat("{0}.{1}", NameUtil.DisplayName(((MetaTypedMember)method).DeclaringType), ((MetaMember)method).Name);
			if (((MetaParameterized)method).ParameterCount > 0)
			{
				text.Append('(');
				AppendParameters(method, ((MetaTypedMember)method).DeclaringType, text);
				text.Append(')');
			}
			type = ((MetaParameterized)method).ReturnValue.DataType;
			if (type != null)
			{
				text.Append(": ");
				text.Append(NameUtil.DisplayName(((TypeFormatter)Resolver).Instantiate(((MetaTypedMember)method).DeclaringType, type)));
			}
			summary = text.ToString();
			documentation = MonoPathProvider.GetDocumentation(method);
		}
		else if (member is MetaProperty)
		{
			MetaProperty property = (MetaProperty)member;
			text = new StringBuilder();
			text.AppendFormat("{0}.{1}", NameUtil.DisplayName(((MetaTypedMember)property).DeclaringType), ((MetaMember)property).Name);
			// Indexed properties show their parameters in brackets, and " read" and " write"
			// follow when the accessors exist.
			if (((MetaParameterized)property).ParameterCount > 0)
			{
				text.Append('[');
				AppendParameters(property, ((MetaTypedMember)property).DeclaringType, text);
				text.Append(']');
			}
			type = ((MetaParameterized)property).ReturnValue.DataType;
			if (type != null)
			{
				text.Append(": ");
				text.Append(NameUtil.DisplayName(((TypeFormatter)Resolver).Instantiate(((MetaTypedMember)property).DeclaringType, type)));
			}
			if (property.ReadMethod != null)
				text.Append(" read");
			if (property.WriteMethod != null)
				text.Append(" write");
			summary = text.ToString();
			documentation = MonoPathProvider.GetDocumentation(property);
		}
		else if (member is MetaField)
		{
			MetaField field = (MetaField)member;
			// A field without a declaring type is shown with the local-variable resource text.
			if (((MetaTypedMember)field).DeclaringType != null)
				summary = string.Format("{0}.{1} : {2}", NameUtil.DisplayName(((MetaTypedMember)field).DeclaringType), ((MetaMember)field).Name, NameUtil.DisplayName(((MetaTypedMember)field).MemberType));
			else
				summary = string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strlocal_variable_1__2, NameUtil.DisplayName(((MetaTypedMember)field).DeclaringType), ((MetaMember)field).Name, NameUtil.DisplayName(((MetaTypedMember)field).MemberType));
			documentation = MonoPathProvider.GetDocumentation(field);
		}
		else if (member is MetaParameter)
		{
			MetaParameter parameter = (MetaParameter)member;
			text = new StringBuilder(BranoMex.Prirara.VisualStudio.Properties.Resources.strParameter);
			AppendParameter(parameter, text);
			summary = text.ToString();
		}
		else if (member is MetaType)
		{
			// A type is shown as "Name = public class (Parent,I1)". A nested type gets its access
			// word from NestedAccess, and the list holds the parent type first, then the
			// interfaces.
			type = (MetaType)member;
			text = new StringBuilder();
			text.Append(NameUtil.DisplayName(type));
			text.Append(" = ");
			if (type.NestedIn != null)
			{
				switch ((int)type.NestedAccess)
				{
					case 2:
						text.Append("assembly");
						break;
					case 1:
						text.Append("assembly and protected");
						break;
					case 4:
						text.Append("assembly or protected");
						break;
					case 0:
						text.Append("private");
						break;
					case 3:
						text.Append("protected");
						break;
					case 5:
						text.Append("public");
						break;
				}
			}
			else if (type.IsPublic)
				text.Append("public");
			text.Append(" class ");
			List<MetaType> ancestors = new List<MetaType>();
			MetaType parent = type.ParentType;
			if (parent != null)
				ancestors.Add(parent);
			MetaType[] interfaces = type.Interfaces;
			if (interfaces != null)
				ancestors.AddRange(interfaces);
			if (ancestors.Count > 0)
			{
				text.Append('(');
				for (int i = 0; i < ancestors.Count; i++)
				{
					if (i > 0)
						text.Append(',');
					text.Append(NameUtil.DisplayName(ancestors[i]));
				}
				text.Append(')');
			}
			summary = text.ToString();
			documentation = MonoPathProvider.GetDocumentation(type);
		}
		if (documentation == "")
			return summary;
		else
			return string.Format("{0}\r\n{1}", summary, documentation);
	}
	
	/// <summary>
	/// Always advances at least one column, to the next multiple of TabSize. With 4: 0 gives 4, 3
	/// gives 4, and 4 gives 8. TabSize must be positive.
	/// </summary>
	public void NextTabStop(ref int column)
	{
		int tabSize = EditorOptions.TabSize;
		column = column + 1;
		while (column % tabSize != 0)
			column = column + 1;
	}
	
	/// <summary>
	/// Measures only the leading spaces and tabs, with tabs going to the next tab stop. With a tab
	/// size of 4, "  \tx" gives 4.
	/// </summary>
	public int GetIndentation(int line)
	{
		int indent = 0;
		string text = model.GetNameAt(line);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == ' ')
				indent++;
			else if (text[i] == '\t')
				NextTabStop(ref indent);
			else
				break;
		}
		return indent;
	}
	
	public int GetPreviousIndentation(int line)
	{
		string text = model.GetNameAt(line);
		while (text.Trim() == "" && line > 0)
		{
			line--;
			text = model.GetNameAt(line);
		}
		if (text.Trim() == "")
			return 0;
		return GetIndentation(line);
	}
	
	/// <summary>
	/// Runs after a line break, with the caret on the new line. It scans back from the caret over
	/// whitespace, comments and line breaks to the last meaningful token, and that token picks the
	/// action. Hidden removes one level of indent, Warning adds one, and Info keeps the previous
	/// indentation. Error and Fatal come from a matched command and place the caret at the end of
	/// the target line. Any exception calls model.Validate and is then swallowed.
	/// </summary>
	public void HandleNewLine(bool expandBlocks, bool onlyCommands)
	{
		model.Load();
		try
		{
			TextPosition caret = view.Caret;
			int line = caret.Line;
			int column = caret.Column;
			int indent = GetPreviousIndentation(caret.Line - 1);
			int targetLine = line;
			bool insertLine = false;
			LineTokenizer tokenizer = LineTokenizer.Instances[model.Title];
			ParseContext token = tokenizer.Lines.TokenAt(caret.Line, caret.Column);
			Severity action = Severity.Info;
			bool handled = true;
			TextPosition scan = caret;
			TextRange range;
			while (true)
			{
				int matchLine;
				TokenId keyword;
				if (token.Token.Kind == TokenId.NewLine)
				{
					ParseContext next = tokenizer.Lines.TokenAt(scan.Line, scan.Column + 1);
					bool closesBlock;
					// A break followed on the same line by a keyword that closes a block, such as
					// end or until, removes one level of indent from the new line.
					if (next != null && next.Token.Line == scan.Line && next.Token.Type == TokenWrapper.TokenType.Keyword)
					{
						keyword = next.Token.Kind;
						closesBlock = keyword == TokenId.End || keyword == TokenId.Until || keyword == TokenId.Try || keyword == TokenId.Record || keyword == TokenId.Require || keyword == TokenId.Except;
					}
					else
						closesBlock = false;
					if (closesBlock)
					{
						action = Severity.Hidden;
						break;
					}
				}
				// A doc comment on the line just above continues with "///" on the new line.
				if (token.Token.Kind == TokenId.DocComment && line - 1 == token.Token.Line)
				{
					action = Severity.Info;
					break;
				}
				// With onlyCommands set, a line that matches no command is left alone.
				BufferCommand command = commands.Match(this, scan, token, out matchLine);
				if (command == null && onlyCommands)
				{
					model.Save();
					return;
				}
				if (expandBlocks && command != null)
				{
					// A matched command works from the indentation of the line where its opening
					// token was found, not the line above the caret.
					indent = GetPreviousIndentation(matchLine);
					command.Execute(this, caret, ref targetLine, ref action, ref indent, ref handled, ref insertLine);
					break;
				}
				keyword = token.Token.Kind;
				// Section keywords add indent when they sit at or right of the current
				// indentation. The visibility test relies on the token ids from Private to
				// Published being numbered in sequence.
				if (keyword == TokenId.Var || keyword == TokenId.Type || keyword == TokenId.Uses || (keyword >= TokenId.Private && keyword <= TokenId.Published) || keyword == TokenId.Method)
				{
					if (token.Token.Column + 1 >= indent)
						action = Severity.Warning;
					break;
				}
				TokenWrapper.TokenType kind = token.Token.Type;
				if (!(kind == TokenWrapper.TokenType.Whitespace || kind == TokenWrapper.TokenType.Comment || token.Token.Kind == TokenId.NewLine))
					break;
				scan.Line = token.Token.Line;
				scan.Column = token.Token.Column;
				// A negative column means the scan reached the start of a line, so it continues
				// from the last token of the previous line; it stops at the start of the document.
				if (scan.Column < 0)
				{
					if (scan.Line > 0)
						token = tokenizer.Lines.GetLine(scan.Line - 1).LastToken;
					else
						break;
				}
				else
				{
					if (scan.Column == 0 && scan.Line == 0)
						break;
					token = tokenizer.Lines.TokenAt(scan.Line, scan.Column);
				}
			}
			range = new TextRange();
			if (action == Severity.Error)
			{
				if (insertLine)
				{
					range.StartLine = line;
					range.StartColumn = 0;
					range.EndLine = line + 1;
					range.EndColumn = 0;
					model.Add(range);
				}
				view.Caret = new TextPosition(targetLine, model.GetNameAt(targetLine).Length);
			}
			else if (action == Severity.Fatal)
			{
				if (insertLine)
				{
					range.StartLine = targetLine;
					range.StartColumn = 0;
					range.EndLine = targetLine + 1;
					range.EndColumn = 0;
					model.Add(range);
				}
				view.Caret = new TextPosition(targetLine, model.GetNameAt(targetLine).Length - 1);
			}
			else
			{
				string text;
				if (EditorOptions.IndentStyle != LoadState.Smart)
					indent = 0;
				else
				{
					text = model.GetNameAt(targetLine);
					if (text.Trim() != "")
					{
						// On a line that already has text, a caret past column 1 gets no added
						// indent, and a caret at the start copies the line above.
						if (column > 1)
							indent = 0;
						else
							indent = GetIndentation(targetLine - 1);
					}
					else
					{
						if (action == Severity.Warning)
							indent += EditorOptions.IndentSize;
						else if (action == Severity.Hidden)
							indent -= EditorOptions.IndentSize;
						if (indent < 0)
							indent = 0;
					}
				}
				// When onlyCommands is set, the line is added below the caret's line. Adding a
				// line above the target moves the target up one line when the two differ.
				if (insertLine)
				{
					if (onlyCommands)
						line++;
					range.StartLine = line;
					range.StartColumn = 0;
					range.EndLine = line + 1;
					range.EndColumn = 0;
					model.Add(range);
					if (targetLine != line)
						targetLine--;
				}
				if (indent > 0)
				{
					text = "";
					string current = model.GetNameAt(targetLine);
					bool inDocComment = token != null && token.Token.Kind == TokenId.DocComment;
					// Indentation is written only on a blank line or in a doc comment, and the
					// "///" adds 3 columns for the caret.
					if (current.Trim() == "" || inDocComment)
						text = Indent(indent);
					if (inDocComment)
					{
						text += "///";
						indent += 3;
					}
					if (text != "")
					{
						range.StartLine = targetLine;
						range.StartColumn = 0;
						range.EndLine = targetLine;
						range.EndColumn = 0;
						model.ReplaceText(text, range);
					}
				}
				if (EditorOptions.IndentStyle == LoadState.Smart)
				{
					text = model.GetNameAt(targetLine);
					// The caret is placed by visual column, so tabs written by Indent are stepped
					// over correctly.
					view.Caret = new TextPosition(targetLine, ColumnToIndex(text, indent));
				}
			}
			model.Save();
		}
		catch (Exception)
		{
			model.Validate();
		}
	}
	
	/// <summary>
	/// Moves the caret to the column where the next word starts on the nearest non-blank line
	/// above. The walk goes through the rest of the current word, then the whitespace, and stops at
	/// the next word. For example, with "x   := 1" above and the caret at column 1, the caret goes
	/// to column 4. If there is no such word, the caret goes to the next tab stop.
	/// </summary>
	public void HandleTab()
	{
		TextPosition position = view.Caret;
		ExpandTabs(ref position);
		int line = position.Line;
		string previous = null;
		while (line > 0)
		{
			line--;
			previous = model.GetNameAt(line);
			if (previous.Trim().Length != 0)
				break;
		}
		int column = position.Column;
		previous = TextFromColumn(previous ?? "", position.Column).TrimEnd(new char[]{' ', '\t'});
		string current;
		string rest;
		if (previous == "")
			NextTabStop(ref column);
		else
		{
			bool sawSpace = false;
			for (int i = 0; i < previous.Length; i++)
			{
				if (previous[i] == ' ')
				{
					sawSpace = true;
					column++;
				}
				else if (previous[i] == '\t')
				{
					sawSpace = true;
					NextTabStop(ref column);
				}
				else
				{
					if (sawSpace)
						break;
					column++;
				}
			}
			if (!sawSpace)
			{
				column = position.Column;
				NextTabStop(ref column);
			}
		}
		current = model.GetNameAt(position.Line);
		rest = TextFromColumn(current, position.Column);
		// When text follows the caret, the alignment is dropped: that text is moved to the next
		// tab stop with IndentTo, and the caret goes there.
		if (rest != "")
		{
			column = position.Column;
			NextTabStop(ref column);
			model.IndentTo(new TextPosition(position.Line, current.Length - rest.Length), column);
			current = model.GetNameAt(position.Line);
		}
		view.Caret = new TextPosition(position.Line, ColumnToIndex(current, column));
	}
	
	/// <summary>
	/// Writes "class var name: type;" when the caret is in a class method, and "name: type;"
	/// otherwise, at the end of the private members. With an empty type, the caret goes after
	/// "name: "; for "fCount" that is 8 columns in.
	/// </summary>
	public void AddField(SyntaxNode node, MarkerItem container, string name, string typeName)
	{
		ClassMemberNode member = node.EnclosingMember();
		string code;
		if (member != null && member.Header != null && member.Header.IsClassMethod)
			code = string.Format("class var {0}: {1};", name, typeName);
		else
			code = string.Format("{0}: {1};", name, typeName);
		BeginUpdate(container);
		try
		{
			TextPosition position = InsertField(code, true, AccessLevel.Private, false);
			if (typeName == "")
				position.Column = position.Column + (name.Length + 2);
			view.Caret = position;
			view.ScrollToCaret();
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	/// <summary>
	/// The batch starts without a container, so no insertion points are built and only lineMap is
	/// tracked.
	/// </summary>
	public void AddLocalVariable(ClassMemberNode member, string name, string typeName)
	{
		string code = string.Format("{0}: {1};", name, typeName);
		BeginUpdate(null);
		try
		{
			TextPosition position = InsertLocalVariable(member, code);
			if (typeName == "")
				position.Column = position.Column + (name.Length + 2);
			view.Caret = position;
			view.ScrollToCaret();
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	/// <summary>
	/// Declares a private method for an identifier at the caret that has no source definition;
	/// errors while resolving count as no definition. The identifier must be the first child of its
	/// parent and must stand in a block, statement or expression. A call's arguments become
	/// parameters: simple names are used as they are, other arguments become UnknownN, and each
	/// type is resolved. For example, "DoIt(a, b + 1)" might give "method DoIt(a: Integer;
	/// Unknown0: Integer);".
	/// </summary>
	public void AddMethod()
	{
		string name;
		SyntaxNode node = Tree.Find(view.Caret, false);
		SyntaxNode target = !(node is TriviaNode) ? node : node.Parent;
		SyntaxNode definition = null;
		ContainerNode container;
		try
		{
			MetaMember member = Resolver.ResolveMember(Document, target);
			definition = GetDefinitionNode(member);
		}
		catch
		{
		}
		if (definition != null)
			return;
		if (node != null && node.Parent.FirstChild() == node && (node is MemberAccessNode || node.Token.IsIdentifier))
			name = node.Text;
		else
			return;
		container = node.EnclosingContainer();
		if (container != null)
		{
			string parameters = "";
			if (node.Parent.NodeType == NodeKind._LocalName)
			{
				ArgumentListNode arguments = node.NextSibling(true) as ArgumentListNode;
				if (arguments != null && arguments.Arguments != null && arguments.Arguments.Count > 0)
				{
					int unknown = 0;
					StringBuilder list = new StringBuilder();
					foreach (Argument argument in arguments.Arguments)
					{
						if (list.Length > 0)
							list.Append("; ");
						if (argument.IsVar)
							list.Append("var ");
						else if (argument.IsOut)
							list.Append("out ");
						ExpressionNode value = argument.Value;
						if (value != null && value.ChildCount == 1 && value.GetChild(0).NodeType == NodeKind._LocalName && value.GetChild(0).ChildCount == 1)
							list.Append(value.ToString());
						else
						{
							list.AppendFormat("Unknown{0}", unknown);
							unknown++;
						}
						list.Append(": ");
						ResolveContext context = Resolver.CreateContext(Document, node, false, false);
						MetaType type = Resolver.ResolveType(context, value, (MetaType)null);
						list.Append(FormatTypeName(container, type));
					}
					list.Insert(0, '(');
					list.Append(')');
					parameters = list.ToString();
				}
			}
			if (!node.IsInside(NodeKind.Block, NodeKind._Statement, NodeKind.StatementList, NodeKind.Expression))
				return;
			view.PushNavigation();
			ClassMemberNode caller = node.EnclosingMember();
			StringBuilder declaration = new StringBuilder();
			// A call made from a class method gets a class method, so the new method can be
			// reached from there.
			if (caller != null && caller.Header != null && caller.Header.IsClassMethod)
				declaration.Append("class ");
			declaration.AppendFormat("method {0}{1};", name, parameters);
			model.Load();
			try
			{
				BeginUpdate(container);
				try
				{
					TextPosition position = InsertMethodDeclaration(declaration.ToString(), false, AccessLevel.Private, false);
					view.Caret = position;
					view.ScrollToCaret();
				}
				finally
				{
					EndUpdate(false);
				}
				model.Save();
			}
			catch
			{
				model.Validate();
				throw;
			}
		}
	}
	
	/// <summary>
	/// Writes a public "property name: type;", with "class " in front when the caret is in a class
	/// method. The caret goes just before the final semicolon, which is where the type goes when it
	/// was empty.
	/// </summary>
	public void AddProperty(SyntaxNode node, MarkerItem container, string name, string typeName)
	{
		ClassMemberNode member = node.EnclosingMember();
		string code;
		if (member != null && member.Header != null && member.Header.IsClassMethod)
			code = string.Format("class property {0}: {1};", name, typeName);
		else
			code = string.Format("property {0}: {1};", name, typeName);
		BeginUpdate(container);
		try
		{
			TextPosition position = InsertProperty(code, true, AccessLevel.Public, false);
			position.Column = position.Column + (code.Length - 1);
			view.Caret = position;
			view.ScrollToCaret();
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	/// <summary>
	/// A string literal at the caret is turned into a constant. Otherwise an undefined identifier
	/// is declared according to its name. A name starting with "f" becomes a field, a name starting
	/// with an upper-case letter becomes a property, and any other name becomes a local variable in
	/// the enclosing implementation. For example, "fCount := 0" gives the field "fCount", with the
	/// type the resolver gives for 0.
	/// </summary>
	public void DeclareIdentifier()
	{
		string name;
		SyntaxNode node = Tree.Find(view.Caret, false);
		SyntaxNode target, definition;
		MetaType type;
		SyntaxNode sibling;
		MarkerItem container;
		if (node.NodeType == NodeKind.StringLiteral)
		{
			container = (MarkerItem)node.EnclosingContainer();
			if (container != null)
			{
				view.PushNavigation();
				ExtractConstant((StringLiteralNode)node, container);
			}
			return;
		}
		target = !(node is TriviaNode) ? node : node.Parent;
		definition = null;
		try
		{
			MetaMember member = Resolver.ResolveMember(Document, target);
			definition = GetDefinitionNode(member);
		}
		catch
		{
		}
		if (definition != null)
			return;
		if (node != null && node.Parent.FirstChild() == node && (node is MemberAccessNode || node.Token.IsIdentifier))
			name = node.Text;
		else
			return;
		if (!node.IsInside(NodeKind.Block, NodeKind.Statement, NodeKind.StatementList, NodeKind.Expression))
			return;
		type = null;
		// The type comes from the right-hand side of an assignment: the sibling after the assign
		// token, resolved in the global scope. When it fails, the type stays null and is written
		// as "".
		sibling = node.FindParent(NodeKind.Assignment);
		if (sibling != null)
		{
			sibling = sibling.NextSibling(true);
			if (sibling != null && sibling.Token.Kind == TokenId.Assign)
			{
				sibling = sibling.NextSibling(true);
				if (sibling is ExpressionNode)
				{
					ResolveContext context = null;
					try
					{
						context = Resolver.CreateContext(Document, sibling, false, false);
						context.Scope = context.GlobalScope;
						type = Resolver.ResolveType(context, (ExpressionNode)sibling, (MetaType)null);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		view.PushNavigation();
		if (name.StartsWith("f"))
		{
			container = (MarkerItem)node.EnclosingContainer();
			if (container != null)
				AddField(node, container, name, FormatTypeName(container, type));
		}
		else if (char.IsUpper(name[0]))
		{
			container = (MarkerItem)node.EnclosingContainer();
			if (container != null)
				AddProperty(node, container, name, FormatTypeName(container, type));
		}
		else
		{
			ClassMemberNode member = node.FindParent(NodeKind.MethodImplementation) as ClassMemberNode;
			if (member != null)
				AddLocalVariable(member, name, FormatTypeName(member, type));
		}
	}
	
	/// <summary>
	/// Replaces a string literal with a new private constant. Printable characters go inside
	/// quotes, with any quote doubled, and control characters are written outside the quotes as
	/// #code. The name is "f" followed by the letters, digits and underscores of the value. So
	/// "It's" followed by CR LF gives "const fIts = 'It''s'#13#10;". The literal is replaced before
	/// the constant is inserted, and both edits happen in one batch.
	/// </summary>
	public void ExtractConstant(StringLiteralNode node, MarkerItem container)
	{
		StringBuilder literal = new StringBuilder();
		bool quoted = false;
		string value = node.GetValue();
		StringBuilder name = new StringBuilder("f");
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] < ' ')
			{
				if (quoted)
				{
					quoted = false;
					literal.Append('\'');
				}
				literal.AppendFormat("#{0}", (short)value[i]);
			}
			else
			{
				if (!quoted)
				{
					quoted = true;
					literal.Append('\'');
				}
				if (value[i] == '\'')
					literal.Append('\'');
				literal.Append(value[i]);
				if (char.IsLetterOrDigit(value[i]) || value[i] == '_')
					name.Append(value[i]);
			}
		}
		if (quoted)
			literal.Append('\'');
		literal.Insert(0, "const " + name.ToString() + " = ");
		literal.Append(';');
		BeginUpdate(container);
		try
		{
			model.Load();
			try
			{
				ReplaceNode(node, name.ToString());
				TextPosition position = InsertConstant(literal.ToString(), true, AccessLevel.Private, false);
				view.Caret = position;
				view.ScrollToCaret();
				model.Save();
			}
			catch
			{
				model.Validate();
				throw;
			}
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	/// <summary>
	/// Replaces the whole literal, quotes included, with the text model.Resolve returns for its
	/// value. A null or empty result leaves the literal alone.
	/// </summary>
	public void ResolveString()
	{
		SyntaxNode node = Tree.Find(view.Caret, false);
		if (node.NodeType == NodeKind.StringLiteral)
		{
			string replacement = model.Resolve(((StringLiteralNode)node).GetValue());
			if (!string.IsNullOrEmpty(replacement))
			{
				TextRange range = new TextRange(node.GetStartPoint(), node.GetEndPoint(true));
				model.ReplaceText(replacement, range);
			}
		}
	}
	
	/// <summary>
	/// Returns the run of letters, digits and underscores that ends at the position. For example,
	/// "x := fooBar" gives "fooBar", and a line made only of such characters comes back whole.
	/// </summary>
	public string GetWordBefore(TextPosition position)
	{
		string text = model.GetNameOf(new TextRange(position.Line, 0, position.Line, position.Column));
		int index = text.Length - 1;
		while (index >= 0 && (char.IsLetterOrDigit(text, index) || text[index] == '_'))
			index--;
		if (index >= 0)
			text = text.Substring(index + 1);
		return text;
	}
	
	/// <summary>
	/// Returns the run of identifier characters that starts at the position, read only up to
	/// endColumn.
	/// </summary>
	public string GetWordAfter(TextPosition position, int endColumn)
	{
		string text = model.GetNameOf(new TextRange(position.Line, position.Column, position.Line, endColumn));
		int index = 0;
		int length = text.Length;
		while (index < length && (char.IsLetterOrDigit(text, index) || text[index] == '_'))
			index++;
		if (index >= 0)
			text = text.Substring(0, index);
		return text;
	}
	
	/// <summary>
	/// Finds the range to act on at the position. Trivia gives way to the nearest code before it
	/// when the position is on the trivia's first line, and after it otherwise. A line strictly
	/// inside multi-line trivia gives false. A semicolon stands for the code before it, and an end
	/// keyword of a block is its own range. When no case below sets a range, it covers the line
	/// from its indentation to its end.
	/// </summary>
	public bool GetBlockRange(CodeFile file, TextPosition position, ref TextRange range)
	{
		SyntaxNode node = file.Find(position, false);
		if (node == null)
			return false;
		TextPosition start, end;
		SyntaxNode block;
		bool found;
		SyntaxNode sibling;
		if (node is TriviaNode)
		{
			if (position.Line > node.GetStartPoint().Line && position.Line < node.GetEndPoint().Line)
				return false;
			if (position.Line == node.GetStartPoint().Line)
			{
				sibling = node.PrevSibling(true);
				if (sibling != null)
					node = sibling;
				else
				{
					while (node != null)
					{
						node = node.Parent;
						sibling = node.PrevSibling(true);
						if (sibling != null)
						{
							node = sibling;
							break;
						}
					}
				}
			}
			else
			{
				sibling = node.NextSibling(true);
				if (sibling != null)
					node = sibling;
				else
				{
					while (node != null)
					{
						node = node.Parent;
						sibling = node.NextSibling(true);
						if (sibling != null)
						{
							node = sibling;
							break;
						}
					}
				}
			}
		}
		if (node == null)
			return false;
		if (node.NodeType == NodeKind.Semicolon)
			node = node.PrevSibling(true);
		start = new TextPosition(0, 0);
		end = new TextPosition(0, 0);
		if (node.NodeType == NodeKind.Keyword && node.Token.Kind == TokenId.End && node.Parent.NodeType == NodeKind.Block)
		{
			start = node.GetStartPoint();
			end = node.GetEndPoint(true);
			range.StartLine = start.Line;
			range.StartColumn = start.Column;
			range.EndLine = end.Line;
			range.EndColumn = end.Column;
			return true;
		}
		block = node.FindParent(new NodeKind[] { NodeKind.KeywordStatement, NodeKind.GuardedStatement, NodeKind.Clause, NodeKind.VariableDeclaration, NodeKind.Binary, NodeKind.Statement, NodeKind.StatementList }, true);
		if (block == null)
			return false;
		found = false;
		NodeKind kind = block.NodeType;
		GuardedStatementNode guarded;
		switch (kind) {
			case NodeKind.KeywordStatement:
				ParseTree.Statement statement = (ParseTree.Statement)block;
				// A statement with a keyword covers its head only: up to then, do or of; the first
				// child for raise and repeat; or the first header child for with. A statement
				// without a keyword covers its whole extent.
				if (statement.Keyword != TokenId.None)
				{
					TokenId keyword = statement.Keyword;
					TokenId terminator = TokenId.None;
					if (keyword == TokenId.If)
						terminator = TokenId.Then;
					else if (keyword == TokenId.For || keyword == TokenId.Loop || keyword == TokenId.While || keyword == TokenId.Locking || keyword == TokenId.Using)
						terminator = TokenId.Do;
					else if (keyword == TokenId.Case)
						terminator = TokenId.Of;
					if (terminator != TokenId.None)
					{
						start = statement.FirstChild().GetStartPoint();
						SyntaxNode current = statement.FirstChild();
						while (current != null && !(current is KeywordNode && current.Token.Kind == terminator))
							current = current.NextSibling(true);
						if (current != null)
						{
							end = current.GetEndPoint(true);
							found = true;
						}
					}
					else if (keyword == TokenId.Raise || keyword == TokenId.Repeat)
					{
						start = statement.FirstChild().GetStartPoint();
						end = statement.FirstChild().GetEndPoint(true);
						found = true;
					}
					else if (keyword == TokenId.With)
					{
						start = statement.FirstChild().GetStartPoint();
						HeaderNode header = (HeaderNode)statement.FirstChild();
						end = header.FirstChild().GetEndPoint(true);
						found = true;
					}
				}
				else
				{
					start = statement.GetStartPoint();
					end = statement.GetEndPoint(true);
					found = true;
				}
				break;
			case NodeKind.GuardedStatement:
				guarded = block as GuardedStatementNode;
				if (guarded.Guard != null && guarded.Guard.Body != null)
				{
					start = guarded.GetStartPoint();
					end = guarded.GetEndPoint(true);
					found = true;
				}
				else
					return false;
				break;
			case NodeKind.Clause:
				if (block.Parent.NodeType == NodeKind.GuardedStatement)
				{
					block = block.Parent;
					guarded = block as GuardedStatementNode;
					if (guarded.Guard != null && guarded.Guard.Body != null)
					{
						start = guarded.GetStartPoint();
						end = guarded.GetEndPoint(true);
						found = true;
					}
					else
						return false;
				}
				else
				{
					ClauseNode clause = block as ClauseNode;
					if (clause.Body != null)
					{
						start = clause.GetStartPoint();
						end = clause.GetEndPoint(true);
						found = true;
					}
					else
						return false;
				}
				break;
			case NodeKind.VariableDeclaration:
				VariableDeclarationNode variable = block as VariableDeclarationNode;
				if (variable.Body != null)
				{
					start = ((SyntaxNode)variable.Body).GetStartPoint();
					end = ((SyntaxNode)variable.Body).GetEndPoint(true);
					found = true;
				}
				else
					return false;
				break;
			case NodeKind.Binary:
				BinaryNode binary = block as BinaryNode;
				// In a binary node, the right operand is taken when it holds the position or there
				// is no left operand; otherwise the left operand, or the whole node when neither
				// exists.
				if (binary.HasRight && (binary.HasLeft ? ((SyntaxNode)binary.Right).Contains(position) : true))
				{
					start = ((SyntaxNode)binary.Right).GetStartPoint();
					end = ((SyntaxNode)binary.Right).GetEndPoint(true);
					found = true;
				}
				else if (binary.HasLeft)
				{
					start = ((SyntaxNode)binary.Left).GetStartPoint();
					end = ((SyntaxNode)binary.Left).GetEndPoint(true);
					found = true;
				}
				else
				{
					start = binary.GetStartPoint();
					end = binary.GetEndPoint(true);
					found = true;
				}
				break;
			default:
				// In a statement list, the range runs outward from the node's child of the block
				// to the nearest semicolon on each side. A leading name, or a node without tokens,
				// is first replaced by the sibling that follows it.
				if (kind == NodeKind.Statement || kind == NodeKind.StatementList)
				{
					found = true;
					if (node.NodeType == NodeKind.Name || node.TokenCount == 0)
						node = node.NextSibling(true);
					while (node.Parent != block)
						node = node.Parent;
					SyntaxNode anchor = node;
					SyntaxNode previous = node.PrevSibling(true);
					while (previous != null && previous.NodeType != NodeKind.Semicolon && previous.TokenCount != 0)
					{
						node = previous;
						previous = previous.PrevSibling(true);
					}
					start = node.GetStartPoint();
					node = anchor;
					SyntaxNode next = node.NextSibling(true);
					while (next != null && next.NodeType != NodeKind.Semicolon)
					{
						node = next;
						next = next.NextSibling(true);
					}
					end = node.GetEndPoint(true);
				}
				break;
		}
		if (found)
		{
			range.Start = start;
			range.End = end;
		}
		else
		{
			range.StartLine = position.Line;
			range.StartColumn = GetPreviousIndentation(position.Line);
			range.EndLine = position.Line;
			range.EndColumn = model.GetNameAt(position.Line).Length;
		}
		return true;
	}
	
	/// <summary>
	/// When the document's resolver is the same object as SettingsHolder.Default, the tree is not
	/// used and the range is the whole line from its indentation.
	/// </summary>
	public bool GetBlockRange(TextPosition position, ref TextRange range)
	{
		if (ReferenceEquals(Document.Resolver, SettingsHolder.Default))
		{
			range.StartLine = position.Line;
			range.StartColumn = GetPreviousIndentation(position.Line);
			range.EndLine = position.Line;
			range.EndColumn = model.GetNameAt(position.Line).Length;
			return true;
		}
		return GetBlockRange(Tree, position, ref range);
	}
	
	/// <summary>
	/// Starts at the end of the line before the position and adds 1 to the offset to make up for
	/// it. From the keyword or guarded statement around the nearest code node, it collects names
	/// from that node and from each later sibling that starts at or before the line limit.
	/// </summary>
	public void CollectVisibleLocals(TextPosition position, int lineOffset, List<string> names)
	{
		if (position.Line > 0)
		{
			position.Line = position.Line - 1;
			position.Column = model.GetNameAt(position.Line).Length;
			lineOffset++;
		}
		SyntaxNode node = Tree.Find(position, false);
		if (node == null)
			return;
		while (!node.IsCodeNode)
			node = node.PrevSibling(true);
		if (node is WhereClauseNode)
			node = node.PrevSibling(true);
		SyntaxNode scope = node.FindParent(new NodeKind[] { NodeKind.KeywordStatement, NodeKind.GuardedStatement }, true);
		while (scope != null && scope.GetStartPoint().Line <= position.Line + lineOffset)
		{
			CollectNames(scope, position.Line + lineOffset, names);
			scope = scope.NextSibling(true);
		}
	}
	
	/// <summary>
	/// Same lookup with the identifier's range thrown away.
	/// </summary>
	public void GetIdentifierAt(TextPosition position, out string name, out int offset)
	{
		TextRange range = new TextRange();
		GetIdentifierAt(position, out name, out offset, ref range);
	}
	
	/// <summary>
	/// Removes a method's declaration and implementation together, starting from whichever one
	/// holds the caret. Nothing happens unless both are found. Both removals use positions from the
	/// unchanged tree, and lineMap makes the second removal correct after the first has changed the
	/// buffer.
	/// </summary>
	public void DeleteMethod()
	{
		TextPosition caret = view.Caret;
		SyntaxNode node = Tree.Find(caret, false);
		ClassMemberNode implementation = null;
		NamedCodeNode declaration = null;
		if (node.IsInside(NodeKind.MethodImplementation) || node.NodeType == NodeKind.MethodImplementation)
		{
			implementation = node.EnclosingMember();
			if (implementation == null && node is ClassMemberNode)
				implementation = (ClassMemberNode)node;
			if (implementation == null || implementation.Header == null || implementation.Header.Name == null)
				return;
			declaration = Tree.FindDeclaration(implementation, Resolver, true, false);
		}
		else if (node.IsInside(NodeKind.MethodDeclaration) || node.NodeType == NodeKind.MethodDeclaration)
		{
			declaration = node.FindParent(NodeKind.MethodDeclaration) as NamedCodeNode;
			if (declaration == null && node.NodeType == NodeKind.MethodDeclaration)
				declaration = (NamedCodeNode)node;
			if (declaration == null || declaration.Header == null || declaration.Header.Name == null)
				return;
			implementation = declaration.File.FindImplementation(declaration, Resolver, true, false);
		}
		if (declaration == null || implementation == null)
			return;
		ContainerNode container = declaration.EnclosingContainer();
		BeginUpdate(container);
		try
		{
			RemoveNode(implementation);
			RemoveNode(declaration);
		}
		finally
		{
			EndUpdate(false);
		}
	}
	
	/// <summary>
	/// Copies the buffer into the document when model is not ready, then reads Document.Tree and
	/// discards the value, as EndUpdate does when reparse is set.
	/// </summary>
	public void Reparse()
	{
		if (!model.IsReady)
			Document.Text = model.GetName();
		_ = Document.Tree;
	}
	
	public void ReplaceNode(SyntaxNode node, string text)
	{
		TextPosition start = node.GetStartPoint();
		TextPosition end = node.GetEndPoint();
		TextRange range = new TextRange(lineMap[start.Line], start.Column, lineMap[end.Line], end.Column);
		// A -1 line means this text was already removed or replaced in the batch, and it can no
		// longer be found in the buffer.
		if (range.StartLine == -1 || range.EndLine == -1)
			throw new Exception(BranoMex.Prirara.VisualStudio.Properties.Resources.strReplacing_text_thats_already_been_modified);
		int oldLines = end.Line - start.Line;
		model.ReplaceText(text.Trim(), range);
		int delta = CountLineBreaks(text.Trim()) - oldLines;
		for (int i = start.Line; i <= end.Line; i++)
			lineMap[i] = -1;
		for (int i = end.Line; i < lineMap.Length; i++)
		{
			if (lineMap[i] != -1)
				lineMap[i] = lineMap[i] + delta;
		}
	}
	
	/// <summary>
	/// Collects the rename ranges from the interface's type sections, then replaces them from the
	/// last to the first after sorting, so each replacement leaves the positions of the ranges
	/// before it unchanged. Any failure is swallowed after model.Validate, so the command fails
	/// silently.
	/// </summary>
	public void RenameClass(string oldName, string newName)
	{
		CodeFile file = Tree;
		renameRanges = new RangeMap();
		oldName = oldName.ToLower();
		try
		{
			if (file == null)
				return;
			if (file.Unit != null && file.Unit.InterfaceSection != null)
			{
				List<TypeSection> sections = ((MarkerListHolder)file.Unit.InterfaceSection).TypeSections;
				if (sections != null)
				{
					foreach (TypeSection section in sections)
						CollectRenameRanges(section, oldName, newName);
				}
			}
			model.Load();
			try
			{
				List<KeyedRange> ranges = renameRanges["c:" + oldName];
				ranges.Sort();
				for (int i = ranges.Count - 1; i >= 0; i--)
				{
					TextRange range = new TextRange(ranges[i].Start, ranges[i].End);
					model.ReplaceText(newName, range);
				}
				model.Save();
			}
			catch
			{
				model.Validate();
				throw;
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Only queues the name, normalized; ApplyPendingRemovals acts on it at EndUpdate. The queue
	/// exists only between BeginUpdate and EndUpdate.
	/// </summary>
	public void MarkForRemoval(VariableDeclarationNode declaration, string name)
	{
		List<string> names;
		if (!pendingRemovals.TryGetValue(declaration, out names))
		{
			names = new List<string>();
			pendingRemovals[declaration] = names;
		}
		names.Add(NameUtil.Normalize(name));
	}
	
	public void RemoveChildrenWithKeyword(SyntaxNode node, TokenId keyword)
	{
		// RemoveNode edits the buffer, not the tree, so the child indices stay valid while the
		// loop removes children. The loop stops after the first removed semicolon node.
		for (int i = 0; i < node.ChildCount; i++)
		{
			SyntaxNode child = node.GetChild(i);
			if (child.Token.Kind == keyword)
			{
				RemoveNode(child);
				if (child.NodeType == NodeKind.Semicolon)
					return;
			}
		}
	}
	
	public void RemoveNode(SyntaxNode node)
	{
		// The only declaration of a section takes its section header with it.
		if (node is VariableDeclarationNode && node.Parent is VarSectionNode && ((VarSectionNode)node.Parent).DeclarationCount == 1)
			node = node.Parent;
		else if (node is ConstantNode && node.Parent is ConstSectionNode && ((VarSectionNode)node.Parent).DeclarationCount == 1)
			node = node.Parent;
		TextPosition start = node.GetStartPoint();
		TextPosition end = node.GetEndPoint(true);
		int removed = end.Line - start.Line;
		// Deletes the node's span mapped into the buffer. Then every blank line left at the start
		// line is deleted too, and each one is counted in removed.
		model.Add(new TextRange(MapPosition(start), MapPosition(end)));
		TextRange range;
		while (lineMap[start.Line] <= model.LineCount && lineMap[start.Line] >= 0 && model.GetNameAt(lineMap[start.Line]).Trim() == "")
		{
			end.Line = end.Line + 1;
			removed++;
			range = new TextRange(lineMap[start.Line], 0, lineMap[start.Line] + 1, 0);
			model.Add(range);
		}
		// An end column of 1 counts the end line as removed as well; otherwise the mapping of the
		// end line is kept and shifted with the lines after it.
		int last = end.Column != 1 ? end.Line - 1 : end.Line;
		for (int i = start.Line; i <= last; i++)
			lineMap[i] = -1;
		for (int i = end.Column != 1 ? end.Line : end.Line + 1; i < lineMap.Length; i++)
		{
			if (lineMap[i] != -1)
				lineMap[i] = lineMap[i] - removed;
		}
		ShiftInsertionPoints(null, start.Line, -removed);
	}
	
	/// <summary>
	/// Gives -1 for a tree line whose text was removed or replaced in the current batch.
	/// </summary>
	public int MapLine(int line)
	{
		return lineMap[line];
	}
	
	public void Log(string message)
	{
	}
	
	/// <summary>
	/// Order matters: pending removals are applied while lineMap is still valid, and only then is
	/// the queue dropped and the document released. A file open in a code window has its tokenizer
	/// rebuilt from scratch. Any other file has its document text copied back from model.
	/// </summary>
	public void EndUpdate([DefaultParameterValue(false)]
bool reparse)
	{
		ApplyPendingRemovals();
		pendingRemovals = null;
		Document.IsUpdating = false;
		if (BranoMex.Prirara.VisualStudio.Language.CodeWindowManager.OpenFiles.Contains(model.Title))
		{
			LineTokenizer tokenizer = LineTokenizer.Instances[model.Title];
			tokenizer.StartFromScratch = true;
			tokenizer.UpdateTokens();
		}
		else
		{
			string text = model.GetName();
			Document.Text = text;
		}
		if (reparse)
			_ = Document.Tree;
	}
	
	/// <summary>
	/// Starts a batch. lineMap begins as identity with LineCount + 1 entries, so for 3 lines it is
	/// [0,1,2,3]. Insertion points are built only when there is a container.
	/// </summary>
	public void BeginUpdate(ContainerNode container)
	{
		currentContainer = container;
		lineMap = new int[model.LineCount + 1];
		for (int i = 0; i < lineMap.Length; i++)
			lineMap[i] = i;
		if (container != null)
			CreateInsertionPoints();
		// The document is held only once the batch has begun: callers begin it before their try, so
		// a container whose points cannot be built (a class without a body) leaves it free.
		Document.IsUpdating = true;
		pendingRemovals = new Dictionary<VariableDeclarationNode, List<string>>();
	}
	
	/// <summary>
	/// Inserts text at the start or end of a node. Insertion points shift from the node's mapped
	/// buffer line, and lineMap shifts from its tree line.
	/// </summary>
	public void InsertAtNode(SyntaxNode node, string text, bool before)
	{
		TextPosition position;
		if (before)
			position = node.GetStartPoint();
		else
			position = node.GetEndPoint(false);
		int lines = CountLineBreaks(text);
		model.ReplaceText(text, position);
		ShiftInsertionPoints(null, lineMap[position.Line], lines);
		ShiftMappedLines(position, lines);
	}
	
	/// <summary>
	/// Shares the pattern of InsertMethodDeclaration and InsertEvent: it reads the indent and the
	/// leading prefix, adds a section header if needed, and appends a break and the prefix. It
	/// deepens the code one step at a time relative to the anchor line: strictly deeper for an
	/// existing section, and only up to the anchor's indentation for a new one. With an anchor at 2
	/// and a step of 2, an existing section gives 4 and a new one gives 2.
	/// </summary>
	public TextPosition InsertProperty(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		InsertionPoint point = GetInsertionPoint(level, bySection);
		TextPosition insertAt = point.GetEndPoint(atEnd);
		int indent;
		string prefix;
		ReadIndent(out indent, insertAt, out prefix);
		TextPosition result = insertAt;
		// The break appended after the code below ends a line of its own.
		int lines = CountLineBreaks(code) + 1;
		AddSectionHeader(ref code, level, point, indent, ref result, ref lines);
		code = string.Concat(code.Trim(), "\r\n", prefix);
		int anchorIndent = GetPreviousIndentation(lineMap[point.Anchor.Line]);
		int step = EditorOptions.IndentSize;
		if (point.IsMissing)
		{
			while (anchorIndent > indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		else
		{
			while (anchorIndent >= indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		// After the edit, the buffer map, the point that was used and all other points each shift
		// by the number of lines added.
		model.ReplaceText(code, insertAt);
		ShiftLinesFrom(insertAt, lines);
		point.ShiftOnInsert(atEnd, lines);
		ShiftInsertionPoints(point, insertAt.Line, lines);
		return result;
	}
	
	/// <summary>
	/// Inserts the declaration first and returns the position that InsertMethodImplementation gives
	/// for the implementation.
	/// </summary>
	public TextPosition InsertMethod(string declaration, bool declarationAtEnd, string implementation, bool implementationAtStart, AccessLevel level, bool bySection)
	{
		InsertMethodDeclaration(declaration, declarationAtEnd, level, bySection);
		return InsertMethodImplementation(implementation, implementationAtStart, bySection);
	}
	
	/// <summary>
	/// Adds the variable after the keyword of the member's first var section. When the member has
	/// none, a new "var" section goes after the header, with the variable one level deeper. For
	/// example, "i: Integer;" becomes "var\r\n" followed by the indented declaration and a break.
	/// In that case the returned position moves down one line and IndentSize columns right.
	/// </summary>
	public TextPosition InsertLocalVariable(ClassMemberNode member, string code)
	{
		TextPosition result;
		bool needsSection = false;
		SyntaxNode anchor;
		List<LocalVarSectionNode> sections = member.VarSections;
		if (sections.Count > 0)
			anchor = ((SyntaxNode)sections[0]).FirstChild().NextSibling(false);
		else
		{
			anchor = member.Header;
			needsSection = true;
		}
		TextPosition insertAt = anchor.GetEndPoint(false);
		result = insertAt;
		int lines = CountLineBreaks(code);
		if (needsSection)
		{
			code = string.Concat("var\r\n", Indent(insertAt.Column + EditorOptions.IndentSize), code);
			lines++;
			result.Line = result.Line + 1;
			result.Column = result.Column + EditorOptions.IndentSize;
		}
		code = string.Concat(code.Trim(), "\r\n", Indent(insertAt.Column));
		model.ReplaceText(code, insertAt);
		ShiftMappedLines(insertAt, lines);
		ShiftInsertionPoints(null, insertAt.Line, lines);
		return result;
	}
	
	public TextPosition InsertMethodDeclaration(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		InsertionPoint point = GetInsertionPoint(level, bySection);
		TextPosition insertAt = point.GetEndPoint(atEnd);
		int indent;
		string prefix;
		ReadIndent(out indent, insertAt, out prefix);
		TextPosition result = insertAt;
		int lines = CountLineBreaks(code) + 1;
		AddSectionHeader(ref code, level, point, indent, ref result, ref lines);
		code = string.Concat(code.Trim(), "\r\n", prefix);
		int anchorIndent = GetPreviousIndentation(lineMap[point.Anchor.Line]);
		int step = EditorOptions.IndentSize;
		if (point.IsMissing)
		{
			while (anchorIndent > indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		else
		{
			while (anchorIndent >= indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		model.ReplaceText(code, insertAt);
		ShiftLinesFrom(insertAt, lines);
		point.ShiftOnInsert(atEnd, lines);
		ShiftInsertionPoints(point, insertAt.Line, lines);
		return result;
	}
	
	/// <summary>
	/// Places an implementation among the container's methods. At the start, it goes before the
	/// first method, or after the implementation uses clause, or before the first item of the
	/// implementation section. At the end, it goes after the last method, or before a trailing
	/// comment or region directive, or before the section's end marker. Any error gives (0,0).
	/// </summary>
	public TextPosition InsertMethodImplementation(string code, bool atStart, bool bySection)
	{
		TextPosition result;
		try
		{
			ArrayList methods = new ArrayList();
			Document.Tree.FindMethods(currentContainer.Name, methods);
			TextPosition insertAt;
			int lines;
			SyntaxNode node;
			if (atStart)
			{
				if (methods.Count == 0)
				{
					if (((MarkerListHolder)Document.Tree.Unit.ImplementationSection).Uses != null)
						insertAt = ((SyntaxNode)((MarkerListHolder)Document.Tree.Unit.ImplementationSection).Uses).GetEndPoint(false);
					else
					{
						node = ((SyntaxNode)Document.Tree.Unit.ImplementationSection).FirstChild().NextSibling(true);
						insertAt = node.GetStartPoint();
					}
				}
				else
					insertAt = (methods[0] as SyntaxNode).GetStartPoint();
			}
			else if (methods.Count == 0)
				insertAt = Document.Tree.Unit.ImplementationSection.EndMarker.GetStartPoint();
			else
			{
				ClassMemberNode last = (ClassMemberNode)methods[methods.Count - 1];
				node = ((SyntaxNode)last.Body).LastChild();
				// Walks back over the last body's children to the last code node. A comment that
				// starts below the end node, or a region directive, also stops the walk, so the
				// new code goes before it.
				while (!((node is CommentNode && node.GetStartPoint().Line > last.Body.EndNode.GetEndPoint(true).Line) || node.IsCodeNode || (node.NodeType == NodeKind.Directive && ((TokenNode)node).Kind == TokenKind.Region)))
					node = node.PrevSibling(false);
				if (node.NodeType == NodeKind.Directive)
					insertAt = node.GetStartPoint();
				else if (node is CommentNode)
					insertAt = node.GetStartPoint();
				else
					insertAt = last.GetEndPoint(false);
			}
			code = code.Trim();
			if (atStart)
				code = "\r\n\r\n" + code;
			else
				code += "\r\n\r\n";
			lines = CountLineBreaks(code);
			model.ReplaceText(code, new TextPosition(lineMap[insertAt.Line], insertAt.Column));
			result = new TextPosition(lineMap[insertAt.Line] + lines - 3, insertAt.Column + EditorOptions.IndentSize);
			ShiftInsertionPoints(null, lineMap[insertAt.Line], lines);
			ShiftMappedLines(insertAt, lines);
		}
		catch (Exception)
		{
			result = new TextPosition(0, 0);
		}
		return result;
	}
	
	/// <summary>
	/// Like InsertField, it uses the start side of the point and ShiftOnEdit. When the insertion
	/// lands in a variable declaration, "var " follows the prefix, so the declaration text that
	/// comes after the new constant starts with var again.
	/// </summary>
	public TextPosition InsertConstant(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		InsertionPoint point = GetInsertionPoint(level, bySection);
		TextPosition insertAt = point.GetStartPoint(atEnd);
		int indent;
		string prefix;
		ReadIndent(out indent, insertAt, out prefix);
		TextPosition result = insertAt;
		int lines = CountLineBreaks(code) + 1;
		AddSectionHeader(ref code, level, point, indent, ref result, ref lines);
		code = string.Concat(code.Trim(), "\r\n", prefix);
		SyntaxNode node = Tree.Find(insertAt, false);
		if (node != null)
			if (node is VariableDeclarationNode || node.IsInside(NodeKind.VariableDeclaration))
				code = code + "var ";
		int anchorIndent = GetPreviousIndentation(lineMap[point.Anchor.Line]);
		int step = EditorOptions.IndentSize;
		if (point.IsMissing)
		{
			while (anchorIndent > indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		else
		{
			while (anchorIndent >= indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		model.ReplaceText(code, insertAt);
		ShiftLinesFrom(insertAt, lines);
		point.ShiftOnEdit(atEnd, lines);
		ShiftInsertionPoints(point, insertAt.Line, lines);
		return result;
	}
	
	/// <summary>
	/// Only a "class var" field that lands inside a variable declaration adds "var " after the
	/// prefix.
	/// </summary>
	public TextPosition InsertField(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		InsertionPoint point = GetInsertionPoint(level, bySection);
		TextPosition insertAt = point.GetStartPoint(atEnd);
		int indent;
		string prefix;
		ReadIndent(out indent, insertAt, out prefix);
		TextPosition result = insertAt;
		int lines = CountLineBreaks(code) + 1;
		AddSectionHeader(ref code, level, point, indent, ref result, ref lines);
		bool isClassVar = code.ToLower().StartsWith("class ");
		code = string.Concat(code.Trim(), "\r\n", prefix);
		SyntaxNode node = Tree.Find(insertAt, false);
		if (node != null)
			if (isClassVar && (node is VariableDeclarationNode || node.IsInside(NodeKind.VariableDeclaration)))
				code = code + "var ";
		int anchorIndent = GetPreviousIndentation(lineMap[point.Anchor.Line]);
		int step = EditorOptions.IndentSize;
		if (point.IsMissing)
		{
			while (anchorIndent > indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		else
		{
			while (anchorIndent >= indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		model.ReplaceText(code, insertAt);
		ShiftLinesFrom(insertAt, lines);
		point.ShiftOnEdit(atEnd, lines);
		ShiftInsertionPoints(point, insertAt.Line, lines);
		return result;
	}
	
	/// <summary>
	/// Same steps as InsertProperty, at the point's end side, with ShiftOnInsert.
	/// </summary>
	public TextPosition InsertEvent(string code, bool atEnd, AccessLevel level, bool bySection)
	{
		InsertionPoint point = GetInsertionPoint(level, bySection);
		TextPosition insertAt = point.GetEndPoint(atEnd);
		int indent;
		string prefix;
		ReadIndent(out indent, insertAt, out prefix);
		TextPosition result = insertAt;
		int lines = CountLineBreaks(code) + 1;
		AddSectionHeader(ref code, level, point, indent, ref result, ref lines);
		code = string.Concat(code.Trim(), "\r\n", prefix);
		int anchorIndent = GetPreviousIndentation(lineMap[point.Anchor.Line]);
		int step = EditorOptions.IndentSize;
		if (point.IsMissing)
		{
			while (anchorIndent > indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		else
		{
			while (anchorIndent >= indent)
			{
				code = string.Concat(Indent(step), code);
				indent += step;
			}
		}
		model.ReplaceText(code, insertAt);
		ShiftLinesFrom(insertAt, lines);
		point.ShiftOnInsert(atEnd, lines);
		ShiftInsertionPoints(point, insertAt.Line, lines);
		return result;
	}
	
	public IDesignModel Host
	{
		get
		{
			return model;
		}
	}
	
	public EditorView Cursor
	{
		get
		{
			return view;
		}
	}
	
	/// <summary>
	/// Every position and resolver lookup goes through the host's parsed document, read fresh on
	/// each access.
	/// </summary>
	public ItemKind Document
	{
		get
		{
			return Host.ParsedDocument;
		}
	}
	
	public MonoPathProvider Resolver
	{
		get
		{
			return Document.Resolver;
		}
	}
	
	public CodeFile Tree
	{
		get
		{
			return GetTree();
		}
	}

	/// <summary>
	/// Handlers are kept in the changed field, which OnChanged invokes.
	/// </summary>
	public event EventHandler Changed
	{
		add
		{
			changed = Delegate.Combine(changed, value) as EventHandler;
		}
		remove
		{
			changed = Delegate.Remove(changed, value) as EventHandler;
		}
	}
	
	/// <summary>
	/// Writes "params ", "var " or "out " before the name and type. The type is instantiated
	/// against the declaring type of the parameter's owner.
	/// </summary>
	private void AppendParameter(MetaParameter parameter, StringBuilder text)
	{
		if (parameter.IsParams)
			text.Append("params ");
		else
			switch (parameter.Modifier) {
			case ParameterModifier.Var:
				text.Append("var ");
				break;
			case ParameterModifier.Out:
				text.Append("out ");
				break;
		}
		text.Append(((MetaMember)parameter).Name);
		text.Append(": ");
		text.Append(NameUtil.DisplayName(((TypeFormatter)Resolver).Instantiate(parameter.Owner.DeclaringType, parameter.DataType)));
	}
	
	/// <summary>
	/// Joins the parameters with "; ", for example "a: Integer; var b: String". Each type is
	/// instantiated against the given type.
	/// </summary>
	private void AppendParameters(MetaParameterized owner, MetaType type, StringBuilder text)
	{
		for (int i = 0; i < owner.ParameterCount; i++)
		{
			MetaParameter parameter = owner.GetParameter(i);
			if (i > 0)
				text.Append("; ");
			if (parameter.IsParams)
				text.Append("params ");
			else
				switch (parameter.Modifier) {
				case ParameterModifier.Var:
					text.Append("var ");
					break;
				case ParameterModifier.Out:
					text.Append("out ");
					break;
			}
			text.Append(((MetaMember)parameter).Name);
			text.Append(": ");
			text.Append(NameUtil.DisplayName(((TypeFormatter)Resolver).Instantiate(type, parameter.DataType)));
		}
	}
}
