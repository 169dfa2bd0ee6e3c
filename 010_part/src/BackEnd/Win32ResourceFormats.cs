namespace BackEnd
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>One image of an .ico file's directory (ICONDIRENTRY), with its bytes once read.</summary>
    internal class IconDirectoryEntry
    {
        public byte Width;
        public byte Height;
        public byte ColorCount;
        public byte Reserved;
        public ushort Planes;
        public ushort BitCount;
        public uint Size;
        public uint Offset;
        public byte[] Data;
    }

    /// <summary>
    /// The version resource (RT_VERSION) of the output: VS_VERSIONINFO with the fixed file info,
    /// one string table (language neutral, Unicode) and the translation entry.
    /// </summary>
    internal class VersionResource
    {
        private readonly List<KeyValuePair<string, string>> strings = new List<KeyValuePair<string, string>>();

        public uint Flags;
        public bool IsDll;
        public ushort FileMajor, FileMinor, FileBuild, FileRevision;
        public ushort ProductMajor, ProductMinor, ProductBuild, ProductRevision;

        /// <summary>Sets a value of the string table (CompanyName, FileVersion, ...); a later call for the same key replaces it.</summary>
        public void SetString(string key, string value)
        {
            for (int i = 0; i < this.strings.Count; i++)
            {
                if (this.strings[i].Key == key)
                {
                    this.strings[i] = new KeyValuePair<string, string>(key, value);
                    return;
                }
            }
            this.strings.Add(new KeyValuePair<string, string>(key, value));
        }

        public byte[] ToBytes()
        {
            MemoryStream fixedInfo = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(fixedInfo);
            writer.Write(0xFEEF04BDu);
            writer.Write(0x00010000u);
            writer.Write(((uint)this.FileMajor << 16) | this.FileMinor);
            writer.Write(((uint)this.FileBuild << 16) | this.FileRevision);
            writer.Write(((uint)this.ProductMajor << 16) | this.ProductMinor);
            writer.Write(((uint)this.ProductBuild << 16) | this.ProductRevision);
            writer.Write(0x3Fu);
            writer.Write(this.Flags);
            writer.Write(0x4u);
            writer.Write(this.IsDll ? 2u : 1u);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(0u);
            writer.Flush();

            List<byte[]> entries = new List<byte[]>();
            foreach (KeyValuePair<string, string> pair in this.strings)
            {
                byte[] value = Encoding.Unicode.GetBytes((pair.Value ?? "") + "\0");
                entries.Add(Block(pair.Key, value, (ushort)(value.Length / 2), 1, null));
            }
            byte[] table = Block("000004b0", null, 0, 1, entries);
            byte[] stringInfo = Block("StringFileInfo", null, 0, 1, new List<byte[]> { table });
            byte[] translation = Block("Translation", BitConverter.GetBytes(0x04b00000u), 4, 0, null);
            byte[] varInfo = Block("VarFileInfo", null, 0, 1, new List<byte[]> { translation });
            return Block("VS_VERSION_INFO", fixedInfo.ToArray(), 52, 0, new List<byte[]> { stringInfo, varInfo });
        }

        /// <summary>
        /// One version block: length, value length, type, key (UTF-16, zero-ended), padding to a
        /// 4-byte boundary, the value, padding, then the child blocks.
        /// </summary>
        private static byte[] Block(string key, byte[] value, ushort valueLength, ushort type, List<byte[]> children)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((ushort)0);
            writer.Write(valueLength);
            writer.Write(type);
            writer.Write(Encoding.Unicode.GetBytes(key + "\0"));
            Pad(writer);
            if (value != null)
            {
                writer.Write(value);
                Pad(writer);
            }
            if (children != null)
            {
                foreach (byte[] child in children)
                {
                    writer.Write(child);
                    Pad(writer);
                }
            }
            writer.Flush();
            byte[] result = stream.ToArray();
            int length = result.Length;
            result[0] = (byte)length;
            result[1] = (byte)(length >> 8);
            return result;
        }

        private static void Pad(BinaryWriter writer)
        {
            writer.Flush();
            while (writer.BaseStream.Position % 4 != 0)
            {
                writer.Write((byte)0);
            }
        }
    }

    /// <summary>A resource of a .res file: type and name ("\0" + digits for a numeric id), language and bytes.</summary>
    internal class ResFileEntry
    {
        public string Type;
        public string Name;
        public int Language;
        public byte[] Data;
    }

    /// <summary>Reads the resources of a compiled resource (.res) file; the file's empty first entry is skipped.</summary>
    internal class ResFileReader
    {
        private readonly List<ResFileEntry> entries = new List<ResFileEntry>();

        public ResFileReader(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream, Encoding.Unicode);
            while (stream.Position + 32 <= stream.Length)
            {
                long start = stream.Position;
                uint dataSize = reader.ReadUInt32();
                uint headerSize = reader.ReadUInt32();
                string type = ReadNameOrId(reader);
                string name = ReadNameOrId(reader);
                stream.Position = start + headerSize - 12;
                reader.ReadUInt16();
                ushort language = reader.ReadUInt16();
                stream.Position = start + headerSize;
                byte[] data = reader.ReadBytes((int)dataSize);
                stream.Position = (stream.Position + 3) & ~3L;
                if (type != "\0" + "0")
                {
                    ResFileEntry entry = new ResFileEntry();
                    entry.Type = type;
                    entry.Name = name;
                    entry.Language = language;
                    entry.Data = data;
                    this.entries.Add(entry);
                }
            }
        }

        public int Count
        {
            get { return this.entries.Count; }
        }

        public ResFileEntry this[int index]
        {
            get { return this.entries[index]; }
        }

        /// <summary>0xFFFF and a 16-bit id, or a zero-ended UTF-16 name.</summary>
        private static string ReadNameOrId(BinaryReader reader)
        {
            ushort first = reader.ReadUInt16();
            if (first == 0xFFFF)
            {
                return "\0" + reader.ReadUInt16().ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            StringBuilder name = new StringBuilder();
            while (first != 0)
            {
                name.Append((char)first);
                first = reader.ReadUInt16();
            }
            return name.ToString();
        }
    }
}
