using System;
using System.Linq;
using System.Windows.Forms;
using Eco.Handles.Design;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    [Collection("Display")]
    public class PackageTests
    {
        static readonly Guid EcoToolsMenu = new Guid("7ecf6efb-6c2e-4186-81af-463180d7b716");
        const uint AboutCommand = 256, ContextAgentCommand = 260;
        static readonly Guid ContextAgentWindow = new Guid("29feb71b-c8f3-493b-b20b-2160ce46ffd9");

        static string[] TypeNames(HostDte host, string category)
        {
            return host.Toolbox.Categories[category].Select(i => i.TypeName).Distinct().OrderBy(n => n).ToArray();
        }

        [Fact]
        public void PackageStart_RegistersTheServicesAddsTheCommandsAndFillsTheToolbox()
        {
            PackageHost.Run((host, package) =>
            {
                Assert.IsType<IdeServiceImpl>(PackageHost.ServicesAtLoad[typeof(IIdeService)]);
                Assert.IsType<FeatureServiceImpl>(PackageHost.ServicesAtLoad[typeof(IFeatureService)]);
                Assert.IsType<MessageServiceImpl>(PackageHost.ServicesAtLoad[typeof(IMessageService)]);

                const uint SupportedAndEnabled = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                Assert.Equal(SupportedAndEnabled, host.QueryCommand(package, EcoToolsMenu, AboutCommand));
                Assert.Equal(SupportedAndEnabled, host.QueryCommand(package, EcoToolsMenu, ContextAgentCommand));

                Assert.Contains("Eco.Handles.ElementHandle", TypeNames(host, "ECO 5.0"));
                Assert.Contains("Eco.Web.UI.WebControls.EcoDataSource", TypeNames(host, "ECO 5.0"));
                Assert.Contains("Eco.Persistence.SqlServer.PersistenceMapperSqlServer", TypeNames(host, "ECO 5.0 Persistence"));
                Assert.Contains("Eco.Persistence.PersistenceMapperProvider", TypeNames(host, "ECO 5.0 Persistence"));
                return 0;
            });
        }

        [Fact]
        public void AboutAndContextAgentCommands_ShowTheAboutBoxAndTheContextAgentWindow()
        {
            PackageHost.Run((host, package) =>
            {
                using (HostUser user = new HostUser(form => DialogResult.OK))
                {
                    Assert.Equal(0, host.RunCommand(package, EcoToolsMenu, AboutCommand));
                    Assert.Single(user.Seen);
                    Assert.StartsWith("About ECO", user.Seen[0]);
                }

                Assert.Equal(0, host.RunCommand(package, EcoToolsMenu, ContextAgentCommand));

                HostFrame frame = (HostFrame)StandIn.ModelOf(host.Shell.Frames[ContextAgentWindow]);
                Assert.True(frame.Shown);
                Assert.Equal("ContextAgent", frame.Caption);
                Control window = (Control)((ToolWindowPane)frame.Pane).Window;
                Assert.Same(ContextController.Instance.GetRootControl(), window.Controls[0]);
                return 0;
            });
        }
    }
}
