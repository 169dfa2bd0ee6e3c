using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Collections.Specialized;

internal class HostLicenseProvider : LicenseBase
{
    private int resolveFailures;
    private StringCollection allowedHosts = new StringCollection();
    private IPAddress allowedAddress = IPAddress.None;

    public HostLicenseProvider()
    {
    }

    public HostLicenseProvider(params string[] domains)
    {
        this.allowedHosts = new StringCollection();
        this.allowedAddress = IPAddress.None;

        foreach (string domain in domains)
        {
            this.AllowedHosts().Add(domain);
        }
    }

    public HostLicenseProvider(IPAddress server, params string[] domains)
    {
        this.allowedHosts = new StringCollection();
        this.allowedAddress = IPAddress.None;
        
        this.SetAllowedAddress(server);
        foreach (string domain in domains)
        {
            this.AllowedHosts().Add(domain);
        }
    }

    /// <summary>
    /// When the resources are locked a copy is returned, so adding to the result changes nothing;
    /// otherwise callers edit the live list.
    /// </summary>
    public StringCollection AllowedHosts()
    {
        if (base.GetLicense() != null && base.GetLicense().IsLocked())
        {
            StringCollection collection = new StringCollection();
            foreach (string s in this.allowedHosts)
            {
                collection.Add(s);
            }
            return collection;
        }
        else
        {
            return this.allowedHosts;
        }
    }

    public IPAddress AllowedAddress()
    {
        return this.allowedAddress;
    }

    public void SetAllowedAddress(IPAddress value)
    {
        this.EnsureNotLocked();
        this.allowedAddress = value;
    }

    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.Get("ᒶᒭᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
    }

    public override string Name
    {
        get { return ResourceStrings.Get("ᒭᓘᓖᓊᓒᓗᒉᒷᓊᓖᓎ"); }
    }

