namespace Project.References {
    [System.Runtime.InteropServices.Guid("7476D3CC-464C-4162-9E12-93446F30A271")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ComReference : BranoMex.Prirara.Project.IPriraraProjectReference, IAssemblyReference {
        public const string IncludeAttribute = "Include";
        public const string CopyLocalElement = "CopyLocal";
        public const string GuidElement = "Guid";
        public const string VersionMajorElement = "VersionMajor";
        public const string VersionMinorElement = "VersionMinor";
        public const string LcidElement = "Lcid";
        public const string WrapperToolElement = "WrapperTool";
        public const string IsolatedElement = "Isolated";
        public const string LastKnownPathElement = "LastKnownPath";
        private System.Guid guid;
        private short versionMajor;
        private short versionMinor;
        private int lcid;
        /// <summary>
        /// These static defaults are read when each instance is constructed and again whenever a
        /// bool element fails to parse. Changing them affects later instances only.
        /// </summary>
        public static bool copyLocalDefault;
        public static bool isolatedDefault;
        private string assemblyName = "";
        private bool copyLocal = copyLocalDefault;
        private string wrapperTool = "";
        private bool isolated = isolatedDefault;
        private string lastKnownPath = "";

        public ComReference() {
        }
        public void LoadAttributes(System.Xml.XmlNode node, bool  flag) {
        }
        public void Load(System.Xml.XmlNode node) {
            System.Xml.XmlElement element = (System.Xml.XmlElement)node;
            // Only the file name without extension is kept from the Include attribute. For
            // example, "lib\Foo.dll" becomes "Foo".
            assemblyName = System.IO.Path.GetFileNameWithoutExtension(element.GetAttribute(IncludeAttribute));
            // Only element children are read. Text, comments and unknown element names are
            // ignored, and a repeated element overwrites the earlier value.
            for (System.Xml.XmlNode child = node.FirstChild; child != null; child = child.NextSibling) {
                if (child is System.Xml.XmlElement) {
                    switch (child.LocalName) {
                        case CopyLocalElement:
                            // A missing, empty or unparsable value falls back to the static
                            // default, not to the current value.
                            copyLocal = XmlValueParser.ParseBool(child.InnerXml, copyLocalDefault); continue;
                        case GuidElement:
                            // The Guid constructor throws on malformed text, and unlike the
                            // numeric fields that exception is not caught here.
                            guid = new System.Guid(child.InnerXml); continue;
                        case VersionMajorElement:
                            try {
                                // Malformed or out-of-range text leaves the version major at zero
                                // instead of failing the load.
                                versionMajor = short.Parse(child.InnerXml);
                            } catch {
                                versionMajor = 0;
                            }
                            continue;
                        case VersionMinorElement:
                            try {
                                versionMinor = short.Parse(child.InnerXml);
                            } catch {
                                versionMinor = 0;
                            }
                            continue;
                        case LcidElement:
                            try {
                                lcid = int.Parse(child.InnerXml);
                            } catch {
                                lcid = 0;
                            }
                            continue;
                        case WrapperToolElement:
                            wrapperTool = child.InnerXml; continue;
                        case IsolatedElement:
                            isolated = XmlValueParser.ParseBool(child.InnerXml, isolatedDefault); continue;
                        case LastKnownPathElement:
                            lastKnownPath = child.InnerText;
                            break;
}
                }
            }
        }
        public void SkipLoad(System.Xml.XmlNode node) {
        }
        /// <summary>
        /// Each call appends a new ComReference element, so saving twice into the same node
        /// produces two entries. The projectPath argument is not used.
        /// </summary>
        public void Save(System.Xml.XmlNode node, string  projectPath) {
            System.Xml.XmlElement reference = node.OwnerDocument.CreateElement("ComReference");
            node.AppendChild(reference);
            System.Xml.XmlElement element = null;
            reference.SetAttribute(IncludeAttribute, assemblyName);
            // CopyLocal is written only when it is true, so loading the result gives false back
            // only through copyLocalDefault.
            if (copyLocal) {
                element = node.OwnerDocument.CreateElement(CopyLocalElement);
                element.InnerText = copyLocal.ToString();
                reference.AppendChild(element);
            }
            element = node.OwnerDocument.CreateElement(GuidElement);
            // The "B" format wraps the GUID in braces, and the Guid constructor in Load accepts
            // that form.
            element.InnerText = guid.ToString("B");
            reference.AppendChild(element);
            element = node.OwnerDocument.CreateElement(VersionMajorElement);
            element.InnerText = versionMajor.ToString();
            reference.AppendChild(element);
            element = node.OwnerDocument.CreateElement(VersionMinorElement);
            element.InnerText = versionMinor.ToString();
            reference.AppendChild(element);
            element = node.OwnerDocument.CreateElement(LcidElement);
            element.InnerText = lcid.ToString();
            reference.AppendChild(element);
            element = node.OwnerDocument.CreateElement(WrapperToolElement);
            element.InnerText = wrapperTool;
            reference.AppendChild(element);
            element = node.OwnerDocument.CreateElement(IsolatedElement);
            element.InnerText = isolated.ToString();
            reference.AppendChild(element);
            // LastKnownPath is omitted when it is empty. Every other element is always written,
            // even when it is empty or zero.
            if (lastKnownPath != "") {
                element = node.OwnerDocument.CreateElement(LastKnownPathElement);
                element.InnerText = lastKnownPath.ToString();
                reference.AppendChild(element);
            }
        }
        public ReferenceKind Kind { get { return ReferenceKind.COM; } }
        public string AssemblyName { get { return assemblyName; } set { assemblyName = value; } }
        public System.Guid  Guid { get { return guid; } set { guid = value; } }
        public short  VersionMajor { get { return versionMajor; } set { versionMajor = value; } }
        public short  VersionMinor { get { return versionMinor; } set { versionMinor = value; } }
        public int  Lcid { get { return lcid; } set { lcid = value; } }
        public string  WrapperTool { get { return wrapperTool; } set { wrapperTool = value; } }
        public bool  Isolated { get { return isolated; } set { isolated = value; } }
        public bool CopyLocal {
            get {
                return copyLocal;
            }
            set {
                // Setting the same value again does nothing.
                if (copyLocal == value) return;
                copyLocal = value;
            }
        }
        public string LastKnownPath { get { return lastKnownPath; } set { lastKnownPath = value; } }
    }
    public class XmlValueParser {
        public static bool ParseBool(string value, bool defaultValue) {
            try {
                // Null or empty text returns the default without throwing. bool.Parse accepts
                // "True" and "False" in any case, with surrounding white space.
                if (value == null || value == "") return defaultValue;
                return bool.Parse(value);
            } catch {
                return defaultValue;
            }
        }
        /// <summary>
        /// Matching is case-insensitive. Empty text and unparsable text both return defaultValue,
        /// but null text reaches Enum.Parse, which throws, and that exception is caught as well.
        /// </summary>
        public static object ParseEnum(System.Type enumType, string value, object defaultValue) {
            try {
                if (value != "") {
                    return System.Enum.Parse(enumType, value, true);
                }
            } catch {
            }
            return defaultValue;
        }
        public XmlValueParser() {
        }
    }
}
