using System;
using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  the header type we are looking at is not a known archive header type
    /// </summary>
    [TUnitName("Compress")]
    public class EInvalidHeaderArchiveType : System.Exception {
        #region Constructors
        /// <summary>
        /// Separate from EInvalidHeader: the header parsed but names an archive type that is not
        /// recognised here.
        /// </summary>
        public EInvalidHeaderArchiveType() : base() {}
        public EInvalidHeaderArchiveType(string message) : base(message) {}
        public EInvalidHeaderArchiveType(string message, System.Exception innerException) : base(message, innerException) {}
        #endregion
    }
}
