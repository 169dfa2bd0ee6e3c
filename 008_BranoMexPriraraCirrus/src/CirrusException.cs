/*
 * Defines a serializable exception type whose four constructors pass their arguments straight to
 * the base Exception, adding no state of its own.
 */
namespace BranoMex.Prirara.Cirrus
{
using System;

#region CirrusException 

[Serializable]
public class CirrusException : Exception
{
    public CirrusException()
    {
    }
    
    public CirrusException(string message) : base(message)
    {
    }
    
    /// <summary>
    /// Rebuilds an instance during deserialization; only base Exception data is restored, as the
    /// class declares no fields.
    /// </summary>
    protected CirrusException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    
    public CirrusException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

#endregion
}
