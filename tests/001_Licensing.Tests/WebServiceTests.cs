using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Licensing.Tests
{
    /// <summary>
    /// The licence web services, served by the ASP.NET host stand-in on 127.0.0.1 as the README
    /// starts them, answering SOAP requests.
    /// </summary>
    public class WebServiceTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "licweb" + Guid.NewGuid().ToString("N"));
        readonly Process host;
        readonly int port;

        public WebServiceTests()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            foreach (string file in Directory.GetFiles(Path.Combine(output, "Web")))
            {
                File.Copy(file, Path.Combine(root, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(output, "Licensing.dll"), Path.Combine(root, "bin", "Licensing.dll"));
            File.Copy(Path.Combine(output, "AspNetHost.exe"), Path.Combine(root, "bin", "AspNetHost.exe"));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = Path.Combine(root, "bin", "AspNetHost.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "\"" + root + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            host = Process.Start(start);
            host.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            if (!host.HasExited)
            {
                host.Kill();
            }
            host.WaitForExit(5000);
            Directory.Delete(root, true);
        }

        string Call(string page, string ns, string method, string parameters, out HttpStatusCode status)
        {
            string envelope = "<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                + "<soap:Header><LicenseCultureSoapHeader xmlns=\"" + ns + "\"><CultureName>en-US</CultureName></LicenseCultureSoapHeader></soap:Header>"
                + "<soap:Body><" + method + " xmlns=\"" + ns + "\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + page);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + ns.TrimEnd('/') + "/" + method + "\"";
            request.Timeout = 120000;
            byte[] body = Encoding.UTF8.GetBytes(envelope);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void LicenceServerRefusesValidationWithoutItsKeyFile()
        {
            HttpStatusCode status;
            string answer = Call("LicenseService.asmx", "http://licensing-server.example/licensing/", "Validate",
                "<publicKey>x</publicKey><strongName>nokey</strongName><licenseId>1</licenseId>", out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("soap:Fault", answer);
            Assert.Contains("ConfigException", answer);
        }

        [Fact]
        public void ActivationServerRefusesActivationWithoutItsKeyFile()
        {
            HttpStatusCode status;
            string answer = Call("ActivationService.asmx", "http://www.licensing-vendor.example/licensing/activation", "Activate",
                "<nonce>x</nonce><activationFile>nokey</activationFile><informConfiguration>machine</informConfiguration>", out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("ConfigException", answer);
            Assert.Contains("ActivationService2.LoadLicense", answer);
        }
    }
}
