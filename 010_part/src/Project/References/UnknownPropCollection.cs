/*
 * Stores project properties as name/value strings, each with an optional Condition, plus optional
 * name mappings and a list of names that are never saved. LoadFromXml and LoadFromString read the
 * child elements of a node or of an XML fragment. SaveToXml writes entries back as elements, first
 * asking Changing handlers whether to skip each one, while ToXmlString builds markup text without
 * asking them. A missing name reads as an empty string.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

namespace Project.References;


/// <summary>
/// An class used to collec the unknow properties saved in a proj file
/// </summary>
public class ProjectPropertyBag
{
    #region Constructor
    public ProjectPropertyBag()
    { }
    #endregion

    #region Methods
    public void Clear()
    {
        this.values.Clear();
    }

    public void AddMapping(string propertyName, string elementName)
    {
        // NameValueCollection.Add appends rather than replaces, so mapping the same name twice
        // makes later lookups return both values joined by a comma, such as "X,Y".
        this.propertyToElement.Add(propertyName, elementName);
        this.elementToProperty.Add(elementName, propertyName);
    }

    public string GetElementName(string name)
    {
        // Unmapped names pass through unchanged. Note that LoadFromXml maps XML names through the
        // element-to-property table.
        string result = this.propertyToElement[name];
        if (result == null)
        {
            result = name;
        }
        return result;
    }

    public string GetPropertyName(string name)
    {
        string result = this.elementToProperty[name];
        if (result == null)
        {
            result = name;
        }
        return result;
    }

    public string[] Keys
    {
        get
        {
            return this.values.AllKeys;
        }
    }

    public void LoadFromXml(XmlNode node)
    {
        XmlNode child = node.FirstChild;
        while (child != null)
        {
            // Only elements are stored; comments, text and whitespace children are skipped.
            if (child.NodeType == XmlNodeType.Element)
            {
                string name = this.GetPropertyName(child.Name);
                // Setting through the indexer replaces, so a repeated element keeps its last text.
                // NameValueCollection keys ignore case by default.
                this.values[name] = child.InnerText;
                foreach (XmlAttribute attribute in child.Attributes)
                {
                    if (attribute.Name == "Condition")
                    {
                        this.conditions.Add(name, attribute.Value);
                        break;
                    }
                }
            }
            child = child.NextSibling;
        }
    }
    #endregion

    #region Events
    public event ItemAddedHandler Changing;

    /// <summary>
    /// Handlers share one PropertyEventArgs, so the Skip value left by the last handler decides.
    /// With no handler, nothing is skipped.
    /// </summary>
    private bool RaiseChanging(string name, string value)
    {
        if (this.Changing != null)
        {
            PropertyEventArgs e = new PropertyEventArgs(name, value);
            this.Changing(this, e);
            return e.Skip;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Walks the keys in insertion order and uses each key itself as the element name. Entries that
    /// are null or blank, listed in ExcludedNames, or skipped by a handler are not written. The
    /// others get their Condition attribute back when one was loaded.
    /// </summary>
    public void SaveToXml(XmlNode node)
    {
        foreach (string name in this.Keys)
        {
            string value = this[name];
            if (value != null && value.Trim() != "" && !this.excludedNames.Contains(name))
            {
                if (!this.RaiseChanging(name, value))
                {
                    System.Xml.XmlElement element = node.OwnerDocument.CreateElement(name);
                    element.InnerText = value;
                    node.AppendChild(element);
                    string condition = this.conditions[name];
                    if (condition != null && condition != "")
                    {
                        element.SetAttribute("Condition", condition);
                    }
                }
            }
        }
    }

    #region Properties/Fields
    public string this[string name]
    {
        get
        {
            // Missing names read as "", so callers can compare with "" instead of checking for
            // null.
            string result = this.values[name];
            if (result == null)
            {
                result = "";
            }
            return result;
        }
        set
        {
            this.values[name] = value;
        }
    }

    public bool Contains(string name)
    {
        // True for any stored value, including an empty string.
        return !(this.values[name] == null);
    }

    public int Count
    {
        get
        {
            return this.values.Count;
        }
    }

    public void Remove(string name)
    {
        this.values.Remove(name);
    }

    // Propeties that are never to be saved
    // They are choosen seperatly of params so
    // that it is quicker and simpeler to access them
    public StringCollection ExcludedNames
    {
        get
        {
            return this.excludedNames;
        }
    }
    #endregion

    /// <summary>
    /// Formats each entry not in ExcludedNames as element text, without consulting Changing and
    /// without skipping blank values. For example, name Foo, value 1 and condition A give &lt;Foo
    /// Condition="A"&gt;1&lt;/Foo&gt;.
    /// </summary>
    public string ToXmlString()
    {
        StringBuilder builder = new StringBuilder();
        foreach (string name in this.values.AllKeys)
        {
            if (!this.excludedNames.Contains(name))
            {
                string condition = this.conditions[name];
                if (condition != null && condition != "")
                {
                    builder.AppendFormat("<{0} Condition=\"{2}\">{1}</{0}>",
                       name, this.values[name], condition);
                }
                else
                {
                    builder.AppendFormat("<{0}>{1}</{0}>",
                       name, this.values[name]);
                }
            }
        }
        return builder.ToString();
    }

    public void LoadFromString(string xml)
    {
        // Wrapping the text in one root lets a fragment of several sibling elements parse as a
        // document. The root itself is not stored, because only its children are read. Malformed
        // text makes LoadXml throw XmlException.
        xml = "<unkpropdoc>" + xml + "</unkpropdoc>";
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.LoadXml(xml);
        this.LoadFromXml(document.DocumentElement);
        return;
    }

    #region Member Variables
    /// <summary>
    /// AddMapping fills the two mapping tables together, and conditions is keyed by the same names
    /// as values.
    /// </summary>
    private NameValueCollection
      propertyToElement = new System.Collections.Specialized.NameValueCollection();
    private NameValueCollection
      elementToProperty = new System.Collections.Specialized.NameValueCollection();
    private StringCollection
      excludedNames = new System.Collections.Specialized.StringCollection();
    private NameValueCollection
      values = new System.Collections.Specialized.NameValueCollection();
    private NameValueCollection
      conditions = new System.Collections.Specialized.NameValueCollection();
    #endregion
}
