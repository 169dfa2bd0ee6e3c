/*
 * Models one file entry of a project and moves it between two XML layouts. Load reads the older
 * layout (a Filename attribute with settings as child elements) and SaveXml writes it, while
 * LoadMsBuild reads an MSBuild item element and SaveMsBuild writes one named after the build
 * action. The build action and its raw text sit in fields, and every other setting is kept as a
 * string in a ProjectPropertyBag that the typed properties parse. The constructor hooks
 * OnPropertyChanging to the bag, so settings equal to their defaults are left out when SaveMsBuild
 * saves the bag. CompareTo orders entries by relative path.
 */
namespace BranoMex.Prirara.Project;

using System;
using System.Xml;
using System.IO;
using global::Project.References;

/// <summary>
/// Settings are kept as strings so that any MSBuild metadata LoadMsBuild copies into the bag is
/// written again by SaveMsBuild. Only the file name, the build action and its text are typed
/// fields.
/// </summary>
[System.Runtime.InteropServices.Guid("275cf938-d807-437d-bc0c-93fbbbc9207f")]
[System.Runtime.InteropServices.ComVisible(true)]
public class PriraraProjectFile : IPriraraProjectFile, IComparable
{
    #region Constants
    /// <summary>
    /// The bool and enum defaults are used in two places. Load and LoadMsBuild seed the bag with
    /// their ToString forms ("False", "True", "None", "Never"), and OnPropertyChanging compares
    /// against the same strings to drop them on save.
    /// </summary>
    public const bool ExcludeFromBuildDefault = false;
    public const bool FullyQualifiedResourceNameDefault = true;
    public const BuildAction BuildActionDefault = BuildAction.Compile;
    public const FileSubType SubtypeDefault = FileSubType.None;
    public const FileCopyAction CopyActionDefault = FileCopyAction.Never;

    /// <summary>
    /// These are the attribute and element names of the older layout, and most of them double as
    /// bag keys. CustomToolElement is the exception: its value is stored under the key "Generator".
    /// </summary>
    public const string IncludeAttribute = "Include";
    public const string FilenameAttribute = "Filename";
    public const string LinkElement = "Link";
    public const string BuildActionElement = "BuildAction";
    public const string ExcludeFromBuildElement = "ExcludeFromBuild";
    public const string CustomToolElement = "CustomTool";
    public const string GeneratorElement = "Generator";
    public const string CustomToolNamespaceElement = "CustomToolNamespace";
    public const string SubtypeElement = "Subtype";
    public const string DisableDesignerElement = "DisableDesigner";
    public const string DesignableClassNameElement = "DesignableClassName";
    public const string FullyQualifiedResourceNameElement = "FullyQualifiedResourceName";
    public const string CopyToOutputDirectoryElement = "CopyToOutputDirectory";
    public const string VisibleElement = "Visible";
    #endregion

    #region Fields
    private PriraraProject project;
    private string filename = "";
    private BuildAction buildAction;
    /// <summary>
    /// Meaningful only when buildAction is Unknown. It holds the item element name or BuildAction
    /// text that had no enum value, and SaveMsBuild writes it back as the element name.
    /// </summary>
    private string buildActionText = "";
    private bool loaded;
    /// <summary>
    /// Holds every setting except the file name and the build action, keyed by name with string
    /// values. A missing key reads as an empty string.
    /// </summary>
    private ProjectPropertyBag properties = new ProjectPropertyBag();
    #endregion

    #region Constructors
    public PriraraProjectFile(PriraraProject project)
    {
        this.project = project;
        // Without this subscription the bag would save defaults such as ExcludeFromBuild=False as
        // explicit elements.
        this.properties.Changing += this.OnPropertyChanging;
    }
    #endregion

