using Elrevia.Delphi;
using Elrevia.Vcl;

namespace Compress
{
    /// <summary>
    /// The state half of TCompress: the fields behind its properties and events, and the archive
    /// reader shared by its jobs.
    /// </summary>
    public partial class TCompress
    {
        internal TCompThreadSafety Global;
        internal bool Disposed_;
        internal static TCompress.o ao;

        internal TShowProgressEvent FOnShowProgress;
        internal TCompressEvent FOnCompress;
        internal TExpandEvent FOnExpand;
        internal TRecognizeEvent FOnRecognize;
        internal TFilenameCheckEvent FOnCheckFile;

        internal long FMustCompressByAtLeast;
        internal int FCompressedToPercentage;
        internal uint FCompressionTime;
        internal string FTargetPath = "";
        internal bool FMakeDirectories;
        internal bool FExceptionOnFileError;
        internal int FKeyNum;
        internal bool FCheckSpaceBeforeExpand;
        internal string FRegName;
        internal int FRegNumber;

        /// <summary>
        /// Reads the next file header and the file name after it. False when the stream holds no
        /// further complete header.
        /// </summary>
        protected internal bool GetFileHeader(TStream Stream, ref TCompressedFileHeader Fhdr, ref string Filename)
        {
            if (Stream.Size - Stream.Position < 25L)
                return false;
            if (ReadFileHeader(Stream, ref Fhdr) < 25)
                return false;
            if (Fhdr.FileNameLength < 0 || Fhdr.FileNameLength > Stream.Size - Stream.Position)
                throw new EInvalidHeader("Invalid file header in compressed file");
            byte[] name = new byte[Fhdr.FileNameLength];
            Stream.Read(ref name, Fhdr.FileNameLength);
            Filename = Elrevia.Delphi.Units.System.StringOf(name);
            return true;
        }

        /// <summary>The class reference of TCompress, as the palette registers it.</summary>
        public sealed class Meta
        {
            public static TClass Instance
            {
                get
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCompress.o).TypeHandle);
                    return ao;
                }
            }
        }
    }
}
