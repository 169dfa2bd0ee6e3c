/*
 * Keeps the IDE-side state of one open project: a MonoPathProvider code model (exposed as
 * Project), the project's IVsHierarchy and the project node, with each instance registered in a
 * static, case-insensitive map keyed by its project file. The constructor builds the model and
 * registers it, Open attaches the node and subscribes to running-document-table events with
 * Loading set true, and setting Loading to false reads project properties, rescans references and
 * refreshes generated XAML code. Reference helpers turn display names, bare file names or paths
 * into resolved paths through the project folder, registry-listed assembly folders and the
 * framework folder, and report assembly name parts through a one-entry cache. Solution build and
 * active-configuration events refresh or reload the model, and Close tears the state down and
 * removes the map entry.
 */
namespace BranoMex.Prirara.VisualStudio.Utilities {
  using System;
  using System.IO;
  using System.Web;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.ComponentModel.Design;
  using System.Reflection;
  using System.Collections.Specialized;
  
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.Win32;

  using EnvDTE;
  using EnvDTE80;

  using BranoMex.Prirara.CodeModel;
  using BranoMex.Prirara.Project;
  using SyntaxTree;
  using Metadata;
  using BuildNotifier;
  using App.Interop;
  // The code model's names this file reads a type's members under (010's model, 009's source elements).
  using TypeEntry = CoreModel.TypeReference;
  using ElementList = CoreModel.MethodList;
  using MemberVisibility = CoreModel.TypeFindMethodsMask;
  using MethodEntry = CoreModel.MethodSymbol;
  using PropertyEntry = CoreModel.IProperty;
  using VariableEntry = CoreModel.FieldSymbol;
  using ConstantEntry = CoreModel.ConstantSymbol;
  using EventAccessorKind = CoreModel.EventProcKind;
  using MetadataMember = CodeCompletion.ISourceElement;
  using MetadataType = CodeCompletion.SourceTypeBase;
  
#pragma warning disable 1591, 1573
  [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  public partial class ProjectInfo : IProjectInfo, IVsUpdateSolutionEvents2, IVsRunningDocTableEvents3
  {
#pragma warning restore
    /// <summary>
    /// Pairs an id with a file name for the list filled by AddFileToList and read back by
    /// GetFileFromList; both fields are set once by the constructor.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		private class FileEntry
		{
			public string FileName;
			public int FileIndex;

			public FileEntry(int aIndex, string aFileName)
			{
        this.FileIndex = aIndex;
				this.FileName = aFileName;
			}
		}
    internal enum CacheScope
    {
      Downloaded = 2,
      Cached = 1
    }
		/// <summary>
		/// COM view of the fusion assembly cache; the order of members fixes the vtable slot each
		/// call goes through, so QueryAssemblyInfo has to stay second, and it is the only member
		/// called in this code.
		/// </summary>
		[ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE")]
		internal interface IAssemblyCache
		{
      void Dummy1();

      void QueryAssemblyInfo(int dwFlags,
                             [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName,
                             ref AssemblyInfo pAsmInfo);

      void Dummy2();

      void Dummy3();

      void Dummy4();
		}

    /// <summary>
    /// Passed by ref to QueryAssemblyInfo; IsInGac presets CbAssemblyInfo to the marshaled size of
    /// this struct and reads it back after the call to decide whether the assembly was found, so
    /// the field order has to match the native layout.
    /// </summary>
    public struct AssemblyInfo
    {
      public UInt32 CbAssemblyInfo;
      public UInt32 AssemblyFlags;
      public UInt32 PathBufferLength;
      [MarshalAs(UnmanagedType.LPWStr)]
      public String CurrentAssemblyPath;
      public UInt64 AssemblySizeInKb;
    }

		/// <summary>
		/// Native entry point that hands back the assembly cache queried by IsInGac; dwReserved is
		/// passed as 0.
		/// </summary>
		[DllImport("fusion.dll", EntryPoint="CreateAssemblyCache", CharSet=CharSet.Auto)]
		internal static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, UInt32 dwReserved);

        /// <summary>
        /// Cookie from AdviseRunningDocTableEvents in Open; Close hands it back to
        /// UnadviseRunningDocTableEvents, so Open has to run before Close.
        /// </summary>
        private uint runningDocTableHandle;

    /// <summary>
    /// The constructor adds each new instance under its project file name and Close removes it;
    /// assigning through the setter replaces the whole map, comparer included.
    /// </summary>
    public static Dictionary<string, ProjectInfo> ProjectInfos
    {
      get { return mProjectInfos; }
      set { mProjectInfos = value; }
    }

    public Microsoft.VisualStudio.Shell.Interop.IVsHierarchy Hierarchy
    {
      get { return mHierarchy; }
    }
    public IPriraraProjectNode ProjectNode
    {
      get { return mProjectNode; }
    }
    public bool RefreshPending
    {
      get { return mRefreshPending; }
      set { mRefreshPending = value; }
    }

    /// <summary>
    /// ReadProjectProperties passes the last two of these as root property ids of the hierarchy:
    /// E_DESIGNER_UNEXPECTED_TYPE_MISMATCH yields the framework folder and
    /// E_DESIGNER_UNEXPECTED_PROPERTY the conditional defines.
    /// </summary>
    private const int E_DESIGNER_UNKNOWN_PROJECT_REFERENCE_TYPE = -3000;
    private const int E_DESIGNER_PROJECT_IS_WEB              = -3001;
    private const int E_DESIGNER_UNEXPECTED_PROPERTY         = -3002;
    private const int E_DESIGNER_UNEXPECTED_TYPE_MISMATCH    = -3003;

    /// <summary>
    /// Filled once by DisableDebugLaunch and then reused; null means the compiler has not been
    /// asked yet.
    /// </summary>
    private Nullable<bool> mDisableDebugLaunch = null;

    /// <summary>
    /// Filled by AddDependency and returned as the enumerator by GetDependencyEnumerator; Close
    /// clears it and sets it to null.
    /// </summary>
    private DepInfo mDepInfo = new DepInfo();

    /// <summary>
    /// Holds the value last given to Loading; while true, RefIsMissing reports no reference as
    /// missing and OnActiveProjectCfgChange skips its reload.
    /// </summary>
    private bool mLoading;
    private bool mRefreshPending = false;
    /// <summary>
    /// Design-time outputs keyed by generated file name, filled by
    /// ProcessProjectItemsDesignTimeMoniker and read by BuildDesignTimeOutput; Close sets it to
    /// null.
    /// </summary>
    private DesignTimeDelegateList mDesignTimeDelegates = new DesignTimeDelegateList();

    /// <summary>
    /// Only .pas and .inc files, matched after an invariant lowercase, enter the code model; any
    /// other extension still gets a wrapper, but with a null model item, e.g. Form1.resx gives a
    /// SingleFileGenerator carrying no ItemKind.
    /// </summary>
    public IPriraraFileInfo AddFile(string aFilename, bool aUpdateCode)
    {
      ItemKind lAstFile = null;
      string lExtension = Path.GetExtension(aFilename).ToLowerInvariant();
      if (lExtension == ".pas" || lExtension == ".inc")
        lAstFile = Project.AddFile(aFilename, aUpdateCode);
      return new SingleFileGenerator(this, aFilename, lAstFile);
    }
    public void AddDependency(string it, object obj)
    {
      mDepInfo.Add(it, obj);
    }
    /// <summary>
    /// This getter and the ones after it share GetInfo's one-entry cache and fall back to an empty
    /// string, 0 or false when the model has no assembly name for the reference.
    /// </summary>
    public string Name(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return "";
      return lInfo.Name;
    }

    public string Version(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return "";
      return lInfo.Version.ToString();
    }

    public int MajorVersion(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return 0;
      return lInfo.Version.Major;
    }

    public int MinorVersion(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return 0;
      return lInfo.Version.Minor;
    }

    public int BuildNumber(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return 0;
      return lInfo.Version.Build;
    }

    public int RevisionNumber(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return 0;
      return lInfo.Version.Revision;
    }

    public string CultureName(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return "";
      return lInfo.CultureInfo.Name;
    }

    /// <summary>
    /// Builds the token as uppercase hex with two digits per byte, so an 8-byte token yields 16
    /// characters; a null or empty token gives an empty string.
    /// </summary>
    public string PublicKeyToken(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return "";
      byte[] lPKT = lInfo.GetPublicKeyToken();
      string lRes = "";
      if (lPKT != null)
      {
        for (int i = 0; i < lPKT.Length; i++)
          lRes += String.Format("{0:X2}", lPKT[i]);
      }
      return lRes;
    }
    /// <summary>
    /// Strong-named here means a non-empty public key token; a null token counts as not
    /// strong-named.
    /// </summary>
    public bool StrongName(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return false;
      else
      {
        byte[] lPKT = lInfo.GetPublicKeyToken();
        return (lPKT != null) && (lPKT.Length != 0);
      }
    }
    public ReferenceKind RefType(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return default(ReferenceKind);
      else
        return default(ReferenceKind);
    }
    /// <summary>
    /// While Loading is true no reference is reported as missing; after that the model's reference
    /// list decides.
    /// </summary>
    public bool RefIsMissing(string aRef)
    {
      if (mLoading)
        return false;
      return !Project.HasReference(aRef);
    }
    public IVsSingleFileGenerator GetGenerator(Guid aCLSID)
    {
      return mProjectNode.GetGenerator(aCLSID);
    }
    /// <summary>
    /// A reference without a public key token is copied local; a strong-named one is copied only
    /// when IsInGac does not find its full name in the global assembly cache.
    /// </summary>
    public bool ShouldCopyLocal(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return false;
      else
      {
        byte[] lPKT = lInfo.GetPublicKeyToken();
        if (lPKT.Length == 0)
          return true;        // non-strong: copy local
        else
        {
          return !IsInGac(lInfo.FullName);            // copy global strong items to local dist folder unless they're in the GAC
        }
      }
    }
    /// <summary>
    /// Finds another project's built output through its active configuration: in the Built and
    /// LocalizedResourceDlls groups that hold files, each .exe or .dll file URL becomes aPath,
    /// along with its name and the project's GUID, so when several match the last one seen wins. A
    /// null project leaves all three outputs empty, and a missing configuration manager, active
    /// configuration or output group list throws through ErrorHandler.ThrowOnFailure with a failure
    /// HRESULT.
    /// </summary>
    public void GetProjectRefInfo(EnvDTE.Project aProject, out string aPath, out string aName, out string aGuid)
    {
      aPath = "";
      aName = "";
      aGuid = "";
      if (aProject != null)
      {
        #region Get Project filename NOT targetpath ...
        ConfigurationManager lConfigMgr = null;
        Configuration lActiveConfig = null;

        // Get the configuration manager for the project
        try
        {
          lConfigMgr = aProject.ConfigurationManager;
        }
        catch (COMException)
        {
        }
        // A COMException from the property read is swallowed above and leaves the value null, so
        // both ways of failing end in the same throw here.
        if (lConfigMgr == null)
          ErrorHandler.ThrowOnFailure(unchecked((int)0x80004005), null);

        // Get the active project configuration.
        try
        {
          lActiveConfig = lConfigMgr.ActiveConfiguration;
        }
        catch (COMException)
        {
        }
        if (lActiveConfig == null)
          ErrorHandler.ThrowOnFailure(unchecked((int)0x80004005), null);
        #endregion

        OutputGroups lOutputGroups = null;
        try
        {
          lOutputGroups = lActiveConfig.OutputGroups;
        }
        catch (COMException)
        {
        }
        if (lOutputGroups == null)
          ErrorHandler.ThrowOnFailure(unchecked((int)0x80004005), null);
        int lGroupCount = lOutputGroups.Count;
        // DTE collections are 1-based, hence j runs from 1 up to and including Count.
        for (int j = 1; j <= lGroupCount; j++)
        {
          OutputGroup lGroup = lOutputGroups.Item(j);
          string lName = lGroup.CanonicalName;
          // Group names are compared ordinally and case-sensitively.
          if ((lGroup.FileCount > 0) && (lName.Equals("Built") || lName.Equals("LocalizedResourceDlls")))
          {
            Array lFiles = (Array)lGroup.FileURLs;
            int lFilesLen = lFiles.Length;

            for (int f = 0; f < lFilesLen; f++)
            {
              string lFile = (string)lFiles.GetValue(f);
              System.Uri lUri = new Uri(lFile);
              lFile = lUri.LocalPath + lUri.Fragment;
              // Extension test ignores case, so .DLL and .Exe match too.
              if ((string.Compare(Path.GetExtension(lFile), ".exe", true) == 0) ||
                  (string.Compare(Path.GetExtension(lFile), ".dll", true) == 0))
              {
                aPath = lFile;
                aName = Path.GetFileNameWithoutExtension(aPath);
                IVsSolution lSolution =
                  (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));
                IVsHierarchy lHierarchy;
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(lSolution.GetProjectOfUniqueName(aProject.UniqueName, out lHierarchy));
                Guid lID;
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(lSolution.GetGuidOfProject(lHierarchy, out lID));
                // The "B" format writes the GUID in braces with hyphens between its groups.
                aGuid = lID.ToString("B");
              }
            }
          }
        }
      }
    }

    public IPriraraFileInfo GetFileInfo(string aFile)
    {
      return new SingleFileGenerator(this, aFile, Project.Files[aFile]);
    }

    /// <summary>
    /// A SecurityException while building the code model gives null; any other exception is
    /// rethrown unchanged.
    /// </summary>
    public EnvDTE.CodeModel GetCodeModel(EnvDTE.Project aEnvDTEProject)
    {
      try
      {
        return new PriraraProjectCodeModel(Project, ShellServices.Dte, aEnvDTEProject);
      }
      catch (System.Security.SecurityException)
      {
        return null;
      }
      catch (Exception)
      {
        throw;
      }
    }
    public bool UpdateFrameworkFolder(string aFolder)
    {
      MonoPathProvider.InitAssemblies(); // make sure we're forced fresh, in case framework changed
      // Compared ignoring case, so C:\FW and c:\fw count as unchanged; the new value is stored
      // either way.
      bool lChanged = String.Compare(Project.FrameworkFolder, aFolder, StringComparison.InvariantCultureIgnoreCase) != 0;
      Project.FrameworkFolder = aFolder;
      return lChanged;
    }
    public string GetFrameworkFolder()
    {
      return Project.FrameworkFolder;
    }

    /// <summary>
    /// After the model takes the new defines, the shared view registry's symbol cache is cleared
    /// when a registry exists.
    /// </summary>
    public void SetConditionals(string aConditionals)
    {
      Project.SetConditionals(aConditionals);
      if (ViewRegistry.Instance != null) ViewRegistry.Instance.ClearSymbolCache();
    }

    public void SetDefaultUses(string aDefaultUses)
    {
      Project.DefaultUses = aDefaultUses;
    }
    /// <summary>
    /// Stores the node, resets the model, copies the two legacy options from the project, enters
    /// loading state and subscribes to document-table events, keeping the cookie for Close. Loading
    /// stays true until a caller sets it false, which is what triggers the property and reference
    /// reload.
    /// </summary>
    public void Open(IPriraraProjectNode aProjectNode, IPriraraProject aProject)
    {
      this.mProjectNode = aProjectNode;
      Project.Reset();
      Project.AllowLegacyCreate = aProject.Options.AllowLegacyCreate;
      Project.AllowLegacyWith = aProject.Options.AllowLegacyWith;
      this.Loading = true;
      IVsRunningDocumentTable lTable = (IVsRunningDocumentTable)Package.GetGlobalService(typeof(SVsRunningDocumentTable));
      lTable.AdviseRunningDocTableEvents(this, out runningDocTableHandle);
    }

    public void LoadFileModels()
    {
      Project.LoadFileModels();
    }

    public bool Loading 
    { 
      get { return GetLoading(); } 
      set { Loading_set(value); }
    }

    private bool GetLoading() 
    {
      return mLoading;
    }
    /// <summary>
    /// Setting true only marks the model as loading. Setting false reads project properties,
    /// re-initialises and rescans references when the framework folder changed and a node is
    /// attached, ends model loading, revalidates files and refreshes generated XAML code; mLoading
    /// is written last, so all of that work still sees the previous value.
    /// </summary>
    private void Loading_set(bool value) 
    {
      if (value)
        Project.Loading = true;
      else
      {
        if (ReadProjectProperties() && mProjectNode != null)
        {
          mProjectNode.ReInitRefs();
          mProjectNode.RescanRefs(true);
        }
        Project.Loading = false;
        SingleFileGenerator.RevalidateFiles();
        UpdateExternalFiles();
      }
      mLoading = value;
    }

    /// <summary>
    /// A negative HRESULT skips that property. Returns true only when the framework folder changed,
    /// which is what makes callers re-initialise references; a change of conditionals alone returns
    /// false.
    /// </summary>
    private bool ReadProjectProperties()
    {
      bool lChanged = false;
      object lFramework;
      int lHR = mHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, E_DESIGNER_UNEXPECTED_TYPE_MISMATCH, out lFramework);
      if (lHR >= 0)
        lChanged = UpdateFrameworkFolder(lFramework as string);
      object lConditionals;
      lHR = mHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, E_DESIGNER_UNEXPECTED_PROPERTY, out lConditionals);
      if (lHR >= 0)
        SetConditionals(lConditionals as string);
      return lChanged;
    }

