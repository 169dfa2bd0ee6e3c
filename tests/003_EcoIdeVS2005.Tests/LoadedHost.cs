using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using VsHost;

namespace Eco.Ide.VS2005.Tests
{
    /// <summary>
    /// The host with the package loaded, once per test process: the shell framework takes the first
    /// sited host as its global service provider for the rest of the process, as in Visual Studio.
    /// The licence check refuses (its message boxes are acknowledged) and the package goes on.
    /// </summary>
    static class LoadedHost
    {
        static HostDte host;

        public static HostDte Get()
        {
            if (host == null)
            {
                host = new HostDte();
                using (new HostUser(form => DialogResult.OK))
                    ((IVsPackage)new EcoVsPackage()).SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)host.Proxy);
            }
            return host;
        }
    }
}
