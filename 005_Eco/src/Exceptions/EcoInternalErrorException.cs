/*
 * Exception for internal errors whose message always begins with the fixed prefix. The
 * parameterless constructor uses the prefix alone, and the others prepend it to the given message
 * before passing it to EcoException.
 */
using System;

namespace Eco.Exceptions
{
    /// <summary>
    /// Indicates internal error in ECO.
    /// </summary>
    [Serializable()]
    public class EcoInternalErrorException : EcoException
    {
        /// <summary>
        /// Prepended by every constructor, so callers pass only the specific detail.
        /// </summary>
        private const String InternalError = "Internal Error: ";

        /// <summary>
        /// Constructor.
        /// </summary>
        public EcoInternalErrorException()
            : base(InternalError)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        public EcoInternalErrorException(string message)
            : base(InternalError + message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="inner">Inner exception.</param> 
        public EcoInternalErrorException(string message, Exception inner)
            : base(InternalError + message, inner)
        {
        }

    }

}
