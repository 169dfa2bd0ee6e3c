using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Eco.Handles.Design;
using Eco.Ide;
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

        static readonly string[] EcoComponents = { "Eco.Handles.ElementHandle", "Eco.Handles.CurrencyManagerHandle", "Eco.Web.UI.WebControls.EcoDataSource", "Eco.Tree.EcoTreeDefinitionHandle" };
        static readonly string[] PersistenceComponents = { "Eco.Persistence.PersistenceMapperProvider", "Eco.Persistence.SqlServer.PersistenceMapperSqlServer", "Eco.Persistence.Oracle.PersistenceMapperOracle", "Eco.Persistence.MySql.PersistenceMapperMySql" };

        static void AssertToolboxHoldsEachComponentOnceInItsCategory(HostDte host)
        {
            Assert.Equal(new[] { "ECO 5.0", "ECO 5.0 Persistence" }, host.Toolbox.Categories.Keys);
            Assert.Equal(EcoComponents, host.Toolbox.Categories["ECO 5.0"].Select(i => i.TypeName));
            Assert.Equal(PersistenceComponents, host.Toolbox.Categories["ECO 5.0 Persistence"].Select(i => i.TypeName));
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

                AssertToolboxHoldsEachComponentOnceInItsCategory(host);
                return 0;
            });
        }

        [Fact]
        public void AboutAndContextAgentCommands_ShowTheAboutBoxAndTheContextAgentWindow()
        {
            PackageHost.Run((host, package) =>
            {
                // The user resets the toolbox from the About box, then closes it.
                using (HostUser user = new HostUser(form =>
                {
                    form.Controls.OfType<Button>().Single(b => b.Text == "Reset toolbox").PerformClick();
                    return DialogResult.OK;
                }))
                {
                    Assert.Equal(0, host.RunCommand(package, EcoToolsMenu, AboutCommand));
                    Assert.Single(user.Seen);
                    Assert.StartsWith("About ECO", user.Seen[0]);
                }
                AssertToolboxHoldsEachComponentOnceInItsCategory(host);

                Assert.Equal(0, host.RunCommand(package, EcoToolsMenu, ContextAgentCommand));

                HostFrame frame = (HostFrame)StandIn.ModelOf(host.Shell.Frames[ContextAgentWindow]);
                Assert.True(frame.Shown);
                Assert.Equal("ContextAgent", frame.Caption);
                Assert.True(frame.Bitmap.Width > 0);
                Control window = (Control)((ToolWindowPane)frame.Pane).Window;
                Assert.Same(ContextController.Instance.GetRootControl(), window.Controls[0]);
                return 0;
            });
        }

        [Fact]
        public void IdeService_FollowsTheOpenedSolutionAndItsBuildsAndAnswersForTheActiveProject()
        {
            string dir = Path.Combine(Path.GetTempPath(), "EcoPackageTest" + Guid.NewGuid().ToString("N"));
            PackageHost.Run((host, package) =>
            {
                IIdeService ide = (IIdeService)PackageHost.ServicesAtLoad[typeof(IIdeService)];
                host.Solution.Close(false);
                Directory.CreateDirectory(dir);
                string template = Path.Combine(dir, "Template.csproj");
                File.WriteAllText(template, "<Project />");
                host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, "Model"), "Model", false);
                EnvDTE.Project app = host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, "App"), "App", false);
                string form = Path.Combine(dir, "Form1.cs");
                File.WriteAllText(form, "");
                app.ProjectItems.AddFromFileCopy(form);

                int opened = 0;
                List<string> built = new List<string>();
                List<bool> results = new List<bool>();
                EventHandler onOpened = (s, e) => opened++;
                PreCompileEventHandler onPreCompile = (s, e) => built.Add(e.ProjectName ?? "(solution)");
                PostCompileEventHandler onPostCompile = (s, e) => results.Add(e.Success);
                ide.ProjectOpened += onOpened;
                ide.PreCompile += onPreCompile;
                ide.PostCompile += onPostCompile;
                try
                {
                    host.Events.RaiseOpened();
                    host.Events.RaiseBuild("Debug", "Any CPU", Tuple.Create(@"Model\Model.csproj", true), Tuple.Create(@"App\App.csproj", false));
                }
                finally
                {
                    ide.ProjectOpened -= onOpened;
                    ide.PreCompile -= onPreCompile;
                    ide.PostCompile -= onPostCompile;
                }
                host.Events.RaiseOpened();

                Assert.Equal(1, opened);
                Assert.Equal(new[] { "(solution)", @"Model\Model.csproj", @"App\App.csproj" }, built);
                Assert.Equal(new[] { true, false, true }, results);
                IIdeProject active = ide.GetActiveProject();
                Assert.Equal(app.FullName, active.FileName);
                Assert.True(active.ContainsFile(Path.Combine(Path.Combine(dir, "App"), "Form1.cs")));
                host.Solution.Close(false);
                Directory.Delete(dir, true);
                return 0;
            });
        }
    }
}
