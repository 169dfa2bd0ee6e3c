/*
 * Integrates the ECO framework into Visual Studio as a package. On Initialize, EcoVsPackage hooks
 * the toolbox events, registers the ECO design-time services once through EcoAssemblyInitializer,
 * installs two menu commands through EcoMenuHandler, and listens for opened projects. Toolbox
 * refreshes go through EcoToolBoxHandler, which removes and then re-adds the components of several
 * ECO assemblies under named categories. When a project opens, CheckEco4Project looks for ECO 4
 * references and, if the user agrees, retargets the projects, swaps references and rewrites text
 * in some files. The remaining classes host the shared ContextController UI in a tool window and
 * adapt Visual Studio objects to ECO interfaces.
 */
using System;
using System.Collections.Generic;
using Eco.Ide;
using Eco.Handles;
using Eco.Web.UI.WebControls;
using Eco.Persistence.Design;
using Eco.Persistence;
using Eco.Handles.Design;
using Eco.Web.Design;
using System.Windows.Forms;
using Eco.Persistence.Oracle.Design;
using Eco.Persistence.SqlServer.Design;
using Eco.Tree;
using Eco.Persistence.MySql.Design;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using System.Globalization;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using System.CodeDom;
using System.CodeDom.Compiler;
using Eco.Persistence.SqlServer;
using Eco.Persistence.Oracle;
using Eco.Persistence.MySql;
using Eco.Interfaces;
using Eco.Web;
using Microsoft.VisualStudio.Designer.Interfaces;

namespace Eco.Ide.VS2005
{
    /// <summary>
    /// Hosts the root control of the ContextController singleton so the tool window pane has a
    /// WinForms control to return as its window.
    /// </summary>
    internal class ContextAgentControl : UserControl
    {
        private Control m_ContextAgentPanel;

        public ContextAgentControl()
            : base()
        {
            // The panel comes from the shared controller, so every ContextAgentControl works with
            // the same controller instance.
            m_ContextAgentPanel = ContextController.Instance.GetRootControl();
            m_ContextAgentPanel.Dock = DockStyle.Fill;
            m_ContextAgentPanel.Parent = this;
            Controls.Add(m_ContextAgentPanel);
        }

    }

    /// <summary>
    /// The Guid identifies this tool window type; the package's ProvideToolWindow attributes and
    /// the FindToolWindow call in EcoMenuHandler both refer to it by type.
    /// </summary>
    [Guid("29feb71b-c8f3-493b-b20b-2160ce46ffd9")]
    class ContextAgentPane : ToolWindowPane
    {
        Control control = null;

        /// <summary>
        /// Passing null to the base constructor gives the pane no service provider at construction
        /// time; the control is built here so that Window can return it once the shell asks for it.
        /// </summary>
        public ContextAgentPane() : base(null) {
            System.Diagnostics.Trace.WriteLine(string.Format(
                CultureInfo.CurrentCulture, "Entering constructor for class {0}.",
                GetType().Name));

            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            control = new ContextAgentControl();
        }

        /// <summary>
        /// The shell shows whatever this property returns, which is the ContextAgentControl made in
        /// the constructor.
        /// </summary>
        public override IWin32Window Window
        {
            get { return control; }
        }

        /// <summary>
        /// Runs once the shell has created the frame; it sets the caption and then calls
        /// RefreshList with no event arguments.
        /// </summary>
        public override void OnToolWindowCreated() {
            base.OnToolWindowCreated();

            EcoVsPackage p = (EcoVsPackage)this.Package;

            Caption = "ContextAgent";

            this.RefreshList(this, null);
        }

        public override void OnToolBarAdded() {
            base.OnToolBarAdded();
        }

        private void RefreshList(object sender, EventArgs arguments) {
        }

    }

    /// <summary>
    /// Searches a project's item tree for an item that owns a given file path.
    /// </summary>
    static class ProjectFileFinder {
        internal static bool ContainsFile(string fileName, Project project) {
            return LocateFile(fileName, project) != null;
        }

        internal static ProjectItem LocateFile(string fileName, Project project) {
            return LocateInProjectItems(project.ProjectItems, fileName);
        }

