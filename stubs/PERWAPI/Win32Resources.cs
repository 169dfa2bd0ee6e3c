// Stand-in for BranoMex.Prirara.PERWAPI's Win32 resource tree and unmanaged export table (see
// PEFile.cs). Compiled into 010_part. Mono.Cecil has no public writer for either, so PEFile keeps
// them (AssemblyGenerator fills them, checks duplicates and reads them back) but WritePEFile does
// not put them into the image: the written file has no version/icon resource and no exports.
using System.Collections.Generic;

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>A node of the resource tree: named by a string, or by an id when Name is null.</summary>
    public abstract class Win32ResourceNode
    {
        public string Name;
        public int Id;
    }

    public class Win32ResourceDirectory : Win32ResourceNode
    {
        private readonly List<Win32ResourceNode> children = new List<Win32ResourceNode>();

        public int GetCount()
        {
            return this.children.Count;
        }

        public Win32ResourceNode this[int index]
        {
            get { return this.children[index]; }
        }

        public void Add(Win32ResourceNode node)
        {
            this.children.Add(node);
        }
    }

    /// <summary>A leaf: the resource's bytes for one language.</summary>
    public class Win32ResourceData : Win32ResourceNode
    {
        public byte[] Data;
    }

    /// <summary>One exported function: its name and the static method it enters.</summary>
    public class ExportEntry
    {
        public string Name;
        public MethodDef Method;
    }

    /// <summary>The unmanaged export table of a DLL (the module's name and its exports by ordinal).</summary>
    public class ModuleRefTable
    {
        private readonly List<ExportEntry> entries = new List<ExportEntry>();

        public ModuleRefTable(MachineType machine, string moduleName)
        {
            this.Machine = machine;
            this.ModuleName = moduleName;
        }

        public MachineType Machine { get; private set; }
        public string ModuleName { get; private set; }
        public int OrdinalBase { get; set; }

        public int Count
        {
            get { return this.entries.Count; }
        }

        public ExportEntry this[int index]
        {
            get { return this.entries[index]; }
        }

        public void Add(ExportEntry entry)
        {
            this.entries.Add(entry);
        }
    }

    public partial class PEFile
    {
        private readonly Win32ResourceDirectory win32Resources = new Win32ResourceDirectory();

        /// <summary>The root of the resource tree (types, then names, then languages).</summary>
        public Win32ResourceDirectory Win32Resources
        {
            get { return this.win32Resources; }
        }

        public ModuleRefTable ExportTable { get; private set; }

        public void SetExportTable(ModuleRefTable table)
        {
            this.ExportTable = table;
        }
    }
}
