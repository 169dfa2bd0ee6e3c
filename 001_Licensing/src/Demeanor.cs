/*
 * Looks up localized strings in assemblies' embedded resources and rewrites Windows Forms texts
 * that start with a marker prefix, and counts per-type license uses across license contexts.
 * Localizer instances are shared per assembly full name through a static table, and each caches
 * one ResourceManager per assembly it reads. Callers get a Localizer, then call TranslateControl,
 * GetString or FormatString; these all go through GetString. With virtual_locale set, assemblies
 * found on the call stack are tried before the target assembly. LicenseUsageLimiter keeps per-type
 * counts that grow only when the license context changes.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


[ComVisible(false)]sealed partial class Localizer {
	/// <summary>
	/// The assembly is loaded lazily from this name by TargetAssembly unless GetLocalizer(Assembly)
	/// has already supplied it.
	/// </summary>
	public Localizer(string name){
		assemblyName = name;
	}
	public string AssemblyName {
		get {
			return assemblyName;
		}
	}
	Assembly TargetAssembly {
		get {
			if (loadedAssembly == null) {
				loadedAssembly = Assembly.Load(AssemblyName);
			}
			return loadedAssembly;
		}
	}
	/// <summary>
	/// StackTrace(1) skips this method's own frame, so frame 0 is the immediate caller and the
	/// localizer targets the caller's assembly.
	/// </summary>
	public static Localizer GetLocalizer() {
		System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(1, false);
		return GetLocalizer(st.GetFrame(0).GetMethod().DeclaringType.Assembly);
	}
	/// <summary>
	/// Skipping two frames targets the assembly of whoever called the caller.
	/// </summary>
	public static Localizer GetCallerLocalizer() {
		System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(2, false);
		return GetLocalizer(st.GetFrame(0).GetMethod().DeclaringType.Assembly);
	}
	/// <summary>
	/// Double-checked locking on the type object means concurrent first calls for one name still
	/// share a single instance; later calls read the table without locking.
	/// </summary>
	public static Localizer GetLocalizer(string name) {
		Localizer dm = null;
		if (localizers[name] == null) {
			lock(typeof(Localizer)) {
				if (localizers[name] == null) {
					dm = new Localizer(name);
					localizers[name] = dm;
				}
			}
		}
		if (dm == null)
			dm = localizers[name] as Localizer;
		return dm;
	}
	/// <summary>
	/// Seeding loadedAssembly lets TargetAssembly skip Assembly.Load for an assembly the caller
	/// already holds.
	/// </summary>
	public static Localizer GetLocalizer(Assembly asm) {
		Localizer dm = GetLocalizer(asm.FullName);
		if (dm.loadedAssembly == null)
			dm.loadedAssembly = asm;
		return dm;
	}
	public void TranslateMenu(Menu menu, bool virtual_locale, CultureInfo cultureInfo) {
		if (menu == null)
			throw new ArgumentNullException(ResourceStrings.a("ᓖᓎᓗᓞ"));
		TranslateMenuItems(menu.MenuItems, virtual_locale, cultureInfo);
	}

	/// <summary>
	/// Walks nested submenus recursively; only texts starting with the marker have their first
	/// character stripped and are looked up.
	/// </summary>
	private void TranslateMenuItems(Menu.MenuItemCollection items, bool virtual_locale, CultureInfo cultureInfo) {
		foreach (MenuItem menuItem in items){
			if (menuItem.Text != null && menuItem.Text.StartsWith(ResourceStrings.a("ᒌ")))
				menuItem.Text = GetString(menuItem.Text.Substring(1), virtual_locale, false, cultureInfo);

			if (menuItem.IsParent)
				TranslateMenuItems(menuItem.MenuItems, virtual_locale, cultureInfo);
		}
	}
	public void TranslateControl(Control control, bool virtual_locale, CultureInfo cultureInfo) {
		if (control == null)
			throw new ArgumentNullException(ResourceStrings.a("ᓌᓘᓗᓝᓛᓘᓕ"));

		if (cultureInfo == null)
			cultureInfo = CultureInfo.CurrentUICulture;

		// GetString returns the bare key on a miss, so when the text comes back unchanged the
		// marker is put back and the control stays marked for a later pass.
		if (control.Text != null && control.Text.StartsWith(ResourceStrings.a("ᒌ"))) {
			string keyName = control.Text.Substring(1);
			control.Text = GetString(keyName, virtual_locale, false, cultureInfo);
			if (control.Text == keyName)
				control.Text = ResourceStrings.a("ᒌ") + keyName;
		}

		if (control.HasChildren){
			foreach (Control child in control.Controls)
				TranslateControl(child, virtual_locale, cultureInfo);
		}
		if (control.ContextMenu != null)
			TranslateMenu(control.ContextMenu, virtual_locale, cultureInfo);

		if (control is Form){
			Form form = control as Form;
			if (form.Menu != null)
				TranslateMenu(form.Menu, virtual_locale, cultureInfo);
		}
		// Columns, buttons and panels are not Controls, so their string properties are translated
		// by reflection through TranslateObject.
		if (control is ListView){
			foreach (ColumnHeader ch in ((ListView)control).Columns)
				TranslateObject(ch, virtual_locale, cultureInfo);
		}
		else if (control is ToolBar){
			foreach (ToolBarButton button in ((ToolBar)control).Buttons)
				TranslateObject(button, virtual_locale, cultureInfo);
		}
		else if (control is StatusBar){
			foreach (StatusBarPanel panel in ((StatusBar)control).Panels)
				TranslateObject(panel, virtual_locale, cultureInfo);
		}
	}
	/// <summary>
	/// The assembly's LocalizationAttribute decides whether stack assemblies are searched; without
	/// the attribute only the target assembly is used.
	/// </summary>
	public void TranslateControl(Control control){
		LocalizationAttribute attribute = Attribute.GetCustomAttribute(this.TargetAssembly, typeof(LocalizationAttribute), true) as LocalizationAttribute;
		bool allowProxy = false;
		if (attribute != null) {
			allowProxy = attribute.allowProxy;
		}
		TranslateControl(control, allowProxy, null);
	}

	public void TranslateObject(object component, bool virtual_locale, CultureInfo cultureInfo) {
		Stack dejaVu = new Stack();
		TranslateObject(component, virtual_locale, cultureInfo, dejaVu);
	}

	/// <summary>
	/// dejaVu holds the components on the current recursion path, so a collection that contains an
	/// ancestor is not re-entered and cycles end. Only properties marked localizable are visited:
	/// writable marked strings are replaced, and ICollection properties are walked element by
	/// element.
	/// </summary>
	private void TranslateObject(object component, bool virtual_locale, CultureInfo cultureInfo, Stack dejaVu) {
		foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(component)) {
			if (prop.IsLocalizable) {
				if (prop.PropertyType == typeof(string) && prop.IsReadOnly == false) {
					string text = prop.GetValue(component) as string;
					if (text != null && text.StartsWith(ResourceStrings.a("ᒌ"))) {
						prop.SetValue(component, GetString(text.Substring(1), virtual_locale, false, cultureInfo));
					}
				}
				else if (typeof(ICollection).IsAssignableFrom(prop.PropertyType)) {
					dejaVu.Push(component);
					ICollection collection = prop.GetValue(component) as ICollection;
					if (collection != null) {
						foreach (object child in collection) {
							if (!dejaVu.Contains(child))
								TranslateObject(child, virtual_locale, cultureInfo, dejaVu);
						}
					}
					dejaVu.Pop();
				}
			}
		}
	}
	public string GetString(string key, bool virtual_locale, bool throwException, CultureInfo cultureInfo) {
		string result = null;

		if (cultureInfo == null)
			cultureInfo = Thread.CurrentThread.CurrentUICulture;

		// The search starts at the caller's frame, tries each assembly once by simple name, and
		// skips the target assembly and any assembly whose full name begins with either excluded
		// prefix. The first hit is returned and its assembly is recorded under "target name +
		// separator + culture name".
		if (virtual_locale && result == null) {
			StackTrace trace = new StackTrace(1, false);
			ArrayList done = new ArrayList(trace.FrameCount);
			for (int f = 0; f < trace.FrameCount; f++) {
				try {
					StackFrame frame = trace.GetFrame(f);
					if (frame == null) continue;

					MethodBase mi = frame.GetMethod();
					if (mi == null) continue;
					if (mi.DeclaringType == null) continue;

					Assembly assembly = mi.DeclaringType.Assembly;
					if (assembly != this.TargetAssembly && !done.Contains(assembly.GetName().Name) && !assembly.FullName.StartsWith(ResourceStrings.a("ᒼᓢᓜᓝᓎᓖ")) && !assembly.FullName.StartsWith(ResourceStrings.a("ᓖᓜᓌᓘᓛᓕᓒᓋ"))) {
						done.Add(assembly.GetName().Name);
						result = GetStringFromAssembly(key, assembly, cultureInfo);
						if (result != null){
							resourceLocatorCache[this.TargetAssembly.FullName + ResourceStrings.a("ᒗ") + cultureInfo.Name] = assembly.FullName;
							return result;
						}
					}
				} catch (MissingManifestResourceException) {
				}
			}
		}
		// Falls back to the target assembly; a missing resource set there leaves result null.
		if (result == null) {
			try {
				result = GetStringFromAssembly(key, this.TargetAssembly, cultureInfo);
				resourceLocatorCache[this.TargetAssembly.FullName + ResourceStrings.a("ᒗ") + cultureInfo.Name] = this.TargetAssembly.FullName;
			} catch (MissingManifestResourceException) {
			}
		}
		

		if (result != null)
			return result;

		if (throwException){
			// This message key is itself looked up with throwing on, so when that key is missing a
			// fixed message is built instead, to avoid endless recursion.
			if (key != ResourceStrings.a("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒻᓎᓜᓘᓞᓛᓌᓎ"))
				throw new MissingManifestResourceException(this.FormatString(ResourceStrings.a("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒻᓎᓜᓘᓞᓛᓌᓎ"), true, false, cultureInfo, key));
			else
				throw new MissingManifestResourceException(ResourceStrings.a("ᒶᓒᓜᓜᓒᓗᓐᒉᓛᓎᓜᓘᓞᓛᓌᓎᒉ") + key);
		}
		return key;
	}

	/// <summary>
	/// Dynamic assemblies are never searched. Resource names, for example: with no attribute,
	/// assembly "Plugin" and target "App" give "Plugin" + fixed middle + "App". A non-null
	/// resourceName is used as given; otherwise baseName + separator + target name.
	/// </summary>
	private string GetStringFromAssembly(string key, Assembly asm, CultureInfo cultureInfo) {
		if (asm is AssemblyBuilder)
			return null;

		ResourceManager rm = resourceManagers[asm.FullName] as ResourceManager;
		if (rm == null) {
			LocalizationAttribute attribute = Attribute.GetCustomAttribute(asm, typeof(LocalizationAttribute), true) as LocalizationAttribute;
			string resName = null;
			if (attribute == null || (attribute.resourceName == null || attribute.resourceName.Length == 0) && (attribute.baseName == null || attribute.baseName.Length == 0)) {
				resName = asm.GetName().Name + ResourceStrings.a("ᒗᒻᓎᓜᓘᓞᓛᓌᓎᓜᒗ") + this.TargetAssembly.GetName().Name;
			} else {
				if (attribute.resourceName != null) {
					resName = attribute.resourceName;
				} else {
					resName = attribute.baseName + ResourceStrings.a("ᒗ") + this.TargetAssembly.GetName().Name;
				}
			}

			rm = new ResourceManager(resName, asm);
			// Keys match regardless of case.
			rm.IgnoreCase = true;

			resourceManagers[asm.FullName] = rm;
		}
		if (cultureInfo == null)
			cultureInfo = CultureInfo.CurrentUICulture;

		string result = rm.GetString(key, cultureInfo);

		if (result == null) return null;

		return result;
	}

	public string GetString(string key, bool virtual_locale, bool throwException) {
		return GetString(key, virtual_locale, throwException, null);
	}

	public string GetString(string key, bool throw_exception) {
		return GetString(key, false, throw_exception, null);
	}

	public string GetStringUsingAttribute(string key) {
		LocalizationAttribute attribute = Attribute.GetCustomAttribute(this.TargetAssembly, typeof(LocalizationAttribute), true) as LocalizationAttribute;
		bool allowProxy = false;
		if (attribute != null) {
			allowProxy = attribute.allowProxy;
		}
		return GetString(key, allowProxy, false, null);
	}

	/// <summary>
	/// GetString returns the key on a miss unless it throws, so a missing entry makes the key
	/// itself the format string.
	/// </summary>
	public string FormatString(bool virtual_locale, bool throw_exception, CultureInfo cultureInfo, string key, params object[] args) {
		string tmp = GetString(key, virtual_locale, throw_exception, cultureInfo);
		if (tmp != null){
			return string.Format(cultureInfo == null ? CultureInfo.CurrentUICulture : cultureInfo, tmp, args);
		}
		return key;
	}

	public string FormatString(bool virtual_locale, bool throw_exception, string key, params object[] args) {
		return FormatString(virtual_locale, throw_exception, null, key, args);
	}

	public string FormatString(bool virtual_locale, string key, params object[] args) {
		return FormatString(virtual_locale, false, null, key, args);
	}
	public string FormatString(string key, params object[] args) {
		LocalizationAttribute attribute = Attribute.GetCustomAttribute(this.TargetAssembly, typeof(LocalizationAttribute), true) as LocalizationAttribute;
		bool allowProxy = false;
		if (attribute != null) {
			allowProxy = attribute.allowProxy;
		}
		return FormatString(allowProxy, false, null, key, args);
	}
	string assemblyName;
	Assembly loadedAssembly;

	Hashtable resourceManagers = new Hashtable();

	static Hashtable localizers = new Hashtable();
	static Hashtable resourceLocatorCache = new Hashtable();
}

/// <summary>
/// Usage counts and the last context hash are kept per type full name in one instance's tables.
/// </summary>
class LicenseUsageLimiter {
    public LicenseUsageLimiter() {
    }


	/// <summary>
	/// The count grows only on first use or when the context's hash differs from the stored one;
	/// repeat calls with the same context return the same answer. With count 2: context A gives 1
	/// (false), A again stays 1, B gives 2 (false), C gives 3 (true).
	/// </summary>
	public bool ExceedsUsageLimit(LicenseContext context, Type type, int count) {
		int contextHash = context.GetHashCode();
		object valCon = contextHashes[type.FullName];
		object val = usageCounts[type.FullName];

		if (val == null || valCon == null || (int)valCon != contextHash) {
			if (val == null)
				val = 1;
			else 
				val = (int)val + 1;

			contextHashes[type.FullName] = contextHash;
			usageCounts[type.FullName] = val;
		}
		if ((int)val > count)
			return true;

		return false;
	}

	/// <summary>
	/// Clearing the hash forces the next ExceedsUsageLimit call to count, so the count restarts at
	/// 1.
	/// </summary>
	public void ResetUsage(LicenseContext context, Type type) {
		contextHashes[type.FullName] = null;
		usageCounts[type.FullName] = 0;
	}

	Hashtable usageCounts = new Hashtable();
	Hashtable contextHashes = new Hashtable();
}
