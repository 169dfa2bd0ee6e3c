using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

/// <summary>
/// One licence of a licence file: its id, serial number, the types it covers (tags), named
/// properties and its conditions (LicenseBase). It is valid for a type when the signer verifies
/// its signature and every condition passes. Returned to the component by CachingLicenseProvider.
/// </summary>
[Serializable]
internal class AppResources : License
{
    /// <summary>File version from which a licence without tags covers every type.</summary>
    public static readonly Version aol = new Version(2, 0);

    /// <summary>File version from which agreement entries keep the accepted flag.</summary>
    public static readonly Version DmrFixMyPath = new Version(2, 0);

    /// <summary>
    /// Accepts licence agreements without showing them. Always off: the agreement is shown.
    /// </summary>
    public static readonly bool LicenseAgree = false;

    private static StringCollection additionalSearchPaths;

    private string id;
    private string serialNumber;
    private string signature;
    private Version fileVersion = LicenseSigner.CurrentVersion;
    private StringCollection tags = new StringCollection();
    private Hashtable properties = new Hashtable();
    private LicenseList limits;
    private AppResources fallback;
    private bool embedded;
    private bool locked;
    private string instanceId = Guid.NewGuid().ToString();
    private StringBuilder errors = new StringBuilder();
    [NonSerialized]
    private ConfigCollection collection;
    [NonSerialized]
    private LicenseSigner signer;
    [NonSerialized]
    private Type licensedType;

    public AppResources()
    {
        limits = new LicenseList(this);
    }

    public AppResources(XmlNode node) : this()
    {
        Load(node);
    }

    /// <summary>
    /// A licence read from its XML text.
    /// </summary>
    public static AppResources a(string xml)
    {
        AppResources license = new AppResources();
        license.bi(xml);
        return license;
    }

    public static void Initialize()
    {
        if (additionalSearchPaths == null)
        {
            additionalSearchPaths = new StringCollection();
        }
    }

    #region Host and settings

    /// <summary>
    /// True while a web request is served.
    /// </summary>
    public static bool IsHosted()
    {
        return HttpContext.Current != null;
    }

    /// <summary>
    /// True inside an ASP.NET application with a current request.
    /// </summary>
    public static bool IsWebApplication()
    {
        return HttpRuntime.AppDomainAppId != null && HttpContext.Current != null;
    }

    /// <summary>
    /// True on a licence or activation server, where no dialog may be shown.
    /// </summary>
    public static bool IsActivationServer()
    {
        return IsHosted();
    }

    /// <summary>
    /// True when no user can answer a dialog.
    /// </summary>
    public static bool IsUnattended()
    {
        return !Environment.UserInteractive || IsHosted();
    }

    public static IWebProxy GetProxy()
    {
        return WebRequest.DefaultWebProxy;
    }

