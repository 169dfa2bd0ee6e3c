/*
 * Parses a procedural or delegate type declaration into a syntax node, and models the members that
 * code completion shows for such types and for a few built-in properties. ParsedDelegateType reads
 * the tokens after "=": an optional "reference to", a routine keyword, an optional parameter list
 * and return type, "of object", calling conventions, ";" and an optional "deprecated".
 * DelegateMethod reads that node's Inner parameter list and Element return type to build Invoke,
 * BeginInvoke, EndInvoke or a constructor. ActualTypeProperty, InstanceProperty and ParsedProperty
 * pair a property with a PropertyGetter or AccessorMethod and a result parameter. Most of these
 * classes create child symbols on first use, cache them, and drop them when they report invalid or
 * outdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ParseTree
{
    /// <summary>
    /// Syntax node for one delegate-style type declaration. The constructor takes the parts already
    /// read up to "=" and attaches them as children, then DoParse reads the remaining tokens from
    /// the scanner.
    /// </summary>
    public sealed class ParsedDelegateType : NamedSymbol
    {
        /// <summary>
        /// Parameter list inside "(...)". It stays null when no "(" follows the routine keyword, as
        /// in "procedure;", and EnsureParameters then gives Invoke no declared parameters.
        /// </summary>
        private ParameterList _inner;
        /// <summary>
        /// Return type read after ":". It stays null for declarations without a colon, and the
        /// Invoke and EndInvoke results are then built from a null type node.
        /// </summary>
        private IReturnReference _element;

        /// <summary>The "deprecated" written after the declaration's ";"; null when none.</summary>
        public KeywordNode Directive { get; private set; }

        protected override DeclarationKind GetDeclarationType() { return DeclarationKind.Type; }

        /// <summary>
        /// Children are attached in a fixed order: name, generic parameters, visibility, the "="
        /// token, then the modifier. DoParse runs last, so every node it adds comes after these
        /// among the children.
        /// </summary>
        public ParsedDelegateType(TokenList aParser, AttributeSectionCollection aAttributes, QualifiedName aName, VisibilityNode aVisibility, SyntaxNode aEqualsToken, ModifierNode aModifier, ParameterList aGenericParameters)
        {
            Initialize(aParser, false);
            attributes.AddRange(aAttributes);
            NameNode = aName;
            if (aGenericParameters != null)
            {
                GenericParameters = aGenericParameters;
                // The simple name carries the generic arity, so "TFunc" with two generic
                // parameters gives "TFunc`2". Invariant formatting keeps the digits the same under
                // every culture.
                simpleName = string.Concat(NameNode.LastIdentifier, "`", aGenericParameters.GetCount().ToString(NumberFormatInfo.InvariantInfo));
            }
            AddChild(aName);
            if (aGenericParameters != null)
            {
                GenericParameters = aGenericParameters;
                AddChild(aGenericParameters);
                simpleName = string.Concat(NameNode.LastIdentifier, "`", aGenericParameters.GetCount().ToString(NumberFormatInfo.InvariantInfo));
            }
            if (aVisibility != null)
            {
                HasVisibility = true;
                VisibilityClause = aVisibility;
                AddChild(aVisibility);
            }
            AddChild(aEqualsToken);
            if (aModifier != null)
            {
                Modifiers = aModifier;
                // Marks the modifier as one written on a type, not on a member.
                Modifiers.IsTypeModifier = true;
                AddChild(aModifier);
            }
            DoParse();
        }

        /// <summary>
        /// On a syntax error the method reports the expected token and returns at once. Any part
        /// not reached keeps its default: Inner and Element stay null and Directive stays unset.
        /// Where recovery is possible, ParseUntil first skips to the next ";" so the following
        /// declaration starts cleanly.
        /// </summary>
        protected override void DoParse()
        {
            AttributeSectionCollection attributeList;
            Tokens.TokenKind token;
            // In the "reference to" form, the check right after AddToken reads the current kind
            // again and expects To, so each AddToken call here is expected to move past the token
            // it records.
            if (Scanner.CurrentKind() == Tokens.TokenKind.Reference)
            {
                AddToken(new KeywordNode(Scanner, Scanner.Current));
                if (Scanner.CurrentKind() != Tokens.TokenKind.To)
                {
                    ReportExpected(Tokens.TokenKind.To, MessageSeverity.Value1);
                    return;
                }
                AddToken(new KeywordNode(Scanner, Scanner.Current));
                token = Scanner.CurrentKind();
                // After "reference to", only function, method, procedure or delegate may follow.
                // Anything else is reported as a missing method keyword and the node ends without
                // a parameter list or return type.
                if (!(token == Tokens.TokenKind.Function || token == Tokens.TokenKind.Method || token == Tokens.TokenKind.Procedure || token == Tokens.TokenKind.Delegate))
                {
                    ReportExpected(Tokens.TokenKind.Method, MessageSeverity.Value1);
                    return;
                }
            }
            // Without "reference to", the current token is taken as the routine keyword without
            // checking its kind. It is added with AddChild and the scanner is then moved on
            // explicitly with NextToken.
            AddChild(new KeywordNode(Scanner, Scanner.Current));
            Scanner.NextToken(this);
            if (Scanner.CurrentKind() == Tokens.TokenKind.OpenParen)
            {
                _inner = new ParameterList(Scanner);
                AddChild(_inner);
            }
            // Attributes are read between ":" and the return type, so ": [Attr] Integer" attaches
            // the attribute sections to the IReturnReference.
            if (Scanner.CurrentKind() == Tokens.TokenKind.Colon)
            {
                AddToken(new TokenNode(Scanner, Scanner.Current));
                attributeList = ParseAttributes();
                _element = new IReturnReference(Scanner, attributeList);
                AddChild(_element);
            }
            // "of" must be followed by "object". Otherwise the error is reported and tokens are
            // skipped up to the ";", which ends the declaration.
            if (Scanner.CurrentKind() == Tokens.TokenKind.Of)
            {
                AddToken(new KeywordNode(Scanner, Scanner.Current));
                if (Scanner.CurrentKind() == Tokens.TokenKind.Object)
                    AddToken(new KeywordNode(Scanner, Scanner.Current));
                else
                {
                    ReportExpected(Tokens.TokenKind.Object, MessageSeverity.Value1);
                    ParseUntil(Tokens.TokenKind.Semicolon, true);
                    return;
                }
            }
            token = Scanner.CurrentKind();
            // Any run of stdcall, cdecl and safecall, such as "stdcall cdecl", is stepped over
            // with Scanner.Next. No node is added for them, so the tree keeps no record of the
            // calling convention.
            while (token == Tokens.TokenKind.Stdcall || token == Tokens.TokenKind.Cdecl || token == Tokens.TokenKind.Safecall)
            {
                Scanner.Next();
                token = Scanner.CurrentKind();
            }
            // The ";" is required. Without it the error is reported, tokens are skipped to the
            // next ";", and the method returns before looking for "deprecated".
            if (Scanner.CurrentKind() == Tokens.TokenKind.Semicolon)
                AddToken(new SeparatorNode(Scanner, Scanner.Current));
            else
            {
                ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
                ParseUntil(Tokens.TokenKind.Semicolon, true);
                return;
            }
            // "deprecated" is only recognised after the ";". It is both kept in Directive and
            // added to the tree.
            if (Scanner.CurrentKind() == Tokens.TokenKind.Deprecated)
            {
                Directive = new KeywordNode(Scanner, Scanner.Current);
                AddToken(Directive);
            }
        }

        /// <summary>
        /// DelegateMethod.EnsureParameters reads this list to build the Invoke and BeginInvoke
        /// parameters.
        /// </summary>
        public ParameterList Inner
        {
            get { return _inner; }
        }

        public override bool IsKeywordContainer
        {
            get { return true; }
        }

        /// <summary>
        /// Source of the Invoke and EndInvoke result types in DelegateMethod.
        /// </summary>
        public IReturnReference Element
        {
            get { return _element; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.DelegateType; }
        }
    }
}

namespace CodeCompletion
{
    /// <summary>
    /// One member of a delegate type, selected by DelegateMethodKind: Invoke, BeginInvoke,
    /// EndInvoke, or the constructor (Method). Its name is fixed by the kind. Its parameters and
    /// result are created from the ParsedDelegateType on the first call to EnsureParameters and are
    /// then kept for the life of the object.
    /// </summary>
    public class DelegateMethod : CoreModel.MethodSymbol, ICodeElement, IOutdatable
    {
        private CodeCompletionProvider _provider;
        private CoreModel.TypeReference _owner;
        private object _tag;
        private string _invokeName;
        /// <summary>
        /// Hash of _upperName, computed once in the constructor and exposed as Index.
        /// </summary>
        private int _nameHash;
        private string _upperName;
        private DelegateMethodKind _kind;
        private CodeCompletion.ResultParameter _result;
        private CoreModel.ParameterSymbol[] _parameters;
        private ParseTree.ParsedDelegateType _declaration;
        private ParseTree.CodeDocument _document;

        /// <summary>
        /// The count forces parameters to be built first, so reading it creates _parameters and
        /// _result as a side effect.
        /// </summary>
        public override int ParameterCount
        {
            get
            {
                EnsureParameters();
                return _parameters != null ? _parameters.Length : 0;
            }
        }

        public override CoreModel.ParameterSymbol Result
        {
            get
            {
                EnsureParameters();
                return _result;
            }
        }

        /// <summary>
        /// Counts parameters whose ConstantValue is not null. It reads _parameters directly without
        /// EnsureParameters, so it returns 0 until some other member has built them.
        /// SyntheticParameter always reports a null ConstantValue, so synthetic parameters never
        /// add to the count.
        /// </summary>
        public int NonNullParameterCount
        {
            get
            {
                int count = 0;
                int length = _parameters != null ? _parameters.Length : 0;
                for (int i = 0; i < length; i++)
                {
                    if (_parameters[i].ConstantValue != null) count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Builds _parameters and _result for the kind, once. Example for "function(x, y: Integer):
        /// string": Invoke gets x and y and a string result. BeginInvoke gets x, y, callback and
        /// asyncState. EndInvoke gets only asyncResult with the string result. The constructor gets
        /// self and proc and no result.
        /// </summary>
        private void EnsureParameters()
        {
            // A non-null array marks the work as done. Nothing rebuilds it afterwards, because
            // CheckOutdated never reports this method as outdated.
            if (_parameters != null) return;
            switch (_kind)
            {
                case DelegateMethodKind.Invoke:
                case DelegateMethodKind.BeginInvoke:
                    List<CoreModel.ParameterSymbol> list = new List<CoreModel.ParameterSymbol>();
                    ParseTree.ParsedDelegateType declaration = _declaration;
                    ParseTree.ParameterList inner = declaration != null ? declaration.Inner : null;
                    if (inner != null)
                    {
                        // One ParameterList item can declare several names, so "a, b: Integer"
                        // yields two ParameterElement objects that share the item, told apart by
                        // the name index j.
                        for (int i = 0; i < _declaration.Inner.GetCount(); i++)
                        {
                            for (int j = 0; j < _declaration.Inner.GetItem(i).Names.Count; j++)
                            {
                                list.Add(new CodeCompletion.ParameterElement(_declaration.Inner.GetItem(i), Document, j, this, _owner, _provider));
                            }
                        }
                    }
                    // Both the Invoke branch and the EndInvoke branch read _declaration.Element
                    // directly, so these kinds need a non-null declaration even though the
                    // parameter loop above allows for a null one.
                    if (_kind == DelegateMethodKind.Invoke)
                        _result = new CodeCompletion.ResultParameter(_declaration.Element, _document, this, _owner, _provider);
                    else
                    {
                        // The callback and asyncState parameters go after the declared ones, in
                        // that order. Their types are looked up by name through the provider, so
                        // _provider must be set.
                        list.Add(new SyntheticParameter(this, "callback", _provider.FindType("SYSTEM.ASYNCCALLBACK")));
                        list.Add(new SyntheticParameter(this, "asyncState", _provider.FindType("SYSTEM.OBJECT")));
                        // BeginInvoke's result is built with no type node, unlike Invoke, whose
                        // result uses the declared return type.
                        _result = new CodeCompletion.ResultParameter(null, _document, this, _owner, _provider);
                    }
                    _parameters = list.ToArray();
                    break;
                // The constructor takes two fixed parameters, typed with the provider's object and
                // IntPtr types. None of the declared parameters are used.
                case DelegateMethodKind.Method:
                    _parameters = new CoreModel.ParameterSymbol[]
                    {
                        new SyntheticParameter(this, "self", _provider.ObjectType),
                        new SyntheticParameter(this, "proc", _provider.IntPtrType)
                    };
                    // With no result, ReturnType is null for the constructor.
                    _result = null;
                    break;
                case DelegateMethodKind.EndInvoke:
                    _parameters = new CoreModel.ParameterSymbol[]
                    {
                        new SyntheticParameter(this, "asyncResult", _provider.FindType("SYSTEM.IASYNCRESULT"))
                    };
                    _result = new CodeCompletion.ResultParameter(_declaration.Element, _document, this, _owner, _provider);
                    break;
            }
        }

        /// <summary>
        /// Always false, so INodeElement.IsValid is always true and the cached parameters are never
        /// refreshed.
        /// </summary>
        public bool CheckOutdated() { return false; }

        public bool IsVirtual() { return false; }

        public bool IsOverride() { return false; }

        /// <summary>
        /// Only the Method kind counts as a constructor, which matches Kind returning Constructor
        /// for it.
        /// </summary>
        public bool IsConstructor() { return _kind == DelegateMethodKind.Method; }
        public bool IsIterator() { return false; }

        public bool HasModifier(string aName) { return false; }

        /// <summary>
        /// The parameters are built first, then the array is indexed directly, so an index outside
        /// 0..ParameterCount-1 throws IndexOutOfRangeException.
        /// </summary>
        public override CoreModel.ParameterSymbol GetParameter(int aIndex)
        {
            EnsureParameters();
            return _parameters[aIndex];
        }

        public CoreModel.CompilerDirective GetDirective(int aIndex) { return null; }

        public bool IsExtension() { return false; }

        /// <summary>
        /// Fixes the display name and upper name from the kind. The hash and the provider are taken
        /// here, but parameters wait for the first query.
        /// </summary>
        public DelegateMethod(DelegateMethodKind aKind, ParseTree.ParsedDelegateType aDeclaration, TypeReference aOwner, ParseTree.CodeDocument aDocument)
        {
            switch (aKind)
            {
                case DelegateMethodKind.BeginInvoke:
                    _invokeName = "BeginInvoke";
                    _upperName = "BEGININVOKE";
                    break;
                case DelegateMethodKind.EndInvoke:
                    _invokeName = "EndInvoke";
                    _upperName = "ENDINVOKE";
                    break;
                case DelegateMethodKind.Invoke:
                    _invokeName = "Invoke";
                    _upperName = "INVOKE";
                    break;
                case DelegateMethodKind.Method:
                    // The constructor's name is ".ctor" in both forms, so case-insensitive lookup
                    // through UpperName still finds it.
                    _invokeName = ".ctor";
                    _upperName = ".ctor";
                    break;
            }
            _kind = aKind;
            _declaration = aDeclaration;
            _nameHash = CoreModel.Helpers.GetStringHash(_upperName);
            _owner = aOwner;
            // The provider comes from the owner's Resolver through "as", so it is null when the
            // Resolver is not a CodeCompletionProvider. EnsureParameters then fails for
            // BeginInvoke, EndInvoke and Method, because each of them calls the provider.
            _provider = aOwner.Resolver as CodeCompletionProvider;
            _document = aDocument;
        }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public string Documentation { get { return ""; } }

        public ParseTree.SyntaxNode Node { get { return _declaration; } }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string UpperName { get { return _upperName; } }

        /// <summary>
        /// Index is the name hash, not a position among the members.
        /// </summary>
        public int Index { get { return _nameHash; } }

        public string InvokeName { get { return _invokeName; } }

        /// <summary>
        /// Goes through Result, so it builds parameters too. It is null for the constructor, whose
        /// result is null.
        /// </summary>
        public CoreModel.TypeReference ReturnType
        {
            get
            {
                CoreModel.ParameterSymbol result = Result;
                return result != null ? result.ParameterType : null;
            }
        }

        public bool IsClassMember { get { return false; } }

        public override bool IsStatic { get { return false; } }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public string Conditionals { get { return null; } }

        public override CoreModel.TypeReference DeclaringType { get { return _owner; } }

        public override CoreModel.MethodKind2 Kind
        {
            get { return _kind == DelegateMethodKind.Method ? CoreModel.MethodKind2.Constructor : CoreModel.MethodKind2.Method; }
        }

        public ParseTree.AttributeSectionCollection Attributes { get { return null; } }

        public bool IsAccessibleOutside { get { return true; } }

        /// <summary>
        /// Reported as not invokable, even though Invoke names the delegate's call method.
        /// </summary>
        public bool IsInvokable { get { return false; } }

        public override bool IsAbstract { get { return false; } }

        public override bool IsSpecialName { get { return false; } }

        public bool IsExternal { get { return false; } }

        public CoreModel.AccessLevel Accessibility { get { return CoreModel.AccessLevel.Public; } }

        public int DirectiveCount { get { return 0; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public bool IsDeprecated { get { return false; } }

        public bool IsGeneric { get { return false; } }

        public ParseTree.CodeDocument Document { get { return _document; } }

        public ParseTree.MethodDeclaration Scope { get { return null; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Method; } }

        public override int GenericParameterCount { get { return 0; } }

        public bool IsVisible { get { return true; } }

        // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
        bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
        bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
        ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
        /// <summary>
        /// The negation of CheckOutdated, which is constant false, so this element always reports
        /// itself valid.
        /// </summary>
        bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
        string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }
    }

    /// <summary>
    /// Parameter that exists only in the model, with a name and type supplied by the caller and no
    /// source node. DelegateMethod uses it for callback, asyncState, asyncResult, self and proc.
    /// </summary>
    public class SyntheticParameter : CoreModel.ParameterSymbol, CoreModel.IParameterElement
    {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ParameterType; } }

        private CoreModel.TypeReference _parameterType;
        private string _name;
        private object _tag;
        private CoreModel.IParameterOwner _owner;

        public SyntheticParameter(CoreModel.IParameterOwner aOwner, string aName, CoreModel.TypeReference aType)
        {
            _name = aName;
            _parameterType = aType;
            _owner = aOwner;
        }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public bool IsParams { get { return false; } }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Text calls ToString on the stored type, so it needs a non-null type. A FindType lookup
        /// that returns null would make this throw.
        /// </summary>
        public string Text { get { return _parameterType.ToString(); } }

        public CoreModel.TypeReference ParameterType { get { return _parameterType; } }

        public override CoreModel.ParameterMode Modifier { get { return CoreModel.ParameterMode.None; } }

        public CoreModel.IParameterOwner Owner { get { return _owner; } }

        public CoreModel.IConstant ConstantValue { get { return null; } }

        public CoreModel.Category Access { get { return CoreModel.Category.Parameter; } }

        public override string Name { get { return _name; } }

        /// <summary>
        /// UpperName and NameHash are recomputed on every call; nothing is cached.
        /// </summary>
        public string UpperName { get { return CoreModel.Helpers.ToUpperFast(_name); } }

        public int NameHash { get { return CoreModel.Helpers.GetStringHash(UpperName); } }

        public CoreModel.TypeReference DeclaredType { get { return _parameterType; } }

        /// <summary>
        /// Every synthetic parameter reports position 0, whatever its place in the owner's list.
        /// </summary>
        public int Position { get { return 0; } }
    }

    /// <summary>
    /// Read-only instance property named "ActualType", typed with the provider's SystemType and
    /// declared on the owner type. It has a getter but no const or write accessor, and it counts as
    /// outdated whenever its owner is invalid.
    /// </summary>
    public class ActualTypeProperty : IOutdatable, CoreModel.IPropertyElement
    {
        private int _nameHash;
        private PropertyGetter _readAccessor;
        private ResultInfo _result;
        private CodeCompletionProvider _provider;
        private TypeReference _owner;
        private object _tag;

        /// <summary>
        /// Built lazily, and rebuilt if the cached getter reports invalid. PropertyGetter never
        /// reports invalid, so in practice the first getter is kept.
        /// </summary>
        // The compiler's property contract (CoreModel.IProperty): the read accessor and the write accessor.
        public CoreModel.MethodSymbol ReadMethod { get { return ReadAccessor; } }
        /// <summary>
        /// ConstAccessor is always null, so this property has no implemented (write) accessor.
        /// </summary>
        public CoreModel.MethodSymbol ImplementedAccessor { get { return ConstAccessor; } }

        public CoreModel.MethodSymbol ReadAccessor
        {
            get
            {
                if (_readAccessor != null && _readAccessor.IsInvalid) _readAccessor = null;
                // The getter is created as non-static and abstract, with return type SystemType
                // and declaring type _owner. Its abstract flag also makes its IsAccessibleOutside
                // true.
                if (_readAccessor == null) _readAccessor = new PropertyGetter("ActualType", false, true, _provider.SystemType, _owner);
                return _readAccessor;
            }
        }

        public CoreModel.ParameterSymbol Result
        {
            get
            {
                if (_result != null && _result.IsInvalid) _result = null;
                // Result and PropertyType both resolve to SystemType. ResultInfo never reports
                // invalid, so the first instance is kept.
                if (_result == null) _result = new ResultInfo(_provider.SystemType, this);
                return _result;
            }
        }

        /// <summary>
        /// Validity follows the owner type. IsInvalid reads this through the interface.
        /// </summary>
        bool IOutdatable.CheckOutdated() { return _owner.IsInvalid; }

        public ActualTypeProperty(TypeReference aOwner, CodeCompletionProvider aProvider)
        {
            _owner = aOwner;
            _provider = aProvider;
            // UpperName is a constant, so the hash can be taken in the constructor before anything
            // else is set.
            _nameHash = CoreModel.Helpers.GetStringHash(UpperName);
        }

        public CoreModel.ParameterSymbol GetParameter(int aIndex) { return null; }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public CoreModel.MethodSymbol ConstAccessor { get { return null; } }

        public bool IsStatic { get { return false; } }

        public CoreModel.TypeReference DeclaringType { get { return _owner; } }

        public CoreModel.AccessLevel Accessibility { get { return CoreModel.AccessLevel.Public; } }

        public int ParameterCount { get { return 0; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public int Index { get { return _nameHash; } }

        public string Name { get { return "ActualType"; } }

        public string UpperName { get { return "ACTUALTYPE"; } }

        public bool IsClassMember { get { return IsStatic; } }

        public CoreModel.TypeReference PropertyType { get { return Result.ParameterType; } }

        public bool CanWrite { get { return false; } }

        public bool CanRead { get { return true; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Property; } }

        public ParseTree.SyntaxNode Node { get { return null; } }

        public bool IsInvalid { get { return ((IOutdatable)this).CheckOutdated(); } }

        public string Documentation { get { return ""; } }
        /// <summary>
        /// Null when the owner's document is not a ParseTree.CodeDocument, because of the "as"
        /// cast.
        /// </summary>
        public ParseTree.CodeDocument Document { get { return _owner.Document as ParseTree.CodeDocument; } }

        public int Order { get { return 0; } }

        public bool IsVisible { get { return true; } }
    }

    /// <summary>
    /// Synthetic "get_" accessor method for a built-in property. It has no parameters, and its
    /// result is a ResultInfo of the return type given to the constructor. ActualTypeProperty and
    /// InstanceProperty create one each.
    /// </summary>
    public class PropertyGetter : CoreModel.MethodSymbol, ICodeElement, IOutdatable
    {
        private int _nameHash;
        private CoreModel.TypeReference _owner;
        private string _propertyName;
        private bool _isStatic;
        private bool _isAbstract;
        private CoreModel.TypeReference _returnType;
        private object _tag;
        private string _upperName;
        private ResultInfo _result;

        public string UpperName
        {
            get
            {
                // Built on first read from AccessorName, then cached.
                if (_upperName == null) _upperName = CoreModel.Helpers.ToUpperFast(AccessorName);
                return _upperName;
            }
        }

        public override CoreModel.ParameterSymbol Result
        {
            get
            {
                // ResultInfo.CheckOutdated is constant false, so once created the result is kept.
                if (_result != null && _result.IsInvalid) _result = null;
                if (_result == null) _result = new ResultInfo(_returnType, this);
                return _result;
            }
        }

        bool IOutdatable.CheckOutdated() { return false; }

        /// <summary>
        /// _propertyName must be assigned before the hash is taken, because UpperName goes through
        /// AccessorName, which reads _propertyName.
        /// </summary>
        public PropertyGetter(string aPropertyName, bool aIsStatic, bool aIsAbstract, CoreModel.TypeReference aReturnType, CoreModel.TypeReference aOwner)
        {
            _propertyName = aPropertyName;
            _isStatic = aIsStatic;
            _isAbstract = aIsAbstract;
            _returnType = aReturnType;
            _owner = aOwner;
            // For "ActualType" this hashes the upper-cased form of "get_ActualType", and the same
            // string is cached in _upperName.
            _nameHash = CoreModel.Helpers.GetStringHash(UpperName);
        }

        public bool IsExtension() { return false; }

        public override CoreModel.ParameterSymbol GetParameter(int aIndex) { return null; }

        public CoreModel.CompilerDirective GetDirective(int aIndex) { return null; }

        public bool IsConstructor() { return false; }
        public bool IsIterator() { return false; }

        public bool IsVirtual() { return false; }

        public bool HasModifier(string aName) { return false; }

        public bool IsOverride() { return false; }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public ParseTree.AttributeSectionCollection Attributes { get { return null; } }

        public ParseTree.CodeDocument Document { get { return _owner.Document as ParseTree.CodeDocument; } }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public string Conditionals { get { return null; } }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public override int ParameterCount { get { return 0; } }

        public override CoreModel.MethodKind2 Kind { get { return CoreModel.MethodKind2.Method; } }

        /// <summary>
        /// Mirrors the abstract flag: true for the ActualType getter and false for the Instance
        /// getter.
        /// </summary>
        public bool IsAccessibleOutside { get { return _isAbstract; } }

        public override bool IsAbstract { get { return _isAbstract; } }

        public override bool IsStatic { get { return _isStatic; } }

        public bool IsInvokable { get { return true; } }

        public override bool IsSpecialName { get { return false; } }

        public bool IsExternal { get { return false; } }

        public override CoreModel.TypeReference DeclaringType { get { return _owner; } }

        public CoreModel.AccessLevel Accessibility { get { return CoreModel.AccessLevel.Public; } }

        public int DirectiveCount { get { return 0; } }

        public int NonNullParameterCount { get { return 0; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public bool IsDeprecated { get { return false; } }

        public bool IsGeneric { get { return false; } }

        public ParseTree.MethodDeclaration Scope { get { return null; } }

        public bool IsClassMember { get { return IsStatic; } }

        public int Index { get { return _nameHash; } }

        /// <summary>
        /// The accessor name is always the property name with a "get_" prefix.
        /// </summary>
        public string AccessorName { get { return "get_" + _propertyName; } }

        public CoreModel.TypeReference ReturnType { get { return Result.ParameterType; } }

        public ParseTree.SyntaxNode Node { get { return null; } }

        public bool IsInvalid { get { return ((IOutdatable)this).CheckOutdated(); } }

        public string Documentation { get { return ""; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Method; } }

        public override int GenericParameterCount { get { return 0; } }

        public bool IsVisible { get { return true; } }

        // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
        bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
        bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
        ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
        bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
        string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }
    }

    /// <summary>
    /// Unnamed result parameter holding a fixed value type, owned by a method or property. It has
    /// an empty name and a zero hash, and it never becomes outdated.
    /// </summary>
    public class ResultInfo : CoreModel.ParameterSymbol, IOutdatable, CoreModel.IParameterElement
    {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ValueType; } }

        private CoreModel.TypeReference _valueType;
        private object _tag;
        private CoreModel.IParameterOwner _owner;

        bool IOutdatable.CheckOutdated() { return false; }

        public ResultInfo(CoreModel.TypeReference aValueType, CoreModel.IParameterOwner aOwner)
        {
            _valueType = aValueType;
            _owner = aOwner;
        }

        public override string ToString()
        {
            // Renders "result : " followed by the display name of the value type, formatted with
            // the invariant culture.
            return string.Format(CultureInfo.InvariantCulture, "result : {0}", Text);
        }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public bool IsParams { get { return false; } }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public CoreModel.TypeReference ValueType { get { return _valueType; } }

        /// <summary>
        /// Delegates to Helpers.GetDisplayTypeName with both flags true; the text is recomputed on
        /// each read.
        /// </summary>
        public string Text { get { return CoreModel.Helpers.GetDisplayTypeName(ValueType, true, true); } }

        public override CoreModel.ParameterMode Modifier { get { return CoreModel.ParameterMode.None; } }

        public CoreModel.IConstant ConstantValue { get { return null; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public CoreModel.IParameterOwner Owner { get { return _owner; } }

        public CoreModel.Category Access { get { return CoreModel.Category.Parameter; } }

        public ParseTree.SyntaxNode Node { get { return null; } }

        public bool IsInvalid { get { return ((IOutdatable)this).CheckOutdated(); } }

        public string Documentation { get { return ""; } }

        /// <summary>
        /// Name, UpperName and NameHash are empty or zero, so a name lookup will not match this
        /// parameter against a named one.
        /// </summary>
        public override string Name { get { return ""; } }

        public string UpperName { get { return ""; } }

        public int NameHash { get { return 0; } }

        public int Position { get { return 0; } }
    }

    /// <summary>
    /// Static read-only property named "Instance" whose type is the owning type itself. Its getter
    /// and result are created on first use and never reported outdated.
    /// </summary>
    public class InstanceProperty : IOutdatable, CoreModel.IPropertyElement
    {
        private int _nameHash;
        private PropertyGetter _readAccessor;
        private ResultInfo _result;
        private CodeCompletionProvider _provider;
        private CoreModel.TypeReference _owner;
        private object _tag;

        public CoreModel.ParameterSymbol Result
        {
            get
            {
                if (_result != null && _result.IsInvalid) _result = null;
                // The result type is the owner type, so PropertyType returns _owner.
                if (_result == null) _result = new ResultInfo(_owner, this);
                return _result;
            }
        }

        // The compiler's property contract (CoreModel.IProperty): the read accessor and the write accessor.
        public CoreModel.MethodSymbol ReadMethod { get { return ReadAccessor; } }
        public CoreModel.MethodSymbol ImplementedAccessor { get { return ConstAccessor; } }

        public CoreModel.MethodSymbol ReadAccessor
        {
            get
            {
                if (_readAccessor != null && _readAccessor.IsInvalid) _readAccessor = null;
                // The getter is static and not abstract, and the owner serves as both its return
                // type and its declaring type.
                if (_readAccessor == null) _readAccessor = new PropertyGetter("Instance", true, false, _owner, _owner);
                return _readAccessor;
            }
        }

        /// <summary>
        /// Unlike ActualTypeProperty, validity does not follow the owner, so this property never
        /// reports itself invalid.
        /// </summary>
        bool IOutdatable.CheckOutdated() { return false; }

        public InstanceProperty(CoreModel.TypeReference aOwner, CodeCompletionProvider aProvider)
        {
            _owner = aOwner;
            _provider = aProvider;
            _nameHash = CoreModel.Helpers.GetStringHash(UpperName);
        }

        public CoreModel.ParameterSymbol GetParameter(int aIndex) { return null; }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public CoreModel.MethodSymbol ConstAccessor { get { return null; } }

        public bool IsStatic { get { return true; } }

        public CoreModel.AccessLevel Accessibility { get { return CoreModel.AccessLevel.Public; } }

        public int ParameterCount { get { return 0; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public int Index { get { return _nameHash; } }

        public bool IsClassMember { get { return true; } }

        public string Name { get { return "Instance"; } }

        public string UpperName { get { return "INSTANCE"; } }

        public CoreModel.TypeReference DeclaringType { get { return _owner; } }

        public CoreModel.TypeReference PropertyType { get { return Result.ParameterType; } }

        public bool CanWrite { get { return false; } }

        public bool CanRead { get { return true; } }

        public ParseTree.SyntaxNode Node { get { return null; } }

        public bool IsInvalid { get { return ((IOutdatable)this).CheckOutdated(); } }

        public string Documentation { get { return ""; } }
        public ParseTree.CodeDocument Document { get { return _owner.Document as ParseTree.CodeDocument; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Property; } }

        public int Order { get { return 0; } }

        public bool IsVisible { get { return true; } }
    }

    /// <summary>
    /// Property symbol backed by a parsed PropertyDeclaration. Its result type, accessors and
    /// parameters are created from the node on first use and rebuilt when a cached piece reports
    /// outdated or invalid. Its name, access level, static flag and documentation are read from the
    /// node.
    /// </summary>
    public class ParsedProperty : IOutdatable, CoreModel.IPropertyElement, CoreModel.IEntity
    {
        private string _upperName;
        private int _nameHash;
        private AccessorMethod _constAccessor;
        private AccessorMethod _readAccessor;
        private CodeCompletion.ParameterElement[] _parameters;
        private CodeCompletion.ResultParameter _result;
        private CodeCompletionProvider _provider;
        private TypeReference _owner;
        private CodeCompletion.PropertyDeclaration _node;
        private ParseTree.CodeDocument _document;
        private object _tag;

        public CoreModel.ParameterSymbol Result
        {
            get
            {
                // The cached result is dropped when it reports outdated, then rebuilt from the
                // node on the same call.
                if (_result != null && _result.IsOutdated) _result = null;
                // The result type comes from the property node's type (TypeNode), and the result is
                // rebuilt only when the cached one reports invalid.
                if (_result == null) _result = new CodeCompletion.ResultParameter(_node.TypeNode, _document, null, _owner, _provider);
                return _result;
            }
        }

        // The compiler's property contract (CoreModel.IProperty): the read accessor and the write accessor.
        public CoreModel.MethodSymbol ReadMethod { get { return ReadAccessor; } }
        public CoreModel.MethodSymbol ImplementedAccessor { get { return ConstAccessor; } }

        public CoreModel.MethodSymbol ReadAccessor
        {
            get
            {
                if (_readAccessor != null && _readAccessor.IsOutdated) _readAccessor = null;
                // The condition reduces to IsEmpty || !HasWrite. With neither flag set, both
                // accessors are created. With IsEmpty set and HasWrite clear, only this read
                // accessor is created. With HasWrite set and IsEmpty clear, this one stays null.
                if (_readAccessor == null && (_node.IsEmpty || !(_node.HasWrite || _node.IsEmpty)))
                    _readAccessor = new AccessorMethod(_node, CodeCompletion.AccessorKind.Active, _owner as CodeCompletion.SourceTypeBase, _provider);
                return _readAccessor;
            }
        }

        public CoreModel.MethodSymbol ConstAccessor
        {
            get
            {
                if (_constAccessor != null && _constAccessor.IsOutdated) _constAccessor = null;
                // The condition reduces to HasWrite || !IsEmpty. With neither flag set it is
                // created, and with only IsEmpty set it stays null. The ConstAccessor getter
                // therefore returns null in that case.
                if (_constAccessor == null && (_node.HasWrite || !(_node.HasWrite || _node.IsEmpty)))
                    _constAccessor = new AccessorMethod(_node, CodeCompletion.AccessorKind.Default, _owner as CodeCompletion.SourceTypeBase, _provider);
                return _constAccessor;
            }
        }

        /// <summary>
        /// Reads the state from an EditorBrowsable attribute on the node and defaults to Always.
        /// Only a first argument whose value starts with a qualified name is considered.
        /// </summary>
        public EditorBrowsableState EditorVisibility
        {
            get
            {
                EditorBrowsableState state = EditorBrowsableState.Always;
                ParseTree.AttributeNode attribute = ((object)_node as ParseTree.DisplayNodeBase).Attributes.FindAttribute("System.ComponentModel.EditorBrowsable");
                if (attribute != null && attribute.Arguments.ArgumentList.Count >= 1)
                {
                    ParseTree.ParseNode value = attribute.Arguments.ArgumentList[0].Value;
                    if (value.ChildCount > 0 && value[0] is ParseTree.QualifiedName)
                    {
                        string text = value[0].GetString(false).Trim();
                        // Keeps only the part after the last '.', so "EditorBrowsableState.Never"
                        // becomes "Never". With no dot, LastIndexOf gives -1 and the whole text is
                        // kept.
                        text = text.Substring(text.LastIndexOf('.') + 1);
                        // Enum.Parse is case-sensitive and throws on unknown names. The empty
                        // catch swallows that, so unparseable text leaves the state at Always.
                        try
                        {
                            state = (EditorBrowsableState)Enum.Parse(typeof(EditorBrowsableState), text);
                        }
                        catch
                        {
                        }
                    }
                }
                return state;
            }
        }

        /// <summary>
        /// Validity follows the owner type.
        /// </summary>
        bool IOutdatable.CheckOutdated() { return _owner.IsInvalid; }

        /// <summary>
        /// Creates one ParameterElement per declared parameter, in declaration order, replacing the
        /// whole cached array.
        /// </summary>
        private void LoadParameters()
        {
            List<CodeCompletion.ParameterElement> list = new List<CodeCompletion.ParameterElement>();
            for (int i = 0; i < _node.ParameterCount; i++)
            {
                list.Add(new CodeCompletion.ParameterElement(_node.GetParameter(i), _document, _owner, _provider));
            }
            _parameters = list.ToArray();
        }

        public ParsedProperty(CodeCompletion.PropertyDeclaration aNode, ParseTree.CodeDocument aDocument, TypeReference aOwner, CodeCompletionProvider aProvider)
        {
            _node = aNode;
            _document = aDocument;
            _owner = aOwner;
            _provider = aProvider;
            // If the upper-case conversion yields null, a fixed one-character string is used
            // instead, so _upperName and its hash are never built from null.
            _upperName = CoreModel.Helpers.ToUpperFast(Name) ?? "\0";
            _nameHash = CoreModel.Helpers.GetStringHash(_upperName);
        }

        /// <summary>
        /// If any cached parameter reports invalid, the whole array is discarded and reloaded from
        /// the node, not just that entry.
        /// </summary>
        public CoreModel.ParameterSymbol GetParameter(int aIndex)
        {
            if (_parameters != null)
            {
                for (int i = 0; i < _parameters.Length; i++)
                {
                    if (_parameters[i].IsInvalid)
                    {
                        _parameters = null;
                        break;
                    }
                }
            }
            if (_parameters == null) LoadParameters();
            // The index is not checked, so a value outside 0..ParameterCount-1 throws
            // IndexOutOfRangeException.
            return _parameters[aIndex];
        }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        /// <summary>
        /// Direct cast through object, which throws InvalidCastException when the node is not a
        /// DisplayNodeBase. IsStatic and Accessibility depend on it.
        /// </summary>
        private ParseTree.DisplayNodeBase DisplayNode
        {
            get { return (ParseTree.DisplayNodeBase)(object)_node; }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public bool IsStatic { get { return DisplayNode.IsClassMember; } }

        /// <summary>The access the property is declared with (Accessibility), as a completion entry reads it.</summary>
        CoreModel.AccessLevel CoreModel.IEntity.Visibility { get { return Accessibility; } }

        public CoreModel.TypeReference DeclaringType { get { return _owner; } }

        /// <summary>
        /// The access level comes from the node's visibility keyword, mapped through
        /// KeywordRegistry.
        /// </summary>
        public CoreModel.AccessLevel Accessibility { get { return ParseTree.KeywordRegistry.ToAccessLevel(DisplayNode.Visibility); } }

        public int ParameterCount { get { return _node.ParameterCount; } }

        public int Index { get { return _nameHash; } }

        /// <summary>
        /// Null when the declaration has no identifier node.
        /// </summary>
        public string Name { get { return _node.Identifier?.GetString(false); } }

        public string UpperName { get { return _upperName; } }

        public CoreModel.TypeReference PropertyType { get { return Result.ParameterType; } }

        public bool IsClassMember { get { return IsStatic; } }

        /// <summary>
        /// CanWrite mirrors HasWrite, and CanRead mirrors IsEmpty, the same flag that enables
        /// ReadAccessor.
        /// </summary>
        public bool CanWrite { get { return _node.HasWrite; } }

        public bool CanRead { get { return _node.IsEmpty; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Property; } }

        public ParseTree.AttributeSectionCollection Attributes { get { return _node.Attributes; } }

        public CodeCompletion.PropertyDeclaration Source { get { return _node; } }

        /// <summary>
        /// Node points at the identifier, not at the whole declaration.
        /// </summary>
        public ParseTree.SyntaxNode Node { get { return _node.Identifier; } }

        public bool IsInvalid { get { return ((IOutdatable)this).CheckOutdated(); } }

        public string Documentation { get { return ((ParseTree.SyntaxNode)(object)_node).GetDocumentation(); } }
        public ParseTree.CodeDocument Document { get { return _document; } }

        public int Order { get { return 0; } }

        public bool IsVisible { get { return true; } }
    }

    /// <summary>
    /// Method with no name, parameters, result, owner or document, used where a method object is
    /// required but none exists. One shared instance is exposed through Instance.
    /// </summary>
    public class EmptyMethod : CoreModel.MethodSymbol, ICodeElement, IOutdatable
    {
        public bool IsVirtual() { return false; }

        public bool IsOverride() { return false; }

        public bool IsConstructor() { return false; }
        public bool IsIterator() { return false; }

        public bool HasModifier(string aName) { return false; }

        public override CoreModel.ParameterSymbol GetParameter(int aIndex) { return null; }

        public bool IsExtension() { return false; }

        public CoreModel.CompilerDirective GetDirective(int aIndex) { return null; }

        public bool CheckOutdated() { return false; }

        public CoreModel.IAttributeInfo GetAttributeAt(int aIndex) { return default(CoreModel.IAttributeInfo); }

        public EmptyMethod()
        {
        }

        public string UpperName { get { return ""; } }

        public int Index { get { return 0; } }

        public override string Name { get { return ""; } }

        /// <summary>
        /// Result is null, so ReturnType below is null as well.
        /// </summary>
        public override CoreModel.ParameterSymbol Result { get { return null; } }

        public CoreModel.TypeReference ReturnType
        {
            get
            {
                CoreModel.ParameterSymbol result = Result;
                return result != null ? result.ParameterType : null;
            }
        }

        public bool IsGeneric { get { return false; } }

        public ObsoleteAttribute ObsoleteInfo { get { return null; } }

        public string Conditionals { get { return null; } }

        /// <summary>
        /// The setter discards the value and the getter always returns null, so nothing can be
        /// attached to the shared instance.
        /// </summary>
        public object Tag
        {
            get { return null; }
            set { }
        }

        public override int ParameterCount { get { return 0; } }

        public override CoreModel.TypeReference DeclaringType { get { return null; } }

        public override CoreModel.MethodKind2 Kind { get { return CoreModel.MethodKind2.Method; } }

        public bool IsAccessibleOutside { get { return false; } }

        public override bool IsStatic { get { return false; } }

        public bool IsInvokable { get { return false; } }

        public override bool IsAbstract { get { return false; } }

        public override bool IsSpecialName { get { return false; } }

        public bool IsExternal { get { return false; } }

        public CoreModel.TypeReference ExtendedType { get { return null; } }

        public CoreModel.AccessLevel Accessibility { get { return CoreModel.AccessLevel.Public; } }

        public int DirectiveCount { get { return 0; } }

        public EditorBrowsableState BrowsableState { get { return EditorBrowsableState.Always; } }

        public int NonNullParameterCount { get { return 0; } }

        public bool IsDeprecated { get { return false; } }

        public ParseTree.AttributeSectionCollection Attributes { get { return null; } }

        public ParseTree.CodeDocument Document { get { return null; } }

        public ParseTree.MethodDeclaration Scope { get { return null; } }

        public bool IsClassMember { get { return false; } }

        public CoreModel.Category SymbolKind { get { return CoreModel.Category.Method; } }

        public string Documentation { get { return null; } }

        public ParseTree.SyntaxNode Node { get { return null; } }

        /// <summary>
        /// Every caller gets the same object, created once when the type is initialised.
        /// </summary>
        public static EmptyMethod Instance { get { return _instance; } }

        public int Zero { get { return 0; } }

        public bool IsVisible { get { return true; } }

        private static readonly EmptyMethod _instance = new EmptyMethod();

        // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
        bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
        bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
        ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
        bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
        string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }
    }
}
