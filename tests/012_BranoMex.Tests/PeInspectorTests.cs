using System;
using System.IO;
using App.Levels;
using Xunit;

namespace BranoMex.Prirara.VisualStudio.Tests
{
	public class PeInspectorTests
	{
		[Fact]
		public void AManagedAssemblyOnDiskIsAManaged32BitImage()
		{
			Assert.Equal(Priority.Critical, PeInspector.GetImageKind(typeof(PeInspector).Assembly.Location));
		}

		// A PE image cut down to the bytes PeInspector reads: "MZ", the header offset at 60, "PE",
		// the optional header magic, NumberOfRvaAndSizes and the CLR directory's RVA.
		static byte[] Image(bool is64, int directories, int clrRva)
		{
			var bytes = new byte[512];
			bytes[0] = (byte)'M';
			bytes[1] = (byte)'Z';
			const int pe = 128;
			BitConverter.GetBytes(pe).CopyTo(bytes, 60);
			bytes[pe] = (byte)'P';
			bytes[pe + 1] = (byte)'E';
			int optional = pe + 24;
			BitConverter.GetBytes((ushort)(is64 ? 523 : 267)).CopyTo(bytes, optional);
			int count = optional + (is64 ? 108 : 92);
			BitConverter.GetBytes(directories).CopyTo(bytes, count);
			BitConverter.GetBytes(clrRva).CopyTo(bytes, count + 4 + 14 * 8);
			return bytes;
		}

		static Priority Kind(byte[] image) { return PeInspector.GetImageKind(new MemoryStream(image)); }

		[Fact]
		public void TheKindFollowsTheMagicAndTheClrDirectory()
		{
			Assert.Equal(Priority.Normal, Kind(Image(false, 16, 0)));
			Assert.Equal(Priority.High, Kind(Image(true, 16, 0)));
			Assert.Equal(Priority.Critical, Kind(Image(false, 16, 0x2000)));
			Assert.Equal(Priority.Fatal, Kind(Image(true, 16, 0x2000)));
			// Fewer data directories than 16: the CLR entry is not looked at.
			Assert.Equal(Priority.Normal, Kind(Image(false, 10, 0x2000)));
		}

		[Fact]
		public void StreamsThatAreNoPeImageAreLow()
		{
			Assert.Equal(Priority.Low, PeInspector.GetImageKind(new MemoryStream(new byte[] { 1, 2, 3 })));
			var noPe = Image(false, 16, 0x2000);
			noPe[128] = (byte)'X';
			Assert.Equal(Priority.Low, Kind(noPe));
			var badMagic = Image(false, 16, 0x2000);
			badMagic[128 + 24] = 0;
			Assert.Equal(Priority.Low, Kind(badMagic));
		}
	}
}
