/*
 * An aspect hook that receives the services and a property definition, without the accessor
 * methods.
 */
namespace BranoMex.Prirara.Cirrus
{
	public interface IPropertyInterfaceDecorator : IBaseAspect
	{
		void HandleInterface(IServices Services, IPropertyDefinition aProperty);
	}
}
