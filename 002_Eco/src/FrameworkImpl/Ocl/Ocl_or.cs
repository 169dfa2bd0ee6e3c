/*
 * Implements OCL boolean operators, a conditional, and collection queries and set operations as
 * registered operation classes. Init names each operation and its parameter and result types; some
 * results are deduced from the argument types rather than fixed. Evaluate reads __Params.Values
 * and fills __Params.Result through Support helpers. Classes that compare items inherit
 * CompareElements and IndexOfElement from Ocl_AbstractCompare. Results built as new lists are
 * attached with SetOwnedElement, while results copied from an input use TransferOrClone and are
 * cloned before any change if they turn out read-only. Exists, ForAll and Select take one item per
 * call and fold it into a value already held in Result.
 */
using System;
using Eco.Ocl;
using Eco.Ocl.Support;
using Eco.ObjectRepresentation;
using System.Collections.Generic;

namespace Eco.FrameworkImpl.Ocl
{
  public class Ocl_or : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("or", new IOclType[] { Support.BooleanType, Support.BooleanType }, Support.BooleanType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, (Support.GetAsBoolean(__Params.Values[0]) || Support.GetAsBoolean(__Params.Values[1])));
    }
  }

  public class Ocl_and : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("and", new IOclType[] { Support.BooleanType, Support.BooleanType }, Support.BooleanType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, (Support.GetAsBoolean(__Params.Values[0]) && Support.GetAsBoolean(__Params.Values[1])));
    }
  }

  public class Ocl_not : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("not", new IOclType[] { Support.BooleanType }, Support.BooleanType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, !Support.GetAsBoolean(__Params.Values[0]));
    }
  }

  public class Ocl_xor : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("xor", new IOclType[] { Support.BooleanType, Support.BooleanType }, Support.BooleanType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, (Support.GetAsBoolean(__Params.Values[0]) ^ Support.GetAsBoolean(__Params.Values[1])));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpimplies")]
  public class Ocl_implies : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("implies", new IOclType[] { Support.BooleanType, Support.BooleanType }, Support.BooleanType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Material implication written as "not a or b". A false first argument gives true whatever
      // the second is, so "false implies false" is true, and only "true implies false" yields
      // false.
      Support.MakeNewBoolean(__Params.Result, (!(Support.GetAsBoolean(__Params.Values[0])) || Support.GetAsBoolean(__Params.Values[1])));
    }
  }

  public class Ocl_if : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("if", new IOclType[] { Support.BooleanType, null, null }, OclResultTypeDeduceMethod.LeastCommonType_FirstAndSecondParam);
      IsInfix = true;
    }

    public override bool ResultIsReadOnly(bool[] Args)
    {
      // The result is writable only when three arguments are present and both branches are
      // writable. Any other combination is read-only.
      bool Result = ((Args.Length < 3) || (Args[1]) || (Args[2]));
      return Result;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Only the chosen branch's value is transferred into Result; the other branch value is left
      // untouched.
      if (Support.GetAsBoolean(__Params.Values[0]))
        __Params.Values[1].TransferValue(__Params.Result);
      else
        __Params.Values[2].TransferValue(__Params.Result);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpSize")]
  public class Ocl_Size : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("size", new IOclType[] { Support.ListType }, Support.IntegerType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      // A null list counts as empty, so its size is 0.
      if (lst == null)
        Support.MakeNewInteger(__Params.Result, 0);
      else
        Support.MakeNewInteger(__Params.Result, lst.Count);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpincludes")]
  public class Ocl_includes : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("includes", new IOclType[] { Support.ListType, null }, Support.BooleanType);
      // The element to look for is the second value. It is checked for a common type with the list.
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      bool Result = false;
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      if (lst != null)
      {
        // The loop stops at the first match. A null search element never matches, so including
        // null always gives false, even for a list that holds null items.
        for (int i = 0; i < lst.Count; i++)
        {
          if (__Params.Values[1].Element != null && CompareElements(lst[i], __Params.Values[1].Element))
          {
            Result = true;
            break;
          }
        }
      }
      Support.MakeNewBoolean(__Params.Result, Result);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpindexOf")]
  public class Ocl_IndexOf : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("indexOf", new IOclType[] { Support.ListType, null }, Support.IntegerType);
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Gives the zero-based position of the first match, or -1 when the list is null, the element
      // is null, or nothing matches. For example, searching [a, b, a] for b gives 1.
      int res = -1;
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      if (lst != null)
      {
        for (int i = 0; i < lst.Count; i++)
        {
          if (__Params.Values[1].Element != null && CompareElements(lst[i], __Params.Values[1].Element))
          {
            res = i;
            break;
          }
        }
      }
      Support.MakeNewInteger(__Params.Result, res);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpCount")]
  public class Ocl_Count : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("count", new IOclType[] { Support.ListType, null }, Support.IntegerType);
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      int Count = 0;
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      if (lst == null)
      {
        Support.MakeNewInteger(__Params.Result, Count);
        return;
      }
      // Every matching item is counted, so [a, b, a] counting a gives 2. A null search element
      // matches nothing and gives 0.
      IElement elem = __Params.Values[1].Element;
      for (int i = 0; i < lst.Count; i++)
      {
        if (elem != null && CompareElements(lst[i], elem))
          Count++;
      }
      Support.MakeNewInteger(__Params.Result, Count);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpIncludesAll")]
  public class Ocl_IncludesAll : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("includesAll", new IOclType[] { Support.ListType, Support.ListType }, Support.BooleanType);
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      int i = 0;
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      IElementCollection src = Support.GetAsList(__Params.Values[1]);
      // An empty or null second list is included in anything, and this test comes before the null
      // check on the first list. So a null first list with an empty second list still gives true.
      if (src == null || src.Count == 0)
      {
        Support.MakeNewBoolean(__Params.Result, true);
        return;
      }
      else if (lst == null)
      {
        Support.MakeNewBoolean(__Params.Result, false);
        return;
      }
      bool Result = true;
      // The collection's own Contains is used here, not CompareElements. The loop stops at the
      // first missing item: [1, 2, 3] against [2, 4] ends at 4 with false.
      while ((i < src.Count) && (Result))
      {
        Result = Result && lst.Contains(src[i]);
        i++;
      }
      Support.MakeNewBoolean(__Params.Result, Result);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpisEmpty")]
  public class Ocl_isEmpty : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("isEmpty", new IOclType[] { Support.ListType }, Support.BooleanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      // A null list is treated as empty here and as not non-empty in NotEmpty, so the two
      // operations stay opposite.
      if (lst == null)
        Support.MakeNewBoolean(__Params.Result, true);
      else
        Support.MakeNewBoolean(__Params.Result, lst.Count == 0);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpNotEmpty")]
  public class Ocl_NotEmpty : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("notEmpty", new IOclType[] { Support.ListType }, Support.BooleanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      if (lst == null)
        Support.MakeNewBoolean(__Params.Result, false);
      else
        Support.MakeNewBoolean(__Params.Result, lst.Count != 0);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpisNull")]
  public class Ocl_isNull : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("isNull", new IOclType[] { Support.ObjectType }, Support.BooleanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // A value with no element (nil, an item past the end) is null too.
      Support.MakeNewBoolean(__Params.Result, (__Params.Values[0].Element == null || __Params.Values[0].Element.AsObject == null));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpExists")]
  public class Ocl_Exists : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("exists", new IOclType[] { Support.ListType, Support.BooleanType }, Support.BooleanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // This folds the current body value into the boolean already in Result with "or". Once any
      // body value is true, Result stays true for all later calls.
      __Params.Result.Element.AsObject = 
        (Support.GetAsBoolean(__Params.Result) || Support.GetAsBoolean(__Params.Values[1]));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpForAll")]
  public class Ocl_ForAll : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("forAll", new IOclType[] { Support.ListType, Support.BooleanType }, Support.BooleanType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // This folds the current body value into Result with "and". A single false body value makes
      // Result false for good.
      __Params.Result.Element.AsObject = 
        (Support.GetAsBoolean(__Params.Result) && Support.GetAsBoolean(__Params.Values[1]));
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpunion")]
  public class Ocl_union : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("union", new IOclType[] { Support.ListType, Support.ListType }, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);
    }

    /// <summary>
    /// Adds only items not already in Target. Duplicates within Source, or already in Target, are
    /// therefore dropped. An item narrower than ElementType (an Integer in a union settled on Double)
    /// is converted to it first, as Target takes only that type.
    /// </summary>
    public void Evaluate_AddList(IElementCollection Target, IElementCollection Source, IOclType ElementType)
    {
      for (int i = 0; i < Source.Count; i++)
      {
        IElement element = Source[i];
        // A null item skips conversion and is still added, at most once. A non-null item is
        // converted when its type does not conform to the element type.
        if (element != null && !element.UmlType.IsA(ElementType.UMLType))
          element = Support.CreateNewConstant(ElementType, Support.ConvertElement(ElementType, element));
        // Target.Contains is the collection's own equality, so an item already present is added
        // again only if that check misses it.
        if (!Target.Contains(element))
          Target.Add(element);
      }
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // A null first list makes the result simply the second list, transferred or cloned
      // unchanged.
      if (Support.GetAsList(__Params.Values[0]) == null)
        Support.TransferOrClone(__Params.Values[1], __Params.Result);
      else
      {
        IElementCollection lst;
        // When the second list's type does not conform to the first's, a fresh list of the result
        // type is built from the first list, converting as needed. For example, Integers {1, 2}
        // unioned with Doubles {2.5} start as {1.0, 2.0}. Otherwise the first list itself is
        // transferred or cloned as the start of the result.
        if ((__Params.Values[0].Element.UmlType != null) && (__Params.Values[1].Element.UmlType != null) && 
            (!__Params.Values[1].Element.UmlType.IsA(__Params.Values[0].Element.UmlType)))
        {
          lst = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
          __Params.Result.SetOwnedElement(lst);
          Evaluate_AddList(lst, Support.GetAsList(__Params.Values[0]), __Params.Result.OclType.ElementType);
        }
        else
          Support.TransferOrClone(__Params.Values[0], __Params.Result);
        // Result is read again because either branch above may have set it. The second list's
        // items are then added with the same duplicate check, giving {1.0, 2.0, 2.5} in the
        // example.
        lst = Support.GetAsList(__Params.Result);
        IElementCollection val = Support.GetAsList(__Params.Values[1]);
        if (val != null)
          Evaluate_AddList(lst, val, __Params.Result.OclType.ElementType);
      }
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpIntersection")]
  public class Ocl_Intersection : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("intersection", new IOclType[] { Support.ListType, Support.ListType }, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      IElementCollection swap;

      IElementCollection lstA = Support.GetAsList(__Params.Values[0]);
      IElementCollection lstB = Support.GetAsList(__Params.Values[1]);
      // When one side is null, the result is the other list, not an empty list.
      if (lstA == null)
        Support.TransferOrClone(__Params.Values[1], __Params.Result);
      else if (lstB == null)
        Support.TransferOrClone(__Params.Values[0], __Params.Result);
      else
      {
        // Iterates over the smaller list and probes the larger one. Items are kept in the smaller
        // list's order, an item narrower than the result's element type converted to it.
        if (lstB.Count < lstA.Count)
        {
          swap = lstA;
          lstA = lstB;
          lstB = swap;
        }
        IElementCollection lst = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
        IOclType t = __Params.Result.OclType.ElementType;
        for (int i = 0; i < lstA.Count; i++)
        {
          // Each occurrence in the iterated list is tested on its own, so duplicates there
          // survive. For example, {1, 1, 2} with {1, 3, 4, 5} gives {1, 1}.
          if (IndexOfElement(lstB, lstA[i]) != -1)
            lst.Add(lstA[i].UmlType.IsA(t.UMLType) ? lstA[i] : Support.CreateNewConstant(t, Support.ConvertElement(t, lstA[i])));
        }
        __Params.Result.SetOwnedElement(lst);
      }
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpdifference")]
  public class Ocl_difference : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("difference", new IOclType[] { Support.ListType, Support.ListType }, OclResultTypeDeduceMethod.TypeOfSource);
      ArgsNeedCommonType = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // A null source gives the result type's default value, and a null second list leaves a copy
      // of the source.
      if (Support.GetAsList(__Params.Values[0]) == null) __Params.Result.SetDefaultValue(Support);
      else if (Support.GetAsList(__Params.Values[1]) == null) Support.TransferOrClone(__Params.Values[0], __Params.Result);
      else
      {
        Support.TransferOrClone(__Params.Values[0], __Params.Result);
        IElementCollection lstB = Support.GetAsList(__Params.Values[1]);
        IElementCollection lstA = Support.GetAsList(__Params.Result);
        // TransferOrClone can hand back a read-only list, which must be cloned into a writable one
        // before removals.
        if (lstA.ReadOnly)
        {
          lstA = lstA.CloneValue(false) as IElementCollection;
          __Params.Result.SetOwnedElement(lstA);
        }
        // Each item of the second list removes one matching occurrence. For example, {1, 1, 2}
        // minus {1} gives {1, 2}.
        for (int i = 0; i < lstB.Count; i++)
        {
          int k = IndexOfElement(lstA, lstB[i]);
          if (k != -1)
            lstA.RemoveAt(k);
        }
      }
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpIncluding")]
  public class Ocl_Including : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("including", new IOclType[] { Support.ListType, Support.ObjectType }, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // A fresh list of the result type is always built, so the source is never changed. A null
      // source acts as empty.
      IElementCollection lst = Support.GetAsList(__Params.Values[0]);
      IElementCollection lst2 = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
      __Params.Result.SetOwnedElement(lst2);
      if (lst != null)
      {
        for (int i = 0; i < lst.Count; i++)
          lst2.Add(lst[i]);
      }
      // Duplicates are allowed, so {1, 2} including 2 gives {1, 2, 2}. A null element is not
      // appended.
      if (__Params.Values[1].Element != null)
        lst2.Add(__Params.Values[1].Element);
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpexcluding")]
  public class Ocl_excluding : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("excluding", new IOclType[] { Support.ListType, Support.ObjectType }, OclResultTypeDeduceMethod.TypeOfSource);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // The source is copied first. A read-only copy is cloned only when there is really something
      // to remove.
      Support.TransferOrClone(__Params.Values[0], __Params.Result);
      IElementCollection lst = Support.GetAsList(__Params.Result);
      if (lst != null && lst.Contains(__Params.Values[1].Element))
      {
        if (lst.ReadOnly)
        {
          lst = lst.CloneValue(false) as IElementCollection;
          __Params.Result.SetOwnedElement(lst);
        }
        lst.Remove(__Params.Values[1].Element);
      }
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpSymmetricDifference")]
  public class Ocl_SymmetricDifference : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      InternalInit("symmetricDifference", new IOclType[] { Support.ListType, Support.ListType }, OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      IElementCollection lstA = Support.GetAsList(__Params.Values[0]);
      IElementCollection lstB = Support.GetAsList(__Params.Values[1]);
      // When one side is null, the result is the other list unchanged.
      if (lstA == null)
        Support.TransferOrClone(__Params.Values[1], __Params.Result);
      else if (lstB == null)
        Support.TransferOrClone(__Params.Values[0], __Params.Result);
      else
      {
        // Items in A but not in B come first, then items in B but not in A. Duplicates within one
        // list are all kept. An item narrower than the result's element type (an Integer beside a
        // Double) is converted to it, as the list takes only that type.
        IElementCollection lst = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
        IOclType t = __Params.Result.OclType.ElementType;
        for (int i = 0; i < lstA.Count; i++)
        {
          // Membership is tested with IndexOfElement, the same comparison that Intersection and
          // Difference use.
          if (IndexOfElement(lstB, lstA[i]) == -1)
            lst.Add(lstA[i] == null || lstA[i].UmlType.IsA(t.UMLType) ? lstA[i] : Support.CreateNewConstant(t, Support.ConvertElement(t, lstA[i])));
        }
        for (int i = 0; i < lstB.Count; i++)
        {
          if (IndexOfElement(lstA, lstB[i]) == -1)
            lst.Add(lstB[i] == null || lstB[i].UmlType.IsA(t.UMLType) ? lstB[i] : Support.CreateNewConstant(t, Support.ConvertElement(t, lstB[i])));
        }
        __Params.Result.SetOwnedElement(lst);
      }
    }
  }

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpSelect")]
  public class Ocl_Select : OclOperationBase
  {
    protected override void Init()
    {
      InternalInit("select", new IOclType[] { Support.ListType, Support.BooleanType }, OclResultTypeDeduceMethod.TypeOfSource);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Called once per item: Values[0] holds the current item and Values[1] its condition.
      // Matching items are appended to the list already in Result, so Result must hold a list
      // before the first call.
      IElementCollection lst = Support.GetAsList(__Params.Result);
      if (lst != null && Support.GetAsBoolean(__Params.Values[1]))
        lst.Add(__Params.Values[0].Element);
    }
  }
}
