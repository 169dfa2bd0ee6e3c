/*
 * A token that keeps a string literal's decoded value, which ToString returns in place of the
 * source text.
 */
using System;

namespace ParseTree
{
  internal class StringLiteralToken : BranoMex.Prirara.TokenWrapper.TokenItem
  {
    private String mValue;

    public override String ToString()
    {
      return mValue;
    }

    public StringLiteralToken()
    {
    }

    public String Value
    {
      get { return mValue; }
      set { mValue = value; }
    }
  }
}
