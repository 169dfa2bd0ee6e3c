/*
 * Declares the contracts for code elements seen by code completion, along with small enums.
 * ICodeElement combines node, member and core-node views of a member. It adds checks for renaming,
 * deleting, moving and extracting, plus the member's owner, index, enclosing method declaration
 * and generic parameters. INodeElement exposes a syntax node, its source text and a validity
 * check. Field and event elements add an index, and an owner or a read-only flag, to their core
 * symbols.
 */
namespace CodeCompletion {
    public interface ICodeElement : INodeElement, IMemberElement, CoreModel.ICodeNode {
        bool CanRename();
        bool CanDelete();
        bool CanMove();
        bool CanRenameTo(string name);
        bool CanExtract();
        ParseTree.NamedSymbol Owner { get; }
        int Index { get; }
        ParseTree.MethodDeclaration Scope { get; }
        // Whether the member is an iterator (the statement completion offers "yield" in one).
        bool IsIterator();
        // Every code element is a method (CoreModel.MethodSymbol), which answers this.
        int GenericParameterCount { get; }
        CoreModel.GenericParameterSymbol GetGenericParameter(int index);
    }

    public interface INodeElement {
        bool IsValid();
        ParseTree.SyntaxNode Node { get; }
        string SourceText { get; }
    }

    public interface IFieldElement : CoreModel.IVariable {
        int Index { get; }
        ParseTree.NamedSymbol Owner { get; }
    }

    public interface IEventElement : CoreModel.IEventSymbol {
        int Index { get; }
        bool IsReadOnly { get; }
    }

    public enum ActivationState : int {
        Inactive = 0, Active = 1
    }

    [System.Flags]
    public enum LookupOptions : int {
        None = 0, IncludeHidden = 1
    }

    public enum MatchMode : int {
        Exact = 0, Prefix = 1
    }

    public enum CodeElementKind : int {
        Field = 0, Property = 1, Event = 2, Method = 3
    }

    internal enum LoggingMode : int {
        Off = 0, On = 1
    }
}
