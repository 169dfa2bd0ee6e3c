namespace BranoMex.Prirara.VisualStudio.Language {
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    // The part of LanguageService that dialogs and pages use (moved here from LanguageService.cs
    // unchanged): the shell's dialog font applied to a control tree, and the service provider the
    // edit site hands in.
    public partial class LanguageService {
        private static ServiceProvider fProvider;

        private static System.Drawing.Font fDialogFont;

        /// <summary>
        /// The font is fetched from the shell once and cached; later calls return the same Font
        /// object.
        /// </summary>
        private static System.Drawing.Font LoadDialogFont() {
            if (fDialogFont == null) {
                var loIUIHostLocale = Package.GetGlobalService(typeof(IUIHostLocale)) as IUIHostLocale;
                UIDLGLOGFONT[] logfonts = new UIDLGLOGFONT[1];
                loIUIHostLocale.GetDialogFont(logfonts);
                fDialogFont = System.Drawing.Font.FromLogFont(logfonts[0]);
            }

            return fDialogFont;
        }

        public static void SetServiceProvider(Microsoft.VisualStudio.OLE.Interop.IServiceProvider loServiceProvider) {
            fProvider = new ServiceProvider(loServiceProvider);
        }

        public static void Setup(System.Windows.Forms.Control control) {
            control.Font = DialogFont;
            Setup(DialogFont, control.Controls);
        }

        /// <summary>
        /// Walks the tree depth-first; each control keeps its own font style but takes the given
        /// family and size.
        /// </summary>
        public static void Setup(System.Drawing.Font font, System.Windows.Forms.Control.ControlCollection items) {
            if (items != null) {
                foreach (System.Windows.Forms.Control item in items) {
                    if (item.Controls != null)
                        Setup(font, item.Controls);
                    if (item.Font != font)
                        item.Font = new System.Drawing.Font(font, item.Font.Style);
                }
            }
        }

        public static ServiceProvider ShellServiceProvider { get { return fProvider; } }

        public static System.Drawing.Font DialogFont { get { return LoadDialogFont(); } }
    }
}
