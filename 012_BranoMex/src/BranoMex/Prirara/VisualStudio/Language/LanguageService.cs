/*
 * Language service object handed to the Visual Studio shell, answering its language, colorizer,
 * help-context, format-filter and debugger queries for .pas buffers. Init must run before most
 * members, because it stores the static service provider and the static instance, loads plugins,
 * and fills the colorable item list. Plugins, snippet store and breakpoint filters are static
 * lists shared by every instance, so code can register plugins or filters before the service
 * exists. Text queries wrap the buffer in a BufferUtil over a DocumentHolder and translate between
 * shell spans and TextPosition values.
 */
namespace BranoMex.Prirara.VisualStudio.Language {
    using System;
    using System.ComponentModel.Design;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using Microsoft.Win32;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Design;
    using Microsoft.VisualStudio.Shell.Design.Serialization;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Designer.Interfaces;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.OLE.Interop;
    using App.Interop;
    using BuildNotifier;
    using BranoMex.Prirara.TokenWrapper;
    using BranoMex.Prirara.VisualStudio.Utilities;
    using BranoMex.Prirara.VisualStudio.Language;
    using BranoMex.Prirara.VisualStudio.Properties;
    using EditorSupport;
    using SettingsHolder = SyntaxTree.SettingsHolder;
    using TextPosition = SyntaxTree.TextPosition;

    [Guid("3991143c-c310-4777-9b44-74afbc9a407e")]
    [ComVisible(true)]
    public partial class LanguageService : ILanguageService, IVsLanguageInfo, IVsLanguageContextProvider, IVsProvideUserContextForObject, IVsProvideColorableItems, IVsFormatFilterProvider, IVsLanguageDebugInfo {

        public static Guid LanguageGuid = new Guid("3991143c-c310-4777-9b44-74afbc9a407e");

        /// <summary>
        /// Filled both by RegisterPlugin and by plugin assemblies found in the registry, and walked
        /// again on every Init.
        /// </summary>
        private static List<ILanguagePlugin> fPlugIns = new List<ILanguagePlugin>();
        private static SnippetExpansionClient fContextStore = new SnippetExpansionClient();
        /// <summary>
        /// Breakpoint filters consulted first by ValidateBreakpointLocation, in the order they were
        /// added.
        /// </summary>
        private static List<ITextLinesFilter> reflist = new List<ITextLinesFilter>();

        private OptionsProjectPrirara fPropPageNET;
        private OptionsCC fPropPageCC;
        private List<ColorableItem> fColorableItems;
        private IVsUserContext fContext;
        private OptionsProperties fPropPagePrirara;
        private OptionsSmartBlocks fPropPageSmartblocks;
        private OptionsTypeDecl fPropPageTypeDecl;
        private LanguageInterpreter fInterpreter;
        /// <summary>
        /// Set once by the first Init and kept for later instances; GetLocalizedString and
        /// GetObjectContext fail with a null reference before then.
        /// </summary>
        private static ServiceProvider fVSServiceProvider;
        private static LanguageService fInstance;
        private const int uid = 111;

