/*
 * Holds a signature's ordered items, such as parameters, together with an owner type that is also
 * its result type. Items are created through AddItem, so each one is owned by the list's host.
 * CopyFrom rebuilds the list from another, and Matches compares two lists by count, owner type and
 * each item's type, and optionally by mode, binding forward references through Bound first.
 * ResolvedCount counts, and then keeps, the items that have a value or a tag.
 */
using System;
using System.Collections.Generic;
using CodeModel;
using CoreModel;

public sealed partial class ItemList : INamedEntity, IItemContainer, ISignature
{
    private object tag;
    private List<SymbolDefinition> items;
    private TypeReference declaration;
    private AttributeList source;
    /// <summary>
    /// -1 means not counted yet. AddItem, RemoveItem and CopyFrom leave the stored number alone;
    /// only the setter changes it.
    /// </summary>
    private int resolvedCount = -1;
    
    /// <summary>
    /// Passed to every item the list creates.
    /// </summary>
    private IAccessibleMember host;

    public MemberKind
        Kind
    {
        get
        {
            return MemberKind.List;
        }
    }


    public ItemList(IAccessibleMember moduleHost)
    {
        host = moduleHost;
        items = new List<SymbolDefinition>();
    }

    public string
        Text
    {
        get
        {
            return "";
        }
    }

    /// <summary>
    /// Each new item gets the list's host and is appended after the existing ones.
    /// </summary>
    public SymbolDefinition AddItem()
    {
        SymbolDefinition item = new SymbolDefinition(host);
        items.Add(item);
        return item;
    }


    public int
        Offset
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Initialize runs before Mode and Type are set.
    /// </summary>
    public SymbolDefinition AddItem(string name, string fileName, TypeReference type, ParameterMode mode)
    {
        SymbolDefinition item = new SymbolDefinition(host);
        items.Add(item);
        item.Initialize(name, fileName);
        item.Mode = mode;
        item.Type = type;
        return item;
    }

    public ParentItem Parent
    {
        get
        {
            return null;
        }
    }

    public int ResolvedCount
    {
        get
        {
            if (resolvedCount != -1)
            {
                return resolvedCount;
            }

            resolvedCount = 0;

            // Order does not matter. For three items where one has a Value and another only a Tag,
            // the count is 2.
            for (int index = this.Count - 1; index >= 0; index--)
            {
                if (this[index].Value != null || this[index].Tag != null)
                {
                    resolvedCount++;
                }
            }

            return resolvedCount;
        }

        set
        {
            resolvedCount = value;
        }
    }

    /// <summary>
    /// Replaces this list's owner type and items with copies taken field by field from the other
    /// list. This list's own host, tag and source are kept, so the copies are owned by this host.
    /// </summary>
    public void CopyFrom(ItemList other)
    {
        declaration = other.OwnerType;

        items.Clear();

        for (int index = 0; index < other.items.Count; index++)
        {
            SymbolDefinition copy = AddItem();
            SymbolDefinition original = other.items[index];
            copy.scopes = original.Scopes;
            copy.Initialize(original.SourceName, original.ResolvedFileName);
            // Position is assigned into the copy's own position object rather than replaced.
            copy.Position.Assign(original.Position);
            copy.Mode = original.Mode;
            copy.Type = original.Type;
            copy.Flags = original.Flags;
            copy.Tag = original.Tag;
            copy.Initializer = original.Initializer;
            copy.IsLocked = original.IsLocked;
            copy.IsConst = original.IsConst;
            copy.IsParams = original.IsParams;
        }
    }

    public void RemoveItem(int index)
    {
        items.RemoveAt(index);
    }

    public ParameterMode
        Mode
    {
        get
        {
            return ParameterMode.Default;
        }
    }

    string INamedEntity.Description
    {
        get
        {
            return "";
        }
    }

    string INamedEntity.DisplayName
    {
        get
        {
            return "";
        }
    }


