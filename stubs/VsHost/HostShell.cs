// Part of the Visual Studio host stand-in (stubs/VsHost): the shell's window service (SVsUIShell,
// IVsUIShell). Its members stand in the partial files HostShell.*.cs; see StandIn.
namespace VsHost
{
    public partial class HostShell
    {
        readonly HostDte dte;

        /// <summary>The tool windows' frames the shell holds, by the window's persistence guid.</summary>
        public readonly System.Collections.Generic.Dictionary<System.Guid, object> Frames = new System.Collections.Generic.Dictionary<System.Guid, object>();

        public HostShell(HostDte dte)
        {
            this.dte = dte;
        }
    }
}