        /// <summary>
        /// Plugins registered before Init are initialized here with this instance; an exception
        /// from one plugin is ignored so the rest still load.
        /// </summary>
        private void LoadPlugIns() {
            IEnumerable<ILanguagePlugin> list = fPlugIns;
            if (list != null) {
                foreach (var item in list) {
                    try {
                        item.Initialize(this);
                    }
                    catch (Exception) {
                    }
                }
            }

            // Any failure while reading the registry key abandons the registry plugins but leaves
            // the ones above initialized.
            try {
                RegistryKey loKeyPlugIns = FileUtils.ApplicationRegistryRoot.OpenSubKey(@"Languages\\Language Services\\Prirara\\Plugins");
                if (loKeyPlugIns != null) {
                    foreach (string lsName in loKeyPlugIns.GetValueNames()) {
                        string lsPath;
                        // Each value name is treated as an assembly path; a relative name such as
                        // "X.dll" resolves to InstallDir\Bin\X.dll.
                        if (Path.IsPathRooted(lsName))
                            lsPath = lsName;
                        else
                            lsPath = Path.Combine(Path.Combine(FileUtils.InstallDir, "Bin"), lsName);

                        try {
                            // The foreach over fPlugIns has already finished, so LoadPlugIn can
                            // add to that list without disturbing the loop.
                            LoadPlugIn(Assembly.LoadFrom(lsPath));
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Creates one instance of every class whose interfaces include one named ILanguagePlugin,
        /// matched by name without regard to case, so each class needs a public parameterless
        /// constructor; a failed constructor throws out of this method and is swallowed by the
        /// caller.
        /// </summary>
        private void LoadPlugIn(Assembly loAssembly) {
            foreach (Type type in loAssembly.GetTypes()) {
                if (type.IsClass && type.GetInterface("ILanguagePlugin", true) != null) {
                    ILanguagePlugin item = (ILanguagePlugin)Activator.CreateInstance(type);
                    fPlugIns.Add(item);
                    try {
                        item.Initialize(this);
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Sets the shared designer and format options on SettingsHolder and the registry key used
        /// by SettingsStore, so creating a second service replaces those shared settings.
        /// </summary>
        public LanguageService() {
            fColorableItems = new List<ColorableItem>();
            SettingsHolder.VisibilityOptions = new DesignerSettings();
            SettingsHolder.FormatOptions = new EditorOptions();

            fInterpreter = new LanguageInterpreter();
            fInterpreter.oo();

            SettingsStore.Registry = FileUtils.PriraraRegistryKey;
        }

        public string GetLocalizedString(uint id) {
            string lsReturn;
            // Uses the static provider, so this throws until Init has run; GetLanguageName relies
            // on that exception to fall back to a fixed name.
            IVsShell loVsShell = fVSServiceProvider.GetService(typeof(SVsShell)) as IVsShell;
            Guid loPackageGuid = new Guid("5133A728-E83E-4C0D-BCB9-AB02B9C172C0");
            loVsShell.LoadPackageString(ref loPackageGuid, id, out lsReturn);

            return lsReturn;
        }

        /// <summary>
        /// Before Init the plugin only waits in the list and is initialized by LoadPlugIns; after
        /// Init it is initialized at once with the current instance.
        /// </summary>
        public static void RegisterPlugin(ILanguagePlugin loPlugIn) {
            fPlugIns.Add(loPlugIn);
            if (fInstance != null)
                try {
                    loPlugIn.Initialize(fInstance);
                }
                catch (Exception) {
                }
        }

        /// <summary>
        /// The returned count is the one-based index of the new item, which is the numbering
        /// GetColorableItem expects.
        /// </summary>
        public int AddColorableItem(ColorableItem item) {
            fColorableItems.Add(item);
            return fColorableItems.Count;
        }

        public static void AddBreakpointHandler(ITextLinesFilter filter) {
            reflist.Add(filter);
        }

        public static void RemoveBreakpointHandler(ITextLinesFilter filter) {
            reflist.Remove(filter);
        }

        #region ILanguageService Members

        public void Unload(Guid id) {
            throw new NotSupportedException();
        }

        #endregion

        #region IVsLanguageInfo Members

        // Initializes the service.
        public void Init(Microsoft.VisualStudio.OLE.Interop.IServiceProvider loServiceProvider) {
            if (fVSServiceProvider == null)
                fVSServiceProvider = new ServiceProvider(loServiceProvider);

            fInstance = this;
            LoadPlugIns();

            // Adds seven items for TokenType values 1 through 7, so after a first Init the list
            // holds entries 1 to 7 and a later AddColorableItem returns 8.
            for (int i = 0; i <= 6; ++i)
                fColorableItems.Add(new ColorableItem((TokenType)(i + 1)));
        }

        /// <summary>
        /// Each page is created on first request and cached, so the shell always gets the same
        /// window; reading Handle creates the window if needed. An unknown GUID throws after Handle
        /// has already been set to 0.
        /// </summary>
        public void GetPropertyPage(Guid GuidPage, out int Handle) {
            Handle = 0;
            if (GuidPage == typeof(OptionsProperties).GUID) {
                if (fPropPagePrirara == null)
                    fPropPagePrirara = new OptionsProperties();
                Handle = fPropPagePrirara.Handle.ToInt32();
            }
            else if (GuidPage == typeof(OptionsSmartBlocks).GUID) {
                if (fPropPageSmartblocks == null)
                    fPropPageSmartblocks = new OptionsSmartBlocks();
                Handle = fPropPageSmartblocks.Handle.ToInt32();
            }
            else if (GuidPage == typeof(OptionsTypeDecl).GUID) {
                if (fPropPageTypeDecl == null)
                    fPropPageTypeDecl = new OptionsTypeDecl();
                Handle = fPropPageTypeDecl.Handle.ToInt32();
            }
            else if (GuidPage == typeof(OptionsCC).GUID) {
                if (fPropPageCC == null)
                    fPropPageCC = new OptionsCC();
                Handle = fPropPageCC.Handle.ToInt32();
            }
            else if (GuidPage == typeof(OptionsProjectPrirara).GUID) {
                if (fPropPageNET == null)
                    fPropPageNET = new OptionsProjectPrirara();
                Handle = fPropPageNET.Handle.ToInt32();
            }
            else
                throw new NotSupportedException();
        }

        public int GetServiceHandle(Guid id, out int loValue) {
            loValue = 0;
            // The Mono reference page is offered only when the project compiler reports Mono;
            // every other request gets a zero handle and 1.
            if (id == typeof(MonoReferencePage).GUID && global::Build.ProjectCompiler.IsMono) {
                loValue = MonoReferencePage.GetInstanceHandle().ToInt32();
                return VSConstants.S_OK;
            }
            return 1;
        }

        // Returns the language name.
        public int GetLanguageName(out string bstrName) {
            try {
                bstrName = GetLocalizedString(uid);
            }
            catch {
                // Any failure of the localized lookup, including a call before Init, yields this
                // fixed name while the call still succeeds.
                bstrName = "Prirara";
            }

            return VSConstants.S_OK;
        }

        // Returns the associated file extensions.
        public int GetFileExtensions(out string pbstrExtensions) {
            pbstrExtensions = ".pas";
            return VSConstants.S_OK;
        }

        // Returns the colorizer.
        public int GetColorizer(IVsTextLines loTextLines, out IVsColorizer ppColorizer) {
            ppColorizer = null;
            // Buffers without a file name get no colorizer but still report success.
            if (!String.IsNullOrEmpty(FileUtils.FileNameOf(loTextLines)))
                ppColorizer = Colorizer.fg(loTextLines);

            return VSConstants.S_OK;
        }

        // Creates an instance of the language-specific code window manager.
        public int GetCodeWindowManager(IVsCodeWindow pCodeWindow, out IVsCodeWindowManager ppCodeWinMgr) {
            ppCodeWinMgr = new CodeWindowManager(pCodeWindow);
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsLanguageContextProvider Members
        public int UpdateLanguageContext(uint dwHint,
                     IVsTextLines loTextLines, TextSpan[] aspan, object loContext) {
            int hr = VSConstants.S_OK;
            // A zero hint leaves the context untouched.
            if (dwHint == 0)
                return hr;

            IVsUserContext loUserContext = (IVsUserContext)loContext;
            // Passing null for both arguments clears every attribute, so keywords from the
            // previous caret position do not pile up.
            loUserContext.RemoveAttribute(null, null);

            BufferUtil loBufferUtil = new BufferUtil(new DocumentHolder(loTextLines));

            // Only the start of the first span is used, so aspan must hold at least one element.
            TextPosition loCursorPos = new TextPosition(aspan[0].iStartLine,
                    aspan[0].iStartIndex);

            string lsIdent;
            string lsNotAKeyword;
            loBufferUtil.GetHelpKeyword(loCursorPos, out lsIdent,
                    out lsNotAKeyword);

            // The product filter is added under both spellings of the attribute name, for both VS
            // and Prirara, so four filter attributes are written each time.
            loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
                    "Product", "VS");
            loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
                    "product", "VS");
            loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
                    "Product", "Prirara");
            loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
                    "product", "Prirara");
            // Empty strings add no F1 keyword; when both are set the non-keyword string is added
            // before the identifier.
            if (lsNotAKeyword != "")
                loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1,
                        "keyword", lsNotAKeyword);

            if (lsIdent != "")
                loUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1,
                        "keyword", lsIdent);

            return hr;
        }

        /// <summary>
        /// The context is created once per instance with the DevLang filter and returned on every
        /// later call; if creation yields null, null is returned and creation is retried next time.
        /// </summary>
        public int GetObjectContext(object obj, out IVsUserContext luseContext) {
            if (fContext == null) {
                IVsMonitorUserContext loUserCtx = fVSServiceProvider.GetService(typeof(SVsMonitorUserContext)) as IVsMonitorUserContext;
                loUserCtx.CreateEmptyContext(out fContext);
                if (fContext != null)
                    fContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter, "DevLang", "prirara");
            }
            luseContext = fContext;
            return VSConstants.S_OK;
        }
        #endregion

        #region Colorizer support

        /// <summary>
        /// Null until GetObjectContext has run once.
        /// </summary>
        public IVsUserContext Context { get { return fContext; } }

        public SnippetExpansionClient ContextStore { get { return fContextStore; } }

        /// <summary>
        /// The number of items to be colored.
        /// </summary>
        public int GetItemCount(out int loItemCount) {
            // Counts the seven items added by Init plus any added through AddColorableItem.
            loItemCount = fColorableItems.Count;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Return the specific color item.
        /// </summary>
        /// <param name="liIndex">One-based index of the color item.</param>
        /// <param name="ppItem">ColorableItem interface the VS shell will call.</param>
        public int GetColorableItem(int liIndex, out IVsColorableItem ppItem) {
            // Maps the shell's one-based index to the list: index 1 returns element 0, and 0 or a
            // value above the count throws.
            ppItem = fColorableItems[liIndex - 1];
            return VSConstants.S_OK;
        }

        #endregion

        public int QueryInvalidEncoding(
                uint EncFlags,
                out string pbstrInvalidSaveEncodings
                ) {
            // Leaves the out string null and reports success for any flags.
            pbstrInvalidSaveEncodings = null;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Return the list of file extensions this language supports. This list is used in "Save File as..." dialog for example.
        /// </summary>
        /// <param name="bstrFilter">File extensions list</param>
        /// <returns>S_OK</returns>
        public int GetFormatFilterList(out string bstrFilter) {
            bstrFilter = BranoMex.Prirara.VisualStudio.Properties.Resources.strPrirara_files_pas;
            return VSConstants.S_OK;
        }
        /// <summary>
        /// This method is called by the "Save File as..." dialog to check if the string
        /// passed by dlg for the filename has a known extension.
        /// </summary>
        /// <param name="pszFilename">File name to check</param>
        /// <param name="pdwFileExtensionFormat">Index of the matching format, always 0.</param>
        /// <returns>S_OK for a .pas file, otherwise E_FAIL</returns>
        public int CurFileExtensionFormat(string pszFilename, out uint pdwFileExtensionFormat) {
            pdwFileExtensionFormat = 0;

            if (pszFilename != null) {
                // Path.GetExtension keeps the dot, so "Unit1.PAS" gives ".pas" and returns 0,
                // while "Unit1" gives an empty string and falls to the failure code.
                var extension = Path.GetExtension(pszFilename).ToLower();
                if (String.Equals(extension, ".pas", StringComparison.OrdinalIgnoreCase)) {
                    return 0;
                }
            }

            return unchecked((int)0x80004005);
        }

        public int ValidateBreakpointLocation(IVsTextBuffer loTextBuffer,
                int liLine, int liCol, TextSpan[] aspan) {
            // The first filter that can highlight or collapse this buffer decides the answer
            // alone; later filters and the block-range lookup below are not consulted.
            if (reflist != null)
                foreach (var item in reflist) {
                    // Highlighting is checked before collapsing for the same filter, so a filter
                    // that can do both answers with TryGetMemberSpan.
                    if (item.CanHighlight((IVsTextLines)loTextBuffer)) {
                        if (item.TryGetMemberSpan(new TextPosition(liLine, liCol), ref aspan[0]))
                            return VSConstants.S_OK;
                        else
                            return 1;
                    }
                    if (item.CanCollapse((IVsTextLines)loTextBuffer)) {
                        if (item.TryMapMemberSpan(new TextPosition(liLine, liCol), ref aspan[0]))
                            return VSConstants.S_OK;
                        else
                            return 1;
                    }
                }

            BufferUtil loBufferUtil = new BufferUtil(new DocumentHolder((IVsTextLines)loTextBuffer));
            if (loBufferUtil == null)
                return unchecked((int)0x8000FFFF);
            // The incoming span is converted to a TextRange, widened or replaced by GetBlockRange,
            // and copied back only on success.
            TextRange lsp = DocumentHolder.FromTextSpan(aspan[0]);
            if (loBufferUtil.GetBlockRange(new TextPosition(liLine, liCol), ref lsp)) {
                aspan[0] = DocumentHolder.ToTextSpan(lsp);
                return VSConstants.S_OK;
            } else
                return 1;
        }

        public int ResolveName(string pszName, uint dwFlags, out IVsEnumDebugName ppNames) {
            ppNames = null;
            return unchecked((int)0x80004001);
        }

        /// <summary>
        /// Reports 1 for every location.
        /// </summary>
        public int IsMappedLocation(IVsTextBuffer pBuffer, int iLine, int iCol) {
            return 1;
        }

        public int GetProximityExpressions(IVsTextBuffer loBuffer,
                int liLine, int liCol, int cLines, out IVsEnumBSTR ppEnum) {

            ppEnum = null;

            BufferUtil loBufferUtil = new BufferUtil(new DocumentHolder((IVsTextLines)loBuffer));
            if (loBufferUtil == null)
                return unchecked((int)0x8000FFFF);

            List<string> lsExpressions = new List<string>();
            // Collects local names visible from the position over cLines lines into the list,
            // which the enumerator then hands to the debugger.
            loBufferUtil.CollectVisibleLocals(new TextPosition(liLine, liCol),
                    cLines, lsExpressions);
            ExpressionEnumerator loEnumerator = new ExpressionEnumerator(lsExpressions);
            ppEnum = loEnumerator;

            return VSConstants.S_OK;
        }

        public int GetNameOfLocation(IVsTextBuffer pBuffer,
                int liLine, int liCol, out string pbstrName, out int piLineOffset) {

            pbstrName = null;
            piLineOffset = 0;

            BufferUtil loBufferUtil = new BufferUtil(new DocumentHolder((IVsTextLines)pBuffer));
            if (loBufferUtil == null)
                return unchecked((int)0x8000FFFF);

            // The identifier at the position is returned with its offset; an empty name yields 1.
            loBufferUtil.GetIdentifierAt(new TextPosition(liLine, liCol),
                    out pbstrName, out piLineOffset);

            if (pbstrName != "") {
                return VSConstants.S_OK;
            } else {
                return 1;
            }
        }

        public int GetLocationOfName(string pszName,
                out string pbstrMkDoc, TextSpan[] aspan) {
            pbstrMkDoc = null;
            return unchecked((int)0x80004001);
        }

        public int GetLanguageID(IVsTextBuffer pBuffer, int iLine, int iCol,
                out Guid pguidLanguageID) {
            // A fixed GUID that differs from LanguageGuid, returned for any buffer and position.
            pguidLanguageID = new Guid("3a176f54-4595-432a-93bb-341bfbd6859c");
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The instance passed to the most recent Init, or null before any.
        /// </summary>
        public static LanguageService Instance { get { return fInstance; } }

    }
}
