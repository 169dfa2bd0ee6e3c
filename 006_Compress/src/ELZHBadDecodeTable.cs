/*
 * Exception thrown by the LZH5 decoder in TCompThreadSafety when code lengths or a table lookup
 * are inconsistent; it adds no state.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  Bad decode table
    /// </summary>
    [TUnitName("Compress")]
    public class ELZHBadDecodeTable : System.Exception {
        #region Constructors
        public ELZHBadDecodeTable() : base() {}
        public ELZHBadDecodeTable(string message) : base(message) {}
        public ELZHBadDecodeTable(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
