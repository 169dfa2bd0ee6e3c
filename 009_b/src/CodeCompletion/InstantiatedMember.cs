/*
 * Wraps an existing method symbol as it appears through a given declaring type, so that its
 * parameters and result are seen with that type's generic arguments applied. The constructor
 * builds one InstantiatedParameter per parameter plus one for the return value, each bound to the
 * declaring type, and these carry the instantiation. Nearly everything else is forwarded to the
 * wrapped member. An optional override name replaces the wrapped member's name for display and
 * lookup. Interface-typed queries fall back to null, false or Always when the wrapped member lacks
 * that interface.
 */
namespace CodeCompletion {
  using System;

  class InstantiatedMember : CoreModel.MethodSymbol, ICodeElement, ISourceElement {
    private CoreModel.TypeReference declaringType;
    /// <summary>
    /// The wrapped method, which most properties read through to.
    /// </summary>
    private CoreModel.MethodSymbol member;
    /// <summary>
    /// When set, replaces the wrapped member's name. OverrideName and EventName both read and write
    /// this one field.
    /// </summary>
    private string overrideName;
    private InstantiatedParameter[] parameters;
    private InstantiatedParameter returnParameter;
    private bool processed;
    private object tag;

    public bool IsOperator() {
      return this.Kind == CoreModel.MethodKind2.Operator;
    }

    public bool IsDestructor() {
      return this.Kind == CoreModel.MethodKind2.Finalizer;
    }

    public bool IsConstructor() {
      return this.Kind == CoreModel.MethodKind2.Constructor;
    }

    /// <summary>An instantiation yields as the member it instantiates does.</summary>
    public bool IsIterator() {
      // False when the wrapped member is not an ICodeElement.
      return this.member is ICodeElement && (this.member as ICodeElement).IsIterator();
    }

    public bool IsSymbolDefined(string name) {
      bool result = default(bool);
      // Symbols are looked up on the wrapped member, and a member that is not an ICodeElement
      // defines none.
      if (this.member is ICodeElement) {
        result = (this.member as ICodeElement).IsSymbolDefined(name);
      }
      return result;
    }

    public bool IsExternal() {
      return false;
    }

    public InstantiatedMember(CoreModel.TypeReference ownerType, CoreModel.MethodSymbol baseMember) {
      this.declaringType = ownerType;
      this.member = baseMember;
      // The wrapped member must implement IMethod, or these casts throw InvalidCastException.
      this.returnParameter = new InstantiatedParameter(this.declaringType, ((IMethod)this.member).ReturnParameter);
      this.parameters = new InstantiatedParameter[((IMethod)this.member).ParameterCount];
      int i;
      int last = this.parameters.Length - 1;
      i = 0;
      // Creates one wrapper per parameter in index order. The loop is skipped when the method has
      // no parameters.
      if (i <= last) {
        last++;
        do  {
          this.parameters[i] = new InstantiatedParameter(this.declaringType, ((IMethod)this.member).GetParameter(i));
          i++;
        } while (i != last);
      }
      return;
    }

    public override CoreModel.ParameterSymbol GetParameter(int index) {
      // Indexes the array filled in the constructor, so an index outside the range filled there
      // throws IndexOutOfRangeException.
      return this.parameters[index];
    }

    public string ResolveName() {
      if (this.overrideName != null) {
        // The override name is upper-cased on each call rather than cached. Without one, the
        // wrapped member's stored upper name is used.
        return CoreModel.Helpers.ToUpperFast(this.overrideName);
      }
      return this.member.UpperName;
    }

    public string ResolveDisplayName() {
      if (this.overrideName != null) {
        return this.overrideName;
      }
      // Falls back to the wrapped member's Name, whereas ResolveName uses its UpperName.
      return this.member.Name;
    }

    public CoreModel.CompilerDirective GetDirective(int index) {
      return this.member.GetDirective(index);
    }

    public bool HasOverloads() {
      // Reports false for every instantiation.
      bool result = default(bool);
      return result;
    }

    public CoreModel.SlotInfo GetMemberSlot(int slot) {
      CoreModel.SlotInfo result = default(CoreModel.SlotInfo);
      return result;
    }

    public bool Processed {
      get {
        return this.processed;
      }
      set {
        // A flag kept for callers; nothing in this class reads it.
        this.processed = value;
      }
    }

    public int Index {
      get {
        return 0;
      }
    }

    public override bool HasBody {
      get {
        return this.member.HasBody;
      }
    }

