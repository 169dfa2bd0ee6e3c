/*
 * A read-only property with its type, indexed parameters, and getter and setter exposed as
 * IMethod.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IProperty : IMember
    {
        IParameter GetParameter(int no);

        int ParameterCount { get; }
        IMethod ReadMethod { get; }
        IType Type { get; }
        IMethod WriteMethod { get; }
    }
}
