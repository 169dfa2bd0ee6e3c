// The buffer editor's names for the code model's (009) parse-tree declarations: the type
// declaration a node lies in (ContainerNode: what SyntaxNode.EnclosingContainer, the code model's
// FindName, answers; a class block, an enum, an alias or a delegate) is b.NamedSymbol; a class,
// record or interface declaration with a member body, into which members are inserted
// (MarkerItem), is b.Scope.
global using ContainerNode = b.NamedSymbol;
global using MarkerItem = b.Scope;
global using ContainerKind = b.ContainerKind;
// A member with a declaring type and a type of its own (MetaTypedMember: field, method, property,
// event; DeclaringType, MemberType) is CoreModel.MemberDefinition; a property (MetaProperty: ReadMethod,
// WriteMethod) CoreModel.IProperty.
global using MetaTypedMember = CoreModel.MemberDefinition;
global using MetaProperty = CoreModel.IProperty;
// Parse-tree nodes by the code model's class names: a node that is no code (TriviaNode: a comment,
// a directive block, skipped or list text; IsCodeNode false) is b.TokenGroupNode, a comment
// (CommentNode) b.CommentNode, an identifier (IdentifierNode) b.Identifier, a one-token node
// (TokenNode) b.TokenNode, a type section (TypeSection) b.TypeSection.
global using TriviaNode = b.TokenGroupNode;
global using CommentNode = b.CommentNode;
global using IdentifierNode = b.Identifier;
global using TokenNode = b.TokenNode;
global using TypeSection = b.TypeSection;
// An operator's declaration in a class (OperatorDeclarationNode: Header) is b.MethodNode, which a
// class body makes for "operator" as for the other routine keywords (b.Scope).
global using OperatorDeclarationNode = b.MethodNode;
// More nodes by the code model's class names: a class body (TypeBodyNode) b.TypeBodyNode, a keyword
// (KeywordNode) b.KeywordNode, an expression or statement node (ParseNode) b.ParseNode, a const
// section (ConstSectionNode) b.Clause.
global using TypeBodyNode = b.TypeBodyNode;
global using KeywordNode = b.KeywordNode;
global using ParseNode = b.ParseNode;
global using ConstSectionNode = b.Clause;
// The resolver's context at a node (ResolveContext: what CreateContext gives) is a.SymbolContext;
// the resolver as it instantiates a member's type for its owner (TypeFormatter.Instantiate) is the
// provider itself, a.CodeCompletionProvider.
global using ResolveContext = a.SymbolContext;
global using TypeFormatter = a.CodeCompletionProvider;
// What a resolved member's definition node comes from: a member built from source (SourceMember:
// its Node) is a.ISourceElement, a type declared in source, in one or more parts (SourceDeclarations:
// Declarations, GetNode) a.SourceClass.
global using SourceMember = a.ISourceElement;
global using SourceDeclarations = a.SourceClass;
// A type declared in source, whose declaration node go-to-definition navigates to (SourceTypeInfo:
// Node), is a.SourceTypeBase.
global using SourceTypeInfo = a.SourceTypeBase;
// A call's argument (Argument: IsVar, IsOut, Value) is b.Argument, and the expression it holds
// (ExpressionNode, what the resolver types) b.ParseNode.
global using Argument = b.Argument;
global using ExpressionNode = b.ParseNode;
// A list of members the resolver collects (MemberList: GetItem, Count, Clear) is CoreModel.MethodList, and
// a type's field lookup mask (VarFlags: All) CoreModel.TypeFindMethodsMask.
global using MemberList = CoreModel.MethodList;
global using VarFlags = CoreModel.TypeFindMethodsMask;
// A uses clause (UsesClauseNode) is b.NameListNode, and a type's generic parameter list
// (GenericParameterList, NamedSymbol.GenericParameters) b.ParameterList.
global using UsesClauseNode = b.NameListNode;
global using GenericParameterList = b.ParameterList;
// The language's keyword tables (Keywords: Reserved) are b.KeywordRegistry's.
global using Keywords = b.KeywordRegistry;
// A const section's declaration (ConstantNode, a child of ConstSectionNode = b.Clause) is b.ConstDeclaration.
global using ConstantNode = b.ConstDeclaration;
// What CollectAbstractMembers gathers (MemberFilter: Methods, Accessors) is a.LookupFlags.
global using MemberFilter = a.LookupFlags;
// A generic routine's "where" clause after its header (WhereClauseNode) is b.ConstraintClause.
global using WhereClauseNode = b.ConstraintClause;
// The node a "with" statement's header text is measured from (HeaderNode: FirstChild) is the
// statement's first child, its leading b.KeywordNode.
global using HeaderNode = b.KeywordNode;
