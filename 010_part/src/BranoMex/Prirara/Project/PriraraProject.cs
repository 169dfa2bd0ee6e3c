/*
 * Loads, edits and saves a project description stored as XML in one of two layouts: an
 * MSBuild-style Project document with an optional companion .user file, or an older layout with
 * one element per section. Loading chooses the parser from the root element name and fills shared
 * state: options, configurations, references, visible and hidden files, imports, and flavor
 * property stores keyed by GUID. It then reads the .user file into the same objects, marked as
 * user data. Saving rebuilds XML from that state, either split into a project document and a user
 * document or merged into one. Clear keeps the old file list so AddFile can reuse entries by name.
 */
namespace BranoMex.Prirara.Project
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Xml;
    using global::Project.References;

    /// <summary>
    /// Exposed to COM under a fixed class GUID. Callers reach the object through the
    /// IPriraraProject interface, so members used that way must stay on it.
    /// </summary>
    [Guid("a4155a9f-0b4f-4b0d-9879-718020b8e1c6"), ComVisible(true)]
    public class PriraraProject : IPriraraProject
    {
        /// <summary>
        /// Element and attribute names used when reading and writing the MSBuild layout. The two
        /// condition formats give the exact shape that LoadPropertyGroup parses back into a
        /// configuration name and a platform name.
        /// </summary>
        internal const string ToolsVersionAttribute = "ToolsVersion";
        internal const string ProjectElement = "Project";
        internal const string PropertyGroupElement = "PropertyGroup";
        internal const string ChromeUserInfoElement = "ChromeUserInfo";
        internal const string ConditionAttribute = "Condition";
        internal const string ImportElement = "Import";
        internal const string ProjectRootElement = "Project";
        internal const string ItemGroupElement = "ItemGroup";
        internal const string ConfigurationConditionFormat = " '$(Configuration)' == '{0}' ";
        internal const string ConfigPlatformConditionFormat = " '$(Configuration)|$(Platform)' == '{0}|{1}' ";
        internal const string ProjectExtensionsElement = "ProjectExtensions";
        internal const string VisualStudioElement = "VisualStudio";
        internal const string FlavorPropertiesElement = "FlavorProperties";
        internal const string GuidAttribute = "GUID";
        internal const string ConfigAttribute = "Config";
        internal const string ReferenceElement = "Reference";
        internal const string ComReferenceElement = "ComReference";
        internal const string ProjectReferenceElement = "ProjectReference";
        internal const string NameAttribute = "Name";
        internal const string CompileElement = "Compile";
        internal const string EmbeddedResourceElement = "EmbeddedResource";
        internal const string LegacyEmbeddResourceElement = "EmbeddResource";
        internal const string ContentElement = "Content";
        internal const string NoneElement = "None";
        internal const string ResourceElement = "Resource";
        internal const string PageElement = "Page";
        internal const string ApplicationDefinitionElement = "ApplicationDefinition";
        private const string DefaultTargetsImport = @"$(MSBuildExtensionsPath)\BranoMex Software\Prirara\BranoMex.Prirara.targets";
        /// <summary>
        /// Root and section element names of the classic layout, read by LoadClassicProject and
        /// written by BuildClassicDocument.
        /// </summary>
        private const string AdrenochromeProjectElement = "AdrenochromeProject";
        private const string ChromeProjectElement = "ChromeProject";
        private const string ProjectOptionsElement = "ProjectOptions";
        private const string ReferencesElement = "References";
        private const string ConfigurationsElement = "Configurations";
        private const string FilesElement = "Files";
        /// <summary>
        /// Visible items go to files and items whose Visible flag is false go to hiddenFiles. Both
        /// are written into the same ItemGroup on save. previousFiles holds the list that Clear
        /// replaced, so AddFile(name) can hand back an existing file object.
        /// </summary>
        private PriraraProjectFileCollection files;
        private PriraraProjectFileCollection hiddenFiles;
        private PriraraProjectFileCollection previousFiles;
        private PriraraProjectConfiguration activeConfiguration;
        /// <summary>
        /// Becomes true only when a file whose root is Project is loaded. Nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool isMsBuildStyle;
        /// <summary>
        /// Only takes effect on save when no ToolsVersion was loaded.
        /// </summary>
        private bool forceToolsVersion35;
        public bool IsMsBuildStyleProjectFile
        {
            get
            {
                return this.isMsBuildStyle;
            }
        }
        private PriraraProjectOptions options = new PriraraProjectOptions();
        private PriraraProjectConfigurationCollection configurations = new PriraraProjectConfigurationCollection();
        private PriraraProjectReferenceCollection references = new PriraraProjectReferenceCollection();
        private System.Collections.Specialized.StringCollection imports = new System.Collections.Specialized.StringCollection();
        private string projectFileName = "";
        private string toolsVersion = "";
        /// <summary>
        /// Flavor properties map a GUID to raw inner XML. The plain stores hold entries with no
        /// Config attribute. The PropertyGroupCollection fields hold one store per configuration
        /// name. The user* pair is read from and written to the .user file instead of the project
        /// file.
        /// </summary>
        private MsBuildPropertyStore flavorProperties = new MsBuildPropertyStore();
        private PropertyGroupCollection configFlavorProperties = new PropertyGroupCollection();
        private MsBuildPropertyStore userFlavorProperties = new MsBuildPropertyStore();
        private PropertyGroupCollection userConfigFlavorProperties = new PropertyGroupCollection();

        public PriraraProject()
        {
            this.files = new PriraraProjectFileCollection(this);
            this.hiddenFiles = new PriraraProjectFileCollection(this);
        }

        public string ProjectFileName
        {
            get
            {
                return this.projectFileName;
            }
        }

        public void LoadFromFile(string fileName)
        {
            // The name is stored before loading begins, so it stays set even when the load fails.
            this.projectFileName = fileName;
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while it loads.
                document.XmlResolver = null;
                document.Load(fileName);
                XmlElement root = document.DocumentElement;
                // Only the local name is checked. Any other root, such as ChromeProject or
                // AdrenochromeProject, is handed to the classic loader.
                if (root.LocalName == "Project")
                {
                    this.LoadMsBuildProject(root);
                }
                else
                {
                    this.LoadClassicProject(root);
                }
                PriraraProjectConfiguration configuration;
                // A project that defines no configurations in either layout gets Debug and
                // Release, each with default settings. This runs before the user file is read, so
                // user property groups for Debug or Release apply to these two objects.
                if (this.configurations.Count == 0)
                {
                    configuration = new PriraraProjectConfiguration();
                    configuration.Name = "Debug";
                    this.configurations.Add(configuration);
                    configuration = new PriraraProjectConfiguration();
                    configuration.Name = "Release";
                    this.configurations.Add(configuration);
                }
                // The user file is named by adding ".user" to the full project file name, for
                // example MyApp.proj becomes MyApp.proj.user. A missing user file is not an error.
                string userFileName = fileName + ".user";
                if (System.IO.File.Exists(userFileName))
                {
                    this.LoadUserFile(userFileName);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from either file, including those thrown by the helper loaders, is
                // wrapped in ProjectLoadException. The message carries the file name, and the
                // original exception is kept as the inner exception.
                throw new ProjectLoadException(BranoMex.Prirara.Compiler.Properties.Resources.FormatResource60(fileName, ex.Message), ex);
            }
        }

        private void LoadClassicProject(XmlNode node)
        {
            // The flag is passed to every section loader so each one can read the Adrenochrome
            // variant of its section.
            bool isAdrenochrome = node.Name == AdrenochromeProjectElement;
            XmlNode child = node.FirstChild;
            this.imports.Clear();
            // The classic layout has no Import elements, so the imports list is reset to just the
            // default targets import. Saving in the MSBuild layout then writes it.
            this.imports.Add(DefaultTargetsImport);
            while (child != null)
            {
                // Children with other names are skipped. Order does not matter because each
                // section is loaded independently.
                switch (child.Name)
                {
                    case ProjectOptionsElement:
                        this.options.LoadClassic(child, isAdrenochrome);
                        break;
                    case ReferencesElement:
                        this.references.Load(child, isAdrenochrome);
                        break;
                    case ConfigurationsElement:
                        this.configurations.Load(child, isAdrenochrome);
                        break;
                    case FilesElement:
                        this.files.Load(child, isAdrenochrome);
                        break;
                }
                child = child.NextSibling;
            }
        }

        /// <summary>
        /// Sorts a PropertyGroup by its Condition. With no Condition it holds project-wide options.
        /// With a configuration condition its contents go to the matching configuration, which is
        /// created if needed. userFile marks which file the values came from so they can be written
        /// back there.
        /// </summary>
        private void LoadPropertyGroup(XmlNode node, bool userFile)
        {
            XmlAttribute conditionAttribute = node.Attributes["Condition"];
            if (conditionAttribute != null)
            {
                string condition = conditionAttribute.Value;
                // A Condition that contains no "==" is ignored entirely: it neither loads options
                // nor reaches a configuration.
                int separatorIndex = condition.IndexOf("==");
                if (separatorIndex > -1)
                {
                    string configurationName = null;
                    string platformName = null;
                    // Example: " '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' ". The left part
                    // stops one character before "==", dropping the space. Trimming spaces and
                    // quotes and lowercasing gives "$(configuration)|$(platform)", which splits
                    // into two keys.
                    string leftPart = condition.Substring(0, separatorIndex - 1);
                    string[] keys, values;
                    int index;
                    PriraraProjectConfiguration configuration;
                    char[] leftTrimChars = new char[2] { ' ', '\'' };
                    string leftTrimmed = leftPart.Trim(leftTrimChars).ToLower();
                    char[] leftSeparators = new char[1] { '|' };
                    keys = leftTrimmed.Split(leftSeparators);
                    // The right part starts after "==" and is only trimmed, not lowercased. In the
                    // example it becomes "Debug|AnyCPU" and splits into the values "Debug" and
                    // "AnyCPU", matched to the keys by position.
                    string rightPart = condition.Substring(separatorIndex + 2);
                    char[] rightTrimChars = new char[2] { ' ', '\'' };
                    string rightTrimmed = rightPart.Trim(rightTrimChars);
                    char[] rightSeparators = new char[1] { '|' };
                    values = rightTrimmed.Split(rightSeparators);

                    // The keys and values must pair up one to one. "'$(Configuration)' ==
                    // 'Debug|x86'" gives one key and two values and is rejected.
                    if (keys.Length != values.Length)
                    {
                        throw new System.Exception(string.Format(BranoMex.Prirara.Compiler.Properties.Resources.FormatOneArgMessage087(condition)));
                    }
                    for (index = 0; index < keys.Length; index++)
                    {
                        // Keys were lowercased, so "$(CONFIGURATION)" is accepted too. Any other
                        // property in the condition throws, and the outer LoadFromFile wraps that
                        // exception.
                        switch (keys[index])
                        {
                            case "$(configuration)":
                                configurationName = values[index];
                                break;
                            case "$(platform)":
                                platformName = values[index];
                                break;
                            default:
                                throw new System.Exception(BranoMex.Prirara.Compiler.Properties.Resources.FormatOneArgMessage087(condition));
                        }
                    }
                    // A condition on $(Platform) alone names no configuration and is rejected.
                    if (configurationName == null)
                    {
                        throw new System.Exception(BranoMex.Prirara.Compiler.Properties.Resources.FormatOneArgMessage087(condition));
                    }
                    // Lookup uses the configuration name only. The platform is stored only when
                    // the configuration is first created here, so a later group with the same name
                    // and a different platform updates the same object.
                    configuration = this.configurations.Find(configurationName);
                    if (configuration == null)
                    {
                        configuration = new PriraraProjectConfiguration();
                        configuration.Name = configurationName;
                        configuration.Platform = platformName;
                        this.configurations.Add(configuration);
                    }
                    configuration.LoadMsBuild(node, userFile);
                    return;
                }
            }
            else
            {
                this.options.LoadMsBuild(node, userFile);
            }
        }

        private void LoadMsBuildProject(XmlNode node)
        {
            // ToolsVersion is kept as read, including an empty string when the attribute is
            // absent. BuildMsBuildDocuments writes it back unchanged.
            this.isMsBuildStyle = true;
            this.toolsVersion = ((XmlElement)node).GetAttribute(ToolsVersionAttribute);

            XmlNode child = node.FirstChild;
            // Imports and plain flavor properties are reset for this file. The per-configuration
            // flavor stores are not cleared here.
            this.imports.Clear();
            this.flavorProperties.Clear();
            while (child != null)
            {
                switch (child.Name)
                {
                    case PropertyGroupElement:
                        this.LoadPropertyGroup(child, false);
                        break;
                    case ImportElement:
                        // Each Import contributes its Project attribute value, in document order.
                        // Saving writes them back in the same order.
                        XmlAttribute projectAttribute = child.Attributes[ProjectElement];
                        this.imports.Add(projectAttribute.Value);
                        break;
                    case ItemGroupElement:
                        XmlNode item = child.FirstChild;
                        while (item != null)
                        {
                            // Whitespace, comments and other non-element nodes inside an ItemGroup
                            // are skipped.
                            if (item is XmlElement)
                            {
                                switch (item.LocalName)
                                {
                                    // Folder items are not stored, so they are absent from any
                                    // file this object later saves.
                                    case "Folder":
                                        // just ignore folders -- they're really meaningless anyway.
                                        break;
                                    case ComReferenceElement:
                                        ComReference comReference = new ComReference();
                                        comReference.Load(item);
                                        this.references.Add(comReference);
                                        break;
                                    case ReferenceElement:
                                    // Assembly references and project references are both loaded
                                    // as ProjectReferenceItem. That type reads the element itself
                                    // to tell which one it is.
                                    case ProjectReferenceElement:
                                        ProjectReferenceItem projectReference = new ProjectReferenceItem();
                                        projectReference.LoadElements(item);
                                        this.references.Add(projectReference);
                                        break;
                                    default:
                                        // Every other item element becomes a project file. Its
                                        // element name is read by PriraraProjectFile.LoadMsBuild.
                                        // The Visible result decides which list it joins, and only
                                        // the visible list is reachable through FileCount and
                                        // File(index).
                                        PriraraProjectFile file = new PriraraProjectFile(this);
                                        file.LoadMsBuild(item);
                                        if (file.Visible)
                                        {
                                            this.files.Add(file);
                                        }
                                        else
                                        {
                                            this.hiddenFiles.Add(file);
                                        }
                                        break;
                                }
                            }
                            item = item.NextSibling;
                        }
                        break;
                    case ProjectExtensionsElement:
                        // Flavor entries sit one level down, under the wrapper element that
                        // BuildMsBuildDocuments writes as VisualStudio. Each entry's inner XML is
                        // stored as-is under its GUID attribute.
                        XmlElement extension = child.FirstChild.FirstChild as XmlElement;
                        while (extension != null)
                        {
                            string guid = extension.GetAttribute("GUID");
                            string config = extension.GetAttribute("Config");
                            // An entry with no Config attribute is project-wide. An entry with one
                            // goes into the store for that configuration name, and a later entry
                            // with the same GUID and config replaces an earlier one.
                            if (config == "")
                            {
                                this.flavorProperties[guid] = extension.InnerXml;
                            }
                            else
                            {
                                MsBuildPropertyStore store = this.configFlavorProperties[config];
                                store[guid] = extension.InnerXml;
                            }
                            extension = extension.NextSibling as XmlElement;
                        }
                        break;
                }
                child = child.NextSibling;
            }
            // An MSBuild file with no Import elements still gets the default targets import, so
            // saving always writes at least one Import.
            if (this.imports.Count == 0)
            {
                this.imports.Add(DefaultTargetsImport);
            }
        }

        /// <summary>
        /// Reads the .user file after the project file. Property groups are routed through
        /// LoadPropertyGroup with userFile set, so conditions are parsed the same way and may
        /// create configurations. Flavor entries go to the user stores, which are emptied first.
        /// </summary>
        private void LoadUserFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            this.userFlavorProperties.Clear();
            this.userConfigFlavorProperties.Clear();
            XmlNode child = document.DocumentElement.FirstChild;
            while (child != null)
            {
                switch (child.Name)
                {
                    case PropertyGroupElement:
                        this.LoadPropertyGroup(child, true);
                        break;
                    case ProjectExtensionsElement:
                        XmlElement extension = child.FirstChild.FirstChild as XmlElement;
                        while (extension != null)
                        {
                            string guid = extension.GetAttribute("GUID");
                            string config = extension.GetAttribute("Config");
                            if (config == "")
                            {
                                this.userFlavorProperties[guid] = extension.InnerXml;
                            }
                            else
                            {
                                MsBuildPropertyStore store = this.userConfigFlavorProperties[config];
                                store[guid] = extension.InnerXml;
                            }
                            extension = extension.NextSibling as XmlElement;
                        }
                        break;
                }
                child = child.NextSibling;
            }
        }

        /// <summary>
        /// Called only on the separate user document after BuildMsBuildDocuments, so the user
        /// ProjectExtensions element comes after the user property groups. Empty values are
        /// filtered out by SaveFlavorProperties.
        /// </summary>
        private void SaveUserExtensions(XmlDocument document)
        {
            if (this.userFlavorProperties.Count > 0 || this.userConfigFlavorProperties.Count > 0)
            {
                XmlElement extensions = document.CreateElement(ProjectExtensionsElement);
                document.DocumentElement.AppendChild(extensions);
                XmlElement visualStudio = document.CreateElement(VisualStudioElement);
                extensions.AppendChild(visualStudio);
                this.SaveFlavorProperties(this.userFlavorProperties, document, "", visualStudio);
                foreach (string config in this.userConfigFlavorProperties.Keys)
                {
                    this.SaveFlavorProperties(this.userConfigFlavorProperties[config], document, config, visualStudio);
                }
            }
        }

        /// <summary>
        /// Writes two files: the project document to fileName and the user document to fileName +
        /// ".user". The user file is always written, even when it holds only empty property groups.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            this.projectFileName = fileName;
            XmlDocument document = new XmlDocument();
            XmlDocument userDocument = new XmlDocument();
            this.BuildMsBuildDocuments(document, userDocument);
            document.Save(fileName);
            if (this.userFlavorProperties.Count > 0 || this.userConfigFlavorProperties.Count > 0)
            {
                this.SaveUserExtensions(userDocument);
            }
            userDocument.Save(fileName + ".user");
        }

        /// <summary>
        /// Passes the same document as both targets, so user-file options and configuration values
        /// are merged into the single returned XML. User flavor properties are not included, and
        /// projectFileName is left unchanged.
        /// </summary>
        public string SaveToXML()
        {
            XmlDocument document = new XmlDocument();
            this.BuildMsBuildDocuments(document, document);
            return document.OuterXml;
        }

        /// <summary>
        /// Like SaveToFile but merged into one document: user settings go into the project file, no
        /// .user file is written, and user flavor properties are not saved.
        /// </summary>
        public void SaveMsBuildFile(string fileName)
        {
            this.projectFileName = fileName;
            XmlDocument document = new XmlDocument();
            this.BuildMsBuildDocuments(document, document);
            document.Save(fileName);
        }

        public void SaveClassicFile(string fileName)
        {
            this.projectFileName = fileName;
            XmlDocument document = new XmlDocument();
            this.BuildClassicDocument(document);
            document.Save(fileName);
        }

        /// <summary>
        /// Writes the classic layout with a ChromeProject root and four sections in a fixed order.
        /// Imports, hidden files, ToolsVersion and flavor properties have no place in this layout
        /// and are not written.
        /// </summary>
        private void BuildClassicDocument(XmlDocument document)
        {
            document.LoadXml("<ChromeProject/>");
            XmlNode section = document.CreateElement(ProjectOptionsElement);
            document.DocumentElement.AppendChild(section);
            this.options.SaveClassic(section);
            section = document.CreateElement(ReferencesElement);
            document.DocumentElement.AppendChild(section);
            this.references.SaveReferences(section);
            section = document.CreateElement(ConfigurationsElement);
            document.DocumentElement.AppendChild(section);
            this.configurations.SaveClassicNodes(section);
            section = document.CreateElement(FilesElement);
            document.DocumentElement.AppendChild(section);
            this.files.SaveFileNodes(section);
        }

        /// <summary>
        /// When both arguments are the same document, project and user data are merged into it.
        /// Elements are appended in this order: options, user options, configurations, references,
        /// files, flavor extensions, imports, then an optional trailing property group.
        /// </summary>
        private void BuildMsBuildDocuments(XmlDocument document, XmlDocument userDocument)
        {
            document.LoadXml(@"<Project DefaultTargets=""Build""/>");
            document.DocumentElement.SetAttribute("xmlns", "http://schemas.microsoft.com/developer/msbuild/2003");

            // When the two documents are the same object, the user document must not be reloaded,
            // because that would throw away the project content written just above.
            if (document != userDocument)
            {
                userDocument.LoadXml("<Project/>");
                userDocument.DocumentElement.SetAttribute("xmlns", "http://schemas.microsoft.com/developer/msbuild/2003");
            }

            // A loaded ToolsVersion is written back unchanged. When none was loaded and
            // ForceToolsVersion35 is set, the field itself becomes "3.5", so later saves keep
            // writing 3.5 even if the flag is cleared afterwards.
            if (toolsVersion == "")
            {
                if (forceToolsVersion35)
                {
                    toolsVersion = "3.5";
                    document.DocumentElement.SetAttribute(ToolsVersionAttribute, "3.5");
                }
            }
            else
            {
                document.DocumentElement.SetAttribute(ToolsVersionAttribute, toolsVersion);
            }
            XmlElement element = document.CreateElement(PropertyGroupElement);
            document.DocumentElement.AppendChild(element);
            // The second argument picks project or user values. The same options object is saved
            // twice, once into each document.
            this.options.SaveMsBuild(element, false, false);
            element = userDocument.CreateElement(PropertyGroupElement);
            userDocument.DocumentElement.AppendChild(element);
            this.options.SaveMsBuild(element, true, false);
            this.configurations.SaveConfigurations(document.DocumentElement, false);
            this.configurations.SaveConfigurations(userDocument.DocumentElement, true);
            element = document.CreateElement(ItemGroupElement);
            document.DocumentElement.AppendChild(element);
            // References get an ItemGroup of their own, and ProjectPath supplies the project
            // directory, or "" when no file name is known yet.
            this.references.SaveReferencesTo(element, this.ProjectPath());
            element = document.CreateElement(ItemGroupElement);
            document.DocumentElement.AppendChild(element);
            this.files.SaveMsBuildFiles(element);
            // Hidden files follow the visible ones in the same ItemGroup, so items marked not
            // visible survive a load and save round trip.
            this.hiddenFiles.SaveMsBuildFiles(element);
            // The ProjectExtensions element is written only when a flavor store holds at least one
            // entry, but every entry found is written.
            if (this.flavorProperties.Count > 0 || this.configFlavorProperties.Count > 0)
            {
                element = document.CreateElement(ProjectExtensionsElement);
                document.DocumentElement.AppendChild(element);
                XmlElement visualStudio = document.CreateElement(VisualStudioElement);
                element.AppendChild(visualStudio);
                this.SaveFlavorProperties(this.flavorProperties, document, "", visualStudio);
                string[] configs = this.configFlavorProperties.Keys;
                foreach (string config in configs)
                {
                    this.SaveFlavorProperties(this.configFlavorProperties[config], document, config, visualStudio);
                }
            }
            foreach (string import in this.imports)
            {
                element = document.CreateElement(ImportElement);
                element.SetAttribute(ProjectElement, import);
                document.DocumentElement.AppendChild(element);
            }
            // This final group is built detached and appended only if the options wrote any text
            // into it, so no empty trailing PropertyGroup appears after the imports.
            element = document.CreateElement(PropertyGroupElement);
            this.options.SaveMsBuild(element, false, true);
            if (element.InnerText != "")
            {
                document.DocumentElement.AppendChild(element);
            }
        }

        /// <summary>
        /// Each non-empty entry becomes a FlavorProperties element carrying its GUID. The Config
        /// attribute is added only for per-configuration stores. The stored text is set as inner
        /// XML, so it must be well-formed XML content or this assignment throws.
        /// </summary>
        private void SaveFlavorProperties(MsBuildPropertyStore store, XmlDocument document, string config, XmlNode parent)
        {
            for (int i = 0; i < store.Count; i++)
            {
                // Each store is filtered against its own contents, so only entries holding a
                // non-empty value are written.
                if (store[store.Keys[i]] != "")
                {
                    XmlElement flavor = document.CreateElement(FlavorPropertiesElement);
                    flavor.SetAttribute(GuidAttribute, store.Keys[i]);
                    if (config != "")
                    {
                        flavor.SetAttribute(ConfigAttribute, config);
                    }
                    flavor.InnerXml = store[store.Keys[i]];
                    parent.AppendChild(flavor);
                }
            }
        }

        /// <summary>
        /// Resets options, references and configurations. The current file list is moved to
        /// previousFiles so AddFile(name) can reuse those objects. Hidden files, imports, flavor
        /// stores and the file name are kept.
        /// </summary>
        public void Clear()
        {
            this.options.Clear();
            this.references.Clear();
            this.configurations.Clear();
            this.previousFiles = this.files;
            this.files = new PriraraProjectFileCollection(this);
        }
        public IPriraraProjectOptions Options
        {
            get
            {
                return this.options;
            }
        }
        public int ReferenceCount
        {
            get
            {
                return this.references.Count;
            }
        }
        public IPriraraProjectReference Reference(int index)
        {
            return this.references[index];
        }
        public int FileCount
        {
            get
            {
                return this.files.Count;
            }
        }
        public IPriraraProjectFile File(int index)
        {
            return this.files[index];
        }
        public int ConfigurationCount
        {
            get
            {
                return this.configurations.Count;
            }
        }
        /// <summary>
        /// Returns the live collection. Additions made through it skip the duplicate check that
        /// AddImport performs.
        /// </summary>
        public System.Collections.Specialized.StringCollection MsBuildImports
        {
            get
            {
                return imports;
            }
        }
        /// <summary>
        /// The duplicate check ignores case, so "$(X)\a.targets" and "$(x)\A.TARGETS" count as the
        /// same import and only the first is kept.
        /// </summary>
        public void AddImport(string import)
        {
            bool found = false;
            for (int i = 0; i < this.imports.Count; i++)
            {
                if (string.Compare(this.imports[i], import, true) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                this.imports.Add(import);
            }
        }
        /// <summary>
        /// Index-based accessors read straight from the underlying collections, so an out-of-range
        /// index fails there.
        /// </summary>
        public IPriraraProjectConfiguration Configuration(int index)
        {
            return this.configurations[index];
        }
        public IProjectReference AddReference()
        {
            ProjectReferenceItem reference = new ProjectReferenceItem();
            this.references.Add(reference);
            return reference;
        }
        public IAssemblyReference AddComReference()
        {
            ComReference reference = new ComReference();
            this.references.Add(reference);
            return reference;
        }
        /// <summary>
        /// After Clear, an entry with the same name from the previous list is re-added as the same
        /// object, so settings held on that object carry over. Otherwise a new empty file is
        /// created. The name is used only for this lookup and is not assigned here.
        /// </summary>
        public IPriraraProjectFile AddFile(string name)
        {
            PriraraProjectFile file = null;
            if (this.previousFiles != null)
            {
                file = this.previousFiles.FindByName(name);
            }
            if (file == null)
            {
                file = new PriraraProjectFile(this);
            }
            this.files.Add(file);
            return file;
        }
        public IPriraraProjectFile AddFile()
        {
            PriraraProjectFile file = new PriraraProjectFile(this);
            this.files.Add(file);
            return file;
        }
        public IPriraraProjectConfiguration AddConfiguration()
        {
            PriraraProjectConfiguration configuration = new PriraraProjectConfiguration();
            this.configurations.Add(configuration);
            return configuration;
        }
        /// <summary>
        /// An unknown name sets the active configuration to null, and GetActiveConfiguration then
        /// returns null.
        /// </summary>
        public void SetActiveConfiguration(string name)
        {
            this.activeConfiguration = this.configurations.Find(name);
        }
        public IPriraraProjectConfiguration GetActiveConfiguration()
        {
            return this.activeConfiguration;
        }
        /// <summary>
        /// Returns "" when no file name has been set by loading or saving. Otherwise it returns the
        /// directory part, for example "C:\src\App" for "C:\src\App\App.proj".
        /// </summary>
        public string ProjectPath()
        {
            if (this.projectFileName == null || this.projectFileName == "")
            {
                return "";
            }
            return Path.GetDirectoryName(this.projectFileName);
        }
        /// <summary>
        /// Reads the file as plain text instead of parsing it as XML. Only text that starts with
        /// "&lt;Project" after trimming is searched, so a file beginning with an XML declaration
        /// returns "".
        /// </summary>
        public string GetProjectTypeGuidsFromFile(string fileName)
        {
            string content;
            using (StreamReader reader = new StreamReader(fileName))
            {
                content = reader.ReadToEnd().Trim();
            }
            {
                string guids = "";
                if (content.StartsWith(@"<Project"))
                {
                    // The lazy match captures the first ProjectTypeGuids element, ignoring case.
                    // Because "." does not match a newline, a value that spans lines is not
                    // matched and "" is returned.
                    Match match = Regex.Match(content, string.Format("<{0}>(?<guids>.+?)</{0}>", "ProjectTypeGuids"), RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        guids = match.Groups["guids"].Value;
                    }
                }
                return guids;
            }
        }
        /// <summary>
        /// An empty configuration name targets project-wide options. A name with no matching
        /// configuration is silently ignored. Only PST_USER_FILE routes the value to user storage;
        /// every other storage value goes to the project file.
        /// </summary>
        public void SetProperty(string name, PriraraPersistStorageType storage, string configurationName, string value)
        {
            if (configurationName == "")
            {
                this.options.SetProperty(name, value, storage == PriraraPersistStorageType.PST_USER_FILE);
            }
            else
            {
                PriraraProjectConfiguration configuration = this.configurations.Find(configurationName);
                if (configuration != null)
                {
                    configuration.SetProperty(name, value, storage == PriraraPersistStorageType.PST_USER_FILE);
                }
            }
        }
        /// <summary>
        /// Mirrors SetProperty and returns "" for an unknown configuration name.
        /// </summary>
        public string GetProperty(string name, PriraraPersistStorageType storage, string configurationName)
        {
            if (configurationName == "")
            {
                return this.options.GetProperty(name, storage == PriraraPersistStorageType.PST_USER_FILE);
            }
            PriraraProjectConfiguration configuration = this.configurations.Find(configurationName);
            if (configuration != null)
            {
                return configuration.GetProperty(name, storage == PriraraPersistStorageType.PST_USER_FILE);
            }
            return "";
        }
        /// <summary>
        /// Routing here is the opposite test of SetProperty: only PST_PROJECT_FILE goes to the
        /// project stores, and every other storage value goes to the user stores.
        /// </summary>
        public void SetFlavorProperty(string guid, PriraraPersistStorageType storage, string config, string value)
        {
            if (config == "")
            {
                if (storage == PriraraPersistStorageType.PST_PROJECT_FILE)
                {
                    this.flavorProperties[guid] = value;
                }
                else
                {
                    this.userFlavorProperties[guid] = value;
                }
            }
            else
            {
                MsBuildPropertyStore store;
                if (storage == PriraraPersistStorageType.PST_PROJECT_FILE)
                {
                    store = this.configFlavorProperties[config];
                }
                else
                {
                    store = this.userConfigFlavorProperties[config];
                }
                store[guid] = value;
            }
        }
        /// <summary>
        /// Any exception from a store lookup is swallowed and reported as "", so a missing GUID or
        /// configuration reads the same as an empty value.
        /// </summary>
        public string GetFlavorProperty(string guid, PriraraPersistStorageType storage, string config)
        {
            try
            {
                if (config == "")
                {
                    if (storage == PriraraPersistStorageType.PST_PROJECT_FILE)
                    {
                        return this.flavorProperties[guid];
                    }
                    else
                    {
                        return this.userFlavorProperties[guid];
                    }
                }
                MsBuildPropertyStore store;
                if (storage == PriraraPersistStorageType.PST_PROJECT_FILE)
                {
                    store = this.configFlavorProperties[config];
                }
                else
                {
                    store = this.userConfigFlavorProperties[config];
                }
                return store[guid];
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// The build action a file gets when its project entry names none: source files compile,
        /// resource files are embedded, anything else is content.
        /// </summary>
        public static BuildAction ProjectItemTypeDefault(string fileName)
        {
            // The extension is lowercased before matching, so "Unit1.PAS" compiles and
            // "Strings.RESX" is embedded. A name with no extension gives "" and falls through to
            // Content.
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".pas":
                    return BuildAction.Compile;
                case ".resx":
                case ".resources":
                    return BuildAction.EmbeddedResource;
                default:
                    return BuildAction.Content;
            }
        }
        /// <summary>
        /// Read only by BuildMsBuildDocuments, and only when the loaded ToolsVersion is empty.
        /// </summary>
        public bool ForceToolsVersion35
        {
            get
            {
                return this.forceToolsVersion35;
            }
            set
            {
                this.forceToolsVersion35 = value;
            }
        }
    }
}
