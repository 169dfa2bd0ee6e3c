using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using Elrora.Licensing;

namespace Elrora.Licensing
{
	public class LicenseCultureSoapHeader : SoapHeader
	{
		public string CultureName;
	}
}

#if !LICENSE_COMPONENT_TEST

[ToolboxItem(false), WebService( Namespace="http://licensing-server.example/licensing/",
Name="ELRORA|Licensing Server",
Description="Licensing enforcement and registration service for the ELRORA|Licensing package.")]
internal class LicenseService : WebService
{
	private string culture = null;
	protected string Culture
	{
		get
		{
			if( culture == null )
				return AppResources.GetDefaultCultureName();
			return culture;
		}
		set
		{
			culture = value;
		}
	}

	bool autoRegister = false;
	public bool AutoRegister
	{
		get
		{
			return autoRegister;
		}
		set
		{
			autoRegister = value;
		}
	}

	public LicenseCultureSoapHeader CultureHeader;

	public CultureInfo UICulture
	{
		get
		{
			string culture = null;
			if( this.CultureHeader != null && this.CultureHeader.CultureName != null )
				culture = CultureHeader.CultureName;
			else
				culture = ResourceStrings.a( "ᓎᓗᒖᒾᒼ" );

			return CultureInfo.CreateSpecificCulture( culture );
		}
	}

	protected void ApplyCulture()
	{
		Thread.CurrentThread.CurrentUICulture = UICulture;
	}

	[WebMethod( false, Description="Registers a signed license for later validation." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual void Unregister( string id, string publicKey )
	{
        ApplyCulture();

		throw new ConfigException( ResourceStrings.a( "ᒮᓈᒾᓗᓛᓎᓐᓒᓜᓝᓎᓛᒷᓘᓝᒼᓞᓙᓙᓘᓛᓝᓎᓍ" ) );
	}

	[WebMethod( false, Description="Registers a signed license for later validation." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual void Register( string id, string publicKey )
	{
        ApplyCulture();

		throw new ConfigException( ResourceStrings.a( "ᒮᓈᒻᓎᓐᓒᓜᓝᓎᓛᒷᓘᓝᒼᓞᓙᓙᓘᓛᓝᓎᓍ" ) );
	}

	[WebMethod( false, Description="Registers an existing license with additional information, or optionally generates a new license with the given serial numnber." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual string RegisterEx( string id, string publicKey, string userName, bool generateLicense, string serialNumber )
	{
        ApplyCulture();

		if( id != null )
			Register( id, publicKey );

		if( generateLicense )
			throw new ConfigException( ResourceStrings.a( "ᒮᓈᒷᓎᓠᒵᓒᓌᓎᓗᓜᓎᒻᓎᓐᓒᓜᓝᓎᓛ" ) );

		return null;
	}

	protected virtual bool IsRegistered( AppResources strongName )
	{
		return false;
	}

	[WebMethod( false, Description="Validates a previously issued license." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual string Validate( string publicKey, string strongName, string licenseId )
	{
        ApplyCulture();
		
		LicenseSigner license = LoadLicense( strongName );
		AppResources name = new AppResources();
		name.bi( publicKey );

		if( !license.VerifyLicense( name ) )
			throw new ConfigException( ResourceStrings.a( "ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒵᓒᓌᓎᓗᓜᓎᒬᓊᓗᓗᓘᓝᒿᓊᓕᓒᓍᓊᓝᓎ" ) );

		if( AutoRegister && !IsRegistered( name ) )
			Register( publicKey, strongName );

		return license.SignData( licenseId );
	}

	[WebMethod( false, Description="Validates a previously issued license." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual string ValidateEx( string publicKey, string strongName, string licenseId, string revision, string locale )
	{
        ApplyCulture();

		return Validate( publicKey, strongName, licenseId );
	}

	[WebMethod( false, Description="Generates a new trial license." ),
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual string GetTrialLicense( string signature, string simpleName, string publicKey )
	{
        ApplyCulture();

		throw new ConfigException( ResourceStrings.a( "ᒮᓈᒷᓎᓠᒽᓛᓒᓊᓕᒷᓘᓝᒼᓞᓙᓙᓘᓛᓝᓎᓍ" ) );
	}

	[WebMethod( false, Description="Renews the original lease for a period of time established in the license." ), 
	SoapHeader( "CultureHeader", Direction=SoapHeaderDirection.InOut )]
	public virtual string RenewLease( string publicKey, string strongName, string licenseId )
	{
        ApplyCulture();

		Validate( publicKey, licenseId, ResourceStrings.a( "ᓜᓊᓕᓝ" ) );
		AppResources license = AppResources.a( publicKey );

		LicenseSigner name = FindLicense( licenseId, Culture );
		
		LeaseRecord obj = license.aW( typeof( LeaseRecord ) ) as LeaseRecord;
		if( obj == null )
			throw new ConfigException( ResourceStrings.a( "ᒮᓈᒶᓒᓜᓜᓒᓗᓐᒵᓒᓌᓎᓗᓜᓎᒼᓎᓛᓟᓎᓛ" ) );

		obj.k( DateTime.UtcNow.AddHours( (double) obj.h() ) );
		obj.m( strongName );

		name.SignLicense( license );
		return license.GetLicenseFile();
	}

	public LicenseSigner LoadLicense( string nameString )
	{
		return FindLicense( nameString, Culture );
	}

	public static LicenseSigner FindLicense( string nameString, string culture )
	{
		LicenseSigner name = LicenseSigner.FindAndLoad( nameString, culture );
		if( name == null )
			throw new ConfigException( ResourceStrings.a( "ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓒᓗᓐᒴᓎᓢᓜ" ), new object[] { nameString } );

		return name;
	}
}
#endif // !LICENSE_COMPONENT_TEST
