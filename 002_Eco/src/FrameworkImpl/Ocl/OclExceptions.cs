using System;
using System.Globalization;
using Eco.Exceptions;

namespace Eco.FrameworkImpl.Ocl
{
    /// <summary>
    /// An error in an OCL expression. The message starts with the position in the expression,
    /// written "position:text"; FixError takes the position out of the text and, once OCL holds the
    /// expression, reports the text with the expression and the position.
    /// </summary>
    [Serializable]
    public class EBoldOCLError : EcoException
    {
        public int fPosition = -1;
        private string m_Text;
        private string m_Ocl;
        private bool m_ErrorFixed;

        public EBoldOCLError(string message) : this(message, null)
        {
        }

        public EBoldOCLError(string message, Exception inner) : base(message, inner)
        {
            m_Text = message;
        }

        /// <summary>The expression the error was found in.</summary>
        public string OCL
        {
            get { return m_Ocl; }
            set { m_Ocl = value; }
        }

        public int Position
        {
            get { return fPosition; }
        }

        /// <summary>True once the position has been taken from the message.</summary>
        public bool ErrorFixed
        {
            get { return m_ErrorFixed; }
            set { m_ErrorFixed = value; }
        }

        /// <summary>
        /// Takes a leading "position:" off the message text (unless the position was already set,
        /// e.g. by the node that failed).
        /// </summary>
        public void FixError()
        {
            if (m_Text == null)
                return;
            int colon = m_Text.IndexOf(':');
            int position;
            if (colon > 0 && int.TryParse(m_Text.Substring(0, colon).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out position))
            {
                m_Text = m_Text.Substring(colon + 1).Trim();
                if (!m_ErrorFixed)
                    fPosition = position;
            }
            m_ErrorFixed = true;
        }

        public override string Message
        {
            get
            {
                if (!m_ErrorFixed || m_Ocl == null)
                    return m_Text;
                return String.Format(CultureInfo.InvariantCulture, "{0} (position {1} in \"{2}\")", m_Text, fPosition, m_Ocl);
            }
        }

        public static EBoldOCLError CreateFmt(string format, params object[] args)
        {
            return new EBoldOCLError(String.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    /// <summary>An OCL expression that cannot be parsed or type-checked; evaluation is abandoned.</summary>
    [Serializable]
    public class EBoldOCLAbort : EBoldOCLError
    {
        public EBoldOCLAbort(string message) : base(message)
        {
        }

        public EBoldOCLAbort(string message, Exception inner) : base(message, inner)
        {
        }

        public new static EBoldOCLAbort CreateFmt(string format, params object[] args)
        {
            return new EBoldOCLAbort(String.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    /// <summary>An inconsistency inside the OCL engine itself.</summary>
    [Serializable]
    public class EBoldOCLInternalError : EBoldOCLAbort
    {
        public EBoldOCLInternalError(string message) : base(message)
        {
        }

        public new static EBoldOCLInternalError CreateFmt(string format, params object[] args)
        {
            return new EBoldOCLInternalError(String.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    /// <summary>An error while evaluating a checked expression (e.g. division by zero).</summary>
    [Serializable]
    public class EBoldOclRunTimeError : EBoldOCLError
    {
        public EBoldOclRunTimeError(string message) : base(message)
        {
        }

        public EBoldOclRunTimeError(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