    public void ClearFileList()
    {
      mFileList.Clear();
    }
    public int FileListCount()
    {
      return mFileList.Count;
    }
    /// <summary>
    /// aIndex is a position in the list, not a file id; an out-of-range value throws from the List
    /// indexer.
    /// </summary>
    public void GetFileFromList(int aIndex, out int aID, out string aFileName)
    {
      FileEntry fli = mFileList[aIndex];
      aID = fli.FileIndex;
      aFileName = fli.FileName;
    }
    public void AddFileToList(int aID, string aFileName)
    {
      mFileList.Add(new FileEntry(aID, aFileName));
    }

    /// <summary>
    /// Detaches the model entry from its parent and clears its attributes before it leaves the
    /// Files map; an unknown name goes straight to Remove.
    /// </summary>
    public void RemoveFile(string aFilename)
    {
      var lProjectFile = Project.Files[aFilename];
      if (lProjectFile != null)
      {
        lProjectFile.mParent = null;
        lProjectFile.ClearAttributes();
      }
      Project.Files.Remove(aFilename);
    }

    private IPriraraProjectNode mProjectNode;
    private List<FileEntry> mFileList = new List<FileEntry>();
    #region Project file monitoring
    string[] mFilesToOpen;
    /// <summary>
    /// When set and non-empty, OnActiveProjectCfgChange passes these to the node's OpenFiles after
    /// a reload.
    /// </summary>
    public string[] FilesToOpen
    {
      get { return mFilesToOpen; }
      set { mFilesToOpen = value; }
    }

