/*
 * Provides OCL operations that pad strings on the right, build formatted text, and convert between
 * strings and DateTime or TimeSpan values. Each class names its operation, parameter types and
 * result type in Init through InternalInit. Its Evaluate then reads the arguments from
 * __Params.Values with Support getters and writes the answer into __Params.Result with a Support
 * maker.
 */
using System;
using Eco.Ocl;
using Eco.Ocl.Support;
using Eco.ObjectRepresentation;

namespace Eco.FrameworkImpl.Ocl
{
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpPostPad")]
  public class Ocl_PostPad : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("postPad", new IOclType[] { Support.StringType, Support.IntegerType, Support.StringType }, Support.StringType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      int insertLen;

      string str = Support.GetAsString(__Params.Values[0]);
      insertLen = Support.GetAsInteger(__Params.Values[1]);
      // Only a string shorter than the target length is padded. A longer string comes back whole
      // and is not cut, and a zero or negative length also leaves it unchanged.
      if (str.Length < insertLen)
      {
        string ins = Support.GetAsString(__Params.Values[2]);
        // The pad is checked only when padding is actually needed, so an empty pad is an error
        // only then. Without the check, the loop below would never end.
        if (string.IsNullOrEmpty(ins))
          throw new EBoldOclRunTimeError(String.Format(
            "{0}:Trying to pad with an empty string doesn't really get me anywhere...",
            __Params.Pos));
        // Whole copies of the pad are appended and the overshoot is then cut off. For example,
        // "ab" padded to 5 with "xy" becomes "abxyxy" and then "abxyx".
        while (str.Length < insertLen)
          str = str + ins;
        if (str.Length != insertLen)
          str = str.Substring(0, insertLen);
      }
      Support.MakeNewString(__Params.Result, str);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpFormat")]
  public class Ocl_Format : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("format", new IOclType[] { Support.StringType, Support.StringType }, Support.StringType);
      IsTypeOperation = true;
      RepeatParameters = 1;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // The format string is Values[1] and the format arguments start at Values[2], while
      // Values[0] is not read. A missing value or element leaves its slot null, so its placeholder
      // prints as empty text. A placeholder index past the last argument makes String.Format
      // throw.
      object[] parameters = new object[__Params.Values.Length - 2];
      for (int i = 2; i < __Params.Values.Length; i++)
      {
        if (__Params.Values[i] != null)
        {
          IElement elem = __Params.Values[i].Element;
          if (elem != null)
            parameters[i - 2] = elem.AsObject;
        }
      }
      Support.MakeNewString(__Params.Result, 
        String.Format(Support.GetAsString(__Params.Values[1]), parameters));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpFormatDateTime")]
  public class Ocl_FormatDateTime : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("formatDateTime", new IOclType[] { Support.DateTimeType, Support.StringType }, Support.StringType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      DateTime dt = Support.GetAsDateTime(__Params.Values[0]);
      // DateTime.ToString applies the given pattern in the current culture and throws
      // FormatException on an invalid pattern.
      string s = dt.ToString(Support.GetAsString(__Params.Values[1]));
      Support.MakeNewString(__Params.Result, s);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpStrToDate")]
  public class Ocl_StrToDate : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("strToDate", new IOclType[] { Support.StringType }, Support.DateTimeType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Convert.ToDateTime parses the text in the current culture and throws FormatException on
      // text it cannot read.
      Support.MakeNewDateTime(__Params.Result, Convert.ToDateTime(Support.GetAsString(__Params.Values[0])));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpStrToTime")]
  public class Ocl_StrToTime : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("strToTime", new IOclType[] { Support.StringType }, Support.TimeSpanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // TimeSpan.Parse accepts forms such as "1:30" (one hour thirty minutes) or "2.04:00:00" (two
      // days four hours) and throws on other text.
      Support.MakeNewTimeSpan(__Params.Result, TimeSpan.Parse(Support.GetAsString(__Params.Values[0])));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpStrToDateTime")]
  public class Ocl_StrToDateTime : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("strToDateTime", new IOclType[] { Support.StringType }, Support.DateTimeType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewDateTime(__Params.Result, Convert.ToDateTime(Support.GetAsString(__Params.Values[0])));
    }
  }
}
