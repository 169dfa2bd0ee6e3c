/*
 * Decides OCL equality between two operand values. CompareEquals is the entry point: type nodes
 * compare by classifier, any named enum literal goes to CompareEnumLiterals, and a missing element
 * follows the null rule. Everything else goes to CompareElements, which first converts one side to
 * the other's type when one type conforms to the other. IndexOfElement reuses CompareElements to
 * search lists, and no state is kept between calls.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// Shared equality logic for '=' and '&lt;&gt;', so the two always agree on type nodes, enum
  /// literals, nulls and conversions; includes, indexOf, count, intersection, difference and
  /// symmetricDifference compare their items by it too.
  /// </summary>
  public abstract class Ocl_AbstractCompare : OclOperationBase
  {
    /// <summary>
    /// Takes the literal name from the operand that is an IOclNamedEnumLiteral and the enumeration
    /// value from the other operand. A missing element on the value side returns false, and two
    /// named literals throw a run-time error.
    /// </summary>
    protected bool CompareEnumLiterals(IOclOperationParameters __Params)
    {
      IOclValue TempEnum = null;
      string EnumLiteralReference = "";
      bool Result = false;
      if (__Params.Values[0] is IOclNamedEnumLiteral)
      {
        EnumLiteralReference = (__Params.Values[0] as IOclNamedEnumLiteral).Name;
      }
      else if (__Params.Values[0].Element == null)
        return false;
      else if (__Params.Values[0].Element.UmlType.ClassifierType == Eco.UmlRt.ClassifierType.Enumeration)
      {
        TempEnum = __Params.Values[0];
      }
      if (__Params.Values[1] is IOclNamedEnumLiteral)
      {
        if (EnumLiteralReference == "")
          EnumLiteralReference = (__Params.Values[1] as IOclNamedEnumLiteral).Name;
        else 
          throw new EBoldOclRunTimeError($"{__Params.Pos}: Enum literals can not be compared to other enum literals ({EnumLiteralReference} and {(__Params.Values[1] as IOclNamedEnumLiteral).Name})");
      }
      else if (__Params.Values[1].Element == null)
        return false;
      else if (__Params.Values[1].Element.UmlType.ClassifierType == Eco.UmlRt.ClassifierType.Enumeration)
      {
        TempEnum = __Params.Values[1];
      }
      // Matches the name against the enumeration's literals and compares that literal's
      // IntegerValue with the element's value converted to int; for example, a literal with
      // IntegerValue 2 equals an element holding 2.
      var EnumLiterals = (TempEnum.Element.UmlType as Eco.UmlRt.IEnumerationType).Literals;
      var EnumValue = TempEnum.Element.AsObject;
      int EnumValueInt = System.Convert.ToInt32(EnumValue);
      bool Found = false;
      for (int i = 0; i < EnumLiterals.Count; i++)
      {
        if (EnumLiterals[i].Name == EnumLiteralReference)
        {
          Result = EnumLiterals[i].IntegerValue == EnumValueInt;
          Found = true;
          break;
        }
      }
      // An unknown literal name is a run-time error rather than false, so a misspelled literal is
      // reported instead of silently comparing unequal.
      if (!Found)
      {
        throw new EBoldOclRunTimeError($"{__Params.Pos}: {EnumLiteralReference} is not an allowed value for {(TempEnum.Element.UmlType as Eco.UmlRt.IEnumerationType).Name}");

      }
      return Result;
    }

    /// <summary>
    /// When the types differ, the operand whose type conforms to the other becomes a constant of
    /// the other type, so an Integer 1 and a Double 1.0 compare as equal. Unrelated types return
    /// false without calling IsEqual.
    /// </summary>
    protected bool CompareElements(IElement el1, IElement el2)
    {
      if (!el1.UmlType.IsSame(el2.UmlType))
      {
        if (el1.UmlType.ConformsTo(el2.UmlType))
        {
          object temp = el1.UmlType.ConvertAsObject(el1.AsObject, el2.UmlType);
          el1 = Support.VariableFactory.CreateConstant(el2.UmlType, temp);
        }
        else if (el2.UmlType.ConformsTo(el1.UmlType))
        {
          object temp = el2.UmlType.ConvertAsObject(el2.AsObject, el1.UmlType);
          el2 = Support.VariableFactory.CreateConstant(el1.UmlType, temp);
        }
        else
        {
          return false;
        }
      }

      return el1.IsEqual(el2);
    }

    /// <summary>
    /// Index of the first item of lst equal to el by CompareElements (1 matches 1.0), or -1. A null
    /// el matches nothing.
    /// </summary>
    protected int IndexOfElement(IElementCollection lst, IElement el)
    {
      for (int i = 0; i < lst.Count; i++)
        if (el != null && CompareElements(lst[i], el))
          return i;
      return -1;
    }

    protected bool CompareEquals(IOclOperationParameters __Params)
    {
      // A type node equals only another type node with the same classifier; a type node compared
      // with a value is always false.
      if (__Params.Values[0].IsTypeNode || __Params.Values[1].IsTypeNode)
        return __Params.Values[0].IsTypeNode && __Params.Values[1].IsTypeNode && __Params.Values[0].ClassifierValue.IsSame(__Params.Values[1].ClassifierValue);

      if (__Params.Values[0] is IOclNamedEnumLiteral || __Params.Values[1] is IOclNamedEnumLiteral)
        return CompareEnumLiterals(__Params);

      // A null element (nil) equals only another null element or an empty object reference.
      if (__Params.Values[0].Element == null)
        return __Params.Values[1].Element == null || __Params.Values[1].Element.AsObject == null;
      if (__Params.Values[1].Element == null)
        return __Params.Values[0].Element.AsObject == null;

      return CompareElements(__Params.Values[0].Element, __Params.Values[1].Element);
    }
  }
}
