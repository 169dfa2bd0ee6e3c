// The buffer's names for a type's where clause and header (AddConstraints): the where clause it
// inserts before (ConstraintNode, what ParameterList.WhereClause gives) is 009's b.ConstraintClause,
// and a class declaration's header (ClassDeclarationNode: the ancestor list's end and the type
// keyword) b.IClassDeclarationHeader, which b.Scope implements.
global using ConstraintNode = b.ConstraintClause;
global using ClassDeclarationNode = b.IClassDeclarationHeader;

public static class ConstraintClauseOwner
{
	extension(b.ParameterList generics)
	{
		/// <summary>The where clause written for a generic parameter list's declaration (a ConstraintClause among its owner's children); null when none is written.</summary>
		public b.ConstraintClause WhereClause
		{
			get
			{
				b.SyntaxNode owner = generics.Parent;
				if (owner == null)
					return null;
				foreach (b.SyntaxNode child in owner.Children)
					if (child is b.ConstraintClause clause)
					    return clause;
				return null;
			}
		}
	}
}
