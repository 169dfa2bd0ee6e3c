// The global usings whose targets do not compile yet (the part's left-out classes and 009's
// closure); each moves to GlobalUsings.cs when its target is in the build.
// The part's files use each other's namespaces without a using directive for them; these make
// them visible in every file.
global using Editing;
// The DTE code model names one class several ways; every name points at the fullest class.
// The model (elements take it as their first constructor argument):
global using ProjectNode = CodeModelImpl;
global using OxyCodeElementManager = CodeModelImpl;
global using ICodeModelBase = CodeModelImpl;
global using CodeModelBase = CodeModelImpl;
// The model of one file:
global using FileCodeModelImpl = BranoMex.Prirara.VisualStudio.Language.FileCodeModel;
global using DocumentCodeModel = BranoMex.Prirara.VisualStudio.Language.FileCodeModel;
global using OxyFileCodeModel = BranoMex.Prirara.VisualStudio.Language.FileCodeModel;
// The base of element collections (ctor(model, parent), GetItem(int), Count):
global using ElementsBase = CodeElementCollection;
global using CodeElementsBase = CodeElementCollection;
// The base of every element (Model, Parent, DTE); the model's cache holds it:
global using BaseElement = CodeObject;
global using CodeModelObject = CodeObject;
global using CodeModelItem = CodeObject;
// A source file of the code model (the "syntax document" the editor, the project and the file
// code model hold) is 009's ParseTree.CodeDocument; the project's model that owns the documents and
// resolves their names (the "MonoPathProvider", created with the project file's name and no
// loader) is 009's CodeCompletion.CodeCompletionProvider:
global using MonoPathProvider = CodeCompletion.CodeCompletionProvider;
// A node of the parse tree is 009's ParseTree.SyntaxNode (Find(position, beforeCaret), PrevSibling(codeOnly),
// GetStartPoint/GetEndPoint(codeOnly), enumerable over its children); its NodeType is a
// ParseTree.MessageCode, which the editor code names NodeKind:
global using SyntaxNode = ParseTree.SyntaxNode;
// The parsed file (a document's Tree, the root the editor searches and the code model's node
// lookups start from) is 009's ParseTree.CompilationUnit:
global using CodeFile = ParseTree.CompilationUnit;
// Completion: a list item (EditContext, what IDEListItemCollection holds) is 009's
// ParseTree.CompletionItem, its kind (ჲ) ParseTree.Operator, the plain item made from kind, name and info (ჱ)
// ParseTree.CompletionItem2, an item that gives member code (CodeListItem) ParseTree.MemberCodeProvider, and one
// member's code to insert (ExecutionStep, what GetMemberCode returns) Configuration.ParseOptions:
global using CodeListItem = ParseTree.MemberCodeProvider;
global using ExecutionStep = Configuration.ParseOptions;
// A document's compile result, which CommandRouter hands to each EditorBase (CompilationResult,
// ParseResult, FileNode; a code document's Unit and LatestCompileResult)
// is the parsed file, 009's ParseTree.CompilationUnit; the event that carries it when a parse or compile
// finishes (ParsedEventArgs with Root, CompilationFinishedEventArgs with Result) is
// 009's ParseTree.CompilationUnitEventArgs (009: those three names of its CompilationUnit):
global using CompilationResult = ParseTree.CompilationUnit;
global using ParseResult = ParseTree.CompilationUnit;
global using FileNode = ParseTree.CompilationUnit;
global using ParsedEventArgs = ParseTree.CompilationUnitEventArgs;
global using CompilationFinishedEventArgs = ParseTree.CompilationUnitEventArgs;
// A code document's notice that its code model was built (BuildNotifierForm's ProgressPayload):
global using ProgressPayload = ParseTree.CompilationUnitEventArgs;
// The designer's base classes (DesignerCore.DesignerDocDataBase, DocumentCommonDesigner,
// CodeEditorBase), which Language's doc data classes and BufferUtil use without a using:
global using DesignerCore;
// A method's implementation in the source (ClassMemberNode: its Header and Body; what
// CompilationUnit.FindImplementation gives) is 009's ParseTree.MethodDeclaration, and its declaration in
// the class (NamedCodeNode: what FindDeclaration gives) ParseTree.MethodNode:
global using ClassMemberNode = ParseTree.MethodDeclaration;
global using NamedCodeNode = ParseTree.MethodNode;
// A code document's Parsed event handler (the view filter and code window manager subscribe):
global using ParsedEventHandler = System.EventHandler<ParseTree.CompilationUnitEventArgs>;
// Where BufferUtil inserts a class body's members of one visibility (InsertionPoint) is the
// body's EditorSupport.BlockPositions (made from the body node, the visibility and whether the members open a
// section of their own; Reset, ShiftPositions, ShiftOnEdit/ShiftOnInsert, GetStartPoint/GetEndPoint):
global using InsertionPoint = EditorSupport.BlockPositions;
// More of 009's parse nodes under the editing code's names: a method header (MethodHeader: what a
// method's declaration and implementation hold as Header) is ParseTree.MethodHeaderNode; a var section
// (LocalVarSectionNode: what a method implementation's VarSections list holds; VarSectionNode: the
// parent of variable declarations) ParseTree.VariableSection; an attribute, a member access and a call's
// argument list ParseTree.AttributeNode, ParseTree.MemberAccessNode, ParseTree.ArgumentList:
global using MethodHeader = ParseTree.MethodHeaderNode;
global using LocalVarSectionNode = ParseTree.VariableSection;
global using VarSectionNode = ParseTree.VariableSection;
global using AttributeNode = ParseTree.AttributeNode;
global using MemberAccessNode = ParseTree.MemberAccessNode;
global using ArgumentListNode = ParseTree.ArgumentList;
// A unit's interface or implementation section (MarkerListHolder: what a unit's InterfaceSection
// (ParseTree.DeclarationSection) and ImplementationSection (ParseTree.DeclarationSectionNode) are cast to; its Uses,
// TypeSections and member implementations) is their base, 009's ParseTree.SectionNode:
global using MarkerListHolder = ParseTree.SectionNode;
// A binary expression (BinaryNode: Left, Right; go-to reads both sides of "a.b") is 009's
// ParseTree.BinaryExpression, and a string literal (StringLiteralNode; extract-constant takes it) ParseTree.StringNode
// (009: BufferUtil also reads HasLeft/HasRight and the literal's GetValue()):
global using BinaryNode = ParseTree.BinaryExpression;
global using StringLiteralNode = ParseTree.StringNode;
// One declaration of a var section (VariableDeclarationNode: its section is its Parent; BufferUtil
// removes names from it) is 009's ParseTree.LocalDeclaration (009: VariableSection.DeclarationCount is its
// Declarations.Count):
global using VariableDeclarationNode = ParseTree.LocalDeclaration;
// The node a method tip starts from (MethodTipSession.ShowMethodTip's Node: a parsed file or the
// resolver's result) is 009's ParseTree.SyntaxNode:
global using Node = ParseTree.SyntaxNode;
// The DTE code model's element classes, which the other code model files name without a using:
global using DteCodeModel;
global using BranoMex.Prirara.VisualStudio.CodeModel;
