using Elrevia.Delphi;

namespace Compress {
    /// <summary>
    /// TUnitName ties this type to the Delphi unit Compress, like every other type here.
    /// </summary>
    [TUnitName("Compress")]
    public class TCompThreadSafety {
    }
}
