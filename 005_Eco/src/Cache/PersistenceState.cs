namespace Eco.Cache
{
	/// <summary>
	/// States used both for a whole locator and for each member through GetMemberPersistenceState.
	/// </summary>
	public enum PersistenceState
	{
	    Current, Modified, Invalid, Transient
	}
}
