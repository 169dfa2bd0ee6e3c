// Types that App.Lookup's interfaces name (TheFiles.cs) and that no file declares.

/// <summary>
/// The item an App.Lookup.IItemSource hands out.
/// </summary>
public class ห
{
}

namespace ڄ
{
	/// <summary>
	/// One entry (attribute) of a member, returned by App.Lookup.IIndexedLookup.GetEntry.
	/// </summary>
	public class ᄾ
	{
	}
}
