/*
 * Wraps parse-tree declarations as code-completion symbols: a constant declared in a type, a
 * symbol for a variable declaration's type reference, one name of a local declaration, and two
 * holders for annotations. ConstantReference resolves its type and value lazily through the
 * CodeCompletionProvider and caches any non-null result. One shared flag stops a nested request
 * from recursing while the provider is working. TypeReferenceSymbol and IdentifierSymbol settle
 * their type once, in the constructor. They infer it from the initializer expression when no type
 * is written, and otherwise resolve the written type. Most remaining properties return fixed
 * answers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using BranoMex.Prirara.CodeModel;

namespace CodeCompletion {

  /// <summary>
  /// A completion symbol for one constant declaration inside a type. The name and its hash are
  /// fixed at construction, while the type and value are resolved only when first asked for.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class ConstantReference : ISymbolSource, CoreModel.IConstant, CoreModel.IEntity {
    /// <summary>
    /// Hash of fShortName, computed once in the constructor and returned by NameHash without
    /// recomputing.
    /// </summary>
    private int fNameHash;
    private String fShortName;
    private CodeCompletionProvider fProvider;
    private TypeReference fParent;
    private ParseTree.ConstDeclaration fTypedNode;
    private object fTag;
    private TypeReference fResolvedType;
    private SymbolContext fContext;
    private ParseTree.CodeDocument fDocument;
    /// <summary>
    /// Cached result of ResolvedValue; null means not resolved yet, or that the declaration has no
    /// value.
    /// </summary>
    private CoreModel.ExpressionNode fConvertedReference;
    /// <summary>
    /// Set while ResolvedValue or EnsureResolvedType is calling the provider. If that call reaches
    /// this same constant again, the inner request gets null instead of recursing.
    /// </summary>
    private bool fResolving;

    /// <summary>
    /// True only when the parent is a TypeDefinition marked external; any other parent, including
    /// null, gives false.
    /// </summary>
    bool ISymbolSource.ComputeIsExternal() {
      bool result = false;
      if ((fParent is TypeDefinition)) result = (fParent as TypeDefinition).IsExternal;
      return result;
    }

    /// <summary>
    /// Looks for an EditorBrowsable attribute on the declaration and reads its first argument.
    /// Without the attribute or an argument, the answer is Always.
    /// </summary>
    public EditorBrowsableState BrowsableState {
      get {
        EditorBrowsableState result = EditorBrowsableState.Always;
        ParseTree.AttributeNode decl = fTypedNode.Environment.FindAttribute("System.ComponentModel.EditorBrowsable");
        if ((decl != null) && (decl.Arguments.Items.Count >= 1)) {
          ParseTree.ParseNode exprs = decl.Arguments.Items[0].Expression;
          // Only a qualified name is accepted as the argument; a literal or any other expression
          // leaves the result at Always.
          if ((exprs.Count > 0) && exprs[0] is ParseTree.QualifiedName) {
            String text = exprs[0].GetString(false).Trim();
            // With no dot, LastIndexOf gives -1 and Substring(0) keeps the whole text, so "Never"
            // stays "Never".
            text = text.Substring(text.LastIndexOf('.') + 1).Trim();
            try {
              // Only the last segment of a dotted name such as "EditorBrowsableState.Never" is
              // parsed as an enum member. Any text that fails to parse is swallowed, and
              // the result stays Always.
              result = (EditorBrowsableState)Enum.Parse(typeof(EditorBrowsableState), text);
            } catch { }
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Returns the cached value, or asks the provider to resolve the declaration's initializer
    /// against the parent type and document. A null result is not cached, so a later call asks
    /// again.
    /// </summary>
    public CoreModel.ExpressionNode ResolvedValue {
      get {
        if (fResolving) return null;
        fResolving = true;
        try {
          // Returning from inside the try still runs the finally, so the flag is cleared on every
          // path.
          if (fConvertedReference != null) return fConvertedReference;
          if (fTypedNode.Value == null) return null;
          fConvertedReference = fProvider.ResolveValue(null, fDocument, fParent, fTypedNode.Value);
        } finally {
          fResolving = false;
        }
        return fConvertedReference;
      }
    }

    public TypeReference ResolvedType {
      get {
        EnsureResolvedType();
        return fResolvedType;
      }
    }

    /// <summary>
    /// A written type is resolved directly. Otherwise the type is inferred from the initializer in
    /// a SymbolContext, which is built here only when none came through the constructor and is then
    /// kept for later calls.
    /// </summary>
    private void EnsureResolvedType() {
      // Only a non-null result counts as cached; a failed resolution is retried on the next
      // request.
      if (fResolvedType != null) return;
      // The flag is shared with ResolvedValue, so a type request made while the value is being
      // resolved returns the still-unresolved type.
      if (fResolving) return;
      fResolving = true;
      try {
        if (fTypedNode.Type != null) fResolvedType = fProvider.ResolveType((Member)null, (TypeReference)null, fDocument, fTypedNode.Type); else {
          if (fContext == null) {
            fContext = new SymbolContext();
            // Scope is the parent only when it is a TypeDefinition; any other parent gives a null
            // scope.
            fContext.Scope = fParent as TypeDefinition;
            fContext.Document = fParent.Document as ParseTree.CodeDocument;
          }
          fResolvedType = fProvider.InferType(fContext, fTypedNode.Value, null);
        }
      } finally {
        fResolving = false;
      }
    }

    /// <summary>
    /// aContext may be null; EnsureResolvedType then builds its own context from the parent.
    /// </summary>
    public ConstantReference(ParseTree.ConstDeclaration aDeclaration, TypeReference aParent, CodeCompletionProvider aProvider, [DefaultParameterValue (null)] SymbolContext aContext, ParseTree.CodeDocument aDocument) {
      fTypedNode = aDeclaration;
      fParent = aParent;
      fProvider = aProvider;
      // RawName reads the declaration's name, so fTypedNode has to be assigned before this line.
      fShortName = CoreModel.Helpers.StripGenericSuffix(RawName);
      fNameHash = CoreModel.Helpers.GetStringHash(fShortName);
      fContext = aContext;
      fDocument = aDocument;
    }

    /// <summary>
    /// Always returns null, in line with GenericArity being 0.
    /// </summary>
    public TypeReference GetTypeArgument(int aIndex) {
      return default(TypeReference);
    }

    public ParseTree.CodeDocument Document {
      get { return fDocument; }
    }

    public ParseTree.AttributeSectionCollection Environment {
      get => fTypedNode.Environment;
    }

    public ObsoleteAttribute ObsoleteInfo {
      get => null;
    }

    public object Tag {
      get { return fTag; }
      set { fTag = value; }
    }

    public bool IsAccessible {
      get { return true; }
    }

    public bool IsVisibleToCaller {
      get { return true; }
    }

    public TypeReference Parent {
      get => fParent;
    }

    public AccessLevel Accessibility {
      get => ParseTree.KeywordRegistry.ToAccessibility(fTypedNode.Visibility);
    }

    public int NameHash {
      get { return fNameHash; }
    }

    public String RawName {
      get {
        return fTypedNode.Name.GetString(false);
      }
    }

    public String ShortName {
      get { return fShortName; }
    }

    public TypeReference DeclaringCodeType {
      get { return fParent; }
    }

    public TypeReference ValueType {
      get { return ResolvedType; }
    }

    /// <summary>
    /// Every constant reports itself as a static member.
    /// </summary>
    public bool IsStaticMember {
      get { return true; }
    }

    public ParseTree.SyntaxNode SourceNode {
      get {
        // Points at the declaration's name node rather than the whole declaration; null when there
        // is no declaration.
        ParseTree.ConstDeclaration crap = fTypedNode;
        if (crap != null) return crap.Name; else return null;
      }
    }
    public bool IsExternal {
      get => ((ISymbolSource)this).ComputeIsExternal();
    }
    public string SourceText {
      get => fTypedNode.GetSourceText();
    }

    public Category Kind {
      get { return Category.Constant; }
    }

    public bool IsImplicit {
      get { return false; }
    }

    public int GenericArity {
      get { return 0; }
    }

    public bool IsEmittable {
      get { return true; }
    }

    // A constant as the code model's IVariable reads it, under the names this class gives the
    // same facts.
    TypeReference IVariable.DeclaringType {
      get { return DeclaringCodeType; }
    }
    string IVariable.UpperName {
      get { return ShortName; }
    }
    Category IVariable.MemberKind {
      get { return Kind; }
    }
    /// <summary>
    /// The two interfaces map the same visibility keyword differently: IVariable through
    /// ToVisibility, IEntity through ToAccessibility.
    /// </summary>
    Visibility IVariable.Visibility {
      get { return ParseTree.KeywordRegistry.ToVisibility(fTypedNode.Visibility); }
    }
    AccessLevel CoreModel.IEntity.Visibility {
      get { return Accessibility; }
    }
    bool IVariable.IsStatic {
      get { return IsStaticMember; }
    }
    bool IVariable.IsVirtual {
      get { return false; }
    }
    bool IVariable.IsAbstract {
      get { return false; }
    }
    bool IVariable.IsHidden {
      get { return false; }
    }
    bool IVariable.IsMember {
      get { return true; }
    }
  }


  /// <summary>
  /// A TypedElement that can carry one annotation argument; the constructor only hands the parent
  /// to the base class.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class AnnotatedElement : TypedElement {

    private AnnotationArgument fAnnotation;

    public AnnotatedElement(TypeReference aParent) : base(aParent)  {
      ;
    }
    
    public AnnotationArgument Annotation {
      get {return fAnnotation;}
      set {fAnnotation = value;}
    }
  }
  
  /// <summary>
  /// Holds one annotation argument: its referenced type, name, source text, converted value and
  /// whether it was named. IsNamed stays false until a caller sets it.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class AnnotationArgument {

    private TypeReferenceSymbol fReference;
    private String fName;
    private String fText;
    private CoreModel.ExpressionNode fValue;
    private bool fIsNamed = false;

    public AnnotationArgument()  {
      ;
    }
    
    public TypeReferenceSymbol Reference {
      get {return fReference;}
      set {fReference = value;}
    }
    
    public String Name {
      get {return fName;}
      set {fName = value;}
    }
    
    public String Text {
      get {return fText;}
      set {fText = value;}
    }
    
    public CoreModel.ExpressionNode Value {
      get {return fValue;}
      set {fValue = value;}
    }
    
    public bool IsNamed {
      get {return fIsNamed;}
      set {fIsNamed = value;}
    }
  }
  
  /// <summary>
  /// Symbol for a type reference. The single fParent field backs ResolvedType, DeclaredType and
  /// OwnerType alike.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TypeReferenceSymbol : ISymbolSource, ISymbolReference {
    private ParseTree.VariableDeclaration fTypedNode;
    private TypeReference fParent;
    private String fRawName;
    private String fShortName;

    /// <summary>
    /// The name is the TypeRef text. The type is inferred from the expression when the declaration
    /// writes none, and otherwise resolved with the context's member, scope and document.
    /// </summary>
    public TypeReferenceSymbol(CodeCompletionProvider aProvider, SymbolContext aContext, ParseTree.VariableDeclaration aNode) {
      fRawName = aNode.TypeRef.GetString(false);
      fShortName = CoreModel.Helpers.StripGenericSuffix(fRawName);
      fTypedNode = aNode;
      if (aNode.Type == null) fParent = aProvider.InferType(aContext, aNode.Expression, null); else fParent = aProvider.ResolveType((Member)aContext.Member, aContext.Scope, aContext.Document, aNode.Type);
    }

    /// <summary>
    /// Builds the symbol from a name and an already known type, with no declaration, so SourceNode
    /// is null.
    /// </summary>
    public TypeReferenceSymbol(CodeCompletionProvider aProvider, SymbolContext aContext, String aName, TypeReference aParent) {
      fRawName = aName;
      fShortName = CoreModel.Helpers.StripGenericSuffix(aName);
      fParent = aParent;
    }

    public bool ComputeIsExternal() => false;

    public TypeReference GetTypeArgument(int aIndex) {
      return default(TypeReference);
    }
    public TypeReference ResolvedType {
      get {return fParent;}
      // Setting this also changes what DeclaredType and OwnerType return, since all three read
      // fParent.
      set {fParent = value;}
    }
    public ParseTree.SyntaxNode SourceNode {
      get {
        ParseTree.VariableDeclaration crap = fTypedNode;
        if (crap != null) return crap.TypeRef; else return null;
      }
    }
    public String SourceText {
      get => "";
    }

    public object Tag {
      get => null;
      set { }
    }

    public ObsoleteAttribute ObsoleteInfo {
      get => null;
    }

    public TypeReference DeclaredType {
      get {return fParent;}
    }

    public bool IsAccessible {
      get => false;
    }

    public bool IsVisibleToCaller {
      get => false;
    }
    public TypeReference DeclaringCodeType {
      get => null;
    }
    public AccessLevel Accessibility {
      get => AccessLevel.Public;
    }

    public EditorBrowsableState BrowsableState {
      get => EditorBrowsableState.Always;
    }

    public String RawName {
      get {return fRawName;}
    }

    public String ShortName {
      get {return fShortName;}
    }

    public bool IsStaticMember {
      get => false;
    }

    public TypeReference OwnerType {
      get {return fParent;}
    }

    public Category Kind {
      get {return Category.Reference;}
    }

    public bool IsImplicit {
      get {return false;}
    }

    public int GenericArity {
      get { return 0; }
    }

    /// <summary>
    /// Recomputed on every read; nothing is cached.
    /// </summary>
    public int NameHash {
      get => CoreModel.Helpers.GetStringHash(ShortName);
    }
    public bool IsEmittable {
      get => true;
    }

  }

  /// <summary>
  /// Symbol for the name at one index of a local declaration. Its type is computed once, in the
  /// constructor.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class IdentifierSymbol : ISymbolSource, ISymbolReference {
    private ParseTree.LocalDeclaration fTypedNode;
    private TypeReference fParent;
    private String fRawName;
    private String fShortName;

    public IdentifierSymbol(CodeCompletionProvider aProvider, SymbolContext aContext, ParseTree.LocalDeclaration aNode, int aIndex) {
      // aIndex must be a valid position in the declaration's Names.
      fRawName = aNode.Names[aIndex].GetString(false);
      fShortName = CoreModel.Helpers.StripGenericSuffix(fRawName);
      fTypedNode = aNode;
      // The context's Link is cleared while the provider infers or resolves the type, then put
      // back, so the caller's context ends unchanged.
      ChainLink cache = aContext.Link;
      aContext.Link = null;
      if (aNode.Type == null) fParent = aProvider.InferType(aContext, aNode.Expression, null); else fParent = aProvider.ResolveType((Member)aContext.Member, aContext.Scope, aContext.Document, aNode.Type);
      aContext.Link = cache;
    }
    
    public bool ComputeIsExternal() => false;

    public TypeReference GetTypeArgument(int aIndex) {
      return default(TypeReference);
    }

    public ParseTree.SyntaxNode SourceNode {
      // The whole local declaration is returned, not just the one name this symbol stands for.
      get {return fTypedNode;}
    }

    public String SourceText {
      get => fTypedNode.GetSourceText();
    }

    public object Tag {
      get => null;
      set { }
    }

    public ObsoleteAttribute ObsoleteInfo {
      get => null;
    }

    public bool IsAccessible {
      get => false;
    }
    public bool IsFlagged {
      get => false;
    }
    public TypeReference DeclaringCodeType {
      get => null;
    }
    public Category Kind {
      get => Category.Reference;
    }
    public AccessLevel Accessibility {
      get => AccessLevel.Public;
    }
    public EditorBrowsableState BrowsableState {
      get => EditorBrowsableState.Always;
    }
    public String RawName {
      get {return fRawName;}
    }
    public String ShortName {
      get {return fShortName;}
    }
    public bool IsStaticMember {
      get => false;
    }

    public int NameHash {
      get => CoreModel.Helpers.GetStringHash(ShortName);
    }
    public TypeReference ValueType {
      get => fParent;
    }
    public int GenericArity {
      get { return 0; }
    }
    public bool IsImplicit {
      get => false;
    }
    public bool IsEmittable {
      get => true;
    }
  }
}
