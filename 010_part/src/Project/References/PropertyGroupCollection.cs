/*
 * Keyed collection of MsBuildPropertyStore groups built on NameObjectCollectionBase, whose default
 * comparer ignores key case. Reading a missing key through the string indexer creates and adds an
 * empty group, so a lookup can grow the collection.
 */
namespace Project.References;

public class PropertyGroupCollection : System.Collections.Specialized.NameObjectCollectionBase
{
    public PropertyGroupCollection()
    { }

    public MsBuildPropertyStore this[int index]
    {
        get
        {
            string key = this.BaseGetKey(index);
            return this.BaseGet(key) as MsBuildPropertyStore;
        }
    }

    public MsBuildPropertyStore this[string key]
    {
        get
        {
            object group = this.BaseGet(key);
            if (group == null)
            {
                group = new MsBuildPropertyStore();
                this.BaseAdd(key, group);
            }
            return group as MsBuildPropertyStore;
        }
    }

    public string[] Keys
    {
        get
        {
            return this.BaseGetAllKeys();
        }
    }

    public MsBuildPropertyStore[] Groups
    {
        get
        {
            return (MsBuildPropertyStore[])this.BaseGetAllValues(typeof(MsBuildPropertyStore));
        }
    }

    public bool HasKeys
    {
        get
        {
            return this.BaseHasKeys();
        }
    }

    /// <summary>
    /// BaseAdd does not replace an existing key, so adding under a key already present stores a
    /// second entry.
    /// </summary>
    public void Add(string key, MsBuildPropertyStore group)
    {
        this.BaseAdd(key, group);
    }

    public void Remove(string key)
    {
        this.BaseRemove(key);
    }

    public void Remove(int index)
    {
        this.BaseRemoveAt(index);
    }

    public void Clear()
    {
        this.BaseClear();
    }
}
