// Example: compresses a file into an archive with TCompress, lists the archive and expands the
// file again into a folder beside it.
//   mono CompressExample.exe <file> [<archive>] [RLE|LZH|LH5|NON]
using System;
using System.IO;
using Compress;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;

namespace CompressExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CompressExample <file> [<archive>] [RLE|LZH|LH5|NON]");
                return 2;
            }
            string file = Path.GetFullPath(args[0]);
            string archive = Path.GetFullPath(args.Length > 1 ? args[1] : file + ".arc");
            string code = args.Length > 2 ? args[2].ToUpperInvariant() : "LH5";
            if (archive == file)
            {
                // The archive is deleted before compressing: that would delete the input.
                Console.Error.WriteLine("the archive {0} is the file to compress", archive);
                return 1;
            }
            var comp = new TCompress(null);

            // The component's paths use '\' between folder and name.
            comp.TargetPath = Path.GetDirectoryName(file) + "\\";
            string name = comp.TargetPath + Path.GetFileName(file);
            try
            {
                TCompressionMethod method = comp.Recognize(code);
                if (File.Exists(archive))
                    File.Delete(archive);
                comp.CompressFile(archive, ref name, method);
            }
            catch (Exception e) when (e is EUnrecognizedCompressionMethod || e is EFCreateError)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            if (name == "")
            {
                // CompressFile empties the name of a file it could not open, and leaves the archive it began.
                File.Delete(archive);
                Console.Error.WriteLine("cannot open {0}", file);
                return 1;
            }
            Console.WriteLine("compressed {0} into {1} ({2}% smaller)", file, archive, comp.CompressedPercentage);

            var info = new TStringList();
            comp.ScanCompressedFile(archive, ref info);
            for (int i = 0; i < info.Count; i++)
            {
                var fi = (TCompressedFileInfo)info.get_Objects(i);
                Console.WriteLine("  {0}  {1} -> {2} bytes, {3}", info.get_Strings(i), fi.Fullsize, fi.CompressedSize, fi.CompressedMode);
            }
            comp.FreeFileList(info);

            string outDir = Path.Combine(Path.GetDirectoryName(archive), "expanded");
            comp.TargetPath = outDir + "\\";
            comp.MakeDirectories = true;
            string expanded = Path.GetFileName(file);
            comp.ExpandFile(ref expanded, archive);
            string outFile = Path.Combine(outDir, Path.GetFileName(file));
            bool same = File.Exists(outFile) && StructuralEquals(File.ReadAllBytes(file), File.ReadAllBytes(outFile));
            Console.WriteLine("expanded to {0}: {1}", outFile, same ? "same as the original" : "DIFFERENT");
            return same ? 0 : 1;
        }

        private static bool StructuralEquals(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }
    }
}
