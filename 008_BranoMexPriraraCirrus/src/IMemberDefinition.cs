/*
 * An editable member that also carries a source position and attributes. It hides IMember's
 * read-only Name, Static and Visibility behind settable versions, and narrows Owner from IType to
 * ITypeDefinition.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public interface IMemberDefinition : IMember, IElementDefinition, IPosition, IAttributeDefinitionProvider, IAttributesProvider
    {
        IType GetContextType(String aFullname);
        IType FindContextType(String aFullname);
        String GetOwnerTypeName();

        new String Name { get; set; }
        new Boolean Static { get; set; }
        new Visibility Visibility { get; set; }
        new ITypeDefinition Owner { get; }
    }
}
