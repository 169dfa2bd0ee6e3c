// Part of the Visual Studio host stand-in (stubs/VsHost): the shell's tool-window lookup
// (IVsUIShell.FindToolWindow) over the frames the shell holds.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostShell
    {
        /// <summary>
        /// The frame of the tool window kept in Frames under the guid; S_OK with no frame when the
        /// window is not there (nothing is created).
        /// </summary>
        public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame)
        {
            object frame;
            Frames.TryGetValue(rguidPersistenceSlot, out frame);
            ppWindowFrame = (IVsWindowFrame)frame;
            return 0;
        }
    }
}
