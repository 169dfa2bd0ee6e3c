using System;
using System.IO;
using System.Linq;
using Compress;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace Compress.Tests
{
    public class ArchiveTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "006_" + Guid.NewGuid().ToString("N"));
        private readonly string src, outDir, arc;

        public ArchiveTests()
        {
            src = Path.Combine(root, "src");
            outDir = Path.Combine(root, "out");
            Directory.CreateDirectory(src);
            arc = Path.Combine(root, "test.arc");
            File.WriteAllBytes(Path.Combine(src, "a.txt"), StreamTests.Sample());
            File.WriteAllText(Path.Combine(src, "b.txt"), string.Concat(Enumerable.Repeat("bbbbbbbb 12345 ", 400)));
            File.WriteAllBytes(Path.Combine(src, "c.dat"), new byte[] { 1, 2, 3 });
        }

        public void Dispose()
        {
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private static TStringList List(params string[] items)
        {
            var l = new TStringList();
            foreach (string s in items) l.Add(s);
            return l;
        }

        private TStringList Scan(TCompress comp)
        {
            var info = new TStringList();
            comp.ScanCompressedFile(arc, ref info);
            return info;
        }

        private TCompress Packer(int key = 0)
        {
            var comp = new TCompress(null) { TargetPath = src + "\\", Key = key };
            comp.CompressFiles(arc, List(src + "\\a.txt", src + "\\b.txt", src + "\\c.dat"), TCompressionMethod.coLZH5);
            return comp;
        }

        [Fact]
        public void Archive_is_written_listed_expanded_and_pruned()
        {
            var date = new DateTime(2001, 2, 3, 4, 5, 6);
            File.SetLastWriteTime(Path.Combine(src, "c.dat"), date);
            Packer();
            var comp = new TCompress(null) { TargetPath = outDir + "\\", MakeDirectories = true };
            TStringList info = Scan(comp);
            Assert.Equal(new[] { "a.txt", "b.txt", "c.dat" }, Enumerable.Range(0, info.Count).Select(info.get_Strings));
            var a = (TCompressedFileInfo)info.get_Objects(0);
            Assert.Equal(new FileInfo(Path.Combine(src, "a.txt")).Length, a.Fullsize);
            Assert.Equal(TCompressionMethod.coLZH5, a.CompressedMode);
            Assert.True(a.CompressedSize < a.Fullsize / 2);
            // c.dat is too small to gain anything and is stored as it is
            Assert.Equal(TCompressionMethod.coNone, ((TCompressedFileInfo)info.get_Objects(2)).CompressedMode);

            comp.ExpandFiles(arc, null);
            foreach (string f in new[] { "a.txt", "b.txt", "c.dat" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, f)), File.ReadAllBytes(Path.Combine(outDir, f)));
            Assert.Equal(date, File.GetLastWriteTime(Path.Combine(outDir, "c.dat")));

            comp.DeleteFiles(arc, List("b.txt"));
            info = Scan(comp);
            Assert.Equal(new[] { "a.txt", "c.dat" }, Enumerable.Range(0, info.Count).Select(info.get_Strings));
            Directory.Delete(outDir, true);
            comp.ExpandFiles(arc, List("a.txt"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "a.txt")), File.ReadAllBytes(Path.Combine(outDir, "a.txt")));
            Assert.False(File.Exists(Path.Combine(outDir, "c.dat")));

            // an empty file last in the archive is expanded too
            File.WriteAllBytes(Path.Combine(src, "e.dat"), new byte[0]);
            File.Delete(arc);
            new TCompress(null) { TargetPath = src + "\\" }.CompressFiles(arc, List(src + "\\c.dat", src + "\\e.dat"), TCompressionMethod.coLZH5);
            comp.ExpandFiles(arc, null);
            Assert.True(File.Exists(Path.Combine(outDir, "e.dat")));

            // "*" from the file check stops the deleting: the files after it stay
            comp.OnCheckFile += (ref string name, TCProcessMode mode) => { if (name == "c.dat") name = "*"; };
            comp.DeleteFiles(arc, List("b.txt", "c.dat", "e.dat"));
            info = Scan(comp);
            Assert.Equal(new[] { "c.dat", "e.dat" }, Enumerable.Range(0, info.Count).Select(info.get_Strings));
        }

        [Fact]
        public void Expanded_files_stay_in_the_target_folder()
        {
            // stored as "sub\d.txt", "..\up.txt" (a name under TargetPath) and "\...\far.txt" (a name outside it)
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "sub", "d.txt"), "d");
            File.WriteAllText(Path.Combine(root, "up.txt"), "up");
            File.WriteAllText(Path.Combine(root, "far.txt"), "far");
            string far = root.Replace('/', '\\') + "\\far.txt";
            new TCompress(null) { TargetPath = src + "\\" }.CompressFiles(arc, List(src + "\\sub\\d.txt", src + "\\..\\up.txt", far), TCompressionMethod.coLZH5);
            File.Delete(Path.Combine(root, "up.txt"));
            File.Delete(Path.Combine(root, "far.txt"));

            new TCompress(null) { TargetPath = outDir + "\\", MakeDirectories = true }.ExpandFiles(arc, null);
            Assert.Equal("d", File.ReadAllText(Path.Combine(outDir, "sub", "d.txt")));
            Assert.Equal("up", File.ReadAllText(Path.Combine(outDir, "up.txt")));
            Assert.Equal("far", File.ReadAllText(Path.Combine(outDir, root.Substring(Path.GetPathRoot(root).Length), "far.txt")));
            Assert.False(File.Exists(Path.Combine(root, "up.txt")));
            Assert.False(File.Exists(Path.Combine(root, "far.txt")));
        }

        [Fact]
        public void Locked_archive_needs_its_key()
        {
            Packer(key: 4711);
            var info = Scan(new TCompress(null));
            Assert.True(((TCompressedFileInfo)info.get_Objects(0)).Locked);
            foreach (int wrong in new[] { 0, 4712 })
            {
                var comp = new TCompress(null) { TargetPath = outDir + "\\", MakeDirectories = true, Key = wrong };
                Assert.Throws<EInvalidKey>(() => comp.ExpandFiles(arc, null));
                Assert.False(File.Exists(Path.Combine(outDir, "a.txt")));
            }
            var right = new TCompress(null) { TargetPath = outDir + "\\", MakeDirectories = true, Key = 4711 };
            right.ExpandFiles(arc, null);
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.txt")), File.ReadAllBytes(Path.Combine(outDir, "b.txt")));

            // so is a file whose locked flags carry the size bit (0x80) of a file over 2 GB, with its high size words after them
            byte[] bytes = File.ReadAllBytes(arc);
            bytes[21 + 21] |= 0x80;
            File.WriteAllBytes(arc, bytes.Take(21 + 25).Concat(new byte[8]).Concat(bytes.Skip(21 + 25)).ToArray());
            File.Delete(Path.Combine(outDir, "a.txt"));
            right.ExpandFiles(arc, List("a.txt"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "a.txt")), File.ReadAllBytes(Path.Combine(outDir, "a.txt")));

            // a negative key locks the archive as well, and opens it
            File.Delete(arc);
            Packer(key: -4711);
            Assert.True(((TCompressedFileInfo)Scan(right).get_Objects(0)).Locked);
            new TCompress(null) { TargetPath = outDir + "\\", Key = -4711 }.ExpandFiles(arc, null);
        }

        [Fact]
        public void Missing_input_file_is_skipped_or_raised()
        {
            var comp = new TCompress(null) { TargetPath = src + "\\" };
            var files = List(src + "\\a.txt", src + "\\missing.txt");
            comp.CompressFiles(arc, files, TCompressionMethod.coLZH);
            Assert.Equal(1, files.Count);
            Assert.Equal(1, Scan(comp).Count);

            comp.ExceptionOnFileError = true;
            Assert.Throws<EFOpenError>(() => comp.CompressFiles(arc, List(src + "\\missing.txt"), TCompressionMethod.coLZH));
        }

        [Fact]
        public void Example_reports_a_missing_input_file_an_unknown_method_and_a_missing_folder()
        {
            var main = Type.GetType("CompressExample.Program, CompressExample").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            string missingFolder = Path.Combine(root, "nowhere", "test.arc");
            var cases = new[]
            {
                new[] { Path.Combine(src, "missing.txt"), arc, "cannot open" },
                new[] { Path.Combine(src, "a.txt"), arc, "ZIP", "Unrecognized compression method" },
                new[] { Path.Combine(src, "a.txt"), missingFolder, "Cannot create file" },
                new[] { Path.Combine(src, "a.txt"), Path.Combine(src, ".", "a.txt"), "is the file to compress" },
            };
            foreach (string[] args in cases)
            {
                var err = new StringWriter();
                TextWriter old = Console.Error;
                Console.SetError(err);
                try { Assert.Equal(1, main.Invoke(null, new object[] { args.Take(args.Length - 1).ToArray() })); }
                finally { Console.SetError(old); }
                Assert.Contains(args.Last(), err.ToString());
                Assert.Equal(Path.GetFullPath(args[1]) == args[0], File.Exists(args[1]));
                Assert.Equal(StreamTests.Sample(), File.ReadAllBytes(Path.Combine(src, "a.txt")));
            }
        }

        [Fact]
        public void Wildcards_pick_matching_files()
        {
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "sub", "d.txt"), "d");
            var comp = new TCompress(null);
            var list = new TStringList();
            comp.GetMatchingFiles(list, Path.Combine(src, "*.txt"));
            Assert.Equal(new[] { "a.txt", "b.txt" }, Names(list));
            comp.GetAllFilesInDir(list, src, "*.txt/S", false);
            Assert.Equal(new[] { "a.txt", "b.txt", "d.txt" }, Names(list));
        }

        private static string[] Names(TStringList list)
        {
            return Enumerable.Range(0, list.Count).Select(i => SysUtils.ExtractFileName(list.get_Strings(i))).OrderBy(s => s).ToArray();
        }
    }
}
