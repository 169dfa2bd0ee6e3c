/*
 * Existence states with fixed values 0 to 2; the first member is New, whereas the Cache enum of
 * the same name begins with NotCreated.
 */
namespace Eco.DataRepresentation
{
	public enum ExistenceState : int
	{
		New = 0,
		Existing = 1,
		Deleted = 2,
	}
}