    /// <summary>
    /// The folder licence key files are looked up in when no other is given: the web
    /// application's bin folder, else the application's base folder.
    /// </summary>
    public static string GetDefaultCultureName()
    {
        if (HttpRuntime.AppDomainAppId != null && HttpRuntime.BinDirectory != null)
        {
            return HttpRuntime.BinDirectory;
        }
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>
    /// The per-user folder licences for every application are imported to and searched in.
    /// </summary>
    public static string GetApplicationDataDirectory()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), typeof(AppResources).Assembly.GetName().Name);
    }

    /// <summary>
    /// Folders licence files were imported from in this process; searched after the usual ones.
    /// </summary>
    public static StringCollection GetAdditionalSearchPaths()
    {
        Initialize();
        return additionalSearchPaths;
    }

    /// <summary>
    /// The key file format the application asks for; null when it asks for none, so the
    /// current one is used.
    /// </summary>
    public static Version aG()
    {
        return null;
    }

    #endregion

    #region Identity

    /// <summary>The licence id.</summary>
    public string F()
    {
        return id;
    }

    public void SetId(string value)
    {
        EnsureNotLocked();
        id = value;
    }

    public string GetSerialNumber()
    {
        return serialNumber;
    }

    public void SetSerialNumber(string value)
    {
        EnsureNotLocked();
        serialNumber = value;
    }

    public override string LicenseKey
    {
        get { return serialNumber; }
    }

    /// <summary>Full type names this licence covers; "*" covers every type.</summary>
    public StringCollection k()
    {
        return tags;
    }

    public Hashtable GetProperties()
    {
        return properties;
    }

    public string GetProductName()
    {
        return properties["Product"] as string;
    }

    public string GetEdition()
    {
        return properties["Edition"] as string;
    }

    public string GetWildcardPath()
    {
        return properties["WildcardPath"] as string;
    }

    public bool IsLowPriority()
    {
        return properties.Contains("LowPriority");
    }

    /// <summary>
    /// An unlocked trial is tried together with the full licences instead of after them.
    /// </summary>
    public bool IsUnlocked()
    {
        return properties.Contains("Unlocked");
    }

    public Version getFileVersion()
    {
        return fileVersion;
    }

    public string GetInstanceId()
    {
        return instanceId;
    }

    /// <summary>The type the licence was last validated for.</summary>
    public Type X()
    {
        return licensedType;
    }

    /// <summary>
    /// A full (not trial) licence: the vendor's footer links are not shown.
    /// </summary>
    public bool R()
    {
        return !IsTrial();
    }

    /// <summary>
    /// True when the licence has no file of its own (embedded or never saved), so imported
    /// licences go to the application's folder.
    /// </summary>
    public bool Y()
    {
        return IsEmbedded() || collection == null || collection.GetFilePath() == null;
    }

    /// <summary>Key code range and group count of the activation key (see LicenseSigner.ValidateKey).</summary>
    public int u()
    {
        return LicenseBase.UnsignedHash(serialNumber == null ? "" : serialNumber) & 0x3FFFFFFF;
    }

    public int w()
    {
        return u();
    }

    public int B()
    {
        return 8;
    }

    #endregion

    #region Conditions

    public LicenseList GetLicenses()
    {
        return limits;
    }

    public bool IsTrial()
    {
        return aW(typeof(TrialLicense)) != null;
    }

    /// <summary>
    /// The first condition of the given type, looked for in composites too.
    /// </summary>
    public LicenseBase aW(Type type)
    {
        return Find(limits, type);
    }

    private static LicenseBase Find(LicenseList list, Type type)
    {
        foreach (LicenseBase limit in list)
        {
            if (type.IsInstanceOfType(limit))
            {
                return limit;
            }
            CompositeLicense composite = limit as CompositeLicense;
            if (composite != null)
            {
                LicenseBase found = Find(composite.Children, type);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    public AppResources GetFallback()
    {
        return fallback;
    }

    /// <summary>
    /// Checks every condition for the type. Without user interface each condition is only
    /// peeked at, and one that needs the user fails.
    /// </summary>
    public bool Validate(LicenseContext context, Type type, object instance, bool allowUserInterface)
    {
        licensedType = type;
        errors.Length = 0;
        foreach (LicenseBase limit in limits)
        {
            if (limit.GetLicense() == null)
            {
                limit.SetLicense(this);
            }
            bool valid = allowUserInterface ? limit.Validate(context, type, instance) : limit.Peek(context, type, instance) == PeekResult.Valid;
            if (!valid)
            {
                return false;
            }
        }
        return true;
    }

    public AppResources GetInitializer()
    {
        return this;
    }

    /// <summary>
    /// Tells every condition that the licence was granted.
    /// </summary>
    public void Initialize(LicenseContext context, Type type, object instance)
    {
        foreach (LicenseBase limit in limits)
        {
            limit.Granted(context, type, instance);
        }
    }

    public AppResources GetLicenseInstance()
    {
        return this;
    }

    /// <summary>
    /// A granted licence is locked: its conditions no longer change.
    /// </summary>
    public void OnLoaded()
    {
        locked = true;
        ((ILockable)limits).b();
    }

    public bool IsLocked()
    {
        return locked;
    }

    private void EnsureNotLocked()
    {
        if (locked)
        {
            throw new ConfigException("E_LicenseLocked");
        }
    }

    public void AddError(string message)
    {
        if (errors.Length > 0)
        {
            errors.Append(Environment.NewLine);
        }
        errors.Append(message);
    }

    public string GetError()
    {
        return errors.ToString();
    }

    #endregion

    #region File, signature

    public ConfigCollection GetCollection()
    {
        return collection;
    }

    public void bk(ConfigCollection value)
    {
        collection = value;
    }

    public bool IsEmbedded()
    {
        return embedded;
    }

    public void SetEmbedded(bool value)
    {
        embedded = value;
    }

    public LicenseSigner Signer
    {
        get { return signer; }
        set { signer = value; }
    }

    public LicenseSigner GetSigner()
    {
        return signer;
    }

    /// <summary>The signature (base 64).</summary>
    public string f()
    {
        return signature;
    }

    public void g(string value)
    {
        signature = value;
    }

    /// <summary>
    /// Imports a licence file: its folder is searched from now on and cached grants of this
    /// licence are dropped, so the next check finds the imported one.
    /// </summary>
    public void ImportFile(string path)
    {
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!GetAdditionalSearchPaths().Contains(folder))
        {
            GetAdditionalSearchPaths().Add(folder);
        }
        CachingLicenseProvider.RemoveEquivalentLicenses(this);
    }

    /// <summary>
    /// Reads the licence from its XML text (a licence element, or a document holding one).
    /// </summary>
    public void bi(string xml)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(xml);
        XmlNode node = document.DocumentElement;
        if (node.LocalName != ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎ"))
        {
            node = node.SelectSingleNode(ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎ"));
            if (node == null)
            {
                throw new ConfigException("E_NoLicenseInXml");
            }
        }
        Load(node);
    }

    /// <summary>
    /// Loads the licence an activation request carries.
    /// </summary>
    public void SetNonce(string xml)
    {
        bi(xml);
    }

    public string GetLicenseFile()
    {
        XmlDocument document = new XmlDocument();
        return bh(document).OuterXml;
    }

    private void Load(XmlNode node)
    {
        id = Attribute(node, "id");
        signature = Attribute(node, "signature");
        string version = Attribute(node, "version");
        fileVersion = version == null ? LicenseSigner.LegacyVersion : new Version(version);
        tags.Clear();
        properties.Clear();
        limits = new LicenseList(this);
        fallback = null;
        serialNumber = null;
        foreach (XmlNode child in node.ChildNodes)
        {
            XmlElement element = child as XmlElement;
            if (element == null)
            {
                continue;
            }
            if (element.LocalName == ResourceStrings.a("ᒵᓒᓖᓒᓝ"))
            {
                string typeName = element.HasAttribute(ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")) ? element.GetAttribute(ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")) : element.GetAttribute(ResourceStrings.a("ᓝᓢᓙᓎ"));
                LicenseBase limit = LicenseBase.n(typeName);
                if (limit == null)
                {
                    throw new ConfigException("E_UnknownLimit", new object[] { typeName });
                }
                limit.SetLicense(this);
                if (!limit.LoadFromXml(element))
                {
                    throw new ConfigException("E_InvalidLimit", new object[] { typeName });
                }
                limits.e(limit);
            }
            else if (element.LocalName == ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎ"))
            {
                fallback = new AppResources(element);
            }
            else if (element.LocalName == "SerialNumber")
            {
                serialNumber = element.InnerText;
            }
            else if (element.LocalName == "Type")
            {
                tags.Add(element.InnerText);
            }
            else if (element.LocalName == "Property")
            {
                properties[element.GetAttribute("name")] = element.InnerText;
            }
        }
    }

    private static string Attribute(XmlNode node, string name)
    {
        XmlAttribute attribute = node.Attributes[name];
        return attribute == null ? null : attribute.Value;
    }

    /// <summary>
    /// Appends the licence element to parent and returns it. Everything the signature covers is
    /// written as child elements, in a fixed order; the signature itself is an attribute.
    /// </summary>
    public XmlNode bh(XmlNode parent)
    {
        XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
        XmlElement node = document.CreateElement(ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎ"));
        if (id != null)
        {
            node.SetAttribute("id", id);
        }
        node.SetAttribute("version", fileVersion.ToString());
        if (signature != null)
        {
            node.SetAttribute("signature", signature);
        }
        if (serialNumber != null)
        {
            AppendText(node, "SerialNumber", serialNumber);
        }
        foreach (string tag in tags)
        {
            AppendText(node, "Type", tag);
        }
        ArrayList names = new ArrayList(properties.Keys);
        names.Sort(StringComparer.Ordinal);
        foreach (string name in names)
        {
            AppendText(node, "Property", Convert.ToString(properties[name], System.Globalization.CultureInfo.InvariantCulture)).SetAttribute("name", name);
        }
        foreach (LicenseBase limit in limits)
        {
            XmlNode limitNode = limit.SaveToXml(node);
            if (limit.GetType().Assembly != typeof(LicenseBase).Assembly)
            {
                XmlAttribute netType = document.CreateAttribute(ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ"));
                netType.Value = limit.GetType().AssemblyQualifiedName;
                limitNode.Attributes.Append(netType);
            }
        }
        if (fallback != null)
        {
            fallback.bh(node);
        }
        parent.AppendChild(node);
        return node;
    }

    private static XmlElement AppendText(XmlNode parent, string name, string text)
    {
        XmlElement element = parent.OwnerDocument.CreateElement(name);
        element.InnerText = text;
        parent.AppendChild(element);
        return element;
    }

    #endregion

    public override void Dispose()
    {
        foreach (LicenseBase limit in limits)
        {
            limit.Dispose();
        }
    }
}
