/*
 * Implemented by anything that can expose an IElement through its Element property.
 */
namespace Eco.ObjectRepresentation
{
	public interface IElementProvider
	{
		IElement Element { get; }
	}
}
