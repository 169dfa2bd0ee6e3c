/*
 * Shared helpers for OCL operations. CompareNodes orders two operands after bringing them to a
 * common type, and FixSQLRegExp turns a SQL LIKE pattern into an anchored regular expression.
 */
using System;
using System.Text.RegularExpressions;

using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
  public class SymbolImplementationUtils
  {
    /// <summary>
    /// If the first type conforms to the second, the first value is converted to the second type,
    /// and the reverse otherwise; unrelated types throw. A null first value equals a null second
    /// value and ranks below anything else. A non-null first value is compared by CompareTo, which
    /// by the IComparable convention ranks any instance above null.
    /// </summary>
    public static int CompareNodes(IOclOperationParameters __Params, IOclOperationSupport Support)
    {
      // take care of parameter types, both operands are the same in all sorting operations!
      IOclType LType1 = __Params.Values[0].OclType;
      IOclType LType2 = __Params.Values[1].OclType;

      object LUsePars1, LUsePars2;

      if (LType1 == LType2)
      {
        LUsePars1 = __Params.Values[0].Element.AsObject;
        LUsePars2 = __Params.Values[1].Element.AsObject;
      }
      else if (LType1.ConformsTo(LType2))
      {
        LUsePars1 = Support.ConvertElement(LType2, __Params.Values[0].Element);
        LUsePars2 = __Params.Values[1].Element.AsObject;
      }
      else if (LType2.ConformsTo(LType1))
      {
        LUsePars1 = __Params.Values[0].Element.AsObject;
        LUsePars2 = Support.ConvertElement(LType1, __Params.Values[1].Element);
      }
      else
      {
        throw new EBoldOCLError(String.Format("Types {0} and {1} do not conform",
          LType1.Name(), LType2.Name()));
      }
      if (LUsePars1 == null)
        return (LUsePars2 == null)? 0: -1;
      IComparable LComp = LUsePars1 as IComparable;
      if (LComp == null)
      {
        throw new EBoldOCLError(string.Format(
          "OCL evaluator tried to compare values not implementing IComparable ({0})", LUsePars1.GetType().Name));
      }
      return LComp.CompareTo(LUsePars2);
    }

    /// <summary>
    /// Regex.Escape leaves % and _ alone, so they survive to become .* and . in turn. For example,
    /// a%b_c becomes ^a.*b.c$, and an empty pattern gives ^$, which matches only the empty string.
    /// </summary>
    public static string FixSQLRegExp(string S)
    {
      string LResult = Regex.Escape(S).Replace("%", ".*");
      LResult = "^" + LResult.Replace('_', '.') + "$";
      return LResult;
    }
  }

}
