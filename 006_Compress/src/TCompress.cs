/*
 * Packs streams, strings, files and resources into a headed compressed format and back, and
 * builds, lists, trims and unpacks multi-entry archives of files. Every compressing path goes
 * through DoCompress and every expanding path through DoExpand; both hand the built-in methods to
 * ProcessStreams, which loads the per-instance Global state object with buffers, a byte limit,
 * checksum counters and key bytes before running one coder. A single stream gets a 21- or 25-byte
 * caSingle header, written first and rewritten in place once the method code and checksum are
 * known. An archive is a caMulti header followed by entries, each a 25- or 33-byte file header,
 * the stored name and the coded data. The Key property drives encryption, the lock marker and the
 * stored checksum, while the event handlers plug in custom methods, rename or veto files and
 * report progress.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.Units;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;

namespace Compress
{
    [Elrevia.Delphi.TUnitNameAttribute("Compress")]
    public partial class TCompress : System.ComponentModel.Component, System.IDisposable, Elrevia.Vcl.IComponentVirtuals, Elrevia.Vcl.IPersistentVirtuals
    {
        /// <summary>
        /// Runs a string through Compress or Expand using two memory streams and returns the
        /// produced bytes as a string. Both directions leave their output in compressedStream: for
        /// expansion it is passed as the expanded target and uncompressedStream holds the input.
        /// The byte count written is the character count of str, so the text is taken as one byte
        /// per character.
        /// </summary>
        internal string ProcessString([System.Runtime.InteropServices.In] string str, TCompressionMethod compressionMethod, TCProcessMode mode)
        {
            TMemoryStream compressedStream; // Local
            TMemoryStream uncompressedStream; // Local
            int StringSize; // Local
            string result; // Local
            byte[] WorkArr; // Local

            result = "";
            WorkArr = new byte[0];
            compressedStream = new TMemoryStream();
            uncompressedStream = new TMemoryStream();
            try
            {
                uncompressedStream.Write(Elrevia.Delphi.Units.System.BytesOf(str), str!=null ? str.Length : 0);
                // Rewind, because Compress and Expand read from the stream's current position, not
                // from offset 0.
                uncompressedStream.Seek(0L, Elrevia.Vcl.TSeekOrigin.soBeginning);
                // In expand mode compressionMethod is not passed on: Expand takes the method from
                // the stored header, or copies the data unchanged when it finds none.
                if (mode == TCProcessMode.cmCompress)
                    Compress(compressedStream, uncompressedStream, compressionMethod);
                else
                    Expand(compressedStream, uncompressedStream);
                StringSize = (int) compressedStream.Size;
                if (result == null)
                    result = string.Empty;
                if (StringSize > result.Length)
                    result = result.PadRight(StringSize);
                else
                    result = result.Substring(0, StringSize);
                // Rewind the output so the whole result is read back from its first byte.
                compressedStream.Seek(0L, Elrevia.Vcl.TSeekOrigin.soBeginning);
                {
                    // Resize WorkArr to exactly the output size; WorkArr starts empty, so the copy
                    // of old contents moves nothing, and an empty output leaves a zero-length
                    // array.
                    byte[] _copy1 = WorkArr;
                    int _newLength1 = (int) compressedStream.Size;
                    byte[] _newArray1 = new byte[_newLength1 < 0 ? 0 : _newLength1];
                    byte[] _copy2 = _newArray1;
                    if (_newLength1 > 0 && _copy1 != null)
                    {
                        int _minLen2 = _copy1.Length;
                        if (_minLen2 > _newLength1)
                            _minLen2 = _newLength1;
                        if (_minLen2 > 0)
                            Array.Copy(_copy1, _copy2, _minLen2);
                    }
                    WorkArr = _newArray1;
                }
                compressedStream.Read(ref WorkArr, (int) compressedStream.Size);
                // StringOf turns each output byte back into one character, so the returned string
                // carries the header too whenever Compress wrote one.
                result = Elrevia.Delphi.Units.System.StringOf(WorkArr);
            }
            finally
            {
                // Both temporary streams are freed even when coding throws; only the string leaves
                // this method.
                compressedStream.Free();
                uncompressedStream.Free();
            }
            return result;
        }

        /// <summary>
        /// Returns the free bytes on the drive named at the start of filename, or Int64.MaxValue
        /// when CheckSpaceBeforeExpand is off, so the size check in ExpandFilesFromStream then
        /// passes for any entry. The drive number comes from the upper-cased drive letter:
        /// "c:\out\a.txt" becomes "C:\OUT\A.TXT", and 'C' (code 67) minus 64 gives 3. A name
        /// without a letter and colon at the front leaves Drive at 0.
        /// </summary>
        internal long CheckDiskSpace(string filename)
        {
            int Drive;
            long free;
            long result;

            result = Int64.MaxValue;
            if (CheckSpaceBeforeExpand)
            {
                Drive = 0;
                filename = Elrevia.Vcl.Units.SysUtils.UpperCase(filename);
                if ((filename!=null ? filename.Length : 0) > 1 && filename[1] == ':')
                    Drive = filename[0] - 64;
                free = DiskFree((byte) Drive);
                // Only a reported value below Int64.MaxValue replaces the default; that value is
                // returned as it came from DiskFree.
                if (free < Int64.MaxValue)
                    result = free;
            }
            return result;
        }

        /// <summary>
        /// Stores the target path with a trailing Slash so later code can join it directly to a
        /// stored name. _Copy here takes the last character (start at Length, count 1): "out" ends
        /// in 't', so Slash is appended, while a path already ending in Slash, or an empty path, is
        /// stored unchanged.
        /// </summary>
        internal void SetTargetPath([System.Runtime.InteropServices.In] string path)
        {
            FTargetPath = path;
            if (Elrevia.Delphi.Units.System.stringcompare(path, "", false) != 0)
                if (Elrevia.Delphi.Units.System.stringcompare(Elrevia.Delphi.Units.System._Copy(path, path!=null ? path.Length : 0, 1), global::Compress.Units.Compress.Slash.ToString(), false) != 0)
                    FTargetPath = path + global::Compress.Units.Compress.Slash;
        }

        /// <summary>
        /// Turns FCompressedToPercentage, the value last set from CalcPercentage(compressed size,
        /// full size), into its complement: a stored 40 gives 60, and the 100 that Compress starts
        /// from gives 0.
        /// </summary>
        internal int GetCompressedPercentage()
        {
            int result;

            result = 100 - FCompressedToPercentage;
            return result;
        }

        /// <summary>
        /// Runs one built-in coder from instream into outstream through the instance's Global state
        /// and returns the coder's BytesOut count. It primes Global with fresh 8192-byte buffers,
        /// the output cap, cleared checksums and the four key bytes, picks the coder from mode and
        /// CompressionMethod, flushes what is left in the out buffer, and then empties both
        /// buffers. Sourcesize becomes Readsize; destSize reaches only the LZH expanders. coCustom
        /// matches no case, so such a call only flushes and reports.
        /// </summary>
        internal long ProcessStreams(Elrevia.Vcl.TStream outstream, Elrevia.Vcl.TStream instream, long Sourcesize, long destSize, TCompressionMethod CompressionMethod, ref int checksum, TCProcessMode mode, bool Encrypted)
        {
            long result; // Local
            TCompThreadSafety OutOfAndToBuff; // Local
            int i; // Local
            int P; // Local

            result = 0L;
            // The progress handler is copied into Global on every call, null included, so the
            // coders working on Global never see a handler left over from an earlier call.
            Global.GlobalFOnShowProgress = FOnShowProgress;
            if (FOnShowProgress != null)
            {
                // A handler that sets P to -1 on the opening 0% call cancels before any byte is
                // touched; the method then returns 0.
                P = 0;
                FOnShowProgress(ref P);
                if (P == -1)
                    return result;
            }
            // OutOfAndToBuff is another reference to Global, so each assignment below changes
            // per-instance state; two overlapping calls on one TCompress would share the same
            // buffers and counters.
            OutOfAndToBuff = Global;

            OutOfAndToBuff.source = instream;
            OutOfAndToBuff.dest = outstream;
            {
                // Give inBuffer a new 8192-byte array. The old buffers are emptied in the finally
                // block below, so normally nothing is copied, and inBuffPos = 0 marks the buffer
                // as holding no data.
                byte[] _copy1 = OutOfAndToBuff.inBuffer;
                int _newLength1 = 8192;
                byte[] _newArray1 = new byte[_newLength1 < 0 ? 0 : _newLength1];
                byte[] _copy2 = _newArray1;
                if (_newLength1 > 0 && _copy1 != null)
                {
                    int _minLen2 = _copy1.Length;
                    if (_minLen2 > _newLength1)
                        _minLen2 = _newLength1;
                    if (_minLen2 > 0)
                        Array.Copy(_copy1, _copy2, _minLen2);
                }
                OutOfAndToBuff.inBuffer = _newArray1;
            }
            OutOfAndToBuff.inBuffPos = 0;
            {
                // The output buffer is set up the same way, 8192 bytes with write position 0.
                byte[] _copy1 = OutOfAndToBuff.outBuffer;
                int _newLength1 = 8192;
                byte[] _newArray1 = new byte[_newLength1 < 0 ? 0 : _newLength1];
                byte[] _copy2 = _newArray1;
                if (_newLength1 > 0 && _copy1 != null)
                {
                    int _minLen2 = _copy1.Length;
                    if (_minLen2 > _newLength1)
                        _minLen2 = _newLength1;
                    if (_minLen2 > 0)
                        Array.Copy(_copy1, _copy2, _minLen2);
                }
                OutOfAndToBuff.outBuffer = _newArray1;
            }
            OutOfAndToBuff.outBuffPos = 0;
            // Clear end-of-input, run-length, checksum and byte-count state so nothing carries
            // over from the previous call.
            OutOfAndToBuff.InputEOF = false;
            OutOfAndToBuff.lastch = (Elrevia.Delphi.AnsiChar) 0;
            OutOfAndToBuff.inRepeat = false;
            OutOfAndToBuff.DupCount = 0;
            OutOfAndToBuff.Readsize = Sourcesize;
            OutOfAndToBuff.lChunk = 8192L;
            OutOfAndToBuff.InChecksum = 0;
            OutOfAndToBuff.Outchecksum = 0;
            OutOfAndToBuff.BytesIn = 0L;
            // The output cap is unlimited when expanding and Sourcesize minus
            // FMustCompressByAtLeast when compressing. With a 1000-byte input and the 21-byte
            // margin Compress sets, at most 979 coded bytes may be written, so body plus header
            // never exceeds the input; Compress catches EUnableToCompress and redoes the work as
            // coNone.
            if (mode == TCProcessMode.cmExpand)
                OutOfAndToBuff.MaxNumberOfBytesToWrite = Int64.MaxValue;
            else
                OutOfAndToBuff.MaxNumberOfBytesToWrite = Sourcesize - FMustCompressByAtLeast;
            // Output is encrypted when compressing with a nonzero Key; input is decrypted when
            // expanding only if the Key is nonzero and the caller reports the data as stored
            // encrypted.
            OutOfAndToBuff.EncryptingOut = mode == TCProcessMode.cmCompress && Key != 0 ? true : false;
            OutOfAndToBuff.EncryptingIn = mode == TCProcessMode.cmExpand && Key != 0 && Encrypted ? true : false;
            // Key is split into four bytes, lowest first: Key 0x01020304 gives EncryptCodes 0x04,
            // 0x03, 0x02, 0x01.
            i = Key;
            OutOfAndToBuff.EncryptCodes[0] = (byte)i;
            OutOfAndToBuff.EncryptCodes[1] = (byte)(i >> 8);
            OutOfAndToBuff.EncryptCodes[2] = (byte)(i >> 16);
            OutOfAndToBuff.EncryptCodes[3] = (byte)(i >> 24);
            OutOfAndToBuff.EncryptCounter = 0;
            try
            {
                if (mode == TCProcessMode.cmCompress)
                {
                    // BytesOut starts at 0 when compressing and at 1 when expanding; the value
                    // returned is whatever the coder leaves there.
                    OutOfAndToBuff.BytesOut = 0L;
                    switch (CompressionMethod)
                    {
                        case TCompressionMethod.coNone: OutOfAndToBuff.CopyWithCRC(); break;
                        case TCompressionMethod.coRLE: OutOfAndToBuff.CompressRLE(); break;
                        case TCompressionMethod.coLZH: OutOfAndToBuff.CompressLZH(); break;
                        case TCompressionMethod.coLZH5: OutOfAndToBuff.CompressLZH5(); break;
                    }
                    // Compressing reports the checksum of the bytes read and expanding the
                    // checksum of the bytes written, so in both directions the checksum covers the
                    // uncompressed data and the two can be compared.
                    checksum = OutOfAndToBuff.InChecksum;
                }
                else
                {
                    OutOfAndToBuff.BytesOut = 1L;
                    switch (CompressionMethod)
                    {
                        case TCompressionMethod.coNone: OutOfAndToBuff.CopyWithCRC(); break;
                        case TCompressionMethod.coRLE: OutOfAndToBuff.ExpandRLE(); break;
                        case TCompressionMethod.coLZH: OutOfAndToBuff.ExpandLZH(destSize); break;
                        case TCompressionMethod.coLZH5: OutOfAndToBuff.ExpandLZH5(destSize); break;
                    }
                    checksum = OutOfAndToBuff.Outchecksum;
                }
                // Flush the bytes still waiting in outBuffer; without this the tail of the output
                // would be missing.
                if (OutOfAndToBuff.outBuffPos != 0)
                    OutOfAndToBuff.dest.WriteBuffer(OutOfAndToBuff.outBuffer, OutOfAndToBuff.outBuffPos);
            }
            finally
            {
                {
                    // Shrink both buffers to empty arrays whether or not the coder threw, so the
                    // 16 KB is not held between calls.
                    byte[] _copy1 = OutOfAndToBuff.inBuffer;
                    int _newLength1 = 0;
                    byte[] _newArray1 = new byte[_newLength1 < 0 ? 0 : _newLength1];
                    byte[] _copy2 = _newArray1;
                    if (_newLength1 > 0 && _copy1 != null)
                    {
                        int _minLen2 = _copy1.Length;
                        if (_minLen2 > _newLength1)
                            _minLen2 = _newLength1;
                        if (_minLen2 > 0)
                            Array.Copy(_copy1, _copy2, _minLen2);
                    }
                    OutOfAndToBuff.inBuffer = _newArray1;
                }
                {
                    byte[] _copy1 = OutOfAndToBuff.outBuffer;
                    int _newLength1 = 0;
                    byte[] _newArray1 = new byte[_newLength1 < 0 ? 0 : _newLength1];
                    byte[] _copy2 = _newArray1;
                    if (_newLength1 > 0 && _copy1 != null)
                    {
                        int _minLen2 = _copy1.Length;
                        if (_minLen2 > _newLength1)
                            _minLen2 = _newLength1;
                        if (_minLen2 > 0)
                            Array.Copy(_copy1, _copy2, _minLen2);
                    }
                    OutOfAndToBuff.outBuffer = _newArray1;
                }
            }
            // The closing 100% report runs only after a normal finish; an exception skips it.
            P = 100;
            if (FOnShowProgress != null)
                FOnShowProgress(ref P);
            result = OutOfAndToBuff.BytesOut;
            return result;
        }

        /// <summary>
        /// Matches a file name against a mask by splitting both, lowercased, into base name and
        /// extension and requiring WildMatch to accept both pairs. With mask "*.txt" and file
        /// "Readme.TXT" the pairs are "readme" against "*" and ".txt" against ".txt". A mask
        /// without an extension gets "*" as its extension pattern, and a file without one gets ".",
        /// so "Makefile" is tested as "makefile" plus ".".
        /// </summary>
        internal bool MatchFileName([System.Runtime.InteropServices.In] string Filename, [System.Runtime.InteropServices.In] string FilenameMask)
        {
            bool result; // Local
            string ext, fl, mask, maskExt; // Local

            maskExt = Elrevia.Vcl.Units.SysUtils.ExtractFileExt(Elrevia.Vcl.Units.SysUtils.AnsiLowerCase(FilenameMask));
            // _Copy is 1-based here: it keeps the first Length minus extension-length characters,
            // the part before the extension's dot.
            mask = Elrevia.Vcl.Units.SysUtils.AnsiLowerCase(Elrevia.Delphi.Units.System._Copy(FilenameMask, 1, (FilenameMask!=null ? FilenameMask.Length : 0) - (maskExt!=null ? maskExt.Length : 0)));
            if (Elrevia.Delphi.Units.System.stringcompare(maskExt, "", false) == 0)
                maskExt = "*";
            ext = Elrevia.Vcl.Units.SysUtils.ExtractFileExt(Elrevia.Vcl.Units.SysUtils.AnsiLowerCase(Filename));
            fl = Elrevia.Vcl.Units.SysUtils.AnsiLowerCase(Elrevia.Delphi.Units.System._Copy(Filename, 1, (Filename!=null ? Filename.Length : 0) - (ext!=null ? ext.Length : 0)));
            if (Elrevia.Delphi.Units.System.stringcompare(ext, "", false) == 0)
                ext = ".";
            result = !global::Compress.Units.Compress.WildMatch(fl, mask) || !global::Compress.Units.Compress.WildMatch(ext, maskExt) ? false : true;
            return result;
        }

        /// <summary>
        /// Case-insensitive membership test through CompareText: true at the first equal entry,
        /// false for an empty list or no match.
        /// </summary>
        internal bool FileInList(Elrevia.Vcl.TStringList whichFiles, string filename)
        {
            bool result; // Local
            int Ix, c; // Local

            result = true;
            c = whichFiles.Count - 1;
            for (Ix = 0; Ix <= c; Ix++)
            {
                if (Elrevia.Vcl.Units.SysUtils.CompareText(filename, whichFiles.get_Strings(Ix)) == 0)
                    return result;
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Copies each entry of the archive fromfile into destfile unless its name is in notfiles,
        /// then rewrites destfile's header with the summed full sizes. Entries are copied byte for
        /// byte (header, name, coded data), so nothing is decoded and no key is needed. A destfile
        /// that already holds a header is appended to; otherwise the source header is taken over
        /// with its size reset. CompressFiles uses this to carry old entries over behind new ones,
        /// and DeleteFiles to drop entries.
        /// </summary>
        protected internal void AppendFilesExcept([System.Runtime.InteropServices.In] string destfile, [System.Runtime.InteropServices.In] string fromfile, Elrevia.Vcl.TStringList notfiles)
        {
            TCompressHeader srcHdr = default(TCompressHeader), destHdr = default(TCompressHeader); // Local
            TCompressedFileHeader Fhdr = default(TCompressedFileHeader); // Local
            string Filename = null; // Local

            srcHdr.__Initialize__();
            destHdr.__Initialize__();
            var srcStream = new TFileStream(fromfile, (ushort) 0x10);
            TFileStream destStream;
            if (Elrevia.Vcl.Units.SysUtils.FileExists(destfile))
                destStream = new TFileStream(destfile, (ushort) 0x12);
            else
                destStream = new TFileStream(destfile, (ushort) 0xffff);
            try
            {
                // 46 is the 21-byte archive header plus the 25-byte shortest entry header; a
                // shorter source holds no entry and nothing is copied.
                if (srcStream.Size > 46L)
                {
                    ReadHeader(srcStream, ref srcHdr);
                    // More than 21 bytes means destfile already has a header: read it so its size
                    // is carried forward, and seek to the end so the copied entries follow the
                    // existing ones.
                    if (destStream.Size > 21L)
                    {
                        ReadHeader(destStream, ref destHdr);
                        destStream.Seek(0L, Elrevia.Vcl.TSeekOrigin.soEnd);
                    }
                    else
                    {
                        // Otherwise destfile starts with the source's header, with Fullsize zeroed
                        // so it counts only what this call copies.
                        destHdr = srcHdr;
                        destHdr.CopyArrays();
                        destHdr.Fullsize = 0L;
                        WriteHeader(destStream, ref destHdr);
                    }
                    // GetFileHeader reads the next entry header and its name, leaving the stream
                    // at the coded data; each branch then moves past exactly CompressedSize bytes,
                    // by copying or by seeking, so the next call lands on the next entry.
                    while (GetFileHeader(srcStream, ref Fhdr, ref Filename))
                    {
                        if (!FileInList(notfiles, Filename))
                        {
                            PutFileHeader(destStream, ref Fhdr, Filename);
                            if (Fhdr.CompressedSize > 0L)
                                destStream.CopyFrom(srcStream, Fhdr.CompressedSize);
                            // Only copied entries add to the new total.
                            destHdr.Fullsize = destHdr.Fullsize + Fhdr.Fullsize;
                        }
                        else
                            srcStream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent);
                    }
                    // Rewrite the header at offset 0 with the final total; for a caMulti header
                    // WriteHeader writes 21 bytes, the length already there, so the entries after
                    // it stay intact.
                    destStream.Seek(0L, Elrevia.Vcl.TSeekOrigin.soBeginning);
                    WriteHeader(destStream, ref destHdr);
                }
            }
            finally
            {
                destStream.Free();
                srcStream.Free();
            }
        }

        /// <summary>
        /// Fills a header in memory; nothing is written here. ComId gets the fixed signature and
        /// ComMethodId the method code, each cut to its array's length by Move. A caMulti size
        /// above 2147483647 is kept as 0, which the archive readers treat as no size limit. Locked
        /// becomes 2 when a Key is set, the marker DoExpand takes as encrypted data.
        /// </summary>
        protected internal void SetHeader(ref TCompressHeader hdr, string cID, TCompressArchiveType aType, long size)
        {
            string S1;

            S1 = "DRALEZA\u001a";
            Move(S1, ref hdr.ComId);
            Move(cID, ref hdr.ComMethodId);
            if (size > 2147483647L && aType == TCompressArchiveType.caMulti)
                hdr.Fullsize = 0L;
            else
                hdr.Fullsize = size;
            hdr.ArchiveType = aType;
            hdr.Checksum = 0;
            hdr.Locked = 0;
            if (Key != 0)
                hdr.Locked = 2;
        }

        /// <summary>
        /// Writes an entry header followed by the name's bytes, after setting FileNameLength to the
        /// name's character count cast to short. Header length plus that count is what
        /// ScanCompressedStream steps back over to find the entry's start. Fhdr is passed by ref,
        /// so the 0x80 flag WriteFileHeader may add stays in the caller's copy.
        /// </summary>
        protected internal void PutFileHeader(Elrevia.Vcl.TStream Stream, ref TCompressedFileHeader Fhdr, [System.Runtime.InteropServices.In] string Filename)
        {
            Fhdr.FileNameLength = (short) (Filename!=null ? Filename.Length : 0);
            WriteFileHeader(Stream, ref Fhdr);
            Stream.WriteBuffer(Elrevia.Delphi.Units.System.BytesOf(Filename), Filename!=null ? Filename.Length : 0);
        }

        /// <summary>
        /// Reads and checks an archive header at the stream's current position; when fewer bytes
        /// remain than a header needs, it instead fills hdr in memory as a new caMulti header with
        /// CID as its method. A valid header starts with the first five characters of the signature
        /// and is caMulti, else EInvalidHeader or EInvalidHeaderArchiveType is thrown. On success
        /// CID is replaced by the stored method code and passed to Recognize, whose result is
        /// dropped; an unknown code therefore throws EUnrecognizedCompressionMethod here.
        /// </summary>
        protected internal void CheckHeader(Elrevia.Vcl.TStream compressedFile, ref TCompressHeader hdr, ref string CID)
        {
            int cidLength; // Local

            // CID is first sized to IntPtr.Size characters (4 or 8), padded with spaces or cut;
            // when a header is read, Move rebuilds it entirely from ComMethodId.
            cidLength = System.IntPtr.Size;
            if (CID == null)
                CID = string.Empty;
            if (cidLength > CID.Length)
                CID = CID.PadRight(cidLength);
            else
                CID = CID.Substring(0, cidLength);
            // For the freshly initialized hdr SizeOfHeader gives the 21-byte minimum unless hdr
            // already carries a large non-caMulti size.
            if (compressedFile.Size - compressedFile.Position >= SizeOfHeader(hdr))
            {
                ReadHeader(compressedFile, ref hdr);
                if (Elrevia.Delphi.Units.System.stringcompare(Elrevia.Delphi.Units.System._Copy(hdr.ComId, 0, 5), "DRALEZA\u001a".Substring(0, 5), false) != 0)
                    throw new EInvalidHeader("Can't recognize compressed file header");
                if (hdr.ArchiveType != TCompressArchiveType.caMulti)
                    throw new EInvalidHeaderArchiveType("Archive type must be caMulti");
                Move(hdr.ComMethodId, ref CID);
                Recognize(CID);
            }
            else
            {
                SetHeader(ref hdr, CID, TCompressArchiveType.caMulti, 0L);
            }
        }

        /// <summary>
        /// Reads the header field by field and returns the number of bytes read: 21 normally, 25
        /// with the extension. Layout: 5 signature bytes, 3 method bytes, 4 bytes holding the
        /// size's low 31 bits, 1 archive-type byte, a 4-byte checksum and a 4-byte lock word. Bit
        /// 0x80 of the lock word announces four more bytes holding the size's high part.
        /// </summary>
        protected internal int ReadHeader(Elrevia.Vcl.TStream Stream, ref TCompressHeader hdr)
        {
            int result; // Local
            int j; // Local
            int hiBits = 0, hdrFullsize_ = 0; // Local
            byte archiveType_ = 0; // Local

            result = 0;
            for (j = 0; j < 5; j++)
                result = result + Stream.Read(ref hdr.ComId[j], 1);
            for (j = 0; j < 3; j++)
                result = result + Stream.Read(ref hdr.ComMethodId[j], 1);
            result = result + Stream.Read(ref hdrFullsize_, 4);
            hdr.Fullsize = hdrFullsize_;
            result = result + Stream.Read(ref archiveType_, 1);
            hdr.ArchiveType = (TCompressArchiveType) archiveType_;
            result = result + Stream.Read(ref hdr.Checksum, 4) + Stream.Read(ref hdr.Locked, 4);
            // The high part is rebuilt by shifting 31 bits, mirroring WriteHeader: 3,000,000,000
            // is stored as low 852,516,352 and high 1, and 2,147,483,648 (1 << 31) plus
            // 852,516,352 gives it back.
            if ((hdr.Locked & 0x80) != 0)
            {
                result = result + Stream.Read(ref hiBits, 4);
                hdr.Fullsize = ((long) hiBits << 31) + hdr.Fullsize;
            }
            return result;
        }

        /// <summary>
        /// Writes hdr in the layout ReadHeader expects and returns the bytes written. Sizes up to
        /// 2147483647 fit the 31-bit field and take 21 bytes. A caMulti header never grows: a
        /// larger size is written as 0. Any other type with a larger size gets bit 0x80 set in
        /// Locked, in hdr itself since it is passed by ref, and Fullsize &gt;&gt; 31 appended as
        /// four more bytes, 25 in all.
        /// </summary>
        protected internal int WriteHeader(Elrevia.Vcl.TStream Stream, ref TCompressHeader hdr)
        {
            int result; // Local
            int HiBits; // Local

            if (hdr.Fullsize <= 2147483647L || hdr.ArchiveType == TCompressArchiveType.caMulti)
            {
                if (hdr.Fullsize > 2147483647L && hdr.ArchiveType == TCompressArchiveType.caMulti)
                    hdr.Fullsize = 0L;
                result = WriteHeaderFields(Stream, ref hdr);
            }
            else
            {
                hdr.Locked = hdr.Locked | 0x80;
                result = WriteHeaderFields(Stream, ref hdr);
                HiBits = (int) (hdr.Fullsize >> 31);
                result = result + Stream.Write(HiBits, 4);
            }
            return result;
        }

        /// <summary>
        /// Reads an entry header: 2-byte name length, 4-byte date, 2-byte attributes, full and
        /// compressed sizes as 4-byte low 31-bit parts, a method byte, a 4-byte checksum and a
        /// 4-byte lock word, 25 bytes in all. With bit 0x80 in the lock word two 4-byte high parts
        /// follow, full size first, for 33 bytes, as SizeOfFileHeader predicts. The name itself is
        /// not read here.
        /// </summary>
        protected internal int ReadFileHeader(Elrevia.Vcl.TStream Stream, ref TCompressedFileHeader Fhdr)
        {
            int result; // Local
            int hiBits = 0, Fhdr_Fullsize_ = 0; // Local
            byte Fhdr_CompressedMode_ = 0; // Local

            result = Stream.Read(ref Fhdr.FileNameLength, 2) + Stream.Read(ref Fhdr.DateTime, 4) + Stream.Read(ref Fhdr.Attributes, 2);
            result = result + Stream.Read(ref Fhdr_Fullsize_, 4);
            Fhdr.Fullsize = Fhdr_Fullsize_;
            // The same temporary now receives the compressed size's low part.
            result = result + Stream.Read(ref Fhdr_Fullsize_, 4);
            Fhdr.CompressedSize = Fhdr_Fullsize_;
            result = result + Stream.Read(ref Fhdr_CompressedMode_, 1);
            Fhdr.CompressedMode = (TCompressionMethod) Fhdr_CompressedMode_;
            result = result + Stream.Read(ref Fhdr.Checksum, 4) + Stream.Read(ref Fhdr.Locked, 4);
            if ((Fhdr.Locked & 0x80) != 0)
            {
                result = result + Stream.Read(ref hiBits, 4);
                Fhdr.Fullsize = ((long) hiBits << 31) + Fhdr.Fullsize;
                result = result + Stream.Read(ref hiBits, 4);
                Fhdr.CompressedSize = ((long) hiBits << 31) + Fhdr.CompressedSize;
            }
            return result;
        }

        /// <summary>
        /// Writes the entry header in ReadFileHeader's layout. Only a Fullsize above 2147483647
        /// selects the 33-byte form: bit 0x80 is then set in Fhdr.Locked, which the caller keeps
        /// through ref, and the high parts of both sizes follow, full size first. Since the choice
        /// rests on Fullsize alone, rewriting a header with an unchanged Fullsize produces the same
        /// length as the first write.
        /// </summary>
        protected internal int WriteFileHeader(Elrevia.Vcl.TStream Stream, ref TCompressedFileHeader Fhdr)
        {
            int Fhdr_CompressedSize_, result; // Local
            int HiBits; // Local

            if (Fhdr.Fullsize <= 2147483647L)
            {
                result = WriteFileHeaderFields(Stream, ref Fhdr);
            }
            else
            {
                Fhdr.Locked = Fhdr.Locked | 0x80;
                result = WriteFileHeaderFields(Stream, ref Fhdr);
                HiBits = (int) (Fhdr.Fullsize >> 31);
                result = result + Stream.Write(HiBits, 4);
                Fhdr_CompressedSize_ = (int) (Fhdr.CompressedSize >> 31);
                result = result + Stream.Write(Fhdr_CompressedSize_, 4);
            }
            return result;
        }

        /// <summary>
        /// Predicts the length WriteHeader will produce: 21 bytes for a caMulti header or a size up
        /// to 2147483647, otherwise 25. hdr arrives as a copy, so CopyArrays here acts only on that
        /// copy.
        /// </summary>
        protected internal int SizeOfHeader(TCompressHeader hdr)
        {
            int result;

            hdr.CopyArrays();
            if (hdr.Fullsize <= 2147483647L || hdr.ArchiveType == TCompressArchiveType.caMulti)
                result = 21;
            else
                result = 25;
            return result;
        }

        /// <summary>
        /// Predicts WriteFileHeader's length from Fullsize alone, 25 bytes or 33 above 2147483647;
        /// CompressStreamToArchiveStream and ScanCompressedStream use it to find where an entry's
        /// name and data begin.
        /// </summary>
        protected internal int SizeOfFileHeader(TCompressedFileHeader Fhdr)
        {
            int result;

            if (Fhdr.Fullsize <= 2147483647L)
                result = 25;
            else
                result = 33;
            return result;
        }

        /// <summary>
        /// Copies characters into a fixed char array, keeping each character's low byte. Copying
        /// stops at the shorter of the two, so a long source is cut and slots past a short source
        /// keep their old contents: the 8-character signature copied into a 5-element array keeps
        /// its first five characters. A null source copies nothing.
        /// </summary>
        protected internal void Move(string source, ref Elrevia.Delphi.AnsiChar[] dest)
        {
            int j, _one_; // Local

            _one_ = Math.Min(source!=null ? source.Length : 0, dest.Length);
            for (j = 0; j < _one_; j++)
                dest[j] = (Elrevia.Delphi.AnsiChar) (byte) source[j];
        }

        /// <summary>
        /// Rebuilds dest from every element of a clone of source, one character each; dest's old
        /// value and length are discarded, so a 3-element array always yields 3 characters, zero
        /// bytes included.
        /// </summary>
        protected internal void Move(Elrevia.Delphi.AnsiChar[] source, ref string dest)
        {
            int j, _one_; // Local

            source = (Elrevia.Delphi.AnsiChar[]) source.Clone();
            dest = "";
            _one_ = source!=null ? source.Length : 0;
            for (j = 0; j < _one_; j++)
                dest = dest + Elrevia.Delphi.Units.System.ChrW(source[j]);
        }

        /// <summary>
        /// Creates the component through the helper and the TCompThreadSafety object that
        /// ProcessStreams refills on every call; Dispose frees it.
        /// </summary>
        public TCompress(System.ComponentModel.Component AOwner)
        {
            Elrevia.Vcl.TComponentHelper.Create(this, AOwner);
            Global = new TCompThreadSafety();
        }

        public virtual void Dispose()
        {
            // Disposed_ makes repeated calls harmless: Global is freed and the base disposed only
            // the first time.
            if (!Disposed_)
            {
                Global.Free();
                base.Dispose();
                Disposed_ = true;
            }
        }

        /// <summary>
        /// Drive is the number CheckDiskSpace derives from a drive letter, or 0 when the name had
        /// none.
        /// </summary>
        public long DiskFree(byte Drive)
        {
            long result;

            result = Elrevia.Vcl.Units.SysUtils.DiskFree(Drive);
            return result;
        }

        /// <summary>
        /// Compresses a string into a string of coded bytes through ProcessString; when Compress
        /// ends with coNone and Key is 0 it writes no header, so the bytes come back as they went
        /// in.
        /// </summary>
        public string CompressString([System.Runtime.InteropServices.In] string unCompressedString, TCompressionMethod compressionMethod)
        {
            string result;

            result = ProcessString(unCompressedString, compressionMethod, TCProcessMode.cmCompress);
            return result;
        }

        /// <summary>
        /// The coNone passed here has no effect: ProcessString does not forward the method when
        /// expanding.
        /// </summary>
        public string ExpandString([System.Runtime.InteropServices.In] string CompressedString)
        {
            string result;

            result = ProcessString(CompressedString, TCompressionMethod.coNone, TCProcessMode.cmExpand);
            return result;
        }

        /// <summary>
        /// Compresses from the input's current position to its end and returns the coded byte
        /// count, timing the run in FCompressionTime. coCustom goes to the OnCompress handler,
        /// which may set CompressID, the result and the checksum; with no handler nothing is
        /// written and 0 is returned. Key is added to the checksum afterwards, so a data checksum
        /// of 1000 with Key 5 is stored as 1005, which DoExpand checks for locked data.
        /// </summary>
        public long DoCompress(Elrevia.Vcl.TStream compressedStream, Elrevia.Vcl.TStream uncompressedStream, TCompressionMethod compressionMethod, ref string CompressID, ref int checksum)
        {
            long result; // Local

            FCompressionTime = Elrevia.Vcl.Units.Windows.GetTickCount();
            result = 0L;
            if (compressionMethod == TCompressionMethod.coCustom)
            {
                checksum = 0;
                if (FOnCompress != null)
                    FOnCompress(compressedStream, uncompressedStream, ref CompressID, ref result, ref checksum);
            }
            else
                result = ProcessStreams(compressedStream, uncompressedStream, uncompressedStream.Size - uncompressedStream.Position, 0L, compressionMethod, ref checksum, TCProcessMode.cmCompress, false);
            checksum = checksum + Key;
            FCompressionTime = Elrevia.Vcl.Units.Windows.GetTickCount() - FCompressionTime;
            return result;
        }

        /// <summary>
        /// Decodes compressedsize bytes into expandedStream and checks the result against checksum.
        /// The low seven bits of FLocked are the lock marker, while bit 0x80 only flags the long
        /// header form: any nonzero marker requires a Key, and the value 2 also turns on
        /// decryption. A mismatch passes only for coNone with a stored checksum of 0, the case
        /// Expand produces for data without a header. Locked data passes when expchecksum plus Key
        /// equals the stored value, else EInvalidKey; unlocked data raises EBadChecksum.
        /// </summary>
        public void DoExpand(Elrevia.Vcl.TStream expandedStream, Elrevia.Vcl.TStream unexpandedStream, long compressedsize, long fullsize, int checksum, TCompressionMethod compressionMethod, [System.Runtime.InteropServices.In] string CompressID, int FLocked)
        {
            int expchecksum; // Local

            if ((FLocked & 0x7f) > 0 && Key == 0)
                throw new EInvalidKey("File locked -- valid key required");
            expchecksum = 0;
            FCompressionTime = Elrevia.Vcl.Units.Windows.GetTickCount();
            if (compressionMethod == TCompressionMethod.coCustom)
            {
                // A custom expander reports its checksum through expchecksum, which starts at 0.
                if (FOnExpand != null)
                    FOnExpand(expandedStream, unexpandedStream, compressedsize, fullsize, CompressID, ref expchecksum);
            }
            else
                try
                {
                    ProcessStreams(expandedStream, unexpandedStream, compressedsize, fullsize, compressionMethod, ref expchecksum, TCProcessMode.cmExpand, (FLocked & 0x7f) == 2);
                }
                catch (ELZHBadDecodeTable)
                {
                    if ((FLocked & 0x7f) > 0)
                        throw new EInvalidKey("File locked -- valid key required");
                    throw;
                }
            FCompressionTime = Elrevia.Vcl.Units.Windows.GetTickCount() - FCompressionTime;
            // With Key 5 and a data checksum of 1000 stored as 1005, a correct expansion yields
            // 1000, and 1000 + 5 = 1005 passes. Data written with Key 0 passes at the first
            // comparison, since stored and computed values are equal.
            if (expchecksum != checksum)
                if (checksum != 0 || compressionMethod != TCompressionMethod.coNone)
                {
                    if ((FLocked & 0x7f) > 0)
                        if (expchecksum + Key == checksum)
                        {
                            // Accepted locked data returns here; FCompressionTime has already been
                            // set.
                            return;
                        }
                        else
                            throw new EInvalidKey("File locked -- valid key required");
                    throw new EBadChecksum("Bad checksum during expansion -- data may be invalid");
                }
        }

        /// <summary>
        /// Maps a stored method code to a TCompressionMethod by comparing it with CompressionCodes,
        /// starting at coNone and stopping before the value 5. An unmatched code is offered to
        /// OnRecognize, and a handler that sets found gets coCustom; otherwise
        /// EUnrecognizedCompressionMethod is thrown with the code in its message.
        /// </summary>
        public TCompressionMethod Recognize([System.Runtime.InteropServices.In] string cID)
        {
            TCompressionMethod result; // Local

            result = TCompressionMethod.coNone;
            do {
                if (Elrevia.Delphi.Units.System.stringcompare(cID, global::Compress.Units.Compress.CompressionCodes[(int) result], false) == 0)
                {
                    return result;
                }
                // Step to the next method through its byte value.
                result = (TCompressionMethod) (byte) ((byte) result + 1);
            } while ((byte) result != 5);
            if (FOnRecognize != null)
            {
                bool found; // Local
                found = false;
                FOnRecognize(cID, ref found);
                if (found)
                {
                    result = TCompressionMethod.coCustom;
                    return result;
                }
            }
            throw new EUnrecognizedCompressionMethod("Unrecognized compression method: \"" + cID + "\" in header");
        }

        /// <summary>
        /// Writes uncompressedStream, from its position to its end, to compressedStream at its
        /// position, with a caSingle header in front unless the method ends up coNone with Key 0;
        /// then the data is copied with no header. The header is written first with size and
        /// method, the data follows, and then the header is rewritten in place with the final
        /// method code and checksum, leaving the stream at the end of the data. When the coder
        /// raises EUnableToCompress, the work is redone as coNone from the original positions.
        /// </summary>
        public void Compress(Elrevia.Vcl.TStream compressedStream, Elrevia.Vcl.TStream uncompressedStream, TCompressionMethod compressionMethod)
        {
            long startPos, endPos, compressedsize_, inPos; // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            int checksum; // Local
            string CID; // Local

            hdr.__Initialize__();
            FCompressedToPercentage = 100;
            // coCustom with no OnCompress handler falls back to coNone.
            if (compressionMethod == TCompressionMethod.coCustom && FOnCompress == null)
                compressionMethod = TCompressionMethod.coNone;
            startPos = compressedStream.Position;
            inPos = uncompressedStream.Position;
            // Inputs under 21 bytes, the header's own size, are stored as coNone; with Key 0 that
            // also means no header, so a 15-byte input stays 15 bytes.
            if (uncompressedStream.Size - inPos < 21L)
                compressionMethod = TCompressionMethod.coNone;
            CID = "";
            // A header is written for any real method, and for coNone with a Key so the lock
            // marker and checksum travel with the data.
            if (compressionMethod != TCompressionMethod.coNone || Key != 0)
            {
                CID = global::Compress.Units.Compress.CompressionCodes[(int) compressionMethod];
                SetHeader(ref hdr, CID, TCompressArchiveType.caSingle, uncompressedStream.Size - inPos);
                WriteHeader(compressedStream, ref hdr);
                // The 21-byte margin makes ProcessStreams cap the coded body at input size minus
                // 21, so body plus header never exceeds the input; plain storing has no cap.
                if (compressionMethod != TCompressionMethod.coNone)
                    FMustCompressByAtLeast = 21L;
                else
                    FMustCompressByAtLeast = 0L;
            }
            checksum = 0;
            try
            {
                try
                {
                    compressedsize_ = DoCompress(compressedStream, uncompressedStream, compressionMethod, ref CID, ref checksum);
                }
                catch (EUnableToCompress)
                {
                    // Fallback: clear the cap, switch to coNone and rewind the input. With a Key
                    // the header stays and output restarts just past it under the coNone code;
                    // without one output restarts at startPos and no header will be written.
                    FMustCompressByAtLeast = 0L;
                    compressionMethod = TCompressionMethod.coNone;
                    uncompressedStream.Seek(inPos, Elrevia.Vcl.TSeekOrigin.soBeginning);
                    if (Key != 0)
                    {
                        compressedStream.Seek(startPos + SizeOfHeader(hdr), Elrevia.Vcl.TSeekOrigin.soBeginning);
                        CID = global::Compress.Units.Compress.CompressionCodes[(int) compressionMethod];
                    }
                    else
                        compressedStream.Seek(startPos, Elrevia.Vcl.TSeekOrigin.soBeginning);
                    compressedsize_ = DoCompress(compressedStream, uncompressedStream, compressionMethod, ref CID, ref checksum);
                }
            }
            finally
            {
                // Clear the margin whatever happened, so the archive paths, which never set it,
                // run uncapped.
                FMustCompressByAtLeast = 0L;
            }
            if (compressionMethod != TCompressionMethod.coNone || Key != 0)
            {
                // Count the header in the output size before computing the percentage; an empty
                // input (Fullsize 0) leaves it at 100.
                compressedsize_ = compressedsize_ + SizeOfHeader(hdr);
                if (hdr.Fullsize > 0L)
                    FCompressedToPercentage = global::Compress.Units.Compress.CalcPercentage(compressedsize_, hdr.Fullsize);
                // Go back, rewrite the header with the final method code and checksum, and return
                // to the end of the data; Fullsize is unchanged, so the header keeps its length
                // and the data is not overwritten.
                endPos = compressedStream.Position;
                compressedStream.Seek(startPos, Elrevia.Vcl.TSeekOrigin.soBeginning);
                Move(CID, ref hdr.ComMethodId);
                hdr.Checksum = checksum;
                WriteHeader(compressedStream, ref hdr);
                compressedStream.Seek(endPos, Elrevia.Vcl.TSeekOrigin.soBeginning);
            }
        }

        /// <summary>
        /// Reverses Compress from the input's current position. A header starting with the
        /// signature's first five characters must be caSingle and supplies the method, checksum and
        /// lock marker, and the bytes after it are decoded. Input of 21 bytes or more without the
        /// signature is copied unchanged; shorter input goes to DoExpand as coNone with checksum 0
        /// and no lock. A TMemoryStream target is first enlarged by the stored full size.
        /// </summary>
        public void Expand(Elrevia.Vcl.TStream expandedStream, Elrevia.Vcl.TStream unexpandedStream)
        {
            TCompressHeader hdr = default(TCompressHeader); // Local
            string CID; // Local
            long pos, size_; // Local
            int checksum; // Local
            int cidLength; // Local
            TCompressionMethod compressionMethod; // Local

            hdr.__Initialize__();
            CID = null;
            checksum = 0;
            compressionMethod = TCompressionMethod.coNone;
            pos = unexpandedStream.Position;
            size_ = unexpandedStream.Size - pos;
            if (size_ >= 21L)
            {
                ReadHeader(unexpandedStream, ref hdr);
                if (Elrevia.Delphi.Units.System.stringcompare(Elrevia.Delphi.Units.System._Copy(hdr.ComId, 0, 5), "DRALEZA\u001a".Substring(0, 5), false) == 0)
                {
                    if (hdr.ArchiveType != TCompressArchiveType.caSingle)
                        throw new EInvalidHeaderArchiveType("Expand can't handle caMulti archive type in compressed header");
                    // CID is sized to IntPtr.Size before Move rebuilds it from ComMethodId.
                    cidLength = System.IntPtr.Size;
                    if (CID == null)
                        CID = string.Empty;
                    if (cidLength > CID.Length)
                        CID = CID.PadRight(cidLength);
                    else
                        CID = CID.Substring(0, cidLength);
                    Move(hdr.ComMethodId, ref CID);
                    compressionMethod = Recognize(CID);
                    checksum = hdr.Checksum;
                    // size_ becomes the coded byte count: the bytes left minus the header's 21 or
                    // 25.
                    size_ = size_ - SizeOfHeader(hdr);
                    if (expandedStream is TMemoryStream)
                        (expandedStream as TMemoryStream).SetSize(expandedStream.Size + hdr.Fullsize);
                }
                else
                {
                    // No signature: return to where reading began and copy everything as it is.
                    unexpandedStream.Seek(pos, Elrevia.Vcl.TSeekOrigin.soBeginning);
                    expandedStream.CopyFrom(unexpandedStream, size_);
                    return;
                }
            }
            else
                hdr.Locked = 0;
            DoExpand(expandedStream, unexpandedStream, size_, hdr.Fullsize, checksum, compressionMethod, CID, hdr.Locked);
        }

        /// <summary>
        /// Appends one archive entry at compressedStream's position: the entry header and name, the
        /// coded data, then the header rewritten with the real compressed size, method and lock
        /// marker. FHdr is a copy, so the caller's value is not changed, though DoCompress writes
        /// the checksum into this copy. cID goes to DoCompress, where only coCustom uses it. The
        /// stream ends at the end of the entry, and the compression percentage is updated.
        /// </summary>
        public void CompressStreamToArchiveStream(Elrevia.Vcl.TStream compressedStream, Elrevia.Vcl.TStream uncompressedStream, [System.Runtime.InteropServices.In] string Filename, TCompressedFileHeader FHdr, ref string cID, TCompressionMethod CompressionMode)
        {
            long endpos, insize, compressedsize_, startpos, destpos; // Local

            startpos = uncompressedStream.Position;
            insize = uncompressedStream.Size - startpos;
            destpos = compressedStream.Position;
            FHdr.Fullsize = insize;
            // Start with no lock bits so none from the caller's header leak into this entry.
            FHdr.Locked = 0;
            PutFileHeader(compressedStream, ref FHdr, Filename);
            try
            {
                compressedsize_ = DoCompress(compressedStream, uncompressedStream, CompressionMode, ref cID, ref FHdr.Checksum);
            }
            catch (EUnableToCompress)
            {
                CompressionMode = TCompressionMethod.coNone;
                // Fallback to coNone: output restarts right after the entry header and name, whose
                // length SizeOfFileHeader gives from the unchanged Fullsize, and input restarts at
                // its first byte.
                compressedStream.Seek(destpos + SizeOfFileHeader(FHdr) + FHdr.FileNameLength, Elrevia.Vcl.TSeekOrigin.soBeginning);
                uncompressedStream.Seek(startpos, Elrevia.Vcl.TSeekOrigin.soBeginning);
                compressedsize_ = DoCompress(compressedStream, uncompressedStream, CompressionMode, ref cID, ref FHdr.Checksum);
            }
            endpos = compressedStream.Position;
            FHdr.CompressedSize = compressedsize_;
            FHdr.CompressedMode = CompressionMode;
            // Mark the entry locked (2) when a Key was used; DoExpand then decrypts it and expects
            // the Key inside the checksum.
            if (Key != 0)
                FHdr.Locked = FHdr.Locked | 2;
            // Rewrite the header over the first one; Fullsize has not changed, so the length
            // matches and the name after it stays intact.
            compressedStream.Seek(destpos, Elrevia.Vcl.TSeekOrigin.soBeginning);
            WriteFileHeader(compressedStream, ref FHdr);
            compressedStream.Seek(endpos, Elrevia.Vcl.TSeekOrigin.soBeginning);
            // An empty input has no ratio and counts as 100.
            if (insize > 0L)
                FCompressedToPercentage = global::Compress.Units.Compress.CalcPercentage(compressedsize_, insize);
            else
                FCompressedToPercentage = 100;
        }

        /// <summary>
        /// Adds one stream as an entry to the archive file arcFile, creating the archive with an
        /// empty caMulti header when the file does not exist. An existing archive is checked by
        /// CheckHeader, which also replaces CID with the archive's stored code, and the new entry
        /// goes at its end. The header's Fullsize grows by the stream's remaining bytes and is
        /// rewritten at offset 0. The entry gets date and attributes 0, nothing checks for an entry
        /// with the same name, and a write error surfaces as EInsufficientDiskSpace.
        /// </summary>
        public void CompressStreamToArchive(string arcFile, Elrevia.Vcl.TStream uncompressedStream, [System.Runtime.InteropServices.In] string fileName, TCompressionMethod CompressionMode)
        {
            TFileStream Zipped; // Local
            string CID; // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            TCompressedFileHeader FHdr = default(TCompressedFileHeader); // Local

            hdr.__Initialize__();

            CID = global::Compress.Units.Compress.CompressionCodes[(int) CompressionMode];
            if (Elrevia.Vcl.Units.SysUtils.FileExists(arcFile))
            {
                Zipped = new TFileStream(arcFile, (ushort) 0x12);
                try
                {
                    CheckHeader(Zipped, ref hdr, ref CID);
                    Zipped.Seek(0L, Elrevia.Vcl.TSeekOrigin.soEnd);
                }
                catch (Exception)
                {
                    // Close the file before rethrowing a header error; the try below takes over
                    // the file only once this part succeeds.
                    Zipped.Free();
                    throw;
                }
            }
            else
            {
                Zipped = new TFileStream(arcFile, (ushort) 0xffff);
                SetHeader(ref hdr, CID, TCompressArchiveType.caMulti, 0L);
                WriteHeader(Zipped, ref hdr);
            }
            try
            {
                try
                {
                    FHdr.DateTime = 0;
                    FHdr.Attributes = 0;
                    hdr.Fullsize = hdr.Fullsize + (uncompressedStream.Size - uncompressedStream.Position);
                    CompressStreamToArchiveStream(Zipped, uncompressedStream, fileName, FHdr, ref CID, CompressionMode);
                    Move(CID, ref hdr.ComMethodId);
                    Zipped.Seek(0L, Elrevia.Vcl.TSeekOrigin.soBeginning);
                    WriteHeader(Zipped, ref hdr);
                }
                catch (EWriteError)
                {
                    throw new EInsufficientDiskSpace("Disk protected or full during compression");
                }
            }
            finally
            {
                Zipped.Free();
            }
        }

        /// <summary>
        /// Expands every entry of arcFile whose stored name equals fileName, ignoring case, into
        /// uncompressedStream; other entries are skipped by seeking over their data. Scanning stops
        /// when entries run out or the full sizes seen reach the header's Fullsize, except that a
        /// caMulti header with Fullsize 0 means read to the end. Entries sharing the name are all
        /// expanded, one after another, into the same stream.
        /// </summary>
        public void ExpandStreamFromArchive(string arcFile, Elrevia.Vcl.TStream uncompressedStream, string fileName)
        {
            TFileStream compressedstream; // Local
            long insize; // Local
            TCompressedFileHeader Fhdr = default(TCompressedFileHeader); // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            string Filename = null, CID = null; // Local

            hdr.__Initialize__();

            compressedstream = new TFileStream(arcFile, (ushort) 0x10);
            try
            {
                CheckHeader(compressedstream, ref hdr, ref CID);
                insize = 0L;
                // insize adds each visited entry's full size, expanded or skipped.
                for (; GetFileHeader(compressedstream, ref Fhdr, ref Filename) && (insize < hdr.Fullsize || hdr.ArchiveType == TCompressArchiveType.caMulti && hdr.Fullsize == 0L); insize += Fhdr.Fullsize)
                    if (Elrevia.Vcl.Units.SysUtils.CompareText(Filename, fileName) == 0)
                        DoExpand(uncompressedStream, compressedstream, Fhdr.CompressedSize, Fhdr.Fullsize, Fhdr.Checksum, Fhdr.CompressedMode, CID, Fhdr.Locked);
                    else
                        compressedstream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent);
            }
            finally
            {
                compressedstream.Free();
            }
        }

        /// <summary>
        /// Writes an archive to dest: a caMulti header at dest's position, one entry per file named
        /// in whichfiles, and finally the header again with the summed input sizes and the last
        /// method code. Each list item is replaced by the name actually stored; files dropped by
        /// OnCheckFile, or failing to open while ExceptionOnFileError is off, are deleted from the
        /// list. On return the list names exactly the entries written, unless OnCheckFile answered
        /// "*", which leaves the unvisited names after that point in place.
        /// </summary>
        public long CompressFilesToStream(Elrevia.Vcl.TStream dest, ref Elrevia.Vcl.TStringList whichfiles, TCompressionMethod CompressionMode)
        {
            long result; // Local

            TFileStream inStream; // Local
            string filename_, storedFilename, tmp; // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            string CID; // Local
            long total; // Local
            TCompressedFileHeader Fhdr = default(TCompressedFileHeader); // Local
            long destpos; // Local

            hdr.__Initialize__();

            destpos = dest.Position;
            inStream = null;
            CID = global::Compress.Units.Compress.CompressionCodes[(int) CompressionMode];
            total = 0L;
            SetHeader(ref hdr, CID, TCompressArchiveType.caMulti, 0L);
            WriteHeader(dest, ref hdr);
            int I = 0;
            while (I < whichfiles.Count)
            {
                tmp = whichfiles.get_Strings(I);
                filename_ = tmp;
                // Strip TargetPath from the front, ignoring case: with TargetPath "C:\data\" the
                // file "C:\data\sub\a.txt" is stored as "sub\a.txt"; the 9999 count caps the kept
                // remainder at 9999 characters.
                if (Elrevia.Delphi.Units.System.stringcompare(TargetPath, "", false) != 0)
                    if (Elrevia.Vcl.Units.SysUtils.CompareText(Elrevia.Delphi.Units.System._Copy(filename_, 1, TargetPath!=null ? TargetPath.Length : 0), TargetPath) == 0)
                        filename_ = Elrevia.Delphi.Units.System._Copy(filename_, (TargetPath!=null ? TargetPath.Length : 0) + 1, 9999);
                if (FOnCheckFile != null)
                {
                    FOnCheckFile(ref filename_, TCProcessMode.cmCompress);
                    if (Elrevia.Delphi.Units.System.stringcompare(filename_, "", false) == 0 || Elrevia.Delphi.Units.System.stringcompare(filename_, "*", false) == 0)
                    {
                        whichfiles.Delete(I);
                        if (Elrevia.Delphi.Units.System.stringcompare(filename_, "*", false) == 0)
                        {
                            break;
                        }
                        continue;
                    }
                }
                filename_ = global::Compress.Units.Compress.FixStoredFilename(filename_);
                try
                {
                    // The original path in tmp, not the stored name, is opened and later read for
                    // date and attributes.
                    inStream = new TFileStream(tmp, (ushort) 0x40);
                }
                catch (EFOpenError)
                {
                    if (ExceptionOnFileError)
                        throw;
                    whichfiles.Delete(I);
                    continue;
                }
                // The list now holds the stored name, which CompressFiles later hands to
                // AppendFilesExcept as the names to leave out of the old archive.
                whichfiles.set_Strings(I, filename_);
                storedFilename = filename_;
                // Date and attributes of the file on disk go into the entry header;
                // ExpandFilesFromStream sets them on the expanded file.
                Fhdr.DateTime = Elrevia.Vcl.Units.SysUtils.FileAge(tmp);
                Fhdr.Attributes = (short) Elrevia.Vcl.Units.SysUtils.FileGetAttr(tmp);
                try
                {
                    // The total counts full input sizes, not coded ones; above 2147483647 it is
                    // written as 0 in this caMulti header.
                    hdr.Fullsize = hdr.Fullsize + inStream.Size;
                    CompressStreamToArchiveStream(dest, inStream, storedFilename, Fhdr, ref CID, CompressionMode);
                }
                finally
                {
                    inStream.Free();
                }
                ++I;
            }
            // Rewrite the header at the start position with the final total and CID, which
            // DoCompress may have changed for coCustom.
            Move(CID, ref hdr.ComMethodId);
            dest.Seek(destpos, Elrevia.Vcl.TSeekOrigin.soBeginning);
            WriteHeader(dest, ref hdr);
            result = total;
            return result;
        }

        /// <summary>
        /// Compresses the listed files into arcFile. A new archive is written directly; for an
        /// existing one a sibling with extension ".$$$" is built first, the old archive's entries
        /// whose names are not among the new stored names are appended to it, and replaceFile is
        /// then called with both names, so a re-added file's new entry takes the place of its old
        /// one. The temporary name is taken out of whichfiles if listed. A write error while
        /// building deletes the partial file and raises EInsufficientDiskSpace.
        /// </summary>
        public void CompressFiles([System.Runtime.InteropServices.In] string arcFile, Elrevia.Vcl.TStringList whichfiles, TCompressionMethod CompressionMode)
        {
            bool exist_; // Local
            TFileStream dest; // Local
            string zfilename; // Local

            exist_ = false;
            zfilename = arcFile;
            if (Elrevia.Vcl.Units.SysUtils.FileExists(arcFile))
            {
                exist_ = true;
                zfilename = Elrevia.Vcl.Units.SysUtils.ChangeFileExt(arcFile, ".$$$");
            }
            if (FileInList(whichfiles, zfilename))
                whichfiles.Delete(whichfiles.IndexOf(Elrevia.Vcl.Units.SysUtils.AnsiLowerCase(zfilename)));
            dest = new TFileStream(zfilename, (ushort) 0xffff);
            try
            {
                CompressFilesToStream(dest, ref whichfiles, CompressionMode);
            }
            catch (EWriteError)
            {
                dest.Free();
                Elrevia.Vcl.Units.SysUtils.DeleteFile(zfilename);
                throw new EInsufficientDiskSpace("Disk protected or full during compression");
            }
            // dest is closed first because AppendFilesExcept opens the same file again by name.
            dest.Free();
            if (exist_)
            {
                try
                {
                    AppendFilesExcept(zfilename, arcFile, whichfiles);
                }
                catch (EWriteError)
                {
                    throw new EInsufficientDiskSpace("Disk full or write error during compression");
                }
                global::Compress.Units.Compress.replaceFile(arcFile, zfilename);
            }
        }

        /// <summary>
        /// Single-file wrapper: on return fromFile holds the name stored for it, or "" when
        /// OnCheckFile or an open failure dropped it.
        /// </summary>
        public void CompressFile([System.Runtime.InteropServices.In] string arcfile, ref string fromFile, TCompressionMethod CompressionMode)
        {
            TStringList checklist; // Local

            checklist = new TStringList();
            try
            {
                checklist.Add(fromFile);
                CompressFiles(arcfile, checklist, CompressionMode);
                if (checklist.Count > 0)
                    fromFile = checklist.get_Strings(0);
                else
                    fromFile = "";
            }
            finally
            {
                checklist.Free();
            }
        }

        /// <summary>
        /// Removes the listed entries from arcFile by copying every other entry into a ".$$$"
        /// sibling and calling replaceFile. OnCheckFile can veto: "" keeps an entry in the archive
        /// by taking its name off the list, and "*" does the same for it and every name after it. A
        /// name changed by the handler is not used; the list keeps the original string. With
        /// nothing left to delete the archive is not touched.
        /// </summary>
        public void DeleteFiles([System.Runtime.InteropServices.In] string arcFile, Elrevia.Vcl.TStringList whichfiles)
        {
            string D, tmp; // Local
            int I, Cix; // Local
            string zfilename; // Local

            I = 0;
            while (I < whichfiles.Count)
            {
                tmp = whichfiles.get_Strings(I);
                D = tmp;
                if (FOnCheckFile != null)
                {
                    FOnCheckFile(ref D, TCProcessMode.cmDelete);
                    if (Elrevia.Delphi.Units.System.stringcompare(D, "", false) == 0 || Elrevia.Delphi.Units.System.stringcompare(D, "*", false) == 0)
                    {
                        whichfiles.Delete(I);
                        if (Elrevia.Delphi.Units.System.stringcompare(D, "*", false) != 0)
                            continue;
                        // Delete from the back so the lower indexes stay valid, then end the scan.
                        for (Cix = whichfiles.Count - 1; Cix >= I; Cix--)
                            whichfiles.Delete(Cix);
                        break;
                    }
                }
                ++I;
            }
            if (whichfiles.Count > 0)
            {
                zfilename = Elrevia.Vcl.Units.SysUtils.ChangeFileExt(arcFile, ".$$$");
                AppendFilesExcept(zfilename, arcFile, whichfiles);
                global::Compress.Units.Compress.replaceFile(arcFile, zfilename);
            }
        }

        /// <summary>
        /// Single-entry wrapper: toFile names the stored entry on input and holds the written path
        /// on return, or "" when nothing was written.
        /// </summary>
        public void ExpandFile(ref string toFile, [System.Runtime.InteropServices.In] string arcfile)
        {
            TStringList checklist; // Local

            checklist = new TStringList();
            try
            {
                checklist.Add(toFile);
                ExpandFiles(arcfile, checklist);
                if (checklist.Count > 0)
                    toFile = checklist.get_Strings(0);
                else
                    toFile = "";
            }
            finally
            {
                checklist.Free();
            }
        }

        /// <summary>
        /// Opens arcfile and hands it to ExpandFilesFromStream; the file is closed even when
        /// expansion throws.
        /// </summary>
        public void ExpandFiles([System.Runtime.InteropServices.In] string arcfile, Elrevia.Vcl.TStringList whichfiles)
        {
            TFileStream compressedStream; // Local

            compressedStream = new TFileStream(arcfile, (ushort) 0x10);
            try
            {
                ExpandFilesFromStream(compressedStream, whichfiles);
            }
            finally
            {
                compressedStream.Free();
            }
        }

        /// <summary>
        /// Writes archive entries from compressedstream to files under TargetPath, all of them when
        /// whichfiles is null, otherwise only those whose stored names it lists, ignoring case. For
        /// each chosen entry OnCheckFile may change or veto the output path, free space is checked,
        /// directories are created when MakeDirectories is on, and the data is expanded with the
        /// stored date and attributes restored. On return whichfiles, when given, holds the paths
        /// actually written.
        /// </summary>
        public void ExpandFilesFromStream(Elrevia.Vcl.TStream compressedstream, Elrevia.Vcl.TStringList whichfiles)
        {
            long insize; // Local
            TStringList list; // Local
            TCompressedFileHeader Fhdr = default(TCompressedFileHeader); // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            string Filename = null, chkname, CID = null; // Local
            TFileStream expandedStream; // Local

            hdr.__Initialize__();

            expandedStream = null;
            list = new TStringList();
            try
            {
                CheckHeader(compressedstream, ref hdr, ref CID);
                insize = 0L;
                // Entries are read while the summed full size stays below the header's Fullsize;
                // an entry with Fullsize 0 keeps the loop going, and a caMulti header with
                // Fullsize 0 means read to the end. Each branch must leave the stream past the
                // entry's data, by seeking or expanding.
                while (GetFileHeader(compressedstream, ref Fhdr, ref Filename) && (insize < hdr.Fullsize || Fhdr.Fullsize == 0L || hdr.ArchiveType == TCompressArchiveType.caMulti && hdr.Fullsize == 0L))
                {
                    if (whichfiles != null && !FileInList(whichfiles, Filename))
                        compressedstream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent);
                    else
                    {
                        // The stored name stays inside TargetPath: its empty, "." and ".." parts (so a leading slash too) are dropped.
                        chkname = TargetPath + string.Join(global::Compress.Units.Compress.Slash.ToString(), Array.FindAll(Filename.Split('\\', '/'), part => part != "" && part != "." && part != ".."));
                        // "" from the handler skips this entry by seeking over its data, and "*"
                        // ends the scan with the rest unread. The continue bypasses the insize
                        // update at the loop's end, so a skipped entry does not count toward the
                        // header's total.
                        if (FOnCheckFile != null)
                        {
                            FOnCheckFile(ref chkname, TCProcessMode.cmExpand);
                            if (Elrevia.Delphi.Units.System.stringcompare(chkname, "", false) == 0)
                            {
                                compressedstream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent);
                                continue;
                            }
                            if (Elrevia.Delphi.Units.System.stringcompare(chkname, "*", false) == 0)
                            {
                                break;
                            }
                        }
                        // With CheckSpaceBeforeExpand off CheckDiskSpace returns Int64.MaxValue,
                        // so this check passes.
                        if (CheckDiskSpace(chkname) < Fhdr.Fullsize)
                            throw new EInsufficientDiskSpace("Not enough disk space to expand " + chkname);
                        if (MakeDirectories)
                            global::Compress.Units.Compress.ForceDirectories(Elrevia.Vcl.Units.SysUtils.ExtractFilePath(chkname));
                        try
                        {
                            expandedStream = new TFileStream(chkname, (ushort) 0xffff);
                        }
                        catch (EFOpenError)
                        {
                            // With ExceptionOnFileError off an output that cannot be created is
                            // skipped by seeking over its data; like the veto above, this continue
                            // leaves insize unchanged.
                            if (ExceptionOnFileError)
                                throw;
                            compressedstream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent);
                            continue;
                        }
                        try
                        {
                            try
                            {
                                DoExpand(expandedStream, compressedstream, Fhdr.CompressedSize, Fhdr.Fullsize, Fhdr.Checksum, Fhdr.CompressedMode, CID, Fhdr.Locked);
                            }
                            catch (EInvalidKey)
                            {
                                expandedStream.Free();
                                expandedStream = null;
                                Elrevia.Vcl.Units.SysUtils.DeleteFile(chkname);
                                throw;
                            }
                            // A stored date of 0, which CompressStreamToArchive writes, leaves the
                            // new file's date as it is.
                            if (Fhdr.DateTime != 0)
                                Elrevia.Vcl.Units.SysUtils.FileSetDate(chkname, Fhdr.DateTime);
                            list.Add(chkname);
                        }
                        finally
                        {
                            // The stream is closed before the stored attributes are applied to the
                            // file by name.
                            if (expandedStream != null)
                            {
                                expandedStream.Free();
                                Elrevia.Vcl.Units.SysUtils.FileSetAttr(chkname, Fhdr.Attributes);
                            }
                        }
                    }
                    insize = insize + Fhdr.Fullsize;
                }
                // Replace the caller's names with the written paths before list is freed.
                if (whichfiles != null)
                {
                    whichfiles.Clear();
                    whichfiles.Assign(list);
                }
            }
            finally
            {
                list.Free();
            }
        }

        /// <summary>
        /// Adds one TCompressedFileInfo object per archive entry to Finfo, keyed by stored name,
        /// without decoding any data; the caller owns these objects and can release them with
        /// FreeFileList. A stream with fewer than 46 bytes left, header plus one shortest entry
        /// header, adds nothing. Finfo is not cleared first, so repeated scans accumulate.
        /// </summary>
        public void ScanCompressedStream(Elrevia.Vcl.TStream compressedstream, ref Elrevia.Vcl.TStringList Finfo)
        {
            TCompressedFileInfo finf; // Local
            TCompressedFileHeader Fhdr = default(TCompressedFileHeader); // Local
            TCompressHeader hdr = default(TCompressHeader); // Local
            string Filename = null, CID = null; // Local

            hdr.__Initialize__();

            if (compressedstream.Size - compressedstream.Position >= 46L)
            {
                CheckHeader(compressedstream, ref hdr, ref CID);
                // The loop body only creates finf; the iterator part fills it from the header just
                // read, adds it and seeks past the data. Position is the entry's start, found by
                // stepping back over the header and the name: after reading a 25-byte header and a
                // 10-character name up to offset 100, it is 100 - 25 - 10 = 65. Locked is true for
                // any nonzero marker in the low seven bits.
                for (; GetFileHeader(compressedstream, ref Fhdr, ref Filename); finf.Datetime = Fhdr.DateTime, finf.Attributes = Fhdr.Attributes, finf.Fullsize = Fhdr.Fullsize, finf.CompressedSize = Fhdr.CompressedSize, finf.Position = compressedstream.Position - SizeOfFileHeader(Fhdr) - Fhdr.FileNameLength, finf.CompressedMode = Fhdr.CompressedMode, finf.Checksum = Fhdr.Checksum, finf.Locked = (Fhdr.Locked & 0x7f) > 0, Finfo.AddObject(Filename, finf), compressedstream.Seek(Fhdr.CompressedSize, Elrevia.Vcl.TSeekOrigin.soCurrent))
                    finf = new TCompressedFileInfo();
            }
        }

        /// <summary>
        /// Opens arcfile, scans it into Finfo and closes it even when the scan throws.
        /// </summary>
        public void ScanCompressedFile([System.Runtime.InteropServices.In] string arcfile, ref Elrevia.Vcl.TStringList Finfo)
        {
            TFileStream compressedstream; // Local

            compressedstream = new TFileStream(arcfile, (ushort) 0x10);
            try
            {
                ScanCompressedStream(compressedstream, ref Finfo);
            }
            finally
            {
                compressedstream.Free();
            }
        }

        /// <summary>
        /// The saving from the last compression in percent, computed by GetCompressedPercentage.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int CompressedPercentage
        {
            get
            {
                return GetCompressedPercentage();
            }
        }

        /// <summary>
        /// GetTickCount difference recorded by the last DoCompress or DoExpand run.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public uint CompressionTime
        {
            get
            {
                return FCompressionTime;
            }
        }

        /// <summary>
        /// Opens the resource ResourceName of type "TCOMPRESS" as a stream, from DLLName when
        /// given, otherwise from the running module's instance handle. A DLL that cannot be loaded
        /// raises an exception; a DLL that was loaded is freed in the finally block once the stream
        /// has been created. The caller owns the returned stream.
        /// </summary>
        public Elrevia.Vcl.TStream LoadCompressedResource(string ResourceName, string DLLName)
        {
            int hInst; // Local

            if (Elrevia.Delphi.Units.System.stringcompare(DLLName, "", false) != 0)
            {
                hInst = Elrevia.Vcl.Units.Windows.LoadLibrary(DLLName);
                if (hInst == 0)
                    throw new Exception("Could not load " + DLLName + " DLL");
            }
            else
            {
                hInst = Elrevia.Vcl.Units.WinUtils.HInstance();
            }
            try
            {
                return new TResourceStream(hInst, ResourceName, "TCOMPRESS");
            }
            finally
            {
                if (Elrevia.Delphi.Units.System.stringcompare(DLLName, "", false) != 0)
                    Elrevia.Vcl.Units.Windows.FreeLibrary(hInst);
            }
        }

        /// <summary>
        /// Loads the resource through LoadCompressedResource and expands it into a new memory
        /// stream, rewound to offset 0, which the caller owns. A missing or empty resource raises
        /// EResNotFound; the compressed stream is freed either way.
        /// </summary>
        public Elrevia.Vcl.TStream LoadExpandedResource(string ResourceName, string DLLName)
        {
            Elrevia.Vcl.TStream result; // Local
            Elrevia.Vcl.TStream expandedstream, compressedstream; // Local

            result = null;
            expandedstream = new TMemoryStream();
            compressedstream = LoadCompressedResource(ResourceName, DLLName);
            try
            {
                if (compressedstream == null || compressedstream.Size == 0L)
                    throw new EResNotFound("Could not load resource: " + ResourceName);
                Expand(expandedstream, compressedstream);
                expandedstream.Seek(0L, Elrevia.Vcl.TSeekOrigin.soBeginning);
            }
            finally
            {
                compressedstream.Free();
            }
            result = expandedstream;
            return result;
        }

        /// <summary>
        /// Frees each object held in Finfo, such as the TCompressedFileInfo items
        /// ScanCompressedStream adds, then clears the list; the list itself stays alive, and a null
        /// list is ignored.
        /// </summary>
        public void FreeFileList(Elrevia.Vcl.TStringList Finfo)
        {
            int i, last; // Local

            if (Finfo != null)
            {
                last = Finfo.Count - 1;
                for (i = 0; i <= last; i++)
                    Elrevia.Delphi.TObjectHelper.Free(Finfo.get_Objects(i));
                Finfo.Clear();
            }
        }

        /// <summary>
        /// Fills list with the paths in dirname that match match, replacing its previous contents.
        /// A trailing "/S", in either case, means recurse into subdirectories. Names starting with
        /// "." are skipped; with Anything set every other entry is added, directories included, and
        /// otherwise only entries with none of the attribute bits 16, 2, 4 and 8 whose names pass
        /// MatchFileName.
        /// </summary>
        public void GetAllFilesInDir(Elrevia.Vcl.TStringList list, string dirname, [System.Runtime.InteropServices.In] string match, bool Anything)
        {
            TSearchRec search = default(TSearchRec); // Local
            int dr; // Local

            if (list != null)
            {
                list.Clear();
                // Append Slash when missing so entry names can be joined directly.
                if ((dirname!=null ? dirname.Length : 0) > 0)
                    if (dirname[dirname.Length - 1] != global::Compress.Units.Compress.Slash)
                        dirname = dirname + global::Compress.Units.Compress.Slash;
                bool recurse; // Local
                string mask; // Local
                // _Copy from Length - 1 for 2 characters takes the last two: for "*.pas/S" (7
                // characters) it starts at 6, yields "/S" and leaves mask "*.pas". A match of only
                // two characters is never recursive, so "/S" alone is a plain mask.
                if ((match!=null ? match.Length : 0) > 2 && Elrevia.Vcl.Units.SysUtils.CompareText(Elrevia.Delphi.Units.System._Copy(match, match.Length - 1, 2), "/S") == 0)
                {
                    mask = Elrevia.Delphi.Units.System._Copy(match, 1, match.Length - 2);
                    recurse = true;
                }
                else
                {
                    recurse = false;
                    mask = match;
                }
                // FindFirst gets "*.*" and the attribute value 63, so mask filtering happens below
                // through MatchFileName rather than in the search.
                dr = Elrevia.Vcl.Units.SysUtils.FindFirst(dirname + "*.*", 63, ref search);
                if (dr == 0)
                    do {
                        if (Elrevia.Delphi.Units.System.stringcompare(Elrevia.Delphi.Units.System._Copy(search.Name, 1, 1), ".", false) != 0)
                        {
                            // Entries with bit 16 are searched into a temporary list, passing the
                            // original match so "/S" carries down; the sublist is needed because
                            // each call clears the list it receives. Their results are added
                            // before the directory entry itself.
                            if (recurse && (search.Attr & 16) != 0)
                            {
                                TStringList sublist; // Local
                                sublist = new TStringList();
                                try
                                {
                                    GetAllFilesInDir(sublist, dirname + search.Name, match, Anything);
                                    list.AddStrings(sublist);
                                }
                                finally
                                {
                                    sublist.Free();
                                }
                            }
                            if (Anything || ((search.Attr & 16) <= 0 && (search.Attr & 2) <= 0 && (search.Attr & 4) <= 0 && (search.Attr & 8) <= 0 && MatchFileName(search.Name, mask)))
                                list.Add(dirname + search.Name);
                        }
                        dr = Elrevia.Vcl.Units.SysUtils.FindNext(ref search);
                    } while (dr == 0);
                // FindClose runs whether or not FindFirst found anything.
                Elrevia.Vcl.Units.SysUtils.FindClose(ref search);
            }
        }

        /// <summary>
        /// Splits matchname into its folder and its name part and lists the matches in that folder,
        /// recursing only when the name part ends in "/S". An empty matchname leaves list untouched
        /// rather than cleared.
        /// </summary>
        public void GetMatchingFiles(Elrevia.Vcl.TStringList list, [System.Runtime.InteropServices.In] string matchname)
        {
            string FPath; // Local

            if ((matchname!=null ? matchname.Length : 0) != 0)
            {
                FPath = Elrevia.Vcl.Units.SysUtils.ExtractFilePath(matchname);
                GetAllFilesInDir(list, FPath, Elrevia.Vcl.Units.SysUtils.ExtractFileName(matchname), false);
            }
        }

        [System.ComponentModel.Browsable(true)]
        public string RegName
        {
            get
            {
                return FRegName;
            }
            set
            {
                FRegName = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public int RegNumber
        {
            get
            {
                return FRegNumber;
            }
            set
            {
                FRegNumber = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TCompressEvent get_OnCompress()
        {
            return FOnCompress;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void set_OnCompress(TCompressEvent Value)
        {
            FOnCompress = Value;
        }

        /// <summary>
        /// Each event holds one handler: add replaces the stored handler, so subscribing twice
        /// keeps only the second, and remove clears it only when given the handler currently
        /// stored. The accessors are synchronized on the instance.
        /// </summary>
        public event TCompressEvent OnCompress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                set_OnCompress(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                if (this.get_OnCompress() == value)
                    this.set_OnCompress(null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TExpandEvent get_OnExpand()
        {
            return FOnExpand;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void set_OnExpand(TExpandEvent Value)
        {
            FOnExpand = Value;
        }

        /// <summary>
        /// One handler, as with OnCompress; DoExpand calls it for coCustom data with both sizes and
        /// the method code.
        /// </summary>
        public event TExpandEvent OnExpand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                set_OnExpand(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                if (this.get_OnExpand() == value)
                    this.set_OnExpand(null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TFilenameCheckEvent get_OnCheckFile()
        {
            return FOnCheckFile;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void set_OnCheckFile(TFilenameCheckEvent Value)
        {
            FOnCheckFile = Value;
        }

        /// <summary>
        /// One handler; it can rename or veto ("" or "*") names while compressing, deleting and
        /// expanding.
        /// </summary>
        public event TFilenameCheckEvent OnCheckFile
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                set_OnCheckFile(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                if (this.get_OnCheckFile() == value)
                    this.set_OnCheckFile(null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TRecognizeEvent get_OnRecognize()
        {
            return FOnRecognize;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void set_OnRecognize(TRecognizeEvent Value)
        {
            FOnRecognize = Value;
        }

        /// <summary>
        /// One handler, consulted by Recognize for codes not in CompressionCodes.
        /// </summary>
        public event TRecognizeEvent OnRecognize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                set_OnRecognize(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                if (this.get_OnRecognize() == value)
                    this.set_OnRecognize(null);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TShowProgressEvent get_OnShowProgress()
        {
            return FOnShowProgress;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void set_OnShowProgress(TShowProgressEvent Value)
        {
            FOnShowProgress = Value;
        }

        /// <summary>
        /// One handler; ProcessStreams calls it with 0 at the start, where -1 cancels, and with 100
        /// at the end, and copies it into Global for the coders.
        /// </summary>
        public event TShowProgressEvent OnShowProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                set_OnShowProgress(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                if (this.get_OnShowProgress() == value)
                    this.set_OnShowProgress(null);
            }
        }

        /// <summary>
        /// The setter goes through SetTargetPath, so a non-empty stored value always ends in Slash.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public string TargetPath
        {
            get
            {
                return FTargetPath;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetTargetPath(value);
            }
        }

        /// <summary>
        /// When set, ExpandFilesFromStream creates missing folders of each output path before
        /// creating the file.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool MakeDirectories
        {
            get
            {
                return FMakeDirectories;
            }
            set
            {
                FMakeDirectories = value;
            }
        }

        /// <summary>
        /// When set, a file that cannot be opened for compression or created for expansion raises;
        /// otherwise it is skipped.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool ExceptionOnFileError
        {
            get
            {
                return FExceptionOnFileError;
            }
            set
            {
                FExceptionOnFileError = value;
            }
        }

        /// <summary>
        /// A nonzero Key turns on encryption, marks headers and entries as locked (2) and is added
        /// to stored checksums; 0 does none of these. DoExpand needs the same nonzero value to read
        /// locked data.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public int Key
        {
            get
            {
                return FKeyNum;
            }
            set
            {
                FKeyNum = value;
            }
        }

        /// <summary>
        /// When set, ExpandFilesFromStream compares each entry's full size with the free space on
        /// the target drive.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool CheckSpaceBeforeExpand
        {
            get
            {
                return FCheckSpaceBeforeExpand;
            }
            set
            {
                FCheckSpaceBeforeExpand = value;
            }
        }

        /// <summary>
        /// Name, tag and the streaming hooks below pass this instance to TComponentHelper and
        /// return its results unchanged.
        /// </summary>
        [return: Elrevia.Vcl.TComponentName]
        protected internal string GetName()
        {
            string result;

            result = Elrevia.Vcl.TComponentHelper.GetName(this);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: Elrevia.Vcl.TComponentName]
        public string get_Name()
        {
            string result;

            result = this.GetName();
            return result;
        }

        protected internal virtual void SetName([System.Runtime.InteropServices.In] [Elrevia.Vcl.TComponentName] string NewName)
        {
            Elrevia.Vcl.TComponentHelper.SetName(this, NewName);
        }

        /// <summary>
        /// Explicit interface members forward to the protected virtuals, so a subclass override is
        /// the code the helper reaches.
        /// </summary>
        void Elrevia.Vcl.IComponentVirtuals.SetName(string NewName)
        {
            this.SetName(NewName);
        }

        /// <summary>
        /// set_Name goes through the virtual SetName, so overrides apply to property writes too.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void set_Name([System.Runtime.InteropServices.In] [Elrevia.Vcl.TComponentName] string NewName)
        {
            this.SetName(NewName);
        }

        public bool stored_Name()
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.stored_Name(this);
            return result;
        }

        [return: Elrevia.Vcl.Variant]
        protected internal object GetTag()
        {
            object result;

            result = Elrevia.Vcl.TComponentHelper.GetTag(this);
            return result;
        }

        [System.ComponentModel.Browsable(true)]
        [Elrevia.Vcl.Variant]
        public object Tag
        {
            [return: Elrevia.Vcl.Variant]
            get
            {
                object result;

                result = this.GetTag();
                return result;
            }
            [param: Elrevia.Vcl.Variant]
            set
            {
                this.SetTag(value);
            }
        }

        protected internal void SetTag([Elrevia.Vcl.Variant] object Value)
        {
            Elrevia.Vcl.TComponentHelper.SetTag(this, Value);
        }

        protected internal void ChangeName([System.Runtime.InteropServices.In] [Elrevia.Vcl.TComponentName] string NewName)
        {
            Elrevia.Vcl.TComponentHelper.ChangeName(this, NewName);
        }

        protected internal virtual void DefineProperties(Elrevia.Vcl.TFiler Filer)
        {
            Elrevia.Vcl.TComponentHelper.DefineProperties(this, Filer);
        }

        void Elrevia.Vcl.IPersistentVirtuals.DefineProperties(Elrevia.Vcl.TFiler Filer)
        {
            this.DefineProperties(Filer);
        }

        protected internal virtual void GetChildren(Elrevia.Vcl.TGetChildProc Proc, System.ComponentModel.Component Root)
        {
            Elrevia.Vcl.TComponentHelper.GetChildren(this, Proc, Root);
        }

        void Elrevia.Vcl.IComponentVirtuals.GetChildren(Elrevia.Vcl.TGetChildProc Proc, System.ComponentModel.Component Root)
        {
            this.GetChildren(Proc, Root);
        }

        protected internal virtual System.ComponentModel.Component GetChildOwner()
        {
            System.ComponentModel.Component result;

            result = Elrevia.Vcl.TComponentHelper.GetChildOwner(this);
            return result;
        }

        System.ComponentModel.Component Elrevia.Vcl.IComponentVirtuals.GetChildOwner()
        {
            return this.GetChildOwner();
        }

        protected internal virtual System.ComponentModel.Component GetChildParent()
        {
            System.ComponentModel.Component result;

            result = Elrevia.Vcl.TComponentHelper.GetChildParent(this);
            return result;
        }

        System.ComponentModel.Component Elrevia.Vcl.IComponentVirtuals.GetChildParent()
        {
            return this.GetChildParent();
        }

        protected internal virtual System.MarshalByRefObject GetOwner()
        {
            System.MarshalByRefObject result;

            result = Elrevia.Vcl.TComponentHelper.GetOwner(this);
            return result;
        }

        System.MarshalByRefObject Elrevia.Vcl.IPersistentVirtuals.GetOwner()
        {
            return this.GetOwner();
        }

        protected internal Elrevia.Vcl.TComponentSite GetSiteObject()
        {
            Elrevia.Vcl.TComponentSite result;

            result = Elrevia.Vcl.TComponentHelper.GetSiteObject(this);
            return result;
        }

        protected internal void HandleDisposed(object Sender, System.EventArgs Args)
        {
            Elrevia.Vcl.TComponentHelper.HandleDisposed(this, Sender, Args);
        }

        protected internal virtual void Loaded()
        {
            Elrevia.Vcl.TComponentHelper.Loaded(this);
        }

        void Elrevia.Vcl.IComponentVirtuals.Loaded()
        {
            this.Loaded();
        }

        protected internal virtual void Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.TOperation Operation)
        {
            Elrevia.Vcl.TComponentHelper.Notification(this, AComponent, Operation);
        }

        void Elrevia.Vcl.IComponentVirtuals.Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.TOperation Operation)
        {
            this.Notification(AComponent, Operation);
        }

        protected internal virtual void PaletteCreated()
        {
            Elrevia.Vcl.TComponentHelper.PaletteCreated(this);
        }

        void Elrevia.Vcl.IComponentVirtuals.PaletteCreated()
        {
            this.PaletteCreated();
        }

        protected internal virtual void ReadState(Elrevia.Vcl.TReader Reader)
        {
            Elrevia.Vcl.TComponentHelper.ReadState(this, Reader);
        }

        void Elrevia.Vcl.IComponentVirtuals.ReadState(Elrevia.Vcl.TReader Reader)
        {
            this.ReadState(Reader);
        }

        protected internal void SetAncestor(bool Value)
        {
            Elrevia.Vcl.TComponentHelper.SetAncestor(this, Value);
        }

        protected internal void SetDesigning(bool Value, [System.Runtime.InteropServices.DefaultParameterValue(true)] bool SetChildren)
        {
            Elrevia.Vcl.TComponentHelper.SetDesigning(this, Value, SetChildren);
        }

        protected internal void SetInline(bool Value)
        {
            Elrevia.Vcl.TComponentHelper.SetInline(this, Value);
        }

        protected internal void SetDesignInstance(bool Value)
        {
            Elrevia.Vcl.TComponentHelper.SetDesignInstance(this, Value);
        }

        protected internal virtual void SetChildOrder(System.ComponentModel.Component Child, int Order)
        {
            Elrevia.Vcl.TComponentHelper.SetChildOrder(this, Child, Order);
        }

        void Elrevia.Vcl.IComponentVirtuals.SetChildOrder(System.ComponentModel.Component Child, int Order)
        {
            this.SetChildOrder(Child, Order);
        }

        protected internal virtual void Updating()
        {
            Elrevia.Vcl.TComponentHelper.Updating(this);
        }

        void Elrevia.Vcl.IComponentVirtuals.Updating()
        {
            this.Updating();
        }

        protected internal virtual void Updated()
        {
            Elrevia.Vcl.TComponentHelper.Updated(this);
        }

        void Elrevia.Vcl.IComponentVirtuals.Updated()
        {
            this.Updated();
        }

        protected internal virtual void ValidateRename(System.ComponentModel.Component AComponent, [System.Runtime.InteropServices.In] string CurName, [System.Runtime.InteropServices.In] string NewName)
        {
            Elrevia.Vcl.TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
        }

        void Elrevia.Vcl.IComponentVirtuals.ValidateRename(System.ComponentModel.Component AComponent, string CurName, string NewName)
        {
            this.ValidateRename(AComponent, CurName, NewName);
        }

        protected internal virtual void ValidateContainer(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.ValidateContainer(this, AComponent);
        }

        void Elrevia.Vcl.IComponentVirtuals.ValidateContainer(System.ComponentModel.Component AComponent)
        {
            this.ValidateContainer(AComponent);
        }

        protected internal virtual void ValidateInsert(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.ValidateInsert(this, AComponent);
        }

        void Elrevia.Vcl.IComponentVirtuals.ValidateInsert(System.ComponentModel.Component AComponent)
        {
            this.ValidateInsert(AComponent);
        }

        protected internal virtual void WriteState(Elrevia.Vcl.TWriter Writer)
        {
            Elrevia.Vcl.TComponentHelper.WriteState(this, Writer);
        }

        void Elrevia.Vcl.IComponentVirtuals.WriteState(Elrevia.Vcl.TWriter Writer)
        {
            this.WriteState(Writer);
        }

        /// <summary>
        /// Public component operations, each a direct call into TComponentHelper with this
        /// instance.
        /// </summary>
        public void DestroyComponents()
        {
            Elrevia.Vcl.TComponentHelper.DestroyComponents(this);
        }

        public void Destroying()
        {
            Elrevia.Vcl.TComponentHelper.Destroying(this);
        }

        public virtual bool ExecuteAction(Elrevia.Vcl.TBasicAction Action)
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.ExecuteAction(this, Action);
            return result;
        }

        public System.ComponentModel.Component FindComponent([System.Runtime.InteropServices.In] string AName)
        {
            System.ComponentModel.Component result;

            result = Elrevia.Vcl.TComponentHelper.FindComponent(this, AName);
            return result;
        }

        public void FreeNotification(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.FreeNotification(this, AComponent);
        }

        public void RemoveFreeNotification(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.RemoveFreeNotification(this, AComponent);
        }

        public Elrevia.Vcl.TComponentEnumerator GetEnumerator()
        {
            Elrevia.Vcl.TComponentEnumerator result;

            result = Elrevia.Vcl.TComponentHelper.GetEnumerator(this);
            return result;
        }

        public virtual System.ComponentModel.Component GetParentComponent()
        {
            System.ComponentModel.Component result;

            result = Elrevia.Vcl.TComponentHelper.GetParentComponent(this);
            return result;
        }

        public virtual string GetNamePath()
        {
            string result;

            result = Elrevia.Vcl.TComponentHelper.GetNamePath(this);
            return result;
        }

        public virtual bool HasParent()
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.HasParent(this);
            return result;
        }

        public void InsertComponent(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.InsertComponent(this, AComponent);
        }

        public void RemoveComponent(System.ComponentModel.Component AComponent)
        {
            Elrevia.Vcl.TComponentHelper.RemoveComponent(this, AComponent);
        }

        public virtual void SetParentComponent(System.ComponentModel.Component Value)
        {
            Elrevia.Vcl.TComponentHelper.SetParentComponent(this, Value);
        }

        public void SetSubComponent(bool IsSubComponent)
        {
            Elrevia.Vcl.TComponentHelper.SetSubComponent(this, IsSubComponent);
        }

        public virtual bool UpdateAction(Elrevia.Vcl.TBasicAction Action)
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.UpdateAction(this, Action);
            return result;
        }

        public bool IsImplementorOf([System.Runtime.InteropServices.In] [Elrevia.Delphi.IInterface] object I)
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.IsImplementorOf(this, I);
            return result;
        }

        public bool ReferenceInterface([System.Runtime.InteropServices.In] [Elrevia.Delphi.IInterface] object I, Elrevia.Vcl.TOperation Operation)
        {
            bool result;

            result = Elrevia.Vcl.TComponentHelper.ReferenceInterface(this, I, Operation);
            return result;
        }

        /// <summary>
        /// These static helpers act on the component passed in, not on this instance.
        /// </summary>
        public static void ChangeComponentName(System.ComponentModel.Component Instance, [System.Runtime.InteropServices.In] string NewName)
        {
            Elrevia.Vcl.TComponentHelper.ChangeComponentName(Instance, NewName);
        }

        public static void SetComponentParent(System.ComponentModel.Component Instance, System.ComponentModel.Component Parent)
        {
            Elrevia.Vcl.TComponentHelper.SetComponentParent(Instance, Parent);
        }

        /// <summary>
        /// AssignTo and Assign forward to TPersistentHelper; the interface member again routes
        /// through the virtual.
        /// </summary>
        protected internal virtual void AssignTo(System.MarshalByRefObject Dest)
        {
            Elrevia.Vcl.TPersistentHelper.AssignTo(this, Dest);
        }

        void Elrevia.Vcl.IPersistentVirtuals.AssignTo(System.MarshalByRefObject Dest)
        {
            this.AssignTo(Dest);
        }

        public virtual void Assign(System.MarshalByRefObject Source)
        {
            Elrevia.Vcl.TPersistentHelper.Assign(this, Source);
        }

        public virtual Elrevia.Vcl.IDesignerNotify GetRootDesigner()
        {
            Elrevia.Vcl.IDesignerNotify result;

            result = Elrevia.Vcl.TPersistentHelper.GetRootDesigner(this);
            return result;
        }

        /// <summary>
        /// Releases this object through TObjectHelper, the same call used on the streams and lists
        /// freed in this class.
        /// </summary>
        public void Free()
        {
            Elrevia.Delphi.TObjectHelper.Free(this);
        }

        [return: Elrevia.Delphi.TAliasTypeAttribute(typeof(Elrevia.Delphi.MetaTObject))]
        public Elrevia.Delphi.MetaTObject ClassType()
        {
            Elrevia.Delphi.MetaTObject result;

            result = Elrevia.Delphi.TObjectHelper.ClassType(this);
            return result;
        }

        /// <summary>
        /// Class-level queries take the metaclass object o as Self and pass it to TObjectHelper
        /// cast to MetaTObject.
        /// </summary>
        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static string ClassName(TCompress.o Self)
        {
            string result;

            result = Elrevia.Delphi.TObjectHelper.ClassName((Elrevia.Delphi.MetaTObject) Self);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static bool ClassNameIs(TCompress.o Self, [System.Runtime.InteropServices.In] string Name)
        {
            bool result;

            result = Elrevia.Delphi.TObjectHelper.ClassNameIs((Elrevia.Delphi.MetaTObject) Self, Name);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        [return: Elrevia.Delphi.TAliasTypeAttribute(typeof(Elrevia.Delphi.MetaTObject))]
        public static Elrevia.Delphi.MetaTObject ClassParent(TCompress.o Self)
        {
            Elrevia.Delphi.MetaTObject result;

            result = Elrevia.Delphi.TObjectHelper.ClassParent((Elrevia.Delphi.MetaTObject) Self);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static System.Type ClassInfo(TCompress.o Self)
        {
            System.Type result;

            result = Elrevia.Delphi.TObjectHelper.ClassInfo((Elrevia.Delphi.MetaTObject) Self);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static bool InheritsFrom(TCompress.o Self, Elrevia.Delphi.MetaTObject AClass)
        {
            bool result;

            result = Elrevia.Delphi.TObjectHelper.InheritsFrom((Elrevia.Delphi.MetaTObject) Self, AClass);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static System.Reflection.MemberInfo MethodAddress(TCompress.o Self, [System.Runtime.InteropServices.In] string AName)
        {
            System.Reflection.MemberInfo result;

            result = Elrevia.Delphi.TObjectHelper.MethodAddress((Elrevia.Delphi.MetaTObject) Self, AName);
            return result;
        }

        [Elrevia.Delphi.TMethodAttribute(4u)]
        public static string MethodName(TCompress.o Self, System.Reflection.MemberInfo ACode)
        {
            string result;

            result = Elrevia.Delphi.TObjectHelper.MethodName((Elrevia.Delphi.MetaTObject) Self, ACode);
            return result;
        }

        public object FieldAddress([System.Runtime.InteropServices.In] string AName)
        {
            object result;

            result = Elrevia.Delphi.TObjectHelper.FieldAddress(this, AName);
            return result;
        }

        public void Dispatch(ref object Message)
        {
            Elrevia.Delphi.TObjectHelper.Dispatch(this, ref Message);
        }

        /// <summary>
        /// Runs the Compress unit's static constructor first, so CompressionCodes, Slash and the
        /// unit's other members are set before any instance uses them.
        /// </summary>
        static TCompress()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Compress.Units.Compress).TypeHandle);
        }

        /// <summary>
        /// Writes the fixed 21 header bytes field by field and returns the count. The size goes in
        /// as its low 31 bits, so 3,000,000,000 is written as 852,516,352; WriteHeader appends the
        /// high part when the header type allows it.
        /// </summary>
        private static int WriteHeaderFields(Elrevia.Vcl.TStream Stream, ref TCompressHeader hdr)
        {
            int result; // Local
            int j, hdrFullsize_; // Local
            byte archiveType_; // Local

            result = 0;
            for (j = 0; j < 5; j++)
                result = result + Stream.Write(hdr.ComId[j], 1);
            for (j = 0; j < 3; j++)
                result = result + Stream.Write(hdr.ComMethodId[j], 1);
            hdrFullsize_ = (int) (hdr.Fullsize & 2147483647L);
            result = result + Stream.Write(hdrFullsize_, 4);
            archiveType_ = (byte) hdr.ArchiveType;
            result = result + Stream.Write(archiveType_, 1);
            result = result + Stream.Write(hdr.Checksum, 4) + Stream.Write(hdr.Locked, 4);
            return result;
        }

        /// <summary>
        /// Writes the fixed 25 entry-header bytes in ReadFileHeader's order, both sizes cut to
        /// their low 31 bits; the name follows separately through PutFileHeader.
        /// </summary>
        private static int WriteFileHeaderFields(Elrevia.Vcl.TStream Stream, ref TCompressedFileHeader Fhdr)
        {
            int result; // Local
            int Fhdr_Fullsize_; // Local
            byte Fhdr_CompressedMode_; // Local

            result = Stream.Write(Fhdr.FileNameLength, 2) + Stream.Write(Fhdr.DateTime, 4) + Stream.Write(Fhdr.Attributes, 2);
            Fhdr_Fullsize_ = (int) (Fhdr.Fullsize & 2147483647L);
            result = result + Stream.Write(Fhdr_Fullsize_, 4);
            Fhdr_Fullsize_ = (int) (Fhdr.CompressedSize & 2147483647L);
            result = result + Stream.Write(Fhdr_Fullsize_, 4);
            Fhdr_CompressedMode_ = (byte) Fhdr.CompressedMode;
            result = result + Stream.Write(Fhdr_CompressedMode_, 1);
            result = result + Stream.Write(Fhdr.Checksum, 4) + Stream.Write(Fhdr.Locked, 4);
            return result;
        }

        /// <summary>
        /// Metaclass object for TCompress: it records the type handle, creates instances with an
        /// owner, and is the Self passed to the class-level methods above.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class o : Elrevia.Delphi.MetaTObject
        {
            /// <summary>
            /// Builds the shared instance ao, then makes sure TCompress's static constructor, and
            /// through it the Compress unit's, has run.
            /// </summary>
            static o()
            {
                ao = new TCompress.o();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCompress).TypeHandle);
            }

            public o()
            {
                FInstanceTypeHandle = typeof(TCompress).TypeHandle;
            }

            /// <summary>
            /// Virtual constructor entry: returns a new TCompress owned by AOwner.
            /// </summary>
            public virtual object Create(System.ComponentModel.Component AOwner)
            {
                object result;

                result = new TCompress(AOwner);
                return result;
            }

            protected internal virtual void UpdateRegistry(bool Register, [System.Runtime.InteropServices.In] string ClassID, [System.Runtime.InteropServices.In] string ProgID)
            {
                Elrevia.Vcl.TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
            }
        }
    }
}