    public string OverrideName {
      get {
        return this.overrideName;
      }
      set {
        this.overrideName = value;
      }
    }

    /// <summary>The event an Invoke method was wrapped for: its name is the member's name (OverrideName).</summary>
    public string EventName {
      get {
        return this.overrideName;
      }
      set {
        this.overrideName = value;
      }
    }

    public ParseTree.SyntaxNode Node {
      get {
        // Node, SourceText, Document and Scope all give null when the wrapped member lacks the
        // matching interface.
        return ((!(this.member is ISourceElement)) ? null : ((this.member as ISourceElement).Node));
      }
    }

    public string SourceText {
      get {
        return ((!(this.member is ISourceElement)) ? null : ((this.member as ISourceElement).SourceText));
      }
    }

    public ParseTree.CodeDocument Document {
      get {
        return ((!(this.member is ICodeElement)) ? null : ((this.member as ICodeElement).Document));
      }
    }

    public ParseTree.MethodDeclaration Scope {
      get {
        return ((!(this.member is ICodeElement)) ? null : ((this.member as ICodeElement).Scope));
      }
    }

    public System.ObsoleteAttribute ObsoleteInfo {
      get {
        return this.member is CoreModel.IMemberElement ? ((CoreModel.IMemberElement)this.member).ObsoleteInfo : null;
      }
    }

    public override string Signature {
      get {
        return this.member.Signature;
      }
    }

    public object Tag {
      get {
        return this.tag;
      }
      set {
        this.tag = value;
      }
    }

    // The result as the compiler's method reads it (the same as ReturnParameter).
    public override CoreModel.ParameterSymbol Result {
      get {
        return this.returnParameter;
      }
    }

    public CoreModel.ParameterSymbol ReturnParameter {
      get {
        return this.returnParameter;
      }
    }

    public override int ParameterCount {
      get {
        // Read from the wrapped member each time, not from the parameters array built at
        // construction.
        return ((IMethod)this.member).ParameterCount;
      }
    }

    public override CoreModel.MethodKind2 Kind {
      get {
        return this.member.Kind;
      }
    }

    public override bool IsReadOnly {
      get {
        return this.member.IsReadOnly;
      }
    }

    public override bool IsWritable {
      get {
        return this.member.IsWritable;
      }
    }

    public override bool IsStatic {
      get {
        return this.member.IsStatic;
      }
    }

    public override bool IsPrivate {
      get {
        return this.member.IsPrivate;
      }
    }

    public override bool IsPublic {
      get {
        return this.member.IsPublic;
      }
    }

    public override bool IsSealed {
      get {
        return this.member.IsSealed;
      }
    }

    public override CoreModel.TypeReference DeclaringType {
      get {
        return this.declaringType;
      }
    }

    public CoreModel.AccessLevel Visibility {
      get {
        return this.member.Visibility;
      }
    }

    public override int DirectiveCount {
      get {
        return this.member.DirectiveCount;
      }
    }

    public System.ComponentModel.EditorBrowsableState BrowsableState {
      get {
        // Falls back to Always when the wrapped member carries no IMemberElement information.
        return this.member is CoreModel.IMemberElement ? ((CoreModel.IMemberElement)this.member).BrowsableState : System.ComponentModel.EditorBrowsableState.Always;
      }
    }

    public override int Length {
      get {
        return this.member.Length;
      }
    }

    public override bool IsAbstract {
      get {
        // False here, whatever the wrapped member reports.
        return false;
      }
    }

    public ParseTree.AttributeSectionCollection Attributes {
      get {
        return null;
      }
    }

    public string FullNameValue {
      get {
        return this.ResolveDisplayName();
      }
    }

    public string UpperName {
      get {
        return this.ResolveName();
      }
    }

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.Method;
      }
    }

    public override bool IsHidden {
      get {
        // Hidden exactly when the wrapped member is static.
        return this.member.IsStatic;
      }
    }

    public CoreModel.TypeReference ResolvedType {
      get {
        // Gives the return type after instantiation, because ReturnParameter is the wrapper built
        // against the declaring type.
        return this.ReturnParameter.ResolvedType;
      }
    }

    public int Index4 {
      get {
        return 0;
      }
    }

    public bool IsMember {
      get {
        return true;
      }
    }

    // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
    bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
    bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
    ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
    /// <summary>
    /// Valid unless the wrapped member is an ICodeElement that reports itself invalid.
    /// </summary>
    bool INodeElement.IsValid() { return !(this.member is ICodeElement) || (this.member as ICodeElement).IsValid(); }
  }
}
