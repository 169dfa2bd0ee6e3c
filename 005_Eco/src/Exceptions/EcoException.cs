using System;
using System.Runtime.Serialization;

namespace Eco.Exceptions
{
    /// <summary>
    /// Base of the framework's own exceptions, so a caller can catch them apart from others.
    /// </summary>
    [Serializable()]
    public class EcoException : Exception
    {
        public EcoException()
        {
        }

        public EcoException(string message) : base(message)
        {
        }

        public EcoException(string message, Exception inner) : base(message, inner)
        {
        }

        protected EcoException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
