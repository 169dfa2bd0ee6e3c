/*
 * Exception type that only passes its message to Exception.
 */
using System;

internal class EvaluatorException : Exception
{
    public EvaluatorException(string message) : base(message)
    {
    }
}
