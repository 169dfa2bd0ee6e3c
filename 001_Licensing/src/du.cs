/*
 * A SOAP web service that activates a license file. It verifies the signed license against a
 * nonce, writes the caller's configuration into each web activation license that has no key, signs
 * the result again and returns the new license file. The culture from an optional SOAP header sets
 * the thread's UI culture for messages, but the license file is found using a separate culture
 * override. NativeErrorMessages turns the last native error code into its system message.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using Elrora.Licensing;

[WebService(
	 Name="ELRORA|Licensing Activation Server", 
	 Description="Licensing activation service for the ELRORA|Licensing package.", 
	 Namespace="http://www.licensing-vendor.example/licensing/activation"), 
ToolboxItem(false)]
internal class ActivationService2 : System.Web.Services.WebService {

	string _defaultCultureName;
	public LicenseCultureSoapHeader cultureHeader;


	protected string GetCultureOverride() {
		// Falls back to the AppResources default culture name until an override is set.
		return _defaultCultureName == null ? AppResources.GetDefaultCultureName() : _defaultCultureName;
	}
	protected void SetCultureOverride(string value) {
		_defaultCultureName = value;
	}
	public CultureInfo GetCulture() {
		string cultureName = ResourceStrings.Get("ᓎᓗᒖᒾᒼ");
		// When the header is absent or has no culture name, a fixed default name is used.
		// CreateSpecificCulture turns a neutral name into a specific culture.
		if (cultureHeader != null && cultureHeader.CultureName != null) {
			cultureName = cultureHeader.CultureName;
		}
		return CultureInfo.CreateSpecificCulture(cultureName);
	}
	protected void ApplyCulture() {
		Thread.CurrentThread.CurrentUICulture = GetCulture();
	}

	/// <summary>
	/// Activates a previously issued license.
	/// </summary>
	[WebMethodAttribute(false, Description="Activates a previously issued license."),
	SoapHeaderAttribute("cultureHeader", Direction=SoapHeaderDirection.InOut)]
	public virtual string Activate(string nonce, string activationFile, string informConfiguration) {
		ApplyCulture();

		LicenseSigner licenseData = LoadLicenseForCulture(activationFile);
		AppResources evalLicense = new AppResources();
		evalLicense.SetNonce(nonce);
		// The order matters. Verification happens before any edits, and signing happens after
		// RewriteActivationLocking, so the new signature covers the filled-in keys.
		if (!licenseData.VerifyLicense(evalLicense)) {
			throw new ConfigException(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓊᓝᓞᓛᓎ"));
		}

		if (informConfiguration == null || informConfiguration.Length == 0) {
			throw new ConfigException(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒹᓛᓘᓏᓒᓕᓎᒱᓊᓜᓑ"));
		}

		// This fails when no WebActivationLicense exists at any depth of the license list.
		if (!RewriteActivationLocking(evalLicense.GetLicenses(), informConfiguration)) {
			throw new ConfigException(ResourceStrings.Get("ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒪᓌᓝᓒᓟᓊᓝᓒᓘᓗ"));
		}
		licenseData.SignLicense(evalLicense);
		return evalLicense.GetLicenseFile();
	}

	private bool RewriteActivationLocking(LicenseList parent, string activationToken) {
		bool result = false;
		// Recurses into CompositeLicense children. The result is true if any WebActivationLicense
		// is found, even one whose existing key is left unchanged.
		foreach (LicenseBase elem in parent) {
			if (elem is WebActivationLicense) {
				result = true;
				if (((WebActivationLicense)elem).LicenseKey() == null ||
					((WebActivationLicense)elem).LicenseKey().Length == 0) {
					((WebActivationLicense)elem).LicenseKey(activationToken);
				}
			} else if (elem is CompositeLicense) {
				result |= RewriteActivationLocking(((CompositeLicense)elem).Children, activationToken);
			}
		}
		return result;
	}

	public LicenseSigner LoadLicenseForCulture(string licenseFile) {
		return LoadLicense(licenseFile, this.GetCultureOverride());
	}

	public static LicenseSigner LoadLicense(string licenseFile, string cultureName) {
		LicenseSigner licenseData = LicenseSigner.FindAndLoad(
			licenseFile,
			cultureName);

		// A null result from FindAndLoad becomes a ConfigException that carries the file name.
		if (licenseData == null)
			throw new ConfigException(
				ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢᓜ"),
				new object[] { licenseFile });
		return licenseData;
	}
}

internal static class NativeErrorMessages {
	internal static string GetLastErrorMessage() {
		// A Win32Exception built from the error code supplies the system's message text for that
		// code.
		Exception ex = new Win32Exception(NativeMethods.GetLastError());
		return ex.Message;
	}
}
