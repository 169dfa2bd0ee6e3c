using System.IO;
using System.Text;

internal class StringRecord
{
	private uint offset;

	private ushort hint;

	private string name;

	public StringRecord(BinaryReader reader)
	{
		// Captures the stream position before the hint is read, so offset marks where the record
		// starts.
		this.offset = (uint)reader.BaseStream.Position;
		this.hint = reader.ReadUInt16();
		StringBuilder stringBuilder = new StringBuilder(8);
		byte b;
		// Reads until a zero byte, which is consumed and not stored.
		while ((b = reader.ReadByte()) != 0)
		{
			stringBuilder.Append((char)b);
		}
		this.name = stringBuilder.ToString();
	}
}
