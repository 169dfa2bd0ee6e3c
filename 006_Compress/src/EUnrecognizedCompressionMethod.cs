/*
 * Exception type for an unknown compression method; it adds no state and only forwards the three
 * standard constructor forms to System.Exception, as its siblings do.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  encountered an unknown compression method
    /// </summary>
    [TUnitName("Compress")]
    public class EUnrecognizedCompressionMethod : System.Exception {
        #region Constructors
        public EUnrecognizedCompressionMethod() : base() {}
        public EUnrecognizedCompressionMethod(string message) : base(message) {}
        public EUnrecognizedCompressionMethod(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
