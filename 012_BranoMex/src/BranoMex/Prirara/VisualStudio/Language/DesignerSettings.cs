/*
 * Stores the designer's code-generation options in the Prirara registry key: which access levels
 * get type regions, whether read/write handling is eliminated, and how property reads and writes
 * are generated. Each getter and setter goes to the registry on every call, so nothing is cached
 * and a value set through one instance is read back by any other.
 */
using System;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using CodeModelLib = BranoMex.Prirara.CodeModel;

namespace BranoMex.Prirara.VisualStudio.Language
{
    /// <summary>
    /// Designer code-generation options, each kept as a named value under the Prirara registry key.
    /// When a value is absent, the getter returns the default given in its GetValue call.
    /// </summary>
    public class DesignerSettings : PropertyAccessSettings
    {
        public override bool EliminateReadWrite
        {
            // SetValue stores a bool as the text "True" or "False", which Convert.ToBoolean parses
            // back; only when the value is missing does the bool default come back directly. The
            // default is true here and for ShowPrivate and ShowPublic, and false for the other
            // region options.
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("EliminateReadWrite", true)); }
            set { FileUtils.PriraraRegistryKey.SetValue("EliminateReadWrite", value); }
        }

        public override bool ShowAssembly
        {
            // Registry names differ from the property names: the region options are stored under
            // NewTypeRegion names, for example ShowAssembly as NewTypeRegionAssembly.
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionAssembly", false)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionAssembly", value); }
        }

        public override bool ShowAssemblyAndProtected
        {
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionAssemblyAnd", false)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionAssemblyAnd", value); }
        }

        public override bool ShowAssemblyOrProtected
        {
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionAssemblyOr", false)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionAssemblyOr", value); }
        }

        public override bool ShowPrivate
        {
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionPrivate", true)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionPrivate", value); }
        }

        public override bool ShowProtected
        {
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionProtected", false)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionProtected", value); }
        }

        public override bool ShowPublic
        {
            get { return Convert.ToBoolean(FileUtils.PriraraRegistryKey.GetValue("NewTypeRegionPublic", true)); }
            set { FileUtils.PriraraRegistryKey.SetValue("NewTypeRegionPublic", value); }
        }

        public override CodeModelLib.PropertyAccess ReadAccess
        {
            get
            {
                // Defaults to "Field". The setter stores the enum's name as text, and Enum.Parse
                // reads it back ignoring case, so "field" also parses. A stored name that is not a
                // PropertyAccess member throws, and a stored non-string value fails the cast.
                string value = (string)FileUtils.PriraraRegistryKey.GetValue("PropertyReadAccess", "Field");
                return (CodeModelLib.PropertyAccess)Enum.Parse(typeof(CodeModelLib.PropertyAccess), value, true);
            }
            set { FileUtils.PriraraRegistryKey.SetValue("PropertyReadAccess", value); }
        }

        public override CodeModelLib.PropertyAccess WriteAccess
        {
            get
            {
                // Works like ReadAccess but defaults to "Method". Again, an unknown stored
                // name throws.
                string value = (string)FileUtils.PriraraRegistryKey.GetValue("PropertyWriteAccess", "Method");
                return (CodeModelLib.PropertyAccess)Enum.Parse(typeof(CodeModelLib.PropertyAccess), value, true);
            }
            set { FileUtils.PriraraRegistryKey.SetValue("PropertyWriteAccess", value); }
        }
    }
}
