using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace EditorSupport {
    /// <summary>
    /// The shell's services as the editor code reaches them without a site: each member asks the
    /// running shell through Package.GetGlobalService when it is called.
    /// </summary>
    public static class ShellServices {
        [DllImport("oleaut32.dll")]
        private static extern int SetErrorInfo(uint dwReserved, IntPtr perrinfo);

        public static EnvDTE.DTE Dte {
            get { return (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE)); }
        }

        /// <summary>
        /// Writes one line to the General pane of the Output window, creating the pane when the
        /// shell has none yet.
        /// </summary>
        public static void WriteOutput(string text) {
            IVsOutputWindow window = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            if (window == null)
                return;
            Guid paneGuid = VSConstants.GUID_OutWindowGeneralPane;
            IVsOutputWindowPane pane;
            if (window.GetPane(ref paneGuid, out pane) != VSConstants.S_OK) {
                window.CreatePane(ref paneGuid, "General", 1, 0);
                window.GetPane(ref paneGuid, out pane);
            }
            if (pane != null)
                pane.OutputString(text + Environment.NewLine);
        }

        public static void TraceMessage(string text) {
            Trace.WriteLine(text);
        }

        /// <summary>
        /// Drops the thread's COM error information, so a later ReportError shows only what the
        /// current command sets.
        /// </summary>
        public static void ClearErrorInfo() {
            SetErrorInfo(0, IntPtr.Zero);
        }

        /// <summary>
        /// Shows the failure code (and the error information set with it) in the shell's error
        /// box.
        /// </summary>
        public static void ReportError(int hr) {
            IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
            if (shell != null)
                shell.ReportErrorInfo(hr);
        }
    }

    /// <summary>
    /// Handler of DocumentHolder.ActionRequested (navigation requests).
    /// </summary>
    public delegate void StatusCallback(global::DocumentActionEventArgs args);
}
