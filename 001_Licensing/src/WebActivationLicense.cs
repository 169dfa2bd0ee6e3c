using System;
using System.ComponentModel;
using System.Xml;

/// <summary>
/// Holds while the licence is activated for this machine: the activation server (du.cs) writes
/// the machine's id into the key and signs the licence again.
/// </summary>
[Serializable]
internal class WebActivationLicense : LicenseBase
{
    private string licenseKey;

    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute("M_WebActivationDescription"); }
    }

    public override string Name
    {
        get { return "WebActivation"; }
    }

    public string LicenseKey()
    {
        return licenseKey;
    }

    public void LicenseKey(string value)
    {
        EnsureNotLocked();
        licenseKey = value;
    }

    public override bool Validate(LicenseContext context, Type type, object instance)
    {
        if (licenseKey != null && licenseKey == BuildInfo.GetInstance().GetSystemId())
        {
            return true;
        }
        GetLicense().AddError(Localizer.GetDefault().FormatString("E_NotActivated", new object[] { BuildInfo.GetInstance().GetSystemId() }));
        return false;
    }

    public override PeekResult Peek(LicenseContext context, Type type, object instance)
    {
        return (licenseKey != null && licenseKey == BuildInfo.GetInstance().GetSystemId()) ? PeekResult.Valid : PeekResult.Invalid;
    }

    public override bool LoadFromXml(XmlNode node)
    {
        if (!LoadFromXml(node, Name))
        {
            return false;
        }
        XmlAttribute key = node.Attributes["key"];
        licenseKey = key == null ? null : key.Value;
        return true;
    }

    public override XmlNode SaveToXml(XmlNode parent)
    {
        XmlNode node = SaveToXml(parent, Name);
        if (licenseKey != null)
        {
            XmlAttribute key = parent.OwnerDocument.CreateAttribute("key");
            key.Value = licenseKey;
            node.Attributes.Append(key);
        }
        return node;
    }

    public override string GetDetailsDescription()
    {
        return licenseKey;
    }
}
