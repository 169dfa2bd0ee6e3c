// The buffer's names for a type's where clause and header (AddConstraints): the where clause it
// inserts before (ConstraintNode, what ParameterList.WhereClause gives) is 009's ParseTree.ConstraintClause,
// and a class declaration's header (ClassDeclarationNode: the ancestor list's end and the type
// keyword) ParseTree.IClassDeclarationHeader, which ParseTree.Scope implements.
global using ConstraintNode = ParseTree.ConstraintClause;
global using ClassDeclarationNode = ParseTree.IClassDeclarationHeader;

public static class ConstraintClauseOwner
{
	extension(ParseTree.ParameterList generics)
	{
		/// <summary>The where clause written for a generic parameter list's declaration (a ConstraintClause among its owner's children); null when none is written.</summary>
		public ParseTree.ConstraintClause WhereClause
		{
			get
			{
				ParseTree.SyntaxNode owner = generics.Parent;
				if (owner == null)
					return null;
				foreach (ParseTree.SyntaxNode child in owner.Children)
					if (child is ParseTree.ConstraintClause clause)
					    return clause;
				return null;
			}
		}
	}
}
