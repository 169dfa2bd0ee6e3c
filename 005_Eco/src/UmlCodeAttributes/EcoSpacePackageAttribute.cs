/*
 * Repeatable attribute naming a package by its Type, so several can be stacked on one target to
 * list several packages.
 */
using System;

namespace Eco.UmlCodeAttributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple=true)]
    public sealed class EcoSpacePackageAttribute : Attribute
    {
        /// <summary>
        /// Field-name prefix exposed as a constant; the attribute itself stores only the Type.
        /// </summary>
        public const string EcoSpacePackageFieldPrefix = "IncludeEcoPackage_";

        public EcoSpacePackageAttribute(Type package)
        {
            m_Package = package;
        }

        private Type m_Package;
        public Type Package
        {
            get { return m_Package; }
        }
    }
}
