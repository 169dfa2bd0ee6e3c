/*
 * Classifies a stream as a PE image by walking the DOS header, the PE signature and the optional
 * header: Low for anything unrecognised, Normal or High for 32- or 64-bit native images, Critical
 * or Fatal for 32- or 64-bit images with a CLR header.
 */
namespace App.Levels {
  using System.IO;
  using System;
  using System.Runtime.InteropServices;
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class PeInspector {
    public static Priority GetImageKind(Stream stream) {
      int value;
      ushort magic;
      byte[] buffer = new byte[4];
      bool is64;
      Priority result = Priority.Low;
      stream.Position = 0;
      // The image must start with "MZ".
      if((stream.ReadByte() != 77) || (stream.ReadByte() != 90)) {
        return result;
      }
      // Offset 60 holds the 32-bit file offset of the PE signature.
      if(stream.Seek(60, SeekOrigin.Begin) != 60) {
        return result;
      }
      if(stream.Read(buffer, 0, 4) != 4) {
        return result;
      }
      value = BitConverter.ToInt32(buffer, 0);
      if(stream.Seek((long)(value), SeekOrigin.Begin) != value) {
        return result;
      }
      if((stream.ReadByte() != 80) ||
      (stream.ReadByte() != 69)) {
        return result;
      }
      // Skips the rest of the four-byte signature and the 20-byte COFF header, landing on the
      // optional header magic.
      stream.Seek(22, SeekOrigin.Current);
      stream.Read(buffer, 0, 2);
      magic = (ushort)(BitConverter.ToInt16(buffer, 0));
      // 267 is 0x10B (PE32) and 523 is 0x20B (PE32+).
      if(magic == 267) {
        is64 = false;
      }
      else if(magic == 523) {
        is64 = true;
      }
      else {
        return result;
      }
      // NumberOfRvaAndSizes sits at optional-header offset 92 (PE32) or 108 (PE32+), less the two
      // magic bytes already read.
      if(is64) {
        stream.Seek(106, SeekOrigin.Current);
      }
      else {
        stream.Seek(90, SeekOrigin.Current);
      }
      if(stream.Read(buffer, 0, 4) != 4) {
        return result;
      }
      value = BitConverter.ToInt32(buffer, 0);
      if(is64) {
        result = Priority.High;
      }
      else {
        result = Priority.Normal;
      }
      if(value != 16) {
        return result;
      }
      // 112 is 14 directory entries of 8 bytes, reaching the CLR runtime header's RVA.
      stream.Seek(112, SeekOrigin.Current);
      if(stream.Read(buffer, 0, 4) != 4) {
        return result;
      }
      value = BitConverter.ToInt32(buffer, 0);
      if(value == 0) {
        return result;
      }
      if(is64) {
        result = Priority.Fatal;
      }
      else {
        result = Priority.Critical;
      }
      return result;
    }
    public static Priority GetImageKind(string path) {
      // Opens the file read-only and disposes it after the stream overload returns or throws.
      FileStream stream = new FileStream(path, FileMode.Open,
      FileAccess.Read);
      try {
        return GetImageKind(stream);
      }
      finally {
        FileStream disposable = stream;
        if(stream != null)
          ((System.IDisposable)(disposable)).Dispose();
      }
    }
  }
}
