/*
 * Attribute recording a code generator name and version string; its three constructors chain, and
 * each one stores whatever values it receives.
 */
using System;

namespace Eco.UmlCodeAttributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class EcoCodeGenVersionAttribute : Attribute
    {
        private const string defaultVersion = "1.0";
        private const string generator = "";    

        /// <summary>
        /// With only this constructor, Generator stays null.
        /// </summary>
        public EcoCodeGenVersionAttribute(string version) : base()
        {
            m_Version = version;
        }

        /// <summary>
        /// Chains through the two-argument constructor, so Version becomes "1.0" and Generator
        /// becomes the empty generator constant.
        /// </summary>
        public EcoCodeGenVersionAttribute() : this(generator, defaultVersion)
        {
        }


        public EcoCodeGenVersionAttribute(string generator, string version) : this(version)
        {
            this.m_Generator = generator;
        }

        private string m_Version;
        public string Version
        {
            get { return m_Version; }
        }

        private string m_Generator;
        public string Generator
        {
            get { return m_Generator; }
        }
    }
}
