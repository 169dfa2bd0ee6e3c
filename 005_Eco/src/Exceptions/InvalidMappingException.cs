using System;

namespace Eco.Exceptions
{
	/// <summary>
	/// Indicates that something is wrong with the mapping. There can be different reasons for an <c>InvalidMappingException</c>
	/// being thrown, e.g. it may indicate a logic error in the mapping itself or in the code that initiates a mapping. It may
  /// also be a result of an inconsistency in a source file (e.g. discrepancy between an assembly and a data dictionary)
  /// or in the database (e.g. the referenced database table does not exist).
	/// </summary>
  [Serializable]
	public class InvalidMappingException : EcoException {

		/// <summary>
		/// Constructor.
		/// </summary>
		public InvalidMappingException() {
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Message.</param>
		public InvalidMappingException(string message) : base(message) {
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Message.</param>
    /// <param name="inner">Inner exception.</param>
		public InvalidMappingException(string message, Exception inner) : base(message, inner) {
		}

	}
}