        /// <summary>
        /// Walks the tree depth first and returns the first item found; EnvDTE collections and
        /// file-name indexes are 1-based, so both loops start at 1 and include Count and FileCount.
        /// A null collection, as on a leaf item, ends that branch with null.
        /// </summary>
        private static ProjectItem LocateInProjectItems(ProjectItems projectItems, string fileName) {
            if (projectItems == null) return null;
            for (int i = 1; i <= projectItems.Count; i++) {
                ProjectItem pi = projectItems.Item(i);
                for (short j = 1; j <= pi.FileCount; j++) {
                    // string.Equals here is an ordinal, case-sensitive comparison, so the path
                    // must match exactly, including the letter case of drive and folder names.
                    if (string.Equals(fileName, pi.get_FileNames(j)))
                        return pi;
                }
                ProjectItem piFound = LocateInProjectItems(pi.ProjectItems, fileName);
                if (piFound != null)
                    return piFound;
            }

            return null;
        }
    }

    /// <summary>
    /// Runs the ECO design-time registrations at most once per process, whatever the number of
    /// callers.
    /// </summary>
    static class EcoAssemblyInitializer
    {
        static bool m_IDERegisterExecuted;

        /// <summary>
        /// The registrations run in the order listed; if one throws, the ones after it are skipped
        /// and the exception text is shown in a warning box instead of failing the package load.
        /// </summary>
        internal static void EnsureIdeRegistered(EcoVsPackage package)
        {
            if (m_IDERegisterExecuted)
                return;

            try
            {
                Registration.IDERegister(package);
                Eco.Persistence.Design.Initialize.IDERegister();
                Eco.Persistence.Design.Registration.IDERegister();
                Eco.Persistence.Design.PMapperCreatorHandlerPMP.IDERegister();
                PMapperValidator.IDERegister();
                ConnectionsCreatorHandler.IDERegister();
                Type t;
                t = typeof(EcoDataSourceDesigner); //This will ensure that Eco.Web.Design is loaded
                Eco.Handles.Design.Registration.IDERegister();
                Eco.Web.Design.Registration.IDERegister();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Eco package load error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // The flag is set in finally, so a failed attempt also counts as executed and is
                // not retried on a later call.
                m_IDERegisterExecuted = true;
            }
        }


    }

    /// <summary>
    /// Adds the About and ContextAgent commands to the ECO tools menu command set of the owning
    /// package.
    /// </summary>
    class EcoMenuHandler : IDisposable
    {
        const int AboutEcoCommandId = 256;
        const int ContextAgentCommandId = 260;

        readonly EcoVsPackage owner;

