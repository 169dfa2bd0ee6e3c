/*
 * Answers type questions for a compiler's semantic pass and uses the answers to pick one overload
 * for a call. Well-known types are kept in fields set through the properties, and the numeric
 * codes that GetPrimitiveType maps back to those fields drive the integer, float and string rules.
 * Compare and AreDefinitelyDifferent test whether two types are the same, and they can bind a
 * method's generic parameters into a shared Tags list. InstantiateGenerics and SubstituteInstance
 * replace generic parameters with the arguments that a type, its interfaces or its parents supply,
 * while IsCompatibleWith, GetConversionCost and CompareArgumentFit judge and rank assignability.
 * FindBestMatch runs these through candidate filtering, exact matching and pairwise ranking. It
 * writes the chosen parameter mapping and inferred generic arguments into the ArgumentList and
 * cuts the MethodList down to at most one method, leaving virtual hooks for a subclass to check
 * arguments and report errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using App.Semantics;
using CodeModel;
namespace CoreModel;


public partial class OverloadResolver
{
	/// <summary>
	/// These are built-in and framework types that the checks below compare against by reference or
	/// through Compare. This class assigns them only through the property setters, so each stays
	/// null until a caller sets it. A null one then makes GetPrimitiveType return null for its code
	/// and makes identity tests against it fail.
	/// </summary>
	private TypeReference fByteTypeDef;
	private TypeReference fSByteTypeDef;
	private TypeReference fInt16TypeDef;
	private TypeReference uInt16Type;
	private TypeReference uInt32Type;
	private TypeReference fInt32TypeDef;
	private TypeReference fUInt64TypeDef;
	private TypeReference fInt64TypeDef;
	private TypeReference fSingleTypeDef;
	private TypeReference doubleType;
	private TypeReference fStringTypeDef;
	private TypeReference fCharTypeDef;
	private TypeReference intPtrType;
	private TypeReference uIntPtrType;
	private TypeReference fObjectTypeDef;
	private TypeReference fBooleanTypeDef;
	private TypeReference fValueTypeDef;
	private TypeReference fTypeTypeDef;
	private TypeReference voidType;
	private TypeReference fTArrayTypeDef;
	private TypeReference fActivatorTypeDef;
	private TypeReference fDefaultMemberTypeDef;
	private TypeReference fObsoleteTypeDef;
	private TypeReference fConditionalTypeDef;
	private TypeReference fAttributeTypeDef;
	private TypeReference fSecurityAttributeTypeDef;
	private TypeReference fSecurityActionTypeDef;
	private TypeReference fDebuggableAttributeTypeDef;
	private TypeReference fAttributeUsageAttributeTypeDef;
	private TypeReference fFlagsAttributeTypeDef;
	private TypeReference fIEnumerableTypeDef;
	private TypeReference sequenceType;
	private TypeReference fIEnumeratorTypeDef;
	private TypeReference fIEnumeratorOfTypeDef;
	private TypeReference fICollectionOfTypeDef;
	private TypeReference fIListOfTypeDef;
	private TypeReference fNotImplementedException;
	private TypeReference fIDisposableTypeDef;
	private TypeReference nullableTypeMarker;
	private TypeReference fExceptionTypeDef;
	private TypeReference fExtensionAttributeDef;
	private TypeReference fCompilerGeneratedAttributeDef;
	private TypeReference fStringBuilderTypeDef;
	private TypeReference fMethodInfoTypeDef;
	private TypeReference helperType;
	private TypeReference fExpressionTypeDef;
	private TypeReference fExpressionOfTypeDef;
	private TypeReference fFieldInfoTypeDef;
	private TypeReference fParameterExpressionTypeDef;
	private TypeReference fConstructorInfoTypeDef;
	private TypeReference fParamArrayAttributeTypeDef;
	private TypeReference fMarshalByRefObjTypeDef;
	private TypeReference coClassAttributeType;
	private TypeReference fMulticastDelegateTypeDef;
	private TypeReference fDelegateTypeDef;
	private TypeReference fFuncGenDelegateTypeDef;
	private TypeReference fActionDelegateTypeDef;
	private TypeReference parallelEnumerableType;
	private TypeReference queryableEnumerableType;
	private TypeReference iCollectionType;
	private TypeReference typedReferenceType;
	private TypeReference fLinqQueryableClass;
	private TypeReference fLinqEnumerableClass;
	private TypeReference fLinqParallelEnumerableClass;
	private TypeReference fBaseAspectType;
	private TypeReference overflowExceptionType;
	private TypeReference clsCompliantAttributeType;
	private TypeReference constraintMarkerType;
	private TypeReference dynamicAttributeType;
	/// <summary>
	/// Counts types registered without a unique name. RegisterType increments it before building
	/// the key, so the first generated key ends in 1 and no two generated keys repeat within one
	/// resolver.
	/// </summary>
	protected internal int typeIdCounter;
	/// <summary>
	/// These marker attribute types are filled lazily by LoadAttributeTypes. A non-null
	/// genericParamsAttribute is the sign that the lookup already succeeded, and ReadAttributes
	/// compares each custom attribute's type to them by reference.
	/// </summary>
	private TypeReference genericParamsAttribute;
	private TypeReference requiresBaseClassAttribute;
	private TypeReference requiredInTargetAttribute;
	private TypeReference requiresInterfaceAttribute;
	private TypeReference implementsInterfaceAttribute;
	private TypeReference injectIntoTargetAttribute;
	private TypeReference genericParamSpecifierAttribute;
	/// <summary>
	/// Maps a type's unique name to the type. RegisterType writes it with Dictionary.Add, so a
	/// second type under the same key throws ArgumentException. FindTypeByName, ResolveTypeName and
	/// GetArgumentType read it by exact, case-sensitive key. The capacity of 65536 only presizes
	/// the table.
	/// </summary>
	protected internal Dictionary<string, TypeReference> typesByName = new Dictionary<string, TypeReference>(65536);

	#region Editable Properties

	/// <summary>
	/// Plain get/set wrappers over the fields above; none of these validates, copies or caches the
	/// value.
	/// </summary>
	public TypeReference ClsCompliantAttributeType { get { return clsCompliantAttributeType; } set { clsCompliantAttributeType = value; } }
	public TypeReference OverflowExceptionType { get { return overflowExceptionType; } set { overflowExceptionType = value; } }
	public TypeReference FBaseAspectType { get { return fBaseAspectType; } set { fBaseAspectType = value; } }
	public TypeReference FByteTypeDef { get { return fByteTypeDef; } set { fByteTypeDef = value; } }
	public TypeReference FSByteTypeDef { get { return fSByteTypeDef; } set { fSByteTypeDef = value; } }
	public TypeReference UInt16Type { get { return uInt16Type; } set { uInt16Type = value; } }
	public TypeReference FInt16TypeDef { get { return fInt16TypeDef; } set { fInt16TypeDef = value; } }
	public TypeReference UInt32Type { get { return uInt32Type; } set { uInt32Type = value; } }
	public TypeReference FInt32TypeDef { get { return fInt32TypeDef; } set { fInt32TypeDef = value; } }
	public TypeReference FUInt64TypeDef { get { return fUInt64TypeDef; } set { fUInt64TypeDef = value; } }
	public TypeReference FInt64TypeDef { get { return fInt64TypeDef; } set { fInt64TypeDef = value; } }
	public TypeReference FSingleTypeDef { get { return fSingleTypeDef; } set { fSingleTypeDef = value; } }
	public TypeReference DoubleType { get { return doubleType; } set { doubleType = value; } }
	public TypeReference FStringTypeDef { get { return fStringTypeDef; } set { fStringTypeDef = value; } }
	public TypeReference FCharTypeDef { get { return fCharTypeDef; } set { fCharTypeDef = value; } }
	public TypeReference IntPtrType { get { return intPtrType; } set { intPtrType = value; } }
	public TypeReference UIntPtrType { get { return uIntPtrType; } set { uIntPtrType = value; } }
	public TypeReference FObjectTypeDef { get { return fObjectTypeDef; } set { fObjectTypeDef = value; } }
	public TypeReference FBooleanTypeDef { get { return fBooleanTypeDef; } set { fBooleanTypeDef = value; } }
	public TypeReference FValueTypeDef { get { return fValueTypeDef; } set { fValueTypeDef = value; } }
	public TypeReference FTypeTypeDef { get { return fTypeTypeDef; } set { fTypeTypeDef = value; } }
	public TypeReference VoidType { get { return voidType; } set { voidType = value; } }
	public TypeReference FActivatorTypeDef { get { return fActivatorTypeDef; } set { fActivatorTypeDef = value; } }
	public TypeReference FTArrayTypeDef { get { return fTArrayTypeDef; } set { fTArrayTypeDef = value; } }
	public TypeReference FDefaultMemberTypeDef { get { return fDefaultMemberTypeDef; } set { fDefaultMemberTypeDef = value; } }
	public TypeReference FObsoleteTypeDef { get { return fObsoleteTypeDef; } set { fObsoleteTypeDef = value; } }
	public TypeReference FConditionalTypeDef { get { return fConditionalTypeDef; } set { fConditionalTypeDef = value; } }
	public TypeReference FAttributeTypeDef { get { return fAttributeTypeDef; } set { fAttributeTypeDef = value; } }
	public TypeReference FSecurityAttributeTypeDef { get { return fSecurityAttributeTypeDef; } set { fSecurityAttributeTypeDef = value; } }
	public TypeReference FSecurityActionTypeDef { get { return fSecurityActionTypeDef; } set { fSecurityActionTypeDef = value; } }
	public TypeReference FDebuggableAttributeTypeDef { get { return fDebuggableAttributeTypeDef; } set { fDebuggableAttributeTypeDef = value; } }
	public TypeReference FAttributeUsageAttributeTypeDef { get { return fAttributeUsageAttributeTypeDef; } set { fAttributeUsageAttributeTypeDef = value; } }
	public TypeReference FFlagsAttributeTypeDef { get { return fFlagsAttributeTypeDef; } set { fFlagsAttributeTypeDef = value; } }
	public TypeReference FIEnumerableTypeDef { get { return fIEnumerableTypeDef; } set { fIEnumerableTypeDef = value; } }
	public TypeReference SequenceType { get { return sequenceType; } set { sequenceType = value; } }
	public TypeReference FIEnumeratorTypeDef { get { return fIEnumeratorTypeDef; } set { fIEnumeratorTypeDef = value; } }
	public TypeReference FIEnumeratorOfTypeDef { get { return fIEnumeratorOfTypeDef; } set { fIEnumeratorOfTypeDef = value; } }
	public TypeReference FNotImplementedException { get { return fNotImplementedException; } set { fNotImplementedException = value; } }
	public TypeReference FIDisposableTypeDef { get { return fIDisposableTypeDef; } set { fIDisposableTypeDef = value; } }
	public TypeReference NullableTypeMarker { get { return nullableTypeMarker; } set { nullableTypeMarker = value; } }
	public TypeReference FExceptionTypeDef { get { return fExceptionTypeDef; } set { fExceptionTypeDef = value; } }
	public TypeReference FICollectionOfTypeDef { get { return fICollectionOfTypeDef; } set { fICollectionOfTypeDef = value; } }
	public TypeReference FIListOfTypeDef { get { return fIListOfTypeDef; } set { fIListOfTypeDef = value; } }
	public TypeReference FExtensionAttributeDef { get { return fExtensionAttributeDef; } set { fExtensionAttributeDef = value; } }
	public TypeReference FCompilerGeneratedAttributeDef { get { return fCompilerGeneratedAttributeDef; } set { fCompilerGeneratedAttributeDef = value; } }
	public TypeReference FStringBuilderTypeDef { get { return fStringBuilderTypeDef; } set { fStringBuilderTypeDef = value; } }
	public TypeReference FMethodInfoTypeDef { get { return fMethodInfoTypeDef; } set { fMethodInfoTypeDef = value; } }
	public TypeReference HelperType { get { return helperType; } set { helperType = value; } }
	public TypeReference FExpressionTypeDef { get { return fExpressionTypeDef; } set { fExpressionTypeDef = value; } }
	public TypeReference FExpressionOfTypeDef { get { return fExpressionOfTypeDef; } set { fExpressionOfTypeDef = value; } }
	public TypeReference FFieldInfoTypeDef { get { return fFieldInfoTypeDef; } set { fFieldInfoTypeDef = value; } }
	public TypeReference FParameterExpressionTypeDef { get { return fParameterExpressionTypeDef; } set { fParameterExpressionTypeDef = value; } }
	public TypeReference FConstructorInfoTypeDef { get { return fConstructorInfoTypeDef; } set { fConstructorInfoTypeDef = value; } }
	public TypeReference FParamArrayAttributeTypeDef { get { return fParamArrayAttributeTypeDef; } set { fParamArrayAttributeTypeDef = value; } }
	public TypeReference FMarshalByRefObjTypeDef { get { return fMarshalByRefObjTypeDef; } set { fMarshalByRefObjTypeDef = value; } }
	public TypeReference CoClassAttributeType { get { return coClassAttributeType; } set { coClassAttributeType = value; } }
	public TypeReference FMulticastDelegateTypeDef { get { return fMulticastDelegateTypeDef; } set { fMulticastDelegateTypeDef = value; } }
	public TypeReference FDelegateTypeDef { get { return fDelegateTypeDef; } set { fDelegateTypeDef = value; } }
	public TypeReference FFuncGenDelegateTypeDef { get { return fFuncGenDelegateTypeDef; } set { fFuncGenDelegateTypeDef = value; } }
	public TypeReference FActionDelegateTypeDef { get { return fActionDelegateTypeDef; } set { fActionDelegateTypeDef = value; } }
	public TypeReference ParallelEnumerableType { get { return parallelEnumerableType; } set { parallelEnumerableType = value; } }
	public TypeReference QueryableEnumerableType { get { return queryableEnumerableType; } set { queryableEnumerableType = value; } }
	public TypeReference ICollectionType { get { return iCollectionType; } set { iCollectionType = value; } }
	public TypeReference TypedReferenceType { get { return typedReferenceType; } set { typedReferenceType = value; } }
	public TypeReference FLinqQueryableClass { get { return fLinqQueryableClass; } set { fLinqQueryableClass = value; } }
	public TypeReference FLinqEnumerableClass { get { return fLinqEnumerableClass; } set { fLinqEnumerableClass = value; } }
	public TypeReference FLinqParallelEnumerableClass { get { return fLinqParallelEnumerableClass; } set { fLinqParallelEnumerableClass = value; } }
	public TypeReference ConstraintMarkerType { get { return constraintMarkerType; } set { constraintMarkerType = value; } }
	public TypeReference DynamicAttributeType { get { return dynamicAttributeType; } set { dynamicAttributeType = value; } }

	// The same built-in types under the names the code model's provider (a subclass) gives them.
	public TypeReference FUInt16TypeDef { get { return UInt16Type; } set { UInt16Type = value; } }
	public TypeReference FUInt32TypeDef { get { return UInt32Type; } set { UInt32Type = value; } }
	public TypeReference FDoubleTypeDef { get { return DoubleType; } set { DoubleType = value; } }
	public TypeReference FIntPtrTypeDef { get { return IntPtrType; } set { IntPtrType = value; } }
	public TypeReference FUIntPtrTypeDef { get { return UIntPtrType; } set { UIntPtrType = value; } }
	public TypeReference FNullableTypeDef { get { return NullableTypeMarker; } set { NullableTypeMarker = value; } }
	public TypeReference FVoidType { get { return VoidType; } set { VoidType = value; } }
	public TypeReference FIEnumerableOfTypeDef { get { return SequenceType; } set { SequenceType = value; } }
	/// <summary>
	/// These two names share storage with ParallelEnumerableType and QueryableEnumerableType, so
	/// setting either name changes which instances SubstituteInstance and InstantiateInterface
	/// build for sequences.
	/// </summary>
	public TypeReference IParallelEnumerable { get { return ParallelEnumerableType; } set { ParallelEnumerableType = value; } }
	public TypeReference IQueryable { get { return QueryableEnumerableType; } set { QueryableEnumerableType = value; } }

	#endregion

	/// <summary>
	/// Strict form: there is no Tags list for binding a method's generic parameters, and no
	/// variance for generic instance arguments. With CouldBeConstraint true, two method generic
	/// parameters at the same position match even when they belong to different methods.
	/// </summary>
	public static bool Compare(TypeReference left, TypeReference right, bool CouldBeConstraint)
	{
		return Compare(left, right, CouldBeConstraint, null, false);
	}

	/// <summary>
	/// Returns the type both integer operands widen to, or null when either operand is null or not
	/// an integer kind. The wider size class is kept, and on a tie the right code is kept. If that
	/// code passes Helpers.IsIntegerKindCode while the other does not, it drops by one to its
	/// neighbour in GetPrimitiveType's numbering; a wider code of 10 would become 9. The switch
	/// then lifts everything to at least 32 bits: codes 3 to 8 map to FInt32TypeDef or UInt32Type
	/// by parity, so code 5 yields FInt32TypeDef.
	/// </summary>
	protected internal TypeReference GetCommonIntegerType(TypeReference leftType, TypeReference rightType)
	{
		if (leftType == null || rightType == null) return null;

		int lt = leftType.TypeCode;
		int rt = rightType.TypeCode;

		if (!Helpers.IsIntegerKind(lt) || !Helpers.IsIntegerKind(rt)) return null;

		bool bothSigned = Helpers.IsIntegerKindCode(lt) && Helpers.IsIntegerKindCode(rt);

		lt = Helpers.GetSizeClass(lt) > Helpers.GetSizeClass(rt) ? lt : rt;
		if (Helpers.IsIntegerKindCode(lt) && !bothSigned) lt--;
		int imax = lt;

		switch (imax)
		{
			case 4: return UInt32Type;
			case 3: return FInt32TypeDef;

			case 6: return UInt32Type;
			case 5: return FInt32TypeDef;

			case 8: return UInt32Type;
			case 7: return FInt32TypeDef;

			case 10: return FUInt64TypeDef;
			case 9: return FInt64TypeDef;

			case 15: return IntPtrType;
			case 16: return UIntPtrType;

			default: return null;
		}
	}

	/// <summary>
	/// Structural type identity. Modifiers, arrays, pointers and generic instances recurse into
	/// their parts. When Tags is given and CouldBeConstraint is false, a method generic parameter
	/// on either side binds, by its position, to the type met on the other side. Later comparisons
	/// against the same parameter must then agree with that first binding, which is how overload
	/// resolution infers generic arguments. AllowReversedVariance lets covariant and contravariant
	/// arguments of an instance differ in the allowed direction.
	/// </summary>
	public static bool Compare(TypeReference left, TypeReference right, bool CouldBeConstraint, IList<TypeReference> Tags, bool AllowReversedVariance)
	{
		// Two nulls count as equal; a null on only one side does not.
		if ((left == null) || (right == null)) return left == right;
		// An instance with no arguments stands for its generic definition, so it is unwrapped
		// before any other test.
		if ((left.Kind == TypeKind.GenericInstance) && (left.GenInstParamCount == 0) && (left.GenInstType != null))
			left = left.GenInstType;
		if ((right.Kind == TypeKind.GenericInstance) && (right.GenInstParamCount == 0) && (right.GenInstType != null))
			right = right.GenInstType;
		// A generic type's instance over its own parameters (Box<T> in Box<T>'s bodies) is the type
		// itself, the type self has there.
		if ((left.Kind == TypeKind.GenericInstance) && (left.GenInstType == right) && IsOwnInstance(left))
			return true;
		if ((right.Kind == TypeKind.GenericInstance) && (right.GenInstType == left) && IsOwnInstance(right))
			return true;
		// A free generic parameter matches a method's generic parameter at the same position,
		// whichever method owns it.
		if ((left.Kind == TypeKind.GenericFreeParameter) && (right.Kind == TypeKind.GenericParameter)
			&& (right.GenOwnerMethod != null) && (right.GenParameterNo == left.GenParameterNo))
			return true;
		if ((right.Kind == TypeKind.GenericFreeParameter) && (left.Kind == TypeKind.GenericParameter)
			&& (left.GenOwnerMethod != null) && (left.GenParameterNo == right.GenParameterNo))
			return true;
		// Reference identity is checked only after the unwrapping and free-parameter rules above,
		// since those can equate distinct objects.
		if (left == right) return true;
		if (left.Kind == right.Kind)
		{
			switch (left.Kind)
			{
				// Integer subranges are equal only when both bounds match. Other modified types
				// need both the modifier and the modified type to compare equal.
				case TypeKind.Modified:
					if (left.IsIntegerRange != right.IsIntegerRange) return false;
					if (left.IsIntegerRange)
						return (left.Low == right.Low) && (left.High == right.High);
					return Compare(left.ModModifierType, right.ModModifierType, CouldBeConstraint, Tags, AllowReversedVariance)
						&& Compare(left.ModActualType, right.ModActualType, CouldBeConstraint, Tags, AllowReversedVariance);
				// Two parameters must both belong to methods, or both to types, and sit at the
				// same position. Type parameters then compare by their owning types. Method
				// parameters match outright under CouldBeConstraint or when they share an owner.
				// Otherwise they fall to Tags binding.
				case TypeKind.GenericParameter:
					if ((left.GenOwnerMethod == null) == (right.GenOwnerMethod == null) && left.GenParameterNo == right.GenParameterNo)
					{
						if (left.GenOwnerMethod == null)
							return Compare(left.GenOwnerType, right.GenOwnerType, CouldBeConstraint, Tags, AllowReversedVariance);
						if (CouldBeConstraint || right.GenOwnerMethod == left.GenOwnerMethod)
							return true;
						// First sight of parameter n records left in Tags[n] and succeeds; later
						// sights compare against the recorded type. For example, with T at
						// position 0, comparing int to T stores int, and then comparing string to
						// T tests string against int and fails. An empty Tags list accepts without
						// recording anything.
						if (right.GenOwnerMethod != null && Tags != null && !CouldBeConstraint)
						{
							int n = right.GenParameterNo;
							if ((Tags.Count == 0) || (Tags[n] == null))
							{
								if (Tags.Count > n)
									Tags[n] = left;
								return true;
							}
							return Compare(left, Tags[n], CouldBeConstraint, null, AllowReversedVariance);
						}
					}
					break;
				case TypeKind.GenericInstance:
					// Nullable instances compare by their single underlying argument and skip the
					// definition check below.
					if (left.IsNullable && right.IsNullable)
						return Compare(left.GetGenInstParam(0), right.GetGenInstParam(0), CouldBeConstraint, Tags, AllowReversedVariance);
					if (!Compare(left.GenInstType, right.GenInstType, CouldBeConstraint, Tags, AllowReversedVariance)) return false;
					if (left.GenInstParamCount != right.GenInstParamCount) return false;
					// With variance allowed, an argument that is not equal is still accepted when
					// the definition's parameter is covariant and the left argument relates to the
					// right one, or when the parameter is contravariant and the right argument
					// relates to the left one. An invariant parameter, or one the definition
					// cannot return, rejects the pair.
					if (AllowReversedVariance)
					{
						for (var i = 0; i < left.GenInstParamCount; i++)
						{
							GenericParameterSymbol gi = left.GenInstType.GetGenericParameter(i);
							if (!Compare(left.GetGenInstParam(i), right.GetGenInstParam(i), CouldBeConstraint, Tags, AllowReversedVariance))
							{
								if ((gi != null) && (gi.Variance == GenericVariance.Covariant))
								{
									if (!CompareSubParam(left.GetGenInstParam(i), right.GetGenInstParam(i), Tags))
										return false;
								}
								else if ((gi != null) && (gi.Variance == GenericVariance.Contravariant))
								{
									if (!CompareSubParam(right.GetGenInstParam(i), left.GetGenInstParam(i), Tags))
										return false;
								}
								else
									return false;
							}
						}
					}
					else
					{
						for (var i = 0; i < left.GenInstParamCount; i++)
						{
							if (!Compare(left.GetGenInstParam(i), right.GetGenInstParam(i), CouldBeConstraint, Tags, AllowReversedVariance))
								return false;
						}
					}
					return true;
				// Arrays need the same ArrayDim and equal element types. They also need the same
				// kind, because a MultiDimArray never equals an Array, and equal lower bounds,
				// where null bounds equal only null.
				case TypeKind.Array:
				case TypeKind.MultiDimArray:
					if (left.ArrayDim == right.ArrayDim && Compare(left.SubType, right.SubType, CouldBeConstraint, Tags, AllowReversedVariance))
					{
						if ((left.Kind == TypeKind.MultiDimArray) != (right.Kind == TypeKind.MultiDimArray))
							return false;
						return AreBoundsEqual(left.LowBounds, right.LowBounds);
					}
					return false;
				// Pointers and by-ref types are equal when their element types are equal.
				case TypeKind.Pointer:
				case TypeKind.ByRef:
					return Compare(left.SubType, right.SubType, CouldBeConstraint, Tags, AllowReversedVariance);
			}
		}

		// Reached when the kinds differ or the kind-specific test gave no answer. A method generic
		// parameter on either side still binds through Tags exactly as above, the right side being
		// tried first.
		if ((right.Kind == TypeKind.GenericParameter)
			&& (right.GenOwnerMethod != null)
			&& (Tags != null)
			&& !CouldBeConstraint)
		{
			int n = right.GenParameterNo;
			if ((Tags.Count == 0) || (Tags[n] == null))
			{
				if (Tags.Count > n)
					Tags[n] = left;
				return true;
			}
			return Compare(left, Tags[n], CouldBeConstraint, null, AllowReversedVariance);
		}

		if ((left.Kind == TypeKind.GenericParameter)
			&& (left.GenOwnerMethod != null)
			&& (Tags != null)
			&& !CouldBeConstraint)
		{
			int n = left.GenParameterNo;
			if ((Tags.Count == 0) || (Tags[n] == null))
			{
				if (Tags.Count > n)
					Tags[n] = right;
				return true;
			}
			return Compare(right, Tags[n], CouldBeConstraint, null, AllowReversedVariance);
		}
		return false;
	}

	/// <summary>Whether the instance's arguments are its definition's own parameters, in order.</summary>
	private static bool IsOwnInstance(TypeReference instance)
	{
		for (int i = 0; i < instance.GenInstParamCount; i++)
			if (instance.GetGenInstParam(i).Kind != TypeKind.GenericParameter || instance.GetGenInstParam(i).GenOwnerType != instance.GenInstType || instance.GetGenInstParam(i).GenParameterNo != i)
				return false;
		return true;
	}

	/// <summary>
	/// Value types take no part in variance, so either side being a value type rejects the pair.
	/// Reference pairs are left to TypeReference.RetrieveSupportedGenericInterfaceParams, which
	/// receives the same Tags list.
	/// </summary>
	private static bool CompareSubParam(TypeReference Id2, TypeReference Id1, IList<TypeReference> Tags)
	{
		if (Id2.IsValueType || Id1.IsValueType)
			return false;
		return TypeReference.RetrieveSupportedGenericInterfaceParams(Id2, Id1, Tags);
	}

	/// <summary>
	/// Walks ClassInQuestion and then each parent in turn, returning the first type whose generic
	/// definition is GenericType. At each level it searches the interfaces depth-first through
	/// recursion before moving up to the parent. A null GenericType gives null.
	/// </summary>
	public GenericInstance FindGenericInstance(TypeReference GenericType, TypeReference ClassInQuestion)
	{
		if (GenericType == null) return null;

		for (TypeReference retClass = ClassInQuestion; retClass != null; retClass = retClass.ParentType)
		{
			if (retClass.GenInstType == GenericType)
				return (GenericInstance)retClass;
			TypeReference[] ifaces = retClass.Interfaces;
			int ii = 0;
			while (ii < (ifaces == null ? 0 : ifaces.Length))
			{
				if (retClass.GenInstType == GenericType)
					return (GenericInstance)ifaces[ii];
				GenericInstance result = FindGenericInstance(GenericType, ifaces[ii]);
				if (result != null)
					return result;
				ii++;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first GenericInstance of GenericType met on the way from ClassInQuestion up its
	/// parents. At each level the interfaces are searched depth-first before the parent is tried,
	/// so an instance on an interface of a class wins over one on its parent.
	/// </summary>
	public GenericInstance FindInstanceOf(TypeReference ClassInQuestion, TypeReference GenericType)
	{
		if (GenericType == null) return null;
		while (ClassInQuestion != null)
		{
			if (ClassInQuestion.Kind == TypeKind.GenericInstance && ClassInQuestion.GenInstType == GenericType)
				return (GenericInstance)ClassInQuestion;

			TypeReference[] interfaces = ClassInQuestion.Interfaces;
			if (interfaces != null)
				for (int ii = 0; ii < interfaces.Length; ii++)
				{
					GenericInstance result = FindInstanceOf(interfaces[ii], GenericType);
					if (result != null)
						return result;
				}
			ClassInQuestion = ClassInQuestion.ParentType;
		}
		return null;
	}

	/// <summary>
	/// Finds the instance of the generic type that declares Member. A generic parameter is searched
	/// through its SubType first and then through its constraints from last to first. A composite
	/// type is searched part by part in order. Any other type is searched as in the overload above,
	/// with Member.DeclaringType as the target.
	/// </summary>
	public GenericInstance FindInstanceOf(TypeReference ClassInQuestion, MemberDefinition Member)
	{
		GenericInstance result;
		if (ClassInQuestion != null && ClassInQuestion.Kind == TypeKind.GenericParameter)
		{
			result = FindInstanceOf(ClassInQuestion.SubType, Member);
			if (result != null)
				return result;
			GenericParameterSymbol parameter = (GenericParameterSymbol)ClassInQuestion;
			for (int i = parameter.ConstraintCount - 1; i >= 0; i--)
			{
				result = FindInstanceOf(parameter.GetConstraint(i), Member);
				if (result != null)
					return result;
			}
			return null;
		}
		if (ClassInQuestion != null && ClassInQuestion.Kind == TypeKind.Composite)
		{
			CompositeType composite = (CompositeType)ClassInQuestion;
			for (int i = 0; i < composite.Count; i++)
			{
				result = FindInstanceOf(composite[i], Member);
				if (result != null)
					return result;
			}
			return null;
		}
		while (ClassInQuestion != null)
		{
			if (ClassInQuestion.Kind == TypeKind.GenericInstance && ClassInQuestion.GenInstType == Member.DeclaringType)
				return (GenericInstance)ClassInQuestion;

			TypeReference[] interfaces = ClassInQuestion.Interfaces;
			if (interfaces != null)
				for (int ii = 0; ii < interfaces.Length; ii++)
				{
					result = FindInstanceOf(interfaces[ii], Member);
					if (result != null)
						return result;
				}
			ClassInQuestion = ClassInQuestion.ParentType;
		}
		return null;
	}

	/// <summary>
	/// Resolves a type parameter through an instance. A parameter of selfTo's own definition is
	/// replaced directly by the argument at its position. Otherwise each generic interface, and
	/// then the parent, may map it to one of selfTo's own parameters, which is then resolved in
	/// turn. For example, with MyList&lt;U&gt; : IList&lt;U&gt;, resolving IList's T on
	/// MyList&lt;int&gt; gives U through the interface and then int through MyList&lt;int&gt;.
	/// </summary>
	public TypeReference InstantiateGenerics(GenericInstance selfTo, GenericParameterSymbol SiteValidator)
	{
		if (selfTo == null) return SiteValidator;

		if (SiteValidator.OwnerType == selfTo.GenericType)
			return selfTo.TypeArguments[SiteValidator.ParameterNo];

		TypeReference[] interfaces = selfTo.Interfaces;
		if (interfaces != null)
			for (int i = 0; i < interfaces.Length; i++)
			{
				if (interfaces[i].Kind == TypeKind.GenericInstance)
				{
					TypeReference ix = InstantiateGenerics((GenericInstance)interfaces[i], SiteValidator);
					// Returning the same object signals that this interface did not know the
					// parameter, so the search goes on with the next interface. Callers rely on
					// that reference identity to detect a change.
					if (ix != SiteValidator)
					{
						if (ix != null && ix.Kind == TypeKind.GenericParameter)
						{
							SiteValidator = (GenericParameterSymbol)ix;
							if (SiteValidator.OwnerType == selfTo.GenericType)
								return selfTo.TypeArguments[SiteValidator.ParameterNo];
						}
						return ix;
					}
				}
			}

		// The parent's answer is returned even when it left the parameter unchanged, so interfaces
		// are consulted before the parent and nothing is tried after it.
		if ((selfTo.ParentType != null) && (selfTo.ParentType.Kind == TypeKind.GenericInstance))
		{
			TypeReference parentType = InstantiateGenerics((GenericInstance)selfTo.ParentType, SiteValidator);
			if (parentType != null && parentType.Kind == TypeKind.GenericParameter)
			{
				SiteValidator = (GenericParameterSymbol)parentType;
				if (SiteValidator.OwnerType == selfTo.GenericType)
					return selfTo.TypeArguments[SiteValidator.ParameterNo];
			}
			return parentType;
		}

		return SiteValidator;
	}

	/// <summary>
	/// Resolves a method generic parameter by its position in a list of explicit or inferred
	/// arguments. It falls back to the parameter itself when the list is null or its slot has not
	/// been filled yet. ParameterNo must be inside the list.
	/// </summary>
	public static TypeReference InstantiateGenerics(IList<TypeReference> selfTo, GenericParameterSymbol SiteValidator)
	{
		if (selfTo == null) return SiteValidator;
		TypeReference delegateCreationObject = selfTo[SiteValidator.ParameterNo];
		if (delegateCreationObject != null) return delegateCreationObject;
		return SiteValidator;
	}

	/// <summary>
	/// Instantiates SiteValidator as it is seen from selfTo. A generic instance goes straight to
	/// the instance overload, and a composite returns the first part's answer that changes the
	/// type. A generic definition maps a parameter of its own, or a parameter of the class it is
	/// nested in, to its own parameter at that position. The result is then passed through the
	/// parent, the interfaces from last to first, and the parent again, each pass feeding the next.
	/// </summary>
	public TypeReference InstantiateGenerics(TypeReference selfTo, TypeReference SiteValidator)
	{
		if (selfTo == null) return InstantiateGenerics((GenericInstance)null, null, SiteValidator);
		TypeReference result = SiteValidator;

		if (selfTo.Kind == TypeKind.GenericInstance)
			return InstantiateGenerics((GenericInstance)selfTo, null, SiteValidator);

		if (selfTo.Kind == TypeKind.Composite)
		{
			CompositeType composite = (CompositeType)selfTo;
			int imax = composite.Count;
			for (int i = 0; i < imax; i++)
			{
				result = InstantiateGenerics(composite[i], SiteValidator);
				if (result != SiteValidator)
					return result;
			}
		}
		else if (selfTo.Kind == TypeKind.Regular && selfTo.GenericParameterCount != 0)
		{
			if (SiteValidator != null && SiteValidator.Kind == TypeKind.GenericParameter)
			{
				if (SiteValidator.GenOwnerType == selfTo)
					return selfTo.GetGenericParameter(SiteValidator.GenParameterNo);
				if (SiteValidator.GenOwnerType != null && SiteValidator.GenOwnerType == selfTo.NestedIn && selfTo is ClassSymbol)
					return selfTo.GetGenericParameter(SiteValidator.GenParameterNo);
			}
			else if (SiteValidator != null && SiteValidator.Kind == TypeKind.GenericInstance)
			{
				result = SubstituteInstance(selfTo, null, (GenericInstance)result);
			}
		}

		if ((selfTo.ParentType != null) && (selfTo.ParentType.Kind == TypeKind.GenericInstance))
			result = InstantiateGenerics((GenericInstance)selfTo.ParentType, null, result);

		TypeReference[] interfaces = selfTo.Interfaces;
		if (interfaces != null)
			for (int i = interfaces.Length - 1; i >= 0; i--)
			{
				if (interfaces[i].Kind == TypeKind.GenericInstance)
					result = InstantiateGenerics(interfaces[i] as GenericInstance, null, result);
			}

		result = InstantiateGenerics(selfTo.ParentType, null, result);
		if (result != SiteValidator)
			return result;

		return InstantiateGenerics((GenericInstance)null, null, result);
	}

	/// <summary>
	/// Like the overload above, but Parameters supplies the method's generic arguments. After the
	/// composite and definition cases, the first interface (from last to first) or parent that
	/// changes the type wins. If none changes it, the final call with no instance resolves method
	/// parameters from Parameters. For example, with Parameters [int], a T[] whose T is method
	/// parameter 0 becomes int[].
	/// </summary>
	public TypeReference InstantiateGenerics(TypeReference selfTo, IList<TypeReference> Parameters, TypeReference SiteValidator)
	{
		if (selfTo == null) return InstantiateGenerics((GenericInstance)null, Parameters, SiteValidator);
		TypeReference result = SiteValidator;

		if (selfTo.Kind == TypeKind.Composite)
		{
			CompositeType composite = (CompositeType)selfTo;
			int imax = composite.Count;
			for (int i = 0; i < imax; i++)
			{
				result = InstantiateGenerics(composite[i], Parameters, SiteValidator);
				if (result != SiteValidator)
					return result;
			}
		}

		if (selfTo.Kind == TypeKind.Regular && selfTo.GenericParameterCount != 0)
		{
			if (SiteValidator != null && SiteValidator.Kind == TypeKind.GenericParameter)
			{
				if (SiteValidator.GenOwnerType == selfTo)
					return selfTo.GetGenericParameter(SiteValidator.GenParameterNo);
			}
			else if (SiteValidator != null && SiteValidator.Kind == TypeKind.GenericInstance)
				SiteValidator = SubstituteInstance(selfTo, null, (GenericInstance)SiteValidator);
		}

		if (selfTo.Kind == TypeKind.GenericInstance)
			return InstantiateGenerics((GenericInstance)selfTo, Parameters, SiteValidator);

		TypeReference[] interfaces = selfTo.Interfaces;
		if (interfaces != null)
			for (int i = interfaces.Length - 1; i >= 0; i--)
			{
				if (interfaces[i].Kind == TypeKind.GenericInstance)
				{
					result = InstantiateGenerics(interfaces[i] as GenericInstance, Parameters, result);
					if (result != SiteValidator)
						return result;
				}
			}

		if (selfTo.ParentType is GenericInstance)
		{
			result = InstantiateGenerics((GenericInstance)selfTo.ParentType, Parameters, result);
			if (result != SiteValidator)
				return result;
		}

		return InstantiateGenerics((GenericInstance)null, Parameters, result);
	}

	/// <summary>
	/// Rebuilds a generic instance with each argument instantiated. The array is allocated only at
	/// the first changed argument, and the unchanged prefix is copied into it then. If nothing
	/// changed, the very same instance is returned, which lets callers detect change by reference.
	/// Changed sequences, nullables and futures keep their special wrapper types, and every other
	/// instance is interned through InstantiateInterface.
	/// </summary>
	public TypeReference SubstituteInstance(TypeReference selfTo, IList<TypeReference> Parameters, GenericInstance SiteValidator)
	{
		TypeReference[] instantiated = null;
		for (int i = 0; i < SiteValidator.TypeArguments.Count; i++)
		{
			TypeReference newGenInstParam = InstantiateGenerics(selfTo, Parameters, SiteValidator.TypeArguments[i]);
			if (instantiated != null)
				instantiated[i] = newGenInstParam;
			else if (newGenInstParam != SiteValidator.TypeArguments[i])
			{
				instantiated = new TypeReference[SiteValidator.TypeArguments.Count];
				for (int n = 0; n < i; n++)
					instantiated[n] = SiteValidator.TypeArguments[n];
				instantiated[i] = newGenInstParam;
			}
		}
		if (instantiated != null)
		{
			if (SiteValidator.IsSequence)
			{
				if (SiteValidator.IsParallelSequence) return new PointerTypeElement(this, ParallelEnumerableType, instantiated[0]);
				if (SiteValidator.IsQueryableSequence) return new SetTypeElement(this, QueryableEnumerableType, instantiated[0]);
				return new SequenceType(this, SequenceType, instantiated[0]);
			}
			if (SiteValidator.IsNullable) return new NullableType(this, NullableTypeMarker, instantiated[0]);
			if (SiteValidator.IsFuture) return new FutureType(this, FFuncGenDelegateTypeDef, instantiated[0]);
			return InstantiateInterface(SiteValidator.GenericType, instantiated);
		}
		return SiteValidator;
	}

	/// <summary>
	/// Returns the instance of GenericType for Params, reusing any recorded instantiation whose
	/// arguments all pass strict Compare and otherwise recording a new one. That keeps one shared
	/// object per distinct argument list. The sequence, parallel and queryable cases are built
	/// fresh on each call and are not recorded.
	/// </summary>
	public GenericInstance InstantiateInterface(TypeReference GenericType, IList<TypeReference> Params)
	{
		if (GenericType == null)
			return null;
		if ((GenericType == SequenceType) && (Params.Count == 1))
			return new SequenceType(this, GenericType, Params[0]);
		if ((GenericType == ParallelEnumerableType) && (Params.Count == 1))
			return new PointerTypeElement(this, ParallelEnumerableType, Params[0]);
		if ((GenericType == QueryableEnumerableType) && (Params.Count == 1))
			return new SetTypeElement(this, GenericType, Params[0]);
		GenericInstance gc;
		for (int i = 0; i < GenericType.Instantiations.Count; i++)
		{
			gc = GenericType.Instantiations[i];
			if (gc.TypeArguments.Count == Params.Count)
			{
				bool eq = true;
				for (int c = 0; c < Params.Count; c++)
				{
					if (!Compare(Params[c], gc.TypeArguments[c], false))
					{
						eq = false;
						break;
					}
				}
				if (eq) return gc;
			}
		}
		gc = new GenericInstance(null, this, GenericType);
		gc.TypeArguments.AddRange(Params);
		GenericType.Instantiations.Add(gc);
		return gc;
	}

	/// <summary>
	/// Substitutes generic parameters inside SiteValidator, using selfTo for type parameters and
	/// SpecificArgs for method parameters (those with no OwnerType). Arrays, pointers and by-ref
	/// types are rebuilt only when their element changes, so an unaffected type comes back as the
	/// same object. A null SiteValidator gives null.
	/// </summary>
	public TypeReference InstantiateGenerics(GenericInstance selfTo, IList<TypeReference> SpecificArgs, TypeReference SiteValidator)
	{
		if (SiteValidator == null) return null;
		TypeReference sub;
		switch (SiteValidator.Kind)
		{
			case TypeKind.GenericInstance:
				return SubstituteInstance(selfTo, SpecificArgs, (GenericInstance)SiteValidator);
			case TypeKind.Array:
				sub = InstantiateGenerics(selfTo, SpecificArgs, ((ArrayTypeBase)SiteValidator).ElementType);
				if (((ArrayTypeBase)SiteValidator).ElementType != sub)
					return sub.GetAsSimpleArray();
				return SiteValidator;
			case TypeKind.Pointer:
				sub = InstantiateGenerics(selfTo, SpecificArgs, ((UnmanagedPointer)SiteValidator).SubType);
				if (((UnmanagedPointer)SiteValidator).SubType != sub)
					return sub.GetAsUnmanagedPointer();
				return SiteValidator;
			case TypeKind.ByRef:
				sub = InstantiateGenerics(selfTo, SpecificArgs, ((ManagedPointer)SiteValidator).SubType);
				if (((ManagedPointer)SiteValidator).SubType != sub)
					return sub.GetAsByRef();
				return SiteValidator;
			case TypeKind.GenericParameter:
				if (((GenericParameterSymbol)SiteValidator).OwnerType != null)
					return InstantiateGenerics(selfTo, (GenericParameterSymbol)SiteValidator);
				return InstantiateGenerics(SpecificArgs, (GenericParameterSymbol)SiteValidator);
			default:
				return SiteValidator;
		}
	}

	/// <summary>
	/// Adds the type under its unique name. A type with no name gets a key made of a fixed prefix
	/// and the next counter value, so unnamed types never collide with each other. A duplicate
	/// named key throws from Dictionary.Add.
	/// </summary>
	protected internal void RegisterType(TypeReference type)
	{
		string key = type.UniqueName;
		if (key == null || key == "")
		{
			typeIdCounter++;
			key = "@7B0C3E647CC14d7EA490DC628DB8D9FE@" + typeIdCounter.ToString(CultureInfo.InvariantCulture);
		}
		typesByName.Add(key, type);
	}

	/// <summary>
	/// Conservative test used in place of equality. Links are unwrapped one level, and either
	/// operand being null, even both, counts as different. Instances compare by definition,
	/// argument count and each argument. Nullables compare by their underlying type. Arrays need
	/// matching kinds, and multi-dimensional ones also need equal rank and equal non-null lower
	/// bounds. Anything else falls back to Compare with GenericArgs as Tags, so unbound method
	/// parameters can still bind and count as not different.
	/// </summary>
	public static bool AreDefinitelyDifferent(TypeReference left, TypeReference right, IList<TypeReference> GenericArgs)
	{
		left = UnwrapLink(left);
		right = UnwrapLink(right);
		if (left == null || right == null) return true;
		if (left.Kind == TypeKind.GenericInstance && right.Kind == TypeKind.GenericInstance)
		{
			if (AreDefinitelyDifferent(left.GenInstType, right.GenInstType, GenericArgs)) return true;
			if (left.GenInstParamCount != right.GenInstParamCount) return true;
			for (int i = right.GenInstParamCount - 1; i >= 0; i--)
			{
				if (AreDefinitelyDifferent(left.GetGenInstParam(i), right.GetGenInstParam(i), GenericArgs))
					return true;
			}
			return false;
		}
		if (left.IsNullable && right.IsNullable)
			return AreDefinitelyDifferent(left.GetGenInstParam(0), right.GetGenInstParam(0), GenericArgs);
		if (left.IsArray && right.IsArray)
		{
			if (left.Kind == TypeKind.Array)
			{
				if (right.Kind != TypeKind.Array) return true;
			}
			else if (left.Kind == TypeKind.MultiDimArray)
			{
				if (right.Kind != TypeKind.MultiDimArray) return true;
				if (left.ArrayDim != right.ArrayDim) return true;
				int[] leftBounds = left.LowBounds;
				int[] rightBounds = right.LowBounds;
				if (leftBounds == null || rightBounds == null) return true;
				if (leftBounds.Length != rightBounds.Length) return true;
				for (int i = leftBounds.Length - 1; i >= 0; i--)
				{
					if (leftBounds[i] != rightBounds[i]) return true;
				}
			}
			return AreDefinitelyDifferent(left.SubType, right.SubType, GenericArgs);
		}
		return !Compare(left, right, false, GenericArgs, false);
	}

	/// <summary>
	/// Registers an alias whose display name is the alias name itself.
	/// </summary>
	protected internal TypeReference RegisterTypeAlias(string name, string targetName)
	{
		return RegisterTypeAlias(name, name, targetName);
	}

	/// <summary>
	/// The target is resolved through one level of links before the new link is made, so an alias
	/// of a non-opaque alias points to the underlying type. An unknown targetName throws
	/// MetadataException before anything is registered.
	/// </summary>
	protected internal TypeReference RegisterTypeAlias(string name, string displayName, string targetName)
	{
		TypeReference target = UnwrapLink(FindTypeByName(targetName));
		if (target == null)
			throw new MetadataException("Invalid Type");
		TypeLinkDefinition link = new TypeLinkDefinition(target.SourceElement, this);
		link.SetNames(displayName, name);
		link.LinkTypeNo = target;
		RegisterType(link);
		return link;
	}

	/// <summary>
	/// Decides whether an array-style argument list can initialize TargetType. A set constructor
	/// can only target a set type, not an array or a sequence. For a set type every element, and
	/// both ends of every range, must pass IsValidSetElement within a bound of IsSet times 64. With
	/// IsSet 4 the bound is 256, so the constant 255 passes and 256 fails.
	/// </summary>
	protected internal bool CanPassArguments(DisplayContext ContextReference, ArrayExpression Arguments, TypeReference TargetType, IList<TypeReference> GenericArgs)
	{
		if (Arguments.IsSetConstructor)
		{
			if (TargetType == FTArrayTypeDef || TargetType.IsArray || TargetType.Kind == TypeKind.GenericInstance && TargetType.GenInstType == SequenceType)
				return false;
			if (TargetType.IsSet <= 0)
				return false;
		}
		if (TargetType.IsSet > 0)
		{
			ulong limit = (ulong)TargetType.IsSet;
			limit *= 64ul;
			for (int i = 0; i < Arguments.Count; i++)
			{
				ExpressionNode element = Arguments[i];
				if (element.ValueKind == ValueKind.Range)
				{
					BinaryExpression range = (BinaryExpression)element;
					if (!IsValidSetElement(ContextReference, range.Left, limit, TargetType.SetType) || !IsValidSetElement(ContextReference, range.Right, limit, TargetType.SetType))
						return false;
				}
				else if (!IsValidSetElement(ContextReference, element, limit, TargetType.SetType))
					return false;
			}
			return true;
		}
		// FTArrayTypeDef accepts any list. A sequence target is checked as an array of its element
		// type. A non-array target passes if it accepts the list's own type, an object array, or
		// FTArrayTypeDef.
		if (TargetType == FTArrayTypeDef)
			return true;
		if (TargetType.Kind == TypeKind.GenericInstance && TargetType.GenInstType == SequenceType)
			TargetType = TargetType.GetGenInstParam(0).GetAsSimpleArray();
		if (!TargetType.IsArray)
		{
			if (Arguments.Type != null && IsCompatibleWith(TargetType, Arguments.Type, GenericArgs))
				return true;
			if (IsCompatibleWith(TargetType, FObjectTypeDef.GetAsSimpleArray(), GenericArgs))
				return true;
			return IsCompatibleWith(TargetType, FTArrayTypeDef, GenericArgs);
		}
		// Each element must exist and fit the array's element type; a nil element is refused only
		// when that element type is a value type.
		for (int i = 0; i < Arguments.Count; i++)
		{
			if (Arguments[i] == null)
				return false;
			if (Arguments[i].ValueKind == ValueKind.Nil)
			{
				if (TargetType.SubType.IsValueType)
					return false;
			}
			else if (!IsCompatibleWith(TargetType.SubType, GetArgumentType(ContextReference, Arguments[i]), GenericArgs))
				return false;
		}
		// An untyped list takes the target's type, so later passes such as Step 2 of FindBestMatch
		// see a typed array. TargetType may already have been replaced by the sequence's element
		// array here.
		if (Arguments.Type == null)
			Arguments.Type = TargetType;
		return true;
	}

	/// <summary>
	/// A non-constant element passes when its type equals the set's element type or both are
	/// integer kinds, because its value cannot be range-checked. A constant passes either when its
	/// declared type equals the element type, with no range check, or when both are integer kinds
	/// and its value lies in [0, Limit).
	/// </summary>
	private bool IsValidSetElement(DisplayContext ContextReference, ExpressionNode Element, ulong Limit, TypeReference ElementType)
	{
		if (Element.ValueKind != ValueKind.Constant)
		{
			TypeReference elementType = GetArgumentType(ContextReference, Element);
			if (elementType == null)
				return false;
			if (Compare(elementType, ElementType, false))
				return true;
			if (Helpers.IsIntegerKind(elementType.TypeCode) && Helpers.IsIntegerKind(ElementType.TypeCode))
				return true;
			return false;
		}
		ConstantInitializer constant = (ConstantInitializer)Element;
		if (ElementType != null && Compare(constant.Value.DeclaredType, ElementType, false))
			return true;
		if (!Helpers.IsIntegerKind(constant.Value.Kind) || ElementType != null && !Helpers.IsIntegerKind(ElementType.TypeCode))
			return false;
		if (constant.Value.AsInt64 < 0L || constant.Value.AsInt64 >= (long)Limit)
			return false;
		return true;
	}

	/// <summary>
	/// Follows one non-opaque link to its target. Opaque links, links with no target and all other
	/// types come back unchanged.
	/// </summary>
	public static TypeReference UnwrapLink(TypeReference Type)
	{
		if (Type == null) return null;
		if (Type.Kind == TypeKind.TypeLink)
		{
			TypeLinkDefinition link = Type as TypeLinkDefinition;
			if (!link.IsOpaque)
			{
				if (link.LinkTypeNo == null)
					return Type;
				return link.LinkTypeNo;
			}
		}
		return Type;
	}

	/// <summary>
	/// Prices passing ArgType to ParamType; lower is better. Missing types cost 65535, and types
	/// that are not definitely different cost 0. Integer pairs cost the size-class distance when
	/// widening. When narrowing the cost is that distance plus 4, and a mismatch under
	/// Helpers.IsIntegerKindCode adds another 4. For example, a distance of 2 costs 2, while -2
	/// costs 6 and then 10 with the mismatch. Other fallbacks cost 10 for a float parameter, or 5
	/// plus the inheritance distance.
	/// </summary>
	public int GetConversionCost(TypeReference ParamType, TypeReference ArgType, IList<TypeReference> GenericArgs)
	{
		int cost = 0;
		if (ParamType == null || ArgType == null)
			return 65535;
		if (!AreDefinitelyDifferent(ParamType, ArgType, GenericArgs))
			return 0;
		// Array to array costs 1 plus a recursive cost between the element types.
		if (ArgType.IsArray && ParamType.IsArray)
			return cost + 1 + GetConversionCost(ArgType.SubType, ParamType.SubType, GenericArgs);
		// This penalty for passing an array where a non-array is expected is added to every later
		// branch except the code 2 to code 13 case, which returns a flat 2.
		if (ArgType.IsArray && !ParamType.IsArray)
			cost += 10;
		if (ArgType.TypeCode == 2 && ParamType.TypeCode == 13)
			return 2;
		if (Helpers.IsIntegerKind(ParamType.TypeCode) && Helpers.IsIntegerKind(ArgType.TypeCode))
		{
			int distance = Helpers.GetSizeClass(ParamType.TypeCode) - Helpers.GetSizeClass(ArgType.TypeCode);
			if (distance < 0)
				distance = -distance + 4;
			if (Helpers.IsIntegerKindCode(ParamType.TypeCode) != Helpers.IsIntegerKindCode(ArgType.TypeCode))
				distance += 4;
			return cost + distance;
		}
		if (Helpers.IsFloatKind(ParamType.TypeCode) && Helpers.IsNumericCode(ArgType.TypeCode))
			return cost + 10;
		// Code 15 is intPtrType in GetPrimitiveType's table; passing it to a code 14 parameter
		// costs 2 on top of any array penalty.
		if (ParamType.TypeCode == 14 && ArgType.TypeCode == 15)
			return cost + 2;
		cost = cost + 5 + TypeReference.GetInheritanceDistance(this, ArgType, ParamType, GenericArgs);
		return cost;
	}

	public static string GetTypeName(TypeReference Type)
	{
		return Helpers.GetDisplayTypeName(Type);
	}

	/// <summary>
	/// Builds the label an error message shows for an expression. Anonymous methods, untyped inline
	/// arrays, type names, nils and statements have no useful type, so they get fixed labels from
	/// the resources. Everything else shows the display name of its computed type.
	/// </summary>
	public string GetTypeName(DisplayContext ContextReference, ExpressionNode Expression)
	{
		if (Expression != null)
		{
			if (Expression.ValueKind == ValueKind.AnonymousMethod)
				return BranoMex.Prirara.Compiler.Properties.Resources.COAnonymousMethodBlock;
			if (Expression.ValueKind == ValueKind.InlineArray && ((ArrayExpression)Expression).Type == null)
				return BranoMex.Prirara.Compiler.Properties.Resources.COUntypedInlineArray;
			if (Expression.ValueKind == ValueKind.TypeName)
				return BranoMex.Prirara.Compiler.Properties.Resources.COType;
			if (Expression.ValueKind == ValueKind.Nil)
				return BranoMex.Prirara.Compiler.Properties.Resources.CONil;
			if (Expression.ValueKind == ValueKind.Statement)
				return BranoMex.Prirara.Compiler.Properties.Resources.COStatement;
			return Helpers.GetDisplayTypeName(GetArgumentType(ContextReference, Expression));
		}
		return Helpers.GetDisplayTypeName(GetArgumentType(ContextReference, Expression));
	}

	/// <summary>
	/// Computes an expression's static type from its node kind, mostly by reading a type the node
	/// already carries and unwrapping parentheses, statements and out arguments recursively. A null
	/// expression gives null. The result depends on ContextReference for self, argument, result and
	/// local references.
	/// </summary>
	public TypeReference GetArgumentType(DisplayContext ContextReference, ExpressionNode Expression)
	{
		if (Expression == null) return null;
		TypeReference result;
		switch (Expression.ValueKind)
		{
			case ValueKind.Parenthesized:
				return GetArgumentType(ContextReference, ((ParenthesizedNode)Expression).Inner);
			case ValueKind.TypeOf:
				return ((TypeOfExpression)Expression).Type;
			case ValueKind.Cast: // length(x): its getter's result
				return ((Prirara.Compiler.CastExpression)Expression).TargetType == null ? null : ((Prirara.Compiler.CastExpression)Expression).TargetType.Result.Type;
			case ValueKind.CollectionLiteral:
				return ((CompositeValue)Expression).Type;
			case ValueKind.Assignment:
				return ((AssignmentTarget)Expression).ResolvedType;
			case ValueKind.Nil:
				return ((LiteralNode)Expression).LiteralType;
			case ValueKind.AnonymousField:
				return GetArgumentType(ContextReference, ((AnonymousFieldValue)Expression).Field.Value);
			// A negative parameter index refers to the owner's result rather than to a parameter.
			case ValueKind.ParameterReference:
				ConstantNode reference = Expression as ConstantNode;
				if (reference.ParameterIndex < 0)
					return reference.Owner.MemberList.ResultType;
				return reference.Owner.MemberList[reference.ParameterIndex].Type;
			case ValueKind.AnonymousMethod:
				return ((TypeSymbol)Expression).DeclaringSymbol;
			case ValueKind.Statement:
				return GetArgumentType(ContextReference, ((BlockNode)Expression).ResultExpression);
			case ValueKind.CharLiteral:
				return fBooleanTypeDef;
			case ValueKind.AssignOperator:
				return ((AssignOpNode)Expression).Type;
			case ValueKind.IntegerLiteral:
				return fInt32TypeDef;
			// A method address with a bound target has no type here. Otherwise the type comes from
			// typesByName under "SYSTEM.INTPTR", so it is null unless a type was registered under
			// that exact key.
			case ValueKind.MethodAddress:
				if ((Expression as MethodCallNode).Target != null)
					return null;
				return FindTypeByName("SYSTEM.INTPTR");
			// The pointer type is cached on the node after the first computation, so later calls
			// return it without recomputing the operand's type.
			case ValueKind.AddressOf:
				if (((ConstNode)Expression).Type != null)
					return ((ConstNode)Expression).Type;
				result = GetArgumentType(ContextReference, ((ConstNode)Expression).Operand);
				if (result == null)
					return null;
				result = result.GetAsUnmanagedPointer();
				((ConstNode)Expression).Type = result;
				return result;
			// Only an unmanaged pointer can be dereferenced; any other operand type gives null.
			case ValueKind.Dereference:
				result = GetArgumentType(ContextReference, ((AddressOfExpression)Expression).Operand);
				if (result == null)
					return null;
				if (result.IsUnmanagedPtr)
					return result.SubType;
				return null;
			case ValueKind.Wrapped:
				return (Expression as ExpressionWrapper).Target.Type;
			// There is no self type without a context or inside a static context.
			case ValueKind.Self:
				if (ContextReference == null || ContextReference.IsStatic)
					return null;
				return ContextReference.SelfType;
			case ValueKind.InlineArray:
				return ((ArrayExpression)Expression).Type;
			// Indexing with as many indices as the array's rank yields the element type; any other
			// count yields fTArrayTypeDef. An int[,] indexed once therefore gives fTArrayTypeDef.
			// Indexing a non-array gives null.
			case ValueKind.ArrayIndex:
				result = GetArgumentType(ContextReference, (Expression as ArgumentsNode).ArrayOperand);
				if (result != null && result.IsArray)
				{
					if ((Expression as ArgumentsNode).Count == result.ArrayDim)
						return result.SubType;
					return fTArrayTypeDef;
				}
				return null;
			case ValueKind.Conditional:
				return ((ConditionalExpression)Expression).Type;
			// The field's declared type is instantiated against the accessed type, so a field
			// declared as T in Box<T> reads as int on a Box<int>.
			case ValueKind.FieldAccess:
				return InstantiateGenerics(((FieldAccessExpression)Expression).Type, (Expression as FieldAccessExpression).Field.FieldType);
			// When the member access is the value of an assignment with a declared type, that
			// declared type wins over the member's own type.
			case ValueKind.MemberAccess:
				ExpressionRef memberRef = Expression as ExpressionRef;
				if (memberRef.Parent != null && memberRef.Parent.ValueKind == ValueKind.Assignment && ((AssignmentTarget)memberRef.Parent).DeclaredType != null)
					return ((AssignmentTarget)memberRef.Parent).DeclaredType;
				return InstantiateGenerics(GetArgumentType(ContextReference, ((ParamRefNode)Expression).Instance), (Expression as ParamRefNode).Member.FieldType);
			case ValueKind.Unary:
				return (Expression as UnaryNode).Type;
			case ValueKind.TypeCheck:
			case ValueKind.Parameter: // typeOf(T) (Prirara.Compiler.ParameterExpression)
				return fTypeTypeDef;
			case ValueKind.ChainedComparison: // a <= b < c (BuildRangeExpression: each comparison a Boolean)
			case ValueKind.In: // x in [a, b] (Prirara.Compiler.MemberAccessExpression)
				return fBooleanTypeDef;
			case ValueKind.Binary:
				return (Expression as BinaryNode).Type;
			// A constant with a null value has no type, and a constant of value kind 201 is typed
			// as fTypeTypeDef.
			case ValueKind.Constant:
				if ((Expression as ConstantInitializer).Value == null)
					return null;
				if ((Expression as ConstantInitializer).Value.Kind == 201)
					return fTypeTypeDef;
				return (Expression as ConstantInitializer).Value.DeclaredType;
			case ValueKind.Call:
				ExpressionRef callRef = Expression as ExpressionRef;
				if (callRef.Parent != null && callRef.Parent.ValueKind == ValueKind.Assignment && ((AssignmentTarget)callRef.Parent).DeclaredType != null)
					return ((AssignmentTarget)callRef.Parent).DeclaredType;
				return (Expression as CallNode).ResolvedType;
			// Argument, result and local references ask ContextReference directly and need it to
			// be non-null.
			case ValueKind.Argument:
				return ContextReference.GetParameterType((Expression as ArgumentLoad).Index);
			case ValueKind.Result:
				return ContextReference.GetResultType();
			case ValueKind.Local:
				return ContextReference.GetLocalType(((ConstantHandle)Expression).LocalIndex);
			case ValueKind.OutArgument:
				return GetArgumentType(ContextReference, (Expression as ByRefArgument).Inner);
			case ValueKind.NullableValue:
				return ((NullableExpr)Expression).Type;
			case ValueKind.NewArray:
				return ((ArrayAccessNode)Expression).Type;
			case ValueKind.CharCode:
				return fBooleanTypeDef;
			case ValueKind.Ordinal:
				return fInt32TypeDef;
			case ValueKind.FuncValue:
			case ValueKind.MethodOf: // methodof (Prirara.Compiler.CallExpression)
				return fMethodInfoTypeDef;
			case ValueKind.PointerValue:
			case ValueKind.FieldOf: // fieldof (Prirara.Compiler.AssignmentExpression)
				return fFieldInfoTypeDef;
			case ValueKind.ConvertibleValue:
			case ValueKind.Index: // constructorof (Prirara.Compiler.IndexExpression)
				return fConstructorInfoTypeDef;
			// Kinds not listed fall to the virtual hook.
			default:
				return GetExtendedTypeNo(ContextReference, Expression);
		}
	}

	/// <summary>
	/// Base hook: any node kind that GetArgumentType does not handle has no type unless a subclass
	/// overrides this.
	/// </summary>
	protected virtual TypeReference GetExtendedTypeNo(DisplayContext ContextReference, ExpressionNode Expression)
	{
		return null;
	}

	/// <summary>
	/// Counts the parameters of the type's first instance method named INVOKE. A null type, or a
	/// type without such a method, gives -1.
	/// </summary>
	public static int GetDelegateArity(TypeReference type)
	{
		if (type == null) return -1;
		MethodList found = new MethodList();
		type.GetMethods(TypeFindMethodsMask.Instances, "INVOKE", found);
		if (found.Count == 0)
			return -1;
		return found.GetItem(0).ParameterCount;
	}

	public static bool HaveSameArrayDim(TypeReference left, TypeReference right)
	{
		if (left is ArrayTypeBase && right is ArrayTypeBase)
			return true;
		return left.ArrayDim == right.ArrayDim;
	}

	/// <summary>
	/// Widening is on by default, so implicit conversion operators are also tried.
	/// </summary>
	public bool IsCompatibleWith(TypeReference ParamType, TypeReference IsCompatibleWith2)
	{
		return IsCompatibleWith(ParamType, IsCompatibleWith2, null, true);
	}

	public bool IsCompatibleWith(TypeReference ParamType, TypeReference IsCompatibleWith2, IList<TypeReference> Tags)
	{
		return IsCompatibleWith(ParamType, IsCompatibleWith2, Tags, true);
	}

	/// <summary>
	/// Tests whether a value of the second type can be passed where ParamType is expected. Dynamic
	/// becomes FObjectTypeDef, and integer subranges become their base types. Code-based rules for
	/// numbers, characters and strings come next, then array, pointer and generic-parameter rules.
	/// After those comes TypeReference.IsCompatibleWith, and conversion operators are tried last.
	/// </summary>
	public bool IsCompatibleWith(TypeReference ParamType, TypeReference IsCompatibleWith2, IList<TypeReference> Tags, bool AllowWidening)
	{
		if (ParamType == null || IsCompatibleWith2 == null)
			return false;
		if (IsCompatibleWith2.IsDynamic)
			IsCompatibleWith2 = IsCompatibleWith2.Resolver.FObjectTypeDef;
		if (ParamType.IsDynamic)
			ParamType = ParamType.Resolver.FObjectTypeDef;
		if (ParamType.IsIntegerRange)
			ParamType = ((IntegerSubrangeType)ParamType).SubType;
		if (IsCompatibleWith2.IsIntegerRange)
			IsCompatibleWith2 = ((IntegerSubrangeType)IsCompatibleWith2).SubType;
		int leftCode = ParamType.TypeCode;
		int rightCode = IsCompatibleWith2.TypeCode;
		// Codes 3 to 10, 15 and 16 (the integer fields in GetPrimitiveType's table) all accept one
		// another whatever their width or sign. Narrowing therefore passes here and is only ranked
		// later by GetConversionCost and CompareArgumentFit.
		if (leftCode >= 3 && leftCode <= 10 || leftCode == 15 || leftCode == 16)
		{
			if (rightCode >= 3 && rightCode <= 10 || rightCode == 15 || rightCode == 16)
				return true;
		}
		// Codes 11 and 12 (fSingleTypeDef and doubleType in the table) accept every integer code
		// and each other.
		if (leftCode == 12 || leftCode == 11)
		{
			if (rightCode >= 3 && rightCode <= 10 || rightCode == 15 || rightCode == 16 || rightCode == 11 || rightCode == 12)
				return true;
		}
		// Code 2 (fCharTypeDef) accepts only code 2, while code 13 (fStringTypeDef) accepts codes
		// 13 and 2.
		if (leftCode == 2 && rightCode == 2 || leftCode == 13 && (rightCode == 13 || rightCode == 2))
			return true;
		// An array can be passed to an instance of FIListOfTypeDef or SequenceType when its
		// element type fits the instance's single argument.
		if (IsCompatibleWith2.Kind == TypeKind.Array && ParamType.Kind == TypeKind.GenericInstance)
		{
			if (Compare(ParamType.GenInstType, FIListOfTypeDef, false) || Compare(ParamType.GenInstType, SequenceType, false))
			{
				if (ParamType.GetGenInstParam(0).IsCompatibleWith(IsCompatibleWith2.SubType, Tags))
					return true;
			}
		}
		// Array to array requires the same dimension, element types related under
		// IsCompatibleReference, and neither array type being a value type.
		if (ParamType.IsArray && IsCompatibleWith2.IsArray && HaveSameArrayDim(ParamType, IsCompatibleWith2)
			&& IsCompatibleReference(ParamType.SubType, IsCompatibleWith2.SubType, Tags)
			&& !ParamType.IsValueType && !IsCompatibleWith2.IsValueType)
			return true;
		if (ParamType.IsUnmanagedPtr && IsCompatibleWith2.IsUnmanagedPtr && IsCompatibleWith(ParamType.SubType, IsCompatibleWith2.SubType, Tags))
			return true;
		// FTArrayTypeDef accepts any array type that is not a value type.
		if (ParamType == fTArrayTypeDef && IsCompatibleWith2.IsArray && !IsCompatibleWith2.IsValueType)
			return true;
		// One generic parameter is accepted for another when they compare equal or the source is
		// constrained through a chain of parameters to the target.
		if (ParamType.Kind == TypeKind.GenericParameter && IsCompatibleWith2.Kind == TypeKind.GenericParameter && IsConstrainedTo(ParamType, IsCompatibleWith2))
			return true;
		if (ParamType.IsCompatibleWith(IsCompatibleWith2, Tags))
			return true;
		if (AllowWidening)
		{
			// Implicit conversion operators are tried last, and only when widening is allowed.
			// Code 2 also tries a conversion to FStringTypeDef.
			if (HasImplicitConversion(ParamType, IsCompatibleWith2) || rightCode == 2 && HasImplicitConversion(ParamType, FStringTypeDef))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Walks the chain of generic parameters reachable through constrained.SubType. With U
	/// constrained to T, IsConstrainedTo(T, U) reaches T on the first step and succeeds.
	/// </summary>
	private bool IsConstrainedTo(TypeReference type, TypeReference constrained)
	{
		if (Compare(type, constrained, false, null, false))
			return true;
		for (GenericParameterSymbol parameter = constrained.SubType as GenericParameterSymbol; parameter != null; parameter = parameter.SubType as GenericParameterSymbol)
		{
			if (Compare(parameter, type, false, null, false))
				return true;
		}
		return false;
	}

	public bool HasImplicitConversion(TypeReference left, TypeReference right)
	{
		// Whether right converts implicitly to left (callers pass the target first): an operator of
		// left that takes right, or one of right that gives left. Its source or target type is
		// instantiated against its declaring instance before comparing.
		ConversionOperator[] operators = left.GetImplicitConversions();
		// Operators are scanned from last to first, and the first one whose instantiated type
		// matches ends the search.
		for (int i = operators.Length - 1; i >= 0; i--)
		{
			if (Compare(InstantiateGenerics(left, operators[i].SourceType), right, false))
				return true;
		}
		operators = right.GetImplicitConversions();
		for (int i = operators.Length - 1; i >= 0; i--)
		{
			if (Compare(InstantiateGenerics(right, operators[i].TargetType), left, false))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Looser than HasImplicitConversion: explicit operators can take part, and types are related
	/// through IsCompatibleWith rather than exact Compare. A conversion declared on left qualifies
	/// when right is compatible with its instantiated target. One declared on right qualifies when
	/// left is compatible with its instantiated source. Null types never convert.
	/// </summary>
	public bool HasCompatibleConversion(TypeReference left, TypeReference right, bool explicitAllowed)
	{
		if (left == null || right == null)
			return false;
		ConversionOperator[] operators = left.GetConversions(explicitAllowed);
		for (int i = operators.Length - 1; i >= 0; i--)
		{
			if (IsCompatibleWith(InstantiateGenerics(left, operators[i].TargetType), right, null))
				return true;
		}
		operators = right.GetConversions(explicitAllowed);
		for (int i = operators.Length - 1; i >= 0; i--)
		{
			if (IsCompatibleWith(InstantiateGenerics(right, operators[i].SourceType), left, null))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Relates array element types. A generic parameter with a reference constraint counts as a
	/// reference type. If either side is a value type the two must be identical, compared right
	/// against left with variance and Tags. An unconstrained generic parameter on either side is
	/// accepted, and any other reference pair uses IsCompatibleWith.
	/// </summary>
	public bool IsCompatibleReference(TypeReference left, TypeReference right, IList<TypeReference> Tags)
	{
		if (left == null || right == null)
			return false;
		bool leftIsValue = left.IsValueType;
		bool rightIsValue = right.IsValueType;
		if (left.Kind == TypeKind.GenericParameter && left.HasIsReferenceConstraint)
			leftIsValue = false;
		if (right.Kind == TypeKind.GenericParameter && right.HasIsReferenceConstraint)
			rightIsValue = false;
		if (leftIsValue || rightIsValue)
			return Compare(right, left, false, Tags, true);
		if (left.Kind == TypeKind.GenericParameter)
			return true;
		if (right.Kind == TypeKind.GenericParameter)
			return true;
		return IsCompatibleWith(left, right, Tags);
	}

	public bool IsBooleanOrInteger(TypeReference type)
	{
		return type == fBooleanTypeDef || Helpers.IsIntegerKind(type.TypeCode);
	}

	/// <summary>
	/// Maps a type code to its built-in type field. Codes 1 to 16 other than 14 are mapped; any
	/// other code gives null, and so does a field that was never set.
	/// </summary>
	public TypeReference GetPrimitiveType(byte code)
	{
		switch (code)
		{
			case 4: return fByteTypeDef;
			case 3: return fSByteTypeDef;
			case 6: return uInt16Type;
			case 5: return fInt16TypeDef;
			case 8: return uInt32Type;
			case 7: return fInt32TypeDef;
			case 10: return fUInt64TypeDef;
			case 9: return fInt64TypeDef;
			case 11: return fSingleTypeDef;
			case 12: return doubleType;
			case 13: return fStringTypeDef;
			case 2: return fCharTypeDef;
			case 1: return fBooleanTypeDef;
			case 15: return intPtrType;
			case 16: return uIntPtrType;
			default: return null;
		}
	}

	/// <summary>
	/// Exact, case-sensitive lookup in typesByName; callers pass normalized upper-case names such
	/// as "SYSTEM.INTPTR".
	/// </summary>
	public TypeReference FindTypeByName(string alias)
	{
		if (typesByName == null) return null;
		TypeReference RetVal;
		if (typesByName.TryGetValue(alias, out RetVal))
			return RetVal;
		return null;
	}

	/// <summary>
	/// Unlike GetDelegateArity, this needs exactly one instance INVOKE method; none or several
	/// gives null.
	/// </summary>
	public static MethodSymbol GetInvokeMethod(TypeReference ResolvedType)
	{
		MethodList Found = new MethodList();
		ResolvedType.GetMethods(TypeFindMethodsMask.Instances, "INVOKE", Found);
		if (Found.Count != 1)
			return null;
		return Found.GetItem(0);
	}

	/// <summary>
	/// Narrows Procs in place to the best overload for matchedArgs, or empties it. On success it
	/// sets matchedArgs.ParameterIndices, which maps each argument to a parameter index. When no
	/// generic arguments were given explicitly, it also sets matchedArgs.GenericArguments to those
	/// inferred for the winner. Errors go through FindBestMatchError and ShowBestMatchingHint only
	/// when ErrorSink is non-null. aName is used only in messages.
	/// </summary>
	protected internal virtual void FindBestMatch(SourceLocation ErrorSink, string aName, ResolutionContext Context, TypeReference OwnerType, MethodList Procs, ArgumentList matchedArgs)
	{
		if (Procs.Count == 0) return;
		MethodSymbol found;
		bool matched;
		int D, ii, i, io;
		// FoundTag holds each candidate's argument-to-parameter map, and a null entry marks a
		// rejected candidate. Lastfound holds the index of a params parameter that absorbed
		// several arguments, or -1. Tag is a scratch map that passes to the first accepted
		// candidate, after which a fresh one is allocated.
		int[][] FoundTag = new int[Procs.Count][];
		int[] Tag = new int[matchedArgs.Count];
		int[] Lastfound = new int[Procs.Count];
		List<TypeReference>[] genericArgsFound = null;

		if (aName == null)
		{
			// Constructors are reported under ".ctor", which the error branches test to choose the
			// constructor messages.
			if (Procs.GetItem(0).MethodKind == MethodKind2.Constructor)
				aName = ".ctor";
			else
				aName = Procs.GetItem(0).BaseName;
		}

		bool hasArityMatch = false;
		bool explicitGenerics = matchedArgs.GenericArguments != null;
		// Only inferred generics need per-candidate storage, because each candidate binds its own
		// list through Tags.
		if (!explicitGenerics)
			genericArgsFound = new List<TypeReference>[Procs.Count];

		// STEP 1 - determine possible candidates
		for (ii = Procs.Count - 1; ii >= 0; ii--)
		{
			FoundTag[ii] = null;
			Lastfound[ii] = -1;
			found = Procs.GetItem(ii);
			int fc = found.ParameterCount;
			bool nrfound;
			// Without a trailing params parameter, the argument count must fall between the
			// required count and the total. With 3 parameters of which 1 has a default, 2 or 3
			// arguments pass. A params method skips this filter.
			if (fc == 0 || !found.GetParameter(fc - 1).IsParams)
			{
				if (matchedArgs.Count < fc - found.DefaultParameterCount || matchedArgs.Count > fc) continue;
				nrfound = false;
			}
			else
				nrfound = true;

			// With explicit generic arguments, the candidate's generic parameter count must match
			// them; hasArityMatch records that at least one candidate passed both count filters.
			if (matchedArgs.GenericArguments == null || !explicitGenerics || found.GenericParameterCount == matchedArgs.GenericArguments.Count)
			{
				hasArityMatch = true;
				if (Tag == null)
					Tag = new int[matchedArgs.Count];
				D = 0;
				if (!explicitGenerics || found.GenericParameterCount == matchedArgs.GenericArguments.Count)
				{
					// A fresh list of nulls sized to the candidate's generic parameters is where
					// compatibility checks bind inferred arguments through Tags. The shared
					// matchedArgs.GenericArguments is overwritten for each candidate, and accepted
					// lists are saved in genericArgsFound.
					if (found.GenericParameterCount != 0 && !explicitGenerics)
						matchedArgs.GenericArguments = new List<TypeReference>(new TypeReference[found.GenericParameterCount]);
					else if (!explicitGenerics)
						matchedArgs.GenericArguments = null;
					bool paramsDone = false;
					for (i = 0; i < matchedArgs.Count; i++)
					{
						matched = false;
						// Once every parameter has been used and the last one is params and not
						// yet expanded, another argument maps onto that params parameter. This
						// happens only if both it and the argument before it fit the element type,
						// and Lastfound then records the index.
						if (D >= fc && D > 0 && found.GetParameter(D - 1).IsParams && Lastfound[ii] == -1)
						{
							ParameterSymbol last = found.GetParameter(D - 1);
							TypeReference lastType = last.Type;
							if (OwnerType != null || matchedArgs.GenericArguments != null)
								lastType = InstantiateGenerics(OwnerType, matchedArgs.GenericArguments, lastType);
							if (lastType.IsArray
								&& IsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i - 1], last, lastType.SubType)
								&& IsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i], last, lastType.SubType))
							{
								Lastfound[ii] = D - 1;
								Tag[i] = D - 1;
								continue;
							}
						}
						// Scans forward from D for a parameter this argument fits, first as
						// declared and then, for params arrays, by element type. A parameter with
						// a default value may be skipped to try the next one; one without a
						// default ends the scan. The Lastfound check stops a declared-type match
						// on a params slot that is already expanded.
						while (D < fc)
						{
							ParameterSymbol param = found.GetParameter(D);
							TypeReference fArg = param.Type;
							if (OwnerType != null || matchedArgs.GenericArguments != null)
								fArg = InstantiateGenerics(OwnerType, matchedArgs.GenericArguments, fArg);
							if (IsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i], param, fArg) && Lastfound[ii] != D)
							{
								matched = true;
								Tag[i] = D;
								D++;
								break;
							}
							// An element match on the last parameter of a params method keeps D
							// there, so later arguments also land on it. For M(int a, params int[]
							// rest) called with (1, 2, 3), assuming IsCompatibleParameter accepts
							// int for int but not for int[], the map becomes [0, 1, 1].
							if (param.IsParams && fArg.IsArray && IsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i], param, fArg.SubType))
							{
								matched = true;
								Tag[i] = D;
								if (D != fc - 1 || !nrfound)
									D++;
								else
								{
									Lastfound[ii] = D;
									paramsDone = true;
								}
								break;
							}
							if (found.GetParameter(D).DefaultValue == null)
								break;
							D++;
						}
						if (!matched)
						{
							D = -1;
							break;
						}
					}
					if (D == -1) continue;

					// Parameters left without arguments must be params, have a default value, or
					// be a SymbolDefinition with a non-null Tag; anything else rejects the
					// candidate.
					while (D < fc && !paramsDone)
					{
						ParameterSymbol rest = found.GetParameter(D);
						if (rest.IsParams)
							paramsDone = true;
						else if (rest.DefaultValue == null)
						{
							SymbolDefinition definition = rest as SymbolDefinition;
							if (definition == null || definition.Tag == null)
							{
								D = -1;
								break;
							}
						}
						D++;
					}
					// The accepted candidate keeps the Tag array, and Tag is cleared so that the
					// next candidate cannot overwrite this map.
					if (D != -1)
					{
						if (matchedArgs.GenericArguments != null && !explicitGenerics)
							genericArgsFound[ii] = matchedArgs.GenericArguments;
						FoundTag[ii] = Tag;
						Tag = null;
					}
				}
			}
		}

		// STEP 2 - Validate
		io = -1;
		// Step 2 looks for an exact match. Every argument's type must not be definitely different
		// from the declared, uninstantiated parameter type. Untyped inline arrays never match
		// exactly.
		for (ii = 0; ii < Procs.Count; ii++)
		{
			if (FoundTag[ii] == null) continue;
			matched = true;
			if (!explicitGenerics)
				matchedArgs.GenericArguments = genericArgsFound[ii];
			for (i = 0; i < matchedArgs.Count; i++)
			{
				ExpressionNode argument = matchedArgs[i].Expression;
				if (argument.ValueKind == ValueKind.InlineArray && ((ArrayExpression)argument).Type == null)
				{
					matched = false;
					break;
				}
				// An untyped nil, or a constant with value code 0, counts as exact only when the
				// parameter type is FObjectTypeDef.
				if (argument.ValueKind == ValueKind.Nil && ((LiteralNode)argument).LiteralType == null
					|| argument.ValueKind == ValueKind.Constant && ((ConstantInitializer)argument).Value.Kind == 0)
				{
					if (Compare(Procs.GetItem(ii).GetParameter(FoundTag[ii][i]).Type, FObjectTypeDef, false))
						continue;
					matched = false;
					break;
				}
				// A null argument type also rules out an exact match.
				TypeReference argType = Context.Resolver.GetArgumentType(Context.ContextReference, argument);
				if (argType == null || AreDefinitelyDifferent(Procs.GetItem(ii).GetParameter(FoundTag[ii][i]).Type, argType, matchedArgs.GenericArguments))
				{
					matched = false;
					break;
				}
			}
			if (!matched) continue;
			// Among exact matches the first one found is kept. A later one from another declaring
			// type ends the search and keeps the first. One with fewer generic parameters replaces
			// it. One with more ends the search. An equal count makes the exact step ambiguous, so
			// io becomes -1 and resolution continues with Step 2.1.
			if (io == -1)
				io = ii;
			else
			{
				if (Procs.GetItem(ii).DeclaringType != Procs.GetItem(io).DeclaringType)
					break;
				if (Procs.GetItem(ii).GenericParameterCount < Procs.GetItem(io).GenericParameterCount)
					io = ii;
				else
				{
					if (Procs.GetItem(ii).GenericParameterCount != Procs.GetItem(io).GenericParameterCount)
						break;
					io = -1;
					break;
				}
			}
		}

		// The exact winner must still pass the hook for anonymous arguments on its instantiated
		// parameter types, trying a params element type as a fallback. Failing that, an error is
		// reported and Procs is cleared.
		if (io >= 0)
		{
			matchedArgs.ParameterIndices = FoundTag[io];
			if (!explicitGenerics)
				matchedArgs.GenericArguments = genericArgsFound[io];
			for (ii = 0; ii < matchedArgs.Count; ii++)
			{
				ParameterSymbol match = Procs.GetItem(io).GetParameter(matchedArgs.ParameterIndices[ii]);
				TypeReference fArg = match.Type;
				if (OwnerType != null || matchedArgs.GenericArguments != null)
					fArg = InstantiateGenerics(OwnerType, matchedArgs.GenericArguments, fArg);
				if (!AnonIsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[ii], match, fArg))
				{
					if (!match.IsParams || !fArg.IsArray || !AnonIsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[ii], match, fArg.SubType))
					{
						if (ErrorSink != null)
						{
							if (!hasArityMatch)
							{
								if (aName == ".ctor")
									FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, string.Concat(OwnerType == null ? "" : GetTypeName(OwnerType), "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
								else
									FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, string.Concat(aName, "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
							}
							else if (aName == ".ctor")
								FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, OwnerType == null ? "" : GetTypeName(OwnerType));
							else
								FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, aName);
							ShowBestMatchingHint(Context, ErrorSink, OwnerType, matchedArgs, Procs);
						}
						Procs.Clear();
						return;
					}
				}
			}
			// Removing from the end keeps the winner's index valid while the others go, and a
			// failed validation hook then removes the winner too.
			for (ii = Procs.Count - 1; ii >= 0; ii--)
			{
				if (ii != io)
					Procs.RemoveAt(ii);
			}
			if (!ValidateProcGenericParameters(Context, ErrorSink, matchedArgs, Procs.GetItem(0))
				|| !ValidateProcVarParameters(Context, ErrorSink, matchedArgs, Procs.GetItem(0)))
				Procs.RemoveAt(0);
			return;
		}

		if (Procs.Count == 0) return;

		// STEP 2.1 - Validate Method Group
		for (ii = Procs.Count - 1; ii >= 0; ii--)
		{
			// Step 2.1 drops each candidate for which some argument fails AnonValidateLambda
			// against its instantiated parameter type or params element type. ParameterIndices and
			// GenericArguments are set per candidate only so the hook can see them, and they are
			// reset for the winner later.
			if (FoundTag[ii] != null)
			{
				matchedArgs.ParameterIndices = FoundTag[ii];
				if (!explicitGenerics)
					matchedArgs.GenericArguments = genericArgsFound[ii];
				for (i = 0; i < matchedArgs.Count; i++)
				{
					ParameterSymbol match = Procs.GetItem(ii).GetParameter(matchedArgs.ParameterIndices[i]);
					TypeReference fArg = match.Type;
					if (OwnerType != null || matchedArgs.GenericArguments != null)
						fArg = InstantiateGenerics(OwnerType, matchedArgs.GenericArguments, fArg);
					if (!AnonValidateLambda(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i], match, fArg))
					{
						if (!match.IsParams || !fArg.IsArray || !AnonValidateLambda(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[i], match, fArg.SubType))
						{
							FoundTag[ii] = null;
							break;
						}
					}
				}
			}
		}

		// STEP 3 - find out which one matches best
		io = -1;
		// Tournament: io moves to any candidate that IsCloserMatch says beats the current best.
		for (ii = 0; ii < Procs.Count; ii++)
		{
			if (FoundTag[ii] != null)
			{
				if (io == -1)
					io = ii;
				else if (IsCloserMatch(Context, OwnerType, matchedArgs,
					Procs.GetItem(io), FoundTag[io], explicitGenerics ? matchedArgs.GenericArguments : genericArgsFound[io], Lastfound[io],
					Procs.GetItem(ii), FoundTag[ii], explicitGenerics ? matchedArgs.GenericArguments : genericArgsFound[ii], Lastfound[ii]))
					io = ii;
			}
		}
		// The best must also beat every other survivor. A survivor it does not beat makes the call
		// ambiguous when the two share a declaring type; otherwise that survivor is dropped.
		// Survivors it does beat are dropped.
		bool ambiguous = false;
		for (ii = 0; ii < Procs.Count; ii++)
		{
			if (FoundTag[ii] != null && ii != io)
			{
				if (!IsCloserMatch(Context, OwnerType, matchedArgs,
					Procs.GetItem(ii), FoundTag[ii], explicitGenerics ? matchedArgs.GenericArguments : genericArgsFound[ii], Lastfound[ii],
					Procs.GetItem(io), FoundTag[io], explicitGenerics ? matchedArgs.GenericArguments : genericArgsFound[io], Lastfound[io]))
				{
					if (Procs.GetItem(ii).DeclaringType == Procs.GetItem(io).DeclaringType)
						ambiguous = true;
					else
						FoundTag[ii] = null;
				}
				else
					FoundTag[ii] = null;
			}
		}
		if (ambiguous)
			io = -1;

		// Reports an ambiguity listing the remaining candidates separated by " ; " when more than
		// one remains, and otherwise a no-match error. The name|count form of the message is used
		// when no candidate passed the argument-count and generic-arity filters.
		if (io == -1)
		{
			if (ErrorSink != null)
			{
				StringBuilder sb = new StringBuilder();
				io = 0;
				for (ii = 0; ii < Procs.Count; ii++)
				{
					if (FoundTag[ii] != null)
					{
						if (sb.Length != 0) sb.Append(" ; ");
						sb.Append(Helpers.FormatMethod(OwnerType, Procs.GetItem(ii), explicitGenerics ? matchedArgs.GenericArguments : genericArgsFound[ii], true, false, false));
						io++;
					}
				}
				if (io > 1)
					FindBestMatchError(ErrorSink, MatchErrorKind.AmbiguousMatch, sb.ToString());
				else if (!hasArityMatch)
				{
					if (aName == ".ctor")
						FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, string.Concat(OwnerType == null ? "" : GetTypeName(OwnerType), "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
					else
						FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, string.Concat(aName, "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
				}
				else if (aName == ".ctor")
					FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, OwnerType == null ? "" : GetTypeName(OwnerType));
				else
					FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, aName);

				ShowBestMatchingHint(Context, ErrorSink, OwnerType, matchedArgs, Procs);
			}
			Procs.Clear();
			return;
		}

		// The winner's map and inferred generics are applied before the final check of anonymous
		// arguments, because that check instantiates parameter types with them.
		matchedArgs.ParameterIndices = FoundTag[io];
		if (!explicitGenerics)
			matchedArgs.GenericArguments = genericArgsFound[io];

		for (ii = 0; ii < matchedArgs.Count; ii++)
		{
			ParameterSymbol match = Procs.GetItem(io).GetParameter(matchedArgs.ParameterIndices[ii]);
			TypeReference fArg = match.Type;
			if (OwnerType != null || matchedArgs.GenericArguments != null)
				fArg = InstantiateGenerics(OwnerType, matchedArgs.GenericArguments, fArg);
			if (!AnonIsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[ii], match, fArg))
			{
				if (!match.IsParams || !fArg.IsArray || !AnonIsCompatibleParameter(Context, OwnerType, matchedArgs.GenericArguments, matchedArgs[ii], match, fArg.SubType))
				{
					Procs.Clear();
					if (ErrorSink != null)
					{
						if (!hasArityMatch)
						{
							if (aName == ".ctor")
								FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, string.Concat(OwnerType == null ? "" : GetTypeName(OwnerType), "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
							else
								FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, string.Concat(aName, "|", matchedArgs.Count.ToString(CultureInfo.InvariantCulture)));
						}
						else if (aName == ".ctor")
							FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingConstructor, OwnerType == null ? "" : GetTypeName(OwnerType));
						else
							FindBestMatchError(ErrorSink, MatchErrorKind.NoMatchingMethod, aName);
						ShowBestMatchingHint(Context, ErrorSink, OwnerType, matchedArgs, Procs);
					}
					return;
				}
			}
		}

		// As with the exact winner, the losers are removed from the end and the validation hooks
		// may still reject the winner.
		for (ii = Procs.Count - 1; ii >= 0; ii--)
		{
			if (ii != io)
				Procs.RemoveAt(ii);
		}

		if (!ValidateProcGenericParameters(Context, ErrorSink, matchedArgs, Procs.GetItem(0))
			|| !ValidateProcVarParameters(Context, ErrorSink, matchedArgs, Procs.GetItem(0)))
			Procs.RemoveAt(0);
	}

	/// <summary>
	/// Returns true when aMethod2 fits the arguments strictly better than aMethod1, and false on a
	/// tie or when aMethod1 is better. Expanded params parameters are compared by element type.
	/// Numeric parameter pairs add up GetConversionCost against the argument type, and the cheaper
	/// total wins. Any other differing pair asks CompareArgumentFit, and any argument favouring
	/// aMethod1 settles the result at once as false.
	/// </summary>
	private bool IsCloserMatch(ResolutionContext Context, TypeReference OwnerType, ArgumentList matchedArgs,
		MethodSymbol aMethod1, int[] DMethod1, List<TypeReference> Generics1, int Params1,
		MethodSymbol aMethod2, int[] DMethod2, List<TypeReference> Generics2, int Params2)
	{
		bool result = false;
		bool numericCompared = false;
		int cost1 = 0;
		int cost2 = 0;
		for (int ii = 0; ii < matchedArgs.Count; ii++)
		{
			ExpressionNode argument = matchedArgs[ii].Expression;
			TypeReference a1 = InstantiateGenerics(OwnerType, Generics1, aMethod1.GetParameter(DMethod1[ii]).Type);
			if (Params1 == DMethod1[ii] && a1.IsArray)
				a1 = a1.SubType;
			TypeReference a2 = InstantiateGenerics(OwnerType, Generics2, aMethod2.GetParameter(DMethod2[ii]).Type);
			if (Params2 == DMethod2[ii] && a2.IsArray)
				a2 = a2.SubType;
			if (!Compare(a1, a2, false, null, false))
			{
				// Suppose an argument's size class sits 1 and 2 steps below two same-sign integer
				// parameters; the costs are then 1 and 2. With cost1 < cost2 the result is false,
				// so aMethod1 stays ahead.
				if (a1 != null && a2 != null && Helpers.IsNumericCode(a1.TypeCode) && Helpers.IsNumericCode(a2.TypeCode))
				{
					TypeReference argType = GetArgumentType(Context.ContextReference, argument);
					if (argType != null && Helpers.IsNumericCode(argType.TypeCode))
					{
						numericCompared = true;
						cost1 += GetConversionCost(a1, argType, null);
						cost2 += GetConversionCost(a2, argType, null);
						continue;
					}
				}
				int fit = CompareArgumentFit(Context, argument, a1, a2);
				if (fit == 1)
					return false;
				if (fit == -1)
					result = true;
			}
		}

		if (result)
			return true;

		if (numericCompared && cost1 != cost2)
		{
			if (cost1 > cost2)
				return true;
			return false;
		}

		// Tie-breakers apply in this order: non-generic beats generic, an unexpanded params beats
		// an expanded one, fewer parameters beat more, and an instance method beats a static one.
		if (aMethod1.GenericParameterCount != 0 && aMethod2.GenericParameterCount == 0) return true;
		if (aMethod1.GenericParameterCount == 0 && aMethod2.GenericParameterCount != 0) return false;

		if (Params1 != -1 && Params2 == -1) return true;
		if (Params1 == -1 && Params2 != -1) return false;

		if (aMethod1.ParameterCount > aMethod2.ParameterCount)
			return true;
		if (aMethod1.ParameterCount < aMethod2.ParameterCount)
			return false;

		if (aMethod1.IsStatic && !aMethod2.IsStatic)
			return true;
		if (!aMethod1.IsStatic && aMethod2.IsStatic)
			return false;

		// Last tie-breaker: per-argument specificity of the declared, uninstantiated parameter
		// types, where any argument favouring aMethod1 gives false.
		for (int i = 0; i < matchedArgs.Count; i++)
		{
			TypeReference a1 = aMethod1.GetParameter(DMethod1[i]).Type;
			TypeReference a2 = aMethod2.GetParameter(DMethod2[i]).Type;
			int specificity = CompareSpecificity(Context, a1, a2);
			if (specificity == 1)
				return false;
			if (specificity == -1)
				result = true;
		}

		if (result)
			return true;
		return false;
	}

	/// <summary>
	/// Returns 1 when the first type is more specific, -1 when the second is, and 0 otherwise,
	/// after stripping modifiers. A delegate whose Invoke has fewer parameters counts as more
	/// specific. A concrete type beats a generic parameter. Arrays compare their elements.
	/// Instances with equal argument counts must agree in direction on every differing argument.
	/// </summary>
	private int CompareSpecificity(ResolutionContext Context, TypeReference method1, TypeReference method2)
	{
		while (method1 != null && method1.Kind == TypeKind.Modified)
			method1 = method1.ModActualType;
		if (method1 == null) return 0;

		while (method2 != null && method2.Kind == TypeKind.Modified)
			method2 = method2.ModActualType;
		if (method2 == null) return 0;

		if (method1.IsDelegate && method2.IsDelegate)
		{
			MethodSymbol delegateMethod1 = GetInvokeMethod(method1);
			MethodSymbol delegateMethod2 = GetInvokeMethod(method2);
			if (delegateMethod1 != null && delegateMethod2 != null)
			{
				if (delegateMethod1.ParameterCount < delegateMethod2.ParameterCount)
					return 1;
				if (delegateMethod1.ParameterCount > delegateMethod2.ParameterCount)
					return -1;
			}
		}

		if (method1.Kind == TypeKind.GenericParameter && method2.Kind != TypeKind.GenericParameter)
			return -1;
		if (method1.Kind != TypeKind.GenericParameter && method2.Kind == TypeKind.GenericParameter)
			return 1;

		if (method1.Kind == TypeKind.GenericInstance
			&& method2.Kind == TypeKind.GenericInstance
			&& method1.GenInstParamCount == method2.GenInstParamCount)
		{
			// Conflicting directions cancel. For Dictionary<T, int> against Dictionary<string, U>,
			// the second argument gives 1 (int over U) and the first gives -1 (string over T), so
			// the result is 0.
			int d = 0;
			for (var i = method1.GenInstParamCount - 1; i >= 0; i--)
				switch (CompareSpecificity(Context, method1.GetGenInstParam(i), method2.GetGenInstParam(i)))
				{
					case 1:
						if (d >= 0)
							d = 1;
						else
							return 0;
						break;
					case -1:
						if (d <= 0)
							d = -1;
						else
							return 0;
						break;
				}
			return d;
		}
		if (method1.Kind == TypeKind.MultiDimArray || method1.Kind == TypeKind.Array)
			if (method2.Kind == TypeKind.MultiDimArray || method2.Kind == TypeKind.Array)
				return CompareSpecificity(Context, method1.SubType, method2.SubType);

		return 0;
	}

	protected virtual bool IsAnonymous(ExpressionNode item)
	{
		return item.ValueKind == ValueKind.AnonymousMethod;
	}

	/// <summary>
	/// The anonymous method's value type is the result type of its member list; the node must be a
	/// TypeSymbol.
	/// </summary>
	protected virtual TypeReference GetAnonymousValueType(ResolutionContext Context, ExpressionNode item)
	{
		return ((TypeSymbol)item).MemberList.ResultType;
	}

	/// <summary>
	/// Returns 1 when the argument fits match1 better, -1 when it fits match2 better, and 0 when
	/// neither is preferred. Future types are unwrapped to their single argument. For anonymous
	/// methods the comparison moves to the Invoke result types of the delegate parameters, with
	/// Expression&lt;T&gt; unwrapped first, and a delegate that returns a value is preferred over
	/// one that does not.
	/// </summary>
	private int CompareArgumentFit(ResolutionContext Context, ExpressionNode item, TypeReference match1, TypeReference match2)
	{
		if (Compare(match1, match2, false, null, false))
			return 0;

		TypeReference Reference = GetArgumentType(Context.ContextReference, item);
		if (Reference != null && Reference.IsFuture && Reference.GenInstParamCount == 1)
			Reference = Reference.GetGenInstParam(0);

		if (IsAnonymous(item))
		{
			Reference = GetAnonymousValueType(Context, item);
			if (match1.Kind == TypeKind.GenericInstance && Compare(match1.GenInstType, FExpressionOfTypeDef, false, null, false))
				match1 = match1.GetGenInstParam(0);
			if (match2.Kind == TypeKind.GenericInstance && Compare(match2.GenInstType, FExpressionOfTypeDef, false, null, false))
				match2 = match2.GetGenInstParam(0);

			MethodSymbol m1 = GetInvokeMethod(match1);
			MethodSymbol m2 = GetInvokeMethod(match2);
			if (m1 == null || m2 == null)
				return 0;
			if (m1.Result.Type == null && m2.Result.Type != null)
				return -1;
			if (m1.Result.Type != null && m2.Result.Type == null)
				return 1;

			match1 = InstantiateGenerics(match1, null, m1.Result.Type);
			match2 = InstantiateGenerics(match2, null, m2.Result.Type);
			if (Compare(match1, match2, false, null, false))
				return 0;
		}

		if (match1 != null && match1.IsFuture && match1.GenInstParamCount == 1)
			match1 = match1.GetGenInstParam(0);
		if (match2 != null && match2.IsFuture && match2.GenInstParamCount == 1)
			match2 = match2.GetGenInstParam(0);

		// With no argument type there is nothing to rank on.
		if (Reference == null)
			return 0;

		// An integral constant whose type has code 8 prefers a parameter that is FInt32TypeDef or
		// UInt32Type. It has no preference when both parameters are of those types.
		if (Reference.TypeCode == 8
			&& item.ValueKind == ValueKind.Constant
			&& ((ConstantInitializer)item).Value.IsIntegral)
		{
			bool match1IsNative = Compare(match1, FInt32TypeDef, false, null, false) || Compare(match1, UInt32Type, false, null, false);
			bool match2IsNative = Compare(match2, FInt32TypeDef, false, null, false) || Compare(match2, UInt32Type, false, null, false);

			if (match1IsNative)
			{
				if (match2IsNative)
					return 0;
			}

			if (match1IsNative)
				return 1;

			if (match2IsNative)
				return -1;
		}

		// A parameter identical to the argument type wins. Next, a parameter that converts to the
		// other but not back wins as the more specific one.
		if (Compare(Reference, match1, false, null, false))
			return 1;
		if (Compare(Reference, match2, false, null, false))
			return -1;
		if (IsCompatibleWith(match2, match1, null, true) && !IsCompatibleWith(match1, match2, null, true))
			return 1;
		if (IsCompatibleWith(match1, match2, null, true) && !IsCompatibleWith(match2, match1, null, true))
			return -1;

		// For integer arguments, an integer parameter beats a non-integer one. Between two integer
		// parameters the cost is as in GetConversionCost, except that a signedness mismatch adds
		// 8. With the argument at size class 2, match1 at 3 costs 1 and match2 at 1 costs 5, so
		// match1 wins.
		if (Helpers.IsIntegerKind(Reference.TypeCode))
		{
			if (Helpers.IsIntegerKind(match1.TypeCode) && !Helpers.IsIntegerKind(match2.TypeCode))
				return 1;
			if (!Helpers.IsIntegerKind(match1.TypeCode) && Helpers.IsIntegerKind(match2.TypeCode))
				return -1;

			if (Helpers.IsIntegerKind(match1.TypeCode) && Helpers.IsIntegerKind(match2.TypeCode))
			{
				int cost1 = Helpers.GetSizeClass(match1.TypeCode) - Helpers.GetSizeClass(Reference.TypeCode);
				if (cost1 < 0)
					cost1 = -cost1 + 4;
				if (Helpers.IsIntegerKindCode(match1.TypeCode) != Helpers.IsIntegerKindCode(Reference.TypeCode))
					cost1 += 8;

				int cost2 = Helpers.GetSizeClass(match2.TypeCode) - Helpers.GetSizeClass(Reference.TypeCode);
				if (cost2 < 0)
					cost2 = -cost2 + 4;
				if (Helpers.IsIntegerKindCode(match2.TypeCode) != Helpers.IsIntegerKindCode(Reference.TypeCode))
					cost2 += 8;

				if (cost1 < cost2)
					return 1;
				if (cost1 > cost2)
					return -1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Base hook that reports nothing. arg is a name or type name, or name|count when no candidate
	/// had the right arity, or for ambiguity the candidates joined with " ; ".
	/// </summary>
	protected virtual void FindBestMatchError(SourceLocation ErrorSink, MatchErrorKind aCase, string arg)
	{
	}

	/// <summary>
	/// Returning false removes the single method FindBestMatch had kept.
	/// </summary>
	protected virtual bool ValidateProcGenericParameters(ResolutionContext Context, SourceLocation ErrorSink, ArgumentList matched, MethodSymbol P)
	{
		return true;
	}

	protected virtual bool ValidateProcVarParameters(ResolutionContext Context, SourceLocation ErrorSink, ArgumentList matched, MethodSymbol P)
	{
		return true;
	}

	/// <summary>
	/// Base answer is false, so Step 1 of FindBestMatch rejects every candidate that receives at
	/// least one argument unless a subclass overrides this.
	/// </summary>
	protected internal virtual bool IsCompatibleParameter(ResolutionContext Context, TypeReference OwnerType, IList<TypeReference> GenericArgs, ArgumentSlot Arg, ParameterSymbol ParamGI, TypeReference paramType)
	{
		return false;
	}

	protected internal virtual bool AnonIsCompatibleParameter(ResolutionContext Context, TypeReference OwnerType, IList<TypeReference> GenericArgs, ArgumentSlot Arg, ParameterSymbol ParamGI, TypeReference paramType)
	{
		return true;
	}

	protected internal virtual bool AnonValidateLambda(ResolutionContext Context, TypeReference OwnerType, IList<TypeReference> GenericArgs, ArgumentSlot Arg, ParameterSymbol ParamGI, TypeReference paramType)
	{
		return true;
	}

	/// <summary>
	/// Base hook that gives no hint.
	/// </summary>
	protected virtual void ShowBestMatchingHint(ResolutionContext Context, SourceLocation ErrorSink, TypeReference OwnerType, ArgumentList matchedArgs, MethodList procs)
	{
	}

	/// <summary>
	/// Resolves a method group to a delegate construction of type target, or returns null.
	/// Candidates named MethodName are gathered from the receiver's type, as instance methods
	/// unless the receiver is a type name and as static methods in both cases. They are filtered
	/// against target's Invoke signature, and the first survivor is used. The receiver and method
	/// reference are then matched against target's constructors with no error sink, so failures
	/// give null silently. The method reference is modified on the way.
	/// </summary>
	public virtual CallNode FindValidDelegateMethod(ResolutionContext Context, MethodCallNode anonymousExpression, TypeReference Item, IList<TypeReference> GenericArgs, TypeReference target)
	{
		ExpressionNode ate;
		// A type-name receiver means a static call; a new LiteralNode stands in as the receiver
		// argument.
		if (anonymousExpression.Target.ValueKind == ValueKind.TypeName)
			ate = new LiteralNode();
		else
			ate = anonymousExpression.Target;
		TypeReference iType;
		if (anonymousExpression.Target.ValueKind == ValueKind.TypeName)
			iType = ((LocalVariableExpression)anonymousExpression.Target).Type;
		else
			iType = GetArgumentType(Context.ContextReference, anonymousExpression.Target);
		if (iType == null) return null;
		if (anonymousExpression.InstanceType == null) anonymousExpression.InstanceType = iType;

		MethodList found = new MethodList();
		target.GetMethods(Helpers.BuildRelationFlags(false, false), "INVOKE", found);
		if (found.Count == 0 || !target.IsDelegate)
			return null;
		MethodSymbol delegateMethod = found.GetItem(0);
		found.Clear();

		if (anonymousExpression.Target.ValueKind != ValueKind.TypeName)
			iType.GetMethods(Helpers.GetTypeRelation(Context.CurrentType, iType, anonymousExpression.Target.ValueKind == ValueKind.Self), anonymousExpression.MethodName, found);
		iType.GetStaticMethods(Helpers.GetTypeRelation(Context.CurrentType, iType, true), anonymousExpression.MethodName, found);

		// A composite of the receiver's instance type and the delegate type lets
		// InstantiateGenerics resolve type parameters of either one during filtering and
		// instantiation.
		OverloadResolver Result = this;
		TypeReference[] parts = new TypeReference[2];
		parts[0] = anonymousExpression.InstanceType;
		parts[1] = target;
		TypeReference RemS = new CompositeType(Result, parts);

		if (SequenceType != null)
			FilterByTypeArguments(GenericArgs, RemS, found, delegateMethod, anonymousExpression.GenericArguments);
		else
			FilterByGenericConstraints(GenericArgs, RemS, found, delegateMethod, true);

		if (found.Count < 1)
			return null;

		// The method reference loses its target here, since the receiver travels as the
		// constructor's first argument instead.
		anonymousExpression.Target = null;

		CallNode x = new CallNode();

		if (iType.Kind == TypeKind.Regular)
			iType = iType.SelfType;
		x.InstantiatedType = InstantiateGenerics(RemS, GenericArgs, target);
		anonymousExpression.Method = found.GetItem(0);
		// A static method takes a new LiteralNode in place of the receiver unless the receiver
		// already has ValueKind.Nil.
		if (anonymousExpression.Method.IsStatic && ate.ValueKind != ValueKind.Nil)
			ate = new LiteralNode();

		x.Arguments.Add(ate, null, ParameterMode.Positional);
		x.Arguments.Add(anonymousExpression, null, ParameterMode.Positional);
		if (anonymousExpression.InstanceType == null)
			anonymousExpression.InstanceType = iType;
		anonymousExpression.InstanceType = InstantiateGenerics(RemS, GenericArgs, anonymousExpression.InstanceType);
		found.Clear();

		target.GetConstructors(Helpers.BuildRelationFlags(false, false), found);
		FindBestMatch(null, null, Context, target, found, x.Arguments);

		if (found.Count == 0)
			return null;
		x.Method = found.GetItem(0);
		x.ResolvedType = target;
		x.OwnerType = target; // the constructor is the delegate type's, an instance's (Predicate<Int32>) as named
		x.Kind = CallKind.DelegateConstruction;

		return x;
	}

	/// <summary>
	/// Keeps methods whose instantiated result type and every parameter type compare equal to
	/// Template's, treating parameters under CouldBeConstraint, with matching parameter modifiers
	/// and parameter count. CheckParamsCount compares generic parameter counts with GenericArgs, or
	/// with 0 when it is null, instead of with Template. Iterating backwards keeps RemoveAt from
	/// shifting unvisited entries.
	/// </summary>
	public void FilterByGenericConstraints(IList<TypeReference> GenericArgs, TypeReference RemS, MethodList found, MethodSymbol Template, bool CheckParamsCount)
	{
		for (int i = found.Count - 1; i >= 0; i--)
		{
			MethodSymbol info = found.GetItem(i);
			TypeReference i1 = InstantiateGenerics(RemS, GenericArgs, info.Result.Type);
			TypeReference i2 = InstantiateGenerics(RemS, GenericArgs, Template.Result.Type);
			if (Compare(i1, i2, true) && info.ParameterCount == Template.ParameterCount)
			{
				if (CheckParamsCount ? info.GenericParameterCount == (GenericArgs != null ? GenericArgs.Count : 0) : info.GenericParameterCount == Template.GenericParameterCount)
				{
					bool same = true;
					for (int c = info.ParameterCount - 1; c >= 0; c--)
					{
						i1 = InstantiateGenerics(RemS, GenericArgs, info.GetParameter(c).Type);
						i2 = InstantiateGenerics(RemS, GenericArgs, Template.GetParameter(c).Type);
						if (info.GetParameter(c).Modifier != Template.GetParameter(c).Modifier || !Compare(i1, i2, true))
						{
							same = false;
							break;
						}
					}
					if (same)
						continue;
				}
			}
			found.RemoveAt(i);
		}
	}

	/// <summary>
	/// Looser than FilterByGenericConstraints. A candidate may be non-generic or have as many
	/// generic parameters as MethodGenericArgs supplies. Its result must be assignable to
	/// Template's result, or both results must be null. Template's parameter types must be
	/// assignable to the candidate's, with matching modifiers. Bindings land in Tags.
	/// </summary>
	internal void FilterByTypeArguments(IList<TypeReference> Tags, TypeReference RemS, MethodList found, MethodSymbol Template, IList<TypeReference> MethodGenericArgs)
	{
		for (int i = found.Count - 1; i >= 0; i--)
		{
			MethodSymbol info = found.GetItem(i);
			TypeReference i1 = InstantiateGenerics(RemS, MethodGenericArgs, info.Result.Type);
			TypeReference i2 = InstantiateGenerics(RemS, null, Template.Result.Type);
			if (info.GenericParameterCount == (MethodGenericArgs != null ? MethodGenericArgs.Count : 0) || info.GenericParameterCount == 0)
			{
				if (i1 == null && i2 == null || IsCompatibleWith(i2, i1, Tags))
				{
					if (info.ParameterCount == Template.ParameterCount)
					{
						bool same = true;
						for (int c = info.ParameterCount - 1; c >= 0; c--)
						{
							i1 = InstantiateGenerics(RemS, MethodGenericArgs, info.GetParameter(c).Type);
							i2 = InstantiateGenerics(RemS, null, Template.GetParameter(c).Type);
							// A value-type argument reaches the method as it is (a delegate's call neither
							// boxes nor widens it), so the method's parameter must be of that type.
							if (info.GetParameter(c).Modifier != Template.GetParameter(c).Modifier || !IsCompatibleWith(i1, i2, Tags)
								|| i2 != null && i2.IsValueType && !Compare(i1, i2, false, Tags, false))
							{
								same = false;
								break;
							}
						}
						if (same)
							continue;
					}
				}
			}
			found.RemoveAt(i);
		}
	}

	/// <summary>
	/// Keeps methods with Template's parameter and generic counts whose parameters match Template's
	/// by modifier and constraint-aware Compare. When Template's name starts with SET_, the last
	/// parameter is left out, so SET_Item(int index, string value) compares only index.
	/// </summary>
	internal void FilterBySetterSignature(IList<TypeReference> GenericArgs, TypeReference anonymousExpressionIType, MethodList found, MethodSymbol Template)
	{
		string templateName = Template.Name;
		bool hasName = templateName != null ? templateName.StartsWith("SET_", StringComparison.Ordinal) : false;
		for (var i = found.Count - 1; i >= 0; i--)
		{
			MethodSymbol info = found.GetItem(i);
			if (info.ParameterCount == Template.ParameterCount && info.GenericParameterCount == Template.GenericParameterCount)
			{
				for (var x = info.ParameterCount - (hasName ? 2 : 1); x >= 0; x--)
				{
					TypeReference i1 = InstantiateGenerics(anonymousExpressionIType, GenericArgs, info.GetParameter(x).Type);
					TypeReference i2 = InstantiateGenerics(anonymousExpressionIType, GenericArgs, Template.GetParameter(x).Type);
					if (info.GetParameter(x).Modifier != Template.GetParameter(x).Modifier || !Compare(i1, i2, true))
					{
						found.RemoveAt(i);
						break;
					}
				}
			}
			else
				found.RemoveAt(i);
		}
	}

	/// <summary>
	/// True when me equals i, or when i is found by Compare anywhere among the interfaces, searched
	/// recursively, of me or its parents. A generic parameter on the way is searched through its
	/// SubType, and that answer ends the walk.
	/// </summary>
	internal static bool IsDerivedFrom(TypeReference me, TypeReference i)
	{
		if (Compare(me, i, false))
			return true;
		while (me != null)
		{
			TypeReference[] interfaces = me.Interfaces;
			if (interfaces != null)
			{
				for (var i1 = 0; i1 < interfaces.Length; i1++)
				{
					if (Compare(interfaces[i1], i, false))
						return true;
					if (IsDerivedFrom(interfaces[i1], i))
						return true;
				}
			}
			if (me.Kind == TypeKind.GenericParameter)
			{
				TypeReference sub = me.SubType;
				if (sub != null)
					return IsDerivedFrom(sub, i);
			}
			me = me.ParentType;
		}
		return false;
	}

	#region Standard Attributes

	/// <summary>
	/// Read-only, and null until LoadAttributeTypes has found the matching type.
	/// </summary>
	public TypeReference GenericParamsAttribute { get { return genericParamsAttribute; } }
	public TypeReference RequiresBaseClassAttribute { get { return requiresBaseClassAttribute; } }
	public TypeReference RequiredInTargetAttribute { get { return requiredInTargetAttribute; } }
	public TypeReference RequiresInterfaceAttribute { get { return requiresInterfaceAttribute; } }
	public TypeReference ImplementsInterfaceAttribute { get { return implementsInterfaceAttribute; } }
	public TypeReference InjectIntoTargetAttribute { get { return injectIntoTargetAttribute; } }
	public TypeReference GenericParamSpecifierAttribute { get { return genericParamSpecifierAttribute; } }

	/// <summary>
	/// Looks up the marker attributes once. If the first one is missing it returns false without
	/// touching the rest, so later calls try again. The others may individually stay null without
	/// failing the load.
	/// </summary>
	public bool LoadAttributeTypes(TypeScope parser)
	{
		if (genericParamsAttribute != null) return true;

		genericParamsAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.REQUIRESGENERICPARAMETERSATTRIBUTE");
		if (genericParamsAttribute == null) return false;
		requiresBaseClassAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.REQUIRESBASECLASSATTRIBUTE");
		requiredInTargetAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.REQUIREDINTARGETATTRIBUTE");
		requiresInterfaceAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.REQUIRESINTERFACEATTRIBUTE");
		implementsInterfaceAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.IMPLEMENTSINTERFACEATTRIBUTE");
		injectIntoTargetAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.INJECTINTOTARGETATTRIBUTE");
		genericParamSpecifierAttribute = parser.FindType("BRANOMEX.PRIRARA.CIRRUS.GENERICPARAMETERTYPESPECIFIERATTRIBUTE");
		return true;
	}

	/// <summary>
	/// Collects marker attribute data for item into RetVal, which is created only when something is
	/// found, so a caller may get null back. It reads item's own custom attributes first, then the
	/// members of item and its parents for as long as fBaseAspectType accepts each type. An item
	/// without custom attributes returns early and gets no member scan either.
	/// </summary>
	public void ReadAttributes(TypeScope parser, SymbolOwner owner, TypeReference item, ref AttributeInfo RetVal)
	{
		if (genericParamsAttribute == null && !LoadAttributeTypes(parser)) return;

		if (item.CustomAttributeCount == 0) return;

		ConstantInitializer constant;
		TypeReference enumType;
		CustomAttribute attrib;

		for (int i = 0; i < item.CustomAttributeCount; i++)
		{
			attrib = item.GetScope(i);
			if (attrib.GetAttributeType() == genericParamsAttribute)
			{
				// A single value-kind-7 argument sets both bounds, and two such arguments set the
				// minimum and maximum separately. An argument of any other kind leaves its bound
				// at the AttributeInfo default.
				if (attrib.ArgumentCount == 1)
				{
					constant = attrib.GetArgument(0) as ConstantInitializer;
					if (constant != null && constant.Value.Kind == 7)
					{
						if (RetVal == null)
							RetVal = new AttributeInfo();
						RetVal.genericParamMin = constant.Value.AsInt32;
						RetVal.genericParamMax = constant.Value.AsInt32;
					}
				}
				else
				{
					constant = attrib.GetArgument(0) as ConstantInitializer;
					if (constant != null && constant.Value.Kind == 7)
					{
						if (RetVal == null)
							RetVal = new AttributeInfo();
						RetVal.genericParamMin = constant.Value.AsInt32;
					}
					constant = attrib.GetArgument(1) as ConstantInitializer;
					if (constant != null && constant.Value.Kind == 7)
					{
						if (RetVal == null)
							RetVal = new AttributeInfo();
						RetVal.genericParamMax = constant.Value.AsInt32;
					}
				}
			}
			else if (attrib.GetAttributeType() == requiresBaseClassAttribute)
			{
				constant = attrib.GetArgument(0) as ConstantInitializer;
				// The type comes from a string or a kind-201 constant parsed by ParseTypeName; a
				// name that does not parse is skipped without error.
				if (constant != null && (constant.Value.Kind == 13 || constant.Value.Kind == 201))
				{
					enumType = ParseTypeName(parser, owner, constant.Value.AsString);
					if (enumType != null)
					{
						if (RetVal == null)
							RetVal = new AttributeInfo();
						RetVal.requiredBaseClass = enumType;
					}
				}
			}
			else if (attrib.GetAttributeType() == implementsInterfaceAttribute)
			{
				constant = attrib.GetArgument(0) as ConstantInitializer;
				if (constant != null && (constant.Value.Kind == 13 || constant.Value.Kind == 201))
				{
					enumType = ParseTypeName(parser, owner, constant.Value.AsString);
					if (enumType != null)
					{
						if (RetVal == null)
							RetVal = new AttributeInfo();
						if (RetVal.implementsInterfaces == null)
							RetVal.implementsInterfaces = new List<TypeReference>();
						RetVal.implementsInterfaces.Add(enumType);
					}
				}
			}
			else if (attrib.GetAttributeType() == requiresInterfaceAttribute)
			{
				constant = attrib.GetArgument(0) as ConstantInitializer;
				if (constant != null)
				{
					if (constant.Value.Kind == 13 || constant.Value.Kind == 201)
					{
						enumType = ParseTypeName(parser, owner, constant.Value.AsString);
						if (enumType != null)
						{
							if (RetVal == null)
								RetVal = new AttributeInfo();
							if (RetVal.requiredInterfaces == null)
								RetVal.requiredInterfaces = new List<TypeReference>();
							RetVal.requiredInterfaces.Add(enumType);
						}
					}
				}
			}
		}

		TypeReference current = item;
		MemberEntry[] members = null;
		while (current != null)
		{
			// With no fBaseAspectType there is no member scan, and the first type it does not
			// accept ends the whole method.
			if (fBaseAspectType == null)
				break;
			if (!fBaseAspectType.IsCompatibleWith(current, null))
				return;
			current.GetMembers(ref members);
			if (members != null)
			{
				for (int m = 0; m < members.Length; m++)
				{
					MemberDefinition member = members[m].Member;
					for (int a = 0; a < member.AttributeCount; a++)
					{
						if (member.GetScope(a).GetAttributeType() == requiredInTargetAttribute)
						{
							if (RetVal == null)
								RetVal = new AttributeInfo();
							if (RetVal.requiredInTargetList == null)
								RetVal.requiredInTargetList = new List<MemberDefinition>();
							RetVal.requiredInTargetList.Add(member);
						}
						else if (member.GetScope(a).GetAttributeType() == injectIntoTargetAttribute)
						{
							if (RetVal == null)
								RetVal = new AttributeInfo();
							if (RetVal.injectTargetList == null)
								RetVal.injectTargetList = new List<MemberDefinition>();
							RetVal.injectTargetList.Add(member);
						}
					}
				}
			}
			current = current.ParentType;
		}
	}

	private TypeReference ParseTypeName(TypeScope parser, SymbolOwner owner, string Name)
	{
		return ParseTypeName(parser, owner, ref Name);
	}

	/// <summary>
	/// Parses names such as "A", "A*", "A&amp;", "A[]", "A[][]" and "G[[X],[Y]]". The text is
	/// consumed through Name, which afterwards holds the remainder from the next ']', or an empty
	/// string. Any mismatch in the text, or in the generic argument count, returns null.
	/// </summary>
	private TypeReference ParseTypeName(TypeScope parser, SymbolOwner owner, ref string Name)
	{
		int index = Name.IndexOf('[');
		TypeReference result;
		string baseName;
		// Plain name without '['. Text from the first ',' on is ignored, and a trailing * or &
		// makes a pointer or by-ref. Name is left at the next ']' (kept), so a caller parsing
		// generic arguments can test for it.
		if (index == -1)
		{
			index = Name.IndexOf(',');
			baseName = Name;
			if (index >= 0)
				baseName = baseName.Substring(0, index).Trim();
			if (baseName.EndsWith("*"))
			{
				baseName = baseName.Substring(0, baseName.Length - 1).Trim();
				result = ResolveTypeName(parser, owner, baseName);
				if (result != null)
					result = result.GetAsUnmanagedPointer();
			}
			else if (baseName.EndsWith("&"))
			{
				baseName = baseName.Substring(0, baseName.Length - 1).Trim();
				result = ResolveTypeName(parser, owner, baseName);
				if (result != null)
					result = result.GetAsByRef();
			}
			else
				result = ResolveTypeName(parser, owner, baseName);
			index = Name.IndexOf(']');
			if (index != -1)
				Name = Name.Substring(index);
			else
				Name = string.Empty;
			return result;
		}

		// Array suffixes: for "A[][]", A resolves, then "][]" yields A[] and the remaining "[]"
		// yields A[][], leaving Name empty.
		result = ResolveTypeName(parser, owner, Name.Substring(0, Name.IndexOf('[')).Trim());
		if (result == null)
			return null;
		Name = Name.Substring(index + 1);
		if (Name.StartsWith("]"))
		{
			result = result.GetAsSimpleArray();
			Name = Name.Substring(1);
			while (Name.StartsWith("[]"))
			{
				result = result.GetAsSimpleArray();
				Name = Name.Substring(2);
			}
			return result;
		}
		if (!Name.StartsWith("["))
			return null;
		Name = Name.Substring(1).TrimStart();
		List<TypeReference> arguments = new List<TypeReference>();
		while (true)
		{
			TypeReference argument = ParseTypeName(parser, owner, ref Name);
			if (argument == null)
				return null;
			if (!Name.StartsWith("]"))
				return null;
			arguments.Add(argument);
			Name = Name.Substring(1).TrimStart();
			if (!Name.StartsWith(","))
				break;
			Name = Name.Substring(1).TrimStart();
			if (!Name.StartsWith("["))
				return null;
			Name = Name.Substring(1).TrimStart();
		}
		if (Name.StartsWith("]"))
			Name = Name.Substring(1);
		else
			return null;
		// A generic type must receive exactly as many arguments as it declares; the instance is
		// interned through InstantiateInterface.
		if (arguments.Count != result.GenericParameterCount)
			return null;
		index = Name.IndexOf(']');
		if (index != -1)
			Name = Name.Substring(index);
		else
			Name = "";
		return InstantiateInterface(result, arguments);
	}

	/// <summary>
	/// Resolves a normalized name, preferring typesByName over the parser. A type carrying the
	/// generic-parameter specifier attribute stands for a generic parameter of owner instead.
	/// Argument 0 (a kind-1 constant) selects the method's list over the type's, and argument 1
	/// gives the position, defaulting to 0. Only the first such attribute counts.
	/// </summary>
	private TypeReference ResolveTypeName(TypeScope parser, SymbolOwner owner, string Name)
	{
		Name = Helpers.NormalizeTypeName(Name);
		TypeReference result;
		if (!typesByName.TryGetValue(Name, out result))
			result = parser.FindType(Name);
		if (result != null)
		{
			for (int i = 0; i < result.CustomAttributeCount; i++)
			{
				CustomAttribute attrib = result.GetScope(i);
				if (attrib.GetAttributeType() == genericParamSpecifierAttribute)
				{
					int position = 0;
					bool ofMethod = false;
					ConstantInitializer constant = attrib.GetArgument(0) as ConstantInitializer;
					if (constant != null && constant.Value.Kind == 1)
						ofMethod = constant.Value.AsBoolean;
					constant = attrib.GetArgument(1) as ConstantInitializer;
					if (constant != null && constant.Value.IsIntegral)
						position = constant.Value.AsInt32;
					// For a method owner, the parameter comes from the method or from its
					// declaring type. A type owner cannot supply method parameters, so that case
					// gives null, as does any other owner.
					if (owner.Accessibility == MemberKind.Method)
					{
						if (ofMethod)
							return (owner as MethodSymbol).GetGenericParameter(position);
						return (owner as MethodSymbol).DeclaringType.GetGenericParameter(position);
					}
					if (owner.Accessibility == MemberKind.Type)
					{
						if (ofMethod)
							return null;
						return (owner as TypeReference).GetGenericParameter(position);
					}
					return null;
				}
			}
		}
		return result;
	}

	#endregion

	public void AssignIntegerLiteralType(IntegerSubrangeType range)
	{
		TypeReference result;
		// Chooses the literal type from the range bounds. Non-negative ranges step through 255,
		// 65535 and 4294967295, and signed ranges step through the 8-, 16- and 32-bit limits.
		// Anything wider maps to FInt64TypeDef.
		if (range.LowValue >= 0L)
		{
			// For example, 0..300 gives UInt16Type and -5..100 gives FSByteTypeDef. A non-negative
			// range above 4294967295 gets FInt64TypeDef, not FUInt64TypeDef.
			if (range.HighValue <= 255L)
				result = FByteTypeDef;
			else if (range.HighValue <= 65535L)
				result = UInt16Type;
			else if (range.HighValue <= 4294967295L)
				result = UInt32Type;
			else
				result = FInt64TypeDef;
		}
		else if (range.LowValue >= -128L && range.HighValue <= 127L)
			result = FSByteTypeDef;
		else if (range.LowValue >= -32768L && range.HighValue <= 32767L)
			result = FInt16TypeDef;
		else if (range.LowValue >= -2147483648L && range.HighValue <= 2147483647L)
			result = FInt32TypeDef;
		else
			result = FInt64TypeDef;
		// Any earlier ordinal type of the range is overwritten.
		range.OrdinalType = result;
	}

	/// <summary>
	/// Null bounds equal only null; otherwise lengths and every entry must match, so two empty
	/// arrays are equal.
	/// </summary>
	public static bool AreBoundsEqual(int[] left, int[] right)
	{
		if (left == null || right == null)
			return left == right;
		if (left.Length == right.Length)
		{
			for (int i = left.Length - 1; i >= 0; i--)
			{
				if (left[i] != right[i])
					return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Infers the element type of a literal collection from its items, which must not be empty. The
	/// first item seeds the type, and a first item of unknown type gives null. Each later non-nil
	/// item is unwrapped from future and nullable and merged through FindCommonSuperType. The
	/// result stays nullable only when every non-nil item was nullable. Nil items are then typed to
	/// match: they are wrapped as NullableExpr for a nullable result, and otherwise their
	/// LiteralType is set.
	/// </summary>
	public TypeReference InferArrayElementType(DisplayContext Context, CompositeValue Value)
	{
		TypeReference result = GetArgumentType(Context, Value.Items[0].Expression);
		if (result == null)
			return null;
		if (result.IsFuture)
			result = result.GetGenInstParam(0);
		bool nullable = result.IsNullable;
		if (nullable)
			result = result.GetGenInstParam(0);
		for (int i = 1; i < Value.Items.Count; i++)
		{
			TypeReference itemType = GetArgumentType(Context, Value.Items[i].Expression);
			if (Value.Items[i].Expression.ValueKind != ValueKind.Nil)
			{
				if (itemType == null)
					return null;
				if (itemType.IsFuture)
					itemType = itemType.GetGenInstParam(0);
				if (itemType.IsNullable)
					itemType = itemType.GetGenInstParam(0);
				else
					nullable = false;
				result = FindCommonSuperType(result, itemType);
			}
		}
		// Unrelated item types fall back to FObjectTypeDef.
		if (result == null)
			return FObjectTypeDef;
		// A value-type result is rewrapped as nullable, so mixing int? and nil items yields int?
		// again.
		if (result.IsValueType)
		{
			if (nullable)
				result = new NullableType(this, NullableTypeMarker, result);
		}
		for (int i = 1; i < Value.Items.Count; i++)
		{
			if (Value.Items[i].Expression.ValueKind == ValueKind.Nil)
			{
				if (result.IsNullable)
				{
					ExpressionNode wrapped = new NullableExpr(result);
					wrapped.Position.Assign(wrapped.Position);
					Value.Items[i].Expression = wrapped;
				}
				else
					((LiteralNode)Value.Items[i].Expression).LiteralType = result;
			}
		}
		return result;
	}

	/// <summary>
	/// Merges two item types into one both can be stored as, or returns null if either is missing.
	/// A float paired with an integer stays the float, and two floats keep the higher code. Other
	/// numeric pairs go to GetCommonIntegerType, which can give null. An interface wins over a
	/// class that is compatible with it.
	/// </summary>
	internal TypeReference FindCommonSuperType(TypeReference left, TypeReference right)
	{
		if (left == null || right == null)
			return null;
		// An integer mixed with FStringTypeDef widens to FStringTypeDef. A float mixed with
		// an ordinal stays the float. Two floats keep the higher code.
		if (Compare(left, FStringTypeDef, false) && Compare(right, FCharTypeDef, false)
			|| Compare(right, FStringTypeDef, false) && Compare(left, FCharTypeDef, false))
			return FStringTypeDef;
		if (Helpers.IsFloatKind(left.TypeCode) && Helpers.IsIntegerKind(right.TypeCode))
			return left;
		if (Helpers.IsFloatKind(left.TypeCode) && Helpers.IsFloatKind(right.TypeCode))
		{
			if (left.TypeCode > right.TypeCode)
				return left;
			return right;
		}
		if (Helpers.IsIntegerKind(left.TypeCode) && Helpers.IsFloatKind(right.TypeCode))
			return right;
		if (Helpers.IsNumericCode(left.TypeCode) && Helpers.IsNumericCode(right.TypeCode))
			return GetCommonIntegerType(left, right);
		if (left.IsInterface && !right.IsInterface)
		{
			if (left.IsCompatibleWith(right, null))
				return left;
		}
		else if (!left.IsInterface && right.IsInterface && right.IsCompatibleWith(left, null))
			return right;

		// Nearest common class: all of left's ancestors are collected, then right's chain is
		// walked upward until one of them appears. With Cat and Dog both under Animal, the result
		// is Animal. Interfaces are not searched here, and the final fallback is FObjectTypeDef.
		List<TypeReference> ancestors = new List<TypeReference>();
		for (; left != null; left = left.ParentType)
			ancestors.Add(left);
		int count = ancestors.Count;
		for (; right != null; right = right.ParentType)
		{
			for (int i = 0; i < count; i++)
			{
				if (Compare(ancestors[i], right, false))
					return right;
			}
		}
		return FObjectTypeDef;
	}

	/// <summary>
	/// Re-targets generic parameters inside Type onto Owner and Method. A type parameter takes
	/// Owner's parameter at the same position, and a method parameter takes Method's. Without
	/// Method, a method parameter takes Owner's parameter shifted by Offset, so Offset 2 maps
	/// method parameter 1 to Owner's parameter 3. Composite types are rebuilt only when a part
	/// changed, otherwise the same object comes back. A null Type gives null.
	/// </summary>
	public TypeReference ApplyGenericOffset(int Offset, TypeReference Type, TypeReference Owner, MethodSymbol Method)
	{
		if (Type == null) return null;
		switch (Type.Kind)
		{
			case TypeKind.GenericParameter:
				if (Type.GenOwnerType != null)
					return Owner.GetGenericParameter(Type.GenParameterNo);
				if (Method != null)
					return Method.GetGenericParameter(Type.GenParameterNo);
				return Owner.GetGenericParameter(Type.GenParameterNo + Offset);

			case TypeKind.Modified:
				TypeReference modifier = ApplyGenericOffset(Offset, Type.ModModifierType, Owner, Method);
				TypeReference actual = ApplyGenericOffset(Offset, Type.ModActualType, Owner, Method);
				if (modifier != ((ModifiedType)Type).ModifierType || actual != ((ModifiedType)Type).SubType)
				{
					Type = new ModifiedType(this, actual);
					((ModifiedType)Type).ModifierType = modifier;
				}
				break;

			case TypeKind.GenericInstance:
				// An unchanged nullable falls through to the general instance handling below.
				if (Type.IsNullable)
				{
					TypeReference underlying = ApplyGenericOffset(Offset, Type.GetGenInstParam(0), Owner, Method);
					if (underlying != ((NullableType)Type).UnderlyingType)
						return new NullableType(this, NullableTypeMarker, underlying);
				}
				TypeReference genericType = ApplyGenericOffset(Offset, Type.GenInstType, Owner, Method);
				bool generic_changed = genericType != Type.GenInstType;
				TypeReference[] parameters = new TypeReference[Type.GenInstParamCount];
				for (int c = parameters.Length - 1; c >= 0; c--)
				{
					parameters[c] = ApplyGenericOffset(Offset, Type.GetGenInstParam(c), Owner, Method);
					if (parameters[c] != Type.GetGenInstParam(c))
						generic_changed = true;
				}
				if (generic_changed)
				{
					Type = new GenericInstance(Type.SourceElement, this, genericType);
					((GenericInstance)Type).TypeArguments.AddRange(parameters);
				}
				break;

			case TypeKind.Array:
			case TypeKind.MultiDimArray:
				{
					TypeReference sub = ApplyGenericOffset(Offset, Type.SubType, Owner, Method);
					if (sub != Type.SubType)
					{
						if (Type.Kind == TypeKind.Array)
							Type = sub.GetAsSimpleArray();
						else
						{
							// A rebuilt multi-dimensional array copies the original's low and high
							// bounds onto the new array.
							sub = sub.GetAsMultiDimArray();
							((ArrayType)sub).LowBounds = Type.LowBounds;
							((ArrayType)sub).HighBounds = Type.HighBounds;
							Type = sub;
						}
					}
					break;
				}

			case TypeKind.Pointer:
				{
					TypeReference subPtr = ApplyGenericOffset(Offset, Type.SubType, Owner, Method);
					if (subPtr != Type.SubType)
						return subPtr.GetAsUnmanagedPointer();
					break;
				}

			case TypeKind.ByRef:
				{
					TypeReference subRef = ApplyGenericOffset(Offset, Type.SubType, Owner, Method);
					if (subRef != Type.SubType)
						return subRef.GetAsByRef();
					break;
				}
		}
		return Type;
	}

	/// <summary>
	/// Result of ReadAttributes. Lists stay null until something is added, the generic minimum
	/// defaults to 0, and the maximum defaults to int.MaxValue, meaning no upper limit.
	/// </summary>
	public class AttributeInfo
	{
		internal List<TypeReference> implementsInterfaces;
		internal List<TypeReference> requiredInterfaces;
		internal TypeReference requiredBaseClass;
		internal int genericParamMin;
		public List<MemberDefinition> requiredInTargetList;
		public List<MemberDefinition> injectTargetList;
		internal int genericParamMax = int.MaxValue;

		public List<TypeReference> ImplementsInterfaces
		{
			get { return implementsInterfaces; }
			set { implementsInterfaces = value; }
		}

		public List<TypeReference> RequiredInterfaces
		{
			get { return requiredInterfaces; }
			set { requiredInterfaces = value; }
		}

		public TypeReference RequiredBaseClass
		{
			get { return requiredBaseClass; }
			set { requiredBaseClass = value; }
		}

		public int GenericParamMin
		{
			get { return genericParamMin; }
			set { genericParamMin = value; }
		}

		public int GenericParamMax
		{
			get { return genericParamMax; }
			set { genericParamMax = value; }
		}

		public List<MemberDefinition> RequiredInTargets
		{
			get { return requiredInTargetList; }
			set { requiredInTargetList = value; }
		}

		public List<MemberDefinition> InjectTargets
		{
			get { return injectTargetList; }
			set { injectTargetList = value; }
		}
	}

	/// <summary>
	/// The alias members share values with the first three, so Ambiguous equals AmbiguousMatch and
	/// so on, and no code can tell an alias from its original.
	/// </summary>
	protected enum MatchErrorKind
	{
		AmbiguousMatch,
		NoMatchingMethod,
		NoMatchingConstructor,
		// CompilerProject's names for them.
		Ambiguous = AmbiguousMatch,
		NoMatch = NoMatchingMethod,
		NotFound = NoMatchingConstructor
	}
}
