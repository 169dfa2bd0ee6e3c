using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  Invalid decryption Key or encountered wrongly encrypted header
    /// </summary>
    [TUnitName("Compress")]
    public class EInvalidKey : System.Exception {
        #region Constructors
        /// <summary>
        /// A wrong key and a wrongly encrypted header both surface as this one type, so callers
        /// cannot tell them apart.
        /// </summary>
        public EInvalidKey() : base() {}
        public EInvalidKey(string message) : base(message) {}
        public EInvalidKey(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
