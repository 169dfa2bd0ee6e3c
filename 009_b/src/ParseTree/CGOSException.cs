namespace ParseTree;

using System;

/// <summary>
/// Base of the code model's errors (CGOSParseException, CGOSSourceReferenceException, and the
/// parser's ParseException, which names it CodeModelException).
/// </summary>
public class CGOSException : Exception
{
	public CGOSException(string aMessageText) : base(aMessageText)
	{
	}
}
