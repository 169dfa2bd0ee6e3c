namespace Project.References;

using System.Collections.Specialized;
using System.Xml;

/// <summary>
/// The properties of one MSBuild PropertyGroup (or of one flavor section), kept by name in the
/// order they were first set. Old names can be mapped to current ones, and each name can carry a
/// default value that is read while no value has been set.
/// </summary>
public class MsBuildPropertyStore
{
    private NameValueCollection values = new NameValueCollection();
    private NameValueCollection defaults = new NameValueCollection();
    private NameValueCollection nameMappings = new NameValueCollection();

    public MsBuildPropertyStore()
    { }

    /// <summary>
    /// Makes the old name reach the value stored under the new one, for reading and writing.
    /// </summary>
    public void AddNameMapping(string oldName, string newName)
    {
        this.nameMappings[oldName] = newName;
    }

    private string MapName(string name)
    {
        string mapped = this.nameMappings[name];
        return mapped ?? name;
    }

    public void SetDefaultValue(string name, string value)
    {
        this.defaults[this.MapName(name)] = value;
    }

    /// <summary>
    /// The default registered for the name, or "" when there is none.
    /// </summary>
    public string GetDefaultValue(string name)
    {
        return this.defaults[this.MapName(name)] ?? "";
    }

    /// <summary>
    /// Whether a value has been set for the name (a default alone does not count).
    /// </summary>
    public bool HasValue(string name)
    {
        return this.values[this.MapName(name)] != null;
    }

    /// <summary>
    /// The value set for the name, else its default, else "".
    /// </summary>
    public string this[string name]
    {
        get
        {
            name = this.MapName(name);
            return this.values[name] ?? this.defaults[name] ?? "";
        }
        set
        {
            this.values[this.MapName(name)] = value;
        }
    }

    /// <summary>
    /// A copy of the names set, so callers may remove entries while walking it.
    /// </summary>
    public string[] Keys
    {
        get
        {
            return this.values.AllKeys;
        }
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
        this.values.Remove(this.MapName(name));
    }

    public void Clear()
    {
        this.values.Clear();
    }

    /// <summary>
    /// Stores each child element of the node under its element name (through the name mappings);
    /// comments and text are skipped.
    /// </summary>
    public void ReadChildren(XmlNode node)
    {
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child is XmlElement)
            {
                this[child.Name] = child.InnerText;
            }
        }
    }
}
