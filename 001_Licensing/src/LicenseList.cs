using System;
using System.Collections;

/// <summary>
/// Locks an object against changes.
/// </summary>
internal interface ILockable
{
    /// <summary>True once locked.</summary>
    bool a();

    /// <summary>Locks.</summary>
    void b();
}

/// <summary>
/// The conditions of one licence (or of a composite condition). Once locked it can no longer change.
/// </summary>
[Serializable]
internal class LicenseList : CollectionBase, ILockable
{
    [NonSerialized]
    private AppResources owner;
    private bool locked;

    public LicenseList(AppResources owner)
    {
        this.owner = owner;
    }

    public LicenseBase this[int index]
    {
        get { return (LicenseBase)List[index]; }
    }

    /// <summary>
    /// Adds a condition and makes it belong to the list's licence.
    /// </summary>
    public int e(LicenseBase limit)
    {
        if (limit.GetLicense() == null)
        {
            limit.SetLicense(owner);
        }
        return List.Add(limit);
    }

    public bool a()
    {
        return locked;
    }

    public void b()
    {
        locked = true;
    }

    protected override void OnValidate(object value)
    {
        if (!(value is LicenseBase))
        {
            throw new ArgumentException(value == null ? null : value.GetType().FullName);
        }
        base.OnValidate(value);
    }

    protected override void OnInsert(int index, object value)
    {
        EnsureNotLocked();
        base.OnInsert(index, value);
    }

    protected override void OnRemove(int index, object value)
    {
        EnsureNotLocked();
        base.OnRemove(index, value);
    }

    protected override void OnSet(int index, object oldValue, object newValue)
    {
        EnsureNotLocked();
        base.OnSet(index, oldValue, newValue);
    }

    protected override void OnClear()
    {
        EnsureNotLocked();
        base.OnClear();
    }

    private void EnsureNotLocked()
    {
        if (locked)
        {
            throw new ConfigException("E_LicenseLocked");
        }
    }
}
