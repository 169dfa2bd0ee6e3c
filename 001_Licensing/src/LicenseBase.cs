using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

/// <summary>
/// One condition of a licence (trial, version, host, ...). It belongs to the licence that holds it,
/// is saved as one element of that licence and checked when the licence is validated.
/// </summary>
[Serializable]
internal abstract class LicenseBase : IDisposable
{
    [NonSerialized]
    private AppResources license;

    protected LicenseBase()
    {
    }

    public abstract string Description { get; }

    public abstract string Name { get; }

    public virtual bool IsGui
    {
        get { return false; }
    }

    public virtual bool IsRemote
    {
        get { return false; }
    }

    public virtual bool IsTimeSensitive
    {
        get { return false; }
    }

    /// <summary>
    /// Comma-separated attribute names left out of the signed content, so they may change after
    /// signing. None by default.
    /// </summary>
    public virtual string UnprotectedAttributes
    {
        get { return null; }
    }

    public abstract bool Validate(LicenseContext context, Type type, object instance);

    /// <summary>
    /// Called once the licence is granted; a condition that must hold then throws.
    /// </summary>
    public virtual void Granted(LicenseContext context, Type type, object instance)
    {
    }

    /// <summary>
    /// Validate without user interface: a condition that shows none is simply validated, one
    /// that does needs the user.
    /// </summary>
    public virtual PeekResult Peek(LicenseContext context, Type type, object instance)
    {
        if (IsGui)
        {
            return PeekResult.NeedsUser;
        }
        return Validate(context, type, instance) ? PeekResult.Valid : PeekResult.Invalid;
    }

    public abstract bool LoadFromXml(XmlNode node);

    public abstract XmlNode SaveToXml(XmlNode parent);

    public virtual string GetDetailsDescription()
    {
        return null;
    }

    /// <summary>
    /// The licence this condition belongs to.
    /// </summary>
    public AppResources GetLicense()
    {
        return license;
    }

    public void SetLicense(AppResources value)
    {
        license = value;
    }

    /// <summary>
    /// A condition of a locked (signed or loaded) licence may not change.
    /// </summary>
    protected void EnsureNotLocked()
    {
        if (license != null && license.IsLocked())
        {
            throw new ConfigException("E_LicenseLocked");
        }
    }

    /// <summary>
    /// Checks that the element's type attribute names this condition.
    /// </summary>
    protected bool LoadFromXml(XmlNode node, string name)
    {
        XmlAttribute type = node.Attributes[ResourceStrings.a("ᓝᓢᓙᓎ")];
        return type != null && string.Compare(type.Value, name, false, CultureInfo.InvariantCulture) == 0;
    }

    /// <summary>
    /// Appends the condition's element, with its type attribute, to parent.
    /// </summary>
    protected XmlNode SaveToXml(XmlNode parent, string name)
    {
        XmlNode node = parent.OwnerDocument.CreateElement(ResourceStrings.a("ᒵᓒᓖᓒᓝ"));
        XmlAttribute type = parent.OwnerDocument.CreateAttribute(ResourceStrings.a("ᓝᓢᓙᓎ"));
        type.Value = name;
        node.Attributes.Append(type);
        parent.AppendChild(node);
        return node;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Creates the condition named by an element's type attribute: either a full type name or the
    /// Name of a condition class of this assembly. Null when none matches.
    /// </summary>
    public static LicenseBase n(string typeName)
    {
        Type type = null;
        try
        {
            type = Type.GetType(typeName, false);
        }
        catch (ArgumentException)
        {
        }
        if (type != null && typeof(LicenseBase).IsAssignableFrom(type) && !type.IsAbstract)
        {
            return (LicenseBase)Activator.CreateInstance(type, true);
        }
        foreach (Type candidate in typeof(LicenseBase).Assembly.GetTypes())
        {
            if (!typeof(LicenseBase).IsAssignableFrom(candidate) || candidate.IsAbstract || candidate.GetConstructor(Type.EmptyTypes) == null)
            {
                continue;
            }
            LicenseBase limit = (LicenseBase)Activator.CreateInstance(candidate);
            if (limit.Name == typeName)
            {
                return limit;
            }
            limit.Dispose();
        }
        return null;
    }

    /// <summary>
    /// A hash of the text that stays the same across runs and runtimes (FNV-1a), never negative.
    /// </summary>
    public static int UnsignedHash(string text)
    {
        uint hash = 2166136261;
        foreach (char c in text)
        {
            hash = (hash ^ c) * 16777619;
        }
        return (int)(hash & 0x7FFFFFFF);
    }

    public static bool IsValidHostName(string text)
    {
        if (text == null || text.Length == 0 || text.Length > 255)
        {
            return false;
        }
        IPAddress address;
        if (IPAddress.TryParse(text, out address))
        {
            return true;
        }
        return Uri.CheckHostName(text) == UriHostNameType.Dns;
    }

    /// <summary>
    /// Names an image resource of the type's assembly, in the "resource,assembly" form LoadImage
    /// reads.
    /// </summary>
    public static string y(string name, Type type)
    {
        return type.Namespace + "." + name + "," + type.Assembly.GetName().Name;
    }

    /// <summary>
    /// Loads an image from a web address, a file (tried as given, beside the owner's licence
    /// file and in the search paths) or a "resource,assembly" name. Null when none is found.
    /// </summary>
    public static object LoadImage(string path, LicenseBase owner, string[] searchPaths)
    {
        if (path == null || path.Length == 0)
        {
            return null;
        }
        try
        {
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                using (WebClient client = new WebClient())
                using (MemoryStream stream = new MemoryStream(client.DownloadData(uri)))
                {
                    return new Bitmap(Image.FromStream(stream));
                }
            }
            string file = FindFile(path, owner, searchPaths);
            if (file != null)
            {
                using (Image image = Image.FromFile(file))
                {
                    return new Bitmap(image);
                }
            }
            int comma = path.IndexOf(',');
            if (comma > 0)
            {
                Assembly assembly = Assembly.Load(path.Substring(comma + 1).Trim());
                using (Stream stream = assembly.GetManifestResourceStream(path.Substring(0, comma).Trim()))
                {
                    if (stream != null)
                    {
                        return new Bitmap(Image.FromStream(stream));
                    }
                }
            }
        }
        catch
        {
        }
        return null;
    }

    private static string FindFile(string path, LicenseBase owner, string[] searchPaths)
    {
        if (File.Exists(path))
        {
            return Path.GetFullPath(path);
        }
        if (owner != null && owner.GetLicense() != null && owner.GetLicense().GetCollection() != null && owner.GetLicense().GetCollection().GetFilePath() != null)
        {
            string beside = Path.Combine(Path.GetDirectoryName(owner.GetLicense().GetCollection().GetFilePath()), path);
            if (File.Exists(beside))
            {
                return beside;
            }
        }
        foreach (string folder in searchPaths)
        {
            string candidate = Path.Combine(folder, path);
            if (File.Exists(candidate))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Switches the thread's UI culture to the one licence texts are shown in and returns the
    /// culture to restore.
    /// </summary>
    public static CultureInfo ChangeLicensedUICulture()
    {
        CultureInfo current = Thread.CurrentThread.CurrentUICulture;
        string name = AppResources.GetDefaultCultureName();
        if (name != null && name.Length > 0)
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            }
            catch (ArgumentException)
            {
            }
        }
        return current;
    }

    public static void RestoreLicensedCulture(CultureInfo culture)
    {
        if (culture != null)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
