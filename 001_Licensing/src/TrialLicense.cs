/*
 * A license that stays valid until an expiry instant and, once expired, may show a notice before
 * it refuses. Validate and Peek both compare the current UTC time with the stored expiry. Validate
 * may show one of two dialogs, records an error and returns false, while Peek only classifies the
 * outcome. LoadFromXml and SaveToXml round-trip the key, the expiry and two display flags, and the
 * flags are written only when they differ from their default of true.
 */
using System;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using Elrora.Licensing;

[Serializable]
internal class TrialLicense : LicenseBase {
	string _url;
	DateTime _expiration;
	bool _usePopupAd = true;
	bool _displayWarning = true;


	public TrialLicense() : base() {
		// The default expiry is midnight of today plus 30 days, so a license created at any time
		// on day D expires at the start of day D+30.
		_expiration = DateTime.Today.AddDays(30);
	}
	public TrialLicense(string url, DateTime expiration) : base() {
		_expiration = DateTime.Today.AddDays(30);
		_url = url;
		_expiration = expiration;
	}

	public string GetLicenseKey() {
		return _url;
	}
	/// <summary>
	/// The key and expiry setters call EnsureNotLocked first, but the two display-flag setters do
	/// not.
	/// </summary>
	public void SetLicenseKey(string value) {
		EnsureNotLocked();
		_url = value;
	}
	public DateTime GetExpiryDate() {
		return _expiration;
	}
	public void SetExpiryDate(DateTime value) {
		EnsureNotLocked();
		_expiration = value;
	}
	public bool GetShowNotice() {
		return _usePopupAd;
	}
	public void SetShowNotice(bool value) {
		_usePopupAd = value;
	}
	public bool GetRequiresActivation() {
		return _displayWarning;
	}
	public void SetRequiresActivation(bool value) {
		_displayWarning = value;
	}

	public override string Description {
		get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.Get("ᒶᒫᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
	}
	public override string Name {
		get { return ResourceStrings.Get("ᒫᓎᓝᓊ"); }
	}
	public override bool IsTimeSensitive {
		get { return true; }
	}

	public override bool Validate(LicenseContext context, Type type, object instance) {
		// The comparison is strict, so at the exact expiry instant the license already counts as
		// expired.
		if (DateTime.UtcNow < _expiration) {
			// Not expired yet
			return true;
		}

		// No dialog appears on the activation server or when _displayWarning is false. Otherwise
		// _usePopupAd chooses the ExpiryNoticeForm over a HelpDialog that shows the formatted
		// message and _url.
		if (!AppResources.IsActivationServer() && _displayWarning) {
			if (_usePopupAd) {
				using (ExpiryNoticeForm ad = new ExpiryNoticeForm()) {
					ad.ShowDialog();
				}
			} else {
				using (HelpDialog ad = new HelpDialog(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒫᓎᓝᓊᒮᓡᓙᓒᓛᓎᓍ"), new object[] { _url }), _url)) {
					ad.ShowDialog();
				}
			}
		}
		// The error is recorded and false is returned whether or not a dialog was shown.
		GetLicense().AddError(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒫᓎᓝᓊᒮᓡᓙᓒᓛᓎᓍ"), new object[] { _url }));
		
		return false;
	}
	public override PeekResult Peek(LicenseContext context, Type type, object instance) {
		if (DateTime.UtcNow < _expiration) return PeekResult.Valid;
		// After expiry the result depends only on _displayWarning, and nothing is shown.
		return _displayWarning ? PeekResult.NeedsUser : PeekResult.Invalid;
	}


	public override bool LoadFromXml(XmlNode node) {
		if (!base.LoadFromXml(node, ResourceStrings.Get("ᒫᓎᓝᓊ"))) return false;
		// The key attribute is required. The expiry and both flags are optional, and each keeps
		// its current value when its attribute is absent.
		if (node.Attributes[ResourceStrings.Get("ᓞᓙᓍᓊᓝᓎᒾᓛᓕ")] == null) return false;
		_url = node.Attributes[ResourceStrings.Get("ᓞᓙᓍᓊᓝᓎᒾᓛᓕ")].Value.Trim();
		if (node.Attributes[ResourceStrings.Get("ᓎᓡᓙᓒᓛᓎᓜ")] != null) _expiration = XmlConvert.ToDateTime(node.Attributes[ResourceStrings.Get("ᓎᓡᓙᓒᓛᓎᓜ")].Value);
		if (node.Attributes[ResourceStrings.Get("ᓋᓛᓘᓠᓜᓎᒾᓙᓍᓊᓝᓎ")] != null) _usePopupAd = XmlConvert.ToBoolean(node.Attributes[ResourceStrings.Get("ᓋᓛᓘᓠᓜᓎᒾᓙᓍᓊᓝᓎ")].Value);
		if (node.Attributes[ResourceStrings.Get("ᓞᓜᓎᒰᓞᓒ")] != null) _displayWarning = XmlConvert.ToBoolean(node.Attributes[ResourceStrings.Get("ᓞᓜᓎᒰᓞᓒ")].Value);

		return true;
	}

	public override XmlNode SaveToXml(XmlNode node) {
		XmlNode child = base.SaveToXml(node, ResourceStrings.Get("ᒫᓎᓝᓊ"));
		XmlAttribute xAtt = null;

		xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓞᓙᓍᓊᓝᓎᒾᓛᓕ"));
		xAtt.Value = (_url == null ? null : _url.ToString());
		child.Attributes.Append(xAtt);

		xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓎᓡᓙᓒᓛᓎᓜ"));
		xAtt.Value = _expiration.ToString(ResourceStrings.Get("ᓜ"), CultureInfo.InvariantCulture);
		child.Attributes.Append(xAtt);

		// A flag is saved only when it is false. A true flag is left out, and LoadFromXml then
		// keeps its default of true.
		if (!_usePopupAd) {
			xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓋᓛᓘᓠᓜᓎᒾᓙᓍᓊᓝᓎ"));
			xAtt.Value = XmlConvert.ToString(_usePopupAd);
			child.Attributes.Append(xAtt);
		}
		if (!_displayWarning) {
			xAtt = node.OwnerDocument.CreateAttribute(ResourceStrings.Get("ᓞᓜᓎᒰᓞᓒ"));
			xAtt.Value = XmlConvert.ToString(_displayWarning);
			child.Attributes.Append(xAtt);
		}

		return child;
	}


	public override string GetDetailsDescription() {
		return Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒶᒫᒵᓈᒭᓎᓝᓊᓒᓕᓎᓍᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ"), new object[] { _expiration, _url });
	}
}
