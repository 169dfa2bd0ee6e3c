using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

/// <summary>
/// Supplies functionality to work with configuration sections within web.config and standalone
/// xml-based configuration files.
/// </summary>
internal class SettingsHelper {
	/// <summary>
	/// Tri-state cache: -1 means DetectAspNet has not run yet, 0 means no ASP.NET was found, and 1
	/// means it was found. IsAspNetLoaded reads it.
	/// </summary>
	private static int embeddedXmlFile = -1;
	/// <summary>
	/// Tri-state cache for HasHttpContext. It only ever moves from -1 to 1, so once a context has
	/// been seen it stays true even when the current thread has none.
	/// </summary>
	private static int msAspNet = -1;

	[DllImport("kernel32.dll", EntryPoint = "LoadLibraryExW", SetLastError = true)]
	private static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPWStr)] string fileName, IntPtr file, uint flags);

	[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
	private static extern int FreeLibrary(IntPtr module);

	private SettingsHelper() {}

	/// <summary>
	/// Sets embeddedXmlFile to 1 if there is a live HttpContext, or if adonetmgd.dll in the runtime
	/// directory loads and frees. On any other outcome, and on any exception, it stays 0.
	/// </summary>
	internal static void DetectAspNet() {
		lock (typeof(SettingsHelper)) {
			// This is written before the probes, so a concurrent reader sees 0 rather than -1 and
			// does not start a second detection while this one runs.
			embeddedXmlFile = 0;

			try {
				// Touching HttpContext.Current can throw when System.Web cannot be used. The inner
				// catch swallows that so the DLL probe still runs.
				try {
					if (HttpContext.Current != null) {
						embeddedXmlFile = 1;
						return;
					}
				}
				catch { /* nothing */ }

				string fileName = RuntimeEnvironment.GetRuntimeDirectory() + @"\adonetmgd.dll";

				if (File.Exists(fileName)) {
					// The 0x00000002 flag is passed to LoadLibraryExW as given. The handle only
					// proves the file can be loaded and is freed straight away.
					IntPtr dllPtr = LoadLibraryEx(fileName, IntPtr.Zero, 0x00000002);

					if (dllPtr == IntPtr.Zero) {
						dllPtr = LoadLibraryEx(fileName, IntPtr.Zero, 0x00000002);
					}

					// The result counts as found only when the load succeeded and FreeLibrary
					// returned nonzero.
					if (dllPtr != IntPtr.Zero && FreeLibrary(dllPtr) != 0) {
						embeddedXmlFile = 1;
					}
				}
			}
			catch { /* nothing */ }
		}
	}

	public static bool HasHttpContext {
		get {
			// This is unlocked and racy, but harmless: at worst two threads both write 1.
			if (msAspNet == -1 && HttpContext.Current != null) {
				msAspNet = 1;
			}

			return msAspNet == 1;
		}
	}

	public static bool IsAspNetLoaded {
		get {
			// Detection is lazy and runs at most once per successful call, because DetectAspNet
			// never leaves the value at -1.
			if (embeddedXmlFile == -1) {
				DetectAspNet();
			}

			return embeddedXmlFile == 1;
		}
	}

	/// <summary>
	/// All three checks must pass. The last one re-reads HttpContext.Current because HasHttpContext
	/// can stay latched true after the context is gone.
	/// </summary>
	public static bool IsAspNetWebContext {
		get {
			if (!IsAspNetLoaded) {
				return false;
			}

			if (!HasHttpContext) {
				return false;
			}

			return HttpContext.Current != null;
		}
	}

	/// <summary>
	/// Gets the directory of the web.config or the current application.
	/// </summary>
	public static string ApplicationPath {
		get {
			// Under a web context this is the folder of the config file. Otherwise it is the
			// AppDomain base directory, which may differ from the config file's folder.
			return IsAspNetWebContext ? Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) : AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
		}
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static string[] GetAppSettingValues(string key, string assemblyName) {
		// A null or empty assemblyName falls back to the calling assembly's name. That is the
		// caller of this method, so a wrapper overload in this class reports this class's own
		// assembly.
		object ceConfig = ConfigurationSettings.GetConfig(assemblyName == null || assemblyName.Length == 0 ? Assembly.GetCallingAssembly().GetName().Name : assemblyName);
		// The appSettings key is "<section>/<key>". For example, key "Level" with assemblyName
		// "a/b" becomes "a.b/Level".
		string[] standardConfig = ConfigurationSettings.AppSettings.GetValues(BuildSettingKey(key, assemblyName));
		string[] customConfig = null;

		if (ceConfig != null) {
			if (ceConfig is NameValueCollection) {
				// NameValueCollection.GetValues returns null when the key is absent, so
				// customConfig stays null and the standard values win.
				customConfig = ((NameValueCollection)ceConfig).GetValues(key);
			}
			else if (ceConfig is Hashtable && ((Hashtable)ceConfig)[key] != null) {
				// A Hashtable section gives at most one value. A non-string value becomes a null
				// entry through the "as" cast.
				customConfig = new String[] { ((Hashtable)ceConfig)[key] as String };
			}
		}

		// This returns null only when both sources lack the key, which is the signal the Require
		// methods and the defaulting getters rely on.
		if (standardConfig == null) {
			return customConfig;
		}
		else if (customConfig == null) {
			return standardConfig;
		}
		else {
			// Custom-section values come first, then appSettings. For example, custom {"1"} plus
			// standard {"2","3"} gives {"1","2","3"}, and index 0 is the custom value.
			string[] aggregate = new String[customConfig.Length + standardConfig.Length];
			int i = 0;

			foreach (string value in customConfig) {
				aggregate[i++] = value;
			}

			foreach (string value in standardConfig) {
				aggregate[i++] = value;
			}

			return aggregate;
		}
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static string[] GetAppSettingValues(string key) {
		// Because of this extra frame, the name comes from GetCallingAssembly inside the overload,
		// which is this assembly rather than the external caller.
		return GetAppSettingValues(key, (string)null);
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static int[] GetAppSettingInts(string key, string assemblyName) {
		// Same lookup and ordering as GetAppSettingValues, but each value is parsed with
		// XmlConvert.
		object ceConfig = ConfigurationSettings.GetConfig(assemblyName == null || assemblyName.Length == 0 ? Assembly.GetCallingAssembly().GetName().Name : assemblyName);
		string[] standardConfig = ConfigurationSettings.AppSettings.GetValues(BuildSettingKey(key, assemblyName));
		string[] customConfig = null;

		if (ceConfig != null) {
			if (ceConfig is NameValueCollection) {
				customConfig = ((NameValueCollection)ceConfig).GetValues(key);
			}
			else if (ceConfig is Hashtable && ((Hashtable)ceConfig)[key] != null) {
				customConfig = new String[] { ((Hashtable)ceConfig)[key] as String };
			}
		}

		if (standardConfig == null && customConfig == null) {
			return null;
		}

		// The array size is the sum of whichever sources are present. For example, 2 custom and 0
		// standard gives length 2.
		int[] aggregate = new Int32[(customConfig == null ? 0 : customConfig.Length) + (standardConfig == null ? 0 : standardConfig.Length)];

		int i = 0;

		if (customConfig != null) {
			foreach (string value in customConfig) {
				// XmlConvert.ToInt32 is culture-invariant and throws FormatException or
				// OverflowException on bad text. A null entry from the Hashtable cast throws as
				// well.
				aggregate[i++] = XmlConvert.ToInt32(value);
			}
		}

		if (standardConfig != null) {
			foreach (string value in standardConfig) {
				aggregate[i++] = XmlConvert.ToInt32(value);
			}
		}

		return aggregate;
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static int[] GetAppSettingInts(string key) {
		return GetAppSettingInts(key, null);
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static bool[] GetAppSettingBools(string key, string assemblyName) {
		object ceConfig = ConfigurationSettings.GetConfig(assemblyName == null || assemblyName.Length == 0 ? Assembly.GetCallingAssembly().GetName().Name : assemblyName);
		string[] standardConfig = ConfigurationSettings.AppSettings.GetValues(BuildSettingKey(key, assemblyName));
		string[] customConfig = null;

		if (ceConfig != null) {
			if (ceConfig is NameValueCollection) {
				customConfig = ((NameValueCollection)ceConfig).GetValues(key);
			}
			else if (ceConfig is Hashtable && ((Hashtable)ceConfig)[key] != null) {
				customConfig = new String[] { ((Hashtable)ceConfig)[key] as String };
			}
		}

		if (standardConfig == null && customConfig == null) {
			return null;
		}

		bool[] aggregate = new Boolean[(customConfig == null ? 0 : customConfig.Length) + (standardConfig == null ? 0 : standardConfig.Length)];

		int i = 0;

		if (customConfig != null) {
			foreach (string value in customConfig) {
				// XmlConvert.ToBoolean accepts only "true", "false", "1" and "0", with surrounding
				// whitespace trimmed. Anything else throws.
				aggregate[i++] = XmlConvert.ToBoolean(value);
			}
		}

		if (standardConfig != null) {
			foreach (string value in standardConfig) {
				aggregate[i++] = XmlConvert.ToBoolean(value);
			}
		}

		return aggregate;
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static bool[] GetAppSettingBools(string key) {
		return GetAppSettingBools(key, null);
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static decimal[] GetAppSettingDecimals(string key, string assemblyName) {
		object ceConfig = ConfigurationSettings.GetConfig(assemblyName == null || assemblyName.Length == 0 ? Assembly.GetCallingAssembly().GetName().Name : assemblyName);
		string[] standardConfig = ConfigurationSettings.AppSettings.GetValues(BuildSettingKey(key, assemblyName));
		string[] customConfig = null;

		if (ceConfig != null) {
			if (ceConfig is NameValueCollection) {
				customConfig = ((NameValueCollection)ceConfig).GetValues(key);
			}
			else if (ceConfig is Hashtable && ((Hashtable)ceConfig)[key] != null) {
				customConfig = new String[] { ((Hashtable)ceConfig)[key] as String };
			}
		}

		if (standardConfig == null && customConfig == null) {
			return null;
		}

		decimal[] aggregate = new Decimal[(customConfig == null ? 0 : customConfig.Length) + (standardConfig == null ? 0 : standardConfig.Length)];

		int i = 0;

		if (customConfig != null) {
			foreach (string value in customConfig) {
				// XmlConvert.ToDecimal uses invariant formatting, so "1.5" parses the same under
				// any culture and "1,5" throws.
				aggregate[i++] = XmlConvert.ToDecimal(value);
			}
		}

		if (standardConfig != null) {
			foreach (string value in standardConfig) {
				aggregate[i++] = XmlConvert.ToDecimal(value);
			}
		}

		return aggregate;
	}

	/// <summary>
	/// Returns a list of configuration keys as from an AppSettings-like configuration tag
	/// with a given name.
	/// </summary>
	public static decimal[] GetAppSettingDecimals(string key) {
		return GetAppSettingDecimals(key, null);
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static string GetAppSetting(string key, string defaultValue, string assemblyName) {
		// The default is used only when neither source has the key. When it exists in both, the
		// custom-section value wins as element 0.
		string[] value = GetAppSettingValues(key, assemblyName);

		if (value == null) {
			return defaultValue;
		}
		else {
			return value[0];
		}
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static string GetAppSetting(string key, string defaultValue) {
		return GetAppSetting(key, defaultValue, null);
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static int GetAppSettingInt(string key, int defaultValue, string assemblyName) {
		string[] value = GetAppSettingValues(key, assemblyName);

		if (value == null) {
			return defaultValue;
		}
		else {
			// Parse errors propagate rather than falling back to defaultValue.
			return XmlConvert.ToInt32(value[0]);
		}
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static int GetAppSettingInt(string key, int defaultValue) {
		return GetAppSettingInt(key, defaultValue, null);
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static bool GetAppSettingBool(string key, bool defaultValue, string assemblyName) {
		string[] value = GetAppSettingValues(key, assemblyName);

		if (value == null) {
			return defaultValue;
		}
		else {
			return XmlConvert.ToBoolean(value[0]);
		}
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static bool GetAppSettingBool(string key, bool defaultValue) {
		return GetAppSettingBool(key, defaultValue, null);
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static decimal GetAppSettingDecimal(string key, decimal defaultValue, string assemblyName) {
		string[] value = GetAppSettingValues(key, assemblyName);

		if (value == null) {
			return defaultValue;
		}
		else {
			return XmlConvert.ToDecimal(value[0]);
		}
	}

	/// <summary>
	/// Returns a key from an AppSettings-like configuration tag with a given name.
	/// </summary>
	public static decimal GetAppSettingDecimal(string key, decimal defaultValue) {
		return GetAppSettingDecimal(key, defaultValue, null);
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static string[] RequireAppSettingValues(string key, string assemblyName) {
		string[] values = GetAppSettingValues(key, assemblyName);

		if (values == null) {
			// When assemblyName is null the message shows an empty section part, for example "Key
			// does not exist at path /Key".
			throw new ApplicationException(string.Format("{0} does not exist at path {1}/{0}", key, assemblyName));
		}

		return values;
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static string[] RequireAppSettingValues(string key) {
		return RequireAppSettingValues(key, null);
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static int[] RequireAppSettingInts(string key, string assemblyName) {
		int[] values = GetAppSettingInts(key, assemblyName);

		if (values == null) {
			throw new ApplicationException(string.Format("{0} does not exist at path {1}/{0}", key, assemblyName));
		}

		return values;
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static int[] RequireAppSettingInts(string key) {
		return RequireAppSettingInts(key, null);
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static bool[] RequireAppSettingBools(string key, string assemblyName) {
		bool[] values = GetAppSettingBools(key, assemblyName);

		if (values == null) {
			throw new ApplicationException(string.Format("{0} does not exist at path {1}/{0}", key, assemblyName));
		}

		return values;
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static bool[] RequireAppSettingBools(string key) {
		return RequireAppSettingBools(key, null);
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static decimal[] RequireAppSettingDecimals(string key, string assemblyName) {
		decimal[] values = GetAppSettingDecimals(key, assemblyName);

		if (values == null) {
			throw new ApplicationException(string.Format("{0} does not exist at path {1}/{0}", key, assemblyName));
		}

		return values;
	}

	/// <summary>
	/// Returns a list of configuration keys; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static decimal[] RequireAppSettingDecimals(string key) {
		return RequireAppSettingDecimals(key, null);
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static string RequireAppSetting(string key, string assemblyName) {
		string[] values = RequireAppSettingValues(key, assemblyName);

		// RequireAppSettingValues never returns null, so index 0 exists unless a source returned
		// an empty array.
		return values[0];
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static string RequireAppSetting(string key) {
		return RequireAppSetting(key, null);
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static int RequireAppSettingInt(string key, string assemblyName) {
		int[] values = RequireAppSettingInts(key, assemblyName);

		return values[0];
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static int RequireAppSettingInt(string key) {
		return RequireAppSettingInt(key, null);
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static bool RequireAppSettingBool(string key, string assemblyName) {
		bool[] values = RequireAppSettingBools(key, assemblyName);

		return values[0];
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static bool RequireAppSettingBool(string key) {
		return RequireAppSettingBool(key, null);
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	/// <param name="assemblyName">configuration section to look in.</param>
	public static decimal RequireAppSettingDecimal(string key, string assemblyName) {
		decimal[] values = RequireAppSettingDecimals(key, assemblyName);

		return values[0];
	}

	/// <summary>
	/// Returns a configuration key; throws when the key is not configured.
	/// </summary>
	/// <param name="key">key to look for in an AppSettings-like key/value pair.</param>
	public static decimal RequireAppSettingDecimal(string key) {
		return RequireAppSettingDecimal(key, null);
	}

	/// <summary>
	/// A '/' in assemblyName becomes '.', so keys keep a single separator. Callers parse
	/// "&lt;section&gt;/&lt;key&gt;" on that assumption.
	/// </summary>
	public static string BuildSettingKey(string key, string assemblyName) {
		if (assemblyName == null || assemblyName.Length == 0) {
			// GetCallingAssembly here names whichever method called BuildSettingKey, which
			// includes this class's own methods.
			return string.Format(@"{0}/{1}", Assembly.GetCallingAssembly().GetName().Name, key);
		}
		else {
			return string.Format(@"{0}/{1}", assemblyName.Replace('/', '.'), key);
		}
	}
}

/// <summary>
/// This edits a config XML file directly instead of going through ConfigurationSettings. Every
/// change re-reads the file and saves it at once, so changes are not cached in memory.
/// </summary>
internal class XmlAppSettingsStore {
	private string sectionName;
	private Type handlerType = typeof(NameValueSectionHandler);
	private bool xmlConfig;
	private string ceConfig;

	public XmlAppSettingsStore(string sectionName) {
		this.sectionName = sectionName;
	}

	public string SectionName {
		get {
			return sectionName;
		}
	}

	protected Type SectionHandlerType {
		get {
			return handlerType;
		}
		set {
			handlerType = value;
		}
	}

	/// <summary>
	/// When true, keys are stored in the top-level appSettings as "&lt;section&gt;/&lt;key&gt;"
	/// instead of inside their own section element.
	/// </summary>
	public bool PrefixKeys {
		get {
			return xmlConfig;
		}
		set {
			xmlConfig = value; 
		}
	}

	/// <summary>
	/// A null or empty path means the AppDomain's own configuration file.
	/// </summary>
	public string ConfigFilePath {
		get {
			return ceConfig;
		}
		set {
			ceConfig = value;
		}
	}

	public virtual string[] GetValues(string key) {
		if (PrefixKeys) {
			key = SettingsHelper.BuildSettingKey(key, SectionName);
		}

		XmlNode keys = LoadConfigNode();
		ArrayList values = new ArrayList();

		// The key is inserted into the XPath unescaped, so a key holding a double quote breaks the
		// query.
		foreach (XmlNode node in keys.SelectNodes(string.Format(CultureInfo.InvariantCulture, @".//add[@key=""{0}""]", key))) {
			if (node.Attributes[@"value"] != null) {
				values.Add(node.Attributes[@"value"].InnerText);
			}
		}

		// This returns an empty array, never null, when nothing matches. That differs from
		// SettingsHelper, which returns null.
		return (values.ToArray(typeof(string)) as string[]);
	}

	public virtual string GetValue(string key) {
		string[] values = GetValues(key);

		return values != null && values.Length > 0 ? values[0] : null;
	}

	/// <summary>
	/// Removal and addition each load and save the file separately, so a failure between them
	/// leaves the key removed.
	/// </summary>
	public virtual void SetValues(string key, string[] value) {
		RemoveValue(key);
		AddValues(key, value);
	}

	public virtual void SetValue(string key, string value) {
		string keyName;
		XmlNode keys;
		XmlNode setting;
		XmlAttribute valueAttribute = null;

		// A null value means delete: every entry for the key is removed.
		if (value == null) {
			RemoveValue(key);

			return;
		}

		keyName = PrefixKeys ? SettingsHelper.BuildSettingKey(key, SectionName) : key;
		keys = LoadConfigNode();
		// Only the first matching add element is updated. Any duplicates for the same key are left
		// as they are.
		setting = keys.SelectSingleNode(string.Format(@".//add[@key=""{0}""]", keyName));

		if (setting == null) {
			setting = keys.OwnerDocument.CreateElement(@"add");
			valueAttribute = keys.OwnerDocument.CreateAttribute(@"key");
			valueAttribute.Value = keyName;
			setting.Attributes.Append(valueAttribute);
			keys.AppendChild(setting);
		}

		valueAttribute = setting.Attributes[@"value"];

		if (valueAttribute == null) {
			valueAttribute = keys.OwnerDocument.CreateAttribute(@"value");
			setting.Attributes.Append(valueAttribute);
		}

		valueAttribute.Value = value;

		keys.OwnerDocument.Save(ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
	}

	/// <summary>
	/// This always appends a new entry, even if the key already exists. That is how multi-valued
	/// keys are built.
	/// </summary>
	public virtual void AddValue(string key, string value) {
		string keyName;
		XmlNode keys;
		XmlNode setting;
		XmlAttribute valueAttribute = null;

		if (value == null) {
			return;
		}

		keyName = PrefixKeys ? SettingsHelper.BuildSettingKey(key, SectionName) : key;
		keys = LoadConfigNode();
		setting = keys.OwnerDocument.CreateElement(@"add");

		valueAttribute = keys.OwnerDocument.CreateAttribute(@"key");
		valueAttribute.Value = keyName;
		setting.Attributes.Append(valueAttribute);

		keys.AppendChild(setting);

		valueAttribute = keys.OwnerDocument.CreateAttribute(@"value");
		valueAttribute.Value = value;
		setting.Attributes.Append(valueAttribute);

		keys.OwnerDocument.Save(ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
	}

	public virtual void AddValues(string key, string[] value) {
		if (value == null) {
			return;
		}

		foreach (string item in value) {
			AddValue(key, item);
		}
	}

	public virtual void RemoveValue(string key) {
		string keyName = PrefixKeys ? SettingsHelper.BuildSettingKey(key, SectionName) : key;
		XmlNode keys = LoadConfigNode();

		// Only direct children are removed, but the search finds descendants too. A nested match
		// would make RemoveChild throw.
		XmlNodeList nodes = keys.SelectNodes(string.Format(@".//add[@key=""{0}""]", keyName));

		for (int i = nodes.Count - 1; i >= 0; i--) {
			keys.RemoveChild(nodes[i]);
		}

		keys.OwnerDocument.Save(ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
	}

	/// <summary>
	/// This inserts a single remove element as the first child, so it clears an inherited value
	/// before any add. If one already exists it does nothing.
	/// </summary>
	public virtual void AddRemoveKey(string key) {
		string keyName = PrefixKeys ? SettingsHelper.BuildSettingKey(key, SectionName) : key;
		XmlNode keys = LoadConfigNode();
		XmlNode remove = keys.SelectSingleNode(string.Format(@"remove[@key=""{0}""]", keyName));
		XmlAttribute keyNode = null;

		if (remove != null) {
			return;
		}

		remove = keys.OwnerDocument.CreateElement(@"remove");
		keyNode = keys.OwnerDocument.CreateAttribute(@"key");
		keyNode.Value = keyName;
		remove.Attributes.Append(keyNode);

		keys.InsertBefore(remove, keys.FirstChild);
		keys.OwnerDocument.Save(ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath);
	}

	/// <summary>
	/// A missing file gives an empty document. CreateConfigSection then builds the skeleton, and
	/// the next write creates the file.
	/// </summary>
	protected XmlNode LoadConfigNode() {
		XmlDocument configuration = new XmlDocument();
		// The order matters: the declaration must exist before GetSectionNode walks the path,
		// because GetSectionNode assumes a configuration root.
		string path = ConfigFilePath == null || ConfigFilePath.Length == 0 ? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile : ConfigFilePath;

		if (File.Exists(path)) {
			configuration.Load(path);
		}

		CreateConfigSection(configuration);

		return GetSectionNode(configuration);
	}

	protected XmlNode GetSectionNode(XmlDocument configuration) {
		XmlNode setting = null;
		XmlNode node = null;
		string[] paths = SectionName.Split('/');

		node = configuration.SelectSingleNode(@"configuration");

		// This mirrors CreateConfigSection. In prefix mode, appSettings must be the first child of
		// configuration.
		if (PrefixKeys) {
			setting = node.SelectSingleNode(@"appSettings");

			if (setting == null) {
				setting = configuration.CreateElement(@"appSettings");
				node.InsertBefore(setting, node.FirstChild);
			}

			return setting;
		}

		// For example, "a/b" resolves to configuration/a/b, and any missing levels are created and
		// appended.
		foreach (string path in paths) {
			setting = node.SelectSingleNode(path);

			if (setting == null) {
				setting = configuration.CreateElement(path);
				node.AppendChild(setting);
			}

			node = setting;
		}

		return node;
	}

	/// <summary>
	/// This declares the section so the runtime config system accepts the custom element. A section
	/// name with slashes becomes nested sectionGroup elements.
	/// </summary>
	protected virtual void CreateConfigSection(XmlDocument configuration) {
		XmlNode configurationNode = null;
		XmlNode configSection = null;
		XmlNode node = null;
		XmlAttribute configSectionName = null;
		string path = SectionName;

		configurationNode = configuration.SelectSingleNode(@"configuration");

		if (configurationNode == null) {
			configurationNode = configuration.CreateElement(@"configuration");
			configuration.AppendChild(configurationNode);
		}

		if (PrefixKeys) {
			configSection = configurationNode.SelectSingleNode(@"appSettings");

			if (configSection == null) {
				configSection = configuration.CreateElement(@"appSettings");
				configurationNode.InsertBefore(configSection, configurationNode.FirstChild);
			}

			return;
		}

		configSection = configurationNode.SelectSingleNode(@"configSections");

		if (configSection == null) {
			configSection = configuration.CreateElement(@"configSections");
			// configSections is inserted first because the runtime config system expects it to be
			// the first child of configuration.
			configurationNode.InsertBefore(configSection, configurationNode.FirstChild);
		}

		if (SectionName.IndexOf('/') > -1) {
			string[] paths = SectionName.Split('/');

			for (int i = 0; i < paths.Length - 1; i++) {
				string currentPath = paths[i];
				node = configSection.SelectSingleNode(string.Format(@"sectionGroup[@name=""{0}""]", currentPath));

				if (node == null) {
					node = configuration.CreateElement(@"sectionGroup");
					configSectionName = configuration.CreateAttribute(@"name");
					configSectionName.Value = currentPath;
					node.Attributes.Append(configSectionName);
					configSection.AppendChild(node);
				}

				configSection = node;
			}

			// For example, "a/b/c" creates sectionGroup a, then sectionGroup b, then section c.
			path = paths[paths.Length - 1];
		}

		node = configSection.SelectSingleNode(string.Format(@"section[@name=""{0}""]", path));

		if (node == null) {
			node = configuration.CreateElement(@"section");

			configSectionName = configuration.CreateAttribute(@"name");
			configSectionName.Value = path;
			node.Attributes.Append(configSectionName);

			configSectionName = configuration.CreateAttribute(@"type");
			Type assemblyType = SectionHandlerType;
			// The handler is written as an assembly-qualified name so the runtime can load it from
			// any probing location.
			configSectionName.Value = string.Format(@"{0}, {1}", assemblyType.FullName, assemblyType.Assembly.FullName);
			node.Attributes.Append(configSectionName);

			configSection.AppendChild(node);
		}
	}
}
