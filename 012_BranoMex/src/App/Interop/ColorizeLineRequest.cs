/*
 * Carries the arguments of one line-colorizing call, so that ColorizeRequested subscribers can
 * read the line's text and fill attribute values that Colorizer then copies back.
 */
namespace App.Interop {
  using System;
  using System.Runtime.InteropServices;

  [ComVisible(false)]
  public class ColorizeLineRequest {
    public uint[] Attributes;
    public int Length;
    public int Line;
    public int State;
    public IntPtr Text;

    public ColorizeLineRequest(int aLine, int aLength, IntPtr aText, int aState, uint[] aAttributes) {
      Line = aLine;
      Length = aLength;
      Text = aText;
      State = aState;
      Attributes = aAttributes;
    }
  }
}
