/*
 * Exception type for the insufficient disk space case; it only forwards the three usual
 * constructor shapes to System.Exception and adds no state.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  Insufficient Disk Space
    /// </summary>
    [TUnitName("Compress")]
    public class EInsufficientDiskSpace : System.Exception {
        #region Constructors
        public EInsufficientDiskSpace() : base() {}
        public EInsufficientDiskSpace(string message) : base(message) {}
        public EInsufficientDiskSpace(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
