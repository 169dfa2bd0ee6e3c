/*
 * Two license conditions built on LicenseBase. Each checks the hosting environment in Validate; on
 * failure it adds an error to the owning license and returns false. Each also round-trips through
 * an XML element whose type attribute must equal its Name. ClickOnceValidator applies one flag
 * inside web applications and another outside them, while TerminalServicesValidator applies only
 * to web requests.
 */
using System;
using System.ComponentModel;
using System.Web;

internal class ClickOnceValidator : LicenseBase
{
	/// <summary>
	/// With these defaults, an instance built without arguments passes in every environment.
	/// </summary>
	bool restricted;
	bool enabled = true;

	public ClickOnceValidator()
	{
	}

	public ClickOnceValidator( bool enabled, bool restricted )
	{
		this.enabled = enabled;
		this.restricted = restricted;
	}

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			// The lock check runs before the field changes, in both setters.
			EnsureNotLocked();
			enabled = value;
		}
	}

	public bool Restricted
	{
		get
		{
			return restricted;
		}
		set
		{
			EnsureNotLocked();
			restricted = value;
		}
	}

    public override string Description
    {
        get
        {
            return Localizer.GetDefault().GetStringUsingAttribute( ResourceStrings.a( "ᒶᒪᒼᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ" ) );
        }
    }

    public override string Name
    {
        get
        {
            return ResourceStrings.a( "ᒸᓗᒼᓎᓛᓟᓎᓛ" );
        }
    }

	/// <summary>
	/// Only one flag is consulted, chosen by environment. For example, enabled=false with
	/// restricted=true fails in a desktop process only because of restricted, while in a web
	/// application enabled=true passes whatever restricted holds.
	/// </summary>
	public override bool Validate( LicenseContext context, Type type, object instance )
	{
		if( AppResources.IsWebApplication() )
		{
			if( !enabled )
			{
				base.GetLicense().AddError( Localizer.GetDefault().FormatString( ResourceStrings.a( "ᒮᓈᒷᓘᓝᒪᓕᓕᓘᓠᓎᓍᒸᓗᒼᓎᓛᓟᓎᓛ" ), new object[0] ) );
				return false;
			}
		}
		else if( restricted )
		{
            base.GetLicense().AddError( Localizer.GetDefault().FormatString( ResourceStrings.a( "ᒮᓈᒶᓞᓜᓝᒫᓎᒸᓗᒼᓎᓛᓟᓎᓛ" ), new object[0] ) );
			return false;
        }			

		return true;
	}

	/// <summary>
	/// The type match is case-sensitive. On a mismatch it returns false and leaves the fields
	/// unchanged. An absent type attribute makes the indexer return null, so reading Value throws.
	/// Absent flag attributes keep the current values, and XmlConvert.ToBoolean accepts "true",
	/// "false", "1" or "0" and throws FormatException otherwise.
	/// </summary>
	public override bool LoadFromXml( System.Xml.XmlNode xml )
	{			
		if( string.Compare( xml.Attributes[ ResourceStrings.a( "ᓝᓢᓙᓎ" ) ].Value, ResourceStrings.a( "ᒸᓗᒼᓎᓛᓟᓎᓛ" ), false, System.Globalization.CultureInfo.InvariantCulture ) != 0 )
			return false;

		if( xml.Attributes[ ResourceStrings.a( "ᓊᓕᓕᓘᓠᓎᓍ" ) ] != null )
			enabled = System.Xml.XmlConvert.ToBoolean( xml.Attributes[ ResourceStrings.a( "ᓊᓕᓕᓘᓠᓎᓍ" ) ].Value );

		if( xml.Attributes[ ResourceStrings.a( "ᓛᓎᓚᓞᓒᓛᓎᓍ" ) ] != null )
			restricted = System.Xml.XmlConvert.ToBoolean( xml.Attributes[ ResourceStrings.a( "ᓛᓎᓚᓞᓒᓛᓎᓍ" ) ].Value );

		return true;
	}

	public override System.Xml.XmlNode SaveToXml( System.Xml.XmlNode parentNode )
	{
		System.Xml.XmlNode thisNode = parentNode.OwnerDocument.CreateElement( ResourceStrings.a( "ᒵᓒᓖᓒᓝ" ) );

		System.Xml.XmlAttribute attr = parentNode.OwnerDocument.CreateAttribute( ResourceStrings.a( "ᓝᓢᓙᓎ" ) );
		attr.Value = ResourceStrings.a( "ᒸᓗᒼᓎᓛᓟᓎᓛ" );
		thisNode.Attributes.Append( attr );

		// At most one flag is written. A disabled instance stores only the enabled flag,
		// restricted is written only when enabled, and default values are omitted entirely.
		if( !enabled )
		{
			attr = parentNode.OwnerDocument.CreateAttribute( ResourceStrings.a( "ᓊᓕᓕᓘᓠᓎᓍ" ) );
			attr.Value = System.Xml.XmlConvert.ToString( Enabled );
			thisNode.Attributes.Append( attr );
		}
		else if( restricted )
		{
			attr = parentNode.OwnerDocument.CreateAttribute( ResourceStrings.a( "ᓛᓎᓚᓞᓒᓛᓎᓍ" ) );
			attr.Value = System.Xml.XmlConvert.ToString( Restricted );
			thisNode.Attributes.Append( attr );
		}

		parentNode.AppendChild( thisNode );

		return thisNode;
	}

	public override string GetDetailsDescription()
	{
		Localizer localizer = Localizer.GetDefault();
		string key = ResourceStrings.a( "ᒶᒪᒼᒵᓈᒭᓎᓝᓊᓒᓕᓎᓍᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ" );
		// The format string receives enabled as argument 0 and restricted as argument 1.
		object[] args = new object[] { enabled, restricted };
		return localizer.FormatString( key, args );
	}
}

