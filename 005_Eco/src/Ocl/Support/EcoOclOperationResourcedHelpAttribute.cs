using System;

namespace Eco.Ocl.Support
{
    /// <summary>
    /// Points an OCL operation at its help text in a resource, written "resource set:key", e.g.
    /// "Eco.Interfaces.resources:OclHelpTypeMethod".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class EcoOclOperationResourcedHelpAttribute : Attribute
    {
        private readonly string m_ResourcedHelp;

        public EcoOclOperationResourcedHelpAttribute(string resourcedHelp)
        {
            m_ResourcedHelp = resourcedHelp;
        }

        public string ResourcedHelp
        {
            get { return m_ResourcedHelp; }
        }

        /// <summary>The part before the colon; empty when there is none.</summary>
        public string ResourceName
        {
            get
            {
                int i = m_ResourcedHelp == null ? -1 : m_ResourcedHelp.IndexOf(':');
                return i < 0 ? string.Empty : m_ResourcedHelp.Substring(0, i);
            }
        }

        /// <summary>The resource key after the colon (the whole text when there is no colon).</summary>
        public string Key
        {
            get
            {
                if (m_ResourcedHelp == null)
                    return string.Empty;
                int i = m_ResourcedHelp.IndexOf(':');
                return i < 0 ? m_ResourcedHelp : m_ResourcedHelp.Substring(i + 1);
            }
        }
    }
}
