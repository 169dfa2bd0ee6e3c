/*
 * Supplies error message texts by key through a replaceable singleton. Each static property calls
 * the virtual GetString on whatever Instance currently holds. Assigning a subclass to Instance (as
 * Runner.OverrideResources does) therefore redirects every message without touching the callers.
 * The default instance reads the assembly's embedded resources.
 */
using BranoMex.Prirara.Cirrus.Properties;

namespace BranoMex.Prirara.Cirrus.Implementation
{
    using System;
    using System.Text;

    public class ResourceManager : MarshalByRefObject
    {
        private static ResourceManager fInstance;
        public static ResourceManager Instance
        {
            get
            {
                // The default object is created on first read only. A subclass assigned earlier
                // through the setter is kept as is.
                if (fInstance == null)
                    fInstance = new ResourceManager();
                return fInstance;
            }
            set
            {
                // Assigning null makes the next read create a fresh default instance.
                fInstance = value;
            }
        }

        protected virtual string GetString(string aName)
        {
            // This uses the current UI culture. System.Resources.ResourceManager.GetString returns
            // null when no resource has this name.
            return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString(aName);
        }

        /// <summary>
        /// Every property looks the text up again on each access, so a change to Instance or to the
        /// culture shows on the next read.
        /// </summary>
        public static string eAttributeDoesNotImplementBaseInterface { get { return Instance.GetString("eAttributeDoesNotImplementBaseInterface"); } }
        public static string eAspectTimeout { get { return Instance.GetString("eAspectTimeout"); } }
        public static string eNoPropertyByThisName { get { return Instance.GetString("eNoPropertyByThisName"); } }
        public static string eInvalidValueType { get { return Instance.GetString("eInvalidValueType"); } }
        public static string eLocalNo { get { return Instance.GetString("eLocalNo"); } }
        public static string eParamNo { get { return Instance.GetString("eParamNo"); } }
        public static string eInvalidStaticValue { get { return Instance.GetString("eInvalidStaticValue"); } }
        public static string eInvalidFieldValue { get { return Instance.GetString("eInvalidFieldValue"); } }
        public static string eInvalidMethodOfValue { get { return Instance.GetString("eInvalidMethodOfValue"); } }
        public static string eInvalidFieldOfValue { get { return Instance.GetString("eInvalidFieldOfValue"); } }
        public static string eInvalidConstructorOfValue { get { return Instance.GetString("eInvalidConstructorOfValue"); } }
        public static string eInvalidLocal { get { return Instance.GetString("eInvalidLocal"); } }
    }
}
