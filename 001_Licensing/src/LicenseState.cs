/// <summary>
/// The state a licensing run keeps for an assembly. The copier only carries it (LicensedAssembly.Context);
/// no caller reads a member of it.
/// </summary>
internal sealed class LicenseState
{
}

/// <summary>
/// The cache of assemblies a licensed assembly has loaded. The copier only creates it; no caller
/// reads a member of it.
/// </summary>
internal sealed class AssemblyCache
{
    internal AssemblyCache(bool shared)
    {
    }
}
