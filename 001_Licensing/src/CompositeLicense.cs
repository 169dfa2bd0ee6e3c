/*
 * Holds a list of child licenses and combines them: it disposes them with itself, reports a flag
 * as set when any child has it, and loads and saves the children as nested XML nodes. Loading
 * first lets the base class read the node. It then builds each child from a type name taken from
 * one of two attributes, attaches it to the same license owner and lets it read its own node.
 * Saving writes each child under the node the base class creates, and adds a type-and-assembly
 * attribute for child types outside LicenseBase's assembly.
 */
using System;
using System.Globalization;
using System.Xml;

[Serializable]
internal abstract class CompositeLicense : LicenseBase
{
    /// <summary>
    /// Created on first use by Children; go through that property so the lock check runs.
    /// </summary>
    private LicenseList children;

    protected CompositeLicense()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Goes through Children, so disposing a license whose list was never used first
            // creates an empty list.
            foreach (LicenseBase child in Children)
            {
                child.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The child list is created on first access, and then handed to b() whenever the parent's
    /// owner reports IsLocked() and the list is not yet locked.
    /// </summary>
    public LicenseList Children
    {
        get
        {
            if (children == null)
            {
                children = new LicenseList(GetLicense());
            }
            // Checked on every access, so a list created before the owner became locked is still
            // locked later; the a() check keeps b() from being called again.
            if (GetLicense() != null && GetLicense().IsLocked() && !((ILockable)children).a())
            {
                children.b();
            }
            return children;
        }
    }

    public override bool IsGui
    {
        get
        {
            // True as soon as one child is; an empty list yields false. IsRemote and
            // IsTimeSensitive follow the same rule.
            foreach (LicenseBase child in Children)
            {
                if (child.IsGui)
                    return true;
            }
            return false;
        }
    }

    public override bool IsRemote
    {
        get
        {
            foreach (LicenseBase child in Children)
            {
                if (child.IsRemote)
                    return true;
            }
            return false;
        }
    }

    public override bool IsTimeSensitive
    {
        get
        {
            foreach (LicenseBase child in Children)
            {
                if (child.IsTimeSensitive)
                    return true;
            }
            return false;
        }
    }

    public override bool LoadFromXml(XmlNode node)
    {
        return this.LoadChildrenFromXml(node, Name);
    }

    protected bool LoadChildrenFromXml(XmlNode node, string name)
    {
        // Base reading must succeed before any child is read; a false result leaves Children
        // untouched.
        if (!base.LoadFromXml(node, name))
        {
            return false;
        }
        foreach (XmlNode childNode in node.SelectNodes(ResourceStrings.a("ᒵᓒᓖᓒᓝ")))
        {
            string typeName = null;
            LicenseBase loaded = null;
            // The second attribute wins when present, otherwise the first is read, so each child
            // node must carry at least one of them.
            if (childNode.Attributes[ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")] == null)
            {
                typeName = childNode.Attributes[ResourceStrings.a("ᓝᓢᓙᓎ")].Value;
            }
            else
            {
                typeName = childNode.Attributes[ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ")].Value;
            }
            loaded = LicenseBase.n(typeName);
            if (loaded != null)
            {
                // The owner is set before the child loads, so the child's LoadFromXml runs with
                // its owner already in place.
                loaded.SetLicense(GetLicense());
            }
            // An unbuildable type or a failed child load ends with false; children added before it
            // stay in the list.
            if (loaded == null || !loaded.LoadFromXml(childNode))
            {
                return false;
            }
            Children.e(loaded);
        }
        return true;
    }

    public override XmlNode SaveToXml(XmlNode parent)
    {
        return this.SaveChildrenToXml(parent, Name);
    }

    protected XmlNode SaveChildrenToXml(XmlNode parent, string name)
    {
        XmlNode node = base.SaveToXml(parent, name);
        foreach (LicenseBase child in Children)
        {
            XmlNode childNode = child.SaveToXml(node);
            // Children from LicenseBase's own assembly get no extra attribute, so loading falls
            // back to the other attribute, which StandardLicense.SaveToXml writes on its node.
            if (child.GetType().Assembly.FullName != typeof(LicenseBase).Assembly.FullName)
            {
                XmlAttribute att = parent.OwnerDocument.CreateAttribute(ResourceStrings.a("ᓗᓎᓝᒽᓢᓙᓎ"));
                att.Value = string.Format(CultureInfo.InvariantCulture, ResourceStrings.a("ᓤᒙᓦᒕᒉᓤᒚᓦ"), new object[] { child.GetType().FullName, child.GetType().Assembly.GetName().Name });
                childNode.Attributes.Append(att);
            }
        }
        return node;
    }
}
