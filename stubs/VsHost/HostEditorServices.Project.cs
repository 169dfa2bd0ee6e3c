// Part of the Visual Studio host stand-in (stubs/VsHost): what the running-document table does for
// a project's listeners (the language's project information): it keeps the sinks advised to it,
// by cookie; and the invisible-editor manager, which gives a file's buffer without a window: the
// open one, else one read from disk and put in the table; the shell's locale (IUIHostLocale), whose
// dialog font the language's pages take (8 pt Tahoma); and the query-edit service, which lets every
// file be edited and saved (no source control). See StandIn.
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostEditorServices
    {
        /// <summary>The running-document table's listeners, by cookie.</summary>
        public readonly Dictionary<uint, IVsRunningDocTableEvents> DocumentListeners = new Dictionary<uint, IVsRunningDocTableEvents>();

        public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie)
        {
            pdwCookie = (uint)DocumentListeners.Count + 1;
            DocumentListeners[pdwCookie] = pSink;
            return 0;
        }

        public int RegisterInvisibleEditor(string pszMkDocument, IVsProject pProject, uint dwFlags, IVsSimpleDocFactory pFactory, out IVsInvisibleEditor ppEditor)
        {
            HostTextBuffer buffer;
            if (!Documents.TryGetValue(pszMkDocument, out buffer))
                Documents[pszMkDocument] = buffer = new HostTextBuffer(pszMkDocument, System.IO.File.ReadAllText(pszMkDocument));
            ppEditor = StandIn.Of<IVsInvisibleEditor>(new InvisibleEditor(buffer));
            return 0;
        }

        class InvisibleEditor
        {
            readonly HostTextBuffer buffer;
            public InvisibleEditor(HostTextBuffer buffer) { this.buffer = buffer; }
            public int GetDocData(int fEnsureWritable, ref System.Guid riid, out System.IntPtr ppDocData)
            {
                ppDocData = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(buffer.Proxy);
                return 0;
            }
        }

        public int GetDialogFont(UIDLGLOGFONT[] pLOGFONT)
        {
            UIDLGLOGFONT font = new UIDLGLOGFONT { lfHeight = -11, lfWeight = 400, lfCharSet = 1, lfFaceName = new ushort[32] };
            for (int i = 0; i < "Tahoma".Length; i++)
                font.lfFaceName[i] = "Tahoma"[i];
            pLOGFONT[0] = font;
            return 0;
        }

        public int UnlockDocument(uint grfRDTLockType, uint dwCookie) { return 0; }

        public int QueryEditFiles(uint rgfQueryEdit, int cFiles, string[] rgpszMkDocuments, uint[] rgrgf, VSQEQS_FILE_ATTRIBUTE_DATA[] rgFileInfo, out uint pfEditVerdict, out uint prgfMoreInfo)
        {
            pfEditVerdict = (uint)tagVSQueryEditResult.QER_EditOK;
            prgfMoreInfo = 0;
            return 0;
        }

        public int QuerySaveFile(string pszMkDocument, uint rgf, VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo, out uint pdwQSResult)
        {
            pdwQSResult = (uint)tagVSQuerySaveResult.QSR_SaveOK;
            return 0;
        }

        public int UnadviseRunningDocTableEvents(uint dwCookie)
        {
            DocumentListeners.Remove(dwCookie);
            return 0;
        }
    }
}
