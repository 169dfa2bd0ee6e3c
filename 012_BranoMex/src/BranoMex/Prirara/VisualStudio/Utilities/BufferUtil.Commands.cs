namespace BranoMex.Prirara.VisualStudio.Utilities;

using SyntaxTree;

/// <summary>
/// The view filter's names for BufferUtil's commands and data-tip readings: toggleDeclaration
/// goes between a routine's declaration and its implementation (GoToInterface from an
/// implementation, else GoToImplementation); selectBlock selects the block at the caret
/// (GetBlockRange), selectScope the routine around it; getTextAtRowCol is the quick info at a
/// position; getPriorIdentifierPosition is the identifier that ends at a position, its first
/// column and its range. FindDeclaration is FindImplementation's other way: from a routine's
/// implementation to its declaration in the type (the unit's FindDeclaration), the target set on
/// the declaration's name.
/// </summary>
public partial class BufferUtil
{
	public void toggleDeclaration()
	{
		if (Tree == null)
			return;
		SyntaxNode node = Tree.Find(view.Caret, false);
		if (node != null && (node.NodeType == NodeKind.MethodImplementation || node.IsInside(NodeKind.MethodImplementation)))
			GoToInterface();
		else
			GoToImplementation();
	}

	public void selectBlock()
	{
		TextRange range = new TextRange();
		if (GetBlockRange(view.Caret, ref range))
			view.Selection = range;
	}

	public void selectScope()
	{
		if (Tree == null)
			return;
		SyntaxNode node = Tree.Find(view.Caret, false);
		ClassMemberNode member = node == null ? null : (node.EnclosingMember() ?? node as ClassMemberNode);
		if (member != null)
			view.Selection = new TextRange(member.GetStartPoint(), member.GetEndPoint(true));
	}

	public string getTextAtRowCol(TextPosition position)
	{
		return GetQuickInfo(position);
	}

	public void getPriorIdentifierPosition(TextPosition position, out string name, out int column, ref TextRange range)
	{
		name = GetWordBefore(position);
		column = position.Column - name.Length;
		range = new TextRange(position.Line, column, position.Line, position.Column);
	}

	public static SyntaxNode FindDeclaration(SyntaxNode implementation, MonoPathProvider resolver, NavigationTarget target)
	{
		ClassMemberNode member = implementation as ClassMemberNode;
		if (member == null || member.File == null)
			return null;
		NamedCodeNode declaration = member.File.FindDeclaration(member, resolver);
		if (declaration == null)
			return null;
		SyntaxNode name = declaration.Header == null ? null : (SyntaxNode)declaration.Header.Name;
		SyntaxNode result = name ?? declaration;
		target.Column = result.Token.Column;
		target.Line = result.Token.Line;
		return result;
	}
}
