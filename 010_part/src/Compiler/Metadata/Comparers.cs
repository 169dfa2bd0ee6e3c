/*
 * Provides IComparer implementations that order metadata rows and Mono.Cecil type and
 * generic-parameter objects. Each comparer is exposed through a static Instance, so a sort can
 * take one shared, stateless object. Most of them compare a single key through Comparer.Default.
 * That key is either a field of the row or the value RowKeys.GetKey returns for a RowKind and one
 * field. The two type comparers check their argument types and throw MetadataException on a
 * mismatch, while the row comparers cast with as and read the result with no null check, so only
 * the matching row type may be passed.
 */
namespace Compiler.Metadata
{
  using System;
  using System.Collections;
  using Binary;
  using RawArrayInfo = Mono.Cecil.TypeDefinition;
  using MetadataType = Mono.Cecil.TypeReference;
  using GenericParamRef = Mono.Cecil.GenericParameter;
  using MetadataException = App.Semantics.MetadataException;

  /// <summary>
  /// Holds no members of its own; the nested comparer classes carry all of the behavior.
  /// </summary>
  internal sealed class Comparers
  {
    public sealed class TypeDefComparer : IComparer
    {
      /// <summary>
      /// Sorts TypeDefinition alphabetically (case sensitive), 
      /// with <Module> as a special exception which shows first.
      /// </summary>
      /// <param name="x">TypeDefinition to compare</param>
      /// <param name="y">other TypeDefinition to compare</param>
      /// <returns>The sort result</returns>
      public int Compare(object x, object y)
      {
        // Both arguments go through as, so a null argument or one of another type reaches the
        // MetadataException below rather than an InvalidCastException.
        RawArrayInfo xTypeDef = x as RawArrayInfo;
        RawArrayInfo yTypeDef = y as RawArrayInfo;
        
        if (xTypeDef == null || yTypeDef == null)
          throw new MetadataException("TypeDefComparer can only compare TypeDefinition");

        // <Module> is matched on Name, while every other type sorts by FullName through
        // Comparer.Default, which uses the current culture's string rules. Example: <Module>
        // against A.B gives -1, so <Module> comes first, and two <Module> entries compare equal.
        if (xTypeDef.Name == "<Module>" && yTypeDef.Name == "<Module>")
          return 0;
        else if (xTypeDef.Name == "<Module>")
          return -1;
        else if (yTypeDef.Name == "<Module>")
          return 1;
        else
          return Comparer.Default.Compare(xTypeDef.FullName, yTypeDef.FullName);
      }

      /// <summary>
      /// A single shared instance is enough because Compare reads only its arguments and keeps no
      /// state.
      /// </summary>
      public static readonly TypeDefComparer Instance = new TypeDefComparer();
    }

    public sealed class TypeRefComparer : IComparer
    {
      /// <summary>
      /// Sorts TypeReference alphabetically (case sensitive), 
      /// except TypeRef previously seen is of lower order.
      /// </summary>
      /// <param name="x">TypeRerence to compare</param>
      /// <param name="y">other TypeRerence to compare</param>
      /// <returns>The sort result</returns>
      public int Compare(object x, object y)
      {
        // As in TypeDefComparer, null or foreign arguments become null here and are rejected with
        // MetadataException.
        MetadataType xTypeRef = x as MetadataType;
        MetadataType yTypeRef = y as MetadataType;

        if (xTypeRef == null || yTypeRef == null)
          throw new MetadataException("TypeRefComparer can only compare TypeReference");

        // A reference whose PreviousReference is the other argument sorts after it, so the
        // earlier-seen reference comes first. Only the direct link is tested. References that are
        // two or more links apart, or not linked at all, fall back to FullName order.
        if (yTypeRef.PreviousReference == xTypeRef)
          return -1;
        else if (xTypeRef.PreviousReference == yTypeRef)
          return 1;
        else
          return Comparer.Default.Compare(xTypeRef.FullName, yTypeRef.FullName);
      }

      public static readonly TypeRefComparer Instance = new TypeRefComparer();
    }

    public sealed class SortKeyComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        // The cast result is used directly, so both arguments must be AssemblyRefRow. Only Major
        // is compared, and no secondary key separates rows with equal Major.
        AssemblyRefRow xRow = x as AssemblyRefRow;
        AssemblyRefRow yRow = y as AssemblyRefRow;

