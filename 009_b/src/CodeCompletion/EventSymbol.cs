/*
 * Exposes an event declaration as a completion symbol: its name, key, delegate type, visibility
 * and browsable state are read from the declaration node. Its add, remove and invoke members are
 * built on demand. AddMethod and RemoveMethod wrap AccessorMethod objects over the same node and
 * replace them when they report outdated, while InvokeMethod looks up the delegate type's Invoke
 * method. Staleness follows the owner type throughout.
 */
namespace CodeCompletion
{
    using System;
    using System.ComponentModel;
    using ParseTree;
    using Compiler;

    public class EventSymbol : IOutdatable, IEventSymbol, CoreModel.TypedSymbol, SourceMember, CoreModel.IEntity
    {
        private string fKey;
        private int fIndex;
        private AccessorMethod fAddMethod;
        private AccessorMethod fRemoveMethod;
        private Member fInvokeMethod;
        private CodeCompletionProvider fProvider;
        private SourceTypeBase fOwner;
        private EventDeclaration fNode;
        private object fTag;

        public Member InvokeMethod
        {
            get
            {
                if (fInvokeMethod == null)
                {
                    // Resolves the declared delegate type in the owner's context. When that fails
                    // nothing is cached, so the next read tries again.
                    TypeReference eventType = fProvider.ResolveType(null, fOwner, fOwner.Document as CodeDocument, ((DisplayNodeBase)fNode).TypeReference);

                    if (eventType != null)
                    {
                        MethodList methods = new MethodList();
                        // The method lookup takes the upper-case key, hence "INVOKE". The first
                        // match is wrapped and tagged with this event's name, and once set,
                        // fInvokeMethod is reused for the life of this symbol.
                        eventType.GetMethods(TypeFindMethodsMask.SameType, "INVOKE", methods);
                        if (methods.Count > 0)
                        {
                            fInvokeMethod = new DelegateInvokeMethod(fProvider.MapType(fOwner, eventType), methods.GetMember(0));
                            (fInvokeMethod as DelegateInvokeMethod).EventName = Name;
                        }
                    }
                }

                return fInvokeMethod;
            }
        }

        public Member AddMethod
        {
            get
            {
                // A cached accessor is dropped when the owner type is outdated and then rebuilt
                // over fNode. The Default kind makes AccessorMethod name it add_.
                if (fAddMethod != null && fAddMethod.IsOutdated)
                    fAddMethod = null;
                if (fAddMethod == null)
                    fAddMethod = new AccessorMethod(fNode, AccessorKind.Default, fOwner, fProvider);

                return fAddMethod;
            }
        }

        public Member RemoveMethod
        {
            get
            {
                // The Active kind makes AccessorMethod name it remove_.
                if (fRemoveMethod != null && fRemoveMethod.IsOutdated)
                    fRemoveMethod = null;
                if (fRemoveMethod == null)
                    fRemoveMethod = new AccessorMethod(fNode, AccessorKind.Active, fOwner, fProvider);

                return fRemoveMethod;
            }
        }

        public EditorBrowsableState BrowsableState
        {
            get
            {
                EditorBrowsableState result = EditorBrowsableState.Always;
                // Only the attribute's first argument is read, and only when it begins with a
                // qualified name such as EditorBrowsableState.Never.
                AttributeNode attribute = (fNode as DisplayNodeBase).Attributes.Find("System.ComponentModel.EditorBrowsable");

                if (attribute != null && attribute.Arguments.Items.Count >= 1)
                {
                    ParseNode value = attribute.Arguments.Items[0].Value;
                    if (value.Count > 0 && value[0] is QualifiedName)
                    {
                        string name = value[0].GetString(false).Trim();
                        // Keeps the part after the last dot. With no dot, LastIndexOf gives -1 and
                        // the whole name stays, so both "EditorBrowsableState.Advanced" and
                        // "Advanced" give Advanced.
                        name = name.Substring(name.LastIndexOf('.') + 1);
                        try
                        {
                            // A name that is not an EditorBrowsableState member makes Enum.Parse
                            // throw, and the empty catch leaves the default Always.
                            result = (EditorBrowsableState)Enum.Parse(typeof(EditorBrowsableState), name);
                        }
                        catch
                        {
                        }
                    }
                }

                return result;
            }
        }

