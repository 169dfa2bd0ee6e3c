/*
 * Provides a Prirara intellisense project for a document set owned by the host. Init adds the
 * instance to a static list, acquires a SharedProject keyed by the host's project file, and
 * subscribes ChangeState to DocumentHolder.ActionRequested. Close disconnects the contained
 * language and reverses those three steps, so Init must run before any other call that touches the
 * shared project. File and reference calls are forwarded to the shared project's ProjectInfo and
 * item collection. Code-model and contained-language requests return objects built over that same
 * shared state.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;

using EnvDTE;

using BranoMex.Prirara.VisualStudio.Language;
using Microsoft.VisualStudio.Shell.Design;

using System.Collections.Generic;

namespace BranoMex.Prirara.VisualStudio.Utilities {
    
    /// <summary>
    /// Implements IVsIntellisenseProject, which offers phantom project capabilities for editing code files such as
    /// ASPX.
    /// </summary>
    [Guid("C0DEE768-B67A-43CD-9CF0-C6AF14702F8D")]
    [ComVisible(true)]
    public class IntellisenseProject : IVsIntellisenseProject, IVsContainedLanguageFactory
    {	
        /// <summary>
        /// Created on the first GetLanguage call and returned by every later one; Close disconnects
        /// it and clears it.
        /// </summary>
        private EditorSupport.ContainedLanguage m_containedLanguage;
        /// <summary>
        /// Comes from SharedProject.Acquire in Init and is reference-counted, so Close calls
        /// Release once to match that Acquire.
        /// </summary>
        private EditorSupport.SharedProject m_projectForFiles;
        private IVsIntellisenseProjectHost m_intellisenseProjectHost;
        /// <summary>
        /// Records whether StartIntellisenseEngine ran more recently than StopIntellisenseEngine,
        /// so repeated Start or Stop calls change Loading only once.
        /// </summary>
        private bool active = false;

        /// <summary>
        /// Holds each instance between its Init and Close; the public Projects property exposes
        /// this list and can also replace it.
        /// </summary>
        private static List<IntellisenseProject> projects = new List<IntellisenseProject>();


        /// <summary>
        /// Receives actions raised for any document and only handles those whose DocumentName
        /// equals the output assembly's file name without extension; for example, an output path of
        /// "bin\Foo.dll" matches the name "Foo". On a match it navigates to the symbol and sets
        /// Handled.
        /// </summary>
        private void 
            ChangeState(global::DocumentActionEventArgs action) {
            string assemblyName;
            m_intellisenseProjectHost.GetOutputAssembly(out assemblyName);
            assemblyName = Path.GetFileNameWithoutExtension(assemblyName);

            if ((action.DocumentName == assemblyName)) {
                m_projectForFiles.ProjectInfoRef.NavigateToSymbol(action.PropertyName, action.ItemName, action.ProjectName);
                action.Handled = true;
            }
        }

        public int 
            AddAssemblyReference(string assemblyPath) {
            // References are added only while the ProjectInfo is still marked RefreshPending;
            // otherwise nothing is added and the call still returns 0.
            if (!m_projectForFiles.ProjectInfoRef.RefreshPending) return 0;

            bool added;
            // Any exception from AddReference is swallowed, so the host always receives 0.
            try { 
                m_projectForFiles.ProjectInfoRef.AddReference(assemblyPath, "", false, out added);
            } catch(System.Exception) {}

            return 0;
        }

        public int 
            AddFile(string fileName, uint itemId) { 
            global::ParseTree.CodeDocument model;
            // While a refresh is pending, the model comes from ProjectInfo with true as the second
            // argument; otherwise it is looked up by name in the code-completion services' file
            // table.
            if (m_projectForFiles.ProjectInfoRef.RefreshPending)
                model = m_projectForFiles.ProjectInfoRef.GetFileModel(fileName, true);
            else
                model = m_projectForFiles.Services.Files[fileName];

            // The Item keeps the name, the host item id and the model; GetFileCodeModel later
            // finds it by name, and RenameFile and RemoveFile find it by id.
            m_projectForFiles.Files.Add( new global::Item(fileName, itemId,  model));
            return 0;
        }

        public int AddP2PReference(object reference) {
            //we are not going to support P2P
            return VSConstants.E_NOTIMPL;
        }

        public int Close() {
            // A new delegate instance can remove the subscription because delegate removal
            // compares target and method, not identity.
            BuildNotifier.DocumentHolder.ActionRequested -= new EditorSupport.StatusCallback(ChangeState);
            if (m_containedLanguage != null)
                m_containedLanguage.Disconnect();
            m_containedLanguage = null;

            IntellisenseProject.projects.Remove(this);
            // The shared project is torn down only when its reference count reaches zero, that is,
            // when the last instance using this project file closes.
            m_projectForFiles.Release();
            m_intellisenseProjectHost = null;

            return 0;
        }

        public int GetCodeDomProviderName(out string providerName) { 
            providerName = "Prirara";
            return 0;
        }

        public int GetCompilerReference(out object compilerReference) {
            compilerReference = null;
            return 0;
        }

        /// <summary>
        /// The same object also implements IVsContainedLanguageFactory, so the host gets this
        /// instance back and calls GetLanguage on it.
        /// </summary>
        public int GetContainedLanguageFactory(out IVsContainedLanguageFactory factory) { 
            factory = this;
            return 0;
        }

        public int GetExternalErrorReporter(out IVsReportExternalErrors errorReporter) { 
            errorReporter = null;
            return 0;
        }

        public int GetFileCodeModel(object project, object projectItem, out object codeModel)
        {
            codeModel=null; 
            EnvDTE.ProjectItem f=(EnvDTE.ProjectItem)projectItem;
            EnvDTE.Project p=(EnvDTE.Project)project;

            // A code model is built only for a ".pas" path in any letter case that AddFile
            // registered and whose text lines can be read through a new DocumentHolder with no
            // hierarchy.
            string path=f.Properties.Item("FullPath").Value.ToString();
            string ext=System.IO.Path.GetExtension(path).ToLower();
            if (ext==".pas")
            {
                global::Item item = m_projectForFiles.Files.FindByName(path);
                if (item != null)
                {
                    BuildNotifier.DocumentHolder holder = new BuildNotifier.DocumentHolder(path, (IVsHierarchy)null);
                    IVsTextLines text = holder.TextLines;
                    if (text != null)
                    {
                        codeModel = new BranoMex.Prirara.VisualStudio.Language.FileCodeModel(item.Kind, EditorSupport.ShellServices.Dte, f, text);
                        return 0;
                    }
                }
            }
            // Every other case, including an unregistered file or unavailable text lines, returns
            // this nonzero code with codeModel left null.
            return -2147418113;
        }

        public int GetLanguage(IVsHierarchy hierarchy, uint itemId, IVsTextBufferCoordinator coordinator, out IVsContainedLanguage language) { 
            // Only the arguments of the first call are used; later calls return the existing
            // object even if they pass a different hierarchy, item or coordinator.
            if (m_containedLanguage == null)
                m_containedLanguage = new EditorSupport.ContainedLanguage(this, hierarchy, itemId, coordinator);
            language = m_containedLanguage;
            return 0;
        }

        public int GetProjectCodeModel(object project, out object codeModel)
        {
            codeModel = new  BranoMex.Prirara.VisualStudio.Language.PriraraProjectCodeModel(m_projectForFiles.Services, EditorSupport.ShellServices.Dte, (EnvDTE.Project)project);
            return 0;
        }
        
        public int Init(IVsIntellisenseProjectHost host) {
            m_intellisenseProjectHost = host;
            
            object projectFile;
            // The two host properties are treated as the project file path and the project
            // hierarchy, as the casts in the Acquire call show.
            m_intellisenseProjectHost.GetHostProperty(1u, out projectFile);

            object hierarchy;
            m_intellisenseProjectHost.GetHostProperty(2u, out hierarchy);
            IntellisenseProject.projects.Add(this);
            // Instances that pass the same project file string share one SharedProject, and with
            // it one ProjectInfo, item collection and services object.
            m_projectForFiles = EditorSupport.SharedProject.Acquire((string)projectFile, (IVsHierarchy)hierarchy);

            BuildNotifier.DocumentHolder.ActionRequested += new EditorSupport.StatusCallback(ChangeState);
            return 0;
        }

        /// <summary>
        /// Returns 0 for a ".pas" extension in any letter case and 1 for everything else, including
        /// names with no extension.
        /// </summary>
        public int IsCompilableFile(string fileName) {
            string extension = System.IO.Path.GetExtension(fileName).ToLower();
            if (extension == ".pas")  return 0;
            return 1;
        }

        public int IsSupportedP2PReference(object reference) {
            //we are not going to support P2P
            return VSConstants.E_FAIL;
        }

        public int IsWebFileRequiredByProject(out int required)
        {
            required = 0;
            return 0;
        }

        public int RefreshCompilerOptions() {
            //this call currently does nothing
            return 0;
        }

        public int RemoveAssemblyReference(string assemblyPath) { 
            // Unlike AddAssemblyReference, removal runs whether or not a refresh is pending.
            m_projectForFiles.ProjectInfoRef.DeleteReference(assemblyPath);
            return 0; 
        }

        public int RemoveFile(string fileName, uint itemId) { 
            // The file is removed from ProjectInfo by name and from the item collection by id, so
            // both must agree with what AddFile registered.
            m_projectForFiles.ProjectInfoRef.RemoveFile(fileName);
            m_projectForFiles.Files.Remove(itemId);
            return 0; 
        }

        public int RemoveP2PReference(object reference) {
            //we are not going to support P2P
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Looks the item up by host id. It then updates the item name, the document table of the
        /// model's host and the model's own file name, and schedules a reload with the argument
        /// 1000. An unknown id throws instead of returning an error code.
        /// </summary>
        public int RenameFile(string oldName, string newName, uint itemId) {
            global::Item item = m_projectForFiles.Files.FindById(itemId);

            if ((item != null)) {
                item.Name = newName;

                item.Kind.Host.Files.RenameDocument(oldName, newName);

                item.Kind.Filename = newName;
                item.Kind.ScheduleLoad(1000);
                return 0;
            }
            throw new System.Exception(Properties.Resources.strUnknown_item_ID);
        }

        public int ResumePostedNotifications() {
            //this call currently does nothing
            return 0;
        }

        public int StartIntellisenseEngine()
        {
            if (!active)
            {
                active = true;
                // Loading stays false while the engine is active; StopIntellisenseEngine sets it
                // back to true.
                m_projectForFiles.ProjectInfoRef.Loading = false;
            }
            return 0;
        }

        public int StopIntellisenseEngine()
        {
            if (active)
            {
                active = false;
                m_projectForFiles.ProjectInfoRef.Loading = true;
            }
            return 0;
        }

        public int SuspendPostedNotifications()
        {
            //this call currently does nothing
            return 0;
        }

        public int WaitForIntellisenseReady()
        {
            //this simply does nothing.
            return 0;
        }

        /// <summary>
        /// ContainedLanguage reaches Services, Files and ProjectInfoRef through this property.
        /// </summary>
        public EditorSupport.SharedProject Session {
            get
            {
                return m_projectForFiles;
            }
        }

        public static List<IntellisenseProject> Projects {
            get
            {
                return projects;
            }
            set
            {
                projects = value;
            }
        }
    }
}
