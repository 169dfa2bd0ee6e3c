/*
 * Keeps the outlining defaults, meaning which kinds of node start collapsed, as boolean values
 * under a DefaultCollapse subkey of FileUtils.PriraraRegistryKey. Each public property calls a
 * private getter or setter that goes to the registry on every access with no caching, so the next
 * read sees a change at once.
 */
namespace BuildNotifier
{
    using System;
    using Microsoft.Win32;
    using BranoMex.Prirara.VisualStudio.Utilities;

    public static class CollapseSettings
    {
        private static void SetUndefinedBlocks(bool aValue)
        {
            WriteSetting("UndefinedBlocks", aValue);
        }

        private static bool GetUndefinedBlocks()
        {
            return ReadSetting("UndefinedBlocks", true);
        }

        private static void SetRegions(bool aValue)
        {
            WriteSetting("Regions", aValue);
        }

        private static bool GetRegions()
        {
            return ReadSetting("Regions", true);
        }

        private static void SetEnsureBlocks(bool aValue)
        {
            WriteSetting("EnsureBlocks", aValue);
        }

        private static bool GetEnsureBlocks()
        {
            return ReadSetting("EnsureBlocks", true);
        }

        private static void SetRequireBlocks(bool aValue)
        {
            WriteSetting("RequireBlocks", aValue);
        }

        private static bool GetRequireBlocks()
        {
            return ReadSetting("RequireBlocks", true);
        }

        private static void SetMethodBodies(bool aValue)
        {
            WriteSetting("MethodBodies", aValue);
        }

        private static bool GetMethodBodies()
        {
            return ReadSetting("MethodBodies", false);
        }

        private static void SetDeclarations(bool aValue)
        {
            WriteSetting("Declarations", aValue);
        }

        private static bool GetDeclarations()
        {
            return ReadSetting("Declarations", false);
        }

        private static void SetImplementation(bool aValue)
        {
            WriteSetting("Implementation", aValue);
        }

        private static bool GetImplementation()
        {
            return ReadSetting("Implementation", false);
        }

        private static void SetInterface(bool aValue)
        {
            WriteSetting("Interface", aValue);
        }

        private static bool GetInterface()
        {
            return ReadSetting("Interface", false);
        }

        /// <summary>
        /// CreateSubKey opens the key and creates it if absent, so reads also work before anything
        /// was written. The default is passed as text because values are stored as the strings True
        /// or False. Convert.ToBoolean parses either case, and any other text throws a
        /// FormatException. When a value is absent, UndefinedBlocks, Regions, EnsureBlocks and
        /// RequireBlocks default to true, and the rest to false.
        /// </summary>
        private static bool ReadSetting(string aName, bool aDefault)
        {
            RegistryKey lKey = FileUtils.PriraraRegistryKey.CreateSubKey("DefaultCollapse");
            return Convert.ToBoolean(lKey.GetValue(aName, aDefault.ToString()));
        }

        private static void WriteSetting(string aName, bool aValue)
        {
            RegistryKey lKey = FileUtils.PriraraRegistryKey.CreateSubKey("DefaultCollapse");
            // RegistryKey.SetValue stores a bool as a string through ToString, which is the form
            // ReadSetting parses back.
            lKey.SetValue(aName, aValue);
        }

        public static bool Interface
        {
            get { return GetInterface(); }
            set { SetInterface(value); }
        }

        public static bool Implementation
        {
            get { return GetImplementation(); }
            set { SetImplementation(value); }
        }

        public static bool Declarations
        {
            get { return GetDeclarations(); }
            set { SetDeclarations(value); }
        }

        public static bool MethodBodies
        {
            get { return GetMethodBodies(); }
            set { SetMethodBodies(value); }
        }

        public static bool RequireBlocks
        {
            get { return GetRequireBlocks(); }
            set { SetRequireBlocks(value); }
        }

        public static bool EnsureBlocks
        {
            get { return GetEnsureBlocks(); }
            set { SetEnsureBlocks(value); }
        }

        public static bool Regions
        {
            get { return GetRegions(); }
            set { SetRegions(value); }
        }

        public static bool UndefinedBlocks
        {
            get { return GetUndefinedBlocks(); }
            set { SetUndefinedBlocks(value); }
        }
    }
}
