// Part of the Visual Studio host stand-in (stubs/VsHost): the shell services a language service
// asks for: the shell's properties (IVsShell: its registry root), the running-document table
// (the open buffers by file), the text manager with its hidden-text manager (outlining sessions
// and their regions), the local registry (creates the editor's method-tip window), the component
// manager (the idle loop of registered components) and the task list. See StandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public partial class HostEditorServices
    {
        readonly HostDte dte;

        /// <summary>The open buffers by file (the running-document table).</summary>
        public readonly Dictionary<string, HostTextBuffer> Documents = new Dictionary<string, HostTextBuffer>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The view of each open buffer.</summary>
        public readonly Dictionary<object, HostTextView> Views = new Dictionary<object, HostTextView>();

        /// <summary>Shows the buffer's view with the caret at the position (the text manager's navigation).</summary>
        public int NavigateToLineAndColumn(IVsTextBuffer pBuffer, ref Guid guidDocViewType, int iStartRow, int iStartIndex, int iEndRow, int iEndIndex)
        {
            HostTextView view;
            if (!Views.TryGetValue(pBuffer, out view))
                return unchecked((int)0x80004005);
            view.SetSelection(iStartRow, iStartIndex, iEndRow, iEndIndex);
            return 0;
        }

        /// <summary>The outlining sessions by buffer.</summary>
        public readonly Dictionary<object, HostHiddenTextSession> Sessions = new Dictionary<object, HostHiddenTextSession>();

        /// <summary>The components registered for idle time (IOleComponentManager).</summary>
        public readonly List<IOleComponent> Components = new List<IOleComponent>();

        /// <summary>The method-tip windows the local registry made.</summary>
        public readonly List<HostMethodTipWindow> TipWindows = new List<HostMethodTipWindow>();

        public HostEditorServices(HostDte dte)
        {
            this.dte = dte;
            object shell = StandIn.Of<IVsShell>(this);
            dte.Services[typeof(SVsShell).GUID] = dte.Services[typeof(IVsShell).GUID] = shell;
            object rdt = StandIn.Of<IVsRunningDocumentTable>(this);
            dte.Services[typeof(SVsRunningDocumentTable).GUID] = dte.Services[typeof(IVsRunningDocumentTable).GUID] = rdt;
            object textManager = StandIn.Of<IVsTextManager>(this, typeof(IVsHiddenTextManager));
            dte.Services[typeof(SVsTextManager).GUID] = dte.Services[typeof(IVsTextManager).GUID] = textManager;
            dte.Services[typeof(ILocalRegistry).GUID] = dte.Services[typeof(SLocalRegistry).GUID] = StandIn.Of<ILocalRegistry>(this);
            dte.Services[typeof(SOleComponentManager).GUID] = StandIn.Of<IOleComponentManager>(this);
            dte.Services[typeof(SVsInvisibleEditorManager).GUID] = StandIn.Of<IVsInvisibleEditorManager>(this);
            dte.Services[typeof(SUIHostLocale).GUID] = dte.Services[typeof(IUIHostLocale).GUID] = StandIn.Of<IUIHostLocale>(this);
            dte.Services[typeof(SVsQueryEditQuerySave).GUID] = StandIn.Of<IVsQueryEditQuerySave2>(this);
            dte.Services[typeof(SVsTaskList).GUID] = dte.Services[typeof(IVsTaskList).GUID] = dte.Services[typeof(SVsErrorList).GUID];
        }

        public int GetProperty(int propid, out object pvar)
        {
            pvar = propid == (int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot ? dte.get_RegistryRoot() : null;
            return pvar != null ? 0 : unchecked((int)0x80004005);
        }

        public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie)
        {
            HostTextBuffer buffer;
            Documents.TryGetValue(pszMkDocument, out buffer);
            ppHier = null;
            pitemid = 0;
            ppunkDocData = buffer == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(buffer.Proxy);
            pdwCookie = buffer == null ? 0 : (uint)(Documents.Keys.ToList().IndexOf(pszMkDocument) + 1);
            return buffer == null ? 1 : 0;
        }

        public int GetHiddenTextSession(object pOwningObject, out IVsHiddenTextSession ppHiddenTextSession)
        {
            HostHiddenTextSession session;
            ppHiddenTextSession = Sessions.TryGetValue(pOwningObject, out session) ? session.Proxy : null;
            return session != null ? 0 : unchecked((int)0x80004005);
        }

        public int CreateHiddenTextSession(uint dwFlags, object pOwningObject, IVsHiddenTextClient pClient, out IVsHiddenTextSession ppState)
        {
            HostHiddenTextSession session = new HostHiddenTextSession(pClient);
            Sessions[pOwningObject] = session;
            ppState = session.Proxy;
            return 0;
        }

        /// <summary>Creates the editor's own classes the language asks for by class id: the method-tip window.</summary>
        public int CreateInstance(Guid clsid, object punkOuterIUnknown, ref Guid riid, uint dwFlags, out IntPtr ppvObj)
        {
            object created = null;
            if (clsid == typeof(VsMethodTipWindowClass).GUID)
            {
                HostMethodTipWindow window = new HostMethodTipWindow();
                TipWindows.Add(window);
                created = StandIn.Of<IVsMethodTipWindow>(window, typeof(IVsTipWindow));
            }
            ppvObj = created == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(created);
            return created == null ? unchecked((int)0x80040154) : 0;
        }

        public int FRegisterComponent(IOleComponent piComponent, OLECRINFO[] pcrinfo, out uint pdwComponentID)
        {
            Components.Add(piComponent);
            pdwComponentID = (uint)Components.Count;
            return 1;
        }

        /// <summary>The shell is idle: each registered component gets its idle time (FDoIdle).</summary>
        public void Idle()
        {
            foreach (IOleComponent component in Components)
                component.FDoIdle((uint)_OLEIDLEF.oleidlefPeriodic);
        }
    }

    public partial class HostEditorServices
    {
        /// <summary>The shell shuts down: each registered component is told (Terminate).</summary>
        public void Shutdown()
        {
            foreach (IOleComponent component in Components)
                component.Terminate();
        }
    }

    /// <summary>A buffer's outlining session: the hidden regions added to it.</summary>
    public class HostHiddenTextSession
    {
        public readonly IVsHiddenTextSession Proxy;
        public readonly IVsHiddenTextClient Client;
        public readonly List<HostHiddenRegion> Regions = new List<HostHiddenRegion>();
        public bool Terminated;

        public HostHiddenTextSession(IVsHiddenTextClient client)
        {
            Client = client;
            Proxy = StandIn.Of<IVsHiddenTextSession>(this);
        }

        public int AddHiddenRegions(uint dwUpdateFlags, int cRegions, NewHiddenRegion[] rgHidReg, IVsEnumHiddenRegions[] ppEnum)
        {
            List<IVsHiddenRegion> added = new List<IVsHiddenRegion>();
            for (int i = 0; i < cRegions; i++)
            {
                HostHiddenRegion region = new HostHiddenRegion(rgHidReg[i]);
                Regions.Add(region);
                added.Add(region.Proxy);
            }
            if (ppEnum != null && ppEnum.Length > 0)
                ppEnum[0] = StandIn.Of<IVsEnumHiddenRegions>(new HostHiddenRegions(added));
            return 0;
        }

        /// <summary>The valid regions (the range and filter are not narrowed: every region of the buffer).</summary>
        public int EnumHiddenRegions(uint dwFindFlags, IntPtr dwCookie, TextSpan[] ptsRange, out IVsEnumHiddenRegions ppEnum)
        {
            ppEnum = StandIn.Of<IVsEnumHiddenRegions>(new HostHiddenRegions(Regions.Where(r => r.Valid).Select(r => r.Proxy).ToList()));
            return 0;
        }

        public int Terminate()
        {
            Terminated = true;
            return 0;
        }
    }

    /// <summary>A hidden (outlining) region: its span, banner and state (collapsed or expanded).</summary>
    public class HostHiddenRegion
    {
        public readonly IVsHiddenRegion Proxy;
        public NewHiddenRegion Region;
        public bool Valid = true;

        public HostHiddenRegion(NewHiddenRegion region)
        {
            Region = region;
            Proxy = StandIn.Of<IVsHiddenRegion>(this);
        }

        public bool Expanded
        {
            get { return Region.dwState == (uint)HIDDEN_REGION_STATE.hrsExpanded; }
        }

        public int GetSpan(TextSpan[] pSpan) { pSpan[0] = Region.tsHiddenText; return 0; }
        public int GetBanner(out string pbstrBanner) { pbstrBanner = Region.pszBanner; return 0; }
        public int SetBanner(string pszBanner) { Region.pszBanner = pszBanner; return 0; }
        public int GetState(out uint dwState) { dwState = Region.dwState; return 0; }
        public int SetState(uint dwState, uint dwUpdateFlags) { Region.dwState = dwState; return 0; }
        public int Invalidate(uint dwUpdateFlags) { Valid = false; return 0; }
    }

    /// <summary>An enumeration of hidden regions.</summary>
    public class HostHiddenRegions
    {
        readonly List<IVsHiddenRegion> regions;
        int next;

        public HostHiddenRegions(List<IVsHiddenRegion> regions)
        {
            this.regions = regions;
        }

        public int GetCount(out uint pcRegions) { pcRegions = (uint)regions.Count; return 0; }
        public int Reset() { next = 0; return 0; }

        public int Next(uint cEl, IVsHiddenRegion[] ppOut, out uint pcElFetched)
        {
            pcElFetched = 0;
            while (pcElFetched < cEl && next < regions.Count)
                ppOut[pcElFetched++] = regions[next++];
            return pcElFetched == cEl ? 0 : 1;
        }
    }

    /// <summary>The editor's method-tip window: the method data the language hands it, read when the view shows it.</summary>
    public class HostMethodTipWindow
    {
        public IVsMethodData Data;

        public int SetMethodData(IVsMethodData pMethodData)
        {
            Data = pMethodData;
            return 0;
        }

        /// <summary>The tip as the window draws it: each overload's signature, the current one marked.</summary>
        public List<string> Lines()
        {
            List<string> lines = new List<string>();
            int count = Data.GetOverloadCount(), current = Data.GetCurMethod();
            for (int m = 0; m < count; m++)
            {
                List<string> parameters = new List<string>();
                for (int p = 0; p < Data.GetParameterCount(m); p++)
                    parameters.Add(Text(Data.GetParameterText(m, p, ParameterTextType.PTT_DECLARATION)));
                lines.Add(string.Format("{0}{1}{2}{3}{4}{5}{6}", m == current ? "> " : "  ",
                    Text(Data.GetMethodText(m, MethodTextType.MTT_TYPEPREFIX)), Text(Data.GetMethodText(m, MethodTextType.MTT_NAME)),
                    Text(Data.GetMethodText(m, MethodTextType.MTT_OPENBRACKET)), string.Join(Text(Data.GetMethodText(m, MethodTextType.MTT_DELIMITER)), parameters),
                    Text(Data.GetMethodText(m, MethodTextType.MTT_CLOSEBRACKET)), Text(Data.GetMethodText(m, MethodTextType.MTT_TYPEPOSTFIX))));
            }
            return lines;
        }

        /// <summary>The language hands each text as a task-memory string (StringToCoTaskMemAuto), which the window reads to its terminating null.</summary>
        static string Text(IntPtr text)
        {
            return text == IntPtr.Zero ? "" : Marshal.PtrToStringAuto(text);
        }
    }
}
