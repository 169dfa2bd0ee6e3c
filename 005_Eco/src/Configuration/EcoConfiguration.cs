namespace Eco.Configuration
{
    /// <summary>
    /// Names the string-resource classes refer to: the framework's interface assembly and its module.
    /// </summary>
    public static class EcoConfiguration
    {
        public const string DefaultAssembly = "Eco.Interfaces";
        public const string DefaultModule = "Eco.Interfaces.dll";
    }
}

namespace Eco.EcoInterfaces
{
    /// <summary>The unit (resource set) name of InterfacesStringRes.</summary>
    public static class InterfacesConstants
    {
        public const string UnitName = "Eco.Interfaces";
    }
}
