namespace Eco.Services {
	using System.Runtime.InteropServices;

	/// <summary>
	/// The code used to request some action to be taken when the services during a
	/// call to his function <see cref="IPersistenceService.RetrieveChanges">RetrieveChanges</see>. 
	/// The interface <see cref="IChange">IEcoChange</see> is used to alter these settings.
	/// </summary>
	[Guid("F46A3737-6D2B-471B-B795-5B57B69D0CB4")]
	[ComVisible(true)]
	public enum ChangeActionKind {
		/// <summary>
		/// No change has been specified. If this value is encountered it will 
		/// be treated as a Discard.
		/// </summary>
		Ignore = 0,
		/// <summary>
		/// The change has been specified as discarded.
		/// </summary>
		Discard,
		/// <summary>
		/// The change is specified as Keep which means that if a conflict occurrs 
		/// the local object will overwrite the database object.
		/// </summary>
		Keep,
		/// <summary>
		/// The conflict has been specified as Verify which means that if a conflict occurrs the
		/// condition for a successful Update should be blocked by making sure that 
		/// Timestamps in the Database is equal to the ones we have locally.
		/// </summary>
		Verify,
		/// <summary>
		/// The change is specified as Reread which means that the local 
		/// version of the object should be discarded and the one in the
		/// database should be fetched by a new select.
		/// </summary>
		Reread,
		/// <summary>
		/// No action has been specified by the user. The result depends
		/// on context.
		/// </summary>
		Undecided
	}
}
