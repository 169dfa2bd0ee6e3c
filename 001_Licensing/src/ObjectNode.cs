/*
 * A node in a graph keyed by a uint id, holding an ordered list of children, a separate list of
 * links to other nodes, and a byte of flags. Nodes are reached by position through
 * GetChild/GetLink or by id through a linear FindChild/FindLink scan.
 */
using System.Collections;

internal class ObjectNode
{
    // Fields
    private byte flags;
    private ArrayList children;
    private ArrayList links;
    private uint id;

    // Methods
    public ObjectNode(uint id, byte flags)
    {
        this.id = id;
        this.flags = flags;
        this.children = new ArrayList();
        this.links = new ArrayList();
    }

    /// <summary>
    /// Does not check for duplicates, so the same id can appear more than once.
    /// </summary>
    internal void AddChild(ObjectNode node)
    {
        this.children.Add(node);
    }

    internal void AddLink(ObjectNode node)
    {
        this.links.Add(node);
    }

    public ObjectNode GetChild(uint index)
    {
        // The uint index is cast to int, and ArrayList throws ArgumentOutOfRangeException for
        // positions past the end.
        return (ObjectNode) this.children[(int) index];
    }

    public ObjectNode FindChild(uint id)
    {
        // Returns the first child with a matching id, or null if none matches.
        foreach (ObjectNode node in this.children)
        {
            if (node.Id == id)
            {
                return node;
            }
        }
        return null;
    }

    public ObjectNode GetLink(uint index)
    {
        return (ObjectNode) this.links[(int) index];
    }

    public ObjectNode FindLink(uint id)
    {
        foreach (ObjectNode node in this.links)
        {
            if (node.Id == id)
            {
                return node;
            }
        }
        return null;
    }

    internal void ReadEntries(int count, DataReader reader)
    {
        EntryRecord[] records;
        uint total;
        string s;
        records = (EntryRecord[]) reader.GetEntries(2);
        total = reader.GetEntryCount(2);
        // Builds a label from the id and adds the name of entry id from group 2 only when id lies
        // between 1 and that group's entry count.
        s = "Chapter-" + this.id + " 第";
        if ((this.id >= 1) && (this.id <= total))
        {
            s += reader.GetEntryName(this.id);
        }
    }

    public uint Id
    {
        get { return this.id; }
    }

    public int ChildCount
    {
        get { return this.children.Count; }
    }

    public uint LinkCount
    {
        get { return (uint) this.links.Count; }
    }

    public byte Flags
    {
        get { return this.flags; }
    }

    public void SetFlags(byte flags)
    {
        // Bits are ORed in, so flags only accumulate: setting 0x01 and then 0x04 leaves 0x05, and
        // nothing here clears them.
        this.flags |= flags;
    }
}