    public override bool Validate(LicenseContext context, Type type, object instance)
    {
        if (!AppResources.IsHosted())
        {
            return true;
        }

        string host = HttpContext.Current.Request.Url.Host;

        // With no allowed hosts the loop never matches and validation always fails.
        foreach (string domain in this.AllowedHosts())
        {
            if (this.MatchesHost(host, domain))
            {
                // IPAddress.None acts as "no address restriction", so any matching host name
                // passes.
                if (this.AllowedAddress() == IPAddress.None)
                {
                    return true;
                }
                else
                {
                    IPHostEntry entry = null;
                    try
                    {
                        // The configured entry is resolved rather than the request host, so a
                        // wildcard or '#' regex entry normally fails to resolve and is skipped.
                        entry = Dns.Resolve(domain);
                    }
                    catch
                    {
                        // A resolve exception moves on to the next entry without counting toward
                        // resolveFailures.
                        continue;
                    }

                    if (entry != null)
                    {
                        foreach (IPAddress address in entry.AddressList)
                        {
                            if (address.Equals(this.AllowedAddress()))
                            {
                                // A successful address match resets the counter, so only
                                // consecutive failures count.
                                resolveFailures = 0;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Up to five null resolve results in a row are allowed through; the sixth
                        // and later fail until a match resets the counter. The counter is per
                        // instance and not synchronized.
                        resolveFailures++;
                        if (resolveFailures <= 5)
                        {
                            return true;
                        }
                    }
                } 
            }
        }

        base.GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒭᓘᓖᓊᓒᓗ"), new object[] { HttpContext.Current.Request.Url.Host }));
        return false;
    }

    public override void Granted(LicenseContext context, Type type, object instance)
    {

        if (!AppResources.IsHosted())
        {
            return;
        }

        string host = HttpContext.Current.Request.Url.Host;

        // The key joins the instance id and request host, so each provider instance records its
        // own result per host within one request.
        string keyname = ResourceStrings.Get("ᓁᓑᓎᓘᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐᒗᒭᓘᓖᓊᓒᓗᒵᓒᓖᓒᓝ") + base.GetLicense().GetInstanceId() + host;

        // A value stored earlier in this request that differs from the success marker makes the
        // grant throw at once, without matching hosts again.
        if (AppResources.IsHosted() && HttpContext.Current.Items[keyname] != null && ((string) HttpContext.Current.Items[keyname]) != ResourceStrings.Get("ᒿᒪᒵᒲᒭ"))
        {
            throw new LicenseException(type, instance, Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒭᓘᓖᓊᓒᓗ"), new object[] { HttpContext.Current.Request.Url.Host }));
        }

        foreach (string domain in this.AllowedHosts())
        {
            if (this.MatchesHost(host, domain))
            {
                // Recording success in the request items lets later grants in the same request see
                // that this host already matched.
                HttpContext.Current.Items[keyname] = ResourceStrings.Get("ᒿᒪᒵᒲᒭ");
                return;
            }
        }

        base.GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒭᓘᓖᓊᓒᓗ"), new object[] { HttpContext.Current.Request.Url.Host }));
        throw new LicenseException(type, instance, base.GetLicense().GetError());

    }

    /// <summary>
    /// An exact case-insensitive match wins first; otherwise a leading '#' makes the rest a raw
    /// regular expression, and other entries have their wildcard characters rewritten into a
    /// pattern.
    /// </summary>
    private bool MatchesHost(string t, string p)
    {
        if (String.Compare(t, p, true, CultureInfo.InvariantCulture) == 0)
        {
            return true;
        }
        
        string pattern = null;

        // p[0] throws IndexOutOfRangeException for an empty entry that is not exactly equal to the
        // host.
        if (p[0] == '#')
        {
            pattern = p.Substring(1);
        }
        else
        {
            pattern = p.Replace(ResourceStrings.Get("ᒓ"), ResourceStrings.Get("ᒑᓄᒖᓈᓅᓍᓅᓠᓆᒓᒨᒒ")).Replace(ResourceStrings.Get("ᒨ"), ResourceStrings.Get("ᒑᓄᒖᓈᓅᓍᓅᓠᓆᒨᒨᒒ"));
        }

        // IsMatch is unanchored unless the pattern anchors itself, and a bad '#' pattern throws
        // ArgumentException here.
        return Regex.IsMatch(t, pattern, RegexOptions.IgnoreCase);
    }

    public static bool IsValidHostPattern(string text, bool dns)
    {
        if (text == null || text.Length == 0)
        {
            return false;
        }

        // Wildcard and regex entries are accepted without checking syntax or resolving them.
        if (text.IndexOf('*') > -1 || text.IndexOf('?') > -1 || text[0] == '#')
        {
            return true;
        }

        if (!LicenseBase.IsValidHostName(text))
        {
            return false;
        }

        // When dns is true a name that cannot be resolved is refused, so this check needs network
        // access.
        if (dns)
        {
            try
            {
                Dns.Resolve(text);
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    public override bool LoadFromXml(XmlNode node)
    {
        if (string.Compare((node.Attributes[ResourceStrings.Get("ᓝᓢᓙᓎ")]).Value, ResourceStrings.Get("ᒭᓘᓖᓊᓒᓗ"), false, CultureInfo.InvariantCulture) != 0)
        {
            return false;
        }

        // Host entries are appended to the current list rather than replacing it, so loading twice
        // duplicates them.
        foreach (XmlNode child in node.SelectNodes(ResourceStrings.Get("ᒭᓘᓖᓊᓒᓗ")))
        {
            // An entry without a name attribute returns false, leaving earlier entries from this
            // node already added.
            if (child.Attributes[ResourceStrings.Get("ᓗᓊᓖᓎ")] == null)
            {
                return false;
            }

            this.AllowedHosts().Add(child.Attributes[ResourceStrings.Get("ᓗᓊᓖᓎ")].Value);
        }

        if (node.Attributes[ResourceStrings.Get("ᓒᓙᓊᓍᓍᓛᓎᓜᓜ")] != null)
        {
            // IPAddress.Parse throws FormatException on a malformed value.
            this.SetAllowedAddress(IPAddress.Parse(node.Attributes[ResourceStrings.Get("ᓒᓙᓊᓍᓍᓛᓎᓜᓜ")].Value));
        }

        return true;
    }

    public override XmlNode SaveToXml(XmlNode node)
    {
        XmlNode attrConnectionStrings = node.OwnerDocument.CreateElement(ResourceStrings.Get("ᒵᓒᓖᓒᓝ"));

        XmlAttribute attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓝᓢᓙᓎ"));
        attr.Value = ResourceStrings.Get("ᒭᓘᓖᓊᓒᓗ");

        attrConnectionStrings.Attributes.Append(attr);

        XmlNode node2;
        foreach (string domain in this.AllowedHosts())
        {
            node2 = node.OwnerDocument.CreateElement(ResourceStrings.Get("ᒭᓘᓖᓊᓒᓗ"));

            attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓗᓊᓖᓎ"));
            attr.Value = domain;
            node2.Attributes.Append(attr);

            attrConnectionStrings.AppendChild(node2);
        }

        // The address attribute is written only when restricted, matching LoadFromXml, which
        // leaves None when it is absent.
        if (this.AllowedAddress() != IPAddress.None)
        {
            attr = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓒᓙᓊᓍᓍᓛᓎᓜᓜ"));
            attr.Value = this.AllowedAddress().ToString();
            attrConnectionStrings.Attributes.Append(attr);
        }

        node.AppendChild(attrConnectionStrings);
        return attrConnectionStrings;
    }

    public override string GetDetailsDescription()
    {
        StringBuilder sb = new StringBuilder();

        foreach (string domain in this.AllowedHosts())
        {
            if (sb.Length > 0)
            {
                // The separator follows the current UI culture, so this text is for display and is
                // not meant to be parsed.
                sb.Append(CultureInfo.CurrentUICulture.TextInfo.ListSeparator + ResourceStrings.Get("ᒉ"));
            }
            sb.Append(domain);
        }

        if (this.AllowedAddress() != IPAddress.None)
        {
            sb.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒶᒭᒵᓈᒭᓎᓝᓊᓒᓕᓎᓍᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ"), new object[] { this.AllowedAddress() }));
        }

        return sb.ToString();
    }
}
