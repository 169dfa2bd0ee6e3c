/*
 * An aspect hook that receives the services and a method definition, on the interface side.
 */
namespace BranoMex.Prirara.Cirrus
{
	public interface IMethodInterfaceDecorator : IBaseAspect
	{
		void HandleInterface(IServices Services, IMethodDefinition aMethod);
	}
}
