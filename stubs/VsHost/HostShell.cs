// Part of the Visual Studio host stand-in (stubs/VsHost): the shell's window service (SVsUIShell,
// IVsUIShell). Its members stand in the partial files HostShell.*.cs; see StandIn.
namespace VsHost
{
    public partial class HostShell
    {
        readonly HostDte dte;

        public HostShell(HostDte dte)
        {
            this.dte = dte;
        }
    }
}
