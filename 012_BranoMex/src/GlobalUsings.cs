// The part's files use each other's namespaces without a using directive for them; these make
// them visible in every file.
global using App.Interop;
global using App.Lookup;
global using App.Levels;
global using BuildNotifier;
global using EditorSupport;
global using BranoMex.Prirara.VisualStudio;
global using BranoMex.Prirara.VisualStudio.Language;
global using BranoMex.Prirara.VisualStudio.Utilities;
global using BranoMex.Prirara.VisualStudio.Properties;
global using SyntaxTree;
global using Design;
global using BranoMex.Prirara.Everwood;
// The type the code model's elements wrap (TypeBaseClass's symbol, a namespace's or container's
// item, a type reference's declaration) and the editor's MetaType (ParentType, Interfaces,
// HasVar(access, name), what the resolver's FindType returns; the document holder's TypeReference)
// is the compiler's type:
global using TypeSymbol = CoreModel.TypeReference;
global using INamespaceOrPseudoNamespace = CoreModel.TypeReference;
global using ITypeDeclaration = CoreModel.TypeReference;
global using MetaType = CoreModel.TypeReference;
global using TypeReference = CoreModel.TypeReference;
// A node of the parse tree is 009's ParseTree.SyntaxNode (Find(position, beforeCaret), PrevSibling(codeOnly),
// GetStartPoint/GetEndPoint(codeOnly), enumerable over its children); its NodeType is a
// ParseTree.MessageCode, which the editor code names NodeKind:
global using NodeKind = ParseTree.MessageCode;
// One member of a type as the type lists it (TypeReference.GetMembers(ref ...) fills the array a
// member collection reads) is CoreModel.MemberEntry; a member element keeps it as its MemberInfo:
global using IMemberElement = CoreModel.MemberEntry;
// A method as the code model's method, event and delegate elements hold it (its key in the
// element cache, an event's add and remove methods, a delegate's Invoke with its Result) is
// CoreModel.MethodSymbol:
global using ElementKey = CoreModel.MethodSymbol;
// Completion: a list item (EditContext, what IDEListItemCollection holds) is 009's
// ParseTree.CompletionItem, its kind (ჲ) ParseTree.Operator, the plain item made from kind, name and info (ჱ)
// ParseTree.CompletionItem2, an item that gives member code (CodeListItem) ParseTree.MemberCodeProvider, and one
// member's code to insert (ExecutionStep, what GetMemberCode returns) Configuration.ParseOptions:
global using EditContext = ParseTree.CompletionItem;
global using ჲ = ParseTree.Operator;
global using ჱ = ParseTree.CompletionItem2;
// A token's kind (a token item's Kind, which the editor code also reads as Code and Keyword; the
// kind a buffer command or keyword rule reacts to) is the scanner's Tokens.TokenKind:
global using TokenId = Tokens.TokenKind;
global using Keyword = Tokens.TokenKind;
global using TokenCode = Tokens.TokenKind;
// A project reference's kind (ProjectInfo.RefType) is the project model's:
global using ReferenceKind = global::Project.References.ReferenceKind;
// The view a BufferUtil edits in (EditorView) is Editing.ITextNavigator, and where a go-to command
// sends it (NavigationTarget) a SyntaxTree.TextSelection:
global using EditorView = Editing.ITextNavigator;
global using NavigationTarget = SyntaxTree.TextSelection;
// What a matching-pair highlight stands on (the code window manager's BraceMatchKind):
global using BraceMatchKind = SyntaxTree.PairKind;
// A method header's kind (constructor, finalizer, method, function, ...; BufferUtil reads it) is
// the code model's ParseTree.MethodKind:
global using MethodKind = ParseTree.MethodKind;
// The editing code's names for the compiler's members (BufferUtil writes member headers and quick
// info from them): what a name resolves to (MetaMember: a member, a type, a parameter; its Name)
// is CoreModel.Symbol, an event (MetaEvent) CoreModel.IEvent, a field (MetaField) CoreModel.FieldSymbol, a parameter
// (MetaParameter) CoreModel.ParameterSymbol
// and its modifier (ParameterModifier: Var, Out) CoreModel.ParameterMode, a member with parameters
// (MetaParameterized) CoreModel.IParameterizedMember; a type's member entry's kind (the code model's
// MemberKind: Method, Constructor, Event, Field, Property) is CoreModel.MemberEntryKind:
global using MetaMember = CoreModel.Symbol;
global using MetaEvent = CoreModel.IEvent;
global using MetaField = CoreModel.FieldSymbol;
global using MetaParameter = CoreModel.ParameterSymbol;
global using ParameterModifier = CoreModel.ParameterMode;
global using MetaParameterized = CoreModel.IParameterizedMember;
global using MemberKind = CoreModel.MemberEntryKind;
// What one member's code to insert is (completion's ExecutionStep.Kind: Property, Event, Field,
// Method) is the code model's Configuration.Verbosity:
global using StepKind = Configuration.Verbosity;
// The code model's method element reads its method through the names of the compiler's model:
// a member with a name (INamedElement) or an owner (IOwnedElement: Owner = DeclaringType) is
// CoreModel.MemberDefinition, a method with a result (IBlockElement: ReturnType = Result) CoreModel.MethodSymbol,
// a method list CoreModel.MethodList and the lookup mask (AccessibilityKind) CoreModel.TypeFindMethodsMask:
global using INamedElement = CoreModel.MemberDefinition;
global using IOwnedElement = CoreModel.MemberDefinition;
global using IBlockElement = CoreModel.MethodSymbol;
global using MethodList = CoreModel.MethodList;
global using AccessibilityKind = CoreModel.TypeFindMethodsMask;
// The input dialog the view filter asks a new class name with (InputBox.Show) is
// BuildNotifier.GenericInputForm:
global using InputBox = BuildNotifier.GenericInputForm;
// The code model's parameter collection reads its method's parameters through the model: a member
// with parameters (IParametersProvider) is CoreModel.IParameterizedMember, a parameter (Parameter, what a
// parameter element wraps) CoreModel.ParameterSymbol:
global using IParametersProvider = CoreModel.IParameterizedMember;
global using Parameter = CoreModel.ParameterSymbol;
// ProjectInfo's and the code models' names for the editor's name helpers:
global using NameUtils = BranoMex.Prirara.VisualStudio.Utilities.NameUtil;
global using Names = BranoMex.Prirara.VisualStudio.Utilities.NameUtil;
// A source file of the code model that a project item (Item.Kind) holds is 009's ParseTree.CodeDocument:
global using ItemKind = ParseTree.CodeDocument;
