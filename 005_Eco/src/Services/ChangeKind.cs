namespace Eco.Services {
	using System.Runtime.InteropServices;

	/// Describes the reason for the change.
	[Guid("769CF26F-D3FD-414A-9CE8-C44B4781DF8C")]
	[ComVisible(true)]
	public enum ChangeKind {
		/// <summary> There was a change of a member 
		/// value.</summary>
		MemberChanged = 0,
		/// <summary> A new object was created that 
		/// should be stored in the database.</summary>
		ObjectCreated,
		/// <summary> An object has been removed from the 
		/// database.</summary>
		ObjectDeleted,
		/// <summary> There was a conflicting change
		/// in the object</summary>
		LinkConflict,
		/// <summary> Used mainly to subscribe to all 
		/// <see cref="IChange"/> objects instances.</summary>
		All
	}
}
