/*
 * Reads and writes one 40-byte entry record: an 8-byte name, the size, five uint values, two
 * ushorts and a uint kind, in that order through the reader's BinaryReader.
 */
using System.IO;
using System.Text;

internal partial struct ArchiveEntry2
{
	internal ArchiveEntry2(ArchiveReader reader)
	{
		this.br = reader;
		BinaryReader input = this.br.vp;
		StringBuilder stringBuilder = new StringBuilder(8);
		// Zero bytes are skipped rather than ending the name, so nonzero bytes after a zero are
		// still appended.
		for (int i = 0; i < 8; i++)
		{
			byte b = input.ReadByte();
			if (b != 0)
			{
				stringBuilder.Append((char)b);
			}
		}
		this.filename = stringBuilder.ToString();
		this.filesize = input.ReadUInt32();
		this.value1 = input.ReadUInt32();
		this.value2 = input.ReadUInt32();
		this.value3 = input.ReadUInt32();
		this.value4 = input.ReadUInt32();
		this.value5 = input.ReadUInt32();
		this.unknown = input.ReadUInt16();
		this.namelen = input.ReadUInt16();
		this.fltend = (ArchiveEntry2.EntryKind)input.ReadUInt32();
	}

	/// <summary>
	/// Builds an entry with no reader, where only the name and kind are set and every numeric field
	/// is zero.
	/// </summary>
	internal ArchiveEntry2(string name, ArchiveEntry2.EntryKind kind)
	{
		this.br = null;
		this.filename = name;
		this.filesize = 0u;
		this.value1 = 0u;
		this.value2 = 0u;
		this.value3 = 0u;
		this.value4 = 0u;
		this.value5 = 0u;
		this.unknown = 0;
		this.namelen = 0;
		this.fltend = kind;
	}

	internal void Write(BinaryWriter writer)
	{
		char[] array = this.filename.ToCharArray();
		// Names are cut to eight chars, with each char truncated to its low byte, and shorter
		// names are zero-padded, so "AB" round-trips as "AB".
		for (int i = 0; i < 8; i++)
		{
			if (i < array.Length)
			{
				writer.Write((byte)array[i]);
			}
			else
			{
				writer.Write((byte)0);
			}
		}
		writer.Write(this.filesize);
		writer.Write(this.value1);
		writer.Write(this.value2);
		writer.Write(this.value3);
		writer.Write(this.value4);
		writer.Write(this.value5);
		writer.Write(this.unknown);
		writer.Write(this.namelen);
		writer.Write((uint)this.fltend);
	}
}
