// Part of the Visual Studio host stand-in (stubs/VsHost): the Output tool window (IVsOutputWindow,
// and the tool window's frame) with its panes (IVsOutputWindowPane), keeping each pane's text.
// Only the members the package calls exist; see StandIn.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostOutputWindow
    {
        const int E_INVALIDARG = unchecked((int)0x80070057);

        /// <summary>The panes, in the order they were created.</summary>
        public readonly List<HostOutputPane> Panes = new List<HostOutputPane>();

        /// <summary>The pane the window shows, or null.</summary>
        public HostOutputPane ActivePane;

        /// <summary>Whether the tool window has been shown.</summary>
        public bool Visible;

        public HostOutputPane Find(Guid id)
        {
            return Panes.Find(p => p.Id == id);
        }

        public int GetPane(ref Guid rguidPane, out IVsOutputWindowPane ppPane)
        {
            HostOutputPane pane = Find(rguidPane);
            ppPane = pane == null ? null : pane.Proxy;
            return pane == null ? E_INVALIDARG : 0;
        }

        /// <summary>A pane of the same id is kept as it is.</summary>
        public int CreatePane(ref Guid rguidPane, string pszPaneName, int fInitVisible, int fClearWithSolution)
        {
            if (Find(rguidPane) == null)
                Panes.Add(new HostOutputPane(this, rguidPane, pszPaneName, fInitVisible != 0));
            return 0;
        }

        public int DeletePane(ref Guid rguidPane)
        {
            HostOutputPane pane = Find(rguidPane);
            if (pane == null)
                return E_INVALIDARG;
            Panes.Remove(pane);
            if (ActivePane == pane)
                ActivePane = null;
            return 0;
        }

        /// <summary>The tool window's frame: shows the window.</summary>
        public int Show()
        {
            Visible = true;
            return 0;
        }
    }

    public class HostOutputPane
    {
        readonly HostOutputWindow window;
        public readonly Guid Id;
        public readonly string Name;
        public readonly StringBuilder Text = new StringBuilder();
        public bool Visible;
        public readonly IVsOutputWindowPane Proxy;

        public HostOutputPane(HostOutputWindow window, Guid id, string name, bool visible)
        {
            this.window = window;
            Id = id;
            Name = name;
            Visible = visible;
            Proxy = StandIn.Of<IVsOutputWindowPane>(this);
        }

        public int OutputStringThreadSafe(string pszOutputString)
        {
            lock (Text)
                Text.Append(pszOutputString);
            return 0;
        }

        public int OutputString(string pszOutputString)
        {
            return OutputStringThreadSafe(pszOutputString);
        }

        public int Activate()
        {
            Visible = true;
            window.ActivePane = this;
            return 0;
        }

        public int Clear()
        {
            lock (Text)
                Text.Length = 0;
            return 0;
        }

        public int Hide()
        {
            Visible = false;
            if (window.ActivePane == this)
                window.ActivePane = null;
            return 0;
        }
    }
}
