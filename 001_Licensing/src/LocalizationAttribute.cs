using System;

/// <summary>
/// Names the resource table an assembly's texts are read from (see Localizer), and whether texts
/// may come from the calling assemblies as well.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = true)]
internal sealed class LocalizationAttribute : Attribute
{
    public bool allowProxy;
    public string resourceName;
    public string baseName;

    public LocalizationAttribute()
    {
    }

    public LocalizationAttribute(string baseName)
    {
        this.baseName = baseName;
    }
}
