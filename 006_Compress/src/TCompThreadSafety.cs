/*
 * Each public coder (CopyWithCRC, the RLE pair, the LZH pair and the LZH5 pair) first calls
 * StartIO, then pulls bytes one at a time through ReadByte and pushes them through WriteByte, so
 * checksums, encryption, byte limits and progress reporting behave the same for every method.
 * ReadByte refills inBuffer from source in chunks capped by Readsize, lChunk and the buffer
 * length; WriteByte flushes outBuffer to dest only when it is full. The caller must allocate
 * inBuffer and outBuffer and set source, dest, Readsize, lChunk, the counters, checksums and key
 * before a call. The bytes still in outBuffer (outBuffPos of them) are not written to dest by
 * these methods. The two LZH decoders need the exact output size, because neither bit stream
 * carries an end marker.
 */
using System;
using Elrevia.Delphi;
using Elrevia.Vcl;
using C = Compress.Units.Compress;

namespace Compress {
    /// <summary>
    /// TUnitName ties this type to the Delphi unit Compress, like every other type here.
    /// </summary>
    /// <remarks>
    /// The codec state of one TCompress: the buffered input and output with their checksums and
    /// key encryption, and the RLE, LZH (adaptive Huffman over a 4096-byte window) and LZH5
    /// (static Huffman blocks over an 8192-byte window) coders built on the tables of
    /// Units.Compress. Each TCompress owns one, so two components never share codec state.
    /// </remarks>
    [TUnitName("Compress")]
    public class TCompThreadSafety {
        #region buffered input and output
        /// <summary>
        /// Read only by FillInBuffer, through source.Read(ref inBuffer, want).
        /// </summary>
        public TStream source;
        /// <summary>
        /// Receives whole outBuffer loads from WriteByte; a partly filled buffer stays in memory.
        /// </summary>
        public TStream dest;
        /// <summary>
        /// Allocated by the caller; its Length caps each single read, whatever lChunk says.
        /// </summary>
        public byte[] inBuffer;
        /// <summary>
        /// Index of the next unread byte; the valid bytes end at inBuffEnd.
        /// </summary>
        public int inBuffPos;
        /// <summary>
        /// Allocated by the caller; when it fills up, WriteByte writes it to dest and starts again
        /// at 0.
        /// </summary>
        public byte[] outBuffer;
        public int outBuffPos;
        /// <summary>
        /// Set by ReadByte at the end of input. StartIO does not clear it, and CompressLZH5 stops
        /// reading while it is true, so it must be false before a job starts.
        /// </summary>
        public bool InputEOF;
        public AnsiChar lastch;
        /// <summary>
        /// True only while ExpandRLE is inside an escape sequence; it stays true if the input ends
        /// in the middle of one.
        /// </summary>
        public bool inRepeat;
        /// <summary>
        /// Run length in CompressRLE, never above 255 so it fits the one count byte; in ExpandRLE
        /// it holds the count read back, or -1 if the input ended.
        /// </summary>
        public int DupCount;
        /// <summary>Bytes of source that belong to this job; no more than these are read.</summary>
        public long Readsize;
        /// <summary>Largest read from source at one time.</summary>
        public long lChunk;
        /// <summary>CRC-32 of the bytes read (after decryption).</summary>
        public int InChecksum;
        /// <summary>CRC-32 of the bytes written (before encryption).</summary>
        public int Outchecksum;
        /// <summary>
        /// Compared with Readsize to decide how much is left to read; StartIO does not reset it, so
        /// the caller starts it at the right value.
        /// </summary>
        public long BytesIn;
        /// <summary>
        /// Checked against MaxNumberOfBytesToWrite before every byte, so the limit counts all bytes
        /// this object has written.
        /// </summary>
        public long BytesOut;
        /// <summary>Compressing stops with EUnableToCompress rather than write more than this.</summary>
        public long MaxNumberOfBytesToWrite;
        public bool EncryptingOut;
        public bool EncryptingIn;
        /// <summary>
        /// Four key bytes used in turn by Crypt.
        /// </summary>
        public byte[] EncryptCodes = new byte[4];
        /// <summary>
        /// A single counter shared by decryption in ReadByte and encryption in WriteByte, so a job
        /// must only use one direction for the key stream to line up.
        /// </summary>
        public int EncryptCounter;
        /// <summary>
        /// Receives the percentage of Readsize consumed after every successful refill.
        /// </summary>
        public TShowProgressEvent GlobalFOnShowProgress;

        /// <summary>
        /// Number of valid bytes in inBuffer; when inBuffPos reaches it, ReadByte refills.
        /// </summary>
        private int inBuffEnd;

        /// <summary>
        /// Built once per type and shared by all instances; it is never modified after that.
        /// </summary>
        private static readonly uint[] crcTable = MakeCrcTable();

