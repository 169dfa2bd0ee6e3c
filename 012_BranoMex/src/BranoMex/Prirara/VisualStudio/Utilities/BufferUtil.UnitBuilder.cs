namespace BranoMex.Prirara.VisualStudio.Utilities;

using System;
using SyntaxTree;
using ParseTree;

/// <summary>
/// The buffer editor as the code model's unit builder (ParseTree.IUnitBuilder, what FileDocData hands the
/// designer's code provider): Reset and Complete open and close one update of the unit's first class
/// (BeginUpdate, EndUpdate), as the designer writes to the form's class; a method goes in through
/// InsertMethod, a field through InsertField, a rebound signature through ReplaceNode. The lookups
/// and the other members are reached by nothing here.
/// </summary>
public partial class BufferUtil
{
	void IUnitBuilder.Reset()
	{
		BeginUpdate(FirstClass(Tree));
	}

	void IUnitBuilder.Complete(bool force)
	{
		EndUpdate(force);
	}

	void IUnitBuilder.BindType(SyntaxNode node, string typeName)
	{
		ReplaceNode(node, typeName);
	}

	SourcePosition IUnitBuilder.AddDeclarationInt(string implementation, bool implementationAtStart, string declaration, bool declarationAtEnd, ScopeKind level, bool bySection)
	{
		int lines = CountLineBreaks(implementation.Trim());
		TextPosition start = InsertMethod(declaration, declarationAtEnd, implementation, implementationAtStart, ToAccess(level), bySection);
		SourcePosition added = start;
		added.EndLine = start.Line + lines;
		return added;
	}

	void IUnitBuilder.AddProperty(string declaration, bool atEnd, ScopeKind level, bool bySection)
	{
		InsertField(declaration, atEnd, ToAccess(level), bySection);
	}

	void IUnitBuilder.RemoveField(FieldNode field, string name)
	{
		RemoveNode(field);
	}

	void IUnitBuilder.AddUnterminated(string text)
	{
		AddCode(text, false, false);
	}

	static MarkerItem FirstClass(SyntaxNode node)
	{
		// A class declared forward ("class;"), one with no members ("class(Exception);") and a class reference have no body; a record or interface is no form class.
		if (node == null || node is MarkerItem && ((MarkerItem)node).TypeBody != null && node.NodeType == NodeKind.ClassDeclaration)
			return (MarkerItem)node;
		foreach (SyntaxNode child in node)
		{
			MarkerItem found = FirstClass(child);
			if (found != null)
				return found;
		}
		return null;
	}

	static AccessLevel ToAccess(ScopeKind level)
	{
		switch (level)
		{
			case ScopeKind.Private: return AccessLevel.Private;
			case ScopeKind.Protected: return AccessLevel.Protected;
			case ScopeKind.Assembly: return AccessLevel.Assembly;
			case ScopeKind.AssemblyAndProtected: return AccessLevel.AssemblyAndProtected;
			case ScopeKind.AssemblyOrProtected: return AccessLevel.AssemblyOrProtected;
			case ScopeKind.Public: return AccessLevel.Public;
			default: return AccessLevel.None;
		}
	}

	static Exception NoCaller(string member)
	{
		return new NotSupportedException("IUnitBuilder." + member + ": not reached by this code (the designer's write-back, FirstPassViewSetUpdater, has no builders set)");
	}

	void IUnitBuilder.AddSymbol(NamedSymbol symbol) { throw NoCaller("AddSymbol"); }
	void IUnitBuilder.BindMemberType(SyntaxNode node, string typeName, bool exactMatch) { throw NoCaller("BindMemberType"); }
	SourcePosition IUnitBuilder.FindLocal(string name, bool exactMatch, ScopeKind scope, bool recursive) { throw NoCaller("FindLocal"); }
	SourcePosition IUnitBuilder.FindField(string name, bool exactMatch, ScopeKind scope, bool recursive) { throw NoCaller("FindField"); }
	SourcePosition IUnitBuilder.FindParameter(MethodDeclaration method, string name) { throw NoCaller("FindParameter"); }
	SourcePosition IUnitBuilder.FindMember(string typeName, bool typeExact, string memberName, bool memberExact, ScopeKind scope, bool recursive) { throw NoCaller("FindMember"); }
	SourcePosition IUnitBuilder.FindType(string typeName, bool typeExact, ScopeKind scope, bool recursive) { throw NoCaller("FindType"); }
	SourcePosition IUnitBuilder.FindGlobal(string memberName, bool memberExact, bool recursive) { throw NoCaller("FindGlobal"); }
	SourcePosition IUnitBuilder.FindConstant(string name, bool exactMatch, ScopeKind scope, bool recursive) { throw NoCaller("FindConstant"); }
	void IUnitBuilder.SetFieldType(FieldNode field, string typeName) { throw NoCaller("SetFieldType"); }
	void IUnitBuilder.Attach(SyntaxNode node, SyntaxNode context) { throw NoCaller("Attach"); }
	void IUnitBuilder.AddComment(string text) { throw NoCaller("AddComment"); }
	void IUnitBuilder.AddImport(string namespaceName, string alias) { throw NoCaller("AddImport"); }
	void IUnitBuilder.WriteIfdefStatements(SyntaxNode node, ElementKind kind) { throw NoCaller("WriteIfdefStatements"); }
	void IUnitBuilder.WriteUnterminatedStatementAroundBrackets(string statement, bool atStart, bool bySection) { throw NoCaller("WriteUnterminatedStatementAroundBrackets"); }
}