        return System.Collections.Comparer.Default.Compare(
          xRow.Major,
          yRow.Major
        );
      }
      public static readonly SortKeyComparer Instance = new SortKeyComparer();
    }

    public sealed class ScopedNameComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        BlobRow xRow = x as BlobRow;
        BlobRow yRow = y as BlobRow;

        // Length is the primary key. Example: a blob of length 3 sorts before one of length 5
        // whatever their bytes, and only equal lengths go on to compare the RowKeys keys of Data.
        int result = System.Collections.Comparer.Default.Compare(
          xRow.Length,
          yRow.Length
        );

        if (result != 0)
          return result;

        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.Blob, xRow.Data),
          RowKeys.GetKey(RowKind.Blob, yRow.Data)
        );
      }
      public static readonly ScopedNameComparer Instance = new ScopedNameComparer();
    }

    public sealed class PropertyComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        PropertyRow xRow = x as PropertyRow;
        PropertyRow yRow = y as PropertyRow;

        // Rows are ordered by the key RowKeys.GetKey derives from Parent under RowKind.Property,
        // not by the raw Parent value.
        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.Property, xRow.Parent),
          RowKeys.GetKey(RowKind.Property, yRow.Parent)
        );
      }
      public static readonly PropertyComparer Instance = new PropertyComparer();
    }

    public sealed class PositionComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        CustomAttrRow xRow = x as CustomAttrRow;
        CustomAttrRow yRow = y as CustomAttrRow;

        // The ordering key is derived from Value under RowKind.CustomAttribute; equal keys compare
        // as 0 with no tie-breaker.
        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.CustomAttribute, xRow.Value),
          RowKeys.GetKey(RowKind.CustomAttribute, yRow.Value)
        );
      }
      public static readonly PositionComparer Instance = new PositionComparer();
    }

    public sealed class SlotComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        MethodImplRow xRow = x as MethodImplRow;
        MethodImplRow yRow = y as MethodImplRow;

        // Parent is mapped through RowKeys under RowKind.MethodImpl before comparing, as in
        // PropertyComparer.
        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.MethodImpl, xRow.Parent),
          RowKeys.GetKey(RowKind.MethodImpl, yRow.Parent)
        );
      }
      public static readonly SlotComparer Instance = new SlotComparer();
    }

    public sealed class IndexComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        EventRow xRow = x as EventRow;
        EventRow yRow = y as EventRow;

        // Unlike the keyed comparers, Parent is compared as stored, without going through RowKeys.
        return System.Collections.Comparer.Default.Compare(
          xRow.Parent,
          yRow.Parent
        );
      }
      public static readonly IndexComparer Instance = new IndexComparer();
    }

    public sealed class NameComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        MemberRefRow xRow = x as MemberRefRow;
        MemberRefRow yRow = y as MemberRefRow;

        // Name values are compared as stored through Comparer.Default.
        return System.Collections.Comparer.Default.Compare(
          xRow.Name,
          yRow.Name
        );
      }
      public static readonly NameComparer Instance = new NameComparer();
    }

    public sealed class OwnerComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        NestedRow xRow = x as NestedRow;
        NestedRow yRow = y as NestedRow;

        // Only the Index of Inner takes part in the order; the row's other fields are ignored.
        return System.Collections.Comparer.Default.Compare(
          xRow.Inner.Index,
          yRow.Inner.Index
        );
      }
      public static readonly OwnerComparer Instance = new OwnerComparer();
    }

    public sealed class RankComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        StandAloneSigRow xRow = x as StandAloneSigRow;
        StandAloneSigRow yRow = y as StandAloneSigRow;

        // Sig values are compared directly; Comparer.Default requires them to be mutually
        // comparable.
        return System.Collections.Comparer.Default.Compare(
          xRow.Sig,
          yRow.Sig
        );
      }
      public static readonly RankComparer Instance = new RankComparer();
    }

    public sealed class OrderComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        StringRow xRow = x as StringRow;
        StringRow yRow = y as StringRow;

        // Offset is compared directly, so rows come out in Offset order.
        return System.Collections.Comparer.Default.Compare(
          xRow.Offset,
          yRow.Offset
        );
      }
      public static readonly OrderComparer Instance = new OrderComparer();
    }

    public sealed class KindComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        ConstantRow xRow = x as ConstantRow;
        ConstantRow yRow = y as ConstantRow;

        // Parent is mapped under RowKind.Constant before comparing.
        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.Constant, xRow.Parent),
          RowKeys.GetKey(RowKind.Constant, yRow.Parent)
        );
      }
      public static readonly KindComparer Instance = new KindComparer();
    }

    public sealed class AssemblyComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        AssemblyRow xRow = x as AssemblyRow;
        AssemblyRow yRow = y as AssemblyRow;

        // Parent is mapped under RowKind.Assembly before comparing.
        return System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.Assembly, xRow.Parent),
          RowKeys.GetKey(RowKind.Assembly, yRow.Parent)
        );
      }
      public static readonly AssemblyComparer Instance = new AssemblyComparer();
    }

    public sealed class NestedComparer : System.Collections.IComparer
    {
      public int Compare(Object x, Object y)
      {
        GenericParamRef xParam = x as GenericParamRef;
        GenericParamRef yParam = y as GenericParamRef;

        // The primary key is the RowKeys key of the owner's Token, so parameters of one owner
        // group together and Number orders them within the group. Example: two parameters of the
        // same owner with Number 1 and 0 give 0 here, and the Number step then puts 0 first.
        int result = System.Collections.Comparer.Default.Compare(
          RowKeys.GetKey(RowKind.GenericParam, xParam.Owner.Token),
          RowKeys.GetKey(RowKind.GenericParam, yParam.Owner.Token)
        );

        if (result != 0)
          return result;

        return System.Collections.Comparer.Default.Compare(
          xParam.Number,
          yParam.Number
        );
      }
      public static readonly NestedComparer Instance = new NestedComparer();
    }
  }
}
