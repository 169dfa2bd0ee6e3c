/*
 * OCL value that also carries the name of an enumeration literal.
 */
namespace Eco.Ocl.Support
{
    public interface IOclNamedEnumLiteral : IOclValue
    {
        string Name
        { get; }
    }
}
