using Eco.Ide;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    [Collection("Display")]
    public class MessageTests
    {
        [Fact]
        public void AnErrorMessage_GoesToTheErrorListAndTheEcoPane()
        {
            PackageHost.Run((host, package) =>
            {
                IMessageService messages = (IMessageService)PackageHost.ServicesAtLoad[typeof(IMessageService)];

                messages.ClearEcoTab();
                messages.AddErrorMessage("Model has 2 errors");
                messages.AddMessage("Generated 3 classes");

                HostOutputPane pane = host.OutputWindow.ActivePane;
                Assert.Equal("ECO", pane.Name);
                Assert.Equal("Model has 2 errors\r\nGenerated 3 classes\r\n", pane.Text.ToString());
                Assert.True(host.OutputWindow.Visible);
                Assert.Contains("Error: Model has 2 errors", host.ErrorList.Tasks);
                Assert.True(host.ErrorList.InFront);

                messages.CloseEcoTab();
                Assert.Null(host.OutputWindow.Find(pane.Id));
                return 0;
            });
        }
    }
}
