/*
 * Carries AboutInfo values declared on an assembly or class, and resolves the info for an assembly
 * in a fixed order. A provider from SupportInfoProvider.CreateProvider is tried first, then this
 * attribute, then AssemblyCompanyAttribute and fixed defaults. A product name is then filled from
 * AssemblyProductAttribute, AssemblyTitleAttribute or the assembly's simple name. The properties
 * read and write the single-letter fields of one AboutInfo instance.
 */
using System;
using System.Reflection;

[AttributeUsage( AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = true )]
internal sealed class SupportInfoAttribute : Attribute {
    AboutInfo supportInfo;

    public SupportInfoAttribute() {
        supportInfo = new AboutInfo();
        supportInfo.a = null;
        // The three text fields get the same fixed constant, while field a stays null so that
        // GetSupportInfo can take the company from the assembly.
        supportInfo.d = ResourceStrings.a( "ᒷᒘᒪ" );
        supportInfo.c = ResourceStrings.a( "ᒷᒘᒪ" );
        supportInfo.b = ResourceStrings.a( "ᒷᒘᒪ" );
        supportInfo.agg = true;
        supportInfo.agi = true;
        supportInfo.agh = true;
        supportInfo.agj = true;
        supportInfo.e = null;
    }

    /// <summary>
    /// Arguments are not stored in parameter order: url goes to field c and sales to field b. The
    /// three show flags start true and the product name null.
    /// </summary>
    public SupportInfoAttribute( string authority, string support, string sales, string url, bool allFeatures ) {
        supportInfo = new AboutInfo();
        supportInfo.a = authority;
        supportInfo.d = support;
        supportInfo.c = url;
        supportInfo.b = sales;
        supportInfo.agg = allFeatures;
        supportInfo.agi = true;
        supportInfo.agh = true;
        supportInfo.agj = true;
        supportInfo.e = null;
    }

    public SupportInfoAttribute( string authority, string support, string sales, string url ) {
        supportInfo = new AboutInfo();
        supportInfo.a = authority;
        supportInfo.d = support;
        supportInfo.c = url;
        supportInfo.b = sales;
        supportInfo.agg = true;
        supportInfo.agi = true;
        supportInfo.agh = true;
        supportInfo.agj = true;
        supportInfo.e = null;
    }

    public SupportInfoAttribute( string authority, string support, string sales ) {
        supportInfo = new AboutInfo();
        supportInfo.a = authority;
        supportInfo.d = support;
        // Field c stays null here, and GetSupportInfo replaces it with the fixed constant.
        supportInfo.c = null;
        supportInfo.b = sales;
        supportInfo.agg = true;
        supportInfo.agi = true;
        supportInfo.agh = true;
        supportInfo.agj = true;
        supportInfo.e = null;
    }

    public SupportInfoAttribute( string authority, string support ) {
        supportInfo = new AboutInfo();
        supportInfo.a = authority;
        supportInfo.d = support;
        supportInfo.c = null;
        supportInfo.b = null;
        supportInfo.agg = true;
        supportInfo.agi = true;
        supportInfo.agh = true;
        supportInfo.agj = true;
        supportInfo.e = null;
    }

    public string Support {
        get {
            return supportInfo.d;
        }
        set {
            supportInfo.d = value;
        }
    }

    public string Phone {
        get {
            return supportInfo.b;
        }
        set {
            supportInfo.b = value;
        }
    }

    public string Company {
        get {
            return supportInfo.a;
        }
        set {
            supportInfo.a = value;
        }
    }

    public string Website {
        get {
            return supportInfo.c;
        }
        set {
            supportInfo.c = value;
        }
    }

    public string ProductName {
        get {
            return supportInfo.e;
        }
        set {
            supportInfo.e = value;
        }
    }

    public bool ShowAllFeatures {
        get {
            return supportInfo.agg;
        }
        set {
            supportInfo.agg = value;
        }
    }

    public bool ShowPhone {
        get {
            return supportInfo.agh;
        }
        set {
            supportInfo.agh = value;
        }
    }

    public bool ShowCompany {
        get {
            return supportInfo.agi;
        }
        set {
            supportInfo.agi = value;
        }
    }

    public bool ShowWebsite {
        get {
            return supportInfo.agj;
        }
        set {
            supportInfo.agj = value;
        }
    }

