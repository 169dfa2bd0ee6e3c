/*
 * An aspect hook that receives the services and a type definition, on the implementation side.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface ITypeImplementationDecorator : IBaseAspect
    {
        void HandleImplementation(IServices Services, ITypeDefinition aType);
    }
}
