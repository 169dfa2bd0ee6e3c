using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Net.Sockets;
using System.Web;
using System.Xml;

internal class RemoteLicenseProvider : LicenseBase
{
    /// <summary>
    /// Defaults also used by the parameterless constructor and before LoadFromXml runs; LoadFromXml
    /// keeps the default revision when its optional attribute is absent.
    /// </summary>
    private int productId = 1;
    private int revision = 8937;
    /// <summary>
    /// Static, so one token is acquired per process and shared by every instance of this provider
    /// whatever its product id.
    /// </summary>
    private static string token = null;
    private static int remotingPort = 8937;
    /// <summary>
    /// Static registry whose finalizer releases each recorded name through the listener on
    /// remotingPort, freeing tokens when the process ends.
    /// </summary>
    private static HostRegistry registry = new HostRegistry();

    public RemoteLicenseProvider()
    {
    }

    public RemoteLicenseProvider(int productId, int revision)
    {
        // Fields are reset before the setters run, so the setters' writability check applies to
        // the passed values only.
        this.productId = 1;
        this.revision = 8937;
        SetProductId(productId);
        SetRevision(revision);
    }

    public RemoteLicenseProvider(int productId)
    {
        SetProductId(productId);
    }

    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.Get("ᒶᒪᒹᒹᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
    }

    public override string Name
    {
        get { return ResourceStrings.Get("ᒪᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗ"); }
    }

    public int ProductId()
    {
        return this.productId;
    }

    public void SetProductId(int value)
    {
        this.EnsureNotLocked();
        this.productId = value;
    }

    public int Revision()
    {
        return this.revision;
    }

    public void SetRevision(int value)
    {
        this.EnsureNotLocked();
        this.revision = value;
    }

    public override bool IsRemote
    {
        get { return true; }
    }

    /// <summary>
    /// Outside a web host a token is acquired once and recorded for release; inside one the server
    /// name variable is recorded instead, without acquiring a token.
    /// </summary>
    public override bool Validate(LicenseContext context, Type type, object instance)
    {

        LicenseTokenManager u2 = LicenseTokenManager.GetInstance(this.Revision(), this.ProductId());

        if (!AppResources.IsHosted())
        {
            // Only the first unhosted call acquires; later calls reuse the cached token, and
            // adding it to the registry here means it is released later.
            if (token == null)
            {
                token = u2.AcquireToken();
                registry.Hosts().Add(token);
            }
            if (!u2.CheckToken(RemoteLicenseProvider.token, type.FullName))
            {
                base.GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒪᓙᓙᒵᓒᓖᓒᓝᒻᓎᓊᓌᓑᓎᓍ"), new object[] { this.ProductId() }));
                return false;
            }
            return true;
        }

        string name = HttpContext.Current.Request.ServerVariables[ResourceStrings.Get("ᒲᒷᒼᒽᒪᒷᒬᒮᓈᒶᒮᒽᒪᓈᒹᒪᒽᒱ")];

        // Duplicate names are skipped, so each name is released only once at shutdown.
        if (!registry.Hosts().Contains(name))
        {
            registry.Hosts().Add(name);
        }
        
        // The token checked here is the static one, which stays null unless an unhosted call has
        // already set it.
        if (!u2.CheckToken(RemoteLicenseProvider.token, type.FullName))
        {
            base.GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒪᓙᓙᒵᓒᓖᓒᓝᒻᓎᓊᓌᓑᓎᓍ"), new object[] { this.ProductId() }));
            return false;
        }
        return true;
    }

    public override bool LoadFromXml(XmlNode node)
    {
        // Returns false without changing anything when the type attribute names another licence
        // kind; a missing type attribute throws instead.
        if (string.Compare(node.Attributes[ResourceStrings.Get("ᓝᓢᓙᓎ")].Value, ResourceStrings.Get("ᒪᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗ"), false, CultureInfo.InvariantCulture) != 0)
        {
            return false;
        }

        if (node.Attributes[ResourceStrings.Get("ᓊᓕᓕᓘᓠᓎᓍᒲᓗᓜᓝᓊᓗᓌᓎᓜ")] == null)
        {
            return false;
        }

        // XmlConvert uses invariant formatting, so SaveToXml output reads back unchanged; a
        // non-numeric value throws FormatException.
        this.SetProductId(XmlConvert.ToInt32(node.Attributes[ResourceStrings.Get("ᓊᓕᓕᓘᓠᓎᓍᒲᓗᓜᓝᓊᓗᓌᓎᓜ")].Value));

        if (node.Attributes[ResourceStrings.Get("ᓙᓘᓛᓝ")] != null)
        {
            this.SetRevision(XmlConvert.ToInt32(node.Attributes[ResourceStrings.Get("ᓙᓘᓛᓝ")].Value));
        }

        return true;
    }

    public override XmlNode SaveToXml(XmlNode node)
    {
        XmlNode portNode = node.OwnerDocument.CreateElement(ResourceStrings.Get("ᒵᓒᓖᓒᓝ"));

        XmlAttribute attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓝᓢᓙᓎ"));
        attr.Value = ResourceStrings.Get("ᒪᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗ");

        portNode.Attributes.Append(attr);

        attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓊᓕᓕᓘᓠᓎᓍᒲᓗᓜᓝᓊᓗᓌᓎᓜ"));
        attr.Value = XmlConvert.ToString(this.ProductId());
        portNode.Attributes.Append(attr);

        attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓙᓘᓛᓝ"));
        attr.Value = XmlConvert.ToString(this.Revision());
        portNode.Attributes.Append(attr);

        node.AppendChild(portNode);
        return portNode;
    }

    public override string GetDetailsDescription()
    {
        return Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒶᒪᒹᒹᒵᓈᒭᓎᓝᓊᓒᓕᓎᓍᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ"), new object[] { this.ProductId(), this.Revision() });
    }

    private sealed class HostRegistry : IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {

            if (disposing)
            {
                // The trailing arguments ask only for an existing listener, so shutdown does not
                // start one; when none exists nothing is released.
                LicenseTokenManager listener = LicenseTokenManager.TryGetInstance(RemoteLicenseProvider.remotingPort, -1, false);

                if (listener != null)
                {
                    // Names are read from this registry's own collection, not through a provider,
                    // so no writability check applies here.
                    foreach (string name in this.Hosts())
                    {
                        listener.ReleaseToken(name);
                    }
                }
            }
        }
   
        ~HostRegistry()
        {
            this.Dispose(false);
        }

        private StringCollection hosts = new StringCollection();

        public StringCollection Hosts()
        {
            return this.hosts;
        }
    }
}
