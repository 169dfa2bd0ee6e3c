/*
 * A read-only method signature with parameters by index up to ParameterCount, a result type,
 * finality, a special-name flag and a virtual mode.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IMethod : IMember, IGenericParametersProvider
    {
        IParameter GetParameter(int no);

        bool Final { get; }
        int ParameterCount { get; }
        IType Result { get; }
        bool SpecialName { get; }
        VirtualMode Virtual { get; }
    }
}
