// Part of the Visual Studio host stand-in (stubs/VsHost): the solution, projects, items and
// references the wizards create, kept in memory and written to disk as Visual Studio would (a
// project from a template is copied into its folder, an item file into its project's folder).
// Only the members the wizards call exist; see StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    using Project = EnvDTE.Project; // 012, built beside, has a namespace Project

    public partial class HostDte
    {
        public readonly HostSolution Solution;
        public readonly DTE2 Proxy;

        public HostDte()
        {
            Solution = new HostSolution(this);
            Proxy = StandIn.Of<DTE2>(this, typeof(DTE), typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            Services[typeof(DTE).GUID] = Services[typeof(_DTE).GUID] = Services[typeof(SDTE).GUID] = Proxy;
            Services[typeof(SVsActivityLog).GUID] = StandIn.Of<IVsActivityLog>(this);
            Shell = new HostShell(this);
            Services[typeof(SVsUIShell).GUID] = StandIn.Of<IVsUIShell>(Shell);
            OfferMessages();
        }

        /// <summary>The shell's window and dialog services (SVsUIShell).</summary>
        public readonly HostShell Shell;

        public EnvDTE.Solution get_Solution() { return Solution.Proxy; }
        public DTE get_DTE() { return (DTE)Proxy; }
        public string get_RegistryRoot() { return @"Software\Microsoft\VisualStudio\9.0"; }

        /// <summary>The projects selected in Solution Explorer: the last one added.</summary>
        public object get_ActiveSolutionProjects()
        {
            return Solution.Projects.Count == 0 ? new object[0] : new object[] { Solution.Projects[Solution.Projects.Count - 1].Proxy };
        }

        /// <summary>
        /// The shell services the host offers, by service id (the DTE itself and the activity log
        /// from the start; a run adds the ones its package or wizard asks for).
        /// </summary>
        public readonly Dictionary<Guid, object> Services = new Dictionary<Guid, object>();

        /// <summary>The entries written to the activity log.</summary>
        public readonly List<string> ActivityLog = new List<string>();

        public int LogEntry(uint actType, string pszSource, string pszDescription)
        {
            ActivityLog.Add(pszSource + ": " + pszDescription);
            return 0;
        }

        /// <summary>A service of Services as a COM pointer, as the shell hands it on; else E_NOINTERFACE.</summary>
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service;
            ppvObject = Services.TryGetValue(guidService, out service) ? System.Runtime.InteropServices.Marshal.GetIUnknownForObject(service) : IntPtr.Zero;
            return ppvObject == IntPtr.Zero ? unchecked((int)0x80004002) : 0;
        }
    }

    public partial class HostSolution
    {
        readonly HostDte dte;
        public readonly EnvDTE.Solution Proxy;
        public readonly List<HostProject> Projects = new List<HostProject>();
        public readonly Dictionary<string, List<string>> BuildDependencies = new Dictionary<string, List<string>>();
        public object StartupProjects;
        public bool Closed;

        public HostSolution(HostDte dte)
        {
            this.dte = dte;
            Proxy = StandIn.Of<EnvDTE.Solution>(this);
        }

        public HostProject Find(string name)
        {
            return Projects.Find(p => p.Name == name);
        }

        /// <summary>Copies the project template into destination as projectName with the template's extension.</summary>
        public Project AddFromTemplate(string fileName, string destination, string projectName, bool exclusive)
        {
            Directory.CreateDirectory(destination);
            string projectFile = Path.Combine(destination, projectName + Path.GetExtension(fileName));
            File.Copy(fileName, projectFile, true);
            HostProject project = new HostProject(dte, projectName, projectFile);
            Projects.Add(project);
            return project.Proxy;
        }

        public void Close(bool saveFirst) { Closed = true; Projects.Clear(); }
        public string get_FileName() { return FileName; }
        public SolutionBuild get_SolutionBuild() { return StandIn.Of<SolutionBuild>(this); }
        public BuildDependencies get_BuildDependencies() { return StandIn.Of<BuildDependencies>(this); }
        public object get_StartupProjects() { return StartupProjects; }
        public void set_StartupProjects(object value) { StartupProjects = value; }

        /// <summary>BuildDependencies.Item(uniqueName): the projects that one waits for.</summary>
        public BuildDependency Item(object uniqueName)
        {
            List<string> required;
            if (!BuildDependencies.TryGetValue((string)uniqueName, out required))
                BuildDependencies[(string)uniqueName] = required = new List<string>();
            return StandIn.Of<BuildDependency>(new HostBuildDependency(required));
        }
    }

    public class HostBuildDependency
    {
        readonly List<string> required;
        public HostBuildDependency(List<string> required) { this.required = required; }
        public void AddProject(string uniqueName) { required.Add(uniqueName); }
    }

    public partial class HostProject
    {
        readonly HostDte dte;
        public readonly string Name;
        public readonly string FullName;
        public readonly HostItems Items;
        public readonly HostProperties Properties = new HostProperties();
        public readonly List<string> References = new List<string>();
        public readonly Dictionary<string, bool> CopyLocal = new Dictionary<string, bool>();
        public readonly Project Proxy;

        public HostProject(HostDte dte, string name, string fullName)
        {
            this.dte = dte;
            Name = name;
            FullName = fullName;
            Proxy = StandIn.Of<Project>(this);
            Items = new HostItems(this, Path.GetDirectoryName(fullName));
        }

        public string Directory { get { return Path.GetDirectoryName(FullName); } }
        public string get_Name() { return Name; }
        public string get_FullName() { return FullName; }
        public string get_UniqueName() { return Name + Path.GetExtension(FullName); }
        public ProjectItems get_ProjectItems() { return Items.Proxy; }
        public EnvDTE.Properties get_Properties() { return Properties.Proxy; }
        public DTE get_DTE() { return (DTE)dte.Proxy; }
        public object get_Object() { return StandIn.Of<VSProject>(this); }
        public References get_References() { return StandIn.Of<References>(this); }
        public Project get_Project() { return Proxy; }

        public Reference Add(string name)
        {
            References.Add(name);
            return StandIn.Of<Reference>(new HostReference(this, name));
        }

        public Reference AddProject(Project project)
        {
            return Add(project.Name);
        }

        public IEnumerator GetEnumerator()
        {
            List<Reference> all = new List<Reference>();
            foreach (string name in References)
                all.Add(StandIn.Of<Reference>(new HostReference(this, name)));
            return all.GetEnumerator();
        }

        /// <summary>All item files of the project, relative to its folder, with '/' between folders.</summary>
        public List<string> Files()
        {
            List<string> result = new List<string>();
            Items.Collect(result);
            return result;
        }

        public HostItem FindItem(string relativePath)
        {
            return Items.Find(relativePath);
        }
    }

    public partial class HostReference
    {
        readonly HostProject project;
        readonly string name;
        public HostReference(HostProject project, string name) { this.project = project; this.name = name; }
        public string get_Name() { return name; }
        public bool get_CopyLocal() { bool c; return project.CopyLocal.TryGetValue(name, out c) && c; }
        public void set_CopyLocal(bool value) { project.CopyLocal[name] = value; }
        public void Remove() { project.References.Remove(name); }
    }

    /// <summary>The items of a project or of a folder item, on disk in folder.</summary>
    public partial class HostItems
    {
        readonly HostProject project;
        readonly string folder;
        public readonly List<HostItem> Items = new List<HostItem>();
        public readonly ProjectItems Proxy;

        public HostItems(HostProject project, string folder)
        {
            this.project = project;
            this.folder = folder;
            Proxy = StandIn.Of<ProjectItems>(this);
        }

        public int get_Count() { return Items.Count; }
        public ProjectItem Item(object index) { return index is int ? Items[(int)index - 1].Proxy : Items.Find(i => i.Name == (string)index).Proxy; }
        public Project get_ContainingProject() { return project.Proxy; }

        public IEnumerator GetEnumerator()
        {
            List<ProjectItem> all = new List<ProjectItem>();
            foreach (HostItem item in Items)
                all.Add(item.Proxy);
            return all.GetEnumerator();
        }

        public ProjectItem AddFolder(string name, string kind)
        {
            string path = Path.Combine(folder, name);
            System.IO.Directory.CreateDirectory(path);
            return Add(new HostItem(project, name, path, true));
        }

        /// <summary>Copies the file into this folder; an item of the same name is replaced.</summary>
        public ProjectItem AddFromFileCopy(string fileName)
        {
            string path = Path.Combine(folder, Path.GetFileName(fileName));
            System.IO.Directory.CreateDirectory(folder);
            File.Copy(fileName, path, true);
            Items.RemoveAll(i => i.Name == Path.GetFileName(fileName));
            return Add(new HostItem(project, Path.GetFileName(fileName), path, false));
        }

        /// <summary>Adds a file in place; a file already in the project moves here (it becomes dependent on this item).</summary>
        public ProjectItem AddFromFile(string fileName)
        {
            project.Items.RemovePath(fileName);
            return Add(new HostItem(project, Path.GetFileName(fileName), fileName, false));
        }

        internal void RemovePath(string path)
        {
            Items.RemoveAll(i => !i.IsFolder && i.Path == path);
            foreach (HostItem item in Items)
                item.Children.RemovePath(path);
        }

        ProjectItem Add(HostItem item)
        {
            Items.Add(item);
            return item.Proxy;
        }

        internal void Collect(List<string> result)
        {
            foreach (HostItem item in Items)
            {
                if (!item.IsFolder)
                    result.Add(item.RelativePath);
                item.Children.Collect(result);
            }
        }

        internal HostItem Find(string relativePath)
        {
            foreach (HostItem item in Items)
            {
                if (item.RelativePath == relativePath)
                    return item;
                HostItem found = item.Children.Find(relativePath);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class HostItem
    {
        readonly HostProject project;
        public readonly string Name;
        public readonly string Path;
        public readonly bool IsFolder;
        public readonly HostItems Children;
        public readonly HostProperties Properties = new HostProperties();
        public readonly ProjectItem Proxy;
        public string OpenedAs;

        public HostItem(HostProject project, string name, string path, bool isFolder)
        {
            this.project = project;
            Name = name;
            Path = path;
            IsFolder = isFolder;
            // Files dependent on this one (such as its designer file) go beside it.
            Children = new HostItems(project, isFolder ? path : System.IO.Path.GetDirectoryName(path));
            Proxy = StandIn.Of<ProjectItem>(this);
        }

        public string RelativePath
        {
            get { return Path.Substring(project.Directory.Length + 1).Replace('\\', '/'); }
        }

        public string get_Name() { return Name; }
        public short get_FileCount() { return 1; }
        /// <summary>The item's kind: a physical folder or a physical file.</summary>
        public string get_Kind() { return IsFolder ? "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" : "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}"; }
        public ProjectItems get_ProjectItems() { return Children.Proxy; }
        public EnvDTE.Properties get_Properties() { return Properties.Proxy; }
        public Project get_ContainingProject() { return project.Proxy; }
        public Document get_Document() { return document == null ? null : document.Proxy; }

        /// <summary>EnvDTE file indexes start at 1.</summary>
        public string get_FileNames(short index)
        {
            if (index != 1)
                throw new ArgumentException("Value does not fall within the expected range.", "index");
            return Path;
        }

        HostDocument document;

        /// <summary>Opens the file in its editor; opening it again gives the same document.</summary>
        public Window Open(string viewKind)
        {
            OpenedAs = viewKind;
            if (document == null && !IsFolder)
                document = new HostDocument(this);
            return StandIn.Of<Window>(new HostWindow(this));
        }

        internal void Close(bool save)
        {
            if (document != null && save)
                File.WriteAllText(Path, document.Text.ToString());
            document = null;
        }
    }

    public class HostWindow
    {
        readonly HostItem item;
        public HostWindow(HostItem item) { this.item = item; }
        public void Activate() { }
        public Document get_Document() { return item.get_Document(); }
        public void Close(vsSaveChanges saveChanges) { item.Close(saveChanges == vsSaveChanges.vsSaveChangesYes); }
    }

    /// <summary>An open file's text (Document and its TextDocument); saved when its window closes with vsSaveChangesYes.</summary>
    public partial class HostDocument
    {
        public readonly System.Text.StringBuilder Text;
        public readonly Document Proxy;

        public HostDocument(HostItem item)
        {
            Text = new System.Text.StringBuilder(File.ReadAllText(item.Path));
            Proxy = StandIn.Of<Document>(this);
        }

        /// <summary>Document.Object(""): the text document.</summary>
        public object Object(string modelKind) { return StandIn.Of<TextDocument>(this); }
        public TextPoint get_StartPoint() { return new HostPoint(this, 0).Proxy; }
        public TextPoint get_EndPoint() { return new HostPoint(this, Text.Length).Proxy; }
        public EditPoint CreateEditPoint(TextPoint point) { return StandIn.Of<EditPoint>(new HostPoint(this, Offset(point))); }

        internal static int Offset(object point)
        {
            return ((HostPoint)StandIn.ModelOf(point)).Offset;
        }
    }

    /// <summary>A place in an open document (TextPoint, and EditPoint's edits from there).</summary>
    public class HostPoint
    {
        readonly HostDocument document;
        public int Offset;
        public readonly TextPoint Proxy;

        public HostPoint(HostDocument document, int offset)
        {
            this.document = document;
            Offset = offset;
            Proxy = StandIn.Of<TextPoint>(this);
        }

        int Other(object pointOrCount)
        {
            return pointOrCount is int ? Offset + (int)pointOrCount : HostDocument.Offset(pointOrCount);
        }

        public string GetText(object pointOrCount)
        {
            int end = Other(pointOrCount);
            return document.Text.ToString(Math.Min(Offset, end), Math.Abs(end - Offset));
        }

        public void Delete(object pointOrCount)
        {
            int end = Other(pointOrCount);
            document.Text.Remove(Math.Min(Offset, end), Math.Abs(end - Offset));
            Offset = Math.Min(Offset, end);
        }

        public void Insert(string text)
        {
            document.Text.Insert(Offset, text);
            Offset += text.Length;
        }
    }

    public class HostProperties
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly EnvDTE.Properties Proxy;

        public HostProperties()
        {
            Proxy = StandIn.Of<EnvDTE.Properties>(this);
        }

        public Property Item(object name)
        {
            return StandIn.Of<Property>(new HostProperty(this, (string)name));
        }
    }

    public class HostProperty
    {
        readonly HostProperties owner;
        readonly string name;
        public HostProperty(HostProperties owner, string name) { this.owner = owner; this.name = name; }
        public string get_Name() { return name; }
        public object get_Value() { object v; owner.Values.TryGetValue(name, out v); return v; }
        public void set_Value(object value) { owner.Values[name] = value; }
    }
}
