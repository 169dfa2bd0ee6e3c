namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// 'Pad': operation
  /// Adds the third parameter (s2) to the beginning of the string of the first parameter (s)
  /// until it is at least i chars long, then cuts it to exactly i chars.
  /// Requires three operands, string, integer, string
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpPad")]
  public class Ocl_Pad : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("pad", new IOclType[3] { Support.StringType, Support.IntegerType, Support.StringType }, Support.StringType);
    }
    /// <summary>
    /// Strings already at least l characters long are returned unchanged and never truncated. The
    /// pad string is read only when padding is needed.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      int l;
      string s2;
      string s1 = Support.GetAsString(__Params.Values[0]);
      l = Support.GetAsInteger(__Params.Values[1]);
      if (s1.Length < l)
      {
        s2 = Support.GetAsString(__Params.Values[2]);
        // An empty pad string would loop forever, so it is rejected.
        if (s2 == "")
        {
          throw new EBoldOclRunTimeError($"{__Params.Pos}:Trying to pad with an empty string doesn't really get me anywhere...");
        }
        while (s1.Length < l)
        {
          s1 = s2 + s1;
        }
        // A multi-character pad can overshoot; the leftmost extra characters are cut. For example,
        // "7" padded to 4 with "ab" becomes "abab7", then "bab7".
        if (s1.Length != l)
        {
          s1 = s1.Substring(s1.Length - l + 1 - 1, l);
        }
      }
      Support.MakeNewString(__Params.Result, s1);
    }
  }
}
