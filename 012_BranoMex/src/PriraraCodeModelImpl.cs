/*
 * Presents parsed source documents and metadata-backed types through the EnvDTE code model
 * interfaces. CodeModelImpl owns the shared dictionaries: namespaces keyed by case-insensitive
 * name, elements keyed by symbol, and collections. Every CodeObject holds its model and parent, so
 * each element reaches the DTE, the language and the caches through its model. A NamespaceElement
 * builds a NamespaceMemberCollection on first access. That collection fills itself from a
 * FileCodeModelImpl document's types, or from the metadata model's sub-namespaces and types. Type
 * elements are made by CodeTypeElement.CreateElementFor and cached by symbol, and collections are
 * indexed from 1 for EnvDTE callers and enumerated by CodeElementEnumerator.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using System.Collections;
using BranoMex.Prirara.VisualStudio.Utilities;
using BranoMex.Prirara.VisualStudio.Properties;
using BranoMex.Prirara.VisualStudio;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public partial class CodeModelImpl: ICodeContainer {
    /// <summary>
    /// Namespace names are matched ignoring case under the invariant culture, so "System.IO" and
    /// "system.io" share one entry; the other two caches use default key equality.
    /// </summary>
    public CodeModelImpl(DTE dte) {
        namespaces = new Dictionary<string, CodeElementItem>(StringComparer.InvariantCultureIgnoreCase);
        elementCache = new Dictionary<object, CodeObject>();
        collectionCache = new Dictionary<object, CodeElements>();
        FileModels = new Dictionary<string, FileCodeModelImpl>();
        this.dte=dte;
    }

    /// <summary>
    /// NamespaceElement.GetOrCreate and NamespaceMemberCollection register every namespace they
    /// create here, so each name maps to a single element within the model.
    /// </summary>
    private Dictionary<string, CodeElementItem> namespaces;
    /// <summary>
    /// Code elements keyed by their TypeSymbol, filled by CodeTypeElement.CreateElementFor.
    /// </summary>
    private Dictionary<object, CodeObject> elementCache;
    private Dictionary<object, CodeElements> collectionCache;
    private readonly DTE dte;
    /// <summary>
    /// The base model has no top-level elements and returns null, so ElementCollection, which casts
    /// this result, is null here as well.
    /// </summary>
    protected virtual CodeElements GetCodeElements() {
        CodeElements result=default(CodeElements);
        return result;
    }

    /// <summary>
    /// Fixed language GUID string, also reported as Language by every CodeElementItem belonging to
    /// this model.
    /// </summary>
    protected string GetLanguage() {
        return "{1767DA8E-7BCF-47a1-BD88-F9EAEA876B30}";
    }

    internal void NotImplemented(string feature) {
        NotImplementedFeatureException error=new NotImplementedFeatureException(feature);
    }

    internal Dictionary<object, CodeObject> ElementCache {
        get {
            return elementCache;
        }
    }

    internal Dictionary<object, CodeElements> CollectionCache {
        get {
            return collectionCache;
        }
    }

    internal Dictionary<string, CodeElementItem> Namespaces {
        get {
            return namespaces;
        }
    }

    /// <summary>
    /// Null in the base model. NamespaceMemberCollection and CodeTypeElement call into it for
    /// non-file models and for derivation checks, so a model used that way must supply one.
    /// </summary>
    internal virtual global::CodeCompletion.CodeCompletionProvider MetadataModel {
        get {
            return null;
        }
    }

    /// <summary>
    /// The base lookup finds nothing and returns null.
    /// </summary>
    internal virtual FileCodeModelImpl FindElement(string name) {
        FileCodeModelImpl result=default(FileCodeModelImpl);
        return result;
    }

    public CodeElements CodeElements {
        get {
            return GetCodeElements();
        }
    }

    public DTE DTE {
        get {
            return dte;
        }
    }

    public string Language {
        get {
            return GetLanguage();
        }
    }

    /// <summary>
    /// Casts CodeElements to the concrete collection type for ICodeContainer callers.
    /// </summary>
    public CodeElementCollection ElementCollection {
        get {
            return (CodeElementCollection) CodeElements;
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public abstract class CodeElementCollection: CodeObject, CodeElements {
    /// <summary>
    /// Always returns false and leaves newName unchanged.
    /// </summary>
    public bool CreateUniqueID(string prefix, ref string newName) {
        bool result=default(bool);
        return result;
    }

    public IEnumerator GetEnumerator() {
        return new CodeElementEnumerator(this);
    }

    /// <summary>
    /// Converts EnvDTE's 1-based index to the 0-based GetItem index, so Item(1) returns GetItem(0);
    /// index must be a boxed int, or the unboxing cast throws.
    /// </summary>
    public CodeElement Item(object index) {
        return GetItem((int) index-1);
    }

    protected abstract CodeElement GetItem(int index);
    public void Reserved1(object element)
    {
    }

    protected CodeElementCollection(CodeModelImpl model, object parent) : base(model, parent) {
    }
    /// <summary>
    /// Zero unless a subclass overrides it, in which case the enumerator yields nothing.
    /// </summary>
    public virtual int Count {
        get {
            return 0;
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public partial class CodeObject {
    /// <summary>
    /// parent is the owning element; for a top-level namespace created by GetOrCreate it is the
    /// model itself.
    /// </summary>
    public CodeObject(CodeModelImpl model, object parent)
    {
        this.parent = parent;
        this.model = model;
    }

    private object parent;
    private CodeModelImpl model;
    /// <summary>
    /// The DTE is read through the model on each access rather than stored in every element.
    /// </summary>
    protected DTE ResolveDte() {
        return Model.DTE;
    }

    internal CodeModelImpl Model {
        get {
            return model;
        }
    }

    public virtual object Parent {
        get {
            return parent;
        }
    }

    public DTE DTE {
        get {
            return ResolveDte();
        }
    }

    internal void NotImplemented(string feature) {
        NotImplementedFeatureException error=new NotImplementedFeatureException(feature);
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class NotImplementedFeatureException : NotImplementedException {
    /// <summary>
    /// The message is built from a resource format string, with the feature name as its first
    /// argument.
    /// </summary>
    public NotImplementedFeatureException(string feature): base(string.Format(Resources.str0_is_not_implemented_yet, feature)) {
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class CodeElementEnumerator : IEnumerator {
    private int index;
    private CodeElements elements;
    private object GetCurrent()
    {
        // Reading Current before MoveNext, or after MoveNext has returned false, throws
        // InvalidOperationException.
        if (index<1 || index>elements.Count) {
            throw new InvalidOperationException();
        }
        return elements.Item(index);
    }

    public CodeElementEnumerator(CodeElements elements) {
        this.elements=elements;
    }

    public void Reset() {
        index=0;
    }

    /// <summary>
    /// For Count 3, MoveNext returns true at index 1, 2 and 3 and false at 4; Count is read on each
    /// call, so the current size of the collection is used.
    /// </summary>
    public bool MoveNext() {
        index++;
        return index<=elements.Count;
    }

    public object Current
    {
        get {
            return GetCurrent();
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public abstract class CodeElementItem : CodeObject, CodeElement, CodeElement2 {
    private vsCMAccess access;
    private vsCMElement GetKind() {
        return vsCMElement.vsCMElementOther;
    }

    private string GetLanguage() {
        return Model.Language;
    }

    private string comment;
    protected abstract TextPoint GetEndPoint();
    protected abstract TextPoint GetStartPoint();
    /// <summary>
    /// Only a file-level model has a project item; for any other model this is null.
    /// </summary>
    private ProjectItem GetProjectItem() {
        ProjectItem result=default(ProjectItem);
        if (Model is FileCodeModelImpl) {
            result=((FileCodeModelImpl) Model).ProjectItem;
        }
        return result;
    }
    private vsCMInfoLocation GetInfoLocation()
    {
        if (IsExternal) return vsCMInfoLocation.vsCMInfoLocationExternal; else return vsCMInfoLocation.vsCMInfoLocationProject;
    }

    /// <summary>
    /// Converts a parse position to an EnvDTE TextPoint through the file model's TextLines; the
    /// cast requires Model to be a FileCodeModelImpl.
    /// </summary>
    protected TextPoint ToTextPoint(SyntaxTree.TextPosition position) {
        object point;
        ((FileCodeModelImpl) Model).TextLines.CreateTextPoint(position.Line, position.Column, out point);
        return (TextPoint) point;
    }
    public CodeElementItem(CodeModelImpl model, object parent) : base(model, parent) {
    }

    public virtual TextPoint GetEndPoint(vsCMPart part) {
        TextPoint result=default(TextPoint);
        return result;
    }

    public virtual TextPoint GetStartPoint(vsCMPart part) {
        TextPoint result=default(TextPoint);
        return result;
    }

    /// <summary>
    /// Walks up Parent links to the nearest NamespaceElement and prefixes its name, so a type Foo
    /// under namespace A.B gives A.B.Foo. With no namespace ancestor, the bare name is kept. Each
    /// non-namespace parent on the way must be a CodeObject.
    /// </summary>
    protected virtual string GetFullName()
    {
        object current=Parent;
        string result=Name;
        while (current!=null && !(current is NamespaceElement)) {
            current=(current as CodeObject).Parent;
        }
        if (current!=null) {
            result=((NamespaceElement) current).Name+"."+Name;
        }
        return result;
    }

    /// <summary>
    /// Renaming is rejected with an exception, as is setting Name through SetName below.
    /// </summary>
    public void RenameSymbol(string newName)
    {
        throw new Exception(Resources.strRenaming_is_not_supported_yet);
    }

    protected virtual string GetName() {
        string result=default(string);
        return result;
    }

    protected virtual void SetName(string value) {
        throw new Exception(Resources.strRenaming_is_not_supported_yet);
    }

    public virtual bool IsExternal
    {
        get { return false; }
    }

    public virtual vsCMAccess Access {
        get {
            return access;
        }
        set {
            access=value;
        }
    }

    public virtual string Comment {
        get {
            return comment;
        }
        set {
            comment=value;
        }
    }

    protected virtual void SetDocComment(string value) {
    }

    /// <summary>
    /// Wraps the result of GetXmlDoc in a doc element; the base null result gives an empty
    /// &lt;doc&gt;&lt;/doc&gt;.
    /// </summary>
    protected string GetDocComment() {
        return "<doc>"+GetXmlDoc()+"</doc>";
    }

    protected virtual string GetXmlDoc() {
        string result=default(string);
        return result;
    }

    public virtual CodeElements Children {
        get {
            return null;
        }
    }

    /// <summary>
    /// Returns the parent's ElementCollection, or null when there is no parent; a non-null parent
    /// must implement ICodeContainer, or the cast throws.
    /// </summary>
    public virtual CodeElements Collection {
        get {
            ICodeContainer container=(ICodeContainer) Parent;
            return ((container!=null) ? container.ElementCollection : null);
        }
    }

    public TextPoint EndPoint {
        get {
            return GetEndPoint();
        }
    }

    public object get_Extender(string extenderName) {
        return null;
    }

    public string ExtenderCATID
    {
        get {
            return null;
        }
    }

    public object ExtenderNames
    {
        get {
            return null;
        }
    }
    public string FullName {
        get {
            return GetFullName();
        }
    }

    public vsCMInfoLocation InfoLocation
    {
        get {
            return GetInfoLocation();
        }
    }

    public virtual bool IsCodeType {
        get {
            return false;
        }
    }

    public virtual vsCMElement Kind {
        get {
            return GetKind();
        }
    }

    public string Language {
        get {
            return GetLanguage();
        }
    }

    public string Name {
        get {
            return GetName();
        }
        set {
            SetName(value);
        }
    }

    public ProjectItem ProjectItem {
        get {
            return GetProjectItem();
        }
    }

    public string DocComment {
        get {
            return GetDocComment();
        }
        set {
            SetDocComment(value);
        }
    }

    public TextPoint StartPoint {
        get {
            return GetStartPoint();
        }
    }

    public string ElementID
    {
        get {
            return null;
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal class NamespaceElement : CodeElementItem, ICodeContainer, CodeNamespace {
    /// <summary>
    /// Passed on to the member collection and to the type elements it creates.
    /// </summary>
    private bool filtered;
    private string name;
    private NamespaceMemberCollection members;
    /// <summary>
    /// Builds the member collection on first use; later calls return the same instance until
    /// ResetMembers clears it.
    /// </summary>
    private CodeElements GetMembers()
    {
        if (members==null) {
            members=new NamespaceMemberCollection(Model, this, name, filtered);
        }
        return members;
    }

    protected override string GetName() {
        return name;
    }

    protected override void SetName(string value) {
        NotImplemented("NamespaceElement.SetName");
    }

    protected override string GetFullName()
    {
        return Name;
    }

    protected override TextPoint GetEndPoint() {
        return null;
    }

    protected override TextPoint GetStartPoint() {
        return null;
    }

    public NamespaceElement(CodeModelImpl model, object parent, string name, bool filtered): base(model, parent) {
        this.name=name;
        this.filtered=filtered;
    }

    /// <summary>
    /// Returns the registered namespace for name; otherwise creates one whose parent comes from the
    /// text before the first dot, creating that parent first. For "A.B.C" the parent name is "A",
    /// so A.B.C hangs directly under A, and A hangs under the model.
    /// </summary>
    public static NamespaceElement GetOrCreate(CodeModelImpl model, string name, bool filtered)
    {
        NamespaceElement result;
        CodeElementItem existing;
        if (model.Namespaces.TryGetValue(name, out existing)) {
            return (NamespaceElement)existing;
        }
        string parentName="";
        int dot=name.IndexOf('.');
        if (dot>=0) {
            parentName=name.Substring(0, dot);
        }
        object parent;
        if (parentName!="") {
            CodeElementItem parentElement;
            if (!model.Namespaces.TryGetValue(parentName, out parentElement)) {
                parentElement=GetOrCreate(model, parentName, filtered);
                model.Namespaces[parentName]=parentElement;
            }
            parent=parentElement;
        }
        else {
            parent=model;
        }
        result=new NamespaceElement(model, parent, name, filtered);
        model.Namespaces[name]=result;
        return result;
    }

    /// <summary>
    /// Makes the next Members or Children access rebuild the collection from current data.
    /// </summary>
    public void ResetMembers() {
        members=null;
    }

    public CodeClass AddClass(string name, object position, object bases, object implementedInterfaces, vsCMAccess access) {
        NotImplemented("NamespaceElement.AddClass");
        CodeClass result=default(CodeClass);
        return result;
    }

    public CodeDelegate AddDelegate(string name, object type, object position, vsCMAccess access) {
        NotImplemented("NamespaceElement.AddDelegate");
        CodeDelegate result=default(CodeDelegate);
        return result;
    }

    public CodeEnum AddEnum(string name, object position, object bases, vsCMAccess access) {
        NotImplemented("NamespaceElement.AddEnum");
        CodeEnum result=default(CodeEnum);
        return result;
    }

    public CodeInterface AddInterface(string name, object position, object bases, vsCMAccess access) {
        NotImplemented("NamespaceElement.AddInterface");
        CodeInterface result=default(CodeInterface);
        return result;
    }

    public CodeNamespace AddNamespace(string name, object position) {
        NotImplemented("NamespaceElement.AddNamespace");
        CodeNamespace result=default(CodeNamespace);
        return result;
    }

    public CodeStruct AddStruct(string name, object position, object bases, object implementedInterfaces, vsCMAccess access) {
        NotImplemented("NamespaceElement.AddStruct");
        CodeStruct result=default(CodeStruct);
        return result;
    }

    public void Remove(object element) {
        NotImplemented("NamespaceElement.Remove");
    }
    public override CodeElements Children {
        get {
            return GetMembers();
        }
    }

    public override vsCMElement Kind {
        get {
            return vsCMElement.vsCMElementNamespace;
        }
    }

    public CodeElements Members {
        get {
            return GetMembers();
        }
    }

    public CodeElementCollection ElementCollection {
        get {
            return (CodeElementCollection)Members;
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class NamespaceMemberCollection : CodeElementCollection {
    private bool filtered;
    private List<CodeElement> elements;
    protected CodeElement CreateElement(TypeSymbol type) {
        return CodeTypeElement.CreateElementFor(type, Model, filtered, (NamespaceElement) Parent);
    }

    /// <summary>
    /// Reuses the model's namespace element of that name, or creates and registers one whose parent
    /// is this collection's namespace.
    /// </summary>
    protected CodeElement CreateElement(string name)
    {
        CodeElementItem result;
        Model.Namespaces.TryGetValue(name, out result);
        if (result==null) {
            result=new NamespaceElement(Model, Parent, name, filtered);
            Model.Namespaces.Add(name, result);
        }
        return result;
    }

    /// <summary>
    /// For a file model, keeps the document's types whose namespace equals name, ignoring case.
    /// Otherwise it asks the metadata model for sub-namespaces and joins each onto name with a dot,
    /// so name "A" with sub-namespace "B" gives "A.B", while at the root the child is just "B".
    /// </summary>
    public NamespaceMemberCollection(CodeModelImpl model, object parent, string name, bool filtered) : base(model, parent) {
        elements=new List<CodeElement>();
        this.filtered=filtered;
        if (model is FileCodeModelImpl) {
            List<TypeSymbol> types=((FileCodeModelImpl) model).DocData.Types;
            if (types!=null) {
                foreach(TypeSymbol type in types) {
                    if (String.Compare(type.Namespace, name, true, System.Globalization.CultureInfo.InvariantCulture)==0)
                    {
                        elements.Add(CreateElement(type));
                    }
                }
            }
        }
        else {
            string[] subNamespaces=model.MetadataModel.GetSubNamespaces(CodeHelper.ParseName(name));
            if (subNamespaces!=null) {
                foreach(string subNamespace in subNamespaces) {
                    if (subNamespace=="" && subNamespace==name) {
                        continue;
                    }
                    else {
                        string fullName=subNamespace;
                        if (name!="") {
                            fullName=name+"."+subNamespace;
                        }
                        elements.Add(CreateElement(fullName));
                    }
                }
            }
            // Types are added only for a non-empty name, so the root lists sub-namespaces alone.
            if (name!="") {
                List<TypeSymbol> types=model.MetadataModel.GetTypes(CodeHelper.ParseName(name));
                if (types!=null) {
                    foreach(TypeSymbol type in types) {
                        elements.Add(CreateElement(type));
                    }
                }
            }
        }
    }

    protected override CodeElement GetItem(int index) {
        return elements[index];
    }
    public override int Count {
        get {
            return elements.Count;
        }
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public abstract class CodeTypeElement : CodeElementItem, IIndexedLookup, CodeType {
    private TypeSymbol symbol;
    /// <summary>
    /// Uses the parent when it is a namespace; otherwise looks up, or creates, the symbol's
    /// namespace in the model, passing on the filter flag of a CodeContainerBase.
    /// </summary>
    private CodeNamespace GetNamespace()
    {
        if (Parent is NamespaceElement) {
            return (CodeNamespace) Parent;
        }
        bool filtered=false;
        if (this is CodeContainerBase) {
            filtered=((CodeContainerBase) this).IsFiltered;
        }
        return NamespaceElement.GetOrCreate(Model, symbol.Namespace, filtered);
    }

    private void SetAccess(vsCMAccess value) {
        NotImplemented("TypeBaseClass.SetAccess");
    }

    /// <summary>
    /// Public symbols map to public access, and all others to project access.
    /// </summary>
    private vsCMAccess GetAccess() {
        if (symbol.IsPublic) {
            return vsCMAccess.vsCMAccessPublic;
        }
        else {
            return vsCMAccess.vsCMAccessProject;
        }
    }

    private CodeElements GetAttributes()
    {
        return new AttributeCollection(Model, this, this);
    }

    protected virtual CodeElements GetBases() {
        CodeElements result=default(CodeElements);
        return result;
    }

    /// <summary>
    /// Looks fullName up in the metadata model and asks that type whether it is compatible with
    /// this symbol; an unknown name gives false.
    /// </summary>
    private bool CheckDerivedFrom(string fullName) {
        bool result=false;
        TypeSymbol type=Model.MetadataModel.FindType(CodeHelper.ParseName(fullName));
        if (type!=null) {
            result=type.IsCompatibleWith(symbol, null);
        }
        return result;
    }

    /// <summary>
    /// Strips the namespace and its dot from the full name, so A.B.Foo in namespace A.B gives Foo;
    /// a symbol with an empty namespace keeps its full name.
    /// </summary>
    protected override string GetName()
    {
        string result = symbol.FullName;
        if (symbol.Namespace.Length>0 && result.StartsWith(symbol.Namespace)) {
            result=result.Substring(symbol.Namespace.Length+1);
        }
        return result;
    }

    protected virtual CodeElements GetMembers() {
        return null;
    }

    protected override string GetXmlDoc() {
        return global::CodeCompletion.CodeCompletionProvider.GetDocumentation(symbol);
    }

    /// <summary>
    /// Uses the symbol's first declaration, which requires a file model and a source-class symbol
    /// with at least one declaration.
    /// </summary>
    protected ContainerNode GetNodeRange()
    {
        global::ParseTree.CompilationUnit tree=((FileCodeModelImpl) Model).DocData.Tree;
        return ((global::CodeCompletion.SourceClass) Symbol).Declarations[0];
    }

    protected override TextPoint GetEndPoint()
    {
        return ToTextPoint(((global::ParseTree.SyntaxNode) GetNodeRange()).GetEndPoint(true));
    }

    protected override TextPoint GetStartPoint() {
        return ToTextPoint(((global::ParseTree.SyntaxNode) GetNodeRange()).GetStartPoint());
    }

    /// <summary>
    /// Returns the element already known for the symbol. Otherwise the element class is chosen by
    /// checking delegate, then enum, then interface, treating anything else as a class. A missing
    /// parent becomes the symbol's namespace element, and the new element is cached by symbol.
    /// </summary>
    internal static CodeElement CreateElementFor(TypeSymbol symbol, CodeModelImpl model, bool filtered, [System.Runtime.InteropServices.DefaultParameterValue(null)] object parent) {
        CodeElement result=model.LookupElement<CodeElement>(symbol);
        if (result!=null) {
            return result;
        }
        if (parent==null) {
            parent=NamespaceElement.GetOrCreate(model, symbol.Namespace, filtered);
        }
        if (symbol.IsDelegate) {
            result=new CodeDelegateElement(model, parent, symbol);
        }
        else if (symbol.IsEnum) {
            result=new CodeEnumElement(model, parent, symbol);
        }
        else if (symbol.IsInterface) {
            result=new CodeInterfaceElement(model, parent, symbol, filtered);
        }
        else {
            result=new ClassElement(model, parent, symbol, filtered);
        }
        model.ElementCache.Add(symbol, (CodeObject)result);
        return result;
    }

    public CodeAttribute AddAttribute(string name, string value, object position) {
        NotImplemented("TypeBaseClass.AddAttribute");
        CodeAttribute result=default(CodeAttribute);
        return result;
    }

    public CodeElement AddBase(object baseType, object position) {
        NotImplemented("TypeBaseClass.AddBase");
        CodeElement result=default(CodeElement);
        return result;
    }

    public CodeTypeElement(CodeModelImpl model, object parent, TypeSymbol symbol): base(model, parent) {
        this.symbol=symbol;
    }

    public void RemoveBase(object element) {
        NotImplemented("TypeBaseClass.RemoveBase");
    }

    public void RemoveMember(object element) {
        NotImplemented("TypeBaseClass.RemoveMember");
    }

    /// <summary>
    /// The index is passed straight to the symbol's GetScope; Length gives the symbol's custom
    /// attribute count.
    /// </summary>
    public CoreModel.CustomAttribute GetEntry(int index)
    {
        return symbol.GetScope(index);
    }

    public int Length {
        get {
            return symbol.CustomAttributeCount;
        }
    }

    protected TypeSymbol Symbol {
        get {
            return symbol;
        }
        set {
            symbol=value;
        }
    }

    /// <summary>
    /// Taken from the symbol, which also makes InfoLocation report external for such types.
    /// </summary>
    public override bool IsExternal
    {
        get {
            return Symbol.IsExternal;
        }
    }

    public override vsCMAccess Access
    {
        get {
            return GetAccess();
        }
        set {
            SetAccess(value);
        }
    }

    public override vsCMElement Kind {
        get {
            return vsCMElement.vsCMElementTypeDef;
        }
    }

    public override bool IsCodeType {
        get {
            return true;
        }
    }

    public CodeElements Attributes
    {
        get {
            return GetAttributes();
        }
    }

    public CodeElements Bases {
        get {
            return GetBases();
        }
    }

    /// <summary>
    /// No derived types are ever reported.
    /// </summary>
    public CodeElements DerivedTypes
    {
        get {
            return null;
        }
    }

    public virtual bool get_IsDerivedFrom(string fullName) {
        return CheckDerivedFrom(fullName);
    }

    public CodeElements Members
    {
        get {
            return GetMembers();
        }
    }

    public CodeNamespace Namespace
    {
        get {
            return GetNamespace();
        }
    }

    /// <summary>
    /// Read directly from the wrapped symbol.
    /// </summary>
    public int MetadataToken {
        get {
            return symbol.MetadataToken;
        }
    }
}