        /// <summary>
        /// Builds the table-driven reflected CRC-32 with polynomial 0xEDB88320: each entry is its
        /// index pushed through eight shift-and-conditional-XOR steps, so entry 0 is 0 and entry 1
        /// is 0x77073096.
        /// </summary>
        private static uint[] MakeCrcTable() {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++) {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        /// <summary>
        /// Complements on the way in and out, so the stored int is always a finished CRC-32 and can
        /// be continued one byte at a time; a checksum that starts at 0 matches the usual CRC-32 of
        /// the data.
        /// </summary>
        private static int Crc(int checksum, int b) {
            uint c = ~(uint)checksum;
            c = crcTable[(c ^ (uint)b) & 0xFF] ^ (c >> 8);
            return (int)~c;
        }

        /// <summary>
        /// XORs with key byte EncryptCounter mod 4 plus EncryptCounter div 4; at counter 5 the mask
        /// is EncryptCodes[1] + 1. XOR undoes itself, so the same call decrypts when it starts from
        /// the same counter.
        /// </summary>
        private byte Crypt(byte b) {
            b ^= (byte)(EncryptCodes[EncryptCounter & 3] + (EncryptCounter >> 2));
            EncryptCounter++;
            return b;
        }

        /// <summary>Every coder starts here: the buffers ProcessStreams set up hold nothing yet.</summary>
        private void StartIO() {
            // An end of 0 makes the first ReadByte refill, so any bytes left from an earlier job
            // are dropped.
            inBuffEnd = 0;
            inBuffPos = 0;
            outBuffPos = 0;
        }

        /// <summary>
        /// Asks for min(lChunk, bytes left in Readsize, inBuffer.Length); with Readsize 10000,
        /// BytesIn 8192, lChunk 4096 and an 8192-byte buffer it asks for 1808. It returns false
        /// once Readsize is reached or the stream yields nothing.
        /// </summary>
        private bool FillInBuffer() {
            long left = Readsize - BytesIn;
            if (left <= 0L)
                return false;
            // Each bound is an int or smaller once inBuffer.Length is included, so the cast cannot
            // overflow.
            int want = (int)Math.Min(Math.Min(lChunk, left), inBuffer.Length);
            int n = source.Read(ref inBuffer, want);
            if (n <= 0)
                return false;
            BytesIn += n;
            inBuffEnd = n;
            inBuffPos = 0;
            if (GlobalFOnShowProgress != null && Readsize > 0L) {
                int p = C.CalcPercentage(BytesIn, Readsize);
                GlobalFOnShowProgress(ref p);
            }
            return true;
        }

        /// <summary>The next input byte, or -1 at the end of this job's input.</summary>
        protected int ReadByte() {
            // Both the end of Readsize and a short stream end the input the same way, by returning
            // -1.
            if (inBuffPos >= inBuffEnd && !FillInBuffer()) {
                InputEOF = true;
                return -1;
            }
            byte b = inBuffer[inBuffPos++];
            // Decryption comes before the CRC, so InChecksum covers the plain bytes.
            if (EncryptingIn)
                b = Crypt(b);
            InChecksum = Crc(InChecksum, b);
            return b;
        }

        protected void WriteByte(int value) {
            // The test runs before the byte is stored, so at most MaxNumberOfBytesToWrite bytes
            // are produced and the byte that would go past the limit throws instead.
            if (BytesOut >= MaxNumberOfBytesToWrite)
                throw new EUnableToCompress("Compressed data would be larger than the original");
            byte b = (byte)value;
            // The CRC is taken before encryption, so Outchecksum covers the plain bytes.
            Outchecksum = Crc(Outchecksum, b);
            if (EncryptingOut)
                b = Crypt(b);
            outBuffer[outBuffPos++] = b;
            BytesOut++;
            if (outBuffPos >= outBuffer.Length) {
                dest.WriteBuffer(outBuffer, outBuffPos);
                outBuffPos = 0;
            }
        }

        /// <summary>Copies the input to the output unchanged (coNone), keeping the checksums.</summary>
        public void CopyWithCRC() {
            // StartIO still runs here because ReadByte and WriteByte depend on the positions it
            // resets.
            StartIO();
            int c;
            while ((c = ReadByte()) >= 0)
                WriteByte(c);
        }

        public void Free() {
            TObjectHelper.Free(this);
        }
        #endregion

        #region RLE
        /// <summary>
        /// Example: five 'A's become escape, 5, 'A'; three 'A's stay AAA; a single escape byte
        /// becomes escape, 1, escape, so the expander never sees a bare escape.
        /// </summary>
        private void PutRun() {
            if (DupCount > 3 || lastch == C.RLEescapechar) {
                WriteByte(C.RLEescapechar);
                WriteByte(DupCount);
                WriteByte(lastch);
            }
            else
                for (int i = 0; i < DupCount; i++)
                    WriteByte(lastch);
        }

        /// <summary>
        /// Runs of more than three equal bytes, and every escape byte, become escape, count, byte.
        /// </summary>
        public void CompressRLE() {
            // Empty input writes nothing; otherwise the loop holds one pending run and writes it
            // whenever a different byte, the 255 cap or the end of input arrives.
            StartIO();
            int c = ReadByte();
            if (c < 0)
                return;
            lastch = (AnsiChar)c;
            DupCount = 1;
            while (true) {
                c = ReadByte();
                // At the end c is -1, which never matches a byte, so the final run is written by
                // PutRun before the break.
                if (c == lastch && DupCount < 255) {
                    DupCount++;
                    continue;
                }
                PutRun();
                if (c < 0)
                    break;
                lastch = (AnsiChar)c;
                DupCount = 1;
            }
        }

        /// <summary>
        /// Every escape byte starts a three-byte group of escape, count and byte; any other byte is
        /// copied as it is.
        /// </summary>
        public void ExpandRLE() {
            StartIO();
            int c;
            while ((c = ReadByte()) >= 0) {
                if (c != C.RLEescapechar) {
                    WriteByte(c);
                    continue;
                }
                inRepeat = true;
                DupCount = ReadByte();
                int ch = ReadByte();
                // A group cut off by the end of input ends expansion without writing a partial
                // run.
                if (DupCount < 0 || ch < 0)
                    break;
                lastch = (AnsiChar)ch;
                for (int i = 0; i < DupCount; i++)
                    WriteByte(ch);
                inRepeat = false;
            }
        }
        #endregion

        #region LZH: LZ77 over a 4096-byte window, adaptive Huffman codes
        /// <summary>
        /// N is used as a mask through N - 1, so it must be a power of two.
        /// </summary>
        private const int N = C.constN, F = C.constF, NIL = C.TNIL, T = C.constT, R = C.constR, NChar = C.N_CHAR;

        private byte[] textbuffer;
        private short[] lsons, rsons, dads;
        private ushort[] freqs;
        private short[] prnts, sons;
        private int matchPosition, matchLength;
        private uint putbuf, getbuf;
        private int putlen, getlen;

        /// <summary>
        /// Encoder and decoder both call this, so they start with the same window contents and the
        /// same Huffman tree.
        /// </summary>
        private void InitLZH() {
            // The extra F - 1 bytes mirror the start of the ring, so InsertNode can compare F
            // bytes from any position without wrapping.
            textbuffer = new byte[N + F - 1];
            lsons = new short[N + 1];
            // Entries N + 1 to N + 256 are tree roots, one for each possible first byte of a
            // string.
            rsons = new short[N + 257];
            dads = new short[N + 1];
            freqs = new ushort[T + 1];
            prnts = new short[T + NChar];
            sons = new short[T];
            putbuf = 0; putlen = 0; getbuf = 0; getlen = 0;
            // The first N - F window bytes start as spaces, so early matches may point into them;
            // ExpandLZH fills the same spaces.
            for (int i = 0; i < N - F; i++)
                textbuffer[i] = (byte)' ';
            // adaptive Huffman tree: every character starts with frequency 1
            for (int i = 0; i < NChar; i++) {
                freqs[i] = 1;
                // A sons value of T or more marks a leaf and encodes its character as value - T.
                sons[i] = (short)(i + T);
                prnts[i + T] = (short)i;
            }
            // Internal nodes NChar..R are built by pairing nodes two at a time, so siblings always
            // sit at an even index and the next odd one; EncodeChar reads that low bit as the code
            // bit.
            for (int i = 0, j = NChar; j <= R; i += 2, j++) {
                freqs[j] = (ushort)(freqs[i] + freqs[i + 1]);
                sons[j] = (short)i;
                prnts[i] = prnts[i + 1] = (short)j;
            }
            // A sentinel above any real frequency stops the forward search in UpdateTree.
            freqs[T] = 0xFFFF;
            // The root's parent is 0, which ends the upward loop in UpdateTree.
            prnts[R] = 0;
        }

        /// <summary>
        /// Empties every first-byte root and marks every window position as not in any tree.
        /// </summary>
        private void InitTree() {
            for (int i = N + 1; i <= N + 256; i++)
                rsons[i] = NIL;
            for (int i = 0; i < N; i++)
                dads[i] = NIL;
        }

        /// <summary>
        /// Each string is placed in a binary search tree under the root for its first byte, ordered
        /// by up to F following bytes. On the way down it records the longest match, with
        /// matchPosition stored as distance minus 1: r = 100, p = 90 gives 9.
        /// </summary>
        private void InsertNode(int r) {
            int cmp = 1, i, p = N + 1 + textbuffer[r];
            rsons[r] = lsons[r] = NIL;
            matchLength = 0;
            while (true) {
                if (cmp >= 0) {
                    if (rsons[p] != NIL) p = rsons[p];
                    else { rsons[p] = (short)r; dads[r] = (short)p; return; }
                }
                else {
                    if (lsons[p] != NIL) p = lsons[p];
                    else { lsons[p] = (short)r; dads[r] = (short)p; return; }
                }
                for (i = 1; i < F; i++)
                    if ((cmp = textbuffer[r + i] - textbuffer[p + i]) != 0)
                        break;
                // Matches of THRESHOLD bytes or fewer are ignored; for equal lengths the nearer
                // one wins.
                if (i > C.THRESHOLD) {
                    int c = ((r - p) & (N - 1)) - 1;
                    if (i > matchLength) {
                        matchPosition = c;
                        // A full F-byte match is a duplicate string, so the loop leaves it to be
                        // replaced below.
                        if ((matchLength = i) >= F)
                            break;
                    }
                    else if (i == matchLength && c < matchPosition)
                        matchPosition = c;
                }
            }
            // the new node replaces p, whose string it equals
            dads[r] = dads[p]; lsons[r] = lsons[p]; rsons[r] = rsons[p];
            // The older node p is dropped in favour of r because p leaves the window first; the
            // two strings are identical, so the tree order stays correct.
            dads[lsons[p]] = (short)r; dads[rsons[p]] = (short)r;
            if (rsons[dads[p]] == p) rsons[dads[p]] = (short)r;
            else lsons[dads[p]] = (short)r;
            dads[p] = NIL;
        }

        /// <summary>
        /// Positions not in any tree are skipped. With two children, the replacement q is the
        /// rightmost node of the left subtree, which is first unlinked from where it was.
        /// </summary>
        private void DeleteNode(int p) {
            int q;
            if (dads[p] == NIL)
                return;
            if (rsons[p] == NIL) q = lsons[p];
            else if (lsons[p] == NIL) q = rsons[p];
            else {
                q = lsons[p];
                if (rsons[q] != NIL) {
                    do { q = rsons[q]; } while (rsons[q] != NIL);
                    rsons[dads[q]] = lsons[q]; dads[lsons[q]] = dads[q];
                    lsons[q] = lsons[p]; dads[lsons[p]] = (short)q;
                }
                rsons[q] = rsons[p]; dads[rsons[p]] = (short)q;
            }
            dads[q] = dads[p];
            if (rsons[dads[p]] == p) rsons[dads[p]] = (short)q;
            else lsons[dads[p]] = (short)q;
            dads[p] = NIL;
        }

        /// <summary>Rebuilds the tree with halved frequencies when the root reaches MAX_FREQ.</summary>
        private void Reconstruct() {
            int i, j, k;
            for (i = 0, j = 0; i < T; i++)
                if (sons[i] >= T) {
                    freqs[j] = (ushort)((freqs[i] + 1) / 2);
                    sons[j] = sons[i];
                    j++;
                }
            for (i = 0, j = NChar; j < T; i += 2, j++) {
                k = i + 1;
                ushort f = freqs[j] = (ushort)(freqs[i] + freqs[k]);
                // Walks back to the first node whose frequency is not above f; the arrays then
                // shift up one slot to make room.
                for (k = j - 1; f < freqs[k]; k--) ;
                k++;
                int l = j - k;
                Array.Copy(freqs, k, freqs, k + 1, l);
                freqs[k] = f;
                Array.Copy(sons, k, sons, k + 1, l);
                sons[k] = (short)i;
            }
            for (i = 0; i < T; i++) {
                k = sons[i];
                if (k >= T) prnts[k] = (short)i;
                else prnts[k] = prnts[k + 1] = (short)i;
            }
        }

        /// <summary>
        /// The root is checked first so that no 16-bit frequency overflows. From the leaf upward,
        /// each node's count is raised; a node that now exceeds its right neighbour is swapped with
        /// the last node of lower frequency, so freqs stays sorted and the tree is still a Huffman
        /// tree.
        /// </summary>
        private void UpdateTree(int c) {
            if (freqs[R] == C.MAX_FREQ)
                Reconstruct();
            c = prnts[c + T];
            do {
                int k = ++freqs[c];
                int l = c + 1;
                if (k > freqs[l]) {
                    while (k > freqs[++l]) ;
                    l--;
                    freqs[c] = freqs[l];
                    freqs[l] = (ushort)k;
                    int i = sons[c];
                    prnts[i] = (short)l;
                    if (i < T) prnts[i + 1] = (short)l;
                    int j = sons[l];
                    sons[l] = (short)i;
                    prnts[j] = (short)c;
                    if (j < T) prnts[j + 1] = (short)c;
                    sons[c] = (short)j;
                    c = l;
                }
            } while ((c = prnts[c]) != 0);
        }

        /// <summary>Writes the top l bits of the 16-bit value c.</summary>
        private void PutCode(int l, uint c) {
            putbuf = (putbuf | (c >> putlen)) & 0xFFFF;
            if ((putlen += l) >= 8) {
                WriteByte((int)(putbuf >> 8));
                if ((putlen -= 8) >= 8) {
                    WriteByte((int)(putbuf & 0xFF));
                    putlen -= 8;
                    putbuf = (c << (l - putlen)) & 0xFFFF;
                }
                else
                    putbuf = (putbuf << 8) & 0xFFFF;
            }
        }

        /// <summary>
        /// Starts at the node that holds the leaf and climbs until the root, pushing each node's
        /// low bit in at bit 63, so the bit nearest the root ends on top. The code goes out in
        /// pieces of at most 16 bits because PutCode holds no more.
        /// </summary>
        private void EncodeChar(int c) {
            ulong bits = 0;
            int len = 0, k = prnts[c + T];
            // the path from the leaf to the root, read backwards, is the code
            do {
                bits = (bits >> 1) | ((ulong)(k & 1) << 63);
                len++;
            } while ((k = prnts[k]) != R);
            while (len > 0) {
                int n = Math.Min(16, len);
                PutCode(n, (uint)(bits >> 48));
                bits <<= n;
                len -= n;
            }
            // The tree is updated after the code is sent, exactly as DecodeChar updates it after
            // decoding, so both trees change in step.
            UpdateTree(c);
        }

        /// <summary>
        /// The upper 6 bits of the 12-bit value use the table code (shifted left 8 to be
        /// left-aligned for PutCode) and the lower 6 bits are sent raw; position 200 sends table
        /// entry 3, then 8.
        /// </summary>
        private void EncodePosition(int c) {
            int i = c >> 6;
            PutCode(C.p_len[i], (uint)C.p_code[i].Value << 8);
            PutCode(6, (uint)(c & 0x3F) << 10);
        }

        /// <summary>
        /// Keeps at least 9 bits ready; past the end of input, zero bytes are fed in so trailing
        /// bit reads still work.
        /// </summary>
        private void FillGetBuf() {
            while (getlen <= 8) {
                int i = ReadByte();
                if (i < 0) i = 0;
                getbuf = (getbuf | ((uint)i << (8 - getlen))) & 0xFFFF;
                getlen += 8;
            }
        }

        private int GetBit() {
            FillGetBuf();
            int bit = (int)(getbuf >> 15) & 1;
            getbuf = (getbuf << 1) & 0xFFFF;
            getlen--;
            return bit;
        }

        private int GetByte() {
            FillGetBuf();
            int b = (int)(getbuf >> 8);
            getbuf = (getbuf << 8) & 0xFFFF;
            getlen -= 8;
            return b;
        }

        /// <summary>
        /// Starts below the root and, at each internal node c, takes sons[c] plus the next bit,
        /// because siblings are adjacent; a value of T or more is a leaf.
        /// </summary>
        private int DecodeChar() {
            int c = sons[R];
            while (c < T)
                c = sons[c + GetBit()];
            c -= T;
            UpdateTree(c);
            return c;
        }

        /// <summary>
        /// The first 8 bits pick the upper 6 position bits and the total code length from the
        /// tables; d_len - 2 more bits are then shifted in so the low 6 bits of i are the raw
        /// position bits.
        /// </summary>
        private int DecodePosition() {
            int i = GetByte();
            int c = C.d_code[i].Value << 6;
            int j = C.d_len[i].Value - 2;
            while (j-- > 0)
                i = (i << 1) + GetBit();
            return c | (i & 0x3F);
        }

        /// <summary>
        /// Empty input writes nothing. The first F bytes are loaded at r = N - F, and the F strings
        /// before r (all spaces) are inserted with r, so the first byte can already match the
        /// prefilled window.
        /// </summary>
        public void CompressLZH() {
            StartIO();
            InitLZH();
            InitTree();
            int c, i, len, r = N - F, s = 0;
            for (len = 0; len < F && (c = ReadByte()) >= 0; len++)
                textbuffer[r + len] = (byte)c;
            if (len == 0)
                return;
            for (i = 1; i <= F; i++)
                InsertNode(r - i);
            InsertNode(r);
            do {
                // Near the end of input the match may run past the bytes that are left, so it is
                // clipped to len.
                if (matchLength > len)
                    matchLength = len;
                if (matchLength <= C.THRESHOLD) {
                    matchLength = 1;
                    EncodeChar(textbuffer[r]);
                }
                else {
                    // Lengths above THRESHOLD are coded as characters from 256 upward, sharing the
                    // same adaptive tree as literals.
                    EncodeChar(255 - C.THRESHOLD + matchLength);
                    EncodePosition(matchPosition);
                }
                int lastMatchLength = matchLength;
                // For each byte consumed, the oldest string at s leaves the trees and the new
                // string at r is inserted.
                for (i = 0; i < lastMatchLength && (c = ReadByte()) >= 0; i++) {
                    DeleteNode(s);
                    textbuffer[s] = (byte)c;
                    // The first F - 1 bytes are also written after position N so comparisons near
                    // the end of the ring see the bytes that follow on.
                    if (s < F - 1)
                        textbuffer[s + N] = (byte)c;
                    s = (s + 1) & (N - 1);
                    r = (r + 1) & (N - 1);
                    InsertNode(r);
                }
                // Once input runs out, the window keeps advancing without new bytes, and len
                // shrinks until the loop ends.
                while (i++ < lastMatchLength) {
                    DeleteNode(s);
                    s = (s + 1) & (N - 1);
                    r = (r + 1) & (N - 1);
                    if (--len != 0)
                        InsertNode(r);
                }
            } while (len > 0);
            // Writes the last partly filled byte; its unused low bits are zero.
            if (putlen != 0)
                WriteByte((int)(putbuf >> 8));
        }

        /// <summary>Expands until destSize bytes are written.</summary>
        public void ExpandLZH(long destSize) {
            // The count decides when to stop, since the stream has no end marker; a match is cut
            // short once destSize is reached.
            StartIO();
            InitLZH();
            int r = N - F;
            for (long count = 0; count < destSize; ) {
                int c = DecodeChar();
                if (c < 256) {
                    WriteByte(c);
                    textbuffer[r++] = (byte)c;
                    r &= N - 1;
                    count++;
                }
                else {
                    // DecodePosition returns distance minus 1, so r = 100 and a value of 9 start
                    // the copy at 90.
                    int i = (r - DecodePosition() - 1) & (N - 1);
                    int j = c - 255 + C.THRESHOLD;
                    // Source and destination may overlap, in which case bytes written by this copy
                    // are read again, repeating short patterns.
                    for (int k = 0; k < j && count < destSize; k++) {
                        c = textbuffer[(i + k) & (N - 1)];
                        WriteByte(c);
                        textbuffer[r++] = (byte)c;
                        r &= N - 1;
                        count++;
                    }
                }
            }
        }
        #endregion

        #region LZH5: LZ77 over an 8192-byte window, static Huffman codes per block
        private const int DicSiz = C.DictionarySize, NC = C.constNC, NP = C.constNP, NT = C.constNT;
        /// <summary>
        /// A hash chain is followed for no more than 256 candidates.
        /// </summary>
        private const int HashSize = C.Hash2, MaxChain = 256;

        private byte[] textbuffer5;
        private int[] nextbuffer;   // hash heads: latest position with a given 3-byte prefix
        private int[] prevbuffer;   // earlier position with the same prefix, by position mod DicSiz
        private byte[] buffer;      // the items of the block being collected
        private ushort[] childBuffer; // left and right children of the Huffman trees
        private ushort[] chartablebuffer, positiontablebuffer;
        private ushort[] charcodebuffer, positioncodebuffer;
        private byte[] charlenbuffer, positionlenbuffer;
        private ushort[] cFreq, pFreq, tFreq;
        /// <summary>
        /// outputMask is the flag bit for the next item, and cpos is the index of the flag byte for
        /// the current group of eight items.
        /// </summary>
        private int outputPos, outputMask, cpos;
        /// <summary>
        /// In the encoder subbitbuf collects the bits of a byte still being built; in the decoder
        /// bitbuf holds the next 16 input bits, left-aligned.
        /// </summary>
        private uint subbitbuf, bitbuf;
        private int bitcount;
        /// <summary>
        /// Items still to be decoded from the current block; 0 makes DecodeC read a new block
        /// header.
        /// </summary>
        private int blocksize;
        // make_tree state
        private int[] heap;
        private int heapsize, depth, treeN;
        private ushort[] treeFreq;
        /// <summary>
        /// Number of leaves at each code length 1..16; index 16 also counts deeper leaves until
        /// MakeLen reduces them.
        /// </summary>
        private readonly int[] lenCnt = new int[17];

        /// <summary>
        /// Left children sit in the first half of childBuffer, right children 2 * NC - 1 entries
        /// further on.
        /// </summary>
        private int Left(int i) { return childBuffer[i]; }
        private int Right(int i) { return childBuffer[2 * NC - 1 + i]; }

        /// <summary>
        /// The 4096-entry and 256-entry tables are lookups indexed by 12 and 8 bits respectively.
        /// </summary>
        private void InitLZH5() {
            childBuffer = new ushort[2 * (2 * NC - 1)];
            charlenbuffer = new byte[NC];
            positionlenbuffer = new byte[C.constNPT];
            chartablebuffer = new ushort[4096];
            positiontablebuffer = new ushort[256];
            charcodebuffer = new ushort[NC];
            positioncodebuffer = new ushort[C.constNPT];
            textbuffer5 = new byte[DicSiz];
            subbitbuf = 0; bitbuf = 0; bitcount = 0;
        }

        /// <summary>
        /// Writes the low n bits of x, most significant first, with n up to 16. bitcount is the
        /// number of free bits in subbitbuf, so 8 means empty: from 8, writing 5 in 3 bits stores
        /// 0xA0 and leaves bitcount 5.
        /// </summary>
        private void PutBits(int n, uint x) {
            if (n < bitcount)
                subbitbuf |= (x << (bitcount -= n)) & 0xFF;
            else {
                WriteByte((int)((subbitbuf | (x >> (n -= bitcount))) & 0xFF));
                if (n < 8)
                    subbitbuf = (x << (bitcount = 8 - n)) & 0xFF;
                else {
                    WriteByte((int)((x >> (n - 8)) & 0xFF));
                    subbitbuf = (x << (bitcount = 16 - n)) & 0xFF;
                }
            }
        }

        /// <summary>
        /// Drops n bits from the top of bitbuf and refills from below, taking bytes through
        /// subbitbuf; past the end of input zeros come in.
        /// </summary>
        private void FillBuf(int n) {
            bitbuf = (bitbuf << n) & 0xFFFF;
            while (n > bitcount) {
                bitbuf = (bitbuf | (subbitbuf << (n -= bitcount))) & 0xFFFF;
                int b = ReadByte();
                subbitbuf = b < 0 ? 0u : (uint)b;
                bitcount = 8;
            }
            bitbuf = (bitbuf | (subbitbuf >> (bitcount -= n))) & 0xFFFF;
        }

        /// <summary>
        /// Returns the top n bits before FillBuf moves past them.
        /// </summary>
        private int GetBits(int n) {
            int x = (int)(bitbuf >> (16 - n));
            FillBuf(n);
            return x;
        }

        #region Huffman tree building (encoder)
        /// <summary>
        /// Leaves are the indices below treeN; every leaf deeper than 16 is counted as length 16.
        /// </summary>
        private void CountLen(int i) {
            if (i < treeN)
                lenCnt[depth < 16 ? depth : 16]++;
            else {
                depth++;
                CountLen(Left(i));
                CountLen(Right(i));
                depth--;
            }
        }

        /// <summary>Code lengths from the tree, limited to 16 bits; sorted holds the leaves, rarest first.</summary>
        private void MakeLen(int root, byte[] len, ushort[] sorted) {
            for (int i = 0; i <= 16; i++)
                lenCnt[i] = 0;
            depth = 0;
            CountLen(root);
            uint cum = 0;
            for (int i = 16; i > 0; i--)
                cum += (uint)(lenCnt[i] << (16 - i));
            while (cum != (1u << 16)) {
                lenCnt[16]--;
                for (int i = 15; i > 0; i--)
                    if (lenCnt[i] != 0) {
                        lenCnt[i]--;
                        lenCnt[i + 1] += 2;
                        break;
                    }
                cum--;
            }
            int p = 0;
            for (int i = 16; i > 0; i--)
                for (int k = lenCnt[i]; --k >= 0; )
                    len[sorted[p++]] = (byte)i;
        }

        /// <summary>
        /// Sifts down a 1-based min-heap keyed by treeFreq; ties keep the parent in place.
        /// </summary>
        private void DownHeap(int i) {
            int k = heap[i], j;
            while ((j = 2 * i) <= heapsize) {
                if (j < heapsize && treeFreq[heap[j]] > treeFreq[heap[j + 1]])
                    j++;
                if (treeFreq[k] <= treeFreq[heap[j]])
                    break;
                heap[i] = heap[j];
                i = j;
            }
            heap[i] = k;
        }

        /// <summary>
        /// Builds canonical codes: each length starts at (start of the previous length + its count)
        /// &lt;&lt; 1. Lengths {1,2,2} give start[2] = 2, so the codes are 0, 10 and 11, given out
        /// in symbol order within each length.
        /// </summary>
        private static void MakeCode(int n, byte[] len, ushort[] code, int[] lenCnt) {
            var start = new ushort[18];
            for (int i = 1; i <= 16; i++)
                start[i + 1] = (ushort)((start[i] + lenCnt[i]) << 1);
            for (int i = 0; i < n; i++)
                code[i] = start[len[i]]++;
        }

        /// <summary>Builds the Huffman code of freq[0..n-1]; returns the root (a leaf when only one symbol occurs).</summary>
        private int MakeTree(int n, ushort[] freq, byte[] len, ushort[] code) {
            treeN = n;
            treeFreq = freq;
            heap = new int[NC + 1];
            heapsize = 0;
            int avail = n;
            for (int i = 0; i < n; i++) {
                len[i] = 0;
                if (freq[i] != 0)
                    heap[++heapsize] = i;
            }
            // With zero or one used symbol no tree is built and heap[1] is returned; callers see a
            // result below n and send that single symbol instead of a length table.
            if (heapsize < 2) {
                code[heap[1]] = 0;
                return heap[1];
            }
            for (int i = heapsize / 2; i >= 1; i--)
                DownHeap(i);
            int p = 0, k;
            do {
                int i = heap[1];
                if (i < n) code[p++] = (ushort)i;
                heap[1] = heap[heapsize--];
                DownHeap(1);
                int j = heap[1];
                if (j < n) code[p++] = (ushort)j;
                k = avail++;
                freq[k] = (ushort)(freq[i] + freq[j]);
                heap[1] = k;
                DownHeap(1);
                childBuffer[k] = (ushort)i;
                childBuffer[2 * NC - 1 + k] = (ushort)j;
            } while (heapsize > 1);
            MakeLen(k, len, code);
            MakeCode(n, len, code, lenCnt);
            return k;
        }
        #endregion

        #region block output (encoder)
        /// <summary>
        /// Counts the symbols WriteCLen will send: 0 means one zero length, 1 a run of 3 to 18
        /// zeros, 2 a run of 20 or more, and k + 2 a length k. A run of 19 becomes a single zero
        /// plus a run of 18.
        /// </summary>
        private void CountTFreq() {
            for (int i = 0; i < NT; i++)
                tFreq[i] = 0;
            int n = NC;
            while (n > 0 && charlenbuffer[n - 1] == 0) n--;
            int p = 0;
            while (p < n) {
                int k = charlenbuffer[p++];
                if (k == 0) {
                    int count = 1;
                    while (p < n && charlenbuffer[p] == 0) { p++; count++; }
                    if (count <= 2) tFreq[0] += (ushort)count;
                    else if (count <= 18) tFreq[1]++;
                    else if (count == 19) { tFreq[0]++; tFreq[1]++; }
                    else tFreq[2]++;
                }
                else
                    tFreq[k + 2]++;
            }
        }

        /// <summary>
        /// Trailing zero lengths are dropped and their count sent first. Lengths up to 6 take 3
        /// bits; longer ones are 111 followed by k - 7 ones and a zero, so 7 is 1110. After index
        /// special, 2 bits tell how many of the entries up to index 5 are zero and skipped.
        /// </summary>
        private void WritePtLen(int n, int nbit, int special) {
            while (n > 0 && positionlenbuffer[n - 1] == 0) n--;
            PutBits(nbit, (uint)n);
            int i = 0;
            while (i < n) {
                int k = positionlenbuffer[i++];
                if (k <= 6) PutBits(3, (uint)k);
                else PutBits(k - 3, (1u << (k - 3)) - 2);
                if (i == special) {
                    while (i < 6 && positionlenbuffer[i] == 0) i++;
                    PutBits(2, (uint)((i - 3) & 3));
                }
            }
        }

        /// <summary>
        /// At this point positionlenbuffer and positioncodebuffer hold the code built from tFreq,
        /// not the position code; SendBlock builds the position code only after this returns.
        /// </summary>
        private void WriteCLen() {
            int n = NC;
            while (n > 0 && charlenbuffer[n - 1] == 0) n--;
            PutBits(C.CBIT, (uint)n);
            int i = 0;
            while (i < n) {
                int k = charlenbuffer[i++];
                if (k == 0) {
                    int count = 1;
                    while (i < n && charlenbuffer[i] == 0) { i++; count++; }
                    if (count <= 2)
                        for (k = 0; k < count; k++) PutBits(positionlenbuffer[0], positioncodebuffer[0]);
                    else if (count <= 18) { PutBits(positionlenbuffer[1], positioncodebuffer[1]); PutBits(4, (uint)(count - 3)); }
                    else if (count == 19) { PutBits(positionlenbuffer[0], positioncodebuffer[0]); PutBits(positionlenbuffer[1], positioncodebuffer[1]); PutBits(4, 15); }
                    else { PutBits(positionlenbuffer[2], positioncodebuffer[2]); PutBits(C.CBIT, (uint)(count - 20)); }
                }
                else
                    PutBits(positionlenbuffer[k + 2], positioncodebuffer[k + 2]);
            }
        }

        /// <summary>
        /// The symbol is p's bit length, and the bits below its top bit follow: p = 13 (binary
        /// 1101) sends symbol 4 and then 101. p = 0 and p = 1 send no extra bits.
        /// </summary>
        private void EncodeP(int p) {
            int c = 0;
            for (int q = p; q != 0; q >>= 1) c++;
            PutBits(positionlenbuffer[c], positioncodebuffer[c]);
            if (c > 1)
                PutBits(c - 1, (uint)(p & (0xFFFF >> (17 - c))));
        }

        /// <summary>
        /// Writes one block: a 16-bit item count, the code for the lengths, the character lengths,
        /// the position lengths, then the items. The order matters because the position buffers
        /// first hold the length code and then the position code.
        /// </summary>
        private void SendBlock() {
            int root = MakeTree(NC, cFreq, charlenbuffer, charcodebuffer);
            // The root's frequency is the sum of all leaves, which is the number of items in the
            // block, including the single-symbol case.
            int size = cFreq[root];
            PutBits(16, (uint)size);
            if (root >= NC) {
                CountTFreq();
                root = MakeTree(NT, tFreq, positionlenbuffer, positioncodebuffer);
                if (root >= NT) WritePtLen(NT, C.TBIT, 3);
                else { PutBits(C.TBIT, 0); PutBits(C.TBIT, (uint)root); }
                WriteCLen();
            }
            else {
                // Zero counts mark single-symbol codes; the decoder reads the next field as the
                // one symbol and spends no bits per item.
                PutBits(C.TBIT, 0); PutBits(C.TBIT, 0);
                PutBits(C.CBIT, 0); PutBits(C.CBIT, (uint)root);
            }
            root = MakeTree(NP, pFreq, positionlenbuffer, positioncodebuffer);
            if (root >= NP) WritePtLen(NP, C.PBIT, -1);
            else { PutBits(C.PBIT, 0); PutBits(C.PBIT, (uint)root); }
            int pos = 0, flags = 0;
            for (int i = 0; i < size; i++) {
                // Every eighth item is preceded by a flag byte; after each shift, bit 0x80 marks
                // the current item as a match.
                if (i % 8 == 0) flags = buffer[pos++];
                else flags <<= 1;
                if ((flags & 0x80) != 0) {
                    int c = buffer[pos++] + 256;
                    PutBits(charlenbuffer[c], charcodebuffer[c]);
                    int k = buffer[pos++] << 8;
                    k += buffer[pos++];
                    EncodeP(k);
                }
                else {
                    int c = buffer[pos++];
                    PutBits(charlenbuffer[c], charcodebuffer[c]);
                }
            }
            // Only these two are cleared, because CountTFreq rebuilds tFreq from scratch for every
            // block.
            Array.Clear(cFreq, 0, NC);
            Array.Clear(pFreq, 0, NP);
        }

        /// <summary>Adds a literal (c &lt; 256) or a match (c = length + 253, p = distance - 1) to the block.</summary>
        private void Output(int c, int p) {
            // When a new flag group starts and the buffer is within 24 bytes of its end, the block
            // is sent first, so a flag byte plus eight three-byte matches always fit.
            if ((outputMask >>= 1) == 0) {
                outputMask = 0x80;
                if (outputPos >= C.BufferSize - 3 * 8) {
                    SendBlock();
                    outputPos = 0;
                }
                cpos = outputPos++;
                buffer[cpos] = 0;
            }
            buffer[outputPos++] = (byte)c;
            cFreq[c]++;
            if (c >= 256) {
                buffer[cpos] |= (byte)outputMask;
                buffer[outputPos++] = (byte)(p >> 8);
                buffer[outputPos++] = (byte)p;
                c = 0;
                // Uses the same bit-length symbol as EncodeP, so pFreq matches what will be sent.
                while (p != 0) { p >>= 1; c++; }
                pFreq[c]++;
            }
        }
        #endregion

        /// <summary>
        /// Mixes three consecutive bytes, so at least three bytes must be available from i;
        /// HashSize is used as a mask.
        /// </summary>
        private static int Hash(byte[] b, int i) {
            return ((b[i] << (2 * C.Hash1)) ^ (b[i + 1] << C.Hash1) ^ b[i + 2]) & (HashSize - 1);
        }

        private void InsertHash(byte[] win, int pos) {
            int h = Hash(win, pos);
            // Links pos in front of the previous chain head for its hash; the chain slot is
            // indexed by pos mod DicSiz.
            prevbuffer[pos & (DicSiz - 1)] = nextbuffer[h];
            nextbuffer[h] = pos;
        }

        /// <summary>
        /// Greedy LZ77: at each position the hash chain is searched for the longest earlier match
        /// within DicSiz, and either a match or a literal goes to Output. Items are gathered until
        /// SendBlock writes them.
        /// </summary>
        public void CompressLZH5() {
            StartIO();
            InitLZH5();
            buffer = new byte[C.BufferSize];
            cFreq = new ushort[2 * NC - 1];
            pFreq = new ushort[2 * NP - 1];
            tFreq = new ushort[2 * NT - 1];
            outputPos = 0; outputMask = 0;
            bitcount = 8; subbitbuf = 0;
            nextbuffer = new int[HashSize];
            prevbuffer = new int[DicSiz];
            for (int i = 0; i < HashSize; i++) nextbuffer[i] = -1;
            // window: up to DicSiz bytes behind pos, up to DicSiz + MaxMatch ahead
            var win = new byte[2 * DicSiz + C.MaxMatch];
            int avail = 0, pos = 0, c;
            while (true) {
                // Before the lookahead could run past the window, the upper half moves down by
                // DicSiz and stored positions are rebased; anything that would fall below 0 is too
                // far away to use and becomes -1.
                if (pos >= 2 * DicSiz - C.MaxMatch) {
                    // slide the window down by DicSiz
                    Array.Copy(win, DicSiz, win, 0, avail - DicSiz);
                    avail -= DicSiz;
                    pos -= DicSiz;
                    for (int i = 0; i < HashSize; i++) nextbuffer[i] = nextbuffer[i] >= DicSiz ? nextbuffer[i] - DicSiz : -1;
                    for (int i = 0; i < DicSiz; i++) prevbuffer[i] = prevbuffer[i] >= DicSiz ? prevbuffer[i] - DicSiz : -1;
                }
                // Fills the window while input lasts; once InputEOF is set, no more reads are
                // attempted.
                while (avail < win.Length && !InputEOF && (c = ReadByte()) >= 0)
                    win[avail++] = (byte)c;
                int lookahead = avail - pos;
                if (lookahead <= 0)
                    break;
                int bestLen = 0, bestPos = 0;
                if (lookahead >= C.Threshold5) {
                    int limit = Math.Min(C.MaxMatch, lookahead);
                    int cand = nextbuffer[Hash(win, pos)];
                    // pos - cand < DicSiz keeps the distance within what ExpandLZH5's ring can
                    // reproduce.
                    for (int chain = 0; cand >= 0 && pos - cand < DicSiz && chain < MaxChain; chain++) {
                        int l = 0;
                        while (l < limit && win[cand + l] == win[pos + l]) l++;
                        if (l > bestLen) {
                            bestLen = l;
                            bestPos = cand;
                            if (l == limit) break;
                        }
                        cand = prevbuffer[cand & (DicSiz - 1)];
                    }
                }
                int step;
                if (bestLen >= C.Threshold5) {
                    // Length Threshold5 becomes the first symbol above CharMax; the distance is
                    // sent minus 1, as ExpandLZH5 expects.
                    Output(bestLen + (C.CharMax + 1 - C.Threshold5), pos - bestPos - 1);
                    step = bestLen;
                }
                else {
                    Output(win[pos], 0);
                    step = 1;
                }
                // Every position covered by the step enters the hash chains, but only while enough
                // bytes remain for Hash to read.
                for (int i = 0; i < step; i++, pos++)
                    if (avail - pos >= C.Threshold5)
                        InsertHash(win, pos);
            }
            // Sends the items left over; the 7 zero bits then push out any partly built byte.
            SendBlock();
            PutBits(7, 0);
        }

        #region block input (decoder)
        /// <summary>Fills table so that the next tablebits bits give the symbol, longer codes by tree.</summary>
        private void MakeTable(int nchar, byte[] bitlen, int tablebits, ushort[] table) {
            var count = new int[17];
            var weight = new int[17];
            var start = new int[18];
            for (int i = 0; i < nchar; i++) {
                if (bitlen[i] > 16)
                    throw new ELZHBadDecodeTable("Bad decode table");
                count[bitlen[i]]++;
            }
            for (int i = 1; i <= 16; i++)
                start[i + 1] = start[i] + (count[i] << (16 - i));
            if (start[17] != 1 << 16)
                throw new ELZHBadDecodeTable("Bad decode table");
            int jutbits = 16 - tablebits;
            for (int i = 1; i <= tablebits; i++) {
                start[i] >>= jutbits;
                weight[i] = 1 << (tablebits - i);
            }
            for (int i = tablebits + 1; i <= 16; i++)
                weight[i] = 1 << (16 - i);
            // Only the entries where longer codes hang are cleared, because 0 there means no tree
            // node has been added yet.
            int fill = start[tablebits + 1] >> jutbits, end = 1 << tablebits;
            while (fill < end)
                table[fill++] = 0;
            // New tree nodes are numbered from nchar; mask selects the first code bit below the
            // table bits, and k shifts left so each further bit passes under it.
            int avail = nchar, mask = 1 << (15 - tablebits);
            for (int ch = 0; ch < nchar; ch++) {
                int len = bitlen[ch];
                if (len == 0)
                    continue;
                int nextcode = start[len] + weight[len];
                if (len <= tablebits) {
                    for (int i = start[len]; i < nextcode; i++)
                        table[i] = (ushort)ch;
                }
                else {
                    int k = start[len];
                    // p is a reference to the slot being filled, first the table entry and then a
                    // child slot, so assigning to it links the new node in place.
                    ref ushort p = ref table[k >> jutbits];
                    for (int i = len - tablebits; i != 0; i--) {
                        if (p == 0) {
                            childBuffer[avail] = childBuffer[2 * NC - 1 + avail] = 0;
                            p = (ushort)avail++;
                        }
                        if ((k & mask) != 0) p = ref childBuffer[2 * NC - 1 + p];
                        else p = ref childBuffer[p];
                        k <<= 1;
                    }
                    p = (ushort)ch;
                }
                start[len] = nextcode;
            }
        }

        /// <summary>
        /// Mirrors WritePtLen. A count of 0 means a single symbol: every table entry becomes it and
        /// all lengths become 0, so FillBuf(0) reads no bits per item.
        /// </summary>
        private void ReadPtLen(int nn, int nbit, int special) {
            int n = GetBits(nbit);
            if (n == 0) {
                int c = GetBits(nbit);
                for (int i = 0; i < nn; i++) positionlenbuffer[i] = 0;
                for (int i = 0; i < 256; i++) positiontablebuffer[i] = (ushort)c;
                return;
            }
            if (n > nn)
                throw new ELZHBadDecodeTable("Bad decode table");
            int j = 0;
            while (j < n) {
                // The top 3 bits give the length; 7 means ones follow, each adding 1.
                int c = (int)(bitbuf >> 13);
                if (c == 7) {
                    uint mask = 1u << 12;
                    while ((mask & bitbuf) != 0) { mask >>= 1; c++; }
                    if (c > 16)
                        throw new ELZHBadDecodeTable("Bad decode table");
                }
                // Consumes exactly the bits of the length: 3 for short ones, or c - 3 for long
                // ones, since c = 9 is 111, 11 and 0, which is 6 bits.
                FillBuf(c < 7 ? 3 : c - 3);
                positionlenbuffer[j++] = (byte)c;
                // Matches the 2-bit skip count WritePtLen writes after index special.
                if (j == special) {
                    c = GetBits(2);
                    while (--c >= 0 && j < nn) positionlenbuffer[j++] = 0;
                }
            }
            while (j < nn) positionlenbuffer[j++] = 0;
            MakeTable(nn, positionlenbuffer, 8, positiontablebuffer);
        }

        /// <summary>
        /// Decodes the character lengths with the code ReadPtLen just loaded into the position
        /// buffers; symbols 0, 1 and 2 expand to 1, 3 to 18 or 20 or more zero lengths.
        /// </summary>
        private void ReadCLen() {
            int n = GetBits(C.CBIT);
            if (n == 0) {
                int c = GetBits(C.CBIT);
                for (int i = 0; i < NC; i++) charlenbuffer[i] = 0;
                for (int i = 0; i < 4096; i++) chartablebuffer[i] = (ushort)c;
                return;
            }
            if (n > NC)
                throw new ELZHBadDecodeTable("Bad decode table");
            int j = 0;
            while (j < n) {
                // The top 8 bits pick a table entry; any longer code continues through childBuffer
                // using bit 7 and below.
                int c = positiontablebuffer[bitbuf >> 8];
                if (c >= NT) {
                    uint mask = 1u << 7;
                    do {
                        c = (bitbuf & mask) != 0 ? Right(c) : Left(c);
                        mask >>= 1;
                    } while (c >= NT && mask != 0);
                }
                if (c >= NT)
                    throw new ELZHBadDecodeTable("Bad decode table");
                FillBuf(positionlenbuffer[c]);
                if (c <= 2) {
                    if (c == 0) c = 1;
                    else if (c == 1) c = GetBits(4) + 3;
                    else c = GetBits(C.CBIT) + 20;
                    // A run that would pass NC entries throws instead of writing past the array.
                    if (j + c > NC)
                        throw new ELZHBadDecodeTable("Bad decode table");
                    while (--c >= 0) charlenbuffer[j++] = 0;
                }
                else
                    charlenbuffer[j++] = (byte)(c - 2);
            }
            while (j < NC) charlenbuffer[j++] = 0;
            MakeTable(NC, charlenbuffer, 12, chartablebuffer);
        }

        /// <summary>
        /// At the start of each block the header is read in the order SendBlock writes it. The top
        /// 12 bits pick a table entry, and bits 3..0 finish codes of up to 16 bits through the
        /// tree.
        /// </summary>
        private int DecodeC() {
            if (blocksize == 0) {
                blocksize = GetBits(16);
                ReadPtLen(NT, C.TBIT, 3);
                ReadCLen();
                ReadPtLen(NP, C.PBIT, -1);
            }
            blocksize--;
            int j = chartablebuffer[bitbuf >> 4];
            if (j >= NC) {
                uint mask = 1u << 3;
                do {
                    j = (bitbuf & mask) != 0 ? Right(j) : Left(j);
                    mask >>= 1;
                } while (j >= NC && mask != 0);
            }
            if (j >= NC)
                throw new ELZHBadDecodeTable("Bad decode table");
            FillBuf(charlenbuffer[j]);
            return j;
        }

        /// <summary>
        /// Symbol j is a bit length, and j - 1 further bits follow under an implied leading 1: j =
        /// 4 with 101 gives 8 + 5 = 13, as EncodeP sent it.
        /// </summary>
        private int DecodeP() {
            int j = positiontablebuffer[bitbuf >> 8];
            if (j >= NP) {
                uint mask = 1u << 7;
                do {
                    j = (bitbuf & mask) != 0 ? Right(j) : Left(j);
                    mask >>= 1;
                } while (j >= NP && mask != 0);
            }
            if (j >= NP)
                throw new ELZHBadDecodeTable("Bad decode table");
            FillBuf(positionlenbuffer[j]);
            if (j != 0)
                j = (1 << (j - 1)) + GetBits(j - 1);
            return j;
        }
        #endregion

        /// <summary>Expands until destSize bytes are written.</summary>
        public void ExpandLZH5(long destSize) {
            StartIO();
            InitLZH5();
            blocksize = 0;
            // Loads the first 16 bits into bitbuf; bitcount is 0 after InitLZH5, so this reads the
            // first bytes.
            FillBuf(16);
            // The ring starts at 0 with no preset contents, matching CompressLZH5, whose window
            // also starts empty.
            int r = 0;
            for (long count = 0; count < destSize; ) {
                int c = DecodeC();
                if (c <= C.CharMax) {
                    textbuffer5[r] = (byte)c;
                    r = (r + 1) & (DicSiz - 1);
                    WriteByte(c);
                    count++;
                }
                else {
                    // Turns the symbol back into the match length by reversing the offset used in
                    // CompressLZH5.
                    int j = c - (C.CharMax + 1 - C.Threshold5);
                    int i = (r - DecodeP() - 1) & (DicSiz - 1);
                    // The copy stops at destSize even in the middle of a match, and it may overlap
                    // the bytes it is writing.
                    while (--j >= 0 && count < destSize) {
                        c = textbuffer5[i];
                        textbuffer5[r] = (byte)c;
                        i = (i + 1) & (DicSiz - 1);
                        r = (r + 1) & (DicSiz - 1);
                        WriteByte(c);
                        count++;
                    }
                }
            }
        }
        #endregion
    }
}
