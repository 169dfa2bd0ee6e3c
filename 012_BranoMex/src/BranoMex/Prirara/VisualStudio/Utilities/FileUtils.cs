/*
 * Helpers for an IDE project system that turn reference names into storable, macro-based paths and
 * back, name designer, resource and interop files, and read settings from the registry. It is
 * exposed to COM through IFileUtils. The static constructor runs once and fills shared state: the
 * mono root and framework directories, and a table of related-file extensions read from the
 * registry. ExpandPathMacros and NormalizeReferenceName read the mono directories, and
 * GetParentName reads the extension table. Reference handling goes from NormalizeReferenceName
 * through ResolveReference, ReBase, ExpandPathMacros and MakeRelativePath. The interop methods
 * read a type library's registration and then either point at its primary interop assembly or name
 * or generate an interop assembly next to the project.
 */
namespace BranoMex.Prirara.VisualStudio.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
    using System.Windows.Forms.Design;

	using Microsoft.Win32;

	using EnvDTE;
    using EnvDTE80;
	using VSLangProj;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Designer.Interfaces;
	using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Design.Serialization;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

    using BranoMex.Prirara.Project;
    using BranoMex.Prirara.VisualStudio.Language;

    [ComVisible(true), Guid("f57b381f-6be3-477a-994b-5838a9c3d6b3")]
    public partial class FileUtils : IFileUtils
    {
        /// <summary>
        /// Set once by the static constructor and used as the value of the $(monoframework) and
        /// {monoframework} macros, and as the {MONOFRAMEWORK} prefix when references are
        /// normalized.
        /// </summary>
        static string m_MonoFrameworkPath;
        /// <summary>
        /// Set once by the static constructor. It is the value of the $(mono) and {mono} macros,
        /// and when it is non-empty NormalizeReferenceName also tries the mono prefixes.
        /// </summary>
        static string m_MonoDir;

        /// <summary>
        /// Table of related-file rules that the static constructor builds from the registry and
        /// GetParentName searches. Each entry pairs one target extension with one or more source
        /// extensions.
        /// </summary>
        static List<ProjectReferenceEntry> s_Relations = new List<ProjectReferenceEntry>();

        /// <summary>
        /// Backing field of DesignerType, which is stored and returned as given and never read
        /// anywhere else in this class.
        /// </summary>
        private Type m_TypeToCreate;

        public static string MonoFrameworkDir { get { return m_MonoFrameworkPath; } }
        public static string MonoRootDir { get { return m_MonoDir; } }

        /// <summary>
        /// Each subkey of RelatedFiles names a source extension and carries a RelationType value,
        /// and each of its own subkeys names a target extension. A target with a "Multiple" value
        /// is merged into an existing entry that has the same target and relation type. Every other
        /// target always gets a new entry. For example, if ".a" and ".b" both list ".c" as Multiple
        /// with the same type, the result is one entry whose From list is [".a", ".b"].
        /// </summary>
        static FileUtils()
        {
            m_MonoFrameworkPath = global::CodeCompletion.CodeCompletionProvider.XPlatFrameworkDir();
            m_MonoDir = global::CodeCompletion.CodeCompletionProvider.XPlatMonoDir();

			RegistryKey rkRelations = FileUtils.ApplicationRegistryRoot.OpenSubKey("Projects\\{656346D9-4656-40DA-A068-22D5425D4639}\\RelatedFiles");
            string[] sTypes = rkRelations.GetSubKeyNames();
            if (sTypes != null)
            {
                foreach (string sType in sTypes)
                {
					RegistryKey rkType = rkRelations.OpenSubKey(sType);
                    string[] sSubRelations = rkType.GetSubKeyNames();
                    // The relation type is read per source extension and applies to every target
                    // listed under it.
                    int nType = (Int32)rkType.GetValue("RelationType");
                    foreach (string sSubRelation in sSubRelations)
                    {
                        RegistryKey rkRelation = rkType.OpenSubKey(sSubRelation);
                        // Only the presence of "Extra" and "Multiple" matters; their values are
                        // never inspected.
                        bool bExtra = rkRelation.GetValue("Extra") != null;
                        if (rkRelation.GetValue("Multiple") != null)
                        {
                            ProjectReferenceEntry frel = null;
                            if (s_Relations != null) foreach (ProjectReferenceEntry rel in s_Relations)
                                {
                                    // The match needs both the same target extension and the same
                                    // relation type, so the same target under two types gives two
                                    // entries.
                                    if ((rel.ExtensionTo == sSubRelation) && (rel.m_RelationType == (Scope)nType))
                                    {
                                        frel = rel;
                                        break;
                                    }
                                }
                            if (frel == null)
                                s_Relations.Add(new ProjectReferenceEntry(sSubRelation, sType, nType, bExtra));
                            else
                                frel.m_From.Add(sType);
                        }
                        else
                        {
                            s_Relations.Add(new ProjectReferenceEntry(sSubRelation, sType, nType, bExtra));
                        }
                    }
                }
            }
        }

        [DllImport("mscoree.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern void StrongNameFreeBuffer(IntPtr pbMemory);

        [DllImport("mscoree.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool StrongNameKeyGen(string wszName, uint dwFlags, ref IntPtr ppbKeyBlob, ref uint pcbKeyBlob);
		
		/// <summary>
		/// Turns the last strong-name failure into a managed exception by passing the HRESULT from
		/// StrongNameErrorInfo to Marshal.ThrowExceptionForHR.
		/// </summary>
		void HandleStrongNameKeyGenError()
        {
            Marshal.ThrowExceptionForHR(StrongNameErrorInfo());
        }

        [DllImport("mscoree.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StrongNameErrorInfo();

        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, PreserveSig=false)]
        private static extern void LoadTypeLibEx (string strTypeLibName, Kind dwFlags, [MarshalAs(UnmanagedType.Interface)] out object ptrTypeLib);

        public Type DesignerType
        {
            get { return m_TypeToCreate; }
            set { m_TypeToCreate = value; }
        }

        public FileUtils()
        {
        }

        /// <summary>
        /// True when the registry root path returned by GetVisualStudioRegistryPath contains "9.0"
        /// anywhere in it.
        /// </summary>
        public bool Is2008 { get { return FileUtils.GetVisualStudioRegistryPath().IndexOf("9.0") >= 0; } }

        /// <summary>
        /// Public COM entry point that forwards to the class's own public GetInteropAssembly, which
        /// generates assemblies.
        /// </summary>
        public void ComGetInteropAssembly(Guid type_GUID, short type_Version_Major, short type_Version_Minor, int type_LCID, string refKind, ProjectInfo pinfo, string refFile, string frameworkDirectory, out string type_name, out string defaultAssembly, out string assemblyName, out bool strongNamed)
        {
            GetInteropAssembly(type_GUID, type_Version_Major, type_Version_Minor, type_LCID, refKind, pinfo, refFile, frameworkDirectory, out type_name, out defaultAssembly, out assemblyName, out strongNamed);
        }

        /// <summary>
        /// The explicit interface member is a different method from the public GetInteropAssembly
        /// of the same signature, so routing through ComGetInteropAssembly ends in the public
        /// method and does not recurse.
        /// </summary>
        void IFileUtils.GetInteropAssembly(Guid type_GUID, short type_Version_Major, short type_Version_Minor, int type_LCID, string refKind, ProjectInfo pinfo, string refFile, string frameworkDirectory, out string type_name, out string defaultAssembly, out string assemblyName, out bool strongNamed)
        {
            ComGetInteropAssembly(type_GUID, type_Version_Major, type_Version_Minor, type_LCID, refKind, pinfo, refFile, frameworkDirectory, out type_name, out defaultAssembly, out assemblyName, out strongNamed);
        }

        public string GetInstallDir()
        {
            return InstallDir;
        }

        /// <summary>
        /// Keeps only the text before the first '|'. For example "a.dll|x" becomes "a.dll", and a
        /// string without '|' is left unchanged.
        /// </summary>
        public void TrimProjectReference(ref string reference)
        {
            int pos = reference.IndexOf('|');
            if (pos >= 0)
                reference = reference.Substring(0, pos);
        }

        /// <summary>
        /// For "C:\a\b\f.txt" this gives fileName "f.txt" and folders ["C:", "a", "b"]. Both '/'
        /// and '\' separate folders.
        /// </summary>
        public void SplitPath(string path, out string[] folders, out string fileName)
        {
            fileName = Path.GetFileName(path);
            path = Path.GetDirectoryName(path);
            folders = path.Split(new char[] { '/', '\\' });
        }

        /// <summary>
        /// The reference is expanded with macros, environment variables and the project directory
        /// before the check, so "$(project)\lib\x.dll" is tested against the project's folder.
        /// </summary>
        public void ReferenceExists(string reference, string projectFile, string frameworkDirectory, out bool exists)
        {
            string fullPath = ExpandPathMacros(reference, projectFile, frameworkDirectory);
            exists = File.Exists(fullPath);
        }

        /// <summary>
        /// The argument must be an IVSMDDesigner; any other object makes the cast throw.
        /// </summary>
        public void ProcessNewDesigner(object designer)
        {
            DesignerTaskProvider.Register((IVSMDDesigner)designer);
        }

        /// <summary>
        /// The return value tells whether fileName is the core file. Files that do not end in .pas
        /// count as core and have no designer file. "Main.pas" gives designer "Main.designer.pas"
        /// and true. "Main.Designer.pas" drops its 13-character ".designer.pas" suffix, which gives
        /// core "Main.pas" and false. Both suffix checks ignore case.
        /// </summary>
        public bool GetDesignerFileNames(string fileName, out string coreFileName, out string designerFileName)
        {
            if (!fileName.ToLower().EndsWith(".pas"))
            {
                designerFileName = "";
                coreFileName = fileName;
                return true;
            }

            bool isprincipal = (!fileName.ToLower().EndsWith(".designer.pas"));
            if (isprincipal)
            {
                designerFileName = fileName.Substring(0, fileName.Length - 4) + ".designer.pas";
                coreFileName = fileName;
                return true;
            }
            else
            {
                coreFileName = fileName.Substring(0, fileName.Length - 13) + ".pas";
                designerFileName = fileName;
                return false;
            }
        }

        /// <summary>
        /// Collects, without duplicates, the satellite assembly paths that the project's
        /// culture-specific .resx items produce, and copies them into an array.
        /// </summary>
        public void FindLocalizedOutputs(EnvDTE.Project project, string currentFileNameRaw, string runtimeName, out string[] outVec)
        {
            StringCollection outnames = new StringCollection();
            LookupForResourcesRec(project.ProjectItems, currentFileNameRaw, runtimeName, outnames);
            outVec = new string[outnames.Count];
            for (int i = 0; i < outnames.Count; i++)
                outVec[i] = outnames[i];
        }

        /// <summary>
        /// Walks every item and its nested items depth first. For "Form1.fr.resx" the lower-cased
        /// base "form1.fr" yields culture "fr", which adds
        /// runtimeName\fr\&lt;currentFileNameRaw&gt;.resources.dll.
        /// </summary>
        private void LookupForResourcesRec(EnvDTE.ProjectItems t_projItems, string currentFileNameRaw, string runtimeName, StringCollection outnames)
        {
            if (t_projItems != null)
            {
                foreach (EnvDTE.ProjectItem pi in t_projItems)
                {
                    // File names are lower-cased, so the extension test is case-insensitive and
                    // the culture folder name comes out in lower case.
                    string rawfile = pi.get_FileNames(1).ToLower();

                    if (Path.GetExtension(rawfile) == ".resx")
                    {
                        string filebase = Path.ChangeExtension(rawfile, null);
                        string shortLang = Path.GetExtension(filebase);
                        // A culture part needs a dot plus at least two characters. A plain
                        // "Form1.resx" has an empty second extension and adds nothing.
                        if (shortLang.Length >= 3)
                        {
                            string longLang = shortLang.Substring(1);
                            string outName = Path.Combine(runtimeName, longLang);
                            outName = Path.Combine(outName, currentFileNameRaw + ".resources.dll");
                            if (!outnames.Contains(outName))
                                outnames.Add(outName);
                        }
                    }
                    // Recursion runs for every item, .resx or not, so resources nested under other
                    // items are found too.
                    LookupForResourcesRec(pi.ProjectItems, currentFileNameRaw, runtimeName, outnames);
                }
            }
        }

        /// <summary>
        /// An empty culture gives "Form1.resx" and culture "de" gives "Form1.de.resx", because
        /// ChangeExtension replaces the last extension of fileName. An existing file is left
        /// untouched; only a missing one is created from the internal "resource.resx" template.
        /// </summary>
        public void CreateResxNames(string fileName, string culture, string projectName, out string resxFileName)
        {
            string extension = ".resx";
            if (culture != "")
                extension = "." + culture + extension;
            resxFileName = Path.ChangeExtension(fileName, extension);
            if (!File.Exists(resxFileName))
                CopyFileFromInternalTemplate("resource.resx", resxFileName, projectName);
        }

        public object CreateNativeDocData(string fileName)
        {
            return CreateDesignerDocData(fileName);
        }

        public void CreateEmptyFile(string fileName)
        {
            CreateEmptyFileOnDisk(fileName);
        }

		/// <summary>
		/// Same as GetInteropAssemblyDetailed with generation turned on, so interop assemblies that
		/// are not primary are written to disk.
		/// </summary>
		public void GetInteropAssembly(Guid type_GUID, short type_Version_Major, short type_Version_Minor, int type_LCID, string refKind, ProjectInfo pinfo, string refFile, string frameworkDirectory, out string type_name, out string defaultAssembly, out string assemblyName, out bool strongNamed)
        {
			GetInteropAssemblyDetailed(type_GUID, type_Version_Major, type_Version_Minor, type_LCID, refKind, pinfo, refFile, frameworkDirectory, out type_name, out defaultAssembly, out assemblyName, out strongNamed, true);
		}
			
		/// <summary>
		/// Fills the out values from the type library's registration. If the library lists a
		/// primary interop assembly, that assembly's path and strong-name state are reported.
		/// Otherwise an interop or ActiveX wrapper assembly is named, and is generated when
		/// generateAssemblies is true. An unregistered library leaves all outputs empty or false.
		/// </summary>
		public void GetInteropAssemblyDetailed(Guid type_GUID, short type_Version_Major, short type_Version_Minor, int type_LCID, string refKind, ProjectInfo pinfo, string refFile, string frameworkDirectory, out string type_name, out string defaultAssembly, out string assemblyName, out bool strongNamed, bool generateAssemblies)
        {
			// Type library registration key, e.g. TYPELIB\{guid}\1.0. Major and minor are written
			// in hexadecimal.
			string typeRefKeyName = string.Format(CultureInfo.InvariantCulture, @"TYPELIB\{0}\{1:x}.{2:x}", new object[] { type_GUID.ToString("B"), type_Version_Major, type_Version_Minor });

            // initialize the out variables
            assemblyName = "";
            // The outputs are reset first, so an unregistered library returns empty strings and
            // false rather than leaving the values unassigned.
            defaultAssembly = "";
            type_name = "";
            strongNamed = false;
            // For version 10.0 the key is TYPELIB\{guid}\a.0, because of the hexadecimal format
            // above.
            RegistryKey rkTypeRef = Registry.ClassesRoot.OpenSubKey(typeRefKeyName);
            try
            {
                if (rkTypeRef != null)
                {
                    // The default value of the version key becomes the defaultAssembly output.
                    defaultAssembly = (string)rkTypeRef.GetValue(string.Empty);
                    string asmKeyName = (string)rkTypeRef.GetValue("PrimaryInteropAssemblyName");
                    string asmPath = (string)rkTypeRef.GetValue("PrimaryInteropAssemblyCodeBase");
                    // The "0\win32" subkey holds the path to the 32-bit type library file for
                    // locale 0, which is loaded below.
                    RegistryKey rkWin32TypeRefKey = rkTypeRef.OpenSubKey(@"0\win32");
                    try
                    {
                        // try to resolve type info from registry
                        string sTypeLibPath = (string)rkWin32TypeRefKey.GetValue(string.Empty);
                        TypeLibConverter tlbconv = new TypeLibConverter();
                        object itf_typeLib;
                        // A failed load throws because PreserveSig is false. The null check covers
                        // a call that succeeds but returns no library.
                        LoadTypeLibEx(sTypeLibPath, Kind.Secondary, out itf_typeLib);
                        if (itf_typeLib == null)
                            throw new Exception("Unable to load type library");
                        // The library's own name becomes type_name and is used below to form the
                        // interop file names.
                        type_name = Marshal.GetTypeLibName((UCOMITypeLib)itf_typeLib);
                        if (asmKeyName != null || asmPath != null)
                        {
                            // The "*" prefix asks ProjectInfo.ResolveAssemblyPath to look up the
                            // registered interop assembly name, searching the reference's folder
                            // and the framework directory.
                            if (asmKeyName != null) assemblyName = ProjectInfo.ResolveAssemblyPath("*" + asmKeyName, Path.GetDirectoryName(refFile), frameworkDirectory);
                            // If the name cannot be resolved, or resolves to a missing file while
                            // a code base is registered, the registered code base path is used
                            // instead.
                            if (assemblyName == null || (!File.Exists(assemblyName) && asmPath != null)) assemblyName = asmPath;
                            if (File.Exists(assemblyName))
                            {
                                AssemblyName asmName = AssemblyName.GetAssemblyName(assemblyName);
                                byte[] abPublicKeyToken = asmName.GetPublicKeyToken();
                                // The assembly counts as strong-named only when its public key
                                // token is non-empty. If the file does not exist the flag stays
                                // false.
                                strongNamed = ((abPublicKeyToken != null) && (abPublicKeyToken.Length > 0));
                            }
                        }
                        else
                        {
                            // Without a primary interop assembly, the output folder is obj\debug
                            // beside refFile, and it is created if missing.
                            assemblyName = System.IO.Path.Combine(Path.GetDirectoryName(refFile), @"obj\\debug");
                            if (!Directory.Exists(assemblyName))
                                Directory.CreateDirectory(assemblyName);
                            string interopAssemblyName;
                            TypeLibReferenceResolver resolver;
                            // The refKind "aximp" is matched ignoring case. It selects an ActiveX
                            // wrapper named AxInterop.<name>.dll and prefixes type_name with "Ax".
                            // Any other value gives Interop.<name>.dll.
                            if (String.Compare(refKind, "aximp", true) == 0)
                            {
                                interopAssemblyName = String.Format("AxInterop.{0}.dll", type_name);
                                type_name = "Ax" + type_name;
                                // With generation off, only the expected path is computed and
                                // nothing is written, so the file may not exist.
                                if (generateAssemblies)
                                {
                                    resolver = new TypeLibReferenceResolver(this, refFile, frameworkDirectory, pinfo);
                                    AxImporter.Options opts = new AxImporter.Options();
                                    opts.delaySign = false;
                                    opts.genSources = false;
                                    opts.keyContainer = null;
                                    opts.keyFile = null;
                                    opts.keyPair = null;
                                    opts.outputDirectory = assemblyName;
                                    opts.outputName = interopAssemblyName;
                                    opts.overwriteRCW = false;
                                    opts.references = resolver;
                                    opts.publicKey = null;
                                    AxImporter axreader = new AxImporter(opts);
                                    // Existing wrapper files are kept because overwriteRCW is
                                    // false. Referenced libraries are resolved through the
                                    // TypeLibReferenceResolver.
                                    axreader.GenerateFromTypeLibrary(itf_typeLib as UCOMITypeLib);
                                }
                                assemblyName = System.IO.Path.Combine(assemblyName, interopAssemblyName);
                            }
                            else
                            {
                                interopAssemblyName = String.Format("Interop.{0}.dll", type_name);
                                string interopAssemblyPath = System.IO.Path.Combine(assemblyName, interopAssemblyName);
                                if (generateAssemblies)
                                {
                                    TypeLibConverter tlbconv2 = new TypeLibConverter();
                                    resolver = new TypeLibReferenceResolver(this, refFile, frameworkDirectory, pinfo);
                                    // The resolver also serves as the import notify sink, so type
                                    // libraries that this one depends on are resolved through it
                                    // during the conversion.
                                    AssemblyBuilder assemblyBuilder = tlbconv2.ConvertTypeLibToAssembly(itf_typeLib, interopAssemblyPath, TypeLibImporterFlags.None, (ITypeLibImporterNotifySink)resolver, null, null, type_name, null);
                                    FileInfo fi = new FileInfo(interopAssemblyPath);
                                    // Any earlier interop file is deleted before saving. Save
                                    // takes only the file name, and the converter already knows
                                    // the target folder from the full path passed above.
                                    if (fi.Exists) fi.Delete();
                                    assemblyBuilder.Save(fi.Name);
                                }
                                assemblyName = interopAssemblyPath;
                            }
                        }
                    }
                    finally
                    {
                        // Both registry keys are disposed in finally blocks, so they are released
                        // even when loading or generating throws.
                        if (rkWin32TypeRefKey != null) rkWin32TypeRefKey.Dispose();
                    }
                }
            }
            finally
            {
                if (rkTypeRef != null) rkTypeRef.Dispose();
            }
        }

        /// <summary>
        /// Resolves relativeFile against the folder of projectFile by way of ReBase. A rooted path
        /// is only normalized.
        /// </summary>
        public void MakeFileNonRelative(string projectFile, string relativeFile, out string fullPath)
		{
            fullPath = ReBase(projectFile, relativeFile);
		}

        public string MakePathRelative(string absPath, string projectfile)
        {
            return MakeRelativePath(absPath, projectfile);
        }

        /// <summary>
        /// Replaces the known macros case-insensitively: $(framework) only when frameworkDirectory
        /// is non-null, the mono forms always, and $(project) only when projectFile is non-empty.
        /// Any other $(NAME) is then replaced by the environment variable of that name, a remaining
        /// relative result is joined to the project folder, and GetFullPath normalizes it. Example:
        /// "$(project)\..\lib\a.dll" with project "C:\p\x.proj" becomes "C:\lib\a.dll".
        /// </summary>
        static public string ExpandPathMacros(string originalFile, string projectFile, string frameworkDirectory)
        {
            string expanded = originalFile;
            if (frameworkDirectory != null)
                expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "$(framework)", frameworkDirectory);
            expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "$(monoframework)", FileUtils.m_MonoFrameworkPath);
            expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "$(mono)", FileUtils.m_MonoDir);
            expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "{monoframework}", FileUtils.m_MonoFrameworkPath);
            expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "{mono}", FileUtils.m_MonoDir);
            if (projectFile != "")
                expanded = global::Build.ProjectCompiler.ReplaceIgnoreCase(expanded, "$(project)", Path.GetDirectoryName(projectFile));
            MatchCollection aux = Regex.Matches(expanded, @"\$\((?<var>.+?)\)");
            // Matches are replaced from last to first, so each edit leaves the stored indexes of
            // the earlier matches valid.
            for (int ix = aux.Count - 1; ix >= 0; ix--)
            {
                string var = aux[ix].Groups["var"].Value;
                string val = Environment.GetEnvironmentVariable(var);
                expanded = expanded.Remove(aux[ix].Index, aux[ix].Length).Insert(aux[ix].Index, val);
            }

            if (!Path.IsPathRooted(expanded) && (projectFile != ""))
            {
                expanded = Path.Combine(Path.GetDirectoryName(projectFile), expanded);
            }

            expanded = Path.GetFullPath(expanded);

            return expanded;
        }

        /// <summary>
        /// Creates the file, or truncates an existing one to zero length, and closes it at once.
        /// </summary>
        static public void CreateEmptyFileOnDisk(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
            {
            }
        }

        /// <summary>
        /// Adds the flavor GUIDs in directoryNameToInsert that are missing from the list, placing
        /// them at the front of the list, or just after a leading {89896941-...} entry, which keeps
        /// first place. Existing entries are upper-cased. An empty list starts with the default
        /// flavor. Returns true and rewrites flavorlist only when something was added and the user
        /// answers Yes.
        /// </summary>
        public bool AddFlavorGuids(ref string flavorlist, string directoryNameToInsert)
        {
            string oldguids = flavorlist;
            string[] oldvec = oldguids.Split(new char[] { ';' });
            StringCollection oldvec2 = new StringCollection();
            for (int it = 0; it < oldvec.Length; it++)
                if (oldvec[it] != "")
                    oldvec2.Add(oldvec[it].ToUpper());
            if (oldvec2.Count == 0)
                oldvec2.Add("{656346D9-4656-40DA-A068-22D5425D4639}"); // default flavor
            int firstguid = 0;
            if (oldvec2[0] == "{89896941-7261-4476-8385-4DA3CE9FDB83}")
                firstguid = 1;

            string[] newvec = directoryNameToInsert.Split(new char[] { ';' });
            bool wrongVersion = false;
            // New GUIDs are taken from last to first and each is inserted at the same index, so
            // they keep their given order. For example, inserting "X;Y" into "A;B" gives Y,A,B and
            // then X,Y,A,B.
            for (int it = newvec.Length - 1; it >= 0; it--)
            {
                if ((newvec[it] != "") && (!oldvec2.Contains(newvec[it].ToUpper())))
                {
                    wrongVersion = true;
                    oldvec2.Insert(firstguid, newvec[it]);
                }
            }

            if (wrongVersion && (MessageBox.Show(BranoMex.Prirara.VisualStudio.Properties.Resources.strNewFlavorPrompt, "Prirara", MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                flavorlist = "";
                for (int it = 0; it < oldvec2.Count; it++)
                {
                    if (it > 0) flavorlist += @";";
                    flavorlist += oldvec2[it];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing registry key for the extension leaves Guid.Empty. A key without an
        /// EditorFactoryNotify value throws, and a malformed value makes the Guid constructor
        /// throw.
        /// </summary>
        public void GetEditorFactoryNotify(string edit_ext, out Guid factory_guid)
        {
            factory_guid = System.Guid.Empty;
            RegistryKey rk = ApplicationRegistryRoot.OpenSubKey(@"Projects\{656346D9-4656-40DA-A068-22D5425D4639}\FileExtensions\" + edit_ext);
            if (rk != null)
            {
                string efn = rk.GetValue("EditorFactoryNotify", "").ToString();
                if (efn != "")
                    factory_guid = new Guid(efn);
                else
                    throw new Exception(BranoMex.Prirara.VisualStudio.Properties.Resources.strEditor_factory_not_found);
            }
        }

        /// <summary>
        /// The project counts as mono if any configuration's framework folder starts with "{MONO",
        /// ignoring case. The user is warned only when such a project meets a compiler that does
        /// not report mono as available.
        /// </summary>
        public void CheckMonoProject(IPriraraProject pro)
        {
            bool ismonoProject = false;
            for (int it = 0; it < pro.ConfigurationCount; it++)
            {
                if (pro.Configuration(it).FrameworkFolder.ToUpper().StartsWith("{MONO"))
                {
                    ismonoProject = true;
                    break;
                }
            }

            if (ismonoProject && !global::Build.ProjectCompiler.IsMono)
                MessageBox.Show(BranoMex.Prirara.VisualStudio.Properties.Resources.strMonoProjectWithoutMono,
                    BranoMex.Prirara.VisualStudio.Properties.Resources.strMono_Not_Installed, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Opens a web page for the current UI language through the shell. Any two-letter code
        /// outside the four listed falls back to "en".
        /// </summary>
        public void ShowPrismWiki()
        {
            string culturecode = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();

            if (Array.IndexOf(new string[] { "en", "fr", "de", "jp" }, culturecode) == -1)
            {
                culturecode = "en";
            }

            ProcessStartInfo pi = new ProcessStartInfo();
            pi.UseShellExecute = true;
            pi.FileName = string.Format("http://prismwiki.example/{0}/", culturecode);
            System.Diagnostics.Process.Start(pi);
        }

        /// <summary>
        /// Reverses the dot-separated parts of the URL's host. A host "a.b.c" gives "c.b.a", and
        /// the port, path and scheme are dropped.
        /// </summary>
        public string GetWebRefNameFromUrl(string url)
        {
            Uri parsedUrl = new Uri(url);
            string hostName = parsedUrl.Host;
            string[] hostComponents = hostName.Split('.');
            StringBuilder refName = new StringBuilder();
            for (int i = hostComponents.Length - 1; i >= 0; i--)
            {
                refName.Append(hostComponents[i]);
                if (i > 0)
                    refName.Append('.');
            }
            return refName.ToString();
        }

        /// <summary>
        /// Generates a new key pair and writes the key blob to fileName, overwriting any existing
        /// file. A failed generation throws before any file is written.
        /// </summary>
        public void CreateKeyFiles(string fileName)
        {
            IntPtr pPubKeyBlob = IntPtr.Zero;
            uint pubKeyBlobLength = 0;
            if (!StrongNameKeyGen("{E1D454D1-B4EF-4040-A97C-86D31DC6CE05}", 0, ref pPubKeyBlob, ref pubKeyBlobLength))
                HandleStrongNameKeyGenError();

            byte[] aux = new byte[pubKeyBlobLength];
            // The blob is copied into managed memory before the native buffer is freed, and it
            // must be freed only after this copy.
            Marshal.Copy(pPubKeyBlob, aux, 0, (Int32)pubKeyBlobLength);
            StrongNameFreeBuffer(pPubKeyBlob);

            File.WriteAllBytes(fileName, aux);
        }

        /// <summary>
        /// Drops a single trailing ';' before splitting, so "A;B;" gives ["A", "B"], while an empty
        /// string gives one empty element.
        /// </summary>
        public void SplitGuidList(string fullstring, out string[] db_str)
        {
            if (fullstring.EndsWith(";"))
                fullstring = fullstring.Substring(0, fullstring.Length - 1);
            db_str = fullstring.Split(new char[] { ';' });
        }

        /// <summary>
        /// Appends ".dll" unless the name already ends in .dll or .exe, then searches the assembly
        /// folders. A found path goes to full_name, and it replaces name only for "$(resolve)"
        /// references. Otherwise full_name is the bare file name. The first eleven characters are
        /// dropped from a "$(resolve)" name: the ten-character prefix and the character after it.
        /// </summary>
        static void ResolveReference(ref string name, out string full_name, string projectDir, string frameworkDirectory)
        {
            string fileName = name;
            bool isResolve = false;
            if (name.ToLower().StartsWith("$(resolve)"))
            {
                isResolve = true;
                fileName = name.Substring(11);
            }
            string extension = Path.GetExtension(fileName);
            if (extension != ".dll" && extension != ".exe")
                fileName += ".dll";
            string found = ProjectInfo.FindAssemblyFolderPath(fileName, projectDir, frameworkDirectory);
            if (found != null)
            {
                if (isResolve)
                    name = found;
                full_name = found;
            }
            else
                full_name = fileName;
        }

        /// <summary>
        /// Each leading "..\" moves one folder up from the project's folder. For project
        /// "C:\a\b\p.proj" and "..\x\y.dll" the result is "C:\a\x\y.dll". Only the backslash form
        /// is removed; anything else is left to Path.Combine.
        /// </summary>
        static public string ReBase(string projectFile, string relativePath)
        {
            if (Path.IsPathRooted(relativePath)) return Path.GetFullPath(relativePath);

            projectFile = Path.GetDirectoryName(projectFile);

            while (relativePath.StartsWith(@"..\"))
            {
                projectFile = Path.GetDirectoryName(projectFile);
                relativePath = relativePath.Substring(3);
            }

            return Path.Combine(projectFile, relativePath);
        }

        public void CheckReferenceFileName(ref string name, out string full_name, string projectPath, string versionString)
		{
            NormalizeReferenceName(ref name, out full_name, projectPath, versionString);
		}

		/// <summary>
		/// Rewrites name into the form stored in the project and fills full_name with the absolute
		/// path. A path under the framework, mono or Program Files folder becomes "KEY\rest". Other
		/// paths become "$(Project)\relative", or stay absolute when they climb more than four
		/// folders. Names already starting with a framework macro are kept as they are. Any
		/// exception is swallowed and leaves both values as far as they got; an empty name returns
		/// with full_name "".
		/// </summary>
		static public void NormalizeReferenceName(ref string name, out string full_name, string projectPath, string versionString)
        {
            full_name = "";
            if (name == "") return;
            
            try
            {
                while (true)
                {
                    // Removing two characters at a "\.\" leaves a single backslash, so "a\.\b"
                    // becomes "a\b". The loop repeats until no such segment is left.
                    int pos = name.IndexOf(@"\.\");
                    if (pos >= 0)
                        name = name.Remove(pos, 2);
                    else
                    {
                        break;
                    }
                }
                if (name.StartsWith(@".\"))
                    name = name.Substring(2);

                if (name.ToLower().StartsWith("$(resolve)"))
                {
                    // versionString serves as the framework directory when the reference is
                    // searched.
                    ResolveReference(ref name, out full_name, Path.GetDirectoryName(projectPath), versionString);
                }
                else
                {
                    string projectdir = Path.GetDirectoryName(projectPath);
                    if (name.ToLower().StartsWith("file:///"))
                        name = name.Remove(0, 8);

                    full_name = name;

                    if (name.ToLower().StartsWith("$(framework)") ||
                        name.ToLower().StartsWith("{framework}"))
                        return;

                    // Only plain relative names get here. A bare file name such as "x.dll" is
                    // searched in the assembly folders, and a relative path with folders is joined
                    // to the project folder.
                    if ((!name.StartsWith("*")) && (!full_name.StartsWith("{")) && (!full_name.StartsWith("$(")) && (!Path.IsPathRooted(name)))
                    {
                        if (Path.GetFileName(name) == name)
                        {
                            ResolveReference(ref name, out full_name, projectdir, versionString);
                        }
                        else
                        {
                            full_name = ReBase(projectPath, name);
                        }
                    }

                    // Resolution can itself return a framework-macro path, which is kept as it is.
                    if (full_name.ToLower().StartsWith("$(framework)") ||
                        full_name.ToLower().StartsWith("{framework}"))
                        return;

                    // Replacing variables
                    if (full_name.StartsWith("{") || full_name.StartsWith("$("))
                    {
                        full_name = ExpandPathMacros(full_name, projectPath, null);
                    }

                    string rel_without_vars = FileUtils.MakeRelativePath(full_name, projectPath);
                    string framework = FileUtils.ExpandPathMacros(versionString, projectPath, null);

                    string fwversion = framework;
                    if (!fwversion.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        framework += new string(Path.DirectorySeparatorChar, 1);

                    NameValueCollection en_nvc = new NameValueCollection();
                    en_nvc.Add("$(Framework)", framework);

                    if (m_MonoDir != "")
                    {
                        en_nvc.Add("{MONOFRAMEWORK}", m_MonoFrameworkPath);
                        en_nvc.Add("{MONO}", m_MonoDir);
                    }

                    en_nvc.Add("$(ProgramFiles)", Environment.GetEnvironmentVariable("ProgramFiles"));

                    // Entries are tried in insertion order and the first case-insensitive prefix
                    // match wins. With framework "C:\fw\", the path "C:\FW\System.dll" becomes
                    // "$(Framework)\System.dll". Returning here also skips the runtime-folder
                    // warning below.
                    for (int n = 0; n < en_nvc.Count; n++)
                    {
                        string aux = en_nvc.Keys[n];
                        string expanded = en_nvc[aux];

                        string expanded2 = expanded;
                        if (!expanded2.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            expanded += new string(Path.DirectorySeparatorChar, 1);

                        if (full_name.StartsWith(expanded, StringComparison.InvariantCultureIgnoreCase))
                        {
                            name = string.Format(@"{0}\{1}", aux, full_name.Substring(expanded.Length));
                            return;
                        }
                    }

                    // A relative form that is still rooted, for example on another drive, leaves
                    // name as it was set above.
                    if (!Path.IsPathRooted(rel_without_vars))
                    {
                        string checkgoback = rel_without_vars;
                        int go_back = 0;
                        while (checkgoback.StartsWith(@"..\"))
                        {
                            checkgoback = checkgoback.Substring(3);
                            go_back++;
                        }
                        // Example: "..\..\lib\a.dll" climbs two levels and is stored as
                        // "$(Project)\..\..\lib\a.dll". Five or more levels keep the absolute
                        // full_name.
                        if (go_back > 4)
                            name = full_name;
                        else
                            name = @"$(Project)\" + rel_without_vars;
                    }
                }

                string runtimeDir = Path.GetDirectoryName(typeof(string).Assembly.Location);
                // Warns when the reference lies in the folder of the runtime this process runs on
                // while a different framework directory was asked for.
                if ((string.Compare(versionString, runtimeDir) != 0) && full_name.StartsWith(runtimeDir))
                    MessageBox.Show(string.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strFrameworkWarning, full_name, versionString),
                        BranoMex.Prirara.VisualStudio.Properties.Resources.strWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// The template is read from the project items folder of the install directory and
        /// processed into projectDir, with projectName used for both name arguments.
        /// </summary>
        public void CopyFileFromProjectTemplate(string template, string projectDir, string projectName)
        {
            string sourcefile = Path.Combine(InstallDir, Path.Combine(ProjectItemsTemplatePath, template));
            ProjectGenerator generator = new ProjectGenerator();
            generator.ProcessTemplateFile(sourcefile, projectDir, projectName, projectName, "", true);
        }

        /// <summary>
        /// Same as CopyFileFromProjectTemplate, but the source comes from the internal items folder
        /// and the output goes to the given target file.
        /// </summary>
        public void CopyFileFromInternalTemplate(string template, string targetFile, string projectName)
        {
            string sourcefile = Path.Combine(InstallDir, Path.Combine(InternalItemsTemplatePath, template));
            ProjectGenerator generator = new ProjectGenerator();
            generator.ProcessTemplateFile(sourcefile, targetFile, projectName, projectName, "", true);
        }

        /// <summary>
        /// Both paths are normalized and compared ignoring case, so "C:\a\..\b" and "c:\B" compare
        /// as 0.
        /// </summary>
        public int CompareFullPaths(string path1, string path2)
        {
            return String.Compare(Path.GetFullPath(path1), Path.GetFullPath(path2), true);
        }

        public string CleanPath(string absPath)
        {
            return Path.GetFullPath(absPath);
        }

        /// <summary>
        /// False when the relative form climbs out with ".." or is still rooted, for example on
        /// another drive.
        /// </summary>
        public bool IsFileInPath(string subFile, string projectdir)
        {
            string abssubfile = ReBase(projectdir, subFile);
            string rel = MakeRelativePath(abssubfile, projectdir);
            if (rel.StartsWith("..") || Path.IsPathRooted(rel))
                return false;
            return true;
        }

        /// <summary>
        /// Looks for the existing parent file that owns fileName, using the registry-loaded
        /// relations. For each source extension whose target matches the lower-cased name, it tries
        /// the base name plus that source extension, then the base with one more extension
        /// stripped. Example: a Compound relation from ".pas" to ".x" matches "Unit.pas.x", and the
        /// stripped base "Unit" gives the candidate "Unit.pas". Returns "" if no candidate exists.
        /// </summary>
        public string GetParentName(string fileName)
        {
            string result = "";
            string baseName = Path.ChangeExtension(fileName, null);
            string candidate;
            string lowerName = fileName.ToLower();
            if (s_Relations != null)
            {
                foreach (ProjectReferenceEntry rel in s_Relations)
                {
                    string parentBase = baseName;
                    string outerBase = "";
                    // Extra and Compound relations strip one more extension, because the parent's
                    // own extension is part of the child's name.
                    if (rel.m_Extra || rel.m_RelationType == Scope.Compound)
                        parentBase = Path.ChangeExtension(parentBase, null);
                    if (parentBase.IndexOf('.') != -1)
                        outerBase = Path.ChangeExtension(parentBase, null);
                    for (int i = 0; i < rel.m_From.Count; i++)
                    {
                        string fromExt = rel.m_From[i];
                        string toExt = rel.ExtensionTo;
                        // For Compound relations the target is the source extension followed by
                        // the target extension.
                        if (rel.m_RelationType == Scope.Compound)
                            toExt = fromExt + toExt;
                        // The name is lower-cased but the registry extensions are not, so the
                        // match works only with lower-case extensions in the registry.
                        if (lowerName.EndsWith(toExt))
                        {
                            candidate = parentBase + fromExt;
                            if (File.Exists(candidate)) return candidate;
                            candidate = outerBase + fromExt;
                            if (File.Exists(candidate)) return candidate;
                        }
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Opens the generator's subkey under HKLM at the IDE registry path. When assert is true a
		/// missing key throws; otherwise null is returned.
		/// </summary>
		public static RegistryKey OpenGeneratorKey(string subkey, [DefaultParameterValue(true)] bool assert)
		{
			RegistryKey rk = null;
			string clsidpath = GetVisualStudioRegistryPath() + @"\Generators\{5133A728-E83E-4C0D-BCB9-AB02B9C172C0}\" + subkey;
			rk = Registry.LocalMachine.OpenSubKey(clsidpath);
			if ((rk == null) && assert)
				throw new Exception("Generator " + subkey + " not found");
			return rk;
		}

        public static Guid GetGeneratorClsid(string key)
        {
            // A missing generator key throws, and a missing or malformed CLSID value makes the
            // Guid constructor throw.
            return new Guid(OpenGeneratorKey(key, true).GetValue("CLSID") as string);
        }

        /// <summary>
        /// Names starting with "MSBuild:" count as true without a registry lookup. A missing key or
        /// a non-integer value is caught and gives false, and only the value 1 gives true.
        /// </summary>
        public static bool GeneratorHasSharedDTDS(string key)
        {
            if (key.StartsWith("MSBuild:", StringComparison.InvariantCultureIgnoreCase))
                return true;

            try
            {
                return (int)OpenGeneratorKey(key, true).GetValue("GeneratesSharedDesignTimeSource", 0) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as GeneratorHasSharedDTDS but reads GeneratesDesignTimeSource.
        /// </summary>
        public static bool GeneratorHasDTDS(string key)
        {
            if (key.StartsWith("MSBuild:", StringComparison.InvariantCultureIgnoreCase))
                return true;

            try
            {
                return (int)OpenGeneratorKey(key, true).GetValue("GeneratesDesignTimeSource", 0) == 1;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// The class name is looked up ignoring case, and a name that is not found gives null
		/// rather than an exception. The constructor is chosen to match ConstructorParams, and a
		/// failing constructor throws.
		/// </summary>
		public static object LoadAndCreateObject(string assemblyFileName, string className, object[] ConstructorParams)
        {
            object ret = null;
            Assembly assm = Assembly.LoadFrom(assemblyFileName);
            Type type = assm.GetType(className, false, true);
            if (type != null)
                return Activator.CreateInstance(type, ConstructorParams);
            return ret;
        }

        /// <summary>
        /// Opens the file through its owning project in a text view. The window is shown only when
        /// the call returns a success HRESULT and a frame. Failure codes are ignored quietly; a
        /// missing shell service throws.
        /// </summary>
        public static void ShowThisFileFromProject(string fileName)
        {
            IVsUIShellOpenDocument dte = Package.GetGlobalService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (dte == null)
                throw new Exception("Couldn't get IVsUIShellOpenDocument");

            IVsWindowFrame wframe;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sprov;
            Guid iid = VSConstants.LOGVIEWID_TextView;
            IVsUIHierarchy hierarchy;
            uint itemid;
            int hr = dte.OpenDocumentViaProject(fileName, ref iid, out sprov, out hierarchy, out itemid, out wframe);
            if ((hr >= 0) && (wframe != null))
                wframe.Show();
        }

        public bool IsNetAssembly(string file)
        {
            return IsNetAssembly_s(file);
        }

        /// <summary>
        /// True only when PeInspector.GetImageKind returns Critical or Fatal for the file.
        /// </summary>
        public static bool IsNetAssembly_s(string file)
        {
            App.Levels.Priority kind = App.Levels.PeInspector.GetImageKind(file);
            return kind == App.Levels.Priority.Critical || kind == App.Levels.Priority.Fatal;
        }

        public int GetMajorVersion()
        {
            return GetToolMajorVersion();
        }

        /// <summary>
        /// Returns the major part of the executing assembly's version.
        /// </summary>
        public static int GetToolMajorVersion()
        {
            AssemblyName amin = Assembly.GetExecutingAssembly().GetName();
            return amin.Version.Major;
        }

        /// <summary>
        /// Appends fileName's extension when the target's extension differs, ignoring case. "a.pas"
        /// with target "b" gives "b.pas", and with "b.txt" gives "b.txt.pas".
        /// </summary>
        public void MatchExtensions(string fileName, ref string targetFile)
        {
            string ext1 = Path.GetExtension(fileName);
            string ext2 = Path.GetExtension(targetFile);
            if (string.Compare(ext1, ext2, true) != 0)
                targetFile = targetFile + ext1;
        }

        public string NameToNamespace(string specifiedValue)
        {
            // Converts the text to an identifier, with "UnknownNamespace" as the fallback.
            return global::Build.ProjectCompiler.ToIdentifier(specifiedValue, "UnknownNamespace");
        }
	}
}
