using System;

/// <summary>
/// Names a licence server for the assembly's components: its address and, optionally, the key
/// sent with each request.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = true)]
internal sealed class LicenseSearchAttribute : Attribute
{
    private readonly string uri;
    private readonly string key;

    public LicenseSearchAttribute(string uri)
    {
        this.uri = uri;
    }

    public LicenseSearchAttribute(string uri, string key)
    {
        this.uri = uri;
        this.key = key;
    }

    public string Uri
    {
        get { return uri; }
    }

    public string Key
    {
        get { return key; }
    }
}