internal class TerminalServicesValidator : LicenseBase
{
    public override string Description
    {
        get
        {
            return Localizer.GetDefault().GetStringUsingAttribute( ResourceStrings.a( "ᒶᒵᒬᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ" ) );
        }
    }

    public override string Name
    {
        get
        {
            return ResourceStrings.a( "ᒵᓘᓌᓊᓕᒉᒬᓘᓖᓙᓞᓝᓎᓛ" );
        }
    }

	public override bool Validate( LicenseContext context, Type type, object instance )
	{
		// Outside a web application this condition always passes.
		if( !AppResources.IsWebApplication() )
			return true;

		// Uses the current request, so HttpContext.Current must be set, that is, the code must run
		// while a request is being served. The server variable is compared with a fixed string by
		// exact ordinal equality.
		if( System.Web.HttpContext.Current.Request.ServerVariables[ ResourceStrings.a( "ᒵᒸᒬᒪᒵᓈᒪᒭᒭᒻ" ) ] == ResourceStrings.a( "ᒚᒛᒠᒗᒙᒗᒙᒗᒚ" ) )
		{
			return true;
		}

        this.GetLicense().AddError( Localizer.GetDefault().GetStringUsingAttribute( ResourceStrings.a( "ᒮᓈᒷᓘᓝᒵᓘᓌᓊᓕ" ) ) );
		return false;
	}

	/// <summary>
	/// A failed Validate has already added its error to the license before this throws.
	/// </summary>
	public override void Granted( LicenseContext context, Type type, object instance )
	{
		if( Validate( context, type, instance ) )
			return;

		throw new LicenseException( type, instance, Localizer.GetDefault().GetStringUsingAttribute( ResourceStrings.a( "ᒮᓈᒷᓘᓝᒵᓘᓌᓊᓕ" ) ) );
	}

	/// <summary>
	/// This condition stores no settings, so loading only checks the type name.
	/// </summary>
	public override bool LoadFromXml( System.Xml.XmlNode xml )
	{
		if( string.Compare( xml.Attributes[ ResourceStrings.a( "ᓝᓢᓙᓎ" ) ].Value, ResourceStrings.a( "ᒵᓘᓌᓊᓕᒉᒬᓘᓖᓙᓞᓝᓎᓛ" ), false, System.Globalization.CultureInfo.InvariantCulture ) != 0 )
			return false;

		return true;
	}

	public override System.Xml.XmlNode SaveToXml( System.Xml.XmlNode parentNode )
	{
		System.Xml.XmlNode thisNode = parentNode.OwnerDocument.CreateElement( ResourceStrings.a( "ᒵᓒᓖᓒᓝ" ) );				
		System.Xml.XmlAttribute attr = parentNode.OwnerDocument.CreateAttribute( ResourceStrings.a( "ᓝᓢᓙᓎ" ) );
		attr.Value = ResourceStrings.a( "ᒵᓘᓌᓊᓕᒉᒬᓘᓖᓙᓞᓝᓎᓛ" );
		thisNode.Attributes.Append( attr );
		parentNode.AppendChild( thisNode );
		return thisNode;
	}
}
