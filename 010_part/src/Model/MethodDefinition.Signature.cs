using CodeModel;
using CoreModel;

namespace CoreModel
{
    /// <summary>
    /// A source method's signature as the builders and parsers read it (method.Signature: the
    /// parameter list with the result type, AddParameter, Assign): the same list as Parameters.
    /// MethodSymbol.Signature (a string) is the code model's text of an imported method.
    /// </summary>
    public partial class MethodDefinition
    {
        public new ItemList Signature { get { return Parameters; } }
    }
}

/// <summary>The signature names the builders use on the parameter list.</summary>
public sealed partial class ItemList
{
    /// <summary>The result type (ResultType).</summary>
    public TypeReference Result { get { return ResultType; } set { ResultType = value; } }

    /// <summary>Appends a new, unnamed parameter (AddItem).</summary>
    public SymbolDefinition AddParameter() { return AddItem(); }

    /// <summary>Appends a parameter of the given names, type and passing mode (AddItem).</summary>
    public SymbolDefinition AddParameter(string name, string upperName, TypeReference type, ParameterMode mode)
    {
        return AddItem(name, upperName, type, mode);
    }

    /// <summary>Takes other's parameters and result type (CopyFrom).</summary>
    public void Assign(ItemList other) { CopyFrom(other); }
}
