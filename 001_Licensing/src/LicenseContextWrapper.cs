/*
 * Wraps another LicenseContext and forwards usage mode, saved license keys and service lookups to
 * it unchanged. It also holds a Hashtable and an on/off flag, off by default, which these members
 * only expose through accessors and never read themselves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

internal partial class LicenseContextWrapper : LicenseContext {
    /// <summary>
    /// Set once in the constructor. Every override dereferences it, so a null base context fails on
    /// first use.
    /// </summary>
    LicenseContext baseContext;

    Hashtable cache = new Hashtable();

    bool cacheEnabled = false;

    public LicenseContextWrapper( LicenseContext baseContext ) : base() {
        this.baseContext = baseContext;
    }

    public override LicenseUsageMode UsageMode {
        get {
            return baseContext.UsageMode;
        }
    }

    public Hashtable GetCache() {
        return cache;
    }

    public bool IsCacheEnabled() {
        return cacheEnabled;
    }

    public void SetCacheEnabled( bool enabled ) {
        cacheEnabled = enabled;
    }

    public override string GetSavedLicenseKey( Type resourceType, Assembly resourceAssembly ) {
        return baseContext.GetSavedLicenseKey( resourceType, resourceAssembly );
    }

    public override void SetSavedLicenseKey( Type resourceType, string key ) {
        baseContext.SetSavedLicenseKey( resourceType, key );
    }

    public override object GetService( Type serviceType ) {
        return baseContext.GetService( serviceType );
    }
}
