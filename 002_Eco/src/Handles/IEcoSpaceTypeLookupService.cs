/*
 * Declares a lookup that resolves a name to an EcoSpace Type.
 */
using System;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.UmlRt;
using Eco.Support;
using Eco.UmlRt.Impl;
using Eco.Framework.Impl;

namespace Eco.Handles
{
	public interface IEcoSpaceTypeLookupService
	{
		Type GetEcoSpaceType(string name);
	}
}
