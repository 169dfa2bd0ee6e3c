using System;

namespace Eco.Globalization
{
    /// <summary>
    /// Marks a strongly typed string-resource class with where its strings live: the assembly, the
    /// module and the unit (resource set) name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class StringResourcesAttribute : Attribute
    {
        private readonly string m_Assembly;
        private readonly string m_Module;
        private readonly string m_UnitName;

        public StringResourcesAttribute(string assembly, string module, string unitName)
        {
            m_Assembly = assembly;
            m_Module = module;
            m_UnitName = unitName;
        }

        public string Assembly
        {
            get { return m_Assembly; }
        }

        public string Module
        {
            get { return m_Module; }
        }

        public string UnitName
        {
            get { return m_UnitName; }
        }
    }
}
