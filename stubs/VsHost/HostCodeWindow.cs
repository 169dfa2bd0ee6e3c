// Part of the Visual Studio host stand-in (stubs/VsHost): the code window that shows a buffer's
// view (IVsCodeWindow), with its dropdown bar (IVsDropdownBarManager, IVsDropdownBar: the
// navigation bar's combos, filled from the language's bar client) and the window frame it sits
// in (its services give SVsWindowFrame). See StandIn.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public class HostCodeWindow
    {
        public readonly HostTextView View;
        public readonly IVsCodeWindow Proxy;
        public HostDropdownBar Bar;

        /// <summary>The frame's properties set by guid (the editor's guid, ...).</summary>
        public readonly Dictionary<int, Guid> FrameGuids = new Dictionary<int, Guid>();
        readonly IVsWindowFrame frame;
        readonly HostDte shell;

        public HostCodeWindow(HostTextView view, HostDte shell)
        {
            View = view;
            this.shell = shell;
            Proxy = StandIn.Of<IVsCodeWindow>(this, typeof(IVsDropdownBarManager), typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            frame = StandIn.Of<IVsWindowFrame>(this);
        }

        public int GetPrimaryView(out IVsTextView ppView)
        {
            ppView = View.Proxy;
            return 0;
        }

        /// <summary>The second view of a split window; none until the user splits it.</summary>
        public HostTextView Second;

        public int GetSecondaryView(out IVsTextView ppView)
        {
            ppView = Second == null ? null : Second.Proxy;
            return Second == null ? unchecked((int)0x80004005) : 0;
        }

        public int GetLastActiveView(out IVsTextView ppView)
        {
            return GetPrimaryView(out ppView);
        }

        public int GetBuffer(out IVsTextLines ppBuffer)
        {
            ppBuffer = View.Buffer.Proxy;
            return 0;
        }

        public int AddDropdownBar(int cCombos, IVsDropdownBarClient pClient)
        {
            Bar = new HostDropdownBar(pClient, cCombos);
            return pClient.SetDropdownBar(Bar.Proxy);
        }

        public int GetDropdownBar(out IVsDropdownBar ppDropdownBar)
        {
            ppDropdownBar = Bar == null ? null : Bar.Proxy;
            return 0;
        }

        public int RemoveDropdownBar()
        {
            Bar = null;
            return 0;
        }

        /// <summary>The window's services: its frame (SVsWindowFrame), else the shell's.</summary>
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            if (guidService != typeof(SVsWindowFrame).GUID)
                return shell.QueryService(ref guidService, ref riid, out ppvObject);
            ppvObject = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(frame);
            return 0;
        }

        public int SetGuidProperty(int propid, ref Guid rguid)
        {
            FrameGuids[propid] = rguid;
            return 0;
        }
    }

    /// <summary>The dropdown bar: its combos' selections; the entries come from the bar's client.</summary>
    public class HostDropdownBar
    {
        public readonly IVsDropdownBarClient Client;
        public readonly IVsDropdownBar Proxy;
        public readonly int[] Selection;

        public HostDropdownBar(IVsDropdownBarClient client, int combos)
        {
            Client = client;
            Selection = new int[combos];
            Proxy = StandIn.Of<IVsDropdownBar>(this);
        }

        /// <summary>The entries of a combo as the bar shows them (the client's texts).</summary>
        public List<string> Entries(int combo)
        {
            uint count, type;
            IntPtr images;
            Client.GetComboAttributes(combo, out count, out type, out images);
            List<string> entries = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string text;
                Client.GetEntryText(combo, i, out text);
                entries.Add(text);
            }
            return entries;
        }

        /// <summary>The user picks an entry: the bar selects it and tells the client.</summary>
        public int Choose(int combo, int index)
        {
            Selection[combo] = index;
            return Client.OnItemChosen(combo, index);
        }

        public int RefreshCombo(int iCombo, int iNewSelection)
        {
            Selection[iCombo] = iNewSelection;
            return 0;
        }

        public int GetCurrentSelection(int iCombo, out int piCurSel)
        {
            piCurSel = Selection[iCombo];
            return 0;
        }

        public int SetCurrentSelection(int iCombo, int iNewSelection)
        {
            Selection[iCombo] = iNewSelection;
            return 0;
        }

        public int GetClient(out IVsDropdownBarClient ppClient)
        {
            ppClient = Client;
            return 0;
        }
    }
}