        internal EcoMenuHandler(EcoVsPackage owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// If the package offers no OleMenuCommandService, no command is added and the method
        /// returns without error.
        /// </summary>
        public void InstallMenuItems()
        {
            OleMenuCommandService menuCommandService = owner.GetService<IMenuCommandService>() as OleMenuCommandService;

            if (menuCommandService == null)
                return;

            this.InstallEcoAbout(menuCommandService);
            this.InstallContextAgentMenuItem(menuCommandService);
        }

        void ResetEcoToolboxItems(object sender, EventArgs args)
        {
            owner.ResetToolboxItems();
        }

        /// <summary>
        /// Running the About command opens a modal AboutForm, which gets a callback that refreshes
        /// the package's toolbox items.
        /// </summary>
        void InstallEcoAbout(OleMenuCommandService menuCommandService)
        {
            CommandID menuCommandID = new CommandID(Guids.ecoVsToolsMenuCmdSet, AboutEcoCommandId);

            EventHandler execHandler = (sender, e) =>
            {
                new AboutForm(new EventHandler(this.ResetEcoToolboxItems)).ShowDialog();
            };
            OleMenuCommand menuCommand = new OleMenuCommand(execHandler, menuCommandID);
            menuCommandService.AddCommand(menuCommand);
        }

        /// <summary>
        /// The controller is initialized, registered and refreshed when the menu items are
        /// installed, not when the command runs, so it is ready before the window is first shown.
        /// </summary>
        void InstallContextAgentMenuItem(OleMenuCommandService menuCommandService)
        {
            IDesignerEventService ides = owner.GetService<IDesignerEventService>();
            ContextController.Instance.Initialize(ides);
            Eco.Handles.Design.Registration.ContextAgentRegistration();
            ContextController.Instance.Refresh();

            CommandID menuCommandID = new CommandID(Guids.ecoVsToolsMenuCmdSet, ContextAgentCommandId);
            EventHandler execHandler = (sender, e) => {
                // FindToolWindow with create set to true makes instance 0 of the pane on first use
                // and returns the same pane afterwards.
                ToolWindowPane window = owner.FindToolWindow(typeof(ContextAgentPane), 0, true);
                if (window == null)
                    throw new Exception("Can't find toolwindow for ContextAgent");

                IVsWindowFrame windowFrame = window.Frame as IVsWindowFrame;
                if (windowFrame == null)
                    throw new Exception("Can't find WindowFrame for ContextAgent");

                // ThrowOnFailure turns a failing HRESULT from Show into an exception.
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }; 
            OleMenuCommand menuCommand = new OleMenuCommand(execHandler, menuCommandID);
            menuCommandService.AddCommand(menuCommand);
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }

    /// <summary>
    /// Maintains the ECO toolbox entries, grouping components under two category names.
    /// </summary>
    static class EcoToolBoxHandler 
    {
        const string EcoCategory = "ECO 5.0";
        const string PersistenceCategory = "ECO 5.0 Persistence";
        /// <summary>
        /// Maps a toolbox item type name to a category that overrides the default category of its
        /// assembly.
        /// </summary>
        static Dictionary<string, string> ComponentCategories = new Dictionary<string, string>();
        
        /// <summary>
        /// Removing first and then adding means a refresh replaces existing ECO items rather than
        /// duplicating them.
        /// </summary>
        public static void RefreshToolboxItems(IToolboxService tbxService)
        {
            InstallRemoveToolboxItems(true, tbxService);
            InstallRemoveToolboxItems(false, tbxService);
        }

        /// <summary>
        /// With remove set, every toolbox item of the assembly is removed; otherwise each one is
        /// added under the override category for its type name, if any, or else under the given
        /// category. A null assembly is skipped.
        /// </summary>
        static void InstallRemoveToolboxItems(Assembly assembly, string category, bool remove, IToolboxService tbxService)
        {
            if (assembly == null)
                return;

            foreach (ToolboxItem ti in ToolboxService.GetToolboxItems(assembly, null))
            {
                if (remove)
                    tbxService.RemoveToolboxItem(ti);
                else
                {
                    string cat = category;
                    if (ComponentCategories.ContainsKey(ti.TypeName))
                        cat = ComponentCategories[ti.TypeName];
                    tbxService.AddToolboxItem(ti, cat);
                }
            }
        }


        /// <summary>
        /// The two override entries are rewritten on each call, so the map holds the same values
        /// however often the toolbox is refreshed. For example, an XML or memory persistence mapper
        /// found in the ElementHandle assembly would be listed under the persistence category
        /// instead of the main one.
        /// </summary>
        static void InstallRemoveToolboxItems(bool remove, IToolboxService tbxService)
        {
            ComponentCategories["Eco.Persistence.PersistenceMapperXml"] = PersistenceCategory;
            ComponentCategories["Eco.Persistence.PersistenceMapperMemory"] = PersistenceCategory;

            // Each block takes the assembly of one known type and processes all toolbox items in
            // it.
            Type t = typeof(ElementHandle);
            Assembly assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, EcoCategory, remove, tbxService);

            t = typeof(PersistenceMapperProvider);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, PersistenceCategory, remove, tbxService);

            t = typeof(PersistenceMapperSqlServer);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, PersistenceCategory, remove, tbxService);

            t = typeof(PersistenceMapperOracle);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, PersistenceCategory, remove, tbxService);

