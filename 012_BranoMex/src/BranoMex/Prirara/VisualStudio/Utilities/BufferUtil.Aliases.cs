// The buffer editor's names for the code model's (009) parse-tree declarations: the type
// declaration a node lies in (ContainerNode: what SyntaxNode.EnclosingContainer, the code model's
// FindName, answers; a class block, an enum, an alias or a delegate) is ParseTree.NamedSymbol; a class,
// record or interface declaration with a member body, into which members are inserted
// (MarkerItem), is ParseTree.Scope.
global using ContainerNode = ParseTree.NamedSymbol;
global using MarkerItem = ParseTree.Scope;
global using ContainerKind = ParseTree.ContainerKind;
// A member with a declaring type and a type of its own (MetaTypedMember: field, method, property,
// event; DeclaringType, MemberType) is CoreModel.MemberDefinition; a property (MetaProperty: ReadMethod,
// WriteMethod) CoreModel.IProperty.
global using MetaTypedMember = CoreModel.MemberDefinition;
global using MetaProperty = CoreModel.IProperty;
// Parse-tree nodes by the code model's class names: a node that is no code (TriviaNode: a comment,
// a directive block, skipped or list text; IsCodeNode false) is ParseTree.TokenGroupNode, a comment
// (CommentNode) ParseTree.CommentNode, an identifier (IdentifierNode) ParseTree.Identifier, a one-token node
// (TokenNode) ParseTree.TokenNode, a type section (TypeSection) ParseTree.TypeSection.
global using TriviaNode = ParseTree.TokenGroupNode;
global using CommentNode = ParseTree.CommentNode;
global using IdentifierNode = ParseTree.Identifier;
global using TokenNode = ParseTree.TokenNode;
global using TypeSection = ParseTree.TypeSection;
// An operator's declaration in a class (OperatorDeclarationNode: Header) is ParseTree.MethodNode, which a
// class body makes for "operator" as for the other routine keywords (ParseTree.Scope).
global using OperatorDeclarationNode = ParseTree.MethodNode;
// More nodes by the code model's class names: a class body (TypeBodyNode) ParseTree.TypeBodyNode, a keyword
// (KeywordNode) ParseTree.KeywordNode, an expression or statement node (ParseNode) ParseTree.ParseNode, a const
// section (ConstSectionNode) ParseTree.Clause.
global using TypeBodyNode = ParseTree.TypeBodyNode;
global using KeywordNode = ParseTree.KeywordNode;
global using ParseNode = ParseTree.ParseNode;
global using ConstSectionNode = ParseTree.Clause;
// The resolver's context at a node (ResolveContext: what CreateContext gives) is CodeCompletion.SymbolContext;
// the resolver as it instantiates a member's type for its owner (TypeFormatter.Instantiate) is the
// provider itself, CodeCompletion.CodeCompletionProvider.
global using ResolveContext = CodeCompletion.SymbolContext;
global using TypeFormatter = CodeCompletion.CodeCompletionProvider;
// What a resolved member's definition node comes from: a member built from source (SourceMember:
// its Node) is CodeCompletion.ISourceElement, a type declared in source, in one or more parts (SourceDeclarations:
// Declarations, GetNode) CodeCompletion.SourceClass.
global using SourceMember = CodeCompletion.ISourceElement;
global using SourceDeclarations = CodeCompletion.SourceClass;
// A type declared in source, whose declaration node go-to-definition navigates to (SourceTypeInfo:
// Node), is CodeCompletion.SourceTypeBase.
global using SourceTypeInfo = CodeCompletion.SourceTypeBase;
// A call's argument (Argument: IsVar, IsOut, Value) is ParseTree.Argument, and the expression it holds
// (ExpressionNode, what the resolver types) ParseTree.ParseNode.
global using Argument = ParseTree.Argument;
global using ExpressionNode = ParseTree.ParseNode;
// A list of members the resolver collects (MemberList: GetItem, Count, Clear) is CoreModel.MethodList, and
// a type's field lookup mask (VarFlags: All) CoreModel.TypeFindMethodsMask.
global using MemberList = CoreModel.MethodList;
global using VarFlags = CoreModel.TypeFindMethodsMask;
// A uses clause (UsesClauseNode) is ParseTree.NameListNode, and a type's generic parameter list
// (GenericParameterList, NamedSymbol.GenericParameters) ParseTree.ParameterList.
global using UsesClauseNode = ParseTree.NameListNode;
global using GenericParameterList = ParseTree.ParameterList;
// The language's keyword tables (Keywords: Reserved) are ParseTree.KeywordRegistry's.
global using Keywords = ParseTree.KeywordRegistry;
// A const section's declaration (ConstantNode, a child of ConstSectionNode = ParseTree.Clause) is ParseTree.ConstDeclaration.
global using ConstantNode = ParseTree.ConstDeclaration;
// What CollectAbstractMembers gathers (MemberFilter: Methods, Accessors) is CodeCompletion.LookupFlags.
global using MemberFilter = CodeCompletion.LookupFlags;
// A generic routine's "where" clause after its header (WhereClauseNode) is ParseTree.ConstraintClause.
global using WhereClauseNode = ParseTree.ConstraintClause;
// The node a "with" statement's header text is measured from (HeaderNode: FirstChild) is the
// statement's first child, its leading ParseTree.KeywordNode.
global using HeaderNode = ParseTree.KeywordNode;
