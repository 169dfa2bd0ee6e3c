/*
 * The dispatch mode of a method, read through IMethod.Virtual and set on IMethodDefinition.
 */
namespace BranoMex.Prirara.Cirrus
{
    public enum VirtualMode { None, Virtual, Abstract, Override }
}
