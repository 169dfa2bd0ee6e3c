using System;

namespace System.IO
{
	public static class EcoBinaryReaderExtender
	{
		public static decimal ReadDecimal(this BinaryReader reader)
		{
			return reader.ReadDecimal();
		}
	}

	public static class EcoBinaryWriterExtender
	{
		public static void Write(this BinaryWriter reader, decimal value)
		{
			reader.Write(value);
		}
	}
}
