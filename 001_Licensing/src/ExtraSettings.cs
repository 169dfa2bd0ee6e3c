using System;
using System.Collections.Specialized;
using System.Xml;

/// <summary>
/// Named values kept with a licence file, outside the signed licences (for example where the file
/// was first found). Saved in the file's settings element.
/// </summary>
[Serializable]
internal class ExtraSettings
{
    private NameValueCollection values = new NameValueCollection();

    public string this[string name]
    {
        get { return values[name]; }
        set { values[name] = value; }
    }

    /// <summary>
    /// The settings element's name: the last step of the path LoadFromStream selects it by.
    /// </summary>
    private static string ElementName()
    {
        string path = ResourceStrings.a("ᒶᓎᓝᓊᒘᒿᓊᓕᓞᓎᓜ");
        return path.Substring(path.LastIndexOf(ResourceStrings.a("ᒘ")) + 1);
    }

    /// <summary>
    /// Appends the settings element, with one child a value, to parent.
    /// </summary>
    public void b(XmlNode parent)
    {
        XmlDocument document = parent.OwnerDocument;
        XmlNode node = document.CreateElement(ElementName());
        foreach (string name in values.AllKeys)
        {
            if (name == null || values[name] == null)
            {
                continue;
            }
            XmlElement item = document.CreateElement("Value");
            item.SetAttribute("name", name);
            item.InnerText = values[name];
            node.AppendChild(item);
        }
        parent.AppendChild(node);
    }

    /// <summary>
    /// Reads the values of a settings element written by b.
    /// </summary>
    public void c(XmlNode node)
    {
        foreach (XmlNode item in node.ChildNodes)
        {
            XmlElement element = item as XmlElement;
            if (element != null && element.HasAttribute("name"))
            {
                values[element.GetAttribute("name")] = element.InnerText;
            }
        }
    }
}
