using System;

namespace Eco.Exceptions
{
    /// <summary>
    /// Indicates the incorrect use of a lock expression. 
    /// </summary>
    [Serializable()]
    public class BadLockExpressionException : EcoException {

        /// <summary>
        /// Constructor.
        /// </summary>
        public BadLockExpressionException() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        public BadLockExpressionException(string message) : base(message) {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="inner">Inner exception.</param> 
        public BadLockExpressionException(string message, Exception inner) : base(message, inner) {
        }
    }

}
