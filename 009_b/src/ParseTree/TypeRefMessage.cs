/*
 * A completion item whose description is built on demand by passing the stored value to the
 * provider's GetMessage.
 */
namespace ParseTree;
public class TyperefMessage : CompletionItem
{
	private object mValue;
	private CodeCompletion.CodeCompletionProvider mFormat;

	protected override string IntGetDescription() => mFormat.GetMessage(mValue);

	public TyperefMessage(Operator context, string aCode, CodeCompletion.CodeCompletionProvider aFormat, object aValue) : base(context, aCode)
	{
		mFormat = aFormat;
		mValue = aValue;
	}
}
