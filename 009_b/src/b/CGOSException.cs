namespace b;

using System;

/// <summary>
/// Base of the code generator's errors (CGOSParseException, CGOSSourceReferenceException).
/// </summary>
public class CGOSException : Exception
{
	public CGOSException(string aMessageText) : base(aMessageText)
	{
	}
}
