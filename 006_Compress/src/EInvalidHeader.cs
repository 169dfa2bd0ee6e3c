/*
 * Exception type signalling an invalid LHA header; it adds no fields and only passes message and
 * inner exception to System.Exception.
 */
using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  Invalid LHA header encountered
    /// </summary>
    [TUnitName("Compress")]
    public class EInvalidHeader : System.Exception {
        #region Constructors
        public EInvalidHeader() : base() {}
        public EInvalidHeader(string message) : base(message) {}
        public EInvalidHeader(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
