using Elrevia.Delphi;

namespace Compress
{
    /// <summary>
    /// How data is compressed. The value is stored in each file header and indexes
    /// Units.Compress.CompressionCodes, so the order stays fixed.
    /// </summary>
    [TUnitName("Compress")]
    public enum TCompressionMethod : byte { coNone, coRLE, coLZH, coCustom, coLZH5 }

    /// <summary>caSingle: one compressed stream; caMulti: an archive of named files.</summary>
    [TUnitName("Compress")]
    public enum TCompressArchiveType : byte { caSingle, caMulti }

    /// <summary>What a file name is being checked for.</summary>
    [TUnitName("Compress")]
    public enum TCProcessMode : byte { cmCompress, cmExpand, cmDelete }

    /// <summary>Lets the caller change a file name, skip the file ("") or stop ("*").</summary>
    public delegate void TFilenameCheckEvent(ref string filename, TCProcessMode mode);

    /// <summary>A custom (coCustom) compressor: writes dest from source and reports the size and checksum.</summary>
    public delegate void TCompressEvent(Elrevia.Vcl.TStream dest, Elrevia.Vcl.TStream source, ref string CompressID, ref long compressedSize, ref int checksum);

    /// <summary>A custom (coCustom) expander: writes dest from compressedSize bytes of source.</summary>
    public delegate void TExpandEvent(Elrevia.Vcl.TStream dest, Elrevia.Vcl.TStream source, long compressedSize, long fullSize, string CompressID, ref int checksum);

    /// <summary>Asked for a method id the component does not know; set recognized for a custom one.</summary>
    public delegate void TRecognizeEvent(string CompressID, ref bool recognized);

    /// <summary>Progress in percent; 0 at the start, 100 at the end. -1 set at the start skips the work.</summary>
    public delegate void TShowProgressEvent(ref int PercentageDone);

    /// <summary>Class reference of EInvalidKey.</summary>
    public class MetaEInvalidKey : MetaTObject
    {
        public MetaEInvalidKey() : base(typeof(EInvalidKey)) { }
    }

    /// <summary>Class reference of TCompressedFileInfo.</summary>
    public class MetaTCompressedFileInfo : MetaTObject
    {
        public MetaTCompressedFileInfo() : base(typeof(TCompressedFileInfo)) { }
    }
}
