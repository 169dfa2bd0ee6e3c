/*
 * Existence states the cache reports and accepts per locator through GetExistenceState and
 * SetExistenceState.
 */
namespace Eco.Cache
{
	public enum ExistenceState
	{
	    NotCreated, Existing, Deleted
	}
}
