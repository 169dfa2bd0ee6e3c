/*
 * Exception that wraps an inner exception under a fixed resource message and records an integer
 * line number, read back through Line.
 */
using System;

namespace BranoMex.Prirara;

[System.Serializable]
public class LicenseGenerationException : Exception
{
    /// <summary>
    /// Set only by the two-argument constructor; the other constructors leave it at 0.
    /// </summary>
    private int fLine;
    public int Line
    {
        get
        {
            return fLine;
        }
    }

    public LicenseGenerationException()
    {
    }

    protected LicenseGenerationException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public LicenseGenerationException(Exception innerException, int line) : base(global::BranoMex.Prirara.Compiler.Properties.Resources.COErrorGeneratingLicenses, innerException)
    {
        fLine = line;
    }
}
