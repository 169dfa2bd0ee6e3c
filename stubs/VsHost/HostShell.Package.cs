// Part of the Visual Studio host stand-in (stubs/VsHost): the tool windows the shell creates for a
// package (IVsUIShell.CreateToolWindow) and their frames, which record whether they are shown. See
// StandIn.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostShell
    {
        /// <summary>Makes the frame for the package's window pane and keeps it in Frames.</summary>
        public int CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot,
            ref Guid rguidAutoActivate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, string pszCaption, int[] pfDefPos, out IVsWindowFrame ppWindowFrame)
        {
            ppWindowFrame = StandIn.Of<IVsWindowFrame>(new HostFrame(punkTool, pszCaption), typeof(IVsWindowFrame2));
            Frames[rguidPersistenceSlot] = ppWindowFrame;
            return 0;
        }
    }

    /// <summary>A tool window's frame: the pane it holds, its properties, and whether it is shown.</summary>
    public class HostFrame
    {
        public readonly object Pane;
        public string Caption;
        public System.Drawing.Bitmap Bitmap;
        public bool Shown;
        public readonly Dictionary<int, object> Properties = new Dictionary<int, object>();

        public HostFrame(object pane, string caption)
        {
            Pane = pane;
            Caption = caption;
        }

        public int SetProperty(int propid, object var)
        {
            Properties[propid] = var;
            if (propid == (int)__VSFPROPID.VSFPROPID_Caption)
                Caption = (string)var;
            // The window's image strip is a bitmap of the package's resources, by number.
            if (propid == (int)__VSFPROPID.VSFPROPID_BitmapResource)
                Bitmap = (System.Drawing.Bitmap)new System.Resources.ResourceManager("VSPackage", Pane.GetType().Assembly).GetObject(var.ToString());
            return 0;
        }

        public int GetProperty(int propid, out object pvar)
        {
            return Properties.TryGetValue(propid, out pvar) ? 0 : unchecked((int)0x80004005);
        }

        /// <summary>The listeners to the frame's events (IVsWindowFrame2.Advise), by cookie.</summary>
        public readonly List<IVsWindowFrameNotify> Listeners = new List<IVsWindowFrameNotify>();

        public int Advise(IVsWindowFrameNotify pNotify, out uint pdwCookie)
        {
            Listeners.Add(pNotify);
            pdwCookie = (uint)Listeners.Count;
            return 0;
        }

        public int Show()
        {
            Shown = true;
            return 0;
        }
    }
}
