using System;
using System.Collections;

/// <summary>
/// Client of the concurrent-use token server (on the port the licence names): a token is acquired
/// per process, checked for each licensed type and released at exit.
/// The token server and its wire protocol are not part of this code, so this client stands in for
/// a licence server that never grants: no token is had and every check fails.
/// </summary>
internal sealed class LicenseTokenManager
{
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
    /// A token from the server, or null when it grants none: always null here.
    /// </summary>
    public string AcquireToken()
    {
        return null;
    }

    public bool CheckToken(string token, string typeName)
    {
        return false;
    }

    public void ReleaseToken(string token)
    {
    }
}
