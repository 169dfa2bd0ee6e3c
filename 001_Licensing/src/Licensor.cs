using System.IO;
using System.Reflection;

/// <summary>
/// Licenses the assemblies of one folder: finds an assembly that they reference, by its name, among
/// the files there.
/// </summary>
internal sealed class Licensor
{
    private readonly string directory;

    internal Licensor(string directory)
    {
        this.directory = directory;
    }

    /// <summary>
    /// The assembly of the folder that matches the name, or null when none does.
    /// </summary>
    internal AssemblyResolver a(AssemblyName name)
    {
        foreach (string extension in new string[] { ".dll", ".exe" })
        {
            string path = Path.Combine(directory, name.Name + extension);
            if (File.Exists(path))
            {
                AssemblyName found = AssemblyName.GetAssemblyName(path);
                if (AssemblyName.ReferenceMatchesDefinition(name, found))
                {
                    return new AssemblyResolver(found, new AssemblyRef(path));
                }
            }
        }
        return null;
    }
}

/// <summary>
/// An assembly found for a referenced name: its identity and a reference to its file.
/// </summary>
internal sealed class AssemblyResolver
{
    internal readonly AssemblyName Name;
    internal readonly AssemblyRef Reference;

    internal AssemblyResolver(AssemblyName name, AssemblyRef reference)
    {
        Name = name;
        Reference = reference;
    }
}

/// <summary>
/// An assembly to be licensed: the path of its file.
/// </summary>
internal sealed class AssemblyRef
{
    internal readonly string c;

    internal AssemblyRef(string path)
    {
        c = path;
    }
}
