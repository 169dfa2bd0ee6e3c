/*
 * An aspect hook that receives the services and a method definition, on the implementation side.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IMethodImplementationDecorator : IBaseAspect
    {
        void HandleImplementation(IServices Services, IMethodDefinition aMethod);
    }
}
