/*
 * CompilerMessage records one compiler diagnostic: its kind, severity, text and the syntax node it
 * refers to, and optionally the exception that caused it. The longer constructor chains to the
 * shorter one and then adds the exception, so messages built with the shorter one have a null
 * InnerException.
 */
namespace ParseTree
{
    using System;

    /// <summary>
    /// Diagnostic tied to a syntax node; every field stays writable after construction.
    /// </summary>
    public class CompilerMessage
    {
        private MessageSeverity fSeverity;
        private MessageKind fKind;
        private string fMessage;
        private SyntaxNode fElement;
        private Exception fInnerException;

        public CompilerMessage(MessageKind kind, string message, SyntaxNode element, MessageSeverity severity)
        {
            fKind = kind;
            fMessage = message;
            fElement = element;
            fSeverity = severity;
        }

        /// <summary>
        /// Overload that also keeps the exception which caused the message.
        /// </summary>
        public CompilerMessage(MessageKind kind, string message, SyntaxNode element, MessageSeverity severity, Exception innerException) : this(kind, message, element, severity)
        {
            // Runs after the chained constructor has set the other four fields; a null exception
            // is stored as given.
            fInnerException = innerException;
        }

        public MessageSeverity Severity
        {
            get { return fSeverity; }
            set { fSeverity = value; }
        }

        public MessageKind Kind
        {
            get { return fKind; }
            set { fKind = value; }
        }

        public string Message
        {
            get { return fMessage; }
            set { fMessage = value; }
        }

        public SyntaxNode Element
        {
            get { return fElement; }
            set { fElement = value; }
        }

        public Exception InnerException
        {
            get { return fInnerException; }
            set { fInnerException = value; }
        }
    }
}