    public static AboutInfo GetSupportInfo( Assembly assembly ) {
        SupportInfoProvider sv = null;
        AboutInfo info = new AboutInfo();
        try {
            sv = SupportInfoProvider.CreateProvider( assembly );
            if ( sv != null && sv.ProvidesSupportInfo ) {
                // A provider's result is returned as is, so the product-name fallback further down
                // does not run for it.
                return sv.GetSupportInfo( null );
            }
            else {
                info = new AboutInfo();
                // Inherited attributes are not searched. More than one instance throws
                // AmbiguousMatchException, which the catch turns into the full default set.
                SupportInfoAttribute ssia = Attribute.GetCustomAttribute( assembly, typeof( SupportInfoAttribute ), false ) as SupportInfoAttribute;
                info.a = null;
                if ( ssia != null ) {
                    if ( ssia.Company != null && ssia.Company.Length > 0 ) {
                        info.a = ssia.Company;
                    }
                    // Null or empty strings are replaced by the fixed constant, so fields d, c and
                    // b are never empty after this branch.
                    info.d = ( ssia.Support != null && ssia.Support.Length > 0 ) ? ssia.Support : ResourceStrings.a( "ᒷᒘᒪ" );
                    info.c = ( ssia.Website != null && ssia.Website.Length > 0 ) ? ssia.Website : ResourceStrings.a( "ᒷᒘᒪ" );
                    info.b = ( ssia.Phone != null && ssia.Phone.Length > 0 ) ? ssia.Phone : ResourceStrings.a( "ᒷᒘᒪ" );
                    info.agg = ssia.ShowAllFeatures;
                    info.agi = ssia.ShowCompany;
                    info.agh = ssia.ShowPhone;
                    info.agj = ssia.ShowWebsite;
                    info.e = ssia.ProductName;
                }
                else {
                    info.d = ResourceStrings.a( "ᒷᒘᒪ" );
                    info.c = ResourceStrings.a( "ᒷᒘᒪ" );
                    info.b = ResourceStrings.a( "ᒷᒘᒪ" );
                    info.agg = true;
                    info.agi = true;
                    info.agh = true;
                    info.agj = true;
                    info.e = null;
                }
                // If the company is still unset, it is taken from a non-empty
                // AssemblyCompanyAttribute, else from a fixed constant.
                if ( info.a == null ) {
                    AssemblyCompanyAttribute cpa = Attribute.GetCustomAttribute( assembly, typeof( AssemblyCompanyAttribute ), false ) as AssemblyCompanyAttribute;
                    if ( cpa != null && cpa.Company != null && cpa.Company.Length > 0 ) {
                        info.a = cpa.Company;
                    }
                    else {
                        info.a = ResourceStrings.a( "ᓝᓑᓎᒉᓖᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ" );
                    }
                }
            }
        }
        catch {
            // Any failure above resets every field and leaves e null, so the product-name lookup
            // below still runs.
            info.a = ResourceStrings.a( "ᓝᓑᓎᒉᓖᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ" );
            info.d = ResourceStrings.a( "ᒷᒘᒪ" );
            info.c = ResourceStrings.a( "ᒷᒘᒪ" );
            info.b = ResourceStrings.a( "ᒷᒘᒪ" );
            info.agg = true;
            info.agi = true;
            info.agh = true;
            info.agj = true;
            info.e = null;
        }
        // Example: with no product attribute and a title of "Tools", e becomes "Tools". With
        // neither, e becomes assembly.GetName().Name. Failures here are ignored and leave e as it
        // was.
        if ( info.e == null ) {
            try {
                AssemblyProductAttribute spa = Attribute.GetCustomAttribute( assembly, typeof( AssemblyProductAttribute ), true ) as AssemblyProductAttribute;
                if ( spa != null ) {
                    info.e = spa.Product;
                }
                if ( info.e == null || info.e.Length == 0 ) {
                    AssemblyTitleAttribute AssemblyNameAttribute = Attribute.GetCustomAttribute( assembly, typeof( AssemblyTitleAttribute ), true ) as AssemblyTitleAttribute;
                    if ( AssemblyNameAttribute != null ) {
                        info.e = AssemblyNameAttribute.Title;
                    }
                    if ( info.e == null || info.e.Length == 0 ) {
                        info.e = assembly.GetName().Name;
                    }
                }
            }
            catch {
            }
        }
        return info;
    }

    public static AboutInfo GetSupportInfo( Type type ) {
        AboutInfo info;
        try {
            // A null type throws when reading Assembly. The catch then returns the same defaults
            // as the assembly overload's failure path, but without the product-name lookup.
            info = GetSupportInfo( type.Assembly );
        }
        catch {
            info = new AboutInfo();
            info.a = ResourceStrings.a( "ᓝᓑᓎᒉᓖᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ" );
            info.d = ResourceStrings.a( "ᒷᒘᒪ" );
            info.c = ResourceStrings.a( "ᒷᒘᒪ" );
            info.b = ResourceStrings.a( "ᒷᒘᒪ" );
            info.agg = true;
            info.agi = true;
            info.agh = true;
            info.agj = true;
            info.e = null;
        }
        return info;
    }
}
