/*
 * Attribute naming a model space, with DefaultName used when no usable name is given.
 */
using System;

namespace Eco.UmlCodeAttributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class EcoSpaceAttribute : Attribute
    {
        public EcoSpaceAttribute(string name)
        {
            m_Name = name;
            // Null, empty or whitespace-only names fall back to DefaultName; a non-blank name is
            // stored untrimmed, so " Sales " keeps its spaces.
            if (m_Name == null || m_Name.Trim().Length == 0)
                m_Name = DefaultName;
        }

        public EcoSpaceAttribute()
            : this(DefaultName)
        {
        }

        public const string DefaultName = "ECOModel";

        private string m_Name;
        public string Name
        {
            get { return m_Name; }
        }
    }
}
