/*
 * Pairs an interface type and one of its methods with the method that implements it.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IImplements
    {
        IMethod InterfaceMethod { get; }
        IType InterfaceType { get; }
        IMethod Method { get; }
    }
}
