/*
 * Lifecycle states with fixed values 0 to 4, including the transitional Activating, Deactivating
 * and Deserializing.
 */
namespace Eco.Framework
{
	public enum EcoSpacePartState
	{
		Inactive = 0,
		Activating = 1,
		Active = 2,
		Deactivating = 3,
		Deserializing = 4
	}
}
