// Stand-in for the ASP.NET web server (xsp4 / IIS): serves one ASP.NET application folder
// (e.g. 001_Licensing/Web, the licence and activation web services) on 127.0.0.1 at the given
// port. Requests are read by HttpListener and run by the ASP.NET runtime of the framework
// (System.Web.Hosting), POST bodies included, so SOAP and HTTP-POST calls work.
// Usage: mono AspNetHost.exe <application folder> <port>
// The application folder's bin/ must hold AspNetHost.exe and the application's assemblies.
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AspNetHost <application folder> <port>");
                return 2;
            }
            string folder = Path.GetFullPath(args[0]);
            int port = int.Parse(args[1]);
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", folder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("serving " + folder + " on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    RequestData data = new RequestData(context);
                    try
                    {
                        host.Process(data, new Response(context));
                    }
                    catch (AppDomainUnloadedException)
                    {
                        // ASP.NET restarts the application when its files change.
                        host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", folder);
                        host.Process(data, new Response(context));
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    /// <summary>Runs each request in the application's domain.</summary>
    public class Host : MarshalByRefObject
    {
        public void Process(RequestData data, Response response)
        {
            HttpRuntime.ProcessRequest(new ListenerWorkerRequest(data, response));
            response.Wait();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>What the application's domain needs of one request.</summary>
    [Serializable]
    public class RequestData
    {
        public readonly string method;
        public readonly string path;
        public readonly string query;
        public readonly byte[] body;
        public readonly string[][] headers;
        public readonly string localAddress;
        public readonly int localPort;
        public readonly string remoteAddress;

        public RequestData(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            method = request.HttpMethod;
            path = request.Url.AbsolutePath;
            query = request.Url.Query.TrimStart('?');
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            headers = new string[request.Headers.Count][];
            for (int i = 0; i < request.Headers.Count; i++)
            {
                headers[i] = new string[] { request.Headers.GetKey(i), request.Headers.Get(i) };
            }
            localAddress = request.LocalEndPoint.Address.ToString();
            localPort = request.LocalEndPoint.Port;
            remoteAddress = request.RemoteEndPoint.Address.ToString();
        }
    }

    /// <summary>One HttpListener request as ASP.NET sees it.</summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly string method;
        private readonly string path;
        private readonly string query;
        private readonly byte[] body;
        private readonly string[][] headers;
        private readonly string localAddress;
        private readonly int localPort;
        private readonly string remoteAddress;
        private readonly Response response;

        public ListenerWorkerRequest(RequestData data, Response response)
            : base(data.path.TrimStart('/'), data.query, null)
        {
            method = data.method;
            path = data.path;
            query = data.query;
            body = data.body;
            headers = data.headers;
            localAddress = data.localAddress;
            localPort = data.localPort;
            remoteAddress = data.remoteAddress;
            this.response = response;
        }

        public override string GetUriPath() { return path; }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return query.Length > 0 ? path + "?" + query : path; }
        public override string GetHttpVerbName() { return method; }
        public override string GetLocalAddress() { return localAddress; }
        public override int GetLocalPort() { return localPort; }
        public override string GetRemoteAddress() { return remoteAddress; }
        public override string GetServerName() { return localAddress; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }

        public override string GetKnownRequestHeader(int index)
        {
            return Header(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Header(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return headers;
        }

        private string Header(string name)
        {
            foreach (string[] header in headers)
            {
                if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase))
                {
                    return header[1];
                }
            }
            return null;
        }

        public override void SendStatus(int statusCode, string statusDescription) { response.Status(statusCode, statusDescription); }
        public override void SendKnownResponseHeader(int index, string value) { response.Header(GetKnownResponseHeaderName(index), value); }
        public override void SendUnknownResponseHeader(string name, string value) { response.Header(name, value); }
        public override void SendResponseFromMemory(byte[] data, int length) { response.Write(data, length); }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { response.End(); }
    }

    /// <summary>Writes the answer back through HttpListener from the application's domain.</summary>
    public class Response : MarshalByRefObject
    {
        private readonly HttpListenerContext context;
        private readonly MemoryStream content = new MemoryStream();

        public Response(HttpListenerContext context)
        {
            this.context = context;
        }

        public void Status(int code, string description)
        {
            context.Response.StatusCode = code;
            context.Response.StatusDescription = description;
        }

        public void Header(string name, string value)
        {
            if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.ContentType = value;
                return;
            }
            try
            {
                context.Response.Headers[name] = value;
            }
            catch (ArgumentException)
            {
            }
        }

        public void Write(byte[] data, int length)
        {
            content.Write(data, 0, length);
        }

        private readonly System.Threading.ManualResetEvent ended = new System.Threading.ManualResetEvent(false);

        /// <summary>Waits until ASP.NET has finished the request (it may finish on another thread).</summary>
        public void Wait()
        {
            ended.WaitOne(TimeSpan.FromMinutes(2));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void End()
        {
            context.Response.ContentLength64 = content.Length;
            content.Position = 0;
            content.CopyTo(context.Response.OutputStream);
            context.Response.OutputStream.Close();
            ended.Set();
        }
    }
}