    public TypeReference
        Declaration
    {
        get
        {
            return declaration;
        }
    }


    public object
        Tag
    {
        get
        {
            return tag;
        }

        set
        {
            tag = value;
        }
    }

    /// <summary>
    /// False for null, a different count or unequal owner types; then each pair of items is
    /// compared in order.
    /// </summary>
    public bool Matches(ItemList other, bool compareModes)
    {
        if (other == null || other.Count != Count || !OverloadResolver.Compare(Bound(other.OwnerType), Bound(OwnerType), true))
        {
            return false;
        }

        for (int index = 0; index < other.Count; index++)
        {
            // && binds tighter than ||, so a mode difference fails only when compareModes is true,
            // while a type difference always fails. For example, a by-value and a by-reference
            // Int32 match when compareModes is false.
            if (other[index].Mode != this[index].Mode && compareModes != false || !OverloadResolver.Compare(Bound(other[index].Type), Bound(this[index].Type), true))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A type as the list compares it: a declaration read in a unit's interface still holds its
    /// types as forward references (ResolveMemberSignatures binds them later), while the
    /// implementation matched against it holds them resolved; a forward reference is looked up in
    /// the scope it was written in, a link (List<Int32> as the interface keeps it) is its target,
    /// an array's forward element (array of Int32) is bound in place.
    /// </summary>
    private static TypeReference Bound(TypeReference type)
    {
        // An array whose element is still a forward reference gets its target set to the bound
        // element first.
        if (type is ArrayTypeBase && ((ArrayTypeBase)type).ElementType is BranoMex.Prirara.Compiler.ForwardTypeSymbol)
            ((ArrayTypeBase)type).TargetType = Bound(((ArrayTypeBase)type).ElementType);
        BranoMex.Prirara.Compiler.ForwardTypeSymbol forward = type as BranoMex.Prirara.Compiler.ForwardTypeSymbol;
        ScopeContext scope = forward == null ? null : forward.Compiler as ScopeContext;
        // With no scope, or while the unit's flag still marks the interface phase, only a link is
        // unwrapped.
        if (scope == null || scope.Session.isBuilt)
            return OverloadResolver.UnwrapLink(type);
        // If the project cannot resolve the name, the forward reference itself is compared.
        return scope.Host.ResolveTypeReference(scope, forward) ?? type;
    }


    public int
        Count
    {
        get
        {
            return items.Count;
        }
    }

    /// <summary>
    /// The indexer is read-only and appears under the name Items to other .NET languages; an index
    /// outside 0 to Count-1 throws from the underlying List.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Items")]
    public SymbolDefinition this[int index]
    {
        get
        {
            return items[index];
        }
    }


    /// <summary>The result type of the signature (the list's owner type).</summary>
    public TypeReference ResultType { get { return declaration; } set { declaration = value; } }

    /// <summary>
    /// ResultType, ParentScope, OwnerType and Declaration all read the same field, so setting
    /// ResultType or OwnerType changes all four.
    /// </summary>
    public TypeReference ParentScope { get { return declaration; } }

    public TypeReference OwnerType
    {
        get
        {
            return declaration;
        }

        set
        {
            declaration = value;
        }
    }


    public AttributeList Source
    {
        get
        {
            return source;
        }

        set
        {
            source = value;
        }
    }


    public bool
        IsVariadic
    {
        get
        {
            return false;
        }
    }


    public IAccessibleMember
        Host
    {
        get
        {
            return host;
        }
    }


    /// <summary>
    /// 0 when no attribute list has been set.
    /// </summary>
    public int
        SourceLength
    {
        get
        {
            if (source != null)
            {
                return source.Length;
            }
            else
            {
                return 0;
            }
        }
    }


    /// <summary>
    /// Valid indexes run from 0 to SourceLength-1, read straight from the attribute list.
    /// </summary>
    public CustomAttribute GetSourceItem(int index)
    {
        return source[index];
    }

}
