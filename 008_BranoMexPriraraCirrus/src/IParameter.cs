/*
 * A read-only parameter with a name, a type, a modifier, and a Default value flagged by
 * HasDefault.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IParameter
    {
        object Default { get; }
        bool HasDefault { get; }
        ParameterModifier Mode { get; }
        string Name { get; }
        IType Type { get; }
    }
}
