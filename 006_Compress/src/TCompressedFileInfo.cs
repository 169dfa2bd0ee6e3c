using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    ///  A descriptive record of the contents of an LHA archive file
    /// </summary>
    [TUnitName("Compress")]
    public class TCompressedFileInfo {
    }
}
