/*
 * Type-checks assignments and emits the IL for conditional (null-tested) assignments and numeric
 * conversions. CheckAssignment checks a target and value and may replace the value through its ref
 * parameter: nil becomes a typed null, array literals go through ResolveArrayLiteral, and
 * otherwise implicit conversions are tried, falling back to ConvertForAssignment, which builds
 * user-operator calls with CreateOperatorCall. For a conditional assignment the calls must come in
 * order. BeginConditionalAssignment stores a ConversionInfo with two fresh labels in the target's
 * Data, EmitNullCheck branches to its Tag label when the value is null, and
 * EndConditionalAssignment marks both labels and pushes the default result. EmitNumericConversion
 * maps type codes to conv opcodes.
 */
using System;

namespace App.Codegen {
    using CoreModel;using OpCode = Metadata.OpCode;using LookupFlags = CoreModel.TypeFindMethodsMask;using ConstantValueNode = CodeModel.ConstantInitializer;internal partial class CodeGenerator{
		// ExpressionEmitter's name for EmitNumericConversion (false: no built-in conv applies, the caller falls back);
		// a Single or Double made the other (implicitly: a value cast from either is refused) takes its conv as an integer does.
		internal static bool EmitBuiltinConversion(EmitContext context, TypeReference source, TypeReference target)
		{
			// A null source skips both the source-code guard and the unsigned-widening step in
			// EmitNumericConversion, so only the target's conv is emitted.
			return EmitNumericConversion(context, Helpers.IsFloatKind(source.TypeCode) && Helpers.IsFloatKind(target.TypeCode) ? null : source, target);
		}

		/// <summary>
		/// Attaches a ConversionInfo to the expression's AssignmentTarget, creating it at most
		/// once, and always returns true. An inner target inherits from its outer one only if the
		/// outer's Begin call has already run.
		/// </summary>
		internal static bool BeginConditionalAssignment(EmitContext context, ExpressionRef expression, bool isResolved)
		{
			AssignmentTarget target = expression.Target as AssignmentTarget;
			// When this target's source is itself a conditional target, the inner target gets this
			// one as Previous. That link lets it inherit this target's info and later jump out
			// through its Receiver label.
			if (target != null && target.Source is ExpressionRef)
			{
				ExpressionRef source = (ExpressionRef)target.Source;
				if (source.Target != null && source.Target.ValueKind == ValueKind.AssignmentTarget)
					((AssignmentTarget)source.Target).Previous = target;
			}
			if (target != null)
			{
				ConversionInfo info = target.Data as ConversionInfo;
				// A repeated call finds Data already set and reuses the existing labels instead of
				// defining new ones.
				if (info == null)
				{
					if (target.Previous != null && target.Previous.Data is ConversionInfo)
					{
						// A nested target copies Receiver, Member and IsResolved from the outer
						// info but gets its own Tag and Argument labels.
						info = new ConversionInfo(((ConversionInfo)target.Previous.Data).Receiver, context.Builder.DefineLabel(), context.Builder.DefineLabel(), ((ConversionInfo)target.Previous.Data).Member);
						info.IsResolved = ((ConversionInfo)target.Previous.Data).IsResolved;
					}
					else
					{
						// The outermost target has no Receiver, and its Member is the whole
						// expression, whose type EndConditionalAssignment later uses for the null
						// result.
						info = new ConversionInfo(null, context.Builder.DefineLabel(), context.Builder.DefineLabel(), expression);
						info.IsResolved = isResolved;
					}
					target.Data = info;
				}
			}
			return true;
		}
		/// <summary>
		/// Expects the value to test on the stack and target.Data already set by
		/// BeginConditionalAssignment, because info.Tag is read without a null check. It branches
		/// to Tag when the value is null and otherwise leaves a usable value on the stack.
		/// </summary>
		internal static bool EmitNullCheck(EmitContext context, AssignmentTarget target)
		{
			ConversionInfo info = target.Data as ConversionInfo;
			// One extra slot is counted here. The reference path gives it back after the branch
			// consumes the duplicate; the value-type path leaves it counted.
			context.AdjustStack(1);

			if (target.ExprType.IsValueType)
			{
				// Value types, except generic parameters carrying a reference constraint, are
				// tested through a nullable wrapper. A plain value type T is wrapped as
				// NullableType over T for the getter lookup.
				if ((target.ExprType.Kind != TypeKind.GenericParameter) || !target.ExprType.HasIsReferenceConstraint)
				{
					GenericInstance nullableType = ((target.ExprType.IsNullable) ? ((GenericInstance)target.ExprType) : new NullableType(context.Resolver, context.Resolver.NullableTypeMarker, target.ExprType));

					// The value is parked in a temp so the getters can be called on it twice, once
					// for the test and once to read it.
					int temp = context.Scope.AllocateTemp(nullableType);
					context.Builder.StoreLocal(temp);
					context.Builder.LoadLocal(temp, true);
					MethodList methods = new MethodList();
					nullableType.GetMethods(LookupFlags.All, "GET_HASVALUE", methods);
					// Takes the first GET_HASVALUE found. A false result jumps to Tag with nothing
					// of this value left on the stack.
					context.Builder.EmitCall(RefKind.Direct, context.Module.GetMethodRef(nullableType, methods.GetItem(0)));
					context.Builder.EmitBranch(ScopeKind.IfFalse, info.Tag);
					// Records that a branch to Tag is outstanding, for the rest of the emitter to
					// see.
					context.HasPendingBranch = true;
					methods.Clear();
					context.Builder.LoadLocal(temp, true);
					nullableType.GetMethods(LookupFlags.All, "GET_VALUE", methods);
					// GET_VALUE leaves the unwrapped value on the stack for the member access that
					// follows.
					context.Builder.EmitCall(RefKind.Direct, context.Module.GetMethodRef(nullableType, methods.GetItem(0)));
					context.Scope.ReleaseTemp(temp);
					return true;
				}
			}

			// One copy is consumed by the branch and one stays for the access, so on the null path
			// one copy is still on the stack at Tag.
			context.Builder.Emit(SimpleOpCode.Dup);

			// A generic parameter value is boxed so the branch tests an object reference.
			if (target.ExprType.Kind == TypeKind.GenericParameter)
				context.Builder.EmitBox(context.Module.GetTypeToken(target.ExprType));

			context.Builder.EmitBranch(ScopeKind.IfFalse, info.Tag);
			context.HasPendingBranch = true;
			context.AdjustStack(-1);
			return true;
		}
		/// <summary>
		/// Closes the conditional started by BeginConditionalAssignment; it does nothing without a
		/// ConversionInfo. The non-null result falls through to Argument, and the null path lands
		/// at Tag and pushes a default before reaching Argument.
		/// </summary>
		internal static bool EndConditionalAssignment(EmitContext context, ExpressionRef expression, bool keepValue)
		{
			AssignmentTarget target = expression.Target as AssignmentTarget;
			if (target != null)
			{
				ConversionInfo info = target.Data as ConversionInfo;
				if (info != null)
				{
					TypeReference resultType = context.Resolver.GetArgumentType(context.Scope, expression as ExpressionNode);
					// No result type: Tag only discards the leftover reference copy and no value
					// is produced.
					if (resultType == null)
					{
						context.Builder.EmitBranch(ScopeKind.Always, info.Argument);
						context.Builder.MarkLabel(info.Tag);
						if (!target.ExprType.IsValueType)
							context.Builder.Emit(SimpleOpCode.Pop);

						context.Builder.MarkLabel(info.Argument);
					}
					else
					{
						TypeReference innerType = resultType;
						ExpressionNode savedTarget = expression.Target;
						// For a call the node's own type is used. Otherwise Target is cleared
						// briefly so the resolver types the bare access, and then restored.
						if (expression is CallNode)
						{
							innerType = ((CallNode)expression).ExprType;
						}
						else
						{
							expression.Target = null;
							innerType = context.Resolver.GetArgumentType(context.Scope, expression as ExpressionNode);
							expression.Target = savedTarget;
						}
						// Example: the member yields int while the whole expression is typed int?.
						// The int is wrapped with the nullable's implicit operator whose single
						// parameter is a generic parameter.
						if (resultType.IsNullable && !innerType.IsNullable)
						{
							MethodList operators = new MethodList();
							resultType.GetStaticMethods(LookupFlags.All, "OP_IMPLICIT", operators);
							// Filters backwards so RemoveAt does not shift entries not yet
							// visited; the first survivor is called.
							for (int index = operators.Count - 1; index >= 0; index--)
							{
								if (operators.GetItem(index).ParameterCount != 1 || operators.GetItem(index).GetParameter(0).Type.Kind != TypeKind.GenericParameter)
									operators.RemoveAt(index);
							}
							context.Builder.EmitCall(RefKind.Direct, context.Module.GetMethodRef(resultType as GenericInstance, operators.GetItem(0)));
						}
						if (keepValue)
						{
							// With keepValue the result goes through a temp and is loaded back
							// with the same true flag EmitNullCheck uses before calling getters.
							int valueTemp = context.Scope.AllocateTemp(resultType);
							context.Builder.StoreLocal(valueTemp);
							context.Builder.LoadLocal(valueTemp, true);
							context.Scope.ReleaseTemp(valueTemp);
						}

						context.Builder.EmitBranch(ScopeKind.Always, info.Argument);
						context.Builder.MarkLabel(info.Tag);
						// Mirrors EmitNullCheck: only its reference path leaves a copy on the
						// stack at Tag, so only that case pops here.
						if (!target.ExprType.IsValueType || (target.ExprType.Kind == TypeKind.GenericParameter && target.ExprType.HasIsReferenceConstraint))
							context.Builder.Emit(SimpleOpCode.Pop);

						// The null result is typed by Member, which for the outermost target is
						// the whole expression.
						resultType = context.Resolver.GetArgumentType(context.Scope, info.Member as ExpressionNode);
						if (resultType != null)
						{
							if (resultType.IsNullable)
							{
								// initobj on a fresh temp yields an empty nullable (HasValue
								// false) as the null result. A non-nullable type gets ldnull
								// instead.
								int defaultTemp = context.Scope.AllocateTemp(resultType);
								context.AdjustStack(1);
								context.Builder.LoadLocal(defaultTemp, true);
								context.Builder.EmitInitObj(context.Module.GetTypeToken(resultType));
								context.AdjustStack(-1);
								context.Builder.LoadLocal(defaultTemp, keepValue || info.IsResolved);
								context.Scope.ReleaseTemp(defaultTemp);
							}
							else
							{
								context.Builder.EmitLoadNull();
							}
						}

						// A nested target leaves through the Receiver label it inherited from the
						// outer target's info.
						if (target.Previous != null && target.Previous.Data is ConversionInfo)
						{
							context.Builder.EmitBranch(ScopeKind.Always, info.Receiver);
						}

						context.Builder.MarkLabel(info.Argument);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Walks unary operands, both binary sides and call arguments, matching leaf local,
		/// parameter and field references with AreSameConstant. Example: with reference b, a + f(b)
		/// reaches f's argument b and returns true. Null and other node kinds give false.
		/// </summary>
		internal static bool ContainsReference(ExpressionNode expression, ExpressionNode reference)
		{
			if (expression == null)
				return false;

			if (expression.ValueKind == ValueKind.Unary)
			{
				if (ContainsReference(((UnaryNode)expression).Operand, reference))
					return true;
			}
			else
			{
				if (expression.ValueKind == ValueKind.Binary)
				{
					if (ContainsReference(((BinaryNode)expression).Left, reference) || ContainsReference(((BinaryNode)expression).Right, reference))
						return true;
				}
				else if (expression.ValueKind == ValueKind.LocalRef || expression.ValueKind == ValueKind.ParamRef || expression.ValueKind == ValueKind.FieldRef)
				{
					if (SymbolHelper.AreSameConstant(expression, reference))
						return true;
				}
				else if (expression.ValueKind == ValueKind.Call)
				{
					for (int i = 0; i < ((CallNode)expression).Arguments.ItemCount; i++)
					{
						if (ContainsReference(((CallNode)expression).Arguments[i].Value, reference))
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns false after reporting an error, or true with value possibly replaced by a
		/// converted node. Wrapper targets are unwrapped first.
		/// </summary>
		internal static bool CheckAssignment(EmitContext context, ExpressionNode target, ref ExpressionNode value)
		{
			if (target == null || value == null)
				return false;

			if (target.ValueKind == ValueKind.Wrapper)
			{
				return CheckAssignment(context, ((ExpressionWrapper)target).Inner.Value, ref value);
			}
			TypeReference targetType = context.Resolver.GetArgumentType(context.Scope, target);
			TypeReference valueType = context.Resolver.GetArgumentType(context.Scope, value);
			// Modified types are stripped down to their actual type, except integer ranges, which
			// keep their modifier.
			while (targetType != null && targetType.Kind == TypeKind.Modified && !targetType.IsIntegerRange)
			{
				targetType = ((ModifiedType)targetType).ModActualType;
			}
			while (valueType != null && valueType.Kind == TypeKind.Modified && !valueType.IsIntegerRange)
			{
				valueType = ((ModifiedType)valueType).ModActualType;
			}
			// A pinned local may be assigned once: the first assignment marks it, and a second one
			// reports an error. A constant stored into it is kept unfolded.
			if (target.ValueKind == ValueKind.LocalRef)
			{
				AttributeSpec local = context.Scope.Locals[((ConstantHandle)target).Index];
				if (local.IsPinned)
				{
					if (value.ValueKind == ValueKind.Const)
						((ConstNode)value).CanFold = false;
					if (local.IsAssigned)
					{
						context.Resolver.ReportError(target, OpCode.GenPinnedVariableCanOnlyBeSetOnce, "");
						return false;
					}
					local.IsAssigned = true;
				}
			}
			// nil assigned to a nullable target becomes an empty NullableExpr of the target type
			// at the same source location.
			if (targetType != null && targetType.IsNullable && value.ValueKind == ValueKind.Nil)
			{
				NullableExpr nullValue = new NullableExpr(targetType);
				nullValue.Location.CopyFrom(value.Location);
				value = nullValue;
				return true;
			}
			// Array literals need a known target. A set target that accepts the elements simply
			// types the literal as the set; anything else goes through ResolveArrayLiteral.
			if (value.ValueKind == ValueKind.ArrayLiteral)
			{
				if (targetType == null)
				{
					context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COInlineArray + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COUnknownType);
					return false;
				}
				if (targetType.IsSet > 0 && (context.Resolver.CanPassArguments(context.Scope, (ArrayExpression)value, targetType, null)))
				{
					((ArrayExpression)value).Type = targetType;
				}
				else
				{
					value = ResolveArrayLiteral(context, targetType, (ArrayExpression)value);
					if (value == null)
					{
						return false;
					}
				}
			}
			else
			{
				// Either type is unknown, so only the special value shapes below can succeed;
				// every other case reports a mismatch.
				if (targetType == null || valueType == null)
				{
					// A new-array expression into a reference type needs an array target with a
					// matching bound count and element type.
					if (value.ValueKind == ValueKind.NewArray && targetType != null && !targetType.IsValueType)
					{
						if (!targetType.IsArray)
						{
							context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
							return false;
						}
						if (targetType != null && targetType.Kind == TypeKind.StaticArray)
						{
							if (((ArrayAccessNode)value).Bounds.ItemCount == ((ArrayType)targetType).LowBounds.Length - ((ArrayType)targetType).HighBounds.Length)
							{
								if ((OverloadResolver.TypesMatch(targetType.SubType, ((ArrayAccessNode)value).Type.SubType, false)))
								{
									return true;
								}
								context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, "new " + SymbolHelper.GetDisplayTypeName(((ArrayAccessNode)value).Type.SubType) + "[...]|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
								return false;
							}
							context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
							return false;
						}
						if (((ArrayAccessNode)value).Bounds.ItemCount == targetType.ArrayDim)
						{
							if ((OverloadResolver.TypesMatch(targetType.SubType, ((ArrayAccessNode)value).Type, false)))
							{
								return true;
							}
							context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, "new " + SymbolHelper.GetDisplayTypeName(((ArrayAccessNode)value).Type.SubType) + "[...]|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
							return false;
						}
						context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
						return false;
					}
					if (value.ValueKind == ValueKind.Nil && targetType != null)
					{
						// nil is accepted by reference types, by codes 15 and 16 (which
						// EmitNumericConversion turns into conv.i and conv.u), and by
						// reference-constrained generic parameters.
						if (!targetType.IsValueType || targetType.TypeCode == 16 || targetType.TypeCode == 15 || (targetType.Kind == TypeKind.GenericParameter && targetType.HasIsReferenceConstraint))
						{
							// A generic parameter gets a typed NullableExpr; pointers and the two
							// codes get NilPointer; any other type gets NilReference.
							if (targetType.Kind == TypeKind.GenericParameter)
							{
								NullableExpr nullValue = new NullableExpr(targetType);
								nullValue.Location.CopyFrom(value.Location);
								value = nullValue;
							}
							else if (targetType.IsUnmanagedPtr || targetType.IsValueType)
							{
								((LiteralNode)value).Type = LiteralKind.NilPointer;
							}
							else
							{
								((LiteralNode)value).Type = LiteralKind.NilReference;
							}
							return true;
						}
					}
					// The same rules apply when the nil literal is on the target side, typed from
					// the value's type instead.
					if (target.ValueKind == ValueKind.Nil && valueType != null)
					{
						if (!valueType.IsValueType || valueType.TypeCode == 16 || valueType.TypeCode == 15)
						{
							if (valueType.IsUnmanagedPtr || valueType.IsValueType)
							{
								if (valueType.Kind != TypeKind.GenericParameter)
								{
									((LiteralNode)target).Type = LiteralKind.NilPointer;
								}
								else
								{
									((LiteralNode)target).Type = LiteralKind.NilReference;
								}
							}
							else
							{
								((LiteralNode)target).Type = LiteralKind.NilReference;
							}
							return true;
						}
					}
					// A type name assigned to a metaclass-typed target becomes a read of that
					// metaclass's INSTANCE field. Without that field the mismatch error below is
					// reported.
					if (value.ValueKind == ValueKind.TypeReference && targetType != null && (targetType.IsMetaClassFor != null))
					{
						valueType = ((LocalVariableExpression)value).ResolvedType;
						if (valueType != null && valueType.MetaClass != null && targetType.IsCompatibleWith(valueType.MetaClass, null))
						{
							FieldAccessExpression fieldAccess = new FieldAccessExpression();
							fieldAccess.Type = valueType.MetaClass;
							fieldAccess.Field = valueType.MetaClass.GetVar(LookupFlags.All, "INSTANCE");
							if (fieldAccess.Field != null)
							{
								fieldAccess.Type = fieldAccess.Field.FieldType;
								fieldAccess.Location.CopyFrom(value.Location);
								value = fieldAccess;
								return true;
							}
						}
						else
						{
							context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, SymbolHelper.GetDisplayTypeName(valueType) + "|" + SymbolHelper.GetDisplayTypeName(targetType.IsMetaClassFor));
							return false;
						}
					}
					context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
					return false;
				}
				if (targetType != null && targetType.IsSet > 0 && value.ValueKind == ValueKind.ArrayLiteral)
				{
					return true;
				}
				// Implicit conversion is skipped when either side is an enum. A null result from
				// the resolver fails the check.
				if (!targetType.IsEnum && !valueType.IsEnum)
				{
					value = context.Resolver.ApplyImplicitConversion(context.Scope, value, targetType);
				}
				if (value == null)
				{
					return false;
				}
				// If the types are still incompatible, ConvertForAssignment tries user-defined
				// implicit operators and may replace value again.
				if (!context.Resolver.IsCompatible(targetType, valueType, null, false))
				{
					if (!ConvertForAssignment(context, target, ref value, targetType, valueType))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Types an array literal against its target and returns it, a converted node, or null
		/// after an error. Example: a sequence-of-int target becomes int[], so each element is
		/// checked against int.
		/// </summary>
		internal static ExpressionNode ResolveArrayLiteral(EmitContext context, TypeReference targetType, ArrayExpression array)
		{
			bool isParallel = false;
			if (targetType != null && context.Resolver.SequenceType != null && targetType.GenInstType == context.Resolver.SequenceType)
			{
				targetType = targetType.GetGenInstParam(0).GetAsSimpleArray();
			}
			// A parallel-enumerable target is resolved like a plain array and converted at the
			// end.
			if (targetType != null && context.Resolver.ParallelEnumerableType != null && targetType.GenInstType == context.Resolver.ParallelEnumerableType)
			{
				isParallel = true;
				targetType = targetType.GetGenInstParam(0).GetAsSimpleArray();
			}
			if (!targetType.IsArray && !context.Resolver.IsCompatible(targetType, context.Resolver.FTArrayTypeDef))
			{
				context.Resolver.ReportError(array, OpCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COInlineArray + "|" + SymbolHelper.GetDisplayTypeName(targetType));
				return null;
			}
			// A target that is merely compatible with the array type definition gets the literal
			// typed as an array of the object type.
			if (!targetType.IsArray)
			{
				array.Type = context.Resolver.FObjectTypeDef.GetAsSimpleArray();
			}
			else
			{
				array.Type = targetType;
			}
			bool succeeded = true;
			if (targetType.Kind != TypeKind.StaticArray)
			{
				for (int i = 0; i < array.ItemCount; i++)
				{
					if (array[i].ValueKind == ValueKind.ArrayLiteral)
					{
						// Nested literals are resolved recursively against a dynamic array's
						// element type, otherwise against the object type. A failure is remembered
						// but the loop goes on.
						array[i] = ResolveArrayLiteral(context, (targetType.Kind == TypeKind.DynamicArray) ? ((ArrayTypeBase)targetType).ElementType : context.Resolver.FObjectTypeDef, (ArrayExpression)array[i]);
						if (array[i] == null)
						{
							succeeded = false;
						}
					}
					if (!((context.Resolver.IsCompatible(array.Type.SubType, context.Resolver.GetArgumentType(context.Scope, array[i])))))
					{
						// An incompatible element is an error, except nil into an element that is
						// not a value type.
						if (array[i].ValueKind != ValueKind.Nil || array.Type.SubType.IsValueType)
						{
							context.Resolver.ReportError(array[i], OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, array[i]) + "|" + SymbolHelper.GetDisplayTypeName(array.Type.SubType));
							return null;
						}
					}
				}
			}
			if (succeeded && isParallel)
			{
				ExpressionNode result = array;
				if (!(context.Resolver.ApplyConversion(context.Scope, ref result, targetType.SubType)))
				{
					return null;
				}
				return result;
			}
			if (!succeeded)
			{
				return null;
			}
			return array;
		}
		/// <summary>
		/// Builds a one-argument call of operatorMethod on ownerType. The parameter and result
		/// types are instantiated against ownerType so a generic owner's parameters are
		/// substituted. A null method yields null.
		/// </summary>
		internal static ExpressionNode CreateOperatorCall(OverloadResolver resolver, MethodDefinition method, MethodSymbol operatorMethod, ExpressionNode value, TypeReference ownerType)
		{
			CallNode call = new CallNode();
			call.Location.CopyFrom(value.Location);
			ArgumentSlot argument = call.Arguments.AddNew();
			call.Method = operatorMethod;
			call.InstanceType = ownerType;
			if (call.Method == null)
			{
				return null;
			}
			argument.ParameterType = resolver.InstantiateType(ownerType, null, call.Method.GetParameter(0).Type);
			argument.Value = value;
			call.ExprType = resolver.InstantiateType(ownerType, null, call.Method.Result.Type);
			return call;
		}
		/// <summary>
		/// Last conversion step for CheckAssignment and InsertConversion. It returns true with
		/// value rewritten, or false after reporting an error.
		/// </summary>
		internal static bool ConvertForAssignment(EmitContext context, ExpressionNode target, ref ExpressionNode value, TypeReference targetType, TypeReference valueType)
		{
			if (targetType == null || valueType == null)
			{
				context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
				return false;
			}
			// A code-1 target fed from a nullable of code 1 becomes a call to the parameterless
			// GETVALUEORDEFAULT on the value.
			if (targetType.TypeCode == 1 && valueType.IsNullable && valueType.GetGenInstParam(0).TypeCode == 1)
			{
				MethodList methods = new MethodList();
				context.Resolver.NullableTypeMarker.GetMethods(LookupFlags.All, "GETVALUEORDEFAULT", methods);
				for (int index = methods.Count - 1; index >= 0; index--)
				{
					if (methods.GetItem(index).ParameterCount != 0)
					{
						methods.RemoveAt(index);
					}
				}
				CallNode call = new CallNode();
				call.Location.CopyFrom(value);
				call.Instance = value;
				call.InstanceType = valueType;
				call.ExprType = targetType;
				call.CallType = CallKind.Normal;
				call.Method = methods.GetItem(0);
				value = call;
				return true;
			}
			// A future assigned to a non-future, non-delegate target is unwrapped, and the
			// unwrapped type must be known.
			if (valueType.IsFuture && !targetType.IsFuture && !targetType.IsDelegate)
			{
				if (targetType.Kind != TypeKind.GenericInstance || !targetType.GenInstType.IsDelegate)
				{
					value = context.Resolver.UnwrapFuture(context.Scope, value, valueType);
					if (value == null)
					{
						return false;
					}
					valueType = context.Resolver.GetArgumentType(context.Scope, value);
					if (valueType == null)
					{
						context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
						return false;
					}
					return true;
				}
			}
			// Nullable to nullable with compatible underlying types is wrapped in a lifted unary
			// node typed as the target.
			if (targetType.IsNullable && valueType.IsNullable && context.Resolver.IsCompatible(targetType.GetGenInstParam(0), valueType.GetGenInstParam(0), null))
			{
				UnaryNode lifted = new UnaryNode();
				lifted.ResolvedType = targetType;
				lifted.IsLifted = true;
				lifted.Operand = value;
				lifted.Operand.Location.CopyFrom(value.Location);
				value = lifted;
				return true;
			}
			MethodList operators = new MethodList();
			targetType.GetUnOperators(UnaryOperatorKind.Implicit, operators);
			// Operators found on the target come first, so any index at or above this count
			// belongs to the value's type. Both cost pass and call use that split to pick the
			// owner.
			int targetOperatorCount = operators.Count;
			valueType.GetUnOperators(UnaryOperatorKind.Implicit, operators);
			int[] costs = new int[operators.Count];
			bool found = false;
			for (int index = operators.Count - 1; index >= 0; index--)
			{
				MethodSymbol operatorMethod = operators.GetItem(index);
				TypeReference ownerType = ((index >= targetOperatorCount) ? valueType : targetType);
				// The operator's result must match the target exactly, while its parameter need
				// only accept the value's type.
				if (OverloadResolver.TypesMatch(context.Resolver.InstantiateType(ownerType, null, operatorMethod.Result.Type), targetType, false))
				{
					if ((context.Resolver.IsCompatible(context.Resolver.InstantiateType(ownerType, null, operatorMethod.GetParameter(0).Type), valueType)))
					{
						costs[index] = context.Resolver.GetConversionCost(context.Resolver.InstantiateType(ownerType, null, operatorMethod.GetParameter(0).Type), valueType, null);
						found = true;
						if (costs[index] < 0)
						{
							// A negative cost on a usable operator is replaced by 65536, so it
							// ranks last but stays selectable; -1 marks an unusable one.
							costs[index] = 65536;
						}
					}
					else
					{
						costs[index] = -1;
					}
				}
				else
				{
					costs[index] = -1;
				}
			}
			if (found)
			{
				// Keeps the lowest non-negative cost, with ties going to the earlier index.
				// Example: costs [-1, 3, 1] start at -1, take 3 at index 1, then 1 at index 2.
				int bestCost = costs[0];
				int bestIndex = 0;
				for (int i = 1; i < costs.Length; i++)
				{
					if (costs[i] >= 0 && (costs[i] < bestCost || bestCost == -1))
					{
						bestIndex = i;
						bestCost = costs[i];
					}
				}
				ExpressionNode converted = CreateOperatorCall(context.Resolver, context.Scope, operators.GetItem(bestIndex), value, (bestIndex >= targetOperatorCount) ? valueType : targetType);
				if (converted == null)
				{
					return false;
				}
				value = converted;
				return true;
			}
			// The error code tells whether an explicit conversion would have worked.
			if (context.Resolver.HasCompatibleConversion(targetType, valueType, false))
			{
				context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssignExplicitExists, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
			}
			else
			{
				context.Resolver.ReportError(value, OpCode.GenTypeMismatchAssign, context.Resolver.GetExpressionTypeName(context.Scope, value) + "|" + context.Resolver.GetExpressionTypeName(context.Scope, target));
			}
			return false;
		}
		/// <summary>
		/// Only a constant (possibly inside a by-ref argument) of kind 2 assigned to code 13 is
		/// rewritten in place. Its character becomes a one-character string typed as the string
		/// type definition, and the method returns true only then.
		/// </summary>
		internal static bool ConvertCharConstant(EmitContext context, TypeReference targetType, ExpressionNode value)
		{
			if (value.ValueKind == ValueKind.ByRef)
			{
				return ConvertCharConstant(context, targetType, ((ByRefArgument)value).Inner);
			}
			if (value.ValueKind != ValueKind.Constant)
			{
				return false;
			}
			if (targetType == null)
			{
				return false;
			}
			if (targetType.TypeCode == 13 && ((ConstantValueNode)value).Value.Kind == 2)
			{
				char character = ((ConstantValueNode)value).Value.CharValue;
				((ConstantValueNode)value).Value.ResolvedType = context.Resolver.FStringTypeDef;
				((ConstantValueNode)value).Value.StringValue = new string(character, 1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false without emitting anything for an unsupported source, or for target codes
		/// 13, 14 and unknown codes. Otherwise it emits the target's conv and returns true.
		/// </summary>
		private static bool EmitNumericConversion(EmitContext context, TypeReference sourceType, TypeReference targetType)
		{
			if (sourceType != null &&
				!SymbolHelper.IsIntegerTypeCode(sourceType.TypeCode) &&
				sourceType.TypeCode != 203 &&
				sourceType.TypeCode != 15 &&
				sourceType.TypeCode != 16 &&
				sourceType.TypeCode != 2 &&
				sourceType.TypeCode != 1)
			{
				return false;
			}
			// Code 203 is converted as its SubType, falling back to conv.i4 if that is code 203 as
			// well.
			if (targetType.TypeCode == 203)
			{
				targetType = targetType.SubType;
			}
			// A UInt32 (UIntPtr) widens without its sign (conv.u8) into 64 bits or a real; any other value with its sign (conv.i8, a UInt64 too).
			if (sourceType != null && (sourceType.TypeCode == 8 || sourceType.TypeCode == 16) && targetType.TypeCode >= 9 && targetType.TypeCode <= 12)
				context.Builder.EmitConvert(ConvOpCode.ConvU8);
			// Example: source code 8 into target code 9 emits conv.u8, then conv.i8.
			switch (targetType.TypeCode)
			{
				case 12:
					context.Builder.EmitConvert(ConvOpCode.ConvR8);
					break;
				case 11:
					context.Builder.EmitConvert(ConvOpCode.ConvR4);
					break;
				case 3:
				case 1:
					context.Builder.EmitConvert(ConvOpCode.ConvI1);
					break;
				case 4:
					context.Builder.EmitConvert(ConvOpCode.ConvU1);
					break;
				case 5:
					context.Builder.EmitConvert(ConvOpCode.ConvI2);
					break;
				case 2:
					context.Builder.EmitConvert(ConvOpCode.ConvChar);
					break;
				case 6:
					context.Builder.EmitConvert(ConvOpCode.ConvU2);
					break;
				case 7:
					context.Builder.EmitConvert(ConvOpCode.ConvI4);
					break;
				case 8:
					context.Builder.EmitConvert(ConvOpCode.ConvU4);
					break;
				case 9:
				case 10:
					context.Builder.EmitConvert(ConvOpCode.ConvI8);
					break;
				case 15:
					context.Builder.EmitConvert(ConvOpCode.ConvI);
					break;
				case 16:
					context.Builder.EmitConvert(ConvOpCode.ConvU);
					break;
				case 13:
				case 14:
					return false;
				default:
					if (targetType.TypeCode == 203)
					{
						context.Builder.EmitConvert(ConvOpCode.ConvI4);
						break;
					}
					return false;
			}
			return true;
		}

		/// <summary>ILMethods' name for ConvertForAssignment: the value made the parameter's type.</summary>
		internal static bool InsertConversion(EmitContext context, ExpressionNode target, ref ExpressionNode value, TypeReference targetType, TypeReference valueType)
		{
			return ConvertForAssignment(context, target, ref value, targetType, valueType);
		}
	}
}
