using System;

namespace Eco.Exceptions
{
    /// <summary>
    /// Indicates that the user aborted the current operation.
    /// </summary>
    [Serializable()]
    public class UserAbortException : EcoException
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserAbortException()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        public UserAbortException(string message)
            : base(message)
        {
        }

        /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="inner">Inner exception.</param> 
        public UserAbortException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

}
