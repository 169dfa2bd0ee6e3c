using SyntaxTree;

/// <summary>The field Item.cs reads and writes behind Kind: the item's code document.</summary>
public partial class Item
{
	private ItemKind itemKind;
}
