/*
 * A completion entry for a property that keeps the syntax nodes of its read and write accessors.
 * The constructor sets only the read side; WriteMethod is assigned afterwards.
 */
namespace ParseTree;
public class PropertyCompletionItem : CompletionItem
{
	private SyntaxNode mReadMethod;
	private SyntaxNode mWriteMethod;

	protected override string IntGetDescription()
	{
		string result = null;
		return result;
	}

	public PropertyCompletionItem(Operator aContext, string aName, SyntaxNode aReadMethod) : base()
	{
		Kind = aContext;
		Name = aName;
		mReadMethod = aReadMethod;
	}

	public SyntaxNode ReadMethod
	{
		get
		{
			return mReadMethod;
		}
		set
		{
			mReadMethod = value;
		}
	}

	public SyntaxNode WriteMethod
	{
		get
		{
			return mWriteMethod;
		}
		set
		{
			mWriteMethod = value;
		}
	}
}
