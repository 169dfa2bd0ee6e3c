/*
 * Presents a property, indexer or event accessor as a method symbol for code completion, built
 * over the declaration node rather than a method node of its own. The accessor kind picks the
 * role: Active is the getter or the event's remove accessor, and Default is the setter or the add
 * accessor. That choice drives the name, the parameter list and the result. Parameters and the
 * result are built lazily and cached, and each read drops the cache when the owner type or a
 * cached element reports itself outdated. Most other members either answer fixed values or forward
 * to the declaration node through Definition.
 */
namespace CodeCompletion
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using ParseTree;
    using Tokens;
    using Compiler;

    /// <summary>
    /// Only one of fProperty and fEvent is set, by the matching constructor, and the other stays
    /// null. Most members branch on fProperty being null to tell the two cases apart.
    /// </summary>
    public class AccessorMethod : MethodSymbol, ICodeElement, IOutdatable
    {
        /// <summary>
        /// Hash of Key, taken once in the property constructor. The event constructor does not
        /// assign it, so Index reads 0 for event accessors.
        /// </summary>
        private int fIndex;
        private CodeCompletionProvider fProvider;
        private SourceTypeBase fOwner;
        private PropertyDeclaration fProperty;
        private EventDeclaration fEvent;
        private AccessorKind fKind;
        private object fTag;
        /// <summary>
        /// Upper-case Name, filled on the first GetKey call and reused afterwards.
        /// </summary>
        private string fKey;
        /// <summary>
        /// Parameter array built by BuildParameters. It is set back to null when any of its
        /// elements reports outdated.
        /// </summary>
        private IParameter[] fParameters;
        private ResultParameter fResult;

        public override int ParameterCount
        {
            get
            {
                // Getter (Active) takes only the index parameters; setter takes them plus the
                // trailing value. For example, an indexer with 2 index parameters gives a getter
                // with 2 and a setter with 3. Event accessors always take the single handler
                // value. An index parameter is a name, so a group "x, y: Integer" counts two.
                if (fProperty != null)
                {
                    int count = 0;
                    for (int i = 0; i < fProperty.ParameterCount; i++)
                        count += fProperty.GetParameter(i).Names.Count;
                    if (fKind == AccessorKind.Active)
                        return count;
                    else
                        return count + 1;
                }
                else
                    return 1;
            }
        }

        public string Conditionals
        {
            get
            {
                string result = null;
                // Each matching attribute adds its first argument, unquoted and followed by '|',
                // and an attribute without arguments adds nothing. For two attributes whose
                // arguments read DEBUG and TRACE, the result is "DEBUG|TRACE|", with the trailing
                // bar kept.
                AttributeNode[] attributes = Definition.Attributes.FindAll("conditional");
                StringBuilder builder = new StringBuilder();

                if (attributes != null)
                {
                    foreach (AttributeNode attribute in attributes)
                    {
                        if (attribute.Arguments.Items.Count > 0)
                        {
                            Argument argument = attribute.Arguments.Items[0];
                            builder.AppendFormat("{0}|", KeywordRegistry.Unquote(argument.Value.GetString(false)));
                        }
                    }
                }

                // Returns null, not an empty string, when no conditional argument was found.
                if (builder.Length > 0)
                    result = builder.ToString();

                return result;
            }
        }

        public AccessLevel Accessibility
        {
            get
            {
                ScopeKind scope;

                if (fProperty != null)
                {
                    // Only an indexer declaration carries scopes per accessor, so any other
                    // property declaration yields AccessLevel.None.
                    IndexerDeclaration indexer = fProperty as IndexerDeclaration;
                    if (indexer == null)
                        return AccessLevel.None;

                    // A getter (Active) or setter (Default) with its own accessor node uses that
                    // node's scope. When that accessor node is null, the indexer's own scope
                    // applies.
                    if (fKind == AccessorKind.Active && indexer.Getter != null)
                        scope = indexer.Getter.Scope;
                    else if (fKind == AccessorKind.Default && indexer.Setter != null)
                        scope = indexer.Setter.Scope;
                    else
                        scope = indexer.Scope;
                }
                else
                    scope = Definition.Scope;

                // For event accessors the scope found above is the event declaration's own.
                return KeywordRegistry.ToVisibility(scope);
            }
        }

        public override IParameter Result
        {
            get
            {
                // A result cached while the owner type was current is discarded once that type is
                // outdated, so it is rebuilt against the reparsed declaration.
                if (fResult != null && fResult.IsOutdated)
                    fResult = null;

                if (fResult == null)
                {
                    // Only a property getter has a return type, which is the declaration's type
                    // reference. Setters and event accessors get a ResultParameter with no return
                    // reference, and its ResolvedType is then null.
                    if (fProperty != null && fKind == AccessorKind.Active)
                        fResult = new ResultParameter(Definition.TypeReference, Document, this, fOwner, fProvider);
                    else
                        fResult = new ResultParameter(null, Document, this, fOwner, fProvider);
                }

                return fResult;
            }
        }

        bool IOutdatable.CheckOutdated()
        {
            // An accessor is stale exactly when its owning type is.
            return fOwner.IsOutdated;
        }

        private void BuildParameters()
        {
            // Builds the layout that ParameterCount counts: one element per declared index name,
            // then the value parameter for a setter, or the value parameter alone for an event.
            List<IParameter> parameters = new List<IParameter>(4);

            if (fProperty != null)
            {
                // The inner loop walks the names of one parameter group, and the name index tells
                // ParameterElement which name it stands for, so "x, y: Integer" yields two
                // elements.
                for (int i = 0; i < fProperty.ParameterCount; i++)
                    for (int name = 0; name < fProperty.GetParameter(i).Names.Count; name++)
                        parameters.Add(new ParameterElement(fProperty.GetParameter(i), fOwner.Document as CodeDocument, name, this, fOwner, fProvider));

                // The value parameter goes last, after all index parameters.
                if (fKind == AccessorKind.Default)
                    parameters.Add(new ValueParameter(fOwner, this, fOwner.Document as CodeDocument, (DisplayNodeBase)fProperty, fProvider));
            }
            else
                parameters.Add(new ValueParameter(fOwner, this, fOwner.Document as CodeDocument, (DisplayNodeBase)fEvent, fProvider));

            fParameters = parameters.ToArray();
        }

        public AccessorMethod(PropertyDeclaration property, AccessorKind kind, SourceTypeBase owner, CodeCompletionProvider provider)
        {
            fProperty = property;
            fKind = kind;
            fOwner = owner;
            fProvider = provider;
            // Key reaches BuildName through GetKey and Name, and BuildName reads fProperty and
            // fKind, so both must be assigned before this line.
            fIndex = CoreModel.Helpers.GetStringHash(Key);
        }

        public AccessorMethod(EventDeclaration eventNode, AccessorKind kind, SourceTypeBase owner, CodeCompletionProvider provider)
        {
            fEvent = eventNode;
            fKind = kind;
            fOwner = owner;
            fProvider = provider;
        }

        public bool IsEmpty()
        {
            return false;
        }

        public override IParameter GetParameter(int index)
        {
            // Any outdated element invalidates the whole array, not just that slot. The cast
            // requires every element to implement IOutdatable.
            if (fParameters != null)
            {
                for (int i = 0; i < fParameters.Length; i++)
                {
                    if (((IOutdatable)fParameters[i]).CheckOutdated())
                    {
                        fParameters = null;
                        break;
                    }
                }
            }

            if (fParameters == null)
                BuildParameters();

            // index is not checked here; valid values run from 0 to ParameterCount minus one, and
            // anything past the array length throws from the array access.
            return fParameters[index];
        }

        public string GetKey()
        {
            if (fKey == null)
                fKey = CoreModel.Helpers.ToUpperFast(Name);

            return fKey;
        }

        public string BuildName()
        {
            if (fProperty != null)
            {
                // Property accessors put the get_ or set_ prefix on the property's Code text, so a
                // property Count gives get_Count and set_Count.
                if (fKind == AccessorKind.Active)
                    return string.Concat("get_", fProperty.Code.GetString(false));
                else
                    return string.Concat("set_", fProperty.Code.GetString(false));
            }
            else
            {
                // For events, Active names the remove accessor and Default the add accessor, which
                // is how EventSymbol builds RemoveMethod and AddMethod. The event name comes from
                // the declaration's Start node.
                if (fKind == AccessorKind.Active)
                    return string.Concat("remove_", fEvent.Start.GetString(false));
                else
                    return string.Concat("add_", fEvent.Start.GetString(false));
            }
        }

        public CompilerDirective GetGenericParameter(int index)
        {
            return null;
        }

        public bool IsIterator()
        {
            return false;
        }

        public bool IsExtension()
        {
            return false;
        }

        public bool HasAttribute(string name)
        {
            // Looks the name up in the declaration's attribute sections, so the attributes tested
            // are those on the whole property or event.
            return Definition.Attributes.Find(name) != null;
        }

        public bool IsAsync()
        {
            return false;
        }

        public IAttributeInfo GetAttributeAt(int index)
        {
            return null;
        }

        internal DisplayNodeBase Definition
        {
            get
            {
                // Definition and SourceNode choose the same node. A null fProperty means this
                // accessor was built over an event.
                if (fProperty == null)
                    return (DisplayNodeBase)fEvent;
                else
                    return (DisplayNodeBase)fProperty;
            }
        }

        public AttributeSectionCollection AttributeTable
        {
            get { return Definition.Attributes; }
        }

        public CodeDocument Document
        {
            get { return fOwner.Document as CodeDocument; }
        }

        public object Tag
        {
            get { return fTag; }
            set { fTag = value; }
        }

        public ObsoleteAttribute ObsoleteInfo
        {
            get { return null; }
        }

        /// <summary>
        /// Mirrors ParameterCount, so it includes the value parameter for setters and event
        /// accessors.
        /// </summary>
        public int Index3
        {
            get { return ParameterCount; }
        }

        public MemberKind MemberKind
        {
            get { return MemberKind.Normal; }
        }

        public override string Name
        {
            get { return BuildName(); }
        }

        public override string Key
        {
            get { return GetKey(); }
        }

        /// <summary>
        /// True when the declaration carries any of the virtual, abstract or override modifiers.
        /// </summary>
        public bool IsAccessibleOutside
        {
            get { return Definition.HasModifier(TokenKind.Virtual) || Definition.HasModifier(TokenKind.Abstract) || Definition.HasModifier(TokenKind.Override); }
        }

        public override bool IsAbstract
        {
            get { return Definition.HasModifier(TokenKind.Abstract); }
        }

        public override bool IsStatic
        {
            get { return Definition.IsStatic; }
        }

        public bool IsInvokable
        {
            get { return true; }
        }

        /// <summary>
        /// Reports the reintroduce modifier under the special-name flag.
        /// </summary>
        public override bool IsSpecialName
        {
            get { return Definition.HasModifier(TokenKind.Reintroduce); }
        }

        public bool IsOverride
        {
            get { return Definition.HasModifier(TokenKind.Override); }
        }

        public override int GenericParameterCount
        {
            get { return 0; }
        }

        public int Offset
        {
            get { return 0; }
        }

        public EditorBrowsableState BrowsableState
        {
            get { return EditorBrowsableState.Always; }
        }

        public bool IsDeprecated
        {
            get { return false; }
        }

        public ParseTree.MethodDeclaration Scope
        {
            get { return null; }
        }

        public override bool IsHidden
        {
            get { return false; }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public int Index
        {
            get { return fIndex; }
        }

        public override TypeReference DeclaringType
        {
            get { return fOwner; }
        }

        /// <summary>
        /// Null for setters and event accessors, since their result has no return reference.
        /// </summary>
        public TypeReference ReturnType
        {
            get { return Result.ResolvedType; }
        }

        public SyntaxNode SourceNode
        {
            get
            {
                if (fProperty == null)
                    return (SyntaxNode)fEvent;
                else
                    return (SyntaxNode)fProperty;
            }
        }

        public bool IsOutdated
        {
            get { return ((IOutdatable)this).CheckOutdated(); }
        }

        public string SourceText
        {
            get { return ""; }
        }

        public Category SymbolKind
        {
            get { return Category.Method; }
        }

        public int Rank
        {
            get { return 0; }
        }

        // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
        bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
        bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
        bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
        ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
        /// <summary>
        /// Valid exactly while the owner type is not outdated.
        /// </summary>
        bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
        ParseTree.SyntaxNode INodeElement.Node { get { return SourceNode; } }
    }
}
