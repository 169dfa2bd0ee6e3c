// Part of the Visual Studio host stand-in (stubs/VsHost): what the host does with a package. It
// offers the toolbox and the task context, sites the package as Visual Studio does when it loads
// it, has it fill the toolbox as on its first load, asks for and runs its menu commands as the
// shell does (through the package's command target), and lists it as the About box does. See
// StandIn.
using System;
using System.Drawing.Design;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

namespace VsHost
{
    public partial class HostDte
    {
        /// <summary>The toolbox (IToolboxService).</summary>
        public readonly HostToolbox Toolbox = new HostToolbox();

        /// <summary>
        /// Loads the package: SetSite (which initializes it), then, as on the package's first load,
        /// ResetDefaults for its toolbox items. Returns SetSite's result.
        /// </summary>
        public int LoadPackage(IVsPackage package)
        {
            Services[typeof(IToolboxService).GUID] = StandIn.Of<IToolboxService>(Toolbox);
            OfferTaskContext();
            int hr = package.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)Proxy);
            if (hr == 0)
                hr = package.ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
            return hr;
        }

        JoinableTaskContext taskContext;

        /// <summary>Offers the shell's task context (SVsTaskSchedulerService) on the calling thread, the host's main thread.</summary>
        public void OfferTaskContext()
        {
            // The host is the shell, whose task context this is (packages use ThreadHelper's).
#pragma warning disable VSSDK005
            if (taskContext == null)
                taskContext = new JoinableTaskContext();
#pragma warning restore VSSDK005
            Services[typeof(SVsTaskSchedulerService).GUID] = StandIn.Of<IVsTaskSchedulerService>(this, typeof(IVsTaskSchedulerService2));
        }

        /// <summary>
        /// The shell's task context (SVsTaskSchedulerService), which tells the shell framework its
        /// main thread: the thread that loaded the package.
        /// </summary>
        public object GetAsyncTaskContext() { return taskContext; }

        /// <summary>
        /// A menu command's state as the shell asks for it before it shows the menu (OLECMDF flags:
        /// supported, enabled, ...); 0 for a command the package does not know.
        /// </summary>
        public uint QueryCommand(IVsPackage package, Guid group, uint id)
        {
            OLECMD[] command = { new OLECMD { cmdID = id } };
            ((IOleCommandTarget)package).QueryStatus(ref group, 1, command, IntPtr.Zero);
            return command[0].cmdf;
        }

        /// <summary>
        /// What the shell's About box lists for an installed product (IVsInstalledProduct): its
        /// name, id and details, with its splash bitmap and logo icon from the package's resources.
        /// </summary>
        public string AboutBoxEntry(IVsPackage package)
        {
            IVsInstalledProduct product = (IVsInstalledProduct)package;
            string name, id, details;
            uint splash, logo;
            product.OfficialName(out name);
            product.ProductID(out id);
            product.ProductDetails(out details);
            product.IdBmpSplash(out splash);
            product.IdIcoLogoForAboutbox(out logo);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager("VSPackage", package.GetType().Assembly);
            System.Drawing.Bitmap splashBitmap = (System.Drawing.Bitmap)resources.GetObject(splash.ToString());
            System.Drawing.Icon logoIcon = (System.Drawing.Icon)resources.GetObject(logo.ToString());
            return string.Format("{0} {1}: {2} (splash {3}x{4}, icon {5}x{6})", name, id, details,
                splashBitmap.Width, splashBitmap.Height, logoIcon.Width, logoIcon.Height);
        }

        /// <summary>Runs a menu command of the package as the shell does when the user picks it.</summary>
        public int RunCommand(IVsPackage package, Guid group, uint id)
        {
            return ((IOleCommandTarget)package).Exec(ref group, id, 0, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
