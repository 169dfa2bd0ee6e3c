namespace BranoMex.Prirara.VisualStudio.Utilities;

using System;
using System.Collections.Generic;
using SyntaxTree;

/// <summary>
/// The fields BufferUtil.cs reads and writes: the buffer it edits (model) and the view (view,
/// null for a buffer edited without one), the Enter-key rules (commands), the Changed handlers,
/// and the state of one update of a class body (BeginUpdate to EndUpdate): the class
/// (currentContainer), where each visibility's members go (insertionPoints; sectionPoints for
/// members that open their own visibility section, and defaultAccess, the first section found),
/// the fields to remove (pendingRemovals), each old line's new line (lineMap), and a rename's
/// ranges (renameRanges).
/// </summary>
public partial class BufferUtil
{
	private IDesignModel model;
	private EditorView view;
	private BufferCommandList commands;
	private EventHandler changed;
	private AccessLevel defaultAccess;
	private ContainerNode currentContainer;
	private InsertionPoint[] insertionPoints;
	private InsertionPoint[] sectionPoints;
	private Dictionary<VariableDeclarationNode, List<string>> pendingRemovals;
	private int[] lineMap;
	private RangeMap renameRanges;
}

/// <summary>
/// BufferUtil's Enter-key rules, in the order they are tried: Match gives the first rule that
/// handles the token (the keyword that opened the block before the caret) and the line that
/// token is on, or null.
/// </summary>
public class BufferCommandList : List<BufferCommand>
{
	public BufferCommand Match(BufferUtil buffer, TextPosition position, ParseContext context, out int line)
	{
		foreach (BufferCommand command in this)
		{
			int length;
			if (command.HandlesToken(buffer, position, context, out length))
			{
				line = context.Token.StartLine;
				return command;
			}
		}
		line = -1;
		return null;
	}
}
