/*
 * Exception type carrying the "No match for Checksum" case; it adds nothing to System.Exception
 * beyond the three standard constructors.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  No match for Checksum
    /// </summary>
    [TUnitName("Compress")]
    public class EBadChecksum : System.Exception {
        #region Constructors
        public EBadChecksum() : base() {}
        public EBadChecksum(string message) : base(message) {}
        public EBadChecksum(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
