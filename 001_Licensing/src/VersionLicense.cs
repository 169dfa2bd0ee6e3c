/*
 * A license that is valid for an inclusive range of assembly versions. The minimum and maximum
 * both default to 0.0. The constructor, Validate, LoadFromXml and SaveToXml each throw
 * InvalidOperationException when the maximum is below the minimum. Validate checks the version of
 * the assembly that defines the given type. A range whose bounds are equal is treated as a single
 * allowed version, both in the error message and in GetDetailsDescription.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.CodeDom;

internal class VersionLicense : LicenseBase {
	Version _allowedFrom;
	Version _allowedTo;

	public VersionLicense() : base() {
		_allowedFrom = new Version(0, 0);
		_allowedTo = new Version(0, 0);
	}
	public VersionLicense(Version from, Version to) : base() {
		_allowedFrom = new Version(0, 0);
		_allowedTo = new Version(0, 0);
		// The order is checked only when an upper bound is given; a null upper bound is stored as
		// it is.
		if (to != null && to < from) {
			throw new InvalidOperationException(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒸᓛᓍᓎᓛ"), new object[0]));
		}
		// Both setters call EnsureNotLocked, so construction still goes through the lock check.
		this.SetMaxVersion(to);
		this.SetMinVersion(from);
	}

	public System.Version GetMinVersion() {
		return _allowedFrom;
	}
	public void SetMinVersion(System.Version value) {
		EnsureNotLocked();
		_allowedFrom = value;
	}
	public System.Version GetMaxVersion() {
		return _allowedTo;
	}
	public void SetMaxVersion(System.Version value) {
		EnsureNotLocked();
		_allowedTo = value;
	}

	public override string Description {
		get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.Get("ᒶᒿᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
	}
	public override string Name {
		get { return ResourceStrings.Get("ᒿᓎᓛᓜᓒᓘᓗ"); }
	}

	public override bool Validate(LicenseContext context, Type type, object instance) {
		if (GetMaxVersion() < GetMinVersion()) {
			throw new InvalidOperationException(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒸᓛᓍᓎᓛ"), new object[0]));
		}

		Version assemblyVersion = type.Assembly.GetName().Version;
		if (assemblyVersion >= GetMinVersion() && assemblyVersion <= GetMaxVersion()) {
			return true;
		} else {
			// With equal bounds the message names only the single allowed version; otherwise it
			// names both bounds.
			if (GetMaxVersion().CompareTo(GetMinVersion()) == 0) {
				GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒶᓒᓜᓖᓊᓝᓌᓑ"), new object[] { assemblyVersion, GetMaxVersion() }));
			} else {
				GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒶᓒᓜᓖᓊᓝᓌᓑᒻᓊᓗᓐᓎ"), new object[] { assemblyVersion, GetMinVersion(), GetMaxVersion() }));
			}
			return false;
		}
	}


	public override bool LoadFromXml(XmlNode node) {
		// The type attribute must match this license's name exactly, case included. A false result
		// lets the caller try another license type.
		if (string.Compare(node.Attributes[ResourceStrings.Get("ᓝᓢᓙᓎ")].Value, ResourceStrings.Get("ᒿᓎᓛᓜᓒᓘᓗ"), false, CultureInfo.InvariantCulture) != 0) return false;
		// Both bounds are required. The Version constructor throws on malformed text.
		if (node.Attributes[ResourceStrings.Get("ᓖᓒᓗᓒᓖᓞᓖ")] == null || node.Attributes[ResourceStrings.Get("ᓖᓊᓡᓒᓖᓞᓖ")] == null) return false;
		this.SetMaxVersion(new Version(node.Attributes[ResourceStrings.Get("ᓖᓊᓡᓒᓖᓞᓖ")].Value.Trim()));
		this.SetMinVersion(new Version(node.Attributes[ResourceStrings.Get("ᓖᓒᓗᓒᓖᓞᓖ")].Value.Trim()));
		if (GetMaxVersion() < GetMinVersion()) {
			throw new InvalidOperationException(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒸᓛᓍᓎᓛ"), new object[0]));
		}
		return true;
	}

	public override XmlNode SaveToXml(XmlNode node) {
		if (GetMaxVersion() < GetMinVersion()) {
			throw new InvalidOperationException(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒿᓎᓛᓜᓒᓘᓗᒸᓛᓍᓎᓛ"), new object[0]));
		}

		// Unlike TrialLicense, this builds its own element instead of calling the base SaveToXml,
		// then appends it to node.
		XmlNode child = node.OwnerDocument.CreateElement(ResourceStrings.Get("ᒵᓒᓖᓒᓝ"));
		XmlAttribute xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓝᓢᓙᓎ"));
		xAtt.Value = ResourceStrings.Get("ᒿᓎᓛᓜᓒᓘᓗ");
		child.Attributes.Append(xAtt);
		xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓖᓊᓡᓒᓖᓞᓖ"));
		xAtt.Value = this.GetMaxVersion().ToString();
		child.Attributes.Append(xAtt);
		xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓖᓒᓗᓒᓖᓞᓖ"));
		xAtt.Value = this.GetMinVersion().ToString();
		child.Attributes.Append(xAtt);
		node.AppendChild(child);
		return child;
	}

	public override string GetDetailsDescription() {
		if (GetMaxVersion().CompareTo(GetMinVersion()) == 0) {
			return GetMaxVersion().ToString();
		} else {
			return Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒶᒿᒵᓈᒭᓎᓝᓊᓒᓕᓎᓍᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ"), new object[] { GetMinVersion(), GetMaxVersion() });
		}
	}
}
