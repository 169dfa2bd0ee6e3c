// Types that App.Lookup's interfaces name (TheFiles.cs) and that no file declares.

/// <summary>
/// The item an App.Lookup.IItemSource hands out.
/// </summary>
public class LookupItem
{
}
