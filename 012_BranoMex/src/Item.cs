/*
 * A mutable record of a name, a numeric id and a kind. The constructor sets all three, and the
 * properties can change them later. Refresh has an empty body, and ItemCollection.Remove calls it.
 */
using System.Runtime.InteropServices;
using SyntaxTree;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public partial class Item
{
	private string itemName;
	private uint itemId;

	public Item(string name, uint id, ItemKind kind)
	{
		itemName = name;
		itemId = id;
		itemKind = kind;
	}
	public ItemKind Kind
	{
		get { return itemKind; }
		set { itemKind = value; }
	}
	public string Name
	{
		get { return itemName; }
		set { itemName = value; }
	}
	public uint Id
	{
		get { return itemId; }
		set { itemId = value; }
	}

	public void Refresh()
	{

	}
}
