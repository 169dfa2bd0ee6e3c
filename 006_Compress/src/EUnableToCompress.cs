/*
 * Exception thrown by TCompThreadSafety.WriteByte when output would pass MaxNumberOfBytesToWrite;
 * it carries only a message and optional inner exception.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  Unable to compress to smaller state
    /// </summary>
    [TUnitName("Compress")]
    public class EUnableToCompress : System.Exception {
        #region Constructors
        public EUnableToCompress() : base() {}
        public EUnableToCompress(string message) : base(message) {}
        public EUnableToCompress(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
