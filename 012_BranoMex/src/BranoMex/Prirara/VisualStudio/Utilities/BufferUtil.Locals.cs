namespace BranoMex.Prirara.VisualStudio.Utilities;

using System.Collections.Generic;

public partial class BufferUtil
{
	/// <summary>
	/// Adds the names of the local variables a node declares that are visible on the line: a
	/// declaration's names (a var statement's or var section's entries, ParseTree.LocalDeclaration), and
	/// the declarations of the statements under a node that spans the line or is itself a var
	/// statement or section (CollectLocals). A node that starts after the line declares nothing
	/// visible yet; a block that ended before it hides its own variables.
	/// </summary>
	private void CollectNames(SyntaxNode node, int line, List<string> names)
	{
		if (node == null || node.GetStartPoint().Line > line)
			return;
		ParseTree.LocalDeclaration declaration = node as ParseTree.LocalDeclaration;
		if (declaration != null)
		{
			foreach (ParseTree.QualifiedName name in declaration.Names)
				names.Add(name.GetString(false));
			return;
		}
		if (node is ParseTree.LocalVarStatement || node is ParseTree.VariableSection || node.GetEndPoint().Line >= line)
			CollectLocals(node, line, names);
	}
}
