namespace BranoMex.Prirara.VisualStudio.Utilities;

using SyntaxTree;

/// <summary>
/// The view filter's "synchronize signatures" command: the routine at the caret (its declaration
/// in the type or its implementation) gives its parameter list and result type to the other one,
/// found as DeleteMethod finds the pair.
/// </summary>
public partial class BufferUtil
{
	public void syncSignatures()
	{
		if (Tree == null)
			return;
		SyntaxNode node = Tree.Find(view.Caret, false);
		if (node == null)
			return;
		ParseTree.MethodHeaderNode from;
		ParseTree.MethodHeaderNode to;
		ContainerNode container;
		if (node.IsInside(NodeKind.MethodImplementation) || node.NodeType == NodeKind.MethodImplementation)
		{
			ClassMemberNode implementation = node.EnclosingMember();
			if (implementation == null && node is ClassMemberNode)
				implementation = (ClassMemberNode)node;
			if (implementation == null || implementation.Header == null || implementation.Header.Name == null)
				return;
			NamedCodeNode declaration = Tree.FindDeclaration(implementation, Resolver, true, true);
			if (declaration == null)
				return;
			from = implementation.Header;
			to = declaration.Header;
			container = declaration.EnclosingContainer();
		}
		else if (node.IsInside(NodeKind.MethodDeclaration) || node.NodeType == NodeKind.MethodDeclaration)
		{
			NamedCodeNode declaration = node.FindParent(NodeKind.MethodDeclaration) as NamedCodeNode;
			if (declaration == null && node.NodeType == NodeKind.MethodDeclaration)
				declaration = (NamedCodeNode)node;
			if (declaration == null || declaration.Header == null || declaration.Header.Name == null)
				return;
			ClassMemberNode implementation = declaration.File.FindImplementation(declaration, Resolver, true, true);
			if (implementation == null)
				return;
			from = declaration.Header;
			to = implementation.Header;
			container = declaration.EnclosingContainer();
		}
		else
			return;
		if (from == null || to == null || to.Name == null)
			return;
		BeginUpdate(container);
		try
		{
			// The result type comes after the parameters on the line, so it is written first and
			// the parameters' columns stay as the tree gives them; it is written to the model
			// directly, as ReplaceNode would mark its line modified and stop the parameters' edit.
			SyntaxNode fromResult = from.ReturnType as SyntaxNode;
			SyntaxNode toResult = to.ReturnType as SyntaxNode;
			if (fromResult != null && toResult != null)
				model.ReplaceText(fromResult.GetString(true).Trim(), new TextRange(MapPosition(toResult.GetStartPoint()), MapPosition(toResult.GetEndPoint())));
			if (from.Parameters != null && to.Parameters != null)
				ReplaceNode(to.Parameters, from.Parameters.GetString(true));
			else if (from.Parameters != null)
				InsertAtNode(to.Name, from.Parameters.GetString(true), false);
			else if (to.Parameters != null)
				RemoveNode(to.Parameters);
		}
		finally
		{
			EndUpdate(false);
		}
	}
}
