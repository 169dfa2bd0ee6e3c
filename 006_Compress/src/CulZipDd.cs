/*
 * Declares seven exception types for the "Compress" unit, each tagged with the TUnitName attribute
 * and deriving directly from System.Exception. None adds fields or behaviour. Each type offers the
 * three usual constructors, each passing its arguments straight to the base class. Code that
 * throws one picks the type to name the failure, and handlers tell failures apart by catching the
 * specific type.
 */
using Elrevia.Delphi;

namespace Compress
{
    /// <summary>
    /// Decode table generation failed
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class ELZHBadDecodeTable : System.Exception
    {
        /// <summary>
        /// With no arguments, Message falls back to System.Exception's default text.
        /// </summary>
        public ELZHBadDecodeTable() { }
        public ELZHBadDecodeTable(string message) : base(message) { }
        /// <summary>
        /// Passing innerException keeps the underlying failure reachable through InnerException
        /// when one error is rethrown as another.
        /// </summary>
        public ELZHBadDecodeTable(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// As with every type here, only the type itself carries meaning, since no extra data is
    /// stored.
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EUnableToCompress : System.Exception
    {
        public EUnableToCompress() { }
        public EUnableToCompress(string message) : base(message) { }
        public EUnableToCompress(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// attempt to write to a disk with insufficient disk space left
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EInsufficientDiskSpace : System.Exception
    {
        public EInsufficientDiskSpace() { }
        public EInsufficientDiskSpace(string message) : base(message) { }
        public EInsufficientDiskSpace(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// unrecognized compression method encountered during decompression
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EUnrecognizedCompressionMethod : System.Exception
    {
        public EUnrecognizedCompressionMethod() { }
        public EUnrecognizedCompressionMethod(string message) : base(message) { }
        public EUnrecognizedCompressionMethod(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// This type and EInvalidHeader both derive directly from System.Exception, so a catch for one
    /// does not catch the other.
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EInvalidHeaderArchiveType : System.Exception
    {
        public EInvalidHeaderArchiveType() { }
        public EInvalidHeaderArchiveType(string message) : base(message) { }
        public EInvalidHeaderArchiveType(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// a header was found to be corrupt during decoding
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EInvalidHeader : System.Exception
    {
        public EInvalidHeader() { }
        public EInvalidHeader(string message) : base(message) { }
        public EInvalidHeader(string message, System.Exception innerException) : base(message, innerException) { }
    }
    
    /// <summary>
    /// a checksum was calculated to not match during decoding
    /// </summary>
    [Elrevia.Delphi.TUnitName("Compress")]
    public class EBadChecksum : System.Exception
    {
        public EBadChecksum() { }
        /// <summary>
        /// The message is handed unchanged to the base and becomes Message.
        /// </summary>
        public EBadChecksum(string message) : base(message) { }
        public EBadChecksum(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
