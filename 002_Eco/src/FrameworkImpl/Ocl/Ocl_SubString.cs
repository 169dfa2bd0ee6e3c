namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'subString': operation
  /// returns the part of the first operand between the character positions given by the second and third operands inclusively.
  /// requires three operands, string, integer, integer
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpSubString")]
  public class Ocl_SubString : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("subString", new IOclType[3] { Support.StringType, Support.IntegerType, Support.IntegerType }, Support.StringType);
    }

    /// <summary>
    /// Positions are 1-based and inclusive. For example, "abcdef" with 2 and 4 gives "bcd"; an end
    /// past the string clips to the end.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      string Result;
      int i1 = Support.GetAsInteger(__Params.Values[1]);
      int i2 = Support.GetAsInteger(__Params.Values[2]);
      string s = Support.GetAsString(__Params.Values[0]);
      int iStartPos = i1 - 1;
      int iLength = i2 - i1 + 1;
      // A start past the end or an end before the start gives an empty string.
      if (iStartPos >= s.Length || iLength <= 0)
        Result = "";
      else
        if (iStartPos + iLength < s.Length)
        Result = s.Substring(iStartPos, iLength);
      else
        Result = s.Substring(iStartPos);
      Support.MakeNewString(__Params.Result, Result);
    }
  }
}