            t = typeof(PersistenceMapperMySql);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, PersistenceCategory, remove, tbxService);

            t = typeof(CurrencyManagerHandle);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, EcoCategory, remove, tbxService);

            t = typeof(EcoDataSource);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, EcoCategory, remove, tbxService);

            t = typeof(EcoTreeDefinitionHandle);
            assembly = t.Assembly;
            InstallRemoveToolboxItems(assembly, EcoCategory, remove, tbxService);
        }

    }

    /// <summary>
    /// Adapts the Visual Studio code DOM provider service to IDomProvider; GetCodeDom must run
    /// before WriteCodeDom, since the write uses the unit stored by the last parse.
    /// </summary>
    public class CodeDomProviderImpl : IDomProvider
    {
        private readonly System.CodeDom.Compiler.CodeDomProvider m_CodeDomProvier;
        private System.CodeDom.CodeCompileUnit m_ActiveDom;

        internal CodeDomProviderImpl(IServiceProvider sp)
        {
            IVSMDCodeDomProvider codeDomProviderService = sp.GetService(typeof(SVSMDCodeDomProvider)) as IVSMDCodeDomProvider;
            this.m_CodeDomProvier = codeDomProviderService.CodeDomProvider as System.CodeDom.Compiler.CodeDomProvider;
        }

        CodeCompileUnit IDomProvider.GetCodeDom()
        {
            this.m_ActiveDom = m_CodeDomProvier.Parse(null);
            return this.m_ActiveDom;
        }

        /// <summary>
        /// Clears m_ActiveDom before generating, so each parsed unit is written back once; a second
        /// WriteCodeDom without a new GetCodeDom passes the null field.
        /// </summary>
        void IDomProvider.WriteCodeDom()
        {
            System.CodeDom.CodeCompileUnit dom1 = this.m_ActiveDom;
            this.m_ActiveDom = null;
            this.m_CodeDomProvier.GenerateCodeFromCompileUnit(dom1, null, new System.CodeDom.Compiler.CodeGeneratorOptions());
        }

    }

    /// <summary>
    /// These attributes describe the package to the registration tools: load key, registry root,
    /// menu resource, the ContextAgent tool window and its visibility, toolbox items, and three
    /// auto-load contexts, so the package loads without a user command.
    /// </summary>
    [ProvideLoadKey("Standard", "5.0", "ECO", "RalleVex", 142)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0")]
    [ProvideMenuResource(1000, 6)]
    [ProvideToolWindow(typeof(ContextAgentPane), Style = VsDockStyle.Tabbed, Window = "B1E99781-AB81-11D0-B683-00AA00A3EE26")]
    [ProvideToolWindowVisibility(typeof(ContextAgentPane), "adfc4e63-0397-11d1-9f4e-00a0c911004f")]
    [InstalledProductRegistration(true, null, null, null)]
    [ProvideAutoLoad("adfc4e65-0397-11d1-9f4e-00a0c911004f")]
    [ProvideAutoLoad("adfc4e66-0397-11d1-9f4e-00a0c911004f")]
    [ProvideAutoLoad("93694fa0-0397-11d1-9f4e-00a0c911004f")]
    [ProvideToolboxItems(25)]
    [Guid(Guids.ecoVsPackagePkgString)]
    public class EcoVsPackage : Package, IVsInstalledProduct
    {
        public EcoVsPackage()
        {
        }

        /// <summary>
        /// The IVsInstalledProduct members each set their out value and return 0, the success
        /// HRESULT.
        /// </summary>
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 305;
            return 0;
        }


        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return 0;
        }


        public int OfficialName(out string pbstrName)
        {
            pbstrName = "ECO Visual Studio integration";
            return 0;
        }


        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "Visual Studio integration for ECO";
            return 0;
        }


        public int ProductID(out string pbstrPID)
        {
            pbstrPID = "5.0";
            return 0;
        }

        /// <summary>
        /// The TargetFramework property is compared as a plain integer: Framework20 is 131072 and
        /// Framework35 is 196613.
        /// </summary>
        private static int Framework20 =   0x00020000;
        private static int Framework35 =   0x00030005;


        private EcoMenuHandler m_EcoMenuHandler;

        /// <summary>
        /// Toolbox handlers are hooked before the /SETUP check, so the toolbox is still refreshed
        /// during a setup run, while menus, IDE registration and project monitoring are skipped
        /// then.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.ToolboxInitialized += this.RefreshToolbox;
            this.ToolboxUpgraded += this.RefreshToolbox;

            //Eco4 specific code, dont autorun designer when silent installing eco4
            string[] s = Environment.GetCommandLineArgs();
            for (int i = 0; i < s.Length; ++i)
            {
                string ss = s[i];
                if (ss.ToUpper() == "/SETUP")
                    return;

            }

            #region Menu Item
            m_EcoMenuHandler = new EcoMenuHandler(this);
            // The ECO design-time services are registered before the menu items are installed.
            EcoAssemblyInitializer.EnsureIdeRegistered(this);
            m_EcoMenuHandler.InstallMenuItems();
            #endregion

            (EcoIdeIntegration.GetService(typeof(IIdeService)) as IIdeService).ProjectOpened += this.ProjectOpened;
        }

        public void ProjectOpened(object sender, EventArgs args)
        {
            this.CheckEco4Project();
        }

        /// <summary>
        /// Opens the item in code view and replaces the text in its document; if the replace or
        /// close throws, the error is swallowed and the document stays open.
        /// </summary>
        void ReplaceText(EnvDTE.ProjectItem pi, string oldText, string newText, bool close)
        {
            pi.Open(EnvDTE.Constants.vsViewKindCode);
            if (pi.Document != null)
            {
                try
                {
                    pi.Document.ReplaceText(oldText, newText, 0);
                    if (close)
                        pi.Document.Close(vsSaveChanges.vsSaveChangesYes);
                }
                catch
                { 
                    //Just ignore document already open...
                    //Dont close it again...
                }
            }
        }

        /// <summary>
        /// Returns null when the project is null, its Object is not a VSProject, or reading Object
        /// throws.
        /// </summary>
        private VSProject GetVSProject(Project p)
        {
            try
            {
                if (p != null && p.Object is VSProject)
                    return p.Object as VSProject;
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects projects that target below Framework35 and reference Eco.Interfaces, then,
        /// after a confirmation unless force is true, sets their TargetFramework to Framework35.
        /// </summary>
        public void CheckDotNet2Project(bool force)
        {
            EnvDTE._DTE dte = GetService<EnvDTE._DTE>();
            List<Project> eco35Projects = new List<Project>();

            foreach (Project project in dte.Solution.Projects)
            {
                if (project.Properties == null)
                    continue;

                // If the value is null, ver keeps Framework20; if its text does not parse,
                // TryParse leaves ver at 0. Both are below Framework35, so such projects are still
                // examined.
                object o = project.Properties.Item("TargetFramework").Value;
                int ver = Framework20;
                if (o != null)
                    int.TryParse(o.ToString(), out ver);

                if (ver >= Framework35)
                    continue;

                VSProject vsProject = this.GetVSProject(project);
                if (vsProject != null)
                {
                    // A failing Name read on a reference is ignored so that one broken reference
                    // does not stop the scan; a project is added once per matching reference.
                    foreach (Reference r in vsProject.References)
                    {
                        try
                        {
                            if (r.Name == "Eco.Interfaces")
                                eco35Projects.Add(project);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (eco35Projects.Count > 0 && (force || MessageBox.Show("Eco projects needs to be upgraded to .net version 3.5", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK))
            {
                foreach (Project p in eco35Projects)
                {
                    p.Properties.Item("TargetFramework").Value = Framework35;
                }
            }
        }

        /// <summary>
        /// Looks for an Eco.Core reference in any project and offers an ECO 4 to ECO 5 upgrade,
        /// unless the user key stores ignoreupgrade under this solution's file name.
        /// </summary>
        public void CheckEco4Project()
        {
            EnvDTE._DTE dte = GetService<EnvDTE._DTE>();
            object o = EcoRegistry.GetEcoUserKey().GetValue(dte.Solution.FileName);
            if (o != null && o.ToString() == "ignoreupgrade")
                return;


            bool foundEcoProject = false;
            foreach (Project project in dte.Solution.Projects)
            {
                VSProject vsProject = this.GetVSProject(project);
                if (vsProject != null)
                {
                    foreach (Reference r in vsProject.References)
                    {
                        try
                        {
                            if (r.Name == "Eco.Core")
                                foundEcoProject = true;
                        }
                        catch
                        { 
                        }
                    }
                }
            }
            if (foundEcoProject)
            {
                // Choosing Yes upgrades every project in the solution, not only those that
                // reference Eco.Core.
                DialogResult dialogResult = MessageBox.Show("Eco4 project detected, do you want to upgrade it to Eco5?", "Eco upgrader", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (dialogResult == DialogResult.Yes)
                {
                    // StringDictionary keys are case-insensitive, so these names match references
                    // whatever their letter case.
                    System.Collections.Specialized.StringDictionary sd = new System.Collections.Specialized.StringDictionary();
                    sd.Add("Eco.Core", "");
                    sd.Add("Eco.Core.Persistence", "");
                    sd.Add("Eco.Persistence.Xml", "");
                    sd.Add("Eco.Persistence.Multi", "");
                    sd.Add("Eco.Ocl.ParserCore", "");
                    sd.Add("Elrevia.Delphi", "");

                    bool changedIntoLinqExtender = false;
                    foreach (Project project in dte.Solution.Projects)
                    {
                        if (project.Properties != null)
                        {
                            try
                            {
                                // Retargeting is tried on every project that has properties;
                                // projects that reject the value are skipped quietly.
                                project.Properties.Item("TargetFramework").Value = Framework35;
                            }
                            catch
                            {
                            }
                        }


                        VSProject vsProject = this.GetVSProject(project);
                        if (vsProject != null)
                        {
                            List<string> addRefList = new List<string>();

                            // References are removed while a copy of the collection is enumerated;
                            // the names to re-add are gathered first and added only after the loop
                            // ends.
                            List<Reference> refs = new List<Reference>();
                            foreach (Reference r in vsProject.References)
                                refs.Add(r);
                            foreach (Reference r in refs)
                            {
                                if (sd.ContainsKey(r.Name))
                                {
                                    // Listed assemblies are removed and not re-added.
                                    r.Remove();
                                }
                                else if (r.Name.StartsWith("Eco.") && (r.PublicKeyToken == "46A833BE9E90DE8C" || r.PublicKeyToken == ""))
                                {
                                    string name = r.Name;
                                    r.Remove();
                                    addRefList.Add(name+".dll");
                                }
                            }
                            foreach (string s in addRefList)
                            {
                                vsProject.References.Add(s);
                            }
                            // Eco.LinqExtender.dll is added to each VSProject, whether or not it
                            // referenced ECO.
                            vsProject.References.Add("Eco.LinqExtender.dll");
                        }

                        // Only top-level project items are checked; files inside folders are not
                        // visited.
                        foreach (ProjectItem item in project.ProjectItems)
                        {
                            if (item.Name.Contains("PersistenceMapperProvider") || item.Name.EndsWith("PMP.cs"))
                            {
                                // The edited document is left open, so the user can review and
                                // save the change.
                                ReplaceText(item, "(PersistenceMapper as PersistenceMapperDb).CreateDataBaseSchema", "(PersistenceMapper as PersistenceMapperDb).CreateDatabaseSchema", false);
                            }

                            if (item.Name.Contains("Web.config"))
                            {
                                ReplaceText(item, "Version=4.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c", "Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c", false);
                                // Despite its name, this flag only records that a Web.config was
                                // edited, which triggers the reminder below.
                                changedIntoLinqExtender = true;
                            }
                        }
                    }

                    if (changedIntoLinqExtender)
                        MessageBox.Show("Make sure all references to ECO version 4.0.0.0 is replaced by 5.0.0.0, in web.config, assembly references and aspx-pages", "Eco upgrader");
                }
                else
                {
                    // Answering No here stores ignoreupgrade for this solution file, so
                    // CheckEco4Project returns early on later opens.
                    dialogResult = MessageBox.Show("Do you want to to be asked again, the next time you open the solution?", "Eco upgrader", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    if (dialogResult == DialogResult.No)
                    {
                        EcoRegistry.GetEcoUserKey().SetValue(dte.Solution.FileName, "ignoreupgrade");
                    }
                }
            }
        }

        /// <summary>
        /// Toolbox handlers are unhooked only when the menu handler was created; base.Dispose runs
        /// even if this cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (this.m_EcoMenuHandler != null)
                {
                    this.m_EcoMenuHandler.Dispose();
                    this.ToolboxInitialized -= this.RefreshToolbox;
                    this.ToolboxUpgraded -= this.RefreshToolbox;
                    this.m_EcoMenuHandler = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }


        }

        /// <summary>
        /// Returns null when the service is missing or is not of type T.
        /// </summary>
        public T GetService<T>()
            where T : class
        {
            return base.GetService(typeof(T)) as T;
        }

        /// <summary>
        /// Uses a direct cast, so a service of another type throws InvalidCastException here rather
        /// than giving null.
        /// </summary>
        public void ResetToolboxItems()
        {
            IToolboxService tbxService = (IToolboxService)this.GetService(typeof(IToolboxService));
            EcoToolBoxHandler.RefreshToolboxItems(tbxService);
        }

        void RefreshToolbox(object sender, EventArgs e)
        {
            this.ResetToolboxItems();
        }
    }

    /// <summary>
    /// Reports every feature as available and accepts every feature in validation.
    /// </summary>
    public sealed class FeatureServiceImpl : IFeatureService
    {
        public bool CheckFeature(string featureName)
        {
            return true;
        }

        public void ValidateFeature(string featureName)
        {
        }
    }

    /// <summary>
    /// Holds the package and command set GUIDs as strings, for attributes that need constants, and
    /// as parsed Guid values for code.
    /// </summary>
    static class Guids
    {
        public const string ecoVsPackagePkgString = "ef9f1a85-25e2-4110-816b-62f4131b6544";
        public const string ecoTabString = "af204382-0deb-4ce6-96ab-ddd62847ff09";
        public const string ecoVsToolsMenuCmdSetString = "7ecf6efb-6c2e-4186-81af-463180d7b716";

        public static readonly Guid ecoVsPackagePkg = new Guid(ecoVsPackagePkgString);
        public static Guid ecoTab = new Guid(ecoTabString);
        public static readonly Guid ecoVsToolsMenuCmdSet = new Guid(ecoVsToolsMenuCmdSetString);
    }

    /// <summary>
    /// Wraps an EnvDTE ProjectItem as an IIdeFile; only the owning project, the name and the root
    /// component are supported, and most other members throw NotSupportedException.
    /// </summary>
    public class IdeFileImpl : IIdeFile
    {
        private readonly ProjectItem m_ProjectItem;
        private readonly EcoVsPackage m_Package;

        internal IdeFileImpl(ProjectItem module, EcoVsPackage package)
        {
            this.m_ProjectItem = module;
            this.m_Package = package;
        }

        private Project GetProject()
        {
            return this.m_ProjectItem.ContainingProject;
        }

        private VSProject GetVSProject()
        {
            // A direct cast, so a project whose Object is not a VSProject throws
            // InvalidCastException.
            return (VSProject)GetProject().Object;
        }

        IIdeProject IIdeFile.GetOwningProject()
        {
            // Creates a new wrapper on every call, so callers should not compare the results by
            // reference.
            return new IdeProjectImpl(GetProject(), m_Package);
        }

        string IIdeFile.Name
        {
            get
            {
                // EnvDTE file indexes start at 1, as in the file search above.
                return this.m_ProjectItem.get_FileNames(1);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        void IIdeFile.Show(int offset)
        {
            throw new NotSupportedException();
        }

        public void Show()
        {
            throw new NotSupportedException();
        }

        bool IIdeFile.DesignerActive
        {
            get { throw new NotSupportedException(); }
        }

        IDesignerHost IIdeFile.DesignerHost
        {
            get { throw new NotSupportedException(); }
        }

        IIdeComponent IIdeFile.RootComponent
        {
            // Returns null rather than throwing, so callers can test for a missing root component.
            get { return null; }
        }

        bool IIdeFile.ShowDesigner()
        {
            throw new NotSupportedException();
        }

        void IIdeFile.CloseDesigner()
        {
            throw new NotSupportedException();
        }

        bool IIdeFile.IsDesignable
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IDomProvider GetCodeDomProvider()
        {
            throw new NotSupportedException();
        }

        public event EventHandler Closed
        {
            add
            {
                throw new NotSupportedException();
            }
            remove
            {
                throw new NotSupportedException();
            }
        }
    }
}
