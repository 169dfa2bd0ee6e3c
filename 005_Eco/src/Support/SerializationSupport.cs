/*
 * Writes a single value to a stream and reads it back. Common primitive types, string and decimal
 * use a compact binary form, and every other type falls back to BinaryFormatter. Read must be
 * given the same allowNull flag and the type that was written, because nothing in the stream
 * records which branch produced the bytes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Eco.Support {

	public abstract class SerializationSupport {

		public static void Write(Stream target, object value, bool allowNull) {
			// With allowNull false, null is rejected. With allowNull true, a leading bool is
			// written that is true for null, and no value follows it.
			if (!allowNull && value == null)
				throw new ArgumentNullException();
			BinaryWriter w = new BinaryWriter(target);
			if (allowNull) {
				w.Write(value == null);
			}
			if (value != null) {
				Type t = value.GetType();
				// Matching is on the exact runtime type, so an enum or any other type not listed
				// here goes to BinaryFormatter. A boxed Nullable<T> reports its underlying type,
				// which is why Read strips Nullable before matching.
				if (t == typeof(string))
					w.Write((string)value);
				else if (t == typeof(bool))
					w.Write((bool)value);
				else if (t == typeof(int))
					w.Write((int)value);
				else if (t == typeof(decimal))
					EcoBinaryWriterExtender.Write(w, (decimal)value);
				else if (t == typeof(double))
					w.Write((double)value);
				else if (t == typeof(float))
					w.Write((float)value);
				else if (t == typeof(char))
					w.Write((char)value);
				else if (t == typeof(byte))
					w.Write((byte)value);
				else if (t == typeof(short))
					w.Write((short)value);
				else if (t == typeof(long))
					w.Write((long)value);
				else if (t == typeof(sbyte))
					w.Write((sbyte)value);
				else if (t == typeof(ushort))
					w.Write((ushort)value);
				else if (t == typeof(uint))
					w.Write((uint)value);
				else if (t == typeof(ulong))
					w.Write((ulong)value);
				else {
				    BinaryFormatter sav = new BinaryFormatter();
					sav.Serialize(target, value);
				}
			}
		}

		/// <summary>
		/// Reads the optional null flag first and then the value according to type. For example,
		/// for int with allowNull true it reads a bool and, if that bool is false, four bytes.
		/// </summary>
		public static object Read(Stream source, Type type, bool allowNull) {
			BinaryReader r = new BinaryReader(source);
			if (allowNull) {
				bool isNull = r.ReadBoolean();
				if (isNull)
					return null;
			}
			// A nullable value was written as the value of its underlying type.
			type = TypeSupport.StripNullable(type);
			if (type == typeof(string))
				return r.ReadString();
			else if (type == typeof(bool))
				return r.ReadBoolean();
			else if (type == typeof(int))
				return r.ReadInt32();
			else if (type == typeof(decimal))
				return EcoBinaryReaderExtender.ReadDecimal(r);
			else if (type == typeof(double))
				return r.ReadDouble();
			else if (type == typeof(float))
				return r.ReadSingle();
			else if (type == typeof(char))
				return r.ReadChar();
			else if (type == typeof(byte))
				return r.ReadByte();
			else if (type == typeof(short))
				return r.ReadInt16();
			else if (type == typeof(long))
				return r.ReadInt64();
			else if (type == typeof(sbyte))
				return r.ReadSByte();
			else if (type == typeof(ushort))
				return r.ReadUInt16();
			else if (type == typeof(uint))
				return r.ReadUInt32();
			else if (type == typeof(ulong))
				return r.ReadUInt64();
			else {
				BinaryFormatter bf = new BinaryFormatter();
				return bf.Deserialize(source);
			}
		}

	}

}
