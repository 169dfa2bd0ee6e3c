using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	/// <summary>
	/// Change is one specific Change that resulted
	/// from the call to the function <see cref="IPersistenceService.RetrieveChanges"/>.
	/// It can be customized so that different changes can have
	/// different ways to be processed.
	/// </summary>
	/// <remarks>
	/// A <see cref="IChange"/> object is used when you want to change 
	/// what you want done with each individual change discovered
	/// during a call to <see cref="IPersistenceService.RetrieveChanges"/>.
	/// The <see cref="IEcoChangeAction"/> object allows the client 
	/// to chose the action to take for all types of changes. 
	/// The <see cref="IChange"/> object allows the client to specify the 
	/// action to take for each <see cref="IChange"/> individually as a list inside 
	/// the action object.
	/// </remarks>
	/// <seealso cref="IEcoChangeAction"/>
	/// <seealso cref="IPersistenceService.RetrieveChanges"/>
	/// <seealso cref="IPersistenceService.GetChanges"/>
	/// <seealso cref="IPersistenceService.ApplyAllChanges"/>
	/// <seealso cref="ChangeActionKind"/>
	[ComVisible(true)]
	[Guid("57155F05-7FD9-427E-8DC5-175A667076DB")]
	public interface IChange {
		/// <summary> 
		/// Returns the <see cref="ChangeKind">Change Kind</see> for this particular
		/// Change object.
		/// </summary>
		ChangeKind Kind { get; }
		
		/// <summary>Get and set the ChangeAction specifying what will 
		/// happen when <see cref="IPersistenceService.ApplyAllChanges"/> is called.</summary>
		ChangeActionKind Action { get; set; }
		
		/// <summary>
		/// Get a value indicating if the change has been applied.
		/// </summary>
		bool Applied { get; }
		
		/// <summary>Does what is specified in the <see cref="Action"/> member.</summary>
		void Apply();
		
		/// <summary>Holds the objects that is changed and causes this IEcoChange object 
		/// to exist.</summary>
		IElement ChangedElement { get; }
		
		/// <summary>Used to get the type of the Changed object.</summary>
		IClass ChangedElementType { get; }
		
		/// <summary>Returns true if the conflict is a conflict because of an ordinary update of a single object. If
		/// the conflict occurs at a table with extended timeout, the conflict is ignored since it may resolve by itself.
		/// When the timeout time is reached, this property will return true and the conflict will be displayed to the user.</summary>
		/// <value>Returns true if this is a direct conflict, false otherwise.</value>
		bool IsDirectConflict { get;}
	}
}
