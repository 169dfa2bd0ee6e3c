using System;

/// <summary>
/// An assembly that would be copied onto itself: its target folder is the one it stands in.
/// </summary>
internal sealed class SameDirectoryException : Exception
{
    internal SameDirectoryException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// A file of an assembly that could not be copied to its target.
/// </summary>
internal sealed class FileCopyException : Exception
{
    internal FileCopyException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// An assembly or one of its modules that is not where it should be.
/// </summary>
internal sealed class MissingFileException : Exception
{
    internal MissingFileException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// An assembly file named by a reference that cannot be found or read.
/// </summary>
internal sealed class FileLookupException : Exception
{
    internal FileLookupException(string message)
        : base(message)
    {
    }

    internal FileLookupException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
