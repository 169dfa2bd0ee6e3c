/*
 * Defines a base class for providers that an assembly names through ProviderAttribute, with
 * default members that return null, false or an empty AboutInfo. It also supplies the lookup that
 * creates the named provider.
 */
using System;
using System.Reflection;

internal abstract class SupportInfoProvider {
    public virtual bool ProvidesIsolationHelp { get { return false; } }
    public abstract bool ProvidesSupportInfo { get; }
    public abstract bool ProvidesSerialNumber { get; }

    public virtual string GetSerialNumber( AppResources license ) {
        return null;
    }

    public virtual AboutInfo GetSupportInfo( AppResources license ) {
        return new AboutInfo();
    }

    public virtual string GetIsolationKey( Type type, object instance ) {
        return null;
    }

    internal static SupportInfoProvider CreateProvider( Assembly assembly ) {
        // Returns null when the attribute is absent, and also when the named type is not a
        // SupportInfoProvider. The attribute allows several instances, so an assembly carrying
        // more than one makes GetCustomAttribute throw AmbiguousMatchException. The type needs a
        // public parameterless constructor.
        Attribute attr = Attribute.GetCustomAttribute( assembly, typeof( ProviderAttribute ), true );
        if ( attr == null ) return null;
        return Activator.CreateInstance( ( ( ProviderAttribute ) attr ).ProviderType ) as SupportInfoProvider;
    }

    protected internal virtual LicenseBase GetLimitFromName( string name ) {
        return null;
    }
}

[ AttributeUsage( AttributeTargets.Assembly, AllowMultiple = true, Inherited = true ) ]
internal sealed class ProviderAttribute : Attribute {
    Type providerType;

    public ProviderAttribute( Type serialVendorType ) {
        providerType = serialVendorType;
    }

    public Type ProviderType {
        get {
            return providerType;
        }
    }
}
