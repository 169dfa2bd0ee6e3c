/*
 * An aspect hook that receives the services, a property definition, and its read and write
 * methods.
 */
namespace BranoMex.Prirara.Cirrus
{
	public interface IPropertyImplementationDecorator : IBaseAspect
	{
		void HandleImplementation(IServices Services, IPropertyDefinition aProperty, IMethodDefinition aRead, IMethodDefinition aWrite);
	}
}
