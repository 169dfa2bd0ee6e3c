/*
 * Declares the callback type that carries one change message string.
 */
using Eco.UmlRt;

namespace Eco.Cache
{
	public delegate void ChangeDelegate(string message);
}