    #region Methods
    /// <summary>
    /// NOTE: This is only used with WROX projects -- not MSBuild projects!
    /// </summary>
    public void Load(XmlNode node, bool flag)
    {
        // The cast throws InvalidCastException when the node is not an element.
        XmlElement element = (XmlElement)node;

        // GetAttribute returns an empty string when Filename is absent, so filename is not null
        // after Load.
        this.filename = element.GetAttribute(FilenameAttribute);
        // Defaults are written before the children are read. Any of these settings missing from
        // the XML therefore reads back as its default, and values from an earlier load under these
        // keys are overwritten.
        this.buildAction = BuildAction.Compile;
        this.properties[PriraraProjectFile.ExcludeFromBuildElement] = PriraraProjectFile.ExcludeFromBuildDefault.ToString();
        this.properties[PriraraProjectFile.SubtypeElement] = PriraraProjectFile.SubtypeDefault.ToString();
        this.properties[PriraraProjectFile.DesignableClassNameElement] = "";
        this.properties[PriraraProjectFile.CopyToOutputDirectoryElement] = PriraraProjectFile.CopyActionDefault.ToString();
        this.properties[PriraraProjectFile.FullyQualifiedResourceNameElement] = PriraraProjectFile.FullyQualifiedResourceNameDefault.ToString();

        bool hasBuildAction = false;

        // Children with other names, including Link and Visible, are ignored. When an element
        // repeats, the last one wins.
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            switch (child.Name)
            {
                case ExcludeFromBuildElement:
                    // InnerXml is stored as written, so escaped characters stay escaped; an
                    // ampersand arrives as &amp;.
                    this.properties["ExcludeFromBuild"] = child.InnerXml;
                    break;

                case FullyQualifiedResourceNameElement:
                    this.properties["FullyQualifiedResourceName"] = child.InnerXml;
                    break;

                case BuildActionElement:
                    hasBuildAction = true;
                    // Text that ParseEnum cannot map yields Unknown, the fallback passed in. The
                    // raw text is then kept so that SaveMsBuild can reuse it as the element name.
                    this.buildAction = (BuildAction)XmlValueParser.ParseEnum(typeof(BuildAction), child.InnerXml, BuildAction.Unknown);
                    if (this.buildAction == BuildAction.Unknown)
                    {
                        this.buildActionText = child.InnerXml;
                    }
                    break;

                case CustomToolElement:
                    // Stored under Generator, which is the key the CustomTool property and SaveXml
                    // read.
                    this.properties["Generator"] = child.InnerXml;
                    break;

                case CustomToolNamespaceElement:
                    this.properties["CustomToolNamespace"] = child.InnerXml;
                    break;

                case SubtypeElement:
                    this.properties[PriraraProjectFile.SubtypeElement] = child.InnerXml;
                    break;

                case DesignableClassNameElement:
                    this.properties[PriraraProjectFile.DesignableClassNameElement] = child.InnerXml;
                    break;

                case DisableDesignerElement:
                    this.properties["DisableDesigner"] = child.InnerXml;
                    break;

                case CopyToOutputDirectoryElement:
                    this.properties[PriraraProjectFile.CopyToOutputDirectoryElement] = child.InnerXml;
                    break;
            }
        }
        // With no BuildAction element, the action is chosen from the lower-cased extension. For
        // example, "Forms\Main.RESX" gives ".resx" and so EmbeddedResource, "readme.txt" gives
        // Content, and a name without an extension gives "" and so Content.
        if (!hasBuildAction)
        {
            string extension = System.IO.Path.GetExtension(this.filename).ToLower();
            if (extension == ".pas")
            {
                // For .pas files the action is whatever PriraraProject.ProjectItemTypeDefault
                // returns for the name.
                this.buildAction = PriraraProject.ProjectItemTypeDefault(this.filename);
            }
            else
            {
                if (extension == ".resx" || // dotNET LocalizableResourceExtension
                    extension == ".licx" || // dotNET LicenseFileExtension
                    extension == ".bmp" || // Win Bitmaps
                    extension == ".ico" || // Win Icons
                    extension == ".cur" || // Win Cursors
                    extension == ".resources" || // dotNET Resources
                    extension == ".glade") // Mono Glade UI Files
                {
                    this.buildAction = BuildAction.EmbeddedResource;
                }
                else
                    if (extension == ".xaml") // XAML File
                    {
                        // XAML pages have no enum value, so the action is Unknown and the text
                        // carries the element name that SaveMsBuild writes.
                        this.buildAction = BuildAction.Unknown;
                        this.buildActionText = "Page";
                    }
                    else
                    {
                        this.buildAction = BuildAction.Content;
                    }
            }
        }
    }

    /// <summary>
    /// NOTE: this method only works on MSBuild (MPS) projects
    /// </summary>
    public void LoadMsBuild(XmlNode node)
    {
        XmlElement element = (XmlElement)node;
        // MSBuild items name their file in Include; an absent attribute gives an empty string.
        this.filename = element.GetAttribute("Include");

        ProjectPropertyBag bag = this.properties;

        // Seeds the defaults that OnPropertyChanging later filters out.
        // FullyQualifiedResourceName, which Load seeds, is not seeded here.
        string name = PriraraProjectFile.ExcludeFromBuildElement;
        bool excludeFromBuild = PriraraProjectFile.ExcludeFromBuildDefault;
        bag[name] = excludeFromBuild.ToString();
        this.properties[PriraraProjectFile.SubtypeElement] = PriraraProjectFile.SubtypeDefault.ToString();
        this.properties[PriraraProjectFile.DesignableClassNameElement] = "";
        this.properties[PriraraProjectFile.CopyToOutputDirectoryElement] = PriraraProjectFile.CopyActionDefault.ToString();
        // The element's local name is the build action. <Compile Include="a.pas"/> gives Compile,
        // while <Page Include="w.xaml"/> gives Unknown with the text "Page", which SaveMsBuild
        // writes back as a <Page> element.
        switch (node.LocalName)
        {
            case "Compile":
                this.buildAction = BuildAction.Compile;
                break;

            case "EmbeddedResource":
            case "EmbeddResource": // mistyped in some Mono...
                this.buildAction = BuildAction.EmbeddedResource;
                break;

            case "Content":
                this.buildAction = BuildAction.Content;
                break;

            case "None":
                this.buildAction = BuildAction.None;
                break;

            default:
                this.buildAction = BuildAction.Unknown;
                this.buildActionText = node.LocalName;
                break;
        }
        // Copies the text of every child element into the bag under its name, passed through the
        // bag's element-to-property mapping, together with any Condition attribute. Values found
        // here overwrite the seeded defaults.
        this.properties.LoadFromXml(node);
    }

    /// <summary>
    /// Always appends the element. A null or blank value leaves it empty, so " " produces &lt;Name
    /// /&gt;.
    /// </summary>
    private void AppendElement(XmlNode node, string name, string value)
    {
        XmlNode element = node.OwnerDocument.CreateElement(name);
        if (value != null && value.Trim() != "")
        {
            element.InnerText = value;
        }
        node.AppendChild(element);
        return;
    }

    /// <summary>
    /// Writes the older layout in a fixed order. Filename, ExcludeFromBuild and BuildAction always
    /// appear; the rest appear only when they differ from their default or are non-empty. Unlike
    /// SaveMsBuild, this does not go through the bag's SaveToXml, so OnPropertyChanging plays no
    /// part, and bag keys without a case here are not written.
    /// </summary>
    public void SaveXml(XmlNode node)
    {
        XmlElement element = (XmlElement)node;

        element.SetAttribute(FilenameAttribute, this.filename);
        AppendElement(node, ExcludeFromBuildElement, this.properties["ExcludeFromBuild"]);
        AppendElement(node, BuildActionElement, this.buildAction.ToString());
        if (this.properties["Generator"] != "")
        {
            AppendElement(node, CustomToolElement, this.properties["Generator"]);
        }
        if (this.properties["CustomToolNamespace"] != "")
        {
            AppendElement(node, CustomToolNamespaceElement, this.properties["CustomToolNamespace"]);
        }
        // Subtype text that does not parse reads as None and so is not written.
        if (this.Subtype != FileSubType.None)
        {
            AppendElement(node, SubtypeElement, this.properties["Subtype"]);
        }
        if (this.properties["DesignableClassName"] != "")
        {
            AppendElement(node, DesignableClassNameElement, this.properties["DesignableClassName"]);
        }
        // Written only when the stored text parses as true.
        if (this.DisableDesigner)
        {
            AppendElement(element, DisableDesignerElement, this.properties["DisableDesigner"]);
        }
        if (this.CopyAction != FileCopyAction.Never)
        {
            AppendElement(node, CopyToOutputDirectoryElement, this.properties[CopyToOutputDirectoryElement]);
        }
        // Written only when false, the opposite of its default.
        if (!this.FullyQualifiedResourceName)
        {
            AppendElement(node, FullyQualifiedResourceNameElement, this.properties["FullyQualifiedResourceName"]);
        }
        return;
    }

    /// <summary>
    /// NOTE: This method only works on MSBuild (MPS) projects
    /// </summary>
    public void SaveMsBuild(XmlNode node)
    {
        // Picks the item element name from the build action. Unknown falls back to
        // buildActionText, and so does any other enum value.
        string elementName = null;
        switch (this.buildAction)
        {
            case BuildAction.Compile:
                elementName = "Compile";
                break;
            case BuildAction.EmbeddedResource:
                elementName = "EmbeddedResource";
                break;
            case BuildAction.Content:
                elementName = "Content";
                break;
            case BuildAction.None:
                elementName = "None";
                break;
            case BuildAction.Unknown: // Known (unsupported yet) types get actual types
                elementName = this.buildActionText;
                break;
            default: // Unknown
                elementName = this.buildActionText;
                break;
        }
        System.Xml.XmlElement element = node.OwnerDocument.CreateElement(elementName);
        node.AppendChild(element);
        // The element is appended to the parent first and then filled in; metadata goes in as
        // child elements.
        element.SetAttribute("Include", this.filename);

        // Each non-blank bag entry becomes a child element unless OnPropertyChanging marks it as a
        // default. For example, ExcludeFromBuild "False" is skipped, while "True" is written as
        // <ExcludeFromBuild>True</ExcludeFromBuild>.
        this.properties.SaveToXml(element);
    }
    #endregion

    #region Properties

    public string Filename
    {
        get
        {
            return this.filename;
        }
        set
        {
            if (this.filename != value)
            {
                this.filename = value;
            }
        }
    }

    /// <summary>
    /// Kept only in the bag. Load does not read it and SaveXml does not write it, but LoadMsBuild
    /// and SaveMsBuild carry it as Link metadata.
    /// </summary>
    public string Link
    {
        get
        {
            return this.properties["Link"];
        }
        set { this.properties["Link"] = value; }
    }

    public bool ExcludeFromBuild
    {
        // The setter stores bool.ToString(), which is "True" or "False", the same form
        // OnPropertyChanging compares against.
        get { return XmlValueParser.ParseBool(this.properties["ExcludeFromBuild"], false); }
        set { this.properties["ExcludeFromBuild"] = value.ToString(); }
    }

    public BuildAction BuildAction
    {
        get
        {
            return this.buildAction;
        }
        set
        {
            if (this.buildAction != value)
            {
                this.buildAction = value;
            }
        }
    }

    public string BuildActionText
    {
        get
        {
            return this.buildActionText;
        }
        set
        {
            if (this.buildActionText != value)
            {
                this.buildActionText = value;
            }
        }
    }

    public string CustomTool
    {
        get { return this.properties["Generator"]; }
        set { this.properties["Generator"] = value; }
    }

    public string CustomToolNamespace
    {
        get { return this.properties["CustomToolNamespace"]; }
        set { this.properties["CustomToolNamespace"] = value; }
    }

    public FileSubType Subtype
    {
        // Parses the enum from the Subtype text on every read, with None as the fallback passed to
        // XmlValueParser.
        get { return (FileSubType)XmlValueParser.ParseEnum(typeof(FileSubType), this.properties["Subtype"], FileSubType.None); }
        set { this.properties["Subtype"] = value.ToString(); }
    }
    public FileCopyAction CopyAction
    {
        // Backed by the CopyToOutputDirectory key, the same name the metadata has in an MSBuild
        // item, so a value loaded by LoadMsBuild reaches this property.
        get { return (FileCopyAction)XmlValueParser.ParseEnum(typeof(FileCopyAction), this.properties["CopyToOutputDirectory"], FileCopyAction.Never); }
        set { this.properties["CopyToOutputDirectory"] = value.ToString(); }
    }

    public string DesignableClassName
    {
        get { return this.properties["DesignableClassName"]; }
        set
        {
            this.properties["DesignableClassName"] = value;
        }
    }

    public bool DisableDesigner
    {
        get { return XmlValueParser.ParseBool(this.properties["DisableDesigner"], false); }
        set { this.properties["DisableDesigner"] = value.ToString(); }
    }

    public bool Loaded
    {
        get
        {
            return this.loaded;
        }
        set
        {
            this.loaded = value;
        }
    }

    public bool FullyQualifiedResourceName
    {
        // The fallback here is true, matching FullyQualifiedResourceNameDefault.
        get { return XmlValueParser.ParseBool(this.properties["FullyQualifiedResourceName"], true); }
        set
        {
            this.properties["FullyQualifiedResourceName"] = value.ToString();
        }
    }

    public bool Visible
    {
        // Visible is never seeded, so unless metadata supplies it, the getter parses an empty
        // string with true as the fallback.
        get { return XmlValueParser.ParseBool(this.properties["Visible"], true); }
        set
        {
            this.properties["Visible"] = value.ToString();
        }
    }
    #endregion

    #region IComparable Members
    /// <summary>
    /// Compares two relative names, ignoring case. If either name contains a backslash and the
    /// project has a path, only the names with a backslash are resolved to full paths under that
    /// path before comparing. Otherwise a name with a directory sorts before one without. When both
    /// have a directory, the first segment of each is dropped and the rest compared again, so
    /// "src\a.pas" against "lib\b.pas" compares "a.pas" with "b.pas".
    /// </summary>
    private int CompareNames(string first, string second)
    {
        //Sort used to just take the filename, but now we go full name (relative of course).
        int firstIndex = first.IndexOf('\\');
        int secondIndex = second.IndexOf('\\');
        bool firstHasPath = firstIndex >= 0;
        bool secondHasPath = secondIndex >= 0;
        if (firstHasPath || secondHasPath)
        {
            // ProjectPath() is called again each time it is tested. A null or empty path falls
            // through to the segment comparison.
            if ((project != null) && (project.ProjectPath() != null) && (project.ProjectPath() != ""))
            {
                string projectPath = project.ProjectPath();
                if (firstHasPath)
                {
                    first = System.IO.Path.GetFullPath(System.IO.Path.Combine(projectPath, first));
                }
                if (secondHasPath)
                {
                    second = System.IO.Path.GetFullPath(System.IO.Path.Combine(projectPath, second));
                }
                return String.Compare(first, second, true);
            }
        }

        if (firstHasPath && !secondHasPath)
        {
            return -1;
        }
        else if (!firstHasPath)
        {
            if (secondHasPath)
            {
                return 1;
            }
        }

        // to get here: both have or both don't have a path.
        if (firstHasPath)
        {
            if (secondHasPath)
            {
                // both have a path
                return CompareNames(
                  first.Substring(firstIndex + 1),
                  second.Substring(secondIndex + 1)
                  );
            }
        }
        return String.Compare(first, second, true);
    }

    /// <summary>
    /// Accepts another file entry or a bare name string. Anything else, including null, returns -1,
    /// which sorts this entry first.
    /// </summary>
    public int CompareTo(object other)
    {
        if (other is PriraraProjectFile)
        {
            return CompareNames(this.filename, (other as PriraraProjectFile).Filename);
        }
        if (other is string)
        {
            return CompareNames(this.filename, other as string);
        }
        return -1;
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Runs once per non-blank bag entry during the bag's SaveToXml. It sets Skip when the value
    /// equals the default's string form, so defaults are not written. The test is exact string
    /// equality, so a lower-case "false" does not match "False" and is written.
    /// </summary>
    private void OnPropertyChanging(object sender, PropertyEventArgs e)
    {
        // NOTE: These defaults should not be being supplied here -- they should come from the designer
        e.Skip = false;
        switch (e.Name)
        {
            case "ExcludeFromBuild":
                if (e.Value == PriraraProjectFile.ExcludeFromBuildDefault.ToString())
                {
                    e.Skip = true;
                }
                break;
            case "Subtype":
                if (e.Value == PriraraProjectFile.SubtypeDefault.ToString())
                {
                    e.Skip = true;
                }
                break;
            case "DisableDesigner":
                // DisableDesigner has no constant; False is treated as its default.
                if (e.Value == false.ToString())
                {
                    e.Skip = true;
                }
                break;
            case "CopyToOutputDirectory":
                if (e.Value == PriraraProjectFile.CopyActionDefault.ToString())
                {
                    e.Skip = true;
                }
                break;
            case "FullyQualifiedResourceName":
                if (e.Value == PriraraProjectFile.FullyQualifiedResourceNameDefault.ToString())
                {
                    e.Skip = true;
                }
                break;
        }
    }
    #endregion
}
