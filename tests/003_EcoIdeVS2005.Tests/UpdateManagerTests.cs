using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Eco.Design.WebUpdate;
using Eco.Ide;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    // In the collection of the package's tests: it registers its own message service, which they use.
    [Collection("Display")]
    public class UpdateManagerTests : IMessageService
    {
        readonly List<string> messages = new List<string>();
        void IMessageService.AddErrorMessage(string message) { messages.Add(message); }
        void IMessageService.AddMessage(string message) { messages.Add(message); }
        void IMessageService.ClearEcoTab() { }
        void IMessageService.CloseEcoTab() { }

        [Fact]
        public void CheckForUpdates_AsksTheConfiguredServerAndReportsANewerVersion()
        {
            EcoIdeIntegration.RegisterService(typeof(IMessageService), this);
            // The address is the test project's App.config setting Eco.UpdateUrl.
            HttpListener server = new HttpListener();
            server.Prefixes.Add(UpdateManager.UpdateUrl);
            server.Start();
            Thread serving = new Thread(() =>
            {
                HttpListenerContext context = server.GetContext();
                byte[] body = Encoding.ASCII.GetBytes(context.Request.Url.AbsolutePath == "/eco/version.txt" ? "5.1\n" : "");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            serving.Start();
            try
            {
                UpdateManager.CheckForUpdates(false);
                Assert.Equal(new[] { "ECO 5.1 is available (installed: 5.0)." }, messages);

                // Nobody answers any more: silent unless asked for.
                serving.Join();
                server.Stop();
                messages.Clear();
                UpdateManager.CheckForUpdates(false);
                Assert.Empty(messages);
                UpdateManager.CheckForUpdates(true);
                Assert.Single(messages);
                Assert.StartsWith("Update check failed", messages[0]);

                // so does an address that is no web address (the scheme left out)
                Environment.SetEnvironmentVariable("ECO_UPDATE_URL", "localhost:9/eco");
                messages.Clear();
                UpdateManager.CheckForUpdates(true);
                Assert.StartsWith("Update check failed", Assert.Single(messages));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ECO_UPDATE_URL", null);
                server.Close();
            }
        }
    }
}
