/*
 * Holds one assembly or project reference and converts it between XML shapes. LoadAttributes reads
 * a compact attribute form and SkipLoad writes it. LoadElements reads a Reference or
 * ProjectReference element, and Save writes one with child elements. Whether a project reference
 * name is set decides which kind of reference it is. Boolean flags start from the static defaults,
 * and most of them are written only when they differ from those defaults, so changing a Default
 * field changes both what loads and what saves.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using BranoMex.Prirara.Project;
using System.Windows.Forms;
using BranoMex.Prirara.Cirrus;
namespace Project.References
{
    [Guid("B933F506-2BCF-4E6c-8FEF-27855B3F1CBC")]
    [ComVisible(true)]
    public class ProjectReferenceItem : IPriraraProjectReference, IProjectReference
    {
        /// <summary>
        /// Attribute and element names used in the XML; AttrCopyLocal and AttrCopyLocalFlag hold
        /// the same text.
        /// </summary>
        public const string AttrInclude = "Include";
        public const string AttrCopyLocal = "CopyLocal";
        public const string AttrPrivate = "Private";
        public const string AttrAssemblyPath = "AssemblyPath";
        public const string AttrHintPath = "HintPath";

        /// <summary>
        /// These are static and writable, so changing one affects the initial flags of every
        /// instance created afterwards and the comparisons made during load and save.
        /// </summary>
        public static bool DefaultCopyLocal = false;
        public static bool DefaultIgnoreStrongName = false;
        public static bool DefaultIgnoreVersion = false;
        public static bool DefaultFriendlyAssembly = false;

        public const string AttrAssembly = "Assembly";
        public const string AttrDisplay = "Display";
        public const string AttrCopyLocalFlag = "CopyLocal";
        public const string AttrProjectReference = "ProjectReference";
        public const string AttrIgnoreStrongName = "IgnoreStrongName";
        public const string AttrIgnoreVersion = "IgnoreVersion";
        public const string AttrFriendlyAssembly = "FriendlyAssembly";
        public const string AttrOldProjectRefId = "OldProjectRefID";

        private string _AssemblyName = "";
        private string _AliasName = "";
        private string _ProjectReferenceName = "";
        private bool _CopyLocal = DefaultCopyLocal;
        private bool _IgnoreStrongName = DefaultIgnoreStrongName;
        private bool _IgnoreVersion = DefaultIgnoreVersion;
        private bool _FriendlyAssembly = DefaultFriendlyAssembly;
        private string _OldAliasName = "";
        private string _OldAssemblyName = "";
        private string _OldProjectReferenceName = "";

        public ProjectReferenceItem()
        {

        }

        public ReferenceKind Kind
        {
            get
            {
                // A non-empty current or old project reference name makes this a project
                // reference, whereas Save checks only the current name when choosing the element.
                if (_ProjectReferenceName != "" || _OldProjectReferenceName != "")
                    return ReferenceKind.Project;
                else
                    return ReferenceKind.Reference;
            }
        }

        /// <summary>
        /// Reads and writes the FriendlyAssembly flag.
        /// </summary>
        public bool IsOptimized
        {
            get { return _FriendlyAssembly; }
            set {_FriendlyAssembly = value; }
        }

        public string AssemblyName
        {
            get { return _AssemblyName; }
            set
            {
                // An equal value returns early, and no notification is raised here, so the check
                // only skips the assignment.
                if (_AssemblyName == value)
                {
                    return;
                }
                _AssemblyName = value;
            }
        }

        public string ProjectName
        {
            // Backed by the display name field, which LoadElements fills from Include, HintPath or
            // Name.
            get { return _AliasName; }
            set
            {
                if (_AliasName == value)
                {
                    return;
                }
                _AliasName = value;
            }
        }

        public string ProjectReferenceName
        {
            get { return _ProjectReferenceName; }
            set
            {
                if (_ProjectReferenceName == value)
                {
                    return;
                }
                _ProjectReferenceName = value;
            }
        }

        /// <summary>
        /// Backed by the old assembly name, which holds the Include value of a loaded
        /// ProjectReference element and is written back as its Include.
        /// </summary>
        public string Include
        {
            get { return _OldAssemblyName; }
            set
            {
                _OldAssemblyName = value;
            }
        }

        public bool CopyLocal
        {
            get { return _CopyLocal; }
            set
            {
                if (_CopyLocal == value)
                {
                    return;
                }
                _CopyLocal = value;
            }
        }

        public bool IsEnabled
        {
            // Reads and writes the IgnoreStrongName flag.
            get { return _IgnoreStrongName; }
            set { _IgnoreStrongName = value; }
        }

        public bool IsReadOnly
        {
            // Reads and writes the IgnoreVersion flag.
            get { return _IgnoreVersion; }
            set { _IgnoreVersion = value; }
        }

        /// <summary>
        /// Where the referenced project is and what it builds; set by whoever adds the reference
        /// (the IDE knows the referenced project), not stored in the project file.
        /// </summary>
        public string ProjectPath { get; set; } = "";
        public string OutputPath { get; set; } = "";
        public string Platform { get; set; } = "";
        public string Configuration { get; set; } = "";

        public string FullAssemblyName
        {
            get { return _OldAliasName; }
            set { _OldAliasName = value; }
        }

        public string OldProjectReferenceName
        {
            get { return _OldProjectReferenceName; }
            set { _OldProjectReferenceName = value; }
        }

        /// <summary>
        /// Reads the compact form that SkipLoad writes; missing Assembly or Display attributes give
        /// empty strings, because GetAttribute returns an empty string for an absent attribute.
        /// </summary>
        public void LoadAttributes(XmlNode node, bool SyncPath)
        {
            XmlElement XNode = (XmlElement)node;
            _AssemblyName = XNode.GetAttribute(AttrAssembly);
            _AliasName = XNode.GetAttribute(AttrDisplay);
            if (XNode.HasAttribute(AttrProjectReference))
            {
                _ProjectReferenceName = XNode.GetAttribute(AttrProjectReference);
                // Only the text before the first pipe is kept, so "A|B" becomes "A"; SkipLoad
                // writes back just that prefix.
                int pos = _ProjectReferenceName.IndexOf("|");
                if (pos >= 0)
                    _ProjectReferenceName = _ProjectReferenceName.Substring(0, pos);
            }
            _CopyLocal = XmlValueParser.ParseBool(XNode.GetAttribute(AttrCopyLocalFlag), DefaultCopyLocal);
            _IgnoreStrongName =  XmlValueParser.ParseBool(XNode.GetAttribute(AttrIgnoreStrongName), DefaultIgnoreStrongName);
            _IgnoreVersion = XmlValueParser.ParseBool(XNode.GetAttribute(AttrIgnoreVersion), DefaultIgnoreVersion);
            _FriendlyAssembly = XmlValueParser.ParseBool(XNode.GetAttribute(AttrFriendlyAssembly), DefaultFriendlyAssembly);
        }

        /// <summary>
        /// The element name decides the kind, and the Include attribute seeds the display name and
        /// either the old or the current assembly name. Child elements then overwrite these fields
        /// in document order, so a later child wins over an earlier one.
        /// </summary>
        public void LoadElements(XmlNode node)
        {
            XmlElement XNode = (XmlElement)node;

            // Example: Include "lib\Foo.dll" gives the display name "Foo", while "System.Xml" has
            // the extension ".xml" and stays "System.Xml" in full.
            string ext = Path.GetExtension(XNode.GetAttribute(AttrInclude)).ToLower();
            if (ext == ".dll" || ext == ".exe")
                _AliasName = Path.GetFileNameWithoutExtension(XNode.GetAttribute(AttrInclude));
            else
                _AliasName = XNode.GetAttribute(AttrInclude);

            bool IsRefProj = false;

            // Case-insensitive match on the element name. A ProjectReference keeps Include as the
            // old assembly name and starts with copy-local set to true; any other element takes
            // Include as the assembly name.
            if (String.Compare(XNode.Name, AttrProjectReference, true) == 0)
            {
                _OldAssemblyName = XNode.GetAttribute(AttrInclude);
                IsRefProj = true;
                _CopyLocal = true;
            }
            else
            {
                _AssemblyName = XNode.GetAttribute(AttrInclude); 
            }
				

            for (XmlNode node2 = node.FirstChild; node2 != null; node2 = node2.NextSibling)
            {
                if (node2 is XmlElement)
                {
                    switch (node2.LocalName)
                    {
                        case AttrHintPath:
                            // HintPath replaces the assembly name with the path and resets the
                            // display name, so "..\bin\Foo.dll" gives "Foo"; a Name child that
                            // comes later overrides it again.
                            _AssemblyName = node2.InnerText;
                            _AliasName = Path.GetFileNameWithoutExtension(_AssemblyName);
                            break;
                        case "Project":
                            _ProjectReferenceName = node2.InnerText;
                            break;
                        case "Name":
                            _AliasName = node2.InnerText;
                            break;
                        case "AssemblyPath":
                            _AssemblyName = node2.InnerText;
                            break;
                        case AttrCopyLocalFlag:
                        case AttrPrivate:
                            // CopyLocal and Private are both accepted. For a project reference the
                            // second argument is the inverse of DefaultCopyLocal, which matches
                            // the value that Save leaves implied.
                            _CopyLocal =  XmlValueParser.ParseBool(node2.InnerXml, IsRefProj ? !DefaultCopyLocal : DefaultCopyLocal); 
                            break;
                        case AttrIgnoreStrongName:
                            _IgnoreStrongName = XmlValueParser.ParseBool(node2.InnerXml, DefaultIgnoreStrongName);
                            break;
                        case AttrIgnoreVersion:
                            _IgnoreVersion = XmlValueParser.ParseBool(node2.InnerXml, DefaultIgnoreVersion);
                            break;
                        case AttrFriendlyAssembly:
                            _FriendlyAssembly = XmlValueParser.ParseBool(node2.InnerXml, DefaultFriendlyAssembly);
                            break;
                        case AttrOldProjectRefId:
                            _OldProjectReferenceName = node2.InnerText;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the fields back as attributes in the form LoadAttributes reads. CopyLocal is
        /// always written, ProjectReference only when it is set, and the other flags only when they
        /// differ from their defaults.
        /// </summary>
        public void SkipLoad(XmlNode node)
        {
            XmlElement XNode = (XmlElement)node;
            XNode.SetAttribute(AttrAssembly, _AssemblyName);
            XNode.SetAttribute(AttrDisplay, _AliasName);
            if (_ProjectReferenceName != "")
                XNode.SetAttribute(AttrProjectReference, _ProjectReferenceName);

            XNode.SetAttribute(AttrCopyLocalFlag, _CopyLocal.ToString());
            if (_IgnoreStrongName != DefaultIgnoreStrongName)
                XNode.SetAttribute(AttrIgnoreStrongName, _IgnoreStrongName.ToString());
            if (_IgnoreVersion != DefaultIgnoreVersion)
                XNode.SetAttribute(AttrIgnoreVersion, _IgnoreVersion.ToString());
            if (_FriendlyAssembly != DefaultFriendlyAssembly)
                XNode.SetAttribute(AttrFriendlyAssembly, _FriendlyAssembly.ToString());
        }


        /// <summary>
        /// Appends a new child element to node on every call, so two calls add two elements. The
        /// element is a ProjectReference with a Project child when a project reference name is set;
        /// otherwise it is a Reference.
        /// </summary>
        public void Save(XmlNode node, string workingdir)
        {
            XmlElement XNode;
            if (_ProjectReferenceName != "")
            {
                XNode = node.OwnerDocument.CreateElement("ProjectReference");
                XmlElement XProjNameNode = node.OwnerDocument.CreateElement("Project");
                XProjNameNode.InnerText = _ProjectReferenceName;
                XNode.AppendChild(XProjNameNode);
            }
            else
                XNode = node.OwnerDocument.CreateElement("Reference");

            node.AppendChild(XNode);

            XmlElement SubNode = null;
            string FileName;

            if (_ProjectReferenceName != "")
            {
                // Include comes from the old assembly name that LoadElements took from Include,
                // and HintPath always carries the assembly name, even when it is empty.
                XNode.SetAttribute("Include", _OldAssemblyName);
                FileName = _OldAssemblyName;

                SubNode = node.OwnerDocument.CreateElement("HintPath");
                SubNode.InnerText = _AssemblyName;
                XNode.AppendChild(SubNode);
            }
            else
            {
                string reffile;

                // Include gets the file name, with the extension dropped only for .dll and .exe,
                // so "C:\libs\Foo.dll" gives "Foo".
                string ext = Path.GetExtension(_AssemblyName).ToLower();
                if (ext == ".dll" || ext == ".exe")
                    reffile = Path.GetFileNameWithoutExtension(_AssemblyName);
                else
                    reffile = Path.GetFileName(_AssemblyName);

                XNode.SetAttribute("Include", reffile);
                FileName = reffile;

                // A bare file name gets a HintPath only when that file exists in workingdir, and
                // the path is then written under "$(Project)\". Any name with a directory part
                // keeps its full text as the HintPath.
                if (String.Compare(_AssemblyName, Path.GetFileName(_AssemblyName)) == 0)
                {
                    if (File.Exists(Path.Combine(workingdir, _AssemblyName)))
                    {
                        SubNode = node.OwnerDocument.CreateElement("HintPath");
                        SubNode.InnerText = "$(Project)\\" + _AssemblyName;
                        XNode.AppendChild(SubNode);
                    }
                }
                else
                {
                    SubNode = node.OwnerDocument.CreateElement("HintPath");
                    SubNode.InnerText = _AssemblyName;
                    XNode.AppendChild(SubNode);
                }
            }

            // Name is written only when the display name differs from the Include text; a display
            // name "Foo" with Include "Foo" writes no Name.
            if (_AliasName != FileName)
            {
                SubNode = node.OwnerDocument.CreateElement("Name");
                SubNode.InnerText = _AliasName;
                XNode.AppendChild(SubNode);
            }
            // With DefaultCopyLocal false, an omitted Private loads back as false for a plain
            // reference and true for a project reference. Private is therefore written only for
            // the other value: true for a plain reference, false for a project reference.
            if ((_ProjectReferenceName == "") ? _CopyLocal : !_CopyLocal)
            {
                SubNode = node.OwnerDocument.CreateElement("Private");
                SubNode.InnerText = _CopyLocal.ToString();
                XNode.AppendChild(SubNode);
            }
            if (_IgnoreStrongName != DefaultIgnoreStrongName)
            {
                SubNode = node.OwnerDocument.CreateElement("IgnoreStrongName");
                SubNode.InnerText = _IgnoreStrongName.ToString();
                XNode.AppendChild(SubNode);
            }

            if (_IgnoreVersion != DefaultIgnoreVersion)
            {
                SubNode = node.OwnerDocument.CreateElement("IgnoreVersion");
                SubNode.InnerText = _IgnoreVersion.ToString();
                XNode.AppendChild(SubNode);
            }

            if (_FriendlyAssembly != DefaultFriendlyAssembly)
            {
                SubNode = node.OwnerDocument.CreateElement("FriendlyAssembly");
                SubNode.InnerText = _FriendlyAssembly.ToString();
                XNode.AppendChild(SubNode);
            }

            // Written only when set. LoadElements restores it, which keeps Kind reporting a
            // project reference even when no current project reference name exists.
            if (_OldProjectReferenceName != "")
            {
                SubNode = node.OwnerDocument.CreateElement("OldProjectRefID");
                SubNode.InnerText = _OldProjectReferenceName;
                XNode.AppendChild(SubNode);
            }
        }
    }
}
