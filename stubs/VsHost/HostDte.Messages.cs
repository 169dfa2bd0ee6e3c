// Part of the Visual Studio host stand-in (stubs/VsHost): the host offers its Output window
// (SVsOutputWindow, whose tool window the shell finds among its frames) and its Error List
// (SVsErrorList, a task list). See HostOutputWindow and HostErrorList.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostDte
    {
        /// <summary>The Output tool window and its panes.</summary>
        public readonly HostOutputWindow OutputWindow = new HostOutputWindow();

        /// <summary>The Error List and the tasks its providers hand in.</summary>
        public readonly HostErrorList ErrorList = new HostErrorList();

        void OfferMessages()
        {
            Services[typeof(SVsOutputWindow).GUID] = StandIn.Of<IVsOutputWindow>(OutputWindow);
            Services[typeof(SVsErrorList).GUID] = StandIn.Of<IVsErrorList>(ErrorList, typeof(IVsTaskList));
            Shell.Frames[new Guid(EnvDTE.Constants.vsWindowKindOutput)] = StandIn.Of<IVsWindowFrame>(OutputWindow);
        }
    }
}
