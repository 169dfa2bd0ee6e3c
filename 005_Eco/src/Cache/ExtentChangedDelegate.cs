/*
 * Handler type for ICache.ExtentInvalidated, receiving the UML class whose extent changed.
 */
namespace Eco.Cache
{
	public delegate void ExtentChangedEventHandler( Eco.UmlRt.IClass c);
}
