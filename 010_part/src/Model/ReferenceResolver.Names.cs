using CodeModel;
using CoreModel;

/// <summary>A block's locals as ReferenceResolver reads them (node.Declarations: the same list as Locals).</summary>
public partial class BlockNode2
{
    public LocalDeclarationList Declarations { get { return Locals; } set { Locals = value; } }
}

/// <summary>A block's local as ReferenceResolver reads it: Type (= DeclaredType), Reference (= Declaration, the variable's use).</summary>
public partial class LocalDeclaration
{
    public TypeReference Type { get { return DeclaredType; } set { DeclaredType = value; } }
    public ExpressionWrapper Reference { get { return Declaration; } set { Declaration = value; } }
}

/// <summary>What a use of an event does (MemberResolver2): reads the delegate, adds or removes a handler, raises it.</summary>
internal enum EventAccessKind
{
    Read,
    Add,
    Remove,
    Raise,
}

public sealed partial class ItemList
{
    /// <summary>ReferenceResolver's form of AddItem: a parameter at the given place (an anonymous method's, from the delegate's Invoke).</summary>
    public SymbolDefinition Add(SourcePosition location, string name, TypeReference type, ParameterMode mode)
    {
        SymbolDefinition item = AddItem(name, null, type, mode);
        if (location != null)
            item.Position.Assign(location);
        return item;
    }
}
