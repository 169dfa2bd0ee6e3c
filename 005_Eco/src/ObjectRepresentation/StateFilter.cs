/*
 * Bit flags that combine: AllTopLevel is 1|2|4 = 7, and All adds Recursive for 15.
 */
using System;

namespace Eco.ObjectRepresentation
{
	[Flags]
	public enum StateFilter
	{
		Simple = 1,
		SingleComposite = 2,
		Orthogonal = 4,
		Recursive = 8,
		AllTopLevel = Simple | SingleComposite | Orthogonal,
		All = AllTopLevel | Recursive
	}
}
