namespace Eco.ObjectImplementation
{
	using System.Collections.Generic;
	using Eco.ObjectRepresentation;

	/// <summary>
	/// A typed list of model objects that can still be seen as the untyped IObjectList it wraps.
	/// </summary>
	public interface IEcoList<T> : IList<T>, System.Collections.IList where T : class, IEcoObject
	{
		IEcoServiceProvider ServiceProvider
		{ get; }

		// Count and the indexer come from both IList<T> and IList; one member each for callers.
		new int Count { get; }
		new T this[int index] { get; set; }

        IObjectList AsIObjectList
        { get; }
    }
}
