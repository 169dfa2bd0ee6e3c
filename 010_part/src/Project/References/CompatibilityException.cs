/*
 * Exception with a caller-supplied message, optionally wrapping the inner exception that caused
 * it.
 */
using System;

namespace Project.References;

public class CompatibilityException : Exception
{
    public CompatibilityException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public CompatibilityException(string message) : base(message)
    {
    }
}
