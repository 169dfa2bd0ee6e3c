using System;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Ocl.Support
{
    /// <summary>
    /// Put on an object-space class, names an OCL operation class (an IOclOperation with a public
    /// parameterless constructor) that the space's expression services install, in OCL and, unless
    /// left out, in the action language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class EcoOclOperationAttribute : Attribute
    {
        private readonly Type m_OperationType;
        private bool m_InActionLanguage = true;
        private bool m_RuntimeOnly;

        public EcoOclOperationAttribute(Type operationType)
        {
            m_OperationType = operationType;
        }

        public Type OperationType
        {
            get { return m_OperationType; }
        }

        public bool InActionLanguage
        {
            get { return m_InActionLanguage; }
            set { m_InActionLanguage = value; }
        }

        /// <summary>Installed only in a running space's services, not in the static type services.</summary>
        public bool RuntimeOnly
        {
            get { return m_RuntimeOnly; }
            set { m_RuntimeOnly = value; }
        }

        /// <summary>
        /// Installs the operations named on ecoSpaceType (and its base classes).
        /// </summary>
        /// <param name="runtimeServices">True for a running space's services, false for the static type services.</param>
        public static void InstallCustomOperations(Type ecoSpaceType, IOclService oclService, IActionLanguageService actionLanguageService, IEcoTypeSystem typeSystem, bool runtimeServices)
        {
            if (ecoSpaceType == null)
                return;
            foreach (EcoOclOperationAttribute attribute in ecoSpaceType.GetCustomAttributes(typeof(EcoOclOperationAttribute), true))
            {
                if (attribute.RuntimeOnly && !runtimeServices)
                    continue;
                if (!typeof(IOclOperation).IsAssignableFrom(attribute.OperationType))
                    throw new InvalidOperationException(attribute.OperationType + " is not an OCL operation");
                if (oclService != null)
                    oclService.InstallOperation((IOclOperation)Activator.CreateInstance(attribute.OperationType));
                if (attribute.InActionLanguage && actionLanguageService != null)
                    actionLanguageService.InstallOperation((IOclOperation)Activator.CreateInstance(attribute.OperationType));
            }
        }
    }
}
