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
        }
    }
}
