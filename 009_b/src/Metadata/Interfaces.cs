/*
 * A typed collection of Param entries, where each entry holds a name, a type string and a suffix
 * string. IndexOf, Find and Contain compare entries by reference. Equals compares two lists
 * position by position and counts two Params as equal when their Type strings match, ignoring name
 * and suffix.
 */
namespace Metadata {
    using System.Collections;
using System;
public class ParamsList : CollectionBase {
    public ParamsList()
    {
    }

    public int Add(Param value)
    {
        return base.List.Add(value);
    }

    public void AddRange(Param[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            Add(items[i]);
        }
    }

    public int IndexOf(Param value)
    {
        for (int i = 0; i < base.List.Count; i++)
        {
            if (this[i] == value)
            {
                return i;
            }
        }
        return -1;
    }

    public void Insert(int index, Param value)
    {
        base.List.Insert(index, value);
    }

    public void Remove(Param value)
    {
        base.List.Remove(value);
    }

    /// <summary>
    /// Scans linearly for the same instance and returns null when it is absent; Contain relies on
    /// this null.
    /// </summary>
    public Param Find(Param value)
    {
        if (!object.ReferenceEquals(this, null))
        {
            IEnumerator enumerator = GetEnumerator();
            Param param;
            while (enumerator.MoveNext()) {
                param = (Param)enumerator.Current;
                if (param == value) { return param; }
            }
        }
        return null;
    }

    public bool Contain(Param value)
    {
        return this.Find(value) != null;
    }

    public bool Equals(ParamsList list)
    {
        // A null list throws on Count, and lists of different length are unequal. For example,
        // [int, string] and [int, string] with different names compare equal.
        if (list.Count != Count) return false;
        for (int i = 0; i < Count; i++)
        {
            if (!list[i].Equals(this[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// The indexer is exposed in metadata under the name _Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("_Item")]
    public Param this[int index]
    {
        get
        {
            return (Param)List[index];
        }
        set
        {
            List[index] = value;
        }
    }
} // endclass ParamsList

public class Param {
    private string name;
    private string type;
    /// <summary>
    /// The suffix starts empty when the parameterless constructor is used.
    /// </summary>
    private string vValue = "";
    public Param()
    {
    }

    public Param(string n, string t, string v)
    {
        name = n;
        vValue = v;
        type = t;
    }

    public bool Equals(Param list)
    {
        return list.type == type;
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string Suffix
    {
        get
        {
            return vValue;
        }
        set
        {
            vValue = value;
        }
    }

    public string Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }
} // endclass Param

}
