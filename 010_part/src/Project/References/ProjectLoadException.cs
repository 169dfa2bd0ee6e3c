/*
 * An exception that wraps an underlying exception with a message.
 */
using System;

namespace Project.References
{
    public class ProjectLoadException : Exception
    {
        /// <summary>
        /// As the only constructor, every instance must receive both values.
        /// </summary>
        public ProjectLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
