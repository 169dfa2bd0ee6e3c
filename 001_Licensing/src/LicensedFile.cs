using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

/// <summary>
/// One file of an assembly being licensed (its manifest or one of its modules), read into memory so
/// that it can be saved over the file it came from.
/// </summary>
internal sealed class LicensedFile
{
    private readonly FileInfo file;
    private byte[] image;
    private DataReader reader;

    internal LicensedFile(LicensedAssembly assembly, FileInfo file)
        : this(assembly, file, false)
    {
    }

    /// <summary>
    /// inPlace: the file is read where it stands, to be copied only; it is read the same way.
    /// </summary>
    internal LicensedFile(LicensedAssembly assembly, FileInfo file, bool inPlace)
    {
        this.file = file;
        if (assembly.Manifest != null)
        {
            assembly.Manifest.Modules.Add(file.Name);
        }
    }

    private byte[] Image
    {
        get
        {
            if (image == null)
            {
                image = File.ReadAllBytes(file.FullName);
            }
            return image;
        }
    }

    /// <summary>
    /// The identity in this file's manifest.
    /// </summary>
    internal AssemblyName a()
    {
        return AssemblyName.GetAssemblyName(file.FullName);
    }

    /// <summary>
    /// The file's name.
    /// </summary>
    internal string b()
    {
        return file.Name;
    }

    /// <summary>
    /// The other module files of the assembly, as its manifest lists them.
    /// </summary>
    internal string[] bps()
    {
        return GetFiles(true);
    }

    /// <summary>
    /// The resource files linked to the assembly (files of its manifest that hold no metadata).
    /// </summary>
    internal string[] bpu()
    {
        return GetFiles(false);
    }

    private string[] GetFiles(bool containsMetadata)
    {
        ArrayList names = new ArrayList();
        using (PEReader pe = new PEReader(new MemoryStream(Image)))
        {
            MetadataReader metadata = pe.GetMetadataReader();
            foreach (AssemblyFileHandle handle in metadata.AssemblyFiles)
            {
                AssemblyFile assemblyFile = metadata.GetAssemblyFile(handle);
                if (assemblyFile.ContainsMetadata == containsMetadata)
                {
                    names.Add(metadata.GetString(assemblyFile.Name));
                }
            }
        }
        return (string[])names.ToArray(typeof(string));
    }

    /// <summary>
    /// Looks for a type defined in this file by name; gives the file's tables and the type's row.
    /// </summary>
    internal bool a(string typeName, out DataReader dist, out uint release)
    {
        if (reader == null)
        {
            reader = new DataReader(Image);
        }
        foreach (EntryRecord row in (EntryRecord[])reader.GetEntries(DataReader.TypeDefTable))
        {
            if (row.Name == typeName)
            {
                dist = reader;
                release = (uint)row.Token & 0xFFFFFF;
                return true;
            }
        }
        dist = null;
        release = 0;
        return false;
    }

    /// <summary>
    /// Writes the file to fileName; clear lets go of the image held in memory, which is read again
    /// from the file when it is next needed.
    /// </summary>
    internal void a(bool clear, string fileName)
    {
        File.WriteAllBytes(fileName, Image);
        if (clear)
        {
            image = null;
            reader = null;
        }
    }
}
