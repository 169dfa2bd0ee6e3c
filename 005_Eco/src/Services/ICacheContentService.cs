/*
 * Writes data straight into the object cache: objects are found by key and class, given as IClass,
 * CLR Type, generic argument or class name, and their attributes and links are set by member name,
 * model element or loopback index. Every setter group has the same three overloads, so a caller
 * can address a member in whichever form it holds. SetMultilinkCurrent and SetExtentCurrent take
 * only their target and no value, and ApplyDatablock loads a whole datablock in one call.
 */
namespace Eco.Services {
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using Eco.DataRepresentation;
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	/// <summary>
	/// Hidden from COM; the interface includes a generic GetObject, which COM interop cannot
	/// expose.
	/// </summary>
	[Guid("4578FF3C-0BA2-4172-A9CA-D5564C4C29B2")]
	[ComVisible(false)]
	public interface ICacheContentService {
		IObjectInstance GetObject(object key, IClass c);
		IObjectInstance GetObject(object key, Type t);
		T GetObject<T>(object key) where T : class;
		IObjectInstance GetObject(object key, string className);
		
		/// <summary>
		/// Returns the key of a cached object, the same kind of value that GetObject takes.
		/// </summary>
		object GetKey(IObject obj);
		
		void SetAttribute(IObject obj, string attributeName, object value);
		void SetAttribute(IObject obj, IAttribute attribute, object value);
		void SetAttribute(IObject obj, int loopbackIndex, object value);
		
		/// <summary>
		/// Single links take an orderNo besides the target object.
		/// </summary>
		void SetSinglelink(IObject obj, string assocEndName, IObject value, int orderNo);
		void SetSinglelink(IObject obj, IAssociationEnd assocEnd, IObject value, int orderNo);
		void SetSinglelink(IObject obj, int loopbackIndex, IObject value, int orderNo);
		
		void SetMultilink(IObject obj, string assocEndName, IEnumerable value);
		void SetMultilink(IObject obj, IAssociationEnd assocEnd, IEnumerable value);
		void SetMultilink(IObject obj, int loopbackIndex, IEnumerable value);
		
		/// <summary>
		/// Indirect links take an enumerable for multilinks and an IObjectPair for single links.
		/// </summary>
		void SetIndirectMultilink(IObject obj, string assocEndName, IEnumerable value);
		void SetIndirectMultilink(IObject obj, IAssociationEnd assocEnd, IEnumerable value);
		void SetIndirectMultilink(IObject obj, int loopbackIndex, IEnumerable value);
		
		void SetIndirectSinglelink(IObject obj, string assocEndName, IObjectPair value);
		void SetIndirectSinglelink(IObject obj, IAssociationEnd assocEnd, IObjectPair value);
		void SetIndirectSinglelink(IObject obj, int loopbackIndex, IObjectPair value);
		
		void SetMultilinkCurrent(IObject obj, string assocEndName);
		void SetMultilinkCurrent(IObject obj, IAssociationEnd assocEnd);
		void SetMultilinkCurrent(IObject obj, int loopbackIndex);
		
		void SetExtentCurrent(IClass c);
		void SetExtentCurrent(Type t);
		void SetExtentCurrent(string className);
		
		void ApplyDatablock(Datablock datablock);
	}
}
