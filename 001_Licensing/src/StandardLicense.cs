/*
 * License part that passes only at design time: at run time Validate adds an error to the owner
 * and fails. It saves itself as one element with a fixed attribute value, and it accepts a node
 * only when that attribute matches exactly.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

internal class StandardLicense : LicenseBase
{
    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᒭᒽᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
    }

    public override string Name
    {
        get { return ResourceStrings.a("ᒭᓎᓜᓒᓐᓗᒖᒽᓒᓖᓎ"); }
    }

    public override bool Validate(LicenseContext context, Type type, object instance)
    {
        if (context.UsageMode == LicenseUsageMode.Designtime)
        {
            return true;
        }
        GetLicense().AddError(Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒮᓈᒭᓎᓜᓒᓐᓗᓝᓒᓖᓎᒸᓗᓕᓢ")));
        return false;
    }

    public override bool LoadFromXml(XmlNode node)
    {
        // Case-sensitive comparison; unlike the composite loader, this does not call the base
        // LoadFromXml.
        if (string.Compare(node.Attributes[ResourceStrings.a("ᓝᓢᓙᓎ")].Value, ResourceStrings.a("ᒭᓎᓜᓒᓐᓗᓝᓒᓖᓎ"), false, CultureInfo.InvariantCulture) != 0)
        {
            return false;
        }
        return true;
    }

    public override XmlNode SaveToXml(XmlNode parent)
    {
        XmlNode partNode = parent.OwnerDocument.CreateElement(ResourceStrings.a("ᒵᓒᓖᓒᓝ"));
        XmlAttribute nameAttr = parent.OwnerDocument.CreateAttribute(ResourceStrings.a("ᓝᓢᓙᓎ"));
        nameAttr.Value = ResourceStrings.a("ᒭᓎᓜᓒᓐᓗᓝᓒᓖᓎ");
        partNode.Attributes.Append(nameAttr);
        // The element is appended to parent here and also returned to the caller.
        parent.AppendChild(partNode);
        return partNode;
    }
}
