namespace ParseTree {
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Read and write access are held separately, so a property can differ in how it may be read and
  /// written.
  /// </summary>
  public interface IPropertyFlags {
    bool IsEnabled { get; set; }
    BranoMex.Prirara.CodeModel.PropertyAccess ReadAccess { get; set; }
    BranoMex.Prirara.CodeModel.PropertyAccess WriteAccess { get; set; }
    bool IsStatic { get; set; }
    bool IsVirtual { get; set; }
    bool IsAbstract { get; set; }
    bool IsSealed { get; set; }
    bool IsOverride { get; set; }
    bool IsFinal { get; set; }
  }

  /// <summary>
  /// Every lookup returns a SourcePosition rather than a node, so a caller reads where a symbol is
  /// declared, not the symbol itself.
  /// </summary>
  public interface IUnitBuilder {
    void Reset();
    void AddSymbol(NamedSymbol symbol);
    /// <summary>
    /// force defaults to false, so a plain Complete() call is the unforced form.
    /// </summary>
    void Complete(bool force = false);
    void BindType(SyntaxNode node, string typeName);
    void BindMemberType(SyntaxNode node, string typeName, bool exactMatch);
    /// <summary>
    /// exactMatch, scope and recursive together narrow a search; the same three appear on the
    /// field, type, member and constant lookups so they can be combined the same way.
    /// </summary>
    SourcePosition FindLocal(string name, bool exactMatch, ScopeKind scope, bool recursive);
    SourcePosition FindField(string name, bool exactMatch, ScopeKind scope, bool recursive);
    /// <summary>
    /// Parameters are looked up within one method only, so no scope or recursion flag applies.
    /// </summary>
    SourcePosition FindParameter(MethodDeclaration method, string name);
    /// <summary>
    /// Type name and member name each carry their own exact-match flag, so one can be matched
    /// exactly and the other loosely.
    /// </summary>
    SourcePosition FindMember(string typeName, bool typeExact, string memberName, bool memberExact, ScopeKind scope, bool recursive);
    SourcePosition FindType(string typeName, bool typeExact, ScopeKind scope, bool recursive);
    /// <summary>
    /// Globals take no scope, since the search is not tied to one.
    /// </summary>
    SourcePosition FindGlobal(string memberName, bool memberExact, bool recursive);
    SourcePosition FindConstant(string name, bool exactMatch, ScopeKind scope, bool recursive);
    void Remove(SyntaxNode node);
    void SetFieldType(FieldNode field, string typeName);
    void Attach(SyntaxNode node, SyntaxNode context);
    int MapLine(int line);
    void AddComment(string text);
    void AddImport(string namespaceName, string alias);
    /// <summary>The form designer's write-back (FormDesigner.FirstPassViewSetUpdater): adds text as it stands, with no terminator of its own.</summary>
    void AddUnterminated(string text);
    /// <summary>Adds a method: its implementation text and its declaration (signature) in the class at the access level; returns the place of the added node (Line..EndLine).</summary>
    SourcePosition AddDeclarationInt(string implementation, bool implementationAtStart, string declaration, bool declarationAtEnd, ScopeKind level, bool bySection);
    /// <summary>Adds a field declaration to the class at the access level.</summary>
    void AddProperty(string declaration, bool atEnd, ScopeKind level, bool bySection);
    /// <summary>Takes the name out of the field node (the whole node when it is its only name).</summary>
    void RemoveField(FieldNode field, string name);
    /// <summary>Writes the conditional directive of the given kind around the node's statements.</summary>
    void WriteIfdefStatements(SyntaxNode node, ElementKind kind);
    /// <summary>Writes the statement inside the brackets of the conditional block last written.</summary>
    void WriteUnterminatedStatementAroundBrackets(string statement, bool atStart, bool bySection);
  }

  public interface IReadOnlyState {
    bool IsReadOnly { get; }
  }

  /// <summary>
  /// A source hands out its builder on request and raises Changed so listeners know to rebuild.
  /// </summary>
  public interface IBuildSource {
    IUnitBuilder GetBuilder();
    event ItemEventHandler Changed;
  }

  /// <summary>What an item event carries beyond its sender (the build source's Changed).</summary>
  public class ItemEventArgs : EventArgs {
  }

  public delegate void ItemEventHandler(object sender, ItemEventArgs e);

  /// <summary>What a change event carries beyond its sender.</summary>
  public class ChangeEventArgs : EventArgs {
  }

  public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);

  /// <summary>
  /// LinkState reports how far the link to Item has got, so check it before relying on Item.
  /// </summary>
  public interface ILinkedItem {
    SyntaxNode Item { get; }
    LinkState LinkState { get; }
  }

  public interface IMethodImplementation {
    MethodHeaderNode Header { get; }
    DeclarationList Declarations { get; }
    BlockNode Body { get; set; }
    VariableSection Locals { get; }
    List<Parameter> Parameters { get; }
    List<Clause> Clauses { get; }
    List<MethodDeclaration> NestedMethods { get; }
  }

  public interface IScopeRange {
    QualifiedName Start { get; }
    NamedSymbol End { get; }
  }

  /// <summary>
  /// GetText takes the completion provider, so the same fragment can give different text under
  /// different providers.
  /// </summary>
  public interface ICodeFragment {
    IReturnReference GetItem(int index);
    string GetText(CodeCompletion.CodeCompletionProvider provider);
    int Count { get; }
    QualifiedName Code { get; }
    bool IsValid { get; }
    bool IsEmpty { get; }
    NamedSymbol Scope { get; }
    CoreModel.AccessLevel Info { get; }
    bool HasErrors { get; }
  }

  public interface ITargetReference {
    bool Matches(string name);
    SyntaxNode Target { get; }
    MessageCode Kind { get; }
  }

  public interface IMethodHeaderProvider {
    bool IsApplicable(SyntaxNode context);
    MethodHeaderNode Header { get; }
  }

  public interface IIndexerProvider {
    IndexerDeclaration Indexer { get; }
  }

}
