using System;
using System.Collections;
using System.IO;
using Xunit;

namespace Licensing.Tests
{
    public class BinaryTests
    {
        // Stands under the name of a library type, so that an entry naming the library's type is
        // found here under another token.
        private sealed class LeaseRecord
        {
        }

        private static int CatchFormat(string s)
        {
            try
            {
                return int.Parse(s);
            }
            catch (FormatException)
            {
                return -1;
            }
        }

        [Fact]
        public void ResourceDirectoryIsWrittenBackWithItsTokensFixedUp()
        {
            DataReader library = new DataReader(typeof(ManifestData).Module);
            DataReader tests = new DataReader(typeof(BinaryTests).Module);
            MetadataRow[] rows = (MetadataRow[])tests.GetTable(DataReader.MethodDefTable);
            uint index = (uint)Array.FindIndex(rows, r => r.Name == nameof(CatchFormat));

            MemoryStream blob = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(blob);
            writer.Write((ushort)0);
            writer.Write(0u); // a stale token for the catch clause
            writer.Write((ushort)1);
            writer.Write((uint)typeof(global::LeaseRecord).MetadataToken);
            writer.Write(1u);

            ManifestData manifest = new ManifestData(library, tests, index, blob.ToArray());
            Assert.Single(manifest.ImageDirs);
            Assert.False(manifest.CanEditActivations);
            manifest.ComputeFixupFlags();
            Assert.True(manifest.CanEditActivations);
            manifest.UpdateFlags(2);

            BinaryReader reader = new BinaryReader(new MemoryStream(manifest.ToBytes()));
            Assert.Equal(1, reader.ReadUInt16());
            Assert.Equal(0x01u, reader.ReadUInt32() >> 24); // the clause's own type reference
            Assert.Equal(1, reader.ReadUInt16());
            Assert.Equal((uint)typeof(LeaseRecord).MetadataToken, reader.ReadUInt32());
            Assert.Equal(3u, reader.ReadUInt32());
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void AssemblyIsCopiedAndReportedButNeverOntoItself()
        {
            string source = Path.GetDirectoryName(typeof(ManifestData).Assembly.Location);
            string target = Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"));
            AssemblyRef reference = new AssemblyRef(typeof(ManifestData).Assembly.Location);
            try
            {
                AppDomainPackageInfoForExecution copy = new AppDomainPackageInfoForExecution(
                    new Licensor(source), null, reference, target, false, new Hashtable(), false);
                Assert.Equal("Licensing", copy.Identity.Name);
                Assert.True(File.Exists(Path.Combine(target, "Licensing.dll")));
                Assert.Same(copy.Manifest, ReportingContext.bmx.Assemblies[ReportingContext.bmx.Assemblies.Count - 1]);
                Assert.Equal(new object[] { "Licensing.dll" }, copy.Manifest.Modules.ToArray());

                DataReader tables;
                uint row;
                Assert.True(copy.TryResolveType(nameof(ManifestData), out tables, out row));
                Assert.Equal(nameof(ManifestData), tables.GetEntryName(row));
                copy.Save(true);
                Assert.Equal(File.ReadAllBytes(reference.c), File.ReadAllBytes(Path.Combine(target, "Licensing.dll")));

                Assert.Throws<SameDirectoryException>(() => new LicensedAssembly(
                    new Licensor(source), reference, source, false, new Hashtable(), false));
            }
            finally
            {
                Directory.Delete(target, true);
            }
        }
    }
}
