using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Client of the concurrent-use token server (the host is the setting Licensing.TokenServer,
/// by default this machine; the port is the one the licence names): a token is acquired per
/// process, checked for each licensed type and released at exit.
/// The token server is not part of this library; when none answers, no token is had and every
/// check fails.
/// </summary>
internal sealed class LicenseTokenManager
{
    private static readonly string Host = ConfigurationManager.AppSettings["Licensing.TokenServer"] ?? "localhost";
    private const int TimeoutMilliseconds = 2000;

    private static readonly Hashtable instances = new Hashtable();

    private readonly int port;
    private readonly int productId;

    private LicenseTokenManager(int port, int productId)
    {
        this.port = port;
        this.productId = productId;
    }

    public static LicenseTokenManager GetInstance(int port, int productId)
    {
        lock (instances)
        {
            string key = port + "/" + productId;
            LicenseTokenManager manager = instances[key] as LicenseTokenManager;
            if (manager == null)
            {
                manager = new LicenseTokenManager(port, productId);
                instances[key] = manager;
            }
            return manager;
        }
    }

    /// <summary>
    /// The manager already made for the port (any product when productId is -1); with create, one
    /// is made when none exists. Null otherwise.
    /// </summary>
    public static LicenseTokenManager TryGetInstance(int port, int productId, bool create)
    {
        lock (instances)
        {
            foreach (LicenseTokenManager manager in instances.Values)
            {
                if (manager.port == port && (productId == -1 || manager.productId == productId))
                {
                    return manager;
                }
            }
        }
        return create ? GetInstance(port, productId) : null;
    }

    /// <summary>
    /// A token from the server, or null when it grants none (all in use, or no server).
    /// </summary>
    public string AcquireToken()
    {
        string answer = Send("ACQUIRE " + productId);
        return (answer == null || answer.Length == 0 || answer == "DENIED") ? null : answer;
    }

    public bool CheckToken(string token, string typeName)
    {
        if (token == null)
        {
            return false;
        }
        return Send("CHECK " + productId + " " + token + " " + typeName) == "OK";
    }

    public void ReleaseToken(string token)
    {
        if (token != null)
        {
            Send("RELEASE " + productId + " " + token);
        }
    }

    /// <summary>
    /// One request line, one answer line; null when the server cannot be reached.
    /// </summary>
    private string Send(string request)
    {
        try
        {
            using (TcpClient client = new TcpClient())
            {
                IAsyncResult connecting = client.BeginConnect(Host, port, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(TimeoutMilliseconds) || !client.Connected)
                {
                    return null;
                }
                client.EndConnect(connecting);
                client.ReceiveTimeout = TimeoutMilliseconds;
                NetworkStream stream = client.GetStream();
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                writer.WriteLine(request);
                writer.Flush();
                return new StreamReader(stream, Encoding.UTF8).ReadLine();
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
