namespace ParseTree;

/// <summary>A referenced assembly could not be read while a unit was parsed (CompilationUnit reports it).</summary>
public class AssemblyReadException : CGOSException
{
	public AssemblyReadException(string aMessageText) : base(aMessageText)
	{
	}
}

/// <summary>A cached assembly model was written by another version (CompilationUnit reports it).</summary>
public class CacheVersionException : CGOSException
{
	public CacheVersionException(string aMessageText) : base(aMessageText)
	{
	}
}

/// <summary>A declaration list met an error beyond syntax (DeclarationListNode reports it).</summary>
public class SemanticException : CGOSException
{
	public SemanticException(string aMessageText) : base(aMessageText)
	{
	}
}
