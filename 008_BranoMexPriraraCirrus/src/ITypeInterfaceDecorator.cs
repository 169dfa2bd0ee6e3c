/*
 * An aspect hook that receives the services and a type definition, on the interface side.
 */
namespace BranoMex.Prirara.Cirrus
{
	public interface ITypeInterfaceDecorator : IBaseAspect
	{
		void HandleInterface(IServices Services, ITypeDefinition aType);
	}
}
