namespace BranoMex.Prirara.Commandline
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception raised for invalid command-line arguments.
    /// </summary>
    [Serializable]
    public class ArgException : Exception
    {
        /// <summary>
        /// Constructor that takes no arguments.
        /// </summary>
        public ArgException() : base("")
        {
        }

        /// <summary>
        /// Constructor that wraps the given text in the invalid parameter message.
        /// </summary>
        /// <param name="helpText">A String that is placed in the invalid parameter message.</param>
        public ArgException(string helpText) : base(string.Format(CultureInfo.InvariantCulture, BranoMex.Prirara.Compiler.Properties.Resources.COInvalidParameter, new object[] {helpText}))
        {
        }

        /// <summary>
        /// Constructor that takes a format string and varible number of arguments to be used in composing
        /// the message.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This constructor allows you to use it just like a string.Format() method in composing the message.
        /// </para>
        /// </remarks>
        /// <param name="format">A format string as defined by the String.Format methods in the .NET Framework.</param>
        /// <param name="args">A list of variables to be placed in the format string.</param>
        public ArgException(string format, params object[] args) : base(string.Format(format, args))
        {
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected ArgException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