        bool IOutdatable.CheckOutdated()
        {
            return fOwner.IsOutdated;
        }

        public EventSymbol(EventDeclaration node, SourceTypeBase owner, CodeCompletionProvider provider)
        {
            fNode = node;
            fOwner = owner;
            fProvider = provider;
            // Key and Index are fixed here from the name text, so fNode must be assigned first.
            // They are not recomputed later.
            fKey = CoreModel.Helpers.ToUpperFast(Name);
            fIndex = CoreModel.Helpers.GetStringHash(fKey);
        }

        public IAttributeInfo GetAttributeAt(int index)
        {
            return null;
        }

        private DisplayNodeBase Declaration
        {
            get { return (DisplayNodeBase)fNode; }
        }

        public object Tag
        {
            get { return fTag; }
            set { fTag = value; }
        }

        /// <summary>The access the event is declared with (Accessibility), as a completion entry reads it.</summary>
        AccessLevel CoreModel.IEntity.Visibility
        {
            get { return Accessibility; }
        }

        public ObsoleteAttribute ObsoleteInfo
        {
            get { return null; }
        }

        public TypeReference ResolvedType
        {
            // Resolved anew on every read, not cached.
            get { return fProvider.ResolveType(null, fOwner, fOwner.Document as CodeDocument, Declaration.TypeReference); }
        }

        // The event's delegate type and static flag under TypedSymbol's names.
        TypeReference CoreModel.TypedSymbol.Type
        {
            get { return ResolvedType; }
        }

        bool CoreModel.TypedSymbol.IsStatic
        {
            get { return IsStaticMember; }
        }

        // The event's delegate type under IEventSymbol's name.
        TypeReference IEventSymbol.MemberType
        {
            get { return ResolvedType; }
        }

        public TypeReference DeclaringType
        {
            get { return fOwner; }
        }

        public AccessLevel Accessibility
        {
            get { return KeywordRegistry.ToVisibility(Declaration.Scope); }
        }

        public int Index
        {
            get { return fIndex; }
        }

        public string Name
        {
            // The name is the text of the declaration's Start node, which SourceNode also returns.
            get { return fNode.Start.GetString(false); }
        }

        public string Key
        {
            get { return fKey; }
        }

        public TypeReference Resolved
        {
            get { return ResolvedType; }
        }

        /// <summary>
        /// Reports the declaration's static flag. IsStaticMember and TypedSymbol.IsStatic forward
        /// to it.
        /// </summary>
        public bool IsReadOnly
        {
            get { return Declaration.IsStatic; }
        }

        public bool IsStaticMember
        {
            get { return IsReadOnly; }
        }

        public EventDeclaration Source
        {
            get { return fNode; }
        }

        public Category SymbolKind
        {
            get { return Category.Event; }
        }

        public AttributeSectionCollection Scope
        {
            get { return fNode.End; }
        }

        /// <summary>The documentation written before the event's declaration.</summary>
        public string DocText
        {
            get { return ((SyntaxNode)fNode).GetDocumentation(); }
        }

        public SyntaxNode SourceNode
        {
            get { return fNode.Start; }
        }

        public bool IsOutdated
        {
            get { return ((IOutdatable)this).CheckOutdated(); }
        }

        public string SourceText
        {
            get { return ((SyntaxNode)fNode).GetSourceText(); }
        }

        public int GenericArity
        {
            get { return 0; }
        }

        public bool IsVisible
        {
            get { return true; }
        }
    }
}
