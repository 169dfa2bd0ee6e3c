using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Eco.Design.WebUpdate;
using Eco.Ide;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    public class UpdateManagerTests : IMessageService
    {
        readonly List<string> messages = new List<string>();
        void IMessageService.AddErrorMessage(string message) { messages.Add(message); }
        void IMessageService.AddMessage(string message) { messages.Add(message); }
        void IMessageService.ClearEcoTab() { }
        void IMessageService.CloseEcoTab() { }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void CheckForUpdates_AsksTheConfiguredServerAndReportsANewerVersion()
        {
            EcoIdeIntegration.RegisterService(typeof(IMessageService), this);
            int port = FreePort();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://localhost:" + port + "/eco/");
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
                Environment.SetEnvironmentVariable("ECO_UPDATE_URL", "http://localhost:" + port + "/eco");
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
            }
            finally
            {
                Environment.SetEnvironmentVariable("ECO_UPDATE_URL", null);
                server.Close();
            }
        }
    }
}
