// Part of the Visual Studio host stand-in (stubs/VsHost): the shell services a wizard run asks
// for beyond the defaults: the solution service (SVsSolution), the designers' type service
// (DynamicTypeService) and Solution Explorer's frame.
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostDte
    {
        /// <summary>Solution Explorer, once offered.</summary>
        public HostSolutionExplorer SolutionExplorer;

        /// <summary>Offers the solution's services; a second call changes nothing.</summary>
        public void OfferSolutionServices()
        {
            if (SolutionExplorer != null)
                return;
            Services[typeof(SVsSolution).GUID] = StandIn.Of<IVsSolution>(Solution);
            Services[typeof(DynamicTypeService).GUID] = new HostTypeService();
            SolutionExplorer = new HostSolutionExplorer();
            Shell.Frames[HostSolutionExplorer.Guid] = SolutionExplorer.Frame;
        }
    }
}
