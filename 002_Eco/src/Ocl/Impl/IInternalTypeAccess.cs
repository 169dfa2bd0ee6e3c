/*
 * Exposes an OclTypeImpl; through this interface, GetType() returns it, not the runtime Type.
 */
namespace Eco.Ocl.Impl
{

    public interface IInternalTypeAccess
    {
        OclTypeImpl GetType();
    }

}
