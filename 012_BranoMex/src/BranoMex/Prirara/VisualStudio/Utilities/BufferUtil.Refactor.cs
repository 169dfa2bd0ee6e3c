namespace BranoMex.Prirara.VisualStudio.Utilities;

using System;
using System.Collections.Generic;
using SyntaxTree;

/// <summary>
/// The view filter's "format document" command: each line is indented again by its block depth
/// (two columns a level), a line opening a block (begin, try, case, repeat, record, or the class or
/// interface of a type declared with a body) adding one level for the lines after it and a line
/// closing one (end, until) taking it away before itself; the words are the line's tokens as the
/// colorizer's scanner reads them, so comments and strings count for nothing. The edits go through
/// the buffer's ReplaceText. "Clean up uses" drops the uses
/// entries (interface and implementation sections) whose namespace no name of the unit resolves
/// into (the provider's FindType of the namespace and a name of the unit). "Extract method" moves the statements the selection
/// covers into a new method of the class at the caret, called where they stood.
/// </summary>
public partial class BufferUtil
{
	private static readonly TokenId[] blockOpeners = { TokenId.Begin, TokenId.Try, TokenId.Case, TokenId.Repeat, TokenId.Record };
	private static readonly TokenId[] blockClosers = { TokenId.End, TokenId.Until };

	public void formatDocument()
	{
		// The tokens of each line (whitespace and comments left out), read before the first edit.
		LineTokenizer tokenizer = LineTokenizer.Instances[model.Title];
		List<ParseContext>[] lines = new List<ParseContext>[model.LineCount];
		for (int line = 0; line < lines.Length; line++)
		{
			lines[line] = new List<ParseContext>();
			foreach (ParseContext part in tokenizer[line])
				if (part.Type != TokenWrapper.TokenType.Whitespace && part.Type != TokenWrapper.TokenType.Comment && part.Type != TokenWrapper.TokenType.DocComment)
					lines[line].Add(part);
		}
		int depth = 0;
		for (int line = 0; line < model.LineCount; line++)
		{
			string text = model.GetNameAt(line);
			string content = text.TrimStart(' ', '\t');
			List<ParseContext> words = lines[line];
			int opened = 0;
			for (int i = 0; i < words.Count; i++)
			{
				if (Array.IndexOf(blockOpeners, words[i].Token.Kind) >= 0 || OpensType(words, i))
					opened++;
				else if (Array.IndexOf(blockClosers, words[i].Token.Kind) >= 0)
					opened--;
			}
			int leading = words.Count > 0 && Array.IndexOf(blockClosers, words[0].Token.Kind) >= 0 ? 1 : 0;
			depth = Math.Max(0, depth - leading);
			string indented = content.Length == 0 ? "" : new string(' ', depth * 2) + content;
			if (indented != text)
				model.ReplaceText(indented, new TextRange(line, 0, line, text.Length));
			depth = Math.Max(0, depth + opened + leading);
		}
	}

	/// <summary>
	/// Whether the word is the class or interface of a type declared with a body: it follows the
	/// declaration's "=" (and the modifiers after it), and no ";" follows it or its ancestors, nor "of"
	/// (a forward declaration "TNode = class;", a class with no body "EError = class(Exception);"
	/// and a class reference "TNodeClass = class of TNode;" open nothing, as the parser's Scope reads them).
	/// </summary>
	private static bool OpensType(List<ParseContext> words, int index)
	{
		if (words[index].Token.Kind != TokenId.Class && words[index].Token.Kind != TokenId.Interface)
			return false;
		int after = index + 1;
		if (after < words.Count && words[after].Token.Kind == TokenId.OpenParen)
		{
			while (after < words.Count && words[after].Token.Kind != TokenId.CloseParen)
				after++;
			after++;
		}
		if (after < words.Count && (words[after].Token.Kind == TokenId.Semicolon || words[after].Token.Kind == TokenId.Of))
			return false;
		int before = index - 1;
		while (before >= 0 && words[before].Type == TokenWrapper.TokenType.Keyword)
			before--;
		return before >= 0 && words[before].Token.Kind == TokenId.Equal;
	}

	public void cleanUpUses()
	{
		if (Tree == null || Tree.Unit == null)
			return;
		HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		CollectIdentifiers(Tree.Unit, names);
		BeginUpdate(null);
		try
		{
			// The implementation's clause comes later in the text, so it is written first.
			foreach (object section in new object[] { Tree.Unit.ImplementationSection, Tree.Unit.InterfaceSection })
			{
				UsesClauseNode uses = section == null ? null : ((MarkerListHolder)section).Uses as UsesClauseNode;
				if (uses == null || uses.Namespaces == null)
					continue;
				List<string> kept = new List<string>();
				foreach (string name in uses.Namespaces)
					if (ResolvesInto(name, names))
						kept.Add(name);
				if (kept.Count == 0)
					RemoveNode(uses);
				else if (kept.Count < uses.Namespaces.Count)
					ReplaceNode(uses, "uses " + string.Join(", ", kept) + ";");
			}
		}
		finally
		{
			EndUpdate(true);
		}
	}

	private void CollectIdentifiers(SyntaxNode node, HashSet<string> names)
	{
		if (node is UsesClauseNode)
			return;
		if ((node.NodeType == NodeKind.Name || node is IdentifierNode) && !string.IsNullOrEmpty(node.Text))
			names.Add(node.Text.Trim());
		if (node is TypeRefNode reference && reference.GenericArguments != null)
			names.Add(reference.Name.LastIdentifier + "`" + reference.GenericArguments.Units.Count);
		foreach (SyntaxNode child in node.Children)
			CollectIdentifiers(child, names);
	}

	private bool ResolvesInto(string space, HashSet<string> names)
	{
		foreach (string name in names)
			if (Resolver.FindType(NameUtil.Normalize(space + "." + name)) != null)
				return true;
		return false;
	}

	public void extractMethod()
	{
		if (Tree == null)
			return;
		TextRange selection = view.Selection;
		if (selection.StartLine == selection.EndLine && selection.StartColumn == selection.EndColumn)
			return;
		SyntaxNode node = Tree.Find(new TextPosition(selection.StartLine, selection.StartColumn), false);
		ClassMemberNode member = node == null ? null : (node.EnclosingMember() ?? node as ClassMemberNode);
		ContainerNode container = member == null ? null : member.EnclosingContainer();
		if (container == null)
			return;
		TextRange lines = new TextRange(selection.StartLine, 0, selection.EndLine, model.GetIndex(selection.EndLine));
		string body = model.GetNameOf(lines);
		string indent = body.Substring(0, body.Length - body.TrimStart(' ', '\t').Length);
		string name = "ExtractedMethod";
		BeginUpdate(container);
		try
		{
			// The method goes in first; the selected lines are then found through lineMap. Its implementation is
			// qualified as the class's others are (Scope.MethodQualifier: a generic class with its parameters, Box<T>).
			InsertMethod("method " + name + ";", true, "method " + (container is MarkerItem ? ((MarkerItem)container).MethodQualifier : container.Name) + "." + name + ";\r\nbegin\r\n" + body + "\r\nend;", false, AccessLevel.Private, false);
			model.ReplaceText(indent + name + ";", new TextRange(MapLine(lines.StartLine), 0, MapLine(lines.EndLine), lines.EndColumn));
		}
		finally
		{
			EndUpdate(true);
		}
	}
}
