namespace BranoMex.Prirara.VisualStudio.Language {
    using System;
    using Microsoft.VisualStudio.OLE.Interop;
    using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

    /// <summary>
    /// The language's start, as its package runs it when the shell loads it: the language service
    /// with the shell's services, the edit site, the model of files outside any project, the
    /// background parse queue, and the idle loop (registered with the shell's component manager)
    /// that keeps braces and the navigation bar on the caret of the active code window.
    /// </summary>
    public class LanguagePackage : IOleComponent {
        private uint fComponentCookie;

        public LanguageService Service { get; private set; }

        public void Start(IServiceProvider site) {
            // As a package's SetSite does: the site becomes the shell's global provider, which
            // the editor's code asks through Package.GetGlobalService.
            Microsoft.VisualStudio.Shell.ServiceProvider services = Microsoft.VisualStudio.Shell.ServiceProvider.CreateFromSetSite(site);
            Service = new LanguageService();
            Service.Init(site);
            new EditSiteSetter().SetEditSite(site);
            SyntaxTree.SettingsHolder.Default = new MonoPathProvider("", null);
            // The framework's types (mscorlib) for that model, which no project's references load.
            SyntaxTree.SettingsHolder.Default.RebuildAssemblies();
            ParseTree.UpdateQueue.Start();
            Utilities.VSPriraraCompilerFactory.CompilerType = typeof(Utilities.VSPriraraCompiler);

            IOleComponentManager manager = services.GetService(typeof(SOleComponentManager)) as IOleComponentManager;
            if (manager != null) {
                OLECRINFO[] info = { new OLECRINFO { cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(OLECRINFO)),
                    grfcrf = (uint)_OLECRF.olecrfNeedIdleTime, grfcadvf = (uint)_OLECADVF.olecadvfModal } };
                manager.FRegisterComponent(this, info, out fComponentCookie);
            }
        }

        public int FDoIdle(uint grfidlef) {
            CodeWindowManager manager = ViewRegistry.ActiveManager;
            if (manager != null)
                manager.HighlightMatchingBraces();
            return 0;
        }

        public int FReserved1(uint dwReserved, uint message, IntPtr wParam, IntPtr lParam) { return 1; }
        public int FPreTranslateMessage(MSG[] pMsg) { return 0; }
        public void OnEnterState(uint uStateID, int fEnter) { }
        public void OnAppActivate(int fActive, uint dwOtherThreadID) { }
        public void OnLoseActivation() { }
        public void OnActivationChange(IOleComponent pic, int fSameComponent, OLECRINFO[] pcrinfo, int fHostIsActivating, OLECHOSTINFO[] pchostinfo, uint dwReserved) { }
        public int FContinueMessageLoop(uint uReason, IntPtr pvLoopData, MSG[] pMsgPeeked) { return 1; }
        public int FQueryTerminate(int fPromptUser) { return 1; }
        /// <summary>The shell shuts down: the parse queue's thread ends.</summary>
        public void Terminate() { ParseTree.UpdateQueue.Stop(); }
        public IntPtr HwndGetWindow(uint dwWhich, uint dwReserved) { return IntPtr.Zero; }
    }
}
