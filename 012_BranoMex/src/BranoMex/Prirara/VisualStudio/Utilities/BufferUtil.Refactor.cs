namespace BranoMex.Prirara.VisualStudio.Utilities;

using System;
using SyntaxTree;

/// <summary>
/// The view filter's "format document" command: each line is indented again by its block depth
/// (two columns a level), a line opening a block (begin, try, case, repeat, record, class) adding
/// one level for the lines after it and a line closing one (end, until) taking it away before
/// itself; the edits go through the buffer's ReplaceText.
/// </summary>
public partial class BufferUtil
{
	private static readonly string[] blockOpeners = { "begin", "try", "case", "repeat", "record", "class" };
	private static readonly string[] blockClosers = { "end", "until" };

	public void formatDocument()
	{
		int depth = 0;
		for (int line = 0; line < model.LineCount; line++)
		{
			string text = model.GetNameAt(line);
			string content = text.TrimStart(' ', '\t');
			string[] words = content.ToLowerInvariant().Split(new char[] { ' ', '\t', ';', '(', ')', '.', ':' }, StringSplitOptions.RemoveEmptyEntries);
			int opened = 0;
			foreach (string word in words)
			{
				if (Array.IndexOf(blockOpeners, word) >= 0)
					opened++;
				else if (Array.IndexOf(blockClosers, word) >= 0)
					opened--;
			}
			int leading = words.Length > 0 && Array.IndexOf(blockClosers, words[0]) >= 0 ? 1 : 0;
			depth = Math.Max(0, depth - leading);
			string indented = content.Length == 0 ? "" : new string(' ', depth * 2) + content;
			if (indented != text)
				model.ReplaceText(indented, new TextRange(line, 0, line, text.Length));
			depth = Math.Max(0, depth + opened + leading);
		}
	}
}
