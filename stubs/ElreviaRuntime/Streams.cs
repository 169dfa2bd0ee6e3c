// Stand-in for the Pascal-style runtime's stream classes (Elrevia.Vcl): TStream and its memory,
// file and resource streams, each over a System.IO stream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
    public enum TSeekOrigin { soBeginning, soCurrent, soEnd }

    public class TStream : MarshalByRefObject, IDisposable
    {
        protected Stream Inner;

        protected TStream(Stream inner) { Inner = inner; }

        public long Position
        {
            get { return Inner.Position; }
            set { Inner.Position = value; }
        }

        public long Size
        {
            get { return Inner.Length; }
            set { SetSize(value); }
        }

        public virtual void SetSize(long newSize) { Inner.SetLength(newSize); }

        public long Seek(long offset, TSeekOrigin origin)
        {
            return Inner.Seek(offset, origin == TSeekOrigin.soBeginning ? SeekOrigin.Begin : origin == TSeekOrigin.soCurrent ? SeekOrigin.Current : SeekOrigin.End);
        }

        /// <summary>Reads up to count bytes into buffer (from index 0); returns how many were read.</summary>
        public int Read(ref byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = Inner.Read(buffer, total, count - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = Inner.Read(buffer, offset + total, count - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }

        private long ReadValue(int count)
        {
            var b = new byte[count];
            int n = Read(ref b, count);
            long v = 0;
            for (int i = n - 1; i >= 0; i--)
                v = (v << 8) | b[i];
            lastRead = n;
            return v;
        }

        private int lastRead;

        public int Read(ref byte value, int count) { long v = ReadValue(count); if (lastRead > 0) value = (byte)v; return lastRead; }
        public int Read(ref AnsiChar value, int count) { long v = ReadValue(count); if (lastRead > 0) value = (AnsiChar)(byte)v; return lastRead; }
        public int Read(ref short value, int count) { long v = ReadValue(count); if (lastRead > 0) value = (short)v; return lastRead; }
        public int Read(ref int value, int count) { long v = ReadValue(count); if (lastRead > 0) value = (int)v; return lastRead; }

        public int Write(byte[] buffer, int count)
        {
            return Write(buffer, 0, count);
        }

        public int Write(byte[] buffer, int offset, int count)
        {
            try
            {
                Inner.Write(buffer, offset, count);
                // Written to the file at once, as the runtime's streams do: a date set on the file before the
                // stream is freed is not stamped over by a last buffered write.
                Inner.Flush();
            }
            catch (IOException)
            {
                return 0;
            }
            return count;
        }

        private int WriteValue(long v, int count)
        {
            var b = new byte[count];
            for (int i = 0; i < count; i++)
                b[i] = (byte)(v >> (8 * i));
            return Write(b, count);
        }

        public int Write(byte value, int count) { return WriteValue(value, count); }
        public int Write(AnsiChar value, int count) { return WriteValue(value.Value, count); }
        public int Write(short value, int count) { return WriteValue(value, count); }
        public int Write(int value, int count) { return WriteValue(value, count); }

        /// <summary>Writes count bytes or raises EWriteError.</summary>
        public void WriteBuffer(byte[] buffer, int count)
        {
            if (count != 0 && Write(buffer, count) != count)
                throw new EWriteError("Stream write error");
        }

        public void ReadBuffer(ref byte[] buffer, int count)
        {
            if (count != 0 && Read(ref buffer, count) != count)
                throw new EReadError("Stream read error");
        }

        /// <summary>Copies count bytes from source (all of it from the start when count is 0).</summary>
        public long CopyFrom(TStream source, long count)
        {
            if (count == 0)
            {
                source.Position = 0;
                count = source.Size;
            }
            long result = count;
            var buf = new byte[Math.Min(count, 61440L)];
            while (count > 0)
            {
                int n = (int)Math.Min(count, buf.Length);
                source.ReadBuffer(ref buf, n);
                WriteBuffer(buf, n);
                count -= n;
            }
            return result;
        }

        public void Free() { Dispose(); }

        public virtual void Dispose()
        {
            if (Inner != null)
                Inner.Dispose();
        }
    }

    public class TMemoryStream : TStream
    {
        public TMemoryStream() : base(new MemoryStream()) { }

        /// <summary>Sets the size; the position stays where it was unless past the new end.</summary>
        public override void SetSize(long newSize)
        {
            long pos = Inner.Position;
            Inner.SetLength(newSize);
            Inner.Position = Math.Min(pos, newSize);
        }

        public byte[] ToArray() { return ((MemoryStream)Inner).ToArray(); }
    }

    public class TFileStream : TStream
    {
        public const ushort fmCreate = 0xFFFF;
        public const ushort fmOpenRead = 0x0000;
        public const ushort fmOpenWrite = 0x0001;
        public const ushort fmOpenReadWrite = 0x0002;
        public const ushort fmShareExclusive = 0x0010;
        public const ushort fmShareDenyWrite = 0x0020;
        public const ushort fmShareDenyRead = 0x0030;
        public const ushort fmShareDenyNone = 0x0040;

        public readonly string FileName;

        public TFileStream(string fileName, ushort mode) : base(Open(fileName, mode))
        {
            FileName = fileName;
        }

        private static Stream Open(string fileName, ushort mode)
        {
            string path = SysUtils.NativePath(fileName);
            if (mode == fmCreate)
            {
                try
                {
                    return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
                {
                    throw new EFCreateError("Cannot create file \"" + fileName + "\". " + e.Message);
                }
            }
            FileAccess access = (mode & 3) == fmOpenWrite ? FileAccess.Write : (mode & 3) == fmOpenReadWrite ? FileAccess.ReadWrite : FileAccess.Read;
            FileShare share;
            switch (mode & 0xF0)
            {
                case fmShareExclusive: share = FileShare.None; break;
                case fmShareDenyWrite: share = FileShare.Read; break;
                case fmShareDenyRead: share = FileShare.Write; break;
                default: share = FileShare.ReadWrite; break;
            }
            try
            {
                return new FileStream(path, FileMode.Open, access, share);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                throw new EFOpenError("Cannot open file \"" + fileName + "\". " + e.Message);
            }
        }
    }

    /// <summary>A Win32 resource of a loaded module, read into memory. Windows only: elsewhere there
    /// are no such modules and EResNotFound is raised.</summary>
    public class TResourceStream : TStream
    {
        public TResourceStream(int instance, string resName, string resType) : base(Load(instance, resName, resType)) { }

        private static Stream Load(int instance, string resName, string resType)
        {
            try
            {
                IntPtr h = new IntPtr(instance);
                IntPtr res = FindResource(h, resName, resType);
                if (res != IntPtr.Zero)
                {
                    IntPtr data = LoadResource(h, res);
                    uint size = SizeofResource(h, res);
                    IntPtr p = LockResource(data);
                    if (p != IntPtr.Zero)
                    {
                        var bytes = new byte[size];
                        Marshal.Copy(p, bytes, 0, (int)size);
                        return new MemoryStream(bytes, false);
                    }
                }
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            throw new EResNotFound("Resource " + resName + " not found");
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindResourceW")]
        private static extern IntPtr FindResource(IntPtr hModule, string lpName, string lpType);
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);
        [DllImport("kernel32.dll")]
        private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);
        [DllImport("kernel32.dll")]
        private static extern IntPtr LockResource(IntPtr hResData);
    }
}
