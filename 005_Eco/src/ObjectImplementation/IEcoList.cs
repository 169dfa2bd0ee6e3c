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

        IObjectList AsIObjectList
        { get; }
    }
}
