/*
 * Two exception types, for source-reference and parse errors, that pass only a message to
 * CGOSException.
 */
namespace ParseTree;

public class CGOSSourceReferenceException : CGOSException
{
	public CGOSSourceReferenceException(string aMessageText) : base(aMessageText)
	{
	}
}

public class CGOSParseException : CGOSException
{
	public CGOSParseException(string aMessageText) : base(aMessageText)
	{
	}
}
