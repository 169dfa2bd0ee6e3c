/*
 * Resolves expression trees in place. Each node's children are resolved first through recursive
 * calls; then the node itself is typed, folded to a constant or rewritten into another node, and
 * the caller's reference is replaced with whatever node results. Unary and binary operators go
 * first to the dynamic builders when an operand is dynamic, then to the project's operator
 * binders, and only fall back to the built-in rules here when binding reports Unresolved. Constant
 * operands are retyped through TryConvertConstant and combined with the ConstantValue operations.
 * A folded constant node keeps the tree it replaced in its Expression. Problems are reported to
 * the project as diagnostics; a false return or a set HasFatalError marks failure, and node kinds
 * not handled here are passed to ValueResolver.
 */
namespace FrontEnd {
  using System;
  using Metadata;
  using System.Diagnostics;

  /// <summary>
  /// Holds only static members; the private constructor below keeps the class from being
  /// instantiated.
  /// </summary>
  internal class ExpressionResolver2 {

    private ExpressionResolver2() {
    }

    /// <summary>
    /// Returns true when the expression resolved, but the node in expression may be swapped for a
    /// different one (a constant, an Assigned test, a dynamic call, a conditional, a typed nil
    /// literal), so callers must store the ref back. expectedType is passed down only to range
    /// bounds, In members and ValueResolver. Operator operands are resolved with no expected type,
    /// and inline array elements use the array's own ElementType. Some branches only set
    /// project.HasFatalError and still return true, so callers need to check that flag as well as
    /// the result.
    /// </summary>
    internal static bool ResolveExpression(CompilerProject project, ScopeContext scope, ref CoreModel.ExpressionNode expression, CoreModel.TypeReference expectedType) {
      // A null expression counts as resolved and is left null.
      if (expression == null) {
        return true;
      }
      // Locals are declared once and shared by all switch branches. current is the scratch
      // reference each child is resolved through before it is written back into its parent, and it
      // is reused for replacement nodes later on.
      CoreModel.ExpressionNode current;
      CoreModel.TypeReference type;
      CoreModel.ConstantValue constant;
      int memberCount, i, elementCount, j;
      CoreModel.UnaryNode unary;
      ExpressionBuilder builder, unaryBuilder;
      bool lifted;
      CoreModel.BinaryNode binary;
      CoreModel.TypeReference rightType;
      CoreModel.BinaryNode flagsTest;
      CoreModel.UnaryNode check;
      CoreModel.TypeReference leftOperandType, rightOperandType;
      CoreModel.ExpressionNode leftInvoke;
      bool isDynamic;
      CoreModel.ExpressionNode rightInvoke;
      ExpressionBuilder convertBuilder;
      ExpressionBuilder binaryBuilder;
      // The branch is chosen from the node's ValueKind, and the cast that follows in each case
      // depends on that kind matching the node's class.
      switch (expression.ValueKind) {
        case CoreModel.ValueKind.In:
          // Each member of an In list is resolved with the caller's expected type. A failing
          // member sets HasFatalError, but the loop goes on so every member is checked, and this
          // case still returns true. The Binary branch below builds this node kind for x in [..]
          // lists.
          for (memberCount = ((Prirara.Compiler.MemberAccessExpression)expression).Member.Count, i = 0; i < memberCount; i++) {
            current = ((Prirara.Compiler.MemberAccessExpression)expression).Member[i];
            // The member is only replaced when resolution succeeded; on failure the old member
            // stays in the list.
            if (ResolveExpression(project, scope, ref current, expectedType)) {
              ((Prirara.Compiler.MemberAccessExpression)expression).Member[i] = current;
            } else {
              project.HasFatalError = true;
            }
          }
          break;
        case CoreModel.ValueKind.Range:
          // A null bound (either side of the range) is skipped and written back unchanged as null.
          // A failing bound sets HasFatalError and is not written back, and the right bound is
          // still resolved.
          current = ((CoreModel.BinaryExpression)expression).Left;
          if (current != null && !ResolveExpression(project, scope, ref current, expectedType)) {
            project.HasFatalError = true;
          } else {
            ((CoreModel.BinaryExpression)expression).Left = current;
          }
          // The right bound is handled the same way as the left one, independently of whether the
          // left failed.
          current = ((CoreModel.BinaryExpression)expression).Right;
          if (current != null && !ResolveExpression(project, scope, ref current, expectedType)) {
            project.HasFatalError = true;
          } else {
            ((CoreModel.BinaryExpression)expression).Right = current;
          }
          break;
        case CoreModel.ValueKind.Assignment:
          // Unlike the list cases, a failing target expression returns false at once rather than
          // only setting HasFatalError.
          current = ((CoreModel.AssignmentTarget)expression).Expression;
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          ((CoreModel.AssignmentTarget)expression).Expression = current;
          break;
        case CoreModel.ValueKind.InlineArray:
          // Elements are resolved against the array's ElementType, not the caller's expectedType.
          // A failing element sets HasFatalError and the remaining elements are still resolved.
          for (elementCount = ((CoreModel.ArrayExpression)expression).Count, j = 0; j < elementCount; j++) {
            current = ((CoreModel.ArrayExpression)expression)[j];
            if (ResolveExpression(project, scope, ref current, ((CoreModel.ArrayExpression)expression).ElementType)) {
              ((CoreModel.ArrayExpression)expression)[j] = current;
            } else {
              project.HasFatalError = true;
            }
          }
          break;
        case CoreModel.ValueKind.Unary:
          // The operand is resolved before the operator, because its type drives every rule below.
          unary = (CoreModel.UnaryNode)expression;
          current = unary.Operand;
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          unary.Operand = current;
          // type is null when the operand has no type of its own, which the Cast rule below
          // handles for inline arrays, anonymous methods and nil.
          type = project.GetArgumentType(scope.CallContext, unary.Operand);
          // An operand of error dynamic type drops the unary node; the operand alone is returned
          // as resolved.
          if (type != null && type.IsDynamic) {
            if (type.IsErrorDynamic) {
              expression = unary.Operand;
              return true;
            }
            // Assigned and AddressOf on a dynamic operand fall out of this switch and continue to
            // the normal binding below. Cast and As are built as a dynamic conversion, with the
            // last argument true only for As. Every other operator is built as a dynamic unary
            // call. A missing dynamic resolver, or a null node from the builder, is a failure.
            switch (unary.Operator) {
              case CoreModel.OperatorKind.Assigned:
                break;
              case CoreModel.OperatorKind.AddressOf:
                break;
              case CoreModel.OperatorKind.Cast:
              case CoreModel.OperatorKind.As:
                builder = project.GetDynamicResolver();
                if (builder == null) {
                  return false;
                }
                expression = builder.BuildConvertExpression(scope, unary.Operand, unary.Type, unary.Operator == CoreModel.OperatorKind.As);
                return !(expression == null);
              default:
                unaryBuilder = project.GetDynamicResolver();
                if (unaryBuilder == null) {
                  return false;
                }
                expression = unaryBuilder.BuildUnaryExpression(scope, unary.Operand, unary.Operator);
                return !(expression == null);
            }
          }
          // BindUnaryOperator receives current, which still holds the resolved operand, and on
          // Resolved leaves the replacement node in it. Failed means a matching operator was found
          // but reported an error. Unresolved falls through to the built-in rules. Any other
          // result leaves the unary node as it is and returns true.
          switch (project.BindUnaryOperator(scope, unary.Type, unary.Operand, ref current, unary.Operator)) {
            case CoreModel.ResolveResult.Resolved: // Operator found, all good
              expression = current;
              break;
            case CoreModel.ResolveResult.Failed: // operator found, but there was compile error.
              return false;
            case CoreModel.ResolveResult.Unresolved: // manual resolve
              // A nullable operand lifts the operator, except for Assigned and AddressOf. The
              // rules below then work on the underlying type (generic argument 0). For example, a
              // nullable of kind 7 is checked as kind 7, and the result is wrapped back into a
              // nullable after the switch.
              lifted = false;
              if (type != null && type.IsNullable && unary.Operator != CoreModel.OperatorKind.Assigned && unary.Operator != CoreModel.OperatorKind.AddressOf) {
                lifted = true;
                unary.IsLifted = true;
                type = type.GetGenInstParam(0);
              }
              switch (unary.Operator) {
                // Unary plus accepts only kinds 3, 5, 7, 9, 11 and 12. The result has the
                // operand's own, unwrapped type. Every other kind, or an operand with no type, is
                // reported against the CONumber resource.
                case CoreModel.OperatorKind.Plus:
                  if (type != null) {
                    switch (type.TypeCode) {
                      case 3:
                      case 5:
                      case 7:
                      case 9:
                      case 11:
                      case 12:
                        // A constant operand needs no change for plus. The constant node takes the
                        // unary node's place, and its Expression keeps the unary node (still held
                        // in expression at this point).
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        // type is the unwrapped type here, so for a lifted operand the wrap after
                        // the switch turns the result back into a nullable.
                        unary.Type = type;
                        unary.IsLifted = lifted;
                        break;
                      default:
                        project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(type) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                        return false;
                    }
                  } else {
                    // An operand with no type is reported as COVoid against CONumber.
                    project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                    return false;
                  }
                  break;
                case CoreModel.OperatorKind.Assigned:
                  // Assigned always yields FBooleanTypeDef, and the Not built for nil comparisons uses
                  // FBooleanTypeDef too. An operand with no type is reported against Object.
                  if (type != null) {
                    unary.Type = project.FBooleanTypeDef;
                  } else {
                    project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|Object");
                    return false;
                  }
                  break;
                // Negation of a constant folds it in place: Negate is called with the value as its
                // own target, and the constant node replaces the unary. For kinds 4, 6, 8 and 10
                // the constant is first moved to another type, chosen by whether the value fits
                // the next lower kind code.
                case CoreModel.OperatorKind.Negate:
                  if (type != null) {
                    switch (type.TypeCode) {
                      // Worked case: a kind 4 constant whose value CanConvertTo(3) is retyped to
                      // FSByteTypeDef and then negated. Any other value goes to FInt16TypeDef
                      // first.
                      case 4:
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                          // The retyping happens before Negate, so the negated value is held in
                          // the chosen wider or signed type rather than in kind 4.
                          if (((CodeModel.ConstantInitializer)unary.Operand).Value.CanConvertTo(3)) {
                            TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FSByteTypeDef);
                          } else {
                            TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt16TypeDef);
                          }
                          ((CodeModel.ConstantInitializer)unary.Operand).Value.Negate(((CodeModel.ConstantInitializer)unary.Operand).Value);
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        break;
                      // The same widening for kind 6: Int64 when it fits kind 5, otherwise
                      // FInt32TypeDef.
                      case 6:
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                          if (((CodeModel.ConstantInitializer)unary.Operand).Value.CanConvertTo(5)) {
                            TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt16TypeDef);
                          } else {
                            TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt32TypeDef);
                          }
                          ((CodeModel.ConstantInitializer)unary.Operand).Value.Negate(((CodeModel.ConstantInitializer)unary.Operand).Value);
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        break;
                      // Kind 8 is only folded when the operand is not lifted. It is widened to
                      // FInt32TypeDef when it fits kind 7, otherwise to UInt64.
                      case 8:
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          if (!lifted) {
                            ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                            if (((CodeModel.ConstantInitializer)unary.Operand).Value.CanConvertTo(7)) {
                              TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt32TypeDef);
                            } else {
                              TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt64TypeDef);
                            }
                            ((CodeModel.ConstantInitializer)unary.Operand).Value.Negate(((CodeModel.ConstantInitializer)unary.Operand).Value);
                            expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                          }
                        }
                        break;
                      // A kind 10 constant is always moved to FInt64TypeDef before negation. A
                      // value that does not convert is reported against Number and marked through
                      // HasFatalError instead of returning false, so resolution goes on.
                      case 10:
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          if (!lifted) {
                            ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                            // TryConvertConstant changes the value in place and reports whether a
                            // rule matched; here its result decides the diagnostic.
                            if (!TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, project.FInt64TypeDef)) {
                              project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|Number");
                              project.HasFatalError = true;
                            }
                            ((CodeModel.ConstantInitializer)unary.Operand).Value.Negate(((CodeModel.ConstantInitializer)unary.Operand).Value);
                            expression = unary.Operand;
                          }
                        }
                        break;
                      // Kinds 3, 5, 7, 9, 11 and 12 are negated in their own type with no
                      // retyping. As with kind 8, a lifted constant is not folded and keeps its
                      // unary node.
                      case 3:
                      case 5:
                      case 7:
                      case 9:
                      case 11:
                      case 12:
                        if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                          if (!lifted) {
                            ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                            ((CodeModel.ConstantInitializer)unary.Operand).Value.Negate(((CodeModel.ConstantInitializer)unary.Operand).Value);
                            expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                          }
                        }
                        // The result type is the operand's unwrapped type, whether or not the
                        // constant was folded.
                        unary.Type = type;
                        break;
                      // Any other operand kind cannot be negated and is reported against the
                      // CONumber resource.
                      default:
                        project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                        return false;
                    }
                  } else {
                    project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                    return false;
                  }
                  break;
                // A cast falls into one of three situations. If its target is still a
                // ForwardTypeSymbol, the target is resolved first. If the operand has no type,
                // only inline arrays, anonymous methods and nil are accepted. A constant operand
                // is then converted to the target.
                case CoreModel.OperatorKind.Cast:
                  // When the target has to be resolved here, type ends up holding the target, not
                  // the operand's type, and the untyped-operand checks below are skipped.
                  if (unary.Type is BranoMex.Prirara.Compiler.ForwardTypeSymbol) {
                    type = project.ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)unary.Type);
                    if (type == null) {
                      project.ReportError(unary.Position, OpCode.EcUnknownType, ((BranoMex.Prirara.Compiler.ForwardTypeSymbol)unary.Type).Name);
                      return false;
                    }
                    unary.Type = type;
                  } else if (type == null) {
                    // An untyped inline array takes the cast's target as its ElementType and
                    // replaces the cast. An IsSet value above zero skips the array checks.
                    // Otherwise the target must be a one-dimensional array whose elements accept
                    // the literal's items through CanPassArguments.
                    if (unary.Operand.ValueKind == CoreModel.ValueKind.InlineArray) {
                      if (unary.Type.IsSet <= 0) {
                        //it's not a set, so it must be an array
                        if (!unary.Type.IsArray) {
                          project.AddDiagnostic(unary, CoreModel.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COOpenArrayNonArrayType);
                          return false;
                        } else if (unary.Type.ArrayDim != 1) {
                          project.AddDiagnostic(unary, CoreModel.ErrorCode.GenTypeMismatch, "");
                          return false;
                        } else if (!project.CanPassArguments(scope.CallContext, (CoreModel.ArrayExpression)unary.Operand, unary.Type, null)) {
                          project.AddDiagnostic(unary, CoreModel.ErrorCode.GenTypeMismatch, "");
                          return false;
                        }
                      }
                      ((CoreModel.ArrayExpression)unary.Operand).ElementType = unary.Type;
                      // The cast node is dropped here; the array literal alone stands for the
                      // converted value.
                      expression = unary.Operand;
                      return true;
                    } else if (unary.Operand.ValueKind == CoreModel.ValueKind.AnonymousMethod) {
                      expression = unary.Operand;
                      if (!ExpressionHelper.ConvertAnonymousMethod(project, scope, unary.Type, ref expression)) {
                        return false;
                      }
                      // Any other node kind coming back from the conversion is reported as a
                      // COVoid to COAnyType mismatch.
                      if (expression.ValueKind != CoreModel.ValueKind.MethodAddress) {
                        project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COAnyType);
                        return false;
                      }
                    } else if (unary.Operand.ValueKind == CoreModel.ValueKind.Nil) {
                      if (!(unary.Type is CoreModel.GenericParameterSymbol)) {
                        expression = unary.Operand;
                        ((CoreModel.LiteralNode)expression).Kind = CoreModel.LiteralKind.Typed;
                        ((CoreModel.LiteralNode)expression).LiteralType = unary.Type;
                        if (unary.Type == null) {
                          project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, "nil|" + CoreModel.Helpers.GetDisplayTypeName(unary.Type));
                          return false;
                        }
                        // Targets of kind 15 and 16 accept nil even when they are value types. Any
                        // other value type must be nullable to take nil.
                        if (unary.Type.TypeCode != 15 && unary.Type.TypeCode != 16) {
                          if (unary.Type.IsValueType && !unary.Type.IsNullable) {
                            project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, "nil|" + CoreModel.Helpers.GetDisplayTypeName(unary.Type));
                            return false;
                          }
                        }
                      }
                    } else {
                      project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COAnyType);
                      return false;
                    }
                  }
                  // A constant operand is converted in place to the cast target. On success the
                  // constant replaces the cast node, and its Expression keeps the tree it
                  // replaced.
                  if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                    if (TryConvertConstant(((CodeModel.ConstantInitializer)unary.Operand).Value, unary.Type)) {
                      ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                      expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                    } else {
                      // If the conversion fails, the cast is still accepted in two situations: an
                      // integral value cast to kind 15 or 16, or any value cast to kind 18. In
                      // both, the cast node stays with the constant operand unchanged; every other
                      // failure is EcInvalidCast.
                      if (!((unary.Type.TypeCode == 15 || unary.Type.TypeCode == 16) && ((CodeModel.ConstantInitializer)unary.Operand).Value.IsIntegral)) {
                        // or if destination type is variant, the cast is valid.
                        if (unary.Type == null || unary.Type.TypeCode != 18) {
                          project.ReportError(unary.Position, OpCode.EcInvalidCast, "");
                          return false;
                        }
                      }
                    }
                  }
                  break;
                // Not accepts integer kinds, kind 1 and enums. Everything else, including an
                // operand with no type, drops out of these ifs to the COOrdinalType diagnostic
                // below.
                case CoreModel.OperatorKind.Not:
                  if (type != null) {
                    if (CoreModel.Helpers.IsIntegerKind(type.TypeCode) || type.TypeCode == 1 || type.IsEnum) {
                      if (unary.Operand.ValueKind == CoreModel.ValueKind.Constant) {
                        // Before Not is applied, a constant is moved up one kind code when three
                        // things hold: its declared kind passes IsIntegerKind, it fails
                        // IsIntegerKindCode, and the value fits the code one higher. For example,
                        // a constant declared as kind 3 whose value fits kind 4 becomes an
                        // FByteTypeDef constant.
                        if (CoreModel.Helpers.IsIntegerKind(((CodeModel.ConstantInitializer)unary.Operand).Value.DeclaredType.TypeCode) && !CoreModel.Helpers.IsIntegerKindCode(((CodeModel.ConstantInitializer)unary.Operand).Value.DeclaredType.TypeCode) && ((CodeModel.ConstantInitializer)unary.Operand).Value.CanConvertTo(((CodeModel.ConstantInitializer)unary.Operand).Value.DeclaredType.TypeCode + 1)) {
                          // Codes 4, 6, 8, 10 and 16 map to the unsigned types listed. Codes 5, 7
                          // and 9 keep type as the operand's own type. The value is then copied
                          // into a fresh ConstantValue of that type.
                          switch (((CodeModel.ConstantInitializer)unary.Operand).Value.DeclaredType.TypeCode + 1) {
                            case 4: type = project.FByteTypeDef; break;
                            case 6: type = project.UInt16Type; break;
                            case 8: type = project.UInt32Type; break;
                            case 10: type = project.FUInt64TypeDef; break;
                            case 16: type = project.UIntPtrType; break;

                            case 5:
                            case 7:
                            case 9:
                              break;
                          }
                          constant = new CoreModel.ConstantValue(type);
                          constant.AssignValue(((CodeModel.ConstantInitializer)unary.Operand).Value);
                          ((CodeModel.ConstantInitializer)unary.Operand).Value = constant;
                        }
                        ((CodeModel.ConstantInitializer)unary.Operand).Value.Not(((CodeModel.ConstantInitializer)unary.Operand).Value);
                        ((CodeModel.ConstantInitializer)unary.Operand).Expression = expression;
                        // The folded constant replaces the unary node. Its Expression keeps the
                        // expression held before this line, which is still the unary node.
                        expression = (CodeModel.ConstantInitializer)unary.Operand;
                        // The unary node is left out of the tree, and its Operand is cleared.
                        unary.Operand = null;
                      }
                      // For a folded constant this type is set on the unary node, which no longer
                      // sits in the tree; for a non-constant operand it is the result type.
                      unary.Type = type;
                      break;
                    }
                  }
                  // invalid type
                  project.AddDiagnostic(unary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COOrdinalType);
                  // Reached by every Not operand that is not integer kind, kind 1 or an enum, and
                  // by an operand with no type.
                  return false;
              }
              // Only a lifted unary whose result is a value type that is not already nullable gets
              // wrapped. For example, -x on a nullable kind 7 operand gets a nullable kind 7
              // result.
              if (unary.IsLifted && unary.Type != null && !unary.Type.IsNullable && unary.Type.IsValueType) {
                unary.Type = new CoreModel.NullableType(project, project.NullableTypeMarker, unary.Type);
              }
              break;
          }
          break;
        case CoreModel.ValueKind.Binary:
          // Both operands are resolved left then right, with no expected type, and the first
          // failure returns false.
          binary = (CoreModel.BinaryNode)expression;
          current = binary.Left;
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          binary.Left = current;
          current = binary.Right;
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          binary.Right = current;
          // type holds the left operand's type, and it decides the overflow, flags and nil
          // rewrites below.
          type = project.GetArgumentType(scope.CallContext, binary.Left);
          // These checks only run when the project has CheckOverflow set and the left operand has
          // a type.
          if (type != null && project.CheckOverflow) {
            // IntDivide rejects a float-kind operand on either side; each one is reported and
            // marked fatal, and resolution continues. For Divide, an integer-kind left operand is
            // wrapped in a cast to DoubleType.
            if (binary.Operator == CoreModel.OperatorKind.IntDivide || binary.Operator == CoreModel.OperatorKind.Divide) {
              if (binary.Operator == CoreModel.OperatorKind.IntDivide) {
                if (CoreModel.Helpers.IsFloatKind(type.TypeCode)) {
                  project.AddDiagnostic(binary.Left, CoreModel.ErrorCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(type) + "|Integer");
                  project.HasFatalError = true;
                }
                rightType = project.GetArgumentType(scope.CallContext, binary.Right);
                if (rightType != null && CoreModel.Helpers.IsFloatKind(rightType.TypeCode)) {
                  project.AddDiagnostic(binary.Right, CoreModel.ErrorCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(rightType) + "|Integer");
                  project.HasFatalError = true;
                }
              } else {
                if (CoreModel.Helpers.IsIntegerKind(type.TypeCode)) {
                  // The inserted cast takes its position from the operand it wraps. The cast
                  // itself is not passed through ResolveExpression here.
                  binary.Left = new CoreModel.UnaryNode(binary.Left, project.DoubleType, CoreModel.OperatorKind.Cast);
                  binary.Left.Position.CopyFrom(((CoreModel.UnaryNode)binary.Left).Operand);
                }
              }
            }
          }
          // An In test on a flags enum (left kind 203 with IsEnumFlags) is rewritten as (left and
          // right) <> 0. The binary node becomes an And typed as the enum, and a NotEqual node
          // compares it with a zero constant of the same enum type and yields FBooleanTypeDef.
          if (type != null && type.TypeCode == 203 && binary.Operator == CoreModel.OperatorKind.In && type.IsEnumFlags) {
            binary.Operator = CoreModel.OperatorKind.And;
            flagsTest = new CoreModel.BinaryNode();
            flagsTest.Operator = CoreModel.OperatorKind.NotEqual;
            flagsTest.Left = binary;
            flagsTest.Position.CopyFrom(binary.Position);
            flagsTest.Right = new CodeModel.ConstantInitializer();
            flagsTest.Type = project.FBooleanTypeDef;
            binary.Type = type;
            ((CodeModel.ConstantInitializer)flagsTest.Right).Value = new CoreModel.ConstantValue(type);
            ((CodeModel.ConstantInitializer)flagsTest.Right).Position.CopyFrom(binary.Position);
            ((CodeModel.ConstantInitializer)flagsTest.Right).Value.AsInt64 = 0L;
            // The new comparison replaces the binary node, and CallBinder.ResolveNode's result
            // becomes this method's result.
            expression = flagsTest;
            return CallBinder.ResolveNode(project, scope, expression);
          }
          // Comparing a nullable left operand with nil becomes an Assigned test on the left
          // operand: x <> nil gives Assigned(x), and x = nil gives Not(Assigned(x)). The new nodes
          // are typed here and returned without further resolution. Other operators against nil
          // continue below.
          if (type != null && type.IsNullable && binary.Right.ValueKind == CoreModel.ValueKind.Nil) {
            if (binary.Operator == CoreModel.OperatorKind.Equal || binary.Operator == CoreModel.OperatorKind.NotEqual) {
              check = new CoreModel.UnaryNode();
              check.Type = project.FBooleanTypeDef;
              check.Operator = CoreModel.OperatorKind.Assigned;
              check.Operand = binary.Left;
              check.Position.CopyFrom(binary.Position);
              expression = check;
              // Only Equal needs the extra Not, because Assigned answers the NotEqual question
              // directly.
              if (binary.Operator != CoreModel.OperatorKind.NotEqual) {
                check = new CoreModel.UnaryNode();
                check.Type = project.FBooleanTypeDef;
                check.Operator = CoreModel.OperatorKind.Not;
                check.Operand = expression;
                check.Position.CopyFrom(binary.Position);
                expression = check;
              }
              return true;
            }
          }
          // Constant operands are retyped to match before binding. This covers operators other
          // than Or, Xor, And, the shifts and any operator ordered after Is.
          if (binary.Left.ValueKind == CoreModel.ValueKind.Constant || binary.Right.ValueKind == CoreModel.ValueKind.Constant) {
            if (binary.Operator != CoreModel.OperatorKind.Or
              && binary.Operator != CoreModel.OperatorKind.Xor
              && binary.Operator != CoreModel.OperatorKind.And
              && binary.Operator != CoreModel.OperatorKind.ShiftLeft
              && binary.Operator != CoreModel.OperatorKind.ShiftRight
              && binary.Operator <= CoreModel.OperatorKind.Is
              ) {
              // With both operands constant, the common type comes from GetCommonType, and each
              // side whose declared type differs is copied into a new ConstantValue of that type.
              if (binary.Left.ValueKind == CoreModel.ValueKind.Constant && binary.Right.ValueKind == CoreModel.ValueKind.Constant) {
                type = project.GetCommonType(((CodeModel.ConstantInitializer)binary.Left).Value.DeclaredType, ((CodeModel.ConstantInitializer)binary.Right).Value.DeclaredType);
                // When the common type fails IsIntegerKindCode and not both values fit it, the
                // kind one code higher is used instead if either value fits that. For example,
                // with common kind 7, a value that does not fit kind 7 but fits kind 8 moves both
                // sides to primitive kind 8.
                if (type != null && !CoreModel.Helpers.IsIntegerKindCode(type.TypeCode)) {
                  if (!(((CodeModel.ConstantInitializer)binary.Left).Value.CanConvertTo(type.TypeCode) && ((CodeModel.ConstantInitializer)binary.Right).Value.CanConvertTo(type.TypeCode))) {
                    if (((CodeModel.ConstantInitializer)binary.Left).Value.CanConvertTo(type.TypeCode + 1) || ((CodeModel.ConstantInitializer)binary.Right).Value.CanConvertTo(type.TypeCode + 1)) {
                      type = project.GetPrimitiveType((byte)(type.TypeCode + 1));
                    }
                  }
                }
                // A side that cannot be converted to the common type is reported as
                // left|operator|right and fails the expression.
                if (type != null && ((CodeModel.ConstantInitializer)binary.Left).Value.DeclaredType != type) {
                  if (!((CodeModel.ConstantInitializer)binary.Left).Value.CanConvertTo(type.TypeCode)) {
                    project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + CoreModel.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
                    return false;
                  }
                  constant = new CoreModel.ConstantValue(type);
                  constant.AssignValue(((CodeModel.ConstantInitializer)binary.Left).Value);
                  ((CodeModel.ConstantInitializer)binary.Left).Value = constant;
                }
                if (type != null && ((CodeModel.ConstantInitializer)binary.Right).Value.DeclaredType != type) {
                  if (!((CodeModel.ConstantInitializer)binary.Right).Value.CanConvertTo(type.TypeCode)) {
                    project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + CoreModel.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
                    return false;
                  }
                  constant = new CoreModel.ConstantValue(type);
                  constant.AssignValue(((CodeModel.ConstantInitializer)binary.Right).Value);
                  ((CodeModel.ConstantInitializer)binary.Right).Value = constant;
                }
              } else if (binary.Left.ValueKind == CoreModel.ValueKind.Constant) {
                // With only the left operand constant, both operands must be integer kinds and the
                // left kind code must be lower. In that case the constant is moved to the right
                // operand's type when its value fits; for example, a kind 5 constant next to a
                // kind 7 value becomes kind 7. A value that does not fit is left as it is.
                type = project.GetArgumentType(scope.CallContext, binary.Right);
                leftOperandType = project.GetArgumentType(scope.CallContext, binary.Left);
                if (type != null && CoreModel.Helpers.IsIntegerKind(type.TypeCode) && leftOperandType != null && CoreModel.Helpers.IsIntegerKind(leftOperandType.TypeCode) && leftOperandType.TypeCode < type.TypeCode) {
                  //try narrowing down first argument to coerce its type.
                  if (((CodeModel.ConstantInitializer)binary.Left).Value.CanConvertTo(type.TypeCode)) {
                    constant = new CoreModel.ConstantValue(type);
                    constant.AssignValue(((CodeModel.ConstantInitializer)binary.Left).Value);
                    ((CodeModel.ConstantInitializer)binary.Left).Value = constant;
                  }
                }
              } else {
                // The mirror case: only the right operand is constant, so it is moved to the left
                // operand's type under the same rules.
                type = project.GetArgumentType(scope.CallContext, binary.Left);
                rightOperandType = project.GetArgumentType(scope.CallContext, binary.Right);
                if (type != null && CoreModel.Helpers.IsIntegerKind(type.TypeCode) && rightOperandType != null && CoreModel.Helpers.IsIntegerKind(rightOperandType.TypeCode) && rightOperandType.TypeCode < type.TypeCode) {
                  //try narrowing down second argument to coerce its type.
                  if (((CodeModel.ConstantInitializer)binary.Right).Value.CanConvertTo(type.TypeCode)) {
                    constant = new CoreModel.ConstantValue(type);
                    constant.AssignValue(((CodeModel.ConstantInitializer)binary.Right).Value);
                    ((CodeModel.ConstantInitializer)binary.Right).Value = constant;
                  }
                }
              }
            }
          }
          // A left operand of future type is replaced by a call that invokes it, and the operand's
          // type becomes the future's generic argument 0.
          type = project.GetArgumentType(scope.CallContext, binary.Left);
          if (type != null && type.IsFuture) {
            //the reference in value.FirstOperand was lazy
            leftInvoke = project.BindDelegateInvoke(scope.CallContext, binary.Left, type);
            type = type.GetGenInstParam(0);
            // A failed invoke bind is marked fatal, but resolution continues with the original
            // left operand.
            if (leftInvoke == null) {
              project.HasFatalError = true;
            } else {
              binary.Left = leftInvoke;
            }
          }
          // An error dynamic left operand drops the binary node, and the left operand alone is
          // returned as resolved.
          isDynamic = type != null && type.IsDynamic;
          if (isDynamic && type.IsErrorDynamic) {
            expression = binary.Left;
            return true;
          }
          // The right operand gets the same future handling, and isDynamic becomes true when
          // either side is dynamic.
          type = project.GetArgumentType(scope.CallContext, binary.Right);
          if (type != null && type.IsFuture) {
            //the reference in value.SecondOperand was lazy
            rightInvoke = project.BindDelegateInvoke(scope.CallContext, binary.Right, type);
            type = type.GetGenInstParam(0);
            if (rightInvoke == null) {
              project.HasFatalError = true;
            } else {
              binary.Right = rightInvoke;
            }
          }
          // The error dynamic test on the right uses IsErrorDynamic alone and returns the right
          // operand in place of the binary node.
          isDynamic |= type != null && type.IsDynamic;
          if (type != null && type.IsErrorDynamic) {
            expression = binary.Right;
            return true;
          }
          // Dynamic operands are sent to the dynamic builders. Is, In, IsNot and NotIn are
          // excluded and fall through to static binding.
          if (isDynamic) {
            switch (binary.Operator) {
              case CoreModel.OperatorKind.Is:
              case CoreModel.OperatorKind.In:
              case CoreModel.OperatorKind.IsNot:
              case CoreModel.OperatorKind.NotIn:
                break;
              // For As, the right operand is cast to LocalVariableExpression to read the target
              // type. The conversion is built with the As flag false, unlike the unary As path.
              case CoreModel.OperatorKind.As:
                convertBuilder = project.GetDynamicResolver();
                if (convertBuilder == null) {
                  return false;
                }
                expression = convertBuilder.BuildConvertExpression(scope, binary.Left, ((CoreModel.LocalVariableExpression)binary.Right).Type, false);
                return !(expression == null);
              // Every other operator becomes a dynamic binary call, and a missing resolver or a
              // null build result is failure.
              default:
                binaryBuilder = project.GetDynamicResolver();
                if (binaryBuilder == null) {
                  return false;
                }
                expression = binaryBuilder.BuildBinaryExpression(scope, binary.Left, binary.Right, binary.Operator);
                return !(expression == null);
            }
          }
          // type is now the operator's result type, or null when no operator applies. It is used
          // for the In-list rewrite, the concatenation casts and constant folding.
          type = project.ResolveBinaryOperatorType(scope, binary.Left, binary.Right, binary.Operator);
          // x in [a, b..c] (a list with no type of its own) is the In node, which the back end tests as a chain of comparisons.
          if (type != null && binary.Operator == CoreModel.OperatorKind.In && binary.Right.ValueKind == CoreModel.ValueKind.InlineArray) {
            // The new node holds the resolved left operand as Target and the array literal as
            // Member, and it replaces the binary node. The In case at the top of this method walks
            // that member list when it is resolved later.
            expression = new Prirara.Compiler.MemberAccessExpression { Target = binary.Left, Member = (CoreModel.ArrayExpression)binary.Right };
            expression.Position.CopyFrom(binary.Position);
            return true;
          }
          // When the resolved result type is kind 13 and an operand is kind 2, that operand is
          // wrapped in a cast to FStringTypeDef. The cast is resolved again, so a constant
          // operand is converted by the Cast branch.
          if (binary.Operator == CoreModel.OperatorKind.Add) {
            if (type != null) {
              if (type.TypeCode == 13) {
                if (project.GetArgumentType(scope.CallContext, binary.Left).TypeCode == 2) {
                  //adjust for fails in original operator resolution
                  current = new CoreModel.UnaryNode();
                  current.Position.CopyFrom(binary.Left.Position);
                  ((CoreModel.UnaryNode)current).Operator = CoreModel.OperatorKind.Cast;
                  ((CoreModel.UnaryNode)current).Type = project.FStringTypeDef;
                  ((CoreModel.UnaryNode)current).Operand = binary.Left;
                  // If resolving the inserted cast fails, the whole expression fails.
                  if (!ResolveExpression(project, scope, ref current, null)) {
                    return false;
                  }
                  binary.Left = current;
                }
                // The right operand is checked separately after the left has been replaced, so
                // both sides can end up wrapped.
                if (project.GetArgumentType(scope.CallContext, binary.Right).TypeCode == 2) {
                  //adjust for fails in original operator resolution
                  current = new CoreModel.UnaryNode();
                  current.Position.CopyFrom(binary.Right.Position);
                  ((CoreModel.UnaryNode)current).Operator = CoreModel.OperatorKind.Cast;
                  ((CoreModel.UnaryNode)current).Type = project.FStringTypeDef;
                  ((CoreModel.UnaryNode)current).Operand = binary.Right;
                  if (!ResolveExpression(project, scope, ref current, null)) {
                    return false;
                  }
                  binary.Right = current;
                }
              }
            }
          }
          // current starts as the binary node so that BindBinaryOperator can hand back a
          // replacement in it.
          current = binary;
          // Two constants added with a kind 13 result are joined here without calling
          // BindBinaryOperator. The new constant takes a copy of the left value, and Add then
          // combines the right value into it. FinishBinaryExpression does not run on this path.
          if (binary.Operator == CoreModel.OperatorKind.Add && type != null && type.TypeCode == 13 && binary.Left.ValueKind == CoreModel.ValueKind.Constant && binary.Right.ValueKind == CoreModel.ValueKind.Constant) {
            current = new CodeModel.ConstantInitializer();
            current.Position.CopyFrom(binary.Position);
            ((CodeModel.ConstantInitializer)current).Value = new CoreModel.ConstantValue();
            ((CodeModel.ConstantInitializer)current).Value.DeclaredType = type;
            expression = current;
            ((CodeModel.ConstantInitializer)current).Value.CopyFrom(((CodeModel.ConstantInitializer)binary.Left).Value);
            ((CodeModel.ConstantInitializer)current).Value.Add(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
          } else {
            // Failed returns false. Resolved returns the binder's replacement node. Unresolved
            // continues to the built-in rules. Any other result leaves the binary node unchanged
            // and returns true.
            switch (project.BindBinaryOperator(scope, binary.Left, binary.Right, ref current, binary.Operator)) {
              case CoreModel.ResolveResult.Failed:
                return false;

              case CoreModel.ResolveResult.Resolved:
                expression = current;
                return true;

              case CoreModel.ResolveResult.Unresolved:
                break;

              default:
                return true;
            }
            // With no binder result and no operator result type, the expression is reported as
            // left|operator|right display names.
            if (type == null) {
              project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + CoreModel.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
              return false;
            }
            binary.Type = type;
            // With both operands constant, a new constant typed with the operator's result
            // replaces the node, and its Expression keeps the binary tree. For example, 2 + 3: the
            // new value is assigned 2, then Add combines 3 into it, giving 5.
            if (binary.Left.ValueKind == CoreModel.ValueKind.Constant && binary.Right.ValueKind == CoreModel.ValueKind.Constant) {
              current = new CodeModel.ConstantInitializer();
              current.Position.CopyFrom(binary.Position);
              ((CodeModel.ConstantInitializer)current).Value = new CoreModel.ConstantValue();
              ((CodeModel.ConstantInitializer)current).Value.DeclaredType = type;
              ((CodeModel.ConstantInitializer)current).Expression = expression;
              expression = current;
              // Arithmetic and bitwise operators ordered before Equal start from a copy of the left
              // value and combine the right value into it. Comparisons only set BoolValue.
              if (binary.Operator < CoreModel.OperatorKind.Equal) {
                ((CodeModel.ConstantInitializer)current).Value.AssignValue(((CodeModel.ConstantInitializer)binary.Left).Value);
              }
              // The ConstantValue operations may throw. An OverflowException becomes
              // GenMathOverflowError, and any other exception becomes GenMathError; both fail the
              // expression.
              try {
                switch (binary.Operator) {
                  case CoreModel.OperatorKind.Add:
                    ((CodeModel.ConstantInitializer)current).Value.Add(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Subtract:
                    ((CodeModel.ConstantInitializer)current).Value.Subtract(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Multiply:
                    ((CodeModel.ConstantInitializer)current).Value.Multiply(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.IntDivide:
                    ((CodeModel.ConstantInitializer)current).Value.IntDivide(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Divide:
                    ((CodeModel.ConstantInitializer)current).Value.Divide(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Modulo:
                    ((CodeModel.ConstantInitializer)current).Value.Modulo(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.ShiftLeft:
                    ((CodeModel.ConstantInitializer)current).Value.ShiftLeft(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.ShiftRight:
                    ((CodeModel.ConstantInitializer)current).Value.ShiftRight(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.And:
                    ((CodeModel.ConstantInitializer)current).Value.And(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Or:
                    ((CodeModel.ConstantInitializer)current).Value.Or(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Xor:
                    ((CodeModel.ConstantInitializer)current).Value.Xor(((CodeModel.ConstantInitializer)binary.Right).Value, ((CodeModel.ConstantInitializer)current).Value);
                    break;
                  case CoreModel.OperatorKind.Less:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsLess(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  case CoreModel.OperatorKind.Greater:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsGreater(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  case CoreModel.OperatorKind.Equal:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsEqual(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  case CoreModel.OperatorKind.NotEqual:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsNotEqual(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  case CoreModel.OperatorKind.GreaterOrEqual:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsGreaterOrEqual(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  case CoreModel.OperatorKind.LessOrEqual:
                    ((CodeModel.ConstantInitializer)current).Value.AsBoolean = ((CodeModel.ConstantInitializer)binary.Left).Value.IsLessOrEqual(((CodeModel.ConstantInitializer)binary.Right).Value);
                    break;
                  // Operators with no constant rule, such as Is or In, are reported as a type
                  // mismatch.
                  default:
                    project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenTypeMismatch, "");
                    return false;
                }
              }
              catch (System.OverflowException) {
                project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenMathOverflowError, "");
                return false;
              }

              catch {
                project.AddDiagnostic(binary.Position, CoreModel.ErrorCode.GenMathError, "");
                return false;
              }
            } else {
              // For non-constant And and Or, when both operands have kind 1 and the same type, the
              // binary node becomes a ConditionalExpression. It is built from the left operand,
              // the right operand and a Boolean constant (false for And, true for Or).
              // OriginalExpression keeps the binary node, and the result is already typed with
              // FBooleanTypeDef.
              type = project.GetArgumentType(scope.CallContext, binary.Left);
              if (binary.Operator == CoreModel.OperatorKind.And || binary.Operator == CoreModel.OperatorKind.Or) {
                if (type.TypeCode == 1 && project.GetArgumentType(scope.CallContext, binary.Right) == type) {
                  if (binary.Operator == CoreModel.OperatorKind.And) {
                    current = new CoreModel.ConditionalExpression(binary.Left, (CoreModel.ExpressionNode)project.CreateBooleanConstant(binary.Position, false), binary.Right, project.FBooleanTypeDef);
                    current.Position.CopyFrom(binary.Position);
                    ((CoreModel.ConditionalExpression)current).OriginalExpression = binary;
                  } else {
                    current = new CoreModel.ConditionalExpression(binary.Left, binary.Right, (CoreModel.ExpressionNode)project.CreateBooleanConstant(binary.Position, true), project.FBooleanTypeDef);
                    current.Position.CopyFrom(binary.Position);
                    ((CoreModel.ConditionalExpression)current).OriginalExpression = binary;
                  }
                  expression = current;
                }
              }
            }
            // This runs on whatever node now stands in expression after the Unresolved path: the
            // typed binary node, the folded constant or the conditional.
            ExpressionHelper.FinishBinaryExpression(project, scope, ref expression);
          }
          break;
        case CoreModel.ValueKind.Conditional:
          // A conditional the parser made (iif) has no type yet: its parts are resolved and it
          // takes the type its branches share; one made here (and/or) is typed already.
          if (((CoreModel.ConditionalExpression)expression).Type == null)
            return ExpressionBinder.ResolveConditional(project, scope, 0, ref expression);
          break;

        default:
          // Any other value (a name chain, a call, a parenthesized value) is resolved as a value
          // is (ValueResolver), which sends the operator trees back here.
          return ValueResolver.ResolveWithExpectedType(project, scope, expectedType, ref expression);
      }
      // Cases that only recorded errors through HasFatalError also arrive here and return true.
      return true;
    }

    /// <summary>
    /// Converts value in place to targetType and returns true when one of the rules below matched.
    /// A false return leaves value untouched, because every rule changes DeclaredType only after it
    /// has matched. The rules are tried in order: integral to integer kinds, numeric to float
    /// kinds, same kind, kind 2 to integer kinds or enums, integer or enum to kind 2, and kind 2 to
    /// kind 13.
    /// </summary>
    internal static bool TryConvertConstant(CoreModel.ConstantValue value, CoreModel.TypeReference targetType) {
      CoreModel.ConstantValue original = new CoreModel.ConstantValue();
      // The copy is taken before DeclaredType changes, so each rule reads the old value back
      // through the copy's As accessors.
      original.CopyFrom(value);

      // An integral value, or one of kind 203 or kind 1, can move to an integer kind, kind 203 or
      // kind 1. No range check happens here; the Negate and Not rules call CanConvertTo before
      // picking a target.
      if (CoreModel.Helpers.IsIntegerKind(targetType.TypeCode) || targetType.TypeCode == 203 || targetType.TypeCode == 1) {
        if (value.IsIntegral || value.Kind == 203 || value.Kind == 1) {
          value.DeclaredType = targetType;
          // Targets not listed in this switch, such as kind 1, only get the new DeclaredType and
          // still count as converted.
          switch (targetType.TypeCode) {
            case 4:
              value.AsByte = original.AsByte;
              break;
            case 3:
              value.AsSByte = original.AsSByte;
              break;
            case 6:
              value.AsUInt16 = original.AsUInt16;
              break;
            case 5:
              value.AsInt16 = original.AsInt16;
              break;
            case 8:
              value.AsUInt32 = original.AsUInt32;
              break;
            case 7:
              value.AsInt32 = original.AsInt32;
              break;
            case 10:
              value.AsUInt64 = original.AsUInt64;
              break;
            case 9:
              value.AsInt64 = original.AsInt64;
              break;
            case 203:
              value.AsInt64 = original.AsInt64;
              break;
          }
          return true;
        }
      }
      // A numeric value moves to a float kind: kind 12 is read through AsDouble and kind 11
      // through AsSingle. Any other float kind only changes DeclaredType.
      if (CoreModel.Helpers.IsFloatKind(targetType.TypeCode) && CoreModel.Helpers.IsNumericKind(value.Kind)) {
        value.DeclaredType = targetType;
        switch (targetType.TypeCode) {
          case 12:
            value.AsDouble = original.AsDouble;
            break;
          case 11:
            value.AsSingle = original.AsSingle;
            break;
        }
        return true;
      }
      // A value already of the target kind needs no change. Only kinds not handled by the earlier
      // rules reach this test.
      if (targetType.TypeCode == value.Kind) {
        return true;
      }
      // A kind 2 value moves to an integer kind or an enum by casting AsChar to the target width.
      // An enum whose code is not in the switch only gets the new DeclaredType.
      if (targetType.IsEnum || CoreModel.Helpers.IsIntegerKind(targetType.TypeCode)) {
        if (value.Kind == 2) {
          value.DeclaredType = targetType;
          switch (targetType.TypeCode) {
            case 4:
              value.AsByte = (byte)original.AsChar;
              break;
            case 3:
              value.AsSByte = (sbyte)original.AsChar;
              break;
            case 6:
              value.AsUInt16 = original.AsChar;
              break;
            case 5:
              value.AsInt16 = (short)original.AsChar;
              break;
            case 8:
              value.AsUInt32 = original.AsChar;
              break;
            case 7:
              value.AsInt32 = original.AsChar;
              break;
            case 10:
              value.AsUInt64 = original.AsChar;
              break;
            case 9:
              value.AsInt64 = original.AsChar;
              break;
          }
          return true;
        }
      }
      // An integer kind, or a value declared as an enum, becomes kind 2 through (char) of AsInt32.
      // For example, 65 is stored as (char)65.
      if (targetType.TypeCode == 2) {
        if (CoreModel.Helpers.IsIntegerKind(value.Kind) || value.DeclaredType != null && value.DeclaredType.IsEnum) {
          value.DeclaredType = targetType;
          value.AsChar = (char)original.AsInt32;
          return true;
        }
      }
      // A kind 2 value becomes kind 13 holding the one-character string from AsChar.ToString().
      // The concatenation casts in ResolveExpression reach this rule through the Cast branch.
      if (targetType.TypeCode == 13 && value.Kind == 2) {
        value.DeclaredType = targetType;
        value.AsString = original.AsChar.ToString();
        return true;
      }
      // No rule matched, so the caller decides whether the failed conversion is an error.
      return false;
    }
  }
}
