namespace Eco.UmlRt.Impl
{
    /// <summary>
    /// Represents an interface for logging errors.
    /// </summary>
    public interface IErrorLogger
    {
        /// <summary> Logs an initialization error. </summary>
        /// <param name="browsable"> True if the error should be logged to a browsable log.
        /// True if the system should have switched the error mode to browsable mode.</param>
        /// <param name="message"> An error message.</param>
        /// <param name="args"> Args to get into the error message.</param>
        void InitializationError(bool browsable, string message, params object[] args);

        /// <summary> Logs an initialization error. </summary>
        /// <param name="browsable"> True if the error should be logged to a browsable log.
        /// True if the system should have switched the error mode to browsable mode.</param>
        /// <param name="message"> An error message.</param>
        void InitializationError(bool browsable, string message);
    }
}
