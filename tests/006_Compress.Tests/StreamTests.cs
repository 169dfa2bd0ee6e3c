using System.Linq;
using System.Text;
using Compress;
using Elrevia.Vcl;
using Xunit;

namespace Compress.Tests
{
    public class StreamTests
    {
        internal static byte[] Sample()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 3000; i++)
                sb.Append("line ").Append(i % 37).Append(" of the sample text, aaaaaaa\u0094 ").Append((char)(i * 7 % 256));
            return Encoding.GetEncoding(28591).GetBytes(sb.ToString());
        }

        internal static TMemoryStream StreamOf(byte[] data)
        {
            var s = new TMemoryStream();
            s.Write(data, data.Length);
            s.Seek(0, TSeekOrigin.soBeginning);
            return s;
        }

        [Theory]
        [InlineData(TCompressionMethod.coNone)]
        [InlineData(TCompressionMethod.coRLE)]
        [InlineData(TCompressionMethod.coLZH)]
        [InlineData(TCompressionMethod.coLZH5)]
        public void Stream_round_trip_gives_the_input_back(TCompressionMethod method)
        {
            byte[] data = Sample();
            var comp = new TCompress(null);
            var packed = new TMemoryStream();
            comp.Compress(packed, StreamOf(data), method);
            if (method == TCompressionMethod.coLZH || method == TCompressionMethod.coLZH5)
                Assert.True(packed.Size < data.Length / 2, "compressed to " + packed.Size);
            packed.Seek(0, TSeekOrigin.soBeginning);
            var unpacked = new TMemoryStream();
            comp.Expand(unpacked, packed);
            Assert.Equal(data, unpacked.ToArray());

            Assert.Equal(data, KeyedRoundTrip(-7, data, method));
            Assert.Empty(KeyedRoundTrip(5, new byte[0], method));

            // a rest under 21 bytes, past a prefix of the caller's own, is stored as it is, as a stream of that size is
            TMemoryStream rest = StreamOf(data.Take(28).ToArray());
            rest.Seek(24, TSeekOrigin.soBeginning);
            packed = new TMemoryStream();
            comp.Compress(packed, rest, method);
            packed.Seek(0, TSeekOrigin.soBeginning);
            unpacked = new TMemoryStream();
            comp.Expand(unpacked, packed);
            Assert.Equal(data.Skip(24).Take(4).ToArray(), unpacked.ToArray());
        }

        private static byte[] KeyedRoundTrip(int key, byte[] data, TCompressionMethod method)
        {
            var comp = new TCompress(null) { Key = key };
            var packed = new TMemoryStream();
            comp.Compress(packed, StreamOf(data), method);
            packed.Seek(0, TSeekOrigin.soBeginning);
            var unpacked = new TMemoryStream();
            comp.Expand(unpacked, packed);
            return unpacked.ToArray();
        }
    }
}

namespace Compress.Tests
{
    public class StreamFaultTests
    {
        [Fact]
        public void String_round_trip_gives_the_input_back()
        {
            string text = string.Concat(System.Linq.Enumerable.Repeat("a string that repeats itself, ", 50));
            var comp = new TCompress(null);
            string packed = comp.CompressString(text, TCompressionMethod.coLZH);
            Assert.True(packed.Length < text.Length / 2);
            Assert.Equal(text, comp.ExpandString(packed));
        }

        [Fact]
        public void Incompressible_data_is_stored_instead()
        {
            var data = new byte[5000];
            new System.Random(1).NextBytes(data);
            var comp = new TCompress(null);
            var packed = new TMemoryStream();
            comp.Compress(packed, StreamTests.StreamOf(data), TCompressionMethod.coLZH5);
            Assert.Equal(data.Length, packed.Size);
            packed.Seek(0, TSeekOrigin.soBeginning);
            var unpacked = new TMemoryStream();
            comp.Expand(unpacked, packed);
            Assert.Equal(data, unpacked.ToArray());

            // so is the data from where the stream stands, after a prefix of the caller's own, under a key
            TMemoryStream tail = StreamTests.StreamOf(new byte[] { 9, 9, 9 }.Concat(data).ToArray());
            tail.Seek(3, TSeekOrigin.soBeginning);
            comp.Key = 7;
            packed = new TMemoryStream();
            comp.Compress(packed, tail, TCompressionMethod.coLZH5);
            packed.Seek(0, TSeekOrigin.soBeginning);
            unpacked = new TMemoryStream();
            comp.Expand(unpacked, packed);
            Assert.Equal(data, unpacked.ToArray());
        }

        private sealed class Headers : TCompress
        {
            public Headers() : base(null) { }
            // bytes written for a single-stream header of that size, and the size the header is counted at
            public long[] WrittenAndCounted(long size)
            {
                var hdr = default(TCompressHeader);
                hdr.__Initialize__();
                SetHeader(ref hdr, "LZH", TCompressArchiveType.caSingle, size);
                var s = new TMemoryStream();
                WriteHeader(s, ref hdr);
                return new long[] { s.Size, SizeOfHeader(hdr) };
            }
        }

        [Fact]
        public void Header_of_a_stream_over_2_GB_is_counted_as_written()
        {
            long[] sizes = new Headers().WrittenAndCounted(3L << 30);
            Assert.Equal(sizes[0], sizes[1]);
        }

        [Theory]
        [InlineData(TCompressionMethod.coRLE)]
        [InlineData(TCompressionMethod.coLZH)]
        [InlineData(TCompressionMethod.coLZH5)]
        public void Damaged_data_is_refused(TCompressionMethod method)
        {
            byte[] data = StreamTests.Sample();
            var comp = new TCompress(null);
            var packed = new TMemoryStream();
            comp.Compress(packed, StreamTests.StreamOf(data), method);
            byte[] bytes = packed.ToArray();
            bytes[bytes.Length / 2] ^= 0x5A;
            var ex = Record.Exception(() => comp.Expand(new TMemoryStream(), StreamTests.StreamOf(bytes)));
            Assert.True(ex is EBadChecksum || ex is ELZHBadDecodeTable, ex == null ? "no error" : ex.ToString());
        }
    }
}
