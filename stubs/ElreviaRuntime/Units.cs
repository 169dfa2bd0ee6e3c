// Stand-in for the Pascal-style runtime's units SysUtils, Classes, WinUtils and Types
// (Elrevia.Vcl.Units) and their exceptions: the file, path and string routines 006 calls, over
// System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
    public class EInOutError : Exception
    {
        public readonly int ErrorCode;
        public EInOutError(int code) : base("I/O error " + code) { ErrorCode = code; }
        public EInOutError(string message) : base(message) { }
    }

    public class EStreamError : Exception { public EStreamError(string message) : base(message) { } }
    public class EWriteError : EStreamError { public EWriteError(string message) : base(message) { } }
    public class EReadError : EStreamError { public EReadError(string message) : base(message) { } }
    public class EFileStreamError : EStreamError { public EFileStreamError(string message) : base(message) { } }
    public class EFOpenError : EFileStreamError { public EFOpenError(string message) : base(message) { } }
    public class EFCreateError : EFileStreamError { public EFCreateError(string message) : base(message) { } }
    public class EResNotFound : Exception { public EResNotFound(string message) : base(message) { } }

    /// <summary>One entry found by FindFirst/FindNext.</summary>
    public struct TSearchRec
    {
        public int Time;
        public long Size;
        public int Attr;
        public string Name;
        public int ExcludeAttr;
        internal IEnumerator<FileSystemInfo> FindHandle;
    }

    public sealed class SysUtils
    {
        public const int faReadOnly = 0x01, faHidden = 0x02, faSysFile = 0x04, faVolumeID = 0x08, faDirectory = 0x10, faArchive = 0x20;

        /// <summary>Paths in the code use '\'; on other systems they are turned into native ones.</summary>
        public static string NativePath(string path)
        {
            if (path == null || Path.DirectorySeparatorChar == '\\')
                return path;
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static bool IsDelimiter(char c) { return c == '\\' || c == '/' || c == ':'; }

        public static string ExtractFilePath(string fileName)
        {
            fileName = fileName ?? "";
            int i = fileName.Length - 1;
            while (i >= 0 && !IsDelimiter(fileName[i])) i--;
            return fileName.Substring(0, i + 1);
        }

        public static string ExtractFileName(string fileName)
        {
            fileName = fileName ?? "";
            return fileName.Substring(ExtractFilePath(fileName).Length);
        }

        public static string ExtractFileExt(string fileName)
        {
            fileName = fileName ?? "";
            int i = fileName.Length - 1;
            while (i >= 0 && fileName[i] != '.' && !IsDelimiter(fileName[i])) i--;
            return i >= 0 && fileName[i] == '.' ? fileName.Substring(i) : "";
        }

        public static string ChangeFileExt(string fileName, string extension)
        {
            fileName = fileName ?? "";
            return fileName.Substring(0, fileName.Length - ExtractFileExt(fileName).Length) + extension;
        }

        public static string UpperCase(string s) { return (s ?? "").ToUpperInvariant(); }

        public static string AnsiLowerCase(string s) { return (s ?? "").ToLower(); }

        public static int CompareText(string a, string b)
        {
            return string.Compare(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
        }

        public static bool FileExists(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(NativePath(fileName));
        }

        public static bool DeleteFile(string fileName)
        {
            string p = NativePath(fileName);
            if (!File.Exists(p))
                return false;
            try { File.Delete(p); return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>Renames; fails (false) when newName exists already.</summary>
        public static bool RenameFile(string oldName, string newName)
        {
            try { File.Move(NativePath(oldName), NativePath(newName)); return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>Attributes of a file or folder, -1 when it can't be read.</summary>
        public static int FileGetAttr(string fileName)
        {
            try
            {
                string p = NativePath(fileName);
                if (!File.Exists(p) && !Directory.Exists(p))
                    return -1;
                return (int)File.GetAttributes(p) & 0xFFFF;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return -1;
            }
        }

        public static int FileSetAttr(string fileName, int attr)
        {
            try
            {
                // Only the attributes a plain file can carry are set back.
                File.SetAttributes(NativePath(fileName), (FileAttributes)(attr & (faReadOnly | faHidden | faSysFile | faArchive)) | (attr == 0 ? FileAttributes.Normal : 0));
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>Packs a date and time as DOS does: date in the high word, time in the low word.</summary>
        public static int DateTimeToFileDate(DateTime dt)
        {
            if (dt.Year < 1980 || dt.Year > 2107)
                return 0;
            int date = ((dt.Year - 1980) << 9) | (dt.Month << 5) | dt.Day;
            int time = (dt.Hour << 11) | (dt.Minute << 5) | (dt.Second / 2);
            return (date << 16) | time;
        }

        public static DateTime FileDateToDateTime(int fileDate)
        {
            int date = (fileDate >> 16) & 0xFFFF, time = fileDate & 0xFFFF;
            return new DateTime(1980 + (date >> 9), (date >> 5) & 15, date & 31, time >> 11, (time >> 5) & 63, (time & 31) * 2);
        }

        /// <summary>The file's last-write date as a DOS date, -1 when there is no such file.</summary>
        public static int FileAge(string fileName)
        {
            string p = NativePath(fileName);
            if (!File.Exists(p))
                return -1;
            return DateTimeToFileDate(File.GetLastWriteTime(p));
        }

        public static int FileSetDate(string fileName, int age)
        {
            try
            {
                File.SetLastWriteTime(NativePath(fileName), FileDateToDateTime(age));
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>Free bytes on a drive (0 = current, 1 = A:, ...), -1 when unknown.</summary>
        public static long DiskFree(byte drive)
        {
            try
            {
                string root;
                if (drive == 0 || Path.DirectorySeparatorChar != '\\')
                    root = Path.GetPathRoot(Path.GetFullPath(Directory.GetCurrentDirectory()));
                else
                    root = (char)('A' + drive - 1) + ":\\";
                return new DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                return -1;
            }
        }

        private static bool MatchMask(string name, string mask)
        {
            if (mask == "*" || mask == "*.*")
                return true;
            return System.Text.RegularExpressions.Regex.IsMatch(name, "^" + System.Text.RegularExpressions.Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private static int FindMatching(ref TSearchRec f)
        {
            while (f.FindHandle.MoveNext())
            {
                FileSystemInfo i = f.FindHandle.Current;
                int attr = (int)i.Attributes & 0xFF;
                if ((attr & ~f.ExcludeAttr & (faHidden | faSysFile | faDirectory)) != (attr & (faHidden | faSysFile | faDirectory)))
                    continue;
                f.Name = i.Name;
                f.Attr = attr;
                f.Size = i is FileInfo ? ((FileInfo)i).Length : 0;
                f.Time = DateTimeToFileDate(i.LastWriteTime);
                return 0;
            }
            return 18; // no more files
        }

        /// <summary>Starts a search for path (folder plus mask); 0 when an entry was found.</summary>
        public static int FindFirst(string path, int attr, ref TSearchRec f)
        {
            string native = NativePath(path);
            string dir = Path.GetDirectoryName(native);
            if (string.IsNullOrEmpty(dir)) dir = ".";
            string mask = Path.GetFileName(native);
            f.ExcludeAttr = ~attr & (faHidden | faSysFile | faDirectory);
            if (!Directory.Exists(dir))
                return 3;
            var entries = new List<FileSystemInfo>();
            foreach (FileSystemInfo i in new DirectoryInfo(dir).GetFileSystemInfos())
                if (MatchMask(i.Name, mask))
                    entries.Add(i);
            f.FindHandle = entries.GetEnumerator();
            return FindMatching(ref f);
        }

        public static int FindNext(ref TSearchRec f)
        {
            return f.FindHandle == null ? 18 : FindMatching(ref f);
        }

        public static void FindClose(ref TSearchRec f)
        {
            if (f.FindHandle != null)
                f.FindHandle.Dispose();
            f.FindHandle = null;
        }
    }

    /// <summary>The component palette: pages of registered component classes.</summary>
    public sealed class Classes
    {
        public static readonly Dictionary<string, List<TClass>> Palette = new Dictionary<string, List<TClass>>();

        public static void RegisterComponents(string page, TClass[] componentClasses)
        {
            lock (Palette)
            {
                List<TClass> list;
                if (!Palette.TryGetValue(page, out list))
                    Palette[page] = list = new List<TClass>();
                list.AddRange(componentClasses);
            }
        }
    }

    public sealed class WinUtils
    {
        /// <summary>The module handle of the calling assembly.</summary>
        public static int HInstance()
        {
            return (int)System.Runtime.InteropServices.Marshal.GetHINSTANCE(System.Reflection.Assembly.GetCallingAssembly().ManifestModule);
        }
    }

    /// <summary>The Types unit: nothing of it is called but its start-up.</summary>
    public sealed class Types
    {
    }
}
