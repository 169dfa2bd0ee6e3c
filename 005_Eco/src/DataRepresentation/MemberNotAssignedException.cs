using System;

namespace Eco.DataRepresentation {

    /// <summary>
    /// Used in some of the persistence services when an operation fails, because a member value is not assigned.
    /// </summary>
    [Serializable()]
    public class MemberNotAssignedException : ArgumentException {
		
        /// <summary>
        /// Constructor.
        /// </summary>
        public MemberNotAssignedException()
            : base()
        {
        }
    
        /// <summary>
        /// Constructor.
        /// </summary>
		/// <param name="message">Message.</param>
        public MemberNotAssignedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
		/// <param name="message">Message</param>
		/// <param name="inner">Inner exception.</param> 
        public MemberNotAssignedException(string message, Exception inner) : base(message, inner)
        {
        }
    }

}
