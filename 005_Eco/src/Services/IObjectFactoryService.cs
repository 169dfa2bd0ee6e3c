/*
 * Creates objects by class, CLR type or class name, creates link objects between two objects with
 * an optional association or association class, and deletes a set of objects.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using System.Collections.Generic;
	using Eco.Framework;
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	[ComVisible(true)]
	[Guid("68739D28-86C9-41C7-A884-0A769528CACF")]
	public interface IObjectFactoryService {
		IObjectInstance CreateNewObject(IClass c);
		
		[ComVisible(false)]
		IObjectInstance CreateNewObject(Type t);
		
		IObjectInstance CreateNewObject(string className);
		
		IObjectInstance CreateNewLinkObject(IEcoObject end1, IEcoObject end2);
		IObjectInstance CreateNewLinkObject(IEcoObject end1, IEcoObject end2, IAssociation assoc);
		
		object CreateNewLinkObject(IEcoObject end1, IEcoObject end2, Type assocClass);
		
		void DeleteObjects(IEnumerable<IEcoObject> list);
	}
}