    /// <summary>
    /// Runs after every solution build via UpdateSolution_Done: refreshes generated files, tells
    /// the model occurrences changed, rescans references when a node is attached and recreates all
    /// task markers.
    /// </summary>
    public void RefreshProject()
    {
      UpdateExternalFiles();
      Project.OccurrencesChanged();
      if (mProjectNode != null)
        mProjectNode.RescanRefs(true);
      TaskProviderBase.CreateAllMarkers();
    }

    /// <summary>
    /// For each XAML item it derives the generated .g.i.pas path under obj\&lt;configuration&gt;
    /// and, when that document is open in the running document table with non-empty text, copies
    /// the text into a model file marked external, adding the file the first time. Nothing happens
    /// without a project node or an active configuration.
    /// </summary>
    public void UpdateExternalFiles()
    {
      if (mProjectNode != null)
      {
        EnvDTE.Project lProject = mProjectNode.GetDTEProject();
        string lObjPath = Path.GetDirectoryName(lProject.FileName);
        IVsSolutionBuildManager lManager = (IVsSolutionBuildManager)Package.GetGlobalService(typeof(IVsSolutionBuildManager));
        IVsProjectCfg[] lConfigs = new IVsProjectCfg[1];
        lManager.FindActiveProjectCfg(IntPtr.Zero, IntPtr.Zero, Hierarchy, lConfigs);
        if (lConfigs[0] != null)
        {
          string lConfig;
          lConfigs[0].get_DisplayName(out lConfig);
          // Only the part of the display name before '|' names the obj subfolder, e.g.
          // Debug|AnyCPU gives obj\Debug.
          int lPos = lConfig.IndexOf('|');
          if (lPos >= 0)
            lConfig = lConfig.Substring(0, lPos);
          lObjPath = Path.Combine(lObjPath, "obj");
          lObjPath = Path.Combine(lObjPath, lConfig);
          StringCollection lXamlFiles = new StringCollection();
          CollectXamlFiles(lProject.ProjectItems, lXamlFiles);
          for (int i = 0; i < lXamlFiles.Count; i++)
            lXamlFiles[i] = Path.ChangeExtension(Path.Combine(lObjPath, lXamlFiles[i]).ToLower(), ".g.i.pas");

          IVsRunningDocumentTable lTable = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
          for (int i = 0; i < lXamlFiles.Count; i++)
          {
            IVsHierarchy lHier;
            uint lItemId, lCookie;
            IntPtr lDocData;
            // RDT_NoLock finds the document without taking a lock, but the doc data pointer it
            // returns is released in the finally block below even when reading the text fails.
            if (ErrorHandler.Succeeded(lTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, lXamlFiles[i], out lHier, out lItemId, out lDocData, out lCookie)) && lDocData != IntPtr.Zero)
            {
              try
              {
                IVsPersistDocData lData = (IVsPersistDocData)Marshal.GetObjectForIUnknown(lDocData);
                string lText = SingleFileGenerator.ReadDocumentText(lData);
                if (!String.IsNullOrEmpty(lText))
                {
                  ItemKind lFile;
                  // Files is keyed by the lowercased path built above, so later lookups for these
                  // files need the same form.
                  if (!Project.Files.TryGetValue(lXamlFiles[i], out lFile))
                  {
                    lFile = Project.AddFile(lXamlFiles[i], false);
                    lFile.IsExternal = true;
                  }
                  lFile.Text = lText;
                }
              }
              finally
              {
                Marshal.Release(lDocData);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Recurses into items whose Kind equals the given GUID and adds other items whose name ends in
    /// .xaml, lowercased; only the item's Name is added, with no folder part.
    /// </summary>
    private void CollectXamlFiles(ProjectItems aItems, StringCollection aList)
    {
      if (aItems != null)
      {
        foreach (ProjectItem lItem in aItems)
        {
          if (lItem.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
            CollectXamlFiles(lItem.ProjectItems, aList);
          else if (Path.GetExtension(lItem.Name).ToLower() == ".xaml")
            aList.Add(lItem.Name.ToLower());
        }
      }
    }
    #endregion

    private Microsoft.VisualStudio.Shell.Interop.IVsHierarchy mHierarchy;
    /// <summary>
    /// The code model; Close sets it to null, so members that reach it must not run after Close.
    /// </summary>
    public MonoPathProvider Project
    {
      get
      {
        return mFilePool;
      }
      set
      {
        mFilePool = value;
      }
    }

    /// <summary>
    /// Compiles the design-time output named by aMoniker as a library into
    /// obj\&lt;configuration&gt;\TempPE beside the delegate's path, from that file plus every other
    /// delegate marked used and all project references. aOutput is an XML descriptor with that
    /// folder, the assembly name and a snapshot counter raised on each call; any exception, an
    /// unknown moniker included, makes the result false, and aOutput keeps the descriptor if the
    /// failure comes after it is formatted.
    /// </summary>
    public bool BuildDesignTimeOutput(String aMoniker, out string aOutput)
    {
      aOutput = "";
      bool lRes;
      try
      {
        var oInfo = mDesignTimeDelegates[aMoniker];
        if (oInfo == null)
        	throw new Exception(String.Format(BranoMex.Prirara.VisualStudio.Properties.Resources.strInvalid_output_moniker_0, aMoniker));
        // Assembly name is the delegate's unique name plus the moniker's file name, e.g. unique
        // name Proj and moniker C:\p\Form1.pas give Proj.Form1.pas, so the descriptor's codebase
        // reads Proj.Form1.pas.dll.
        var sBDTOuniqueName = string.Format("{0}.{1}", oInfo.mUniqueName, System.IO.Path.GetFileName(aMoniker));
        var sBDTOpath= System.IO.Path.GetDirectoryName(oInfo.mPath);
        IVsSolutionBuildManager lManager = (IVsSolutionBuildManager)Package.GetGlobalService(typeof(IVsSolutionBuildManager));

        IVsProjectCfg[] lConfigs = new IVsProjectCfg[1];
        lManager.FindActiveProjectCfg(IntPtr.Zero, IntPtr.Zero, mHierarchy, lConfigs);
        string lConfig;
        lConfigs[0].get_DisplayName(out lConfig);
        
		sBDTOpath = Path.Combine(sBDTOpath, "obj");
        
        if (lConfig.Contains("|")) 
          lConfig = lConfig.Substring(0, lConfig.IndexOf('|'));
        sBDTOpath = Path.Combine(sBDTOpath, lConfig);
        sBDTOpath = Path.Combine(sBDTOpath, "TempPE");
        Directory.CreateDirectory(sBDTOpath);
        
        //snapshot_id must be increased every time when application is started to force
        //reloading of assembly
        oInfo.snapshot++;
        // Folder and name are HTML-encoded because they are written into XML attribute values.
        aOutput = string.Format(
  "<root> <Application private_binpath=\"{0}\"/> <Assembly codebase=\"{1}.dll\" name=\"{1}\" version=\"1.0.0.0\" snapshot_id=\"{2}\" replaceable=\"True\" /> </root>",
          HttpUtility.HtmlEncode(sBDTOpath), HttpUtility.HtmlEncode(sBDTOuniqueName), oInfo.snapshot);
        //We create a new project with everything necessary and build it
        PriraraProject lXProj = new PriraraProject();
        lXProj.AddConfiguration().Name = "BDTO";
        lXProj.SetActiveConfiguration("BDTO");

        IPriraraProjectFile lPiF = lXProj.AddFile();
        lPiF.Filename = aMoniker;
        lPiF.BuildAction = BuildAction.Compile;
        foreach (var lOtherDelegate in mDesignTimeDelegates.Values)
          if (lOtherDelegate != oInfo && lOtherDelegate.mUsed)
          {
            lPiF = lXProj.AddFile();
            lPiF.Filename = lOtherDelegate.mFilePath;
            lPiF.BuildAction = BuildAction.Compile;
          }
        lXProj.Options.ProjectType = ProjectType.Library;
        // Each project reference is resolved through FullPath and given .dll when its extension is
        // anything else, e.g. a path ending in System.Xml gains .dll.
        foreach (var fN in Project.References.Keys)
        {
          string fullPath = FullPath(fN);
          if (Path.GetExtension(fullPath).ToLower() != ".dll")
            fullPath = fullPath + ".dll";

          IPriraraProjectReference lR = lXProj.AddReference();
          lR.AssemblyName = fullPath;
        }
        lXProj.GetActiveConfiguration().OutputPath = sBDTOpath;
        lXProj.GetActiveConfiguration().GeneratePDB = true;
        lXProj.GetActiveConfiguration().GenerateMDB = false;
        lXProj.GetActiveConfiguration().TreatWarningsAsErrors = false;
        
        lXProj.Options.AssemblyName = sBDTOuniqueName;
        lXProj.Options.EnableDefaultClasses = false;
        lXProj.Options.AllowLegacyCreate = false;
        lXProj.Options.AllowLegacyWith = false;
        lXProj.Options.NoRequireOutParam = false;

        var lCompiler = new global::Build.ProjectCompiler();
        lCompiler.OutputPath = lXProj.GetActiveConfiguration().OutputPath;
        // The compiler's boolean result becomes the return value; it is reached only when nothing
        // above threw.
        lRes = lCompiler.BuildProjectWithLogger(lXProj, null, false);
        lCompiler = null;
        lXProj = null;
      }
      catch (Exception)
      {
        lRes = false;
      }
      return lRes;
    }

    #region General
    /// <summary>
    /// Builds the code model for aFileName, reads DontLoadXMLDoc under the product's key in HKLM
    /// (an absent key or value, or an empty one, leaves XML doc checking on), sets tight name
    /// matching globally and registers the instance, replacing any earlier one for the same file.
    /// </summary>
    public ProjectInfo(string aFileName, IVsHierarchy aHier)
    {
      mProjectFile = aFileName;
      Project = new MonoPathProvider(aFileName, null);
      mHierarchy = aHier;
      var lKey = Registry.LocalMachine.OpenSubKey(@"Software\BranoMex\Prirara");
      object lVal = lKey != null ? lKey.GetValue("DontLoadXMLDoc", "") : "";
      Project.CheckXmlDocOnLoad = (lVal.ToString() == ""); // this will be a user set setting to speed up the loading of the project.
      CodeModelConstants.UseTightNameMatch = true;
      mProjectInfos[aFileName] = this;
    }
    #endregion

    private string mProjectFile;

    /// <summary>
    /// Walks each subkey of aKeyName under HKLM: a subkey with a ValueName value points by its
    /// default value to another key whose named value holds the folder; otherwise its own default
    /// value is the folder, with All Assemblies In as fallback. The first folder that contains asub
    /// wins and the full file path is returned; null when none does or the base key is absent.
    /// </summary>
    private static string GetAssemblyDir(String asub, String aKeyName)
    {
      using (RegistryKey lBaseKey = Registry.LocalMachine.OpenSubKey(aKeyName))
      {
        if (lBaseKey != null)
        {
          String[] lKeyNames = lBaseKey.GetSubKeyNames();
          foreach (String lItemName in lKeyNames)
          {
            using (RegistryKey lItemKey = lBaseKey.OpenSubKey(lItemName))
            {
              String lInstall = "";
              String lValueName = lItemKey.GetValue("ValueName") as String;
              if (lValueName != null)
              {
                String lItemDir = lItemKey.GetValue("") as String;
                using (RegistryKey lItemPathKey = Registry.LocalMachine.OpenSubKey(lItemDir))
                {
                  if (lItemPathKey != null)
                    lInstall = lItemPathKey.GetValue(lValueName) as String;
                }
              }
              else
              {
                lInstall = lItemKey.GetValue("") as String;
              }
              if (String.IsNullOrEmpty(lInstall))
                lInstall = lItemKey.GetValue("All Assemblies In") as String;
              if (!String.IsNullOrEmpty(lInstall))
              {
                lInstall = Path.Combine(lInstall, asub);
                if (File.Exists(lInstall))
                  return lInstall;
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// The project folder wins at once with a $(Project) prefix (skipped when aProjectDir is
    /// empty); otherwise the registry folder lists are tried in the order below, but a file in the
    /// framework folder still overrides any registry hit with a $(Framework) prefix, e.g. a.dll
    /// found in both gives $(Framework)\a.dll.
    /// </summary>
    public static string FindAssemblyFolderPath(string aFile, string aProjectDir, string aFrameworkDir)
    {
      if (aProjectDir != "" && File.Exists(Path.Combine(aProjectDir, aFile)))
        return "$(Project)\\" + aFile;
      string lResult;
      lResult = GetAssemblyDir(aFile, FileUtils.GetVisualStudioRegistryPath() + "\\AssemblyFolders");
      if (lResult == null)
        lResult = GetAssemblyDir(aFile, "SOFTWARE\\Microsoft\\.NETFramework\\AssemblyFolders");
      // Uses the first three parts of the running CLR version in the key name.
      if (lResult == null)
        lResult = GetAssemblyDir(aFile, String.Format("SOFTWARE\\Microsoft\\.NETFramework\\v{0}\\AssemblyFoldersEx", Environment.Version.ToString(3)));
      if (lResult == null)
        lResult = GetAssemblyDir(aFile, "SOFTWARE\\Microsoft\\Microsoft SDKs\\Silverlight\\v2.0\\AssemblyFoldersEx");
      if (lResult == null)
        lResult = GetAssemblyDir(aFile, FileUtils.GetVisualStudioRegistryPath() + "\\Projects\\{656346D9-4656-40DA-A068-22D5425D4639}\\AssemblyFolders");
      if (File.Exists(Path.Combine(aFrameworkDir, aFile)))
        return "$(Framework)\\" + aFile;
      return lResult;
    }

    /// <summary>
    /// A leading '*' is dropped and the text before the first ", " gets .dll, e.g. *System.Xml,
    /// Version=... gives System.Xml.dll; without a comma the rest is used as is, with no extension
    /// added.
    /// </summary>
    public static string ResolveAssemblyPath(string aName, string aProjectDir, string aFrameworkDir)
    {
      int lStart = aName.StartsWith("*") ? 1 : 0;
      int lComma = aName.IndexOf(", ");
      string lFile;
      if (lComma >= 0)
        lFile = aName.Substring(lStart, lComma - lStart) + ".dll";
      else
        lFile = aName.Substring(lStart);
      return FindAssemblyFolderPath(lFile, aProjectDir, aFrameworkDir);
    }

    public ItemKind GetFileModel(string aFileName, bool aUpdateCode)
    {
      return Project.AddFile(aFileName, aUpdateCode);
    }

    /// <summary>
    /// Looks the type up by normalized name and, with an empty member name, jumps to its first
    /// source node. Otherwise members are tried in a fixed order, first hit wins: instance methods
    /// matched by signature, property, first event accessor and field, then the same four kinds
    /// among statics, and last constants. Nothing happens when no type or member is found.
    /// </summary>
    public void NavigateToSymbol(string aTypeName, string aMemberName, string aSignature)
    {
      TypeEntry lType = Project.FindType(NameUtils.NormalizeName(aTypeName));
      if (lType == null)
        return;
      if (aMemberName == "")
      {
        TextViewNavigator.NavigateToSpan((lType as MetadataType).get_SourceNodes(0));
        return;
      }
      aMemberName = NameUtils.NormalizeName(aMemberName);
      ElementList lList = new ElementList();
      MemberVisibility lVisibility = MemberVisibility.All;
      MetadataMember lMember = null;
      lType.GetMethods(lVisibility, aMemberName, lList);
      if (lList.Count > 0)
      {
        for (int i = 0; i < lList.Count; i++)
        {
          // Overloads share a name, so only the method whose signature text equals aSignature is
          // taken.
          if (Project.GetSignature((MethodEntry)lList.ItemAt(i)) == aSignature)
          {
            lMember = lList.ItemAt(i) as MetadataMember;
            break;
          }
        }
      }
      if (lMember == null)
      {
        PropertyEntry lProperty = lType.GetPropInfo(lVisibility, aMemberName);
        if (lProperty != null)
          lMember = lProperty as MetadataMember;
      }
      if (lMember == null)
      {
        lList.Clear();
        lType.GetEventProcs(lVisibility, aMemberName, EventAccessorKind.None, lList);
        if (lList.Count > 0)
          lMember = lList.ItemAt(0) as MetadataMember;
      }
      if (lMember == null)
      {
        VariableEntry lVar = lType.GetVar(lVisibility, aMemberName);
        lMember = lVar as MetadataMember;
      }
      if (lMember == null)
      {
        lList.Clear();
        lType.GetStaticMethods(lVisibility, aMemberName, lList);
        for (int i = 0; i < lList.Count; i++)
        {
          if (Project.GetSignature((MethodEntry)lList.ItemAt(i)) == aSignature)
          {
            lMember = lList.ItemAt(i) as MetadataMember;
            break;
          }
        }
      }
      if (lMember == null)
      {
        PropertyEntry lProperty = lType.GetStaticPropInfo(lVisibility, aMemberName);
        lMember = lProperty as MetadataMember;
      }
      if (lMember == null)
      {
        lList.Clear();
        lType.GetStaticEventProcs(lVisibility, aMemberName, EventAccessorKind.None, lList);
        if (lList.Count > 0)
          lMember = lList.ItemAt(0) as MetadataMember;
      }
      if (lMember == null)
      {
        VariableEntry lVar = lType.GetStaticVar(lVisibility, aMemberName);
        lMember = lVar as MetadataMember;
      }
      if (lMember == null)
      {
        ConstantEntry lConst = lType.GetConst(lVisibility, aMemberName);
        lMember = lConst as MetadataMember;
      }
      if (lMember != null)
      {
        NavigationContext lContext = new NavigationContext();
        SyntaxNode lNode = lMember.Node;
        // A member found inside a method implementation is moved to its declaration when
        // BufferUtil finds one; otherwise a class member's name node, or its whole declaration, is
        // the target.
        SyntaxNode lMethod = lNode.FindParent(NodeKind.MethodImplementation);
        if (lMethod != null)
        {
          SyntaxNode lDeclaration = BufferUtil.FindDeclaration((ClassMemberNode)lMethod, Project, lContext);
          if (lDeclaration != null)
            lNode = lDeclaration;
        }
        else
        {
          ClassMemberNode lClassMember = lNode.FindParent(NodeKind.ClassMember) as ClassMemberNode;
          if (lClassMember != null)
          {
            if (lClassMember.Declaration.NameNode != null)
              lNode = lClassMember.Declaration.NameNode;
            else
              lNode = lClassMember.Declaration;
          }
        }
        TextViewNavigator.NavigateToSpan(lNode);
      }
    }

    /// <summary>
    /// Normalizes aPath in place and returns true only when it resolves and the model does not
    /// already hold it. A display name (leading '*' or containing ", Version=") goes through
    /// ResolveAssemblyPath and is made relative and normalized; a bare file name gets .dll unless
    /// it ends in .dll or .exe, is searched, and gains a $(Project)\ prefix when relative and
    /// macro-free; any other path is accepted as written when it exists after macro expansion.
    /// </summary>
    private bool InternalAddReference(ref string aPath, string aProjectFile)
    {
      string lRealPath = null;
      string lProjPath = "";
      if (!String.IsNullOrEmpty(aProjectFile))
        lProjPath = Path.GetDirectoryName(aProjectFile);
      var lFrameWorkDir = Utilities.FileUtils.ExpandPathMacros(Project.FrameworkFolder, lProjPath, Project.FrameworkFolder);
      string lOutPut;
      if (aPath.StartsWith("*") || (aPath.IndexOf(", Version=", StringComparison.InvariantCultureIgnoreCase) != -1))        //name reference
      {
        lRealPath = ResolveAssemblyPath(aPath, lProjPath, lFrameWorkDir);
        if (lRealPath != null)
        {
          lRealPath = Utilities.FileUtils.MakeRelativePath(lRealPath, aProjectFile);
          Utilities.FileUtils.NormalizeReferenceName(ref lRealPath, out lOutPut, aProjectFile, lFrameWorkDir);
        }
      }
      else if (Path.GetFileName(aPath) == aPath)
      {  //just a plain name?
        var ext = Path.GetExtension(aPath);
        if (ext != ".dll" && ext != ".exe")
          aPath += ".dll";

        lRealPath = FindAssemblyFolderPath(aPath, lProjPath, lFrameWorkDir);
        if (lRealPath != null)
        {
          lRealPath = Utilities.FileUtils.MakeRelativePath(lRealPath, aProjectFile);
          if (!Path.IsPathRooted(lRealPath) && !lRealPath.StartsWith("$("))
            lRealPath = "$(Project)\\" + lRealPath;
        }
      }
      else
      {
        var lTemp = Utilities.FileUtils.ExpandPathMacros(aPath, aProjectFile, lFrameWorkDir);
        if (File.Exists(lTemp))
          lRealPath = aPath;
      }
      // On failure aPath keeps its input, except that a bare name may already have gained .dll
      // above.
      if (lRealPath != null)
        aPath = lRealPath;
      else
        return false;

      if (Project.HasReference(aPath))
        return false;
      return true;
    }
    /// <summary>
    /// aPath receives the normalized name even on failure, except when FindReference already knows
    /// it, where aPath is empty; aNameSpace gets the added assembly's simple name.
    /// </summary>
    public void AddReferenceEx2(string aFileName, out string aPath, out string aNameSpace, string aProjectFile, bool aAddExternal, out bool aOk)
    {
      aOk = true;
      aNameSpace = "";

      if (InternalAddReference(ref aFileName, aProjectFile))
      {
        if (Project.FindReference(aFileName) != null)
        {
          aOk = false;
          aPath = "";
          return;
        }
        AssemblyName referencedAssemblyName = Project.AddReference(aFileName, aAddExternal);
        if (referencedAssemblyName != null)
          aNameSpace = referencedAssemblyName.Name;
        else
          aOk = false;
      }
      else
        aOk = false;
      aPath = aFileName;
    }

    /// <summary>
    /// Same steps as AddReferenceEx2, but aFileName is updated through ref and holds the normalized
    /// name on every path.
    /// </summary>
    public void AddReferenceEx(ref string aFileName, ref string aNameSpace, string aProjectFile, bool aAddExternal, out bool aOk)
    {
      aOk = true;
      aNameSpace = "";

      if (InternalAddReference(ref aFileName, aProjectFile))
      {
        if (Project.FindReference(aFileName) != null)
        {
          aOk = false;
          return;
        }
        AssemblyName referencedAssemblyName = Project.AddReference(aFileName, aAddExternal);
        if (referencedAssemblyName != null)
          aNameSpace = referencedAssemblyName.Name;
        else
          aOk = false;
      }
      else
        aOk = false;
      
    }

    /// <summary>
    /// Unlike the two Ex variants there is no FindReference check and no namespace output.
    /// </summary>
    public void AddReference(string aFileName, string aProjectFile, bool aAddExternal, out bool aOk)
    {
      aOk = true;
      if (InternalAddReference(ref aFileName, aProjectFile))
      {
        AssemblyName referencedAssemblyName = Project.AddReference(aFileName, aAddExternal);
        if (referencedAssemblyName == null)
          aOk = false;
      }
      else
        aOk = false;
      return;
    }


    public void DeleteReference(string aRef)
    {
      Project.AssemblyHasBeenDeleted(aRef);
    }
    /// <summary>
    /// Empty unless GetInfo knows an assembly name for the reference; the path itself comes from
    /// AssemblyFullPath.
    /// </summary>
    public string FullPath(string aRef)
    {
      AssemblyName lInfo = GetInfo(aRef);
      if (lInfo == null)
        return "";
      return Project.AssemblyFullPath(aRef);
    }

    //{ The method used to determine whether an item should be added to the dist folder or not . . . }
    private bool IsInGac(String it)
    {
      // Queries by full display name; the size preset in CbAssemblyInfo counts as found when it is
      // still non-zero after the call, and any exception from the call means false.
      IAssemblyCache t;
      CreateAssemblyCache(out t, 0);
      AssemblyInfo lRes = new AssemblyInfo();
      lRes.CbAssemblyInfo = (UInt32)Marshal.SizeOf(typeof(AssemblyInfo));
      try
      {
        t.QueryAssemblyInfo(3, it, ref lRes);
        return (lRes.CbAssemblyInfo != 0);
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// One-entry cache: consecutive calls with the same reference reuse the last AssemblyName, so
    /// the run of getters on one reference asks the model once; a null result is reused the same
    /// way.
    /// </summary>
    private AssemblyName GetInfo(string aRef)
    {
      if (mLastRef != aRef)
      {
        mLastRef = aRef;
        mLastAN = Project.AssemblyNameOf(aRef);
      }
      return mLastAN;
    }
    private string mLastRef;
    private AssemblyName mLastAN;

    #region Old designer support
    /// <summary>
    /// Rebuilds the moniker set first, then returns its keys as a string array.
    /// </summary>
    public object GetDesignTimeOutputMonikers()
    {
      RefreshDesignTimeOutputMonikers();
      string[] lRes = new string[mDesignTimeDelegates.Count];
      mDesignTimeDelegates.Keys.CopyTo(lRes, 0);
      return lRes;
    }

    /// <summary>
    /// BlockToggle and UnblockToggle bracket the rescan of all DTE project items; an attached
    /// project node is required.
    /// </summary>
    public void RefreshDesignTimeOutputMonikers()
    {
      EnvDTE.Project lProj = mProjectNode.GetDTEProject();
      mDesignTimeDelegates.BlockToggle();
      ProcessProjectItemsDesignTimeMoniker(lProj.ProjectItems);
      mDesignTimeDelegates.UnblockToggle();
    }
    
    /// <summary>
    /// For items whose Kind equals the given GUID it reads CustomTool, errors leaving it empty.
    /// When the tool is a single-file or ambient generator, the first .pas child becomes a delegate
    /// keyed by its file name, with CustomToolNamespace or, when that is empty, DefaultNamespace;
    /// an existing entry is marked used instead. Only items with no tool are recursed into.
    /// </summary>
    void ProcessProjectItemsDesignTimeMoniker(ProjectItems aItems)
    {
      if (aItems == null) return;
      foreach (ProjectItem lItem in aItems)
      {
        string lTool = "";
        try
        {
          if (lItem.Kind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")
            lTool = (string)lItem.Properties.Item("CustomTool").Value;
        }
        catch
        {}
        if (lTool != "")
        {
          bool lGenerator = Utilities.FileUtils.IsAmbientCodeGenerator(lTool);
          if (Utilities.FileUtils.IsSingleFileGenerator(lTool) || lGenerator)
          {
            ProjectItems in_lItem_ProjectItems;
            in_lItem_ProjectItems = lItem.ProjectItems;
            if (in_lItem_ProjectItems != null)
            {
              foreach (ProjectItem lOut in in_lItem_ProjectItems)
              {
                // Index 1 is the first entry of DTE's 1-based file name list.
                var lFileName = lOut.get_FileNames(1);
                string lExt = Path.GetExtension(lFileName);
                if (lExt.ToLower() == ".pas")
                {
                  string lNameSpace = ((object)lItem.Properties.Item("CustomToolNamespace").Value).ToString();
                  if (lNameSpace == "")
                    lNameSpace = ((object)lItem.Properties.Item("DefaultNamespace").Value).ToString();
                  DesignTimeDelegate lInfo;
                  if (mDesignTimeDelegates.TryGetValue(lFileName, out lInfo))
                    mDesignTimeDelegates[lFileName].used = true;
                  else
                    mDesignTimeDelegates.Add(lFileName, new DesignTimeDelegate(lOut, lNameSpace, lGenerator));                  
                  break;
                }
              }
            }
          }
        }
        else
          ProcessProjectItemsDesignTimeMoniker(lItem.ProjectItems);
      }
    }
    #endregion

    /// <summary>
    /// Case-insensitive, so project paths differing only in letter case share one entry.
    /// </summary>
    private static Dictionary<string, ProjectInfo> mProjectInfos = new Dictionary<string, ProjectInfo>(StringComparer.InvariantCultureIgnoreCase);

    public IVsEnumDependencies GetDependencyEnumerator()
    {
      return mDepInfo;
    }

    public string ConvertFileNameToIdentifier(string filename)
    {
      return global::Build.ProjectCompiler.ToIdentifier(filename, "");
    }

    /// <summary>
    /// A tool counts as a generator when it is either single-file or ambient; the CLSID is looked
    /// up regardless.
    /// </summary>
    public void GetGeneratorInformation(string aGenerator, out bool aIsSingleFileGenerator, out bool aIsAmbientGenerator, out bool aIsGenerator, out Guid aCLSID)
    {
      aIsSingleFileGenerator = FileUtils.IsSingleFileGenerator(aGenerator);
      aIsAmbientGenerator = FileUtils.IsAmbientCodeGenerator(aGenerator);
      aIsGenerator = aIsSingleFileGenerator || aIsAmbientGenerator;
      aCLSID = FileUtils.GetGeneratorClsid(aGenerator);
    }

    /// <summary>
    /// Throws ArgumentException when no generator key exists for the extension, with aGenerator
    /// left empty.
    /// </summary>
    public void GetDefaultGenerator(string aFileName, out string aGenerator)
    {
      string lExtension = Path.GetExtension(aFileName);
      RegistryKey lKey = FileUtils.OpenGeneratorKey(lExtension, false);
      aGenerator = "";
      if (lKey == null)
        throw new ArgumentException();
      aGenerator = lKey.GetValue("").ToString();
    }

    /// <summary>
    /// The instance comes from the project node by the generator's CLSID, so mProjectNode must be
    /// set.
    /// </summary>
    public void CreateGeneratorInstance(string aGenerator, out bool aIsSingleFileGenerator, out bool aIsAmbientGenerator, out bool aIsGenerator, out IVsSingleFileGenerator aInstance)
    {
      Guid lCLSID;
      GetGeneratorInformation(aGenerator, out aIsSingleFileGenerator, out aIsAmbientGenerator, out aIsGenerator, out lCLSID);
      aInstance = GetGenerator(lCLSID);
    }

    /// <summary>
    /// Clears the static view registry and, when the misc-files solution flag is set, empties and
    /// drops the misc-files project before resetting MiscFilesSolution.
    /// </summary>
    public void CloseMiscFilesProject()
    {
      ViewRegistry.Instance = null;
      if (SettingsHolder.mMiscSolution)
      {
        SettingsHolder.mMiscFilesProject.ClearFileList();
        SettingsHolder.mMiscFilesProject = null;
      }
      MiscFilesSolution.Reset();
    }
    /// <summary>
    /// File lists are cleared while Project still refers to the model, then the references are
    /// nulled, the document-table subscription from Open is released by its cookie, a full
    /// collection runs and the instance leaves the static map; members that touch Project or
    /// mDepInfo fail after this.
    /// </summary>
    public void Close()
    {
      SingleFileGenerator.FileRegistry.Clear();
      MonoPathProvider.InitAssemblies();
      Project.ClearFileList();
      mProjectNode = null;
      Project = null;
      mHierarchy = null;
      mDepInfo.Clear();
      mDepInfo = null;
      mDesignTimeDelegates = null;
      IVsRunningDocumentTable lTable = (IVsRunningDocumentTable)Package.GetGlobalService(typeof(SVsRunningDocumentTable));
      lTable.UnadviseRunningDocTableEvents(runningDocTableHandle);
      DesignerTaskProvider.ClearProviders();
      GC.Collect(GC.MaxGeneration);
      mProjectInfos.Remove(mProjectFile);
    }

    public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Every finished solution build refreshes the project view through RefreshProject.
    /// </summary>
    public int UpdateSolution_Done(int aSucceeded, int aModified, int aCancelCommand)
    {
      RefreshProject();
      return VSConstants.S_OK;
    }
    public int UpdateSolution_Cancel()
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Resets the provider's assemblies at the start of every solution build.
    /// </summary>
    public int UpdateSolution_Begin(ref int pfCancelUpdate)
    {
      MonoPathProvider.InitAssemblies();
      return VSConstants.S_OK;
    }

    public int UpdateProjectCfg_Done(IVsHierarchy aHierProj, IVsCfg aCfgProj, IVsCfg aCfgSln, uint dwAction, int fSuccess, int fCancel)
    {
      return VSConstants.S_OK;
    }

    public int UpdateProjectCfg_Begin(IVsHierarchy aHierProj, IVsCfg aCfgProj, IVsCfg aCfgSln, uint dwAction, ref int fCancel)
    {
      return VSConstants.S_OK;
    }
    /// <summary>
    /// Acts when no hierarchy is given or it carries this project's GUID, and only once loading is
    /// over: resets assemblies, puts the model in loading state, rereads properties
    /// (re-initialising references when the framework folder changed), refreshes generated XAML
    /// files, ends loading and opens FilesToOpen when set. Unlike Loading_set, generated files are
    /// refreshed before Project.Loading is cleared.
    /// </summary>
    public int OnActiveProjectCfgChange(IVsHierarchy aNewHierarchy)
    {
      Guid lOurGuid, lNewGuid;
      bool lRelevant = true;
      if (aNewHierarchy != null)
      {
        mHierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out lOurGuid);
        aNewHierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out lNewGuid);
        lRelevant = lOurGuid == lNewGuid;
      }
      if (lRelevant && !mLoading)
      {
        MonoPathProvider.InitAssemblies();
        Project.Loading = true;

        if (ReadProjectProperties() && this.mProjectNode != null)
        {
          mProjectNode.ReInitRefs();
          mProjectNode.RescanRefs(true);
        }
        UpdateExternalFiles();
        Project.Loading = false;
        if (FilesToOpen != null && FilesToOpen.Length > 0)
          mProjectNode.OpenFiles(FilesToOpen);
      }
      return VSConstants.S_OK;
    }

    public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
    {
      return VSConstants.S_OK;
    }

    public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
    {
      return VSConstants.S_OK;
    }

    public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
    {
      return VSConstants.S_OK;
    }

    public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Looks the saved document up; when it belongs to this hierarchy and a node is attached, the
    /// node handles the save by item id. A non-null doc data pointer from GetDocumentInfo is
    /// released whether or not the document is ours.
    /// </summary>
    public int OnAfterSave(uint docCookie)
    {
      IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
      IntPtr ptr = IntPtr.Zero;
      IVsHierarchy pHier;
      uint Id;
      uint dwRDTLockType, dwReadLocksRemaining, dwEditLocksRemaining;
      string documentMoniker;
      if (rdt.GetDocumentInfo(docCookie, out dwRDTLockType, out dwReadLocksRemaining, out dwEditLocksRemaining, out documentMoniker, out pHier, out Id, out ptr) == VSConstants.S_OK)
      {
        if (pHier == mHierarchy && mProjectNode != null)
          mProjectNode.DoAfterFileSave(Id);
        if (ptr != IntPtr.Zero)
          Marshal.Release(ptr);
      }

      return VSConstants.S_OK;
    }

    public int OnBeforeSave(uint docCookie)
    {
      return VSConstants.S_OK;
    }

    public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
    {
      return VSConstants.S_OK;
    }

    public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Asks the compiler once whether it supports Project.Platform and caches the answer; the
    /// method returns true exactly when that cached answer is true.
    /// </summary>
    public bool DisableDebugLaunch()
    {
      if (mDisableDebugLaunch == null)
      {
        VSPriraraCompilerFactory fact = new VSPriraraCompilerFactory();
        IVSPriraraCompiler comp = fact.GetCompiler();
        mDisableDebugLaunch = comp.IsSupported(Project.Platform);
      }
      return mDisableDebugLaunch == true;
    }

    public bool MonoIsPresent()
    {
      return global::Build.ProjectCompiler.IsMono;
    }
  }
}
