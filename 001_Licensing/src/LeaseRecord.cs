using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

/// <summary>
/// A lease: the licence holds until the lease ends, and the licence server (LicenseService.RenewLease)
/// extends it by the lease period for the holder that asks.
/// </summary>
[Serializable]
internal class LeaseRecord : LicenseBase
{
    private DateTime expires = DateTime.MinValue;
    private int periodHours = 24;
    private string holder;

    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute("M_LeaseDescription"); }
    }

    public override string Name
    {
        get { return "Lease"; }
    }

    public override bool IsTimeSensitive
    {
        get { return true; }
    }

    /// <summary>Sets the end of the lease (UTC).</summary>
    public void k(DateTime value)
    {
        expires = value;
    }

    /// <summary>The lease period in hours.</summary>
    public int h()
    {
        return periodHours;
    }

    /// <summary>Sets the holder the lease was renewed for.</summary>
    public void m(string value)
    {
        holder = value;
    }

    public override bool Validate(LicenseContext context, Type type, object instance)
    {
        if (DateTime.UtcNow < expires)
        {
            return true;
        }
        GetLicense().AddError(Localizer.GetDefault().FormatString("E_LeaseExpired", new object[] { expires }));
        return false;
    }

    public override PeekResult Peek(LicenseContext context, Type type, object instance)
    {
        return DateTime.UtcNow < expires ? PeekResult.Valid : PeekResult.Invalid;
    }

    public override bool LoadFromXml(XmlNode node)
    {
        if (!LoadFromXml(node, Name))
        {
            return false;
        }
        if (node.Attributes["expires"] != null)
        {
            expires = XmlConvert.ToDateTime(node.Attributes["expires"].Value, XmlDateTimeSerializationMode.Utc);
        }
        if (node.Attributes["hours"] != null)
        {
            periodHours = XmlConvert.ToInt32(node.Attributes["hours"].Value);
        }
        holder = node.Attributes["holder"] == null ? null : node.Attributes["holder"].Value;
        return true;
    }

    public override XmlNode SaveToXml(XmlNode parent)
    {
        XmlElement node = (XmlElement)SaveToXml(parent, Name);
        node.SetAttribute("expires", XmlConvert.ToString(expires, XmlDateTimeSerializationMode.Utc));
        node.SetAttribute("hours", XmlConvert.ToString(periodHours));
        if (holder != null)
        {
            node.SetAttribute("holder", holder);
        }
        return node;
    }

    public override string GetDetailsDescription()
    {
        return expires.ToString(CultureInfo.InvariantCulture);
    }
}
