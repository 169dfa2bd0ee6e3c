namespace ᅂ {
  using System;
  using System.Diagnostics;

  internal class ExpressionResolver2 {

    private ExpressionResolver2() {
    }

    /// <summary>
    /// Resolves one expression node in place. It may replace expression with a folded constant, a
    /// rewritten tree or a runtime-built node. It returns false on a reported error, and a null
    /// expression counts as success.
    /// </summary>
    internal static bool ResolveExpression(CompilerProject project, ScopeContext scope, ref ڄ.ExpressionNode expression, ڄ.TypeSymbol expectedType) {
      if (expression == null) {
        return true;
      }
      ڄ.ExpressionNode current;
      ڄ.TypeSymbol type;
      ڄ.ConstantValue constant;
      int memberCount, i, elementCount, j;
      ڄ.UnaryNode unary;
      ExpressionBuilder builder, unaryBuilder;
      bool lifted;
      ڄ.BinaryNode binary;
      ڄ.TypeSymbol rightType;
      ڄ.BinaryNode flagsTest;
      ڄ.UnaryNode check;
      ڄ.TypeSymbol leftOperandType, rightOperandType;
      ڄ.ExpressionNode leftInvoke;
      bool isDynamic;
      ڄ.ExpressionNode rightInvoke;
      ExpressionBuilder convertBuilder;
      ExpressionBuilder binaryBuilder;
      switch (expression.ValueKind) {
        case ڄ.ValueKind.MemberAccess:
          // Sub-expressions that fail set HasFatalError but do not stop the loop, so later members
          // still get resolved and reported.
          for (memberCount = ((ڄ.MemberAccessExpression)expression).Member.Count, i = 0; i < memberCount; i++) {
            current = ((ڄ.MemberAccessExpression)expression).Member[i];
            if (ResolveExpression(project, scope, ref current, expectedType)) {
              ((ڄ.MemberAccessExpression)expression).Member[i] = current;
            } else {
              project.HasFatalError = true;
            }
          }
          break;
        case ڄ.ValueKind.BinaryExpression:
          current = ((ڄ.BinaryExpression)expression).Left;
          if (current != null && !ResolveExpression(project, scope, ref current, expectedType)) {
            project.HasFatalError = true;
          } else {
            ((ڄ.BinaryExpression)expression).Left = current;
          }
          current = ((ڄ.BinaryExpression)expression).Left;
          if (current != null && !ResolveExpression(project, scope, ref current, expectedType)) {
            project.HasFatalError = true;
          } else {
            ((ڄ.BinaryExpression)expression).Left = current;
          }
          break;
        case ڄ.ValueKind.Assignment:
          current = ((ڄ.AssignmentTarget)expression).Expression;
          // The assigned expression is resolved with no expected type, and a failure here returns
          // at once.
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          ((ڄ.AssignmentTarget)expression).Expression = current;
          break;
        case ڄ.ValueKind.ArrayLiteral:
          for (elementCount = ((ڄ.ArrayExpression)expression).Count, j = 0; j < elementCount; j++) {
            current = ((ڄ.ArrayExpression)expression)[j];
            // Array elements are resolved against the array's element type, not the outer
            // expectedType.
            if (ResolveExpression(project, scope, ref current, ((ڄ.ArrayExpression)expression).ElementType)) {
              ((ڄ.ArrayExpression)expression)[j] = current;
            } else {
              project.HasFatalError = true;
            }
          }
          break;
        case ڄ.ValueKind.UnaryOperation:
          unary = (ڄ.UnaryNode)expression;
          current = unary.Operand;
          if (!ResolveExpression(project, scope, ref current, null)) {
            return false;
          }
          unary.Operand = current;
          type = project.GetArgumentType(scope.CallContext, unary.Operand);
          // A dynamic operand sends the unary operation to the runtime builder, except Assigned
          // and AddressOf, which go on to static binding. An error-dynamic operand replaces the
          // node to avoid cascading errors.
          if (type != null && type.IsDynamic) {
            if (type.IsErrorDynamic) {
              expression = unary.Operand;
              return true;
            }
            switch (unary.Operator) {
              case ڄ.UnaryOperator.Assigned:
                break;
              case ڄ.UnaryOperator.AddressOf:
                break;
              case ڄ.UnaryOperator.Cast:
              case ڄ.UnaryOperator.As:
                builder = project.GetDynamicResolver();
                if (builder == null) {
                  return false;
                }
                // The last argument is true only for As, which marks a conversion that does not
                // throw.
                expression = builder.BuildConvertExpression(scope, unary.Operand, unary.ActualType, unary.Operator == ڄ.UnaryOperator.As);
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
          // Unary operators go to the binder first. The hand-written handling below runs only when
          // no operator is found.
          switch (project.BindUnaryOperator(scope, unary.ActualType, unary.Operand, ref current, unary.Operator)) {
            case ڄ.ResolveResult.Resolved: // Operator found, all good
              expression = current;
              break;
            case ڄ.ResolveResult.Failed: // operator found, but there was compile error.
              return false;
            case ڄ.ResolveResult.Unresolved: // manual resolve
              lifted = false;
              // A nullable operand lifts the operation: the operator works on the underlying type,
              // and the result is made nullable again after the switch. Assigned and AddressOf are
              // not lifted.
              if (type != null && type.IsNullable && unary.Operator != ڄ.UnaryOperator.Assigned && unary.Operator != ڄ.UnaryOperator.AddressOf) {
                lifted = true;
                unary.IsLifted = true;
                type = type.GetGenInstParam(0);
              }
              switch (unary.Operator) {
                case ڄ.UnaryOperator.Plus:
                  if (type != null) {
                    switch (type.KindCode) {
                      case 3:
                      case 5:
                      case 7:
                      case 9:
                      case 11:
                      case 12:
                        // A constant operand replaces the unary node. It keeps the node in
                        // Expression so it can re-evaluate itself later.
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        unary.ActualType = type;
                        unary.IsLifted = lifted;
                        break;
                      default:
                        project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, ڄ.Helpers.GetDisplayTypeName(type) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                        return false;
                    }
                  } else {
                    project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                    return false;
                  }
                  break;
                case ڄ.UnaryOperator.Assigned:
                  // Assigned always yields CharType, and the Not built for nil comparisons uses
                  // CharType too. An operand with no type is reported against Object.
                  if (type != null) {
                    unary.ActualType = project.CharType;
                  } else {
                    project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|Object");
                    return false;
                  }
                  break;
                case ڄ.UnaryOperator.Negate:
                  if (type != null) {
                    switch (type.KindCode) {
                      // Before negating a constant of kind 4, its value is widened: to Int16 when
                      // it fits kind 3, otherwise to Int64. The negated value then has room in its
                      // new type.
                      case 4:
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                          if (((ڄ.ConstantExpression)unary.Operand).Value.CanConvertTo(3)) {
                            TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.Int16Type);
                          } else {
                            TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.Int64Type);
                          }
                          ((ڄ.ConstantExpression)unary.Operand).Value.Negate(((ڄ.ConstantExpression)unary.Operand).Value);
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        break;
                      // The same widening for kind 6: Int64 when it fits kind 5, otherwise
                      // Int32ValueType.
                      case 6:
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                          if (((ڄ.ConstantExpression)unary.Operand).Value.CanConvertTo(5)) {
                            TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.Int64Type);
                          } else {
                            TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.Int32ValueType);
                          }
                          ((ڄ.ConstantExpression)unary.Operand).Value.Negate(((ڄ.ConstantExpression)unary.Operand).Value);
                          expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                        }
                        break;
                      // Kind 8 is only folded when the operand is not lifted. It is widened to
                      // Int32ValueType when it fits kind 7, otherwise to UInt64.
                      case 8:
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          if (!lifted) {
                            ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                            if (((ڄ.ConstantExpression)unary.Operand).Value.CanConvertTo(7)) {
                              TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.Int32ValueType);
                            } else {
                              TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.UInt64Type);
                            }
                            ((ڄ.ConstantExpression)unary.Operand).Value.Negate(((ڄ.ConstantExpression)unary.Operand).Value);
                            expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                          }
                        }
                        break;
                      // Kind 10 has no wider target. A value that cannot move to UInt64 reports a
                      // mismatch and flags a fatal error, but negation still runs so resolution
                      // can go on.
                      case 10:
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          if (!lifted) {
                            ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                            if (!TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, project.UInt64Type)) {
                              project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|Number");
                              project.HasFatalError = true;
                            }
                            ((ڄ.ConstantExpression)unary.Operand).Value.Negate(((ڄ.ConstantExpression)unary.Operand).Value);
                            expression = unary.Operand;
                          }
                        }
                        break;
                      // These kinds negate in place with no widening, and only for non-lifted
                      // constants.
                      case 3:
                      case 5:
                      case 7:
                      case 9:
                      case 11:
                      case 12:
                        if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                          if (!lifted) {
                            ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                            ((ڄ.ConstantExpression)unary.Operand).Value.Negate(((ڄ.ConstantExpression)unary.Operand).Value);
                            expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                          }
                        }
                        unary.ActualType = type;
                        break;
                      default:
                        project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                        return false;
                    }
                  } else {
                    project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONumber);
                    return false;
                  }
                  break;
                case ڄ.UnaryOperator.Cast:
                  // A forward type reference in a cast is resolved first. An unknown name reports
                  // EcUnknownType.
                  if (unary.ActualType is ڄ.ForwardTypeSymbol) {
                    type = project.ResolveTypeReference(scope, (ڄ.ForwardTypeSymbol)unary.ActualType);
                    if (type == null) {
                      project.ReportError(unary.Position, OpCode.EcUnknownType, ((ڄ.ForwardTypeSymbol)unary.ActualType).Name);
                      return false;
                    }
                    unary.ActualType = type;
                  } else if (type == null) {
                    // An untyped operand is allowed only for array literals, anonymous methods and
                    // nil. Any other untyped operand is reported as void and fails.
                    if (unary.Operand.ValueKind == ڄ.ValueKind.ArrayLiteral) {
                      // An array literal cast to a non-set must target a one-dimensional array
                      // that can take the literal's elements. The literal then takes the cast type
                      // as its element type and replaces the cast.
                      if (unary.ActualType.IsSet <= 0) {
                        //it's not a set, so it must be an array
                        if (!unary.ActualType.IsArray) {
                          project.AddDiagnostic(unary, ڄ.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COOpenArrayNonArrayType);
                          return false;
                        } else if (unary.ActualType.ArrayDim != 1) {
                          project.AddDiagnostic(unary, ڄ.ErrorCode.GenTypeMismatch, "");
                          return false;
                        } else if (!project.CanPassArguments(scope.CallContext, (ڄ.ArrayExpression)unary.Operand, unary.ActualType, null)) {
                          project.AddDiagnostic(unary, ڄ.ErrorCode.GenTypeMismatch, "");
                          return false;
                        }
                      }
                      ((ڄ.ArrayExpression)unary.Operand).ElementType = unary.ActualType;
                      expression = unary.Operand;
                      return true;
                    } else if (unary.Operand.ValueKind == ڄ.ValueKind.AnonymousMethod) {
                      expression = unary.Operand;
                      if (!ExpressionHelper.ConvertAnonymousMethod(project, scope, unary.ActualType, ref expression)) {
                        return false;
                      }
                      if (expression.ValueKind != ڄ.ValueKind.MethodReference) {
                        project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COAnyType);
                        return false;
                      }
                    } else if (unary.Operand.ValueKind == ڄ.ValueKind.Nil) {
                      // A cast nil becomes a typed nil literal. A non-nullable value type is
                      // rejected, except kinds 15 and 16; generic parameters are skipped.
                      if (!(unary.ActualType is ڄ.GenericParameterSymbol)) {
                        expression = unary.Operand;
                        ((ڄ.LiteralNode)expression).Kind = ڄ.LiteralKind.Typed;
                        ((ڄ.LiteralNode)expression).TargetType = unary.ActualType;
                        if (unary.ActualType == null) {
                          project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, "nil|" + ڄ.Helpers.GetDisplayTypeName(unary.ActualType));
                          return false;
                        }
                        if (unary.ActualType.KindCode != 15 && unary.ActualType.KindCode != 16) {
                          if (unary.ActualType.IsValueType && !unary.ActualType.IsNullable) {
                            project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, "nil|" + ڄ.Helpers.GetDisplayTypeName(unary.ActualType));
                            return false;
                          }
                        }
                      }
                    } else {
                      project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COVoid + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COAnyType);
                      return false;
                    }
                  }
                  // A constant cast folds when TryConvertConstant succeeds. If it fails, the cast
                  // is still accepted for an integral constant cast to kind 15 or 16, or for a
                  // cast to kind 18; anything else reports an invalid cast.
                  if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                    if (TryConvertConstant(((ڄ.ConstantExpression)unary.Operand).Value, unary.ActualType)) {
                      ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                      expression = unary.Operand; // sneaky sneaky! asking the CV node to re-evaluate itself when the ancestors are known.
                    } else {
                      if (!((unary.ActualType.KindCode == 15 || unary.ActualType.KindCode == 16) && ((ڄ.ConstantExpression)unary.Operand).Value.IsIntegral)) {
                        // or if destination type is variant, the cast is valid.
                        if (unary.ActualType == null || unary.ActualType.KindCode != 18) {
                          project.ReportError(unary.Position, OpCode.EcInvalidCast, "");
                          return false;
                        }
                      }
                    }
                  }
                  break;
                case ڄ.UnaryOperator.Not:
                  if (type != null) {
                    if (ڄ.Helpers.IsNumericKind(type.KindCode) || type.KindCode == 1 || type.IsEnum) {
                      if (unary.Operand.ValueKind == ڄ.ValueKind.Constant) {
                        // Before complementing an integral constant that is not an integer kind
                        // code, it moves to the type of the next kind code when its value fits
                        // there. The result is then typed by that wider kind, not the original
                        // one.
                        if (ڄ.Helpers.IsIntegralKind(((ڄ.ConstantExpression)unary.Operand).Value.ActualType.KindCode) && !ڄ.Helpers.IsIntegerKindCode(((ڄ.ConstantExpression)unary.Operand).Value.ActualType.KindCode) && ((ڄ.ConstantExpression)unary.Operand).Value.CanConvertTo(((ڄ.ConstantExpression)unary.Operand).Value.ActualType.KindCode + 1)) {
                          switch (((ڄ.ConstantExpression)unary.Operand).Value.ActualType.KindCode + 1) {
                            case 4: type = project.Int32Type; break;
                            case 6: type = project.UInt16Type; break;
                            case 8: type = project.UInt32Type; break;
                            case 10: type = project.SingleType; break;
                            case 16: type = project.UIntPtrType; break;

                            // Kinds 5, 7 and 9 keep the current type.
                            case 5:
                            case 7:
                            case 9:
                              break;
                          }
                          constant = new ڄ.ConstantValue(type);
                          constant.AssignFrom(((ڄ.ConstantExpression)unary.Operand).Value);
                          ((ڄ.ConstantExpression)unary.Operand).Value = constant;
                        }
                        ((ڄ.ConstantExpression)unary.Operand).Value.Complement(((ڄ.ConstantExpression)unary.Operand).Value);
                        ((ڄ.ConstantExpression)unary.Operand).Expression = expression;
                        expression = (ڄ.ConstantExpression)unary.Operand;
                        // The constant is detached from the unary node once it replaces it.
                        unary.Operand = null;
                      }
                      unary.ActualType = type;
                      break;
                    }
                  }
                  // invalid type
                  project.AddDiagnostic(unary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, unary.Operand) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COOrdinalType);
                  return false;
              }
              // A lifted result of a non-nullable value type is wrapped back into a nullable type.
              if (unary.IsLifted && unary.ActualType != null && !unary.ActualType.IsNullable && unary.ActualType.IsValueType) {
                unary.ActualType = new ڄ.NullableType(project, project.NullableTypeMarker, unary.ActualType);
              }
              break;
          }
          break;
        case ڄ.ValueKind.BinaryOperation:
          binary = (ڄ.BinaryNode)expression;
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
          type = project.GetArgumentType(scope.CallContext, binary.Left);
          // This check only runs when overflow checking is on. Under it, IntDivide rejects float
          // operands on either side, and Divide wraps an integral left operand in a cast to
          // Double.
          if (type != null && project.CheckOverflow) {
            if (binary.Operator == ڄ.BinaryOperator.IntDivide || binary.Operator == ڄ.BinaryOperator.Divide) {
              if (binary.Operator == ڄ.BinaryOperator.IntDivide) {
                if (ڄ.Helpers.IsFloatKind(type.KindCode)) {
                  project.AddDiagnostic(binary.Left, ڄ.ErrorCode.GenTypeMismatchAssign, ڄ.Helpers.GetDisplayTypeName(type) + "|Integer");
                  project.HasFatalError = true;
                }
                rightType = project.GetArgumentType(scope.CallContext, binary.Right);
                if (rightType != null && ڄ.Helpers.IsFloatKind(rightType.KindCode)) {
                  project.AddDiagnostic(binary.Right, ڄ.ErrorCode.GenTypeMismatchAssign, ڄ.Helpers.GetDisplayTypeName(rightType) + "|Integer");
                  project.HasFatalError = true;
                }
              } else {
                if (ڄ.Helpers.IsIntegralKind(type.KindCode)) {
                  binary.Left = new ڄ.UnaryNode(binary.Left, project.DoubleType, ڄ.UnaryOperator.Cast);
                  binary.Left.Position.CopyFrom(((ڄ.UnaryNode)binary.Left).Operand);
                }
              }
            }
          }
          // An enum-flags "in" test is rewritten as "(left and right) <> 0": the operator is
          // changed to And in place, wrapped in a NotEqual node against a zero constant of the
          // same enum type, and the new tree is handed to CallBinder for resolution.
          if (type != null && type.KindCode == 203 && binary.Operator == ڄ.BinaryOperator.In && type.IsEnumFlags) {
            binary.Operator = ڄ.BinaryOperator.And;
            flagsTest = new ڄ.BinaryNode();
            flagsTest.Operator = ڄ.BinaryOperator.NotEqual;
            flagsTest.Left = binary;
            flagsTest.Position.CopyFrom(binary.Position);
            flagsTest.Right = new ڄ.ConstantExpression();
            flagsTest.ActualType = project.CharType;
            binary.ActualType = type;
            ((ڄ.ConstantExpression)flagsTest.Right).Value = new ڄ.ConstantValue(type);
            ((ڄ.ConstantExpression)flagsTest.Right).Position.CopyFrom(binary.Position);
            ((ڄ.ConstantExpression)flagsTest.Right).Value.Int64Value = 0L;
            expression = flagsTest;
            return CallBinder.ResolveNode(project, scope, expression);
          }
          // Comparing a nullable with nil becomes an Assigned check, and "= nil" also gets a Not
          // on top. The result returns early because it needs no operator binding.
          if (type != null && type.IsNullable && binary.Right.ValueKind == ڄ.ValueKind.Nil) {
            if (binary.Operator == ڄ.BinaryOperator.Equal || binary.Operator == ڄ.BinaryOperator.NotEqual) {
              check = new ڄ.UnaryNode();
              check.ActualType = project.CharType;
              check.Operator = ڄ.UnaryOperator.Assigned;
              check.Operand = binary.Left;
              check.Position.CopyFrom(binary.Position);
              expression = check;
              if (binary.Operator != ڄ.BinaryOperator.NotEqual) {
                check = new ڄ.UnaryNode();
                check.ActualType = project.CharType;
                check.Operator = ڄ.UnaryOperator.Not;
                check.Operand = expression;
                check.Position.CopyFrom(binary.Position);
                expression = check;
              }
              return true;
            }
          }
          // Constant operands are coerced to a shared type before binding. Or, Xor, And, the
          // shifts and every operator ordered after Is are left alone.
          if (binary.Left.ValueKind == ڄ.ValueKind.Constant || binary.Right.ValueKind == ڄ.ValueKind.Constant) {
            if (binary.Operator != ڄ.BinaryOperator.Or
              && binary.Operator != ڄ.BinaryOperator.Xor
              && binary.Operator != ڄ.BinaryOperator.And
              && binary.Operator != ڄ.BinaryOperator.ShiftLeft
              && binary.Operator != ڄ.BinaryOperator.ShiftRight
              && binary.Operator <= ڄ.BinaryOperator.Is
              ) {
              if (binary.Left.ValueKind == ڄ.ValueKind.Constant && binary.Right.ValueKind == ڄ.ValueKind.Constant) {
                // When both sides are constant, the common type is tried first. If a non-integer
                // common type cannot hold both values, the next kind code up is used instead,
                // provided either value fits there.
                type = project.GetCommonType(((ڄ.ConstantExpression)binary.Left).Value.ActualType, ((ڄ.ConstantExpression)binary.Right).Value.ActualType);
                if (type != null && !ڄ.Helpers.IsIntegerKindCode(type.KindCode)) {
                  if (!(((ڄ.ConstantExpression)binary.Left).Value.CanConvertTo(type.KindCode) && ((ڄ.ConstantExpression)binary.Right).Value.CanConvertTo(type.KindCode))) {
                    if (((ڄ.ConstantExpression)binary.Left).Value.CanConvertTo(type.KindCode + 1) || ((ڄ.ConstantExpression)binary.Right).Value.CanConvertTo(type.KindCode + 1)) {
                      type = project.GetPrimitiveType((byte)(type.KindCode + 1));
                    }
                  }
                }
                // Each side is re-typed only when its type differs from the chosen type. A value
                // that cannot convert reports a mismatch that names both operand types and the
                // operator symbol.
                if (type != null && ((ڄ.ConstantExpression)binary.Left).Value.ActualType != type) {
                  if (!((ڄ.ConstantExpression)binary.Left).Value.CanConvertTo(type.KindCode)) {
                    project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + ڄ.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
                    return false;
                  }
                  constant = new ڄ.ConstantValue(type);
                  constant.AssignFrom(((ڄ.ConstantExpression)binary.Left).Value);
                  ((ڄ.ConstantExpression)binary.Left).Value = constant;
                }
                if (type != null && ((ڄ.ConstantExpression)binary.Right).Value.ActualType != type) {
                  if (!((ڄ.ConstantExpression)binary.Right).Value.CanConvertTo(type.KindCode)) {
                    project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + ڄ.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
                    return false;
                  }
                  constant = new ڄ.ConstantValue(type);
                  constant.AssignFrom(((ڄ.ConstantExpression)binary.Right).Value);
                  ((ڄ.ConstantExpression)binary.Right).Value = constant;
                }
              } else if (binary.Left.ValueKind == ڄ.ValueKind.Constant) {
                type = project.GetArgumentType(scope.CallContext, binary.Right);
                leftOperandType = project.GetArgumentType(scope.CallContext, binary.Left);
                // Only one side is constant here. The constant is narrowed to the other side's
                // integral type, and only when its own kind code is lower and the value fits;
                // otherwise it is left unchanged.
                if (type != null && ڄ.Helpers.IsIntegralKind(type.KindCode) && leftOperandType != null && ڄ.Helpers.IsIntegralKind(leftOperandType.KindCode) && leftOperandType.KindCode < type.KindCode) {
                  //try narrowing down first argument to coerce its type.
                  if (((ڄ.ConstantExpression)binary.Left).Value.CanConvertTo(type.KindCode)) {
                    constant = new ڄ.ConstantValue(type);
                    constant.AssignFrom(((ڄ.ConstantExpression)binary.Left).Value);
                    ((ڄ.ConstantExpression)binary.Left).Value = constant;
                  }
                }
              } else {
                type = project.GetArgumentType(scope.CallContext, binary.Left);
                rightOperandType = project.GetArgumentType(scope.CallContext, binary.Right);
                if (type != null && ڄ.Helpers.IsIntegralKind(type.KindCode) && rightOperandType != null && ڄ.Helpers.IsIntegralKind(rightOperandType.KindCode) && rightOperandType.KindCode < type.KindCode) {
                  //try narrowing down second argument to coerce its type.
                  if (((ڄ.ConstantExpression)binary.Right).Value.CanConvertTo(type.KindCode)) {
                    constant = new ڄ.ConstantValue(type);
                    constant.AssignFrom(((ڄ.ConstantExpression)binary.Right).Value);
                    ((ڄ.ConstantExpression)binary.Right).Value = constant;
                  }
                }
              }
            }
          }
          type = project.GetArgumentType(scope.CallContext, binary.Left);
          // Future-typed operands are turned into delegate invocations so the operator works on
          // the produced value. The type used from here on is the future's first generic argument.
          if (type != null && type.IsFuture) {
            //the reference in value.FirstOperand was lazy
            leftInvoke = project.BindDelegateInvoke(scope.CallContext, binary.Left, type);
            type = type.GetGenInstParam(0);
            if (leftInvoke == null) {
              project.HasFatalError = true;
            } else {
              binary.Left = leftInvoke;
            }
          }
          // If either side is dynamic, the dynamic flag stays set for the whole operation. An
          // error-dynamic operand replaces the whole expression and returns success, so no second
          // diagnostic is raised.
          isDynamic = type != null && type.IsDynamic;
          if (isDynamic && type.IsErrorDynamic) {
            expression = binary.Left;
            return true;
          }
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
          isDynamic |= type != null && type.IsDynamic;
          if (type != null && type.IsErrorDynamic) {
            expression = binary.Right;
            return true;
          }
          // With a dynamic operand, Is, In, IsNot and NotIn still go through static binding. As
          // becomes a runtime conversion, and every other operator becomes a runtime binary
          // operation. A missing dynamic resolver fails the expression.
          if (isDynamic) {
            switch (binary.Operator) {
              case ڄ.BinaryOperator.Is:
              case ڄ.BinaryOperator.In:
              case ڄ.BinaryOperator.IsNot:
              case ڄ.BinaryOperator.NotIn:
                break;
              case ڄ.BinaryOperator.As:
                convertBuilder = project.GetDynamicResolver();
                if (convertBuilder == null) {
                  return false;
                }
                // The As target type is taken from the right operand, which must be a
                // LocalVariableExpression here, or the cast throws.
                expression = convertBuilder.BuildConvertExpression(scope, binary.Left, ((ڄ.LocalVariableExpression)binary.Right).ActualType, false);
                return !(expression == null);
              default:
                binaryBuilder = project.GetDynamicResolver();
                if (binaryBuilder == null) {
                  return false;
                }
                expression = binaryBuilder.BuildBinaryExpression(scope, binary.Left, binary.Right, binary.Operator);
                return !(expression == null);
            }
          }
          type = project.ResolveBinaryOperatorType(scope, binary.Left, binary.Right, binary.Operator);
          // When the resolved result type is kind 13 and an operand is kind 2, that operand is
          // wrapped in a cast to CommonNumericType. The cast is resolved again, so a constant
          // operand is converted by the Cast branch.
          if (binary.Operator == ڄ.BinaryOperator.Add) {
            if (type != null) {
              if (type.KindCode == 13) {
                if (project.GetArgumentType(scope.CallContext, binary.Left).KindCode == 2) {
                  //adjust for fails in original operator resolution
                  current = new ڄ.UnaryNode();
                  current.Position.CopyFrom(binary.Left.Position);
                  ((ڄ.UnaryNode)current).Operator = ڄ.UnaryOperator.Cast;
                  ((ڄ.UnaryNode)current).ActualType = project.CommonNumericType;
                  ((ڄ.UnaryNode)current).Operand = binary.Left;
                  if (!ResolveExpression(project, scope, ref current, null)) {
                    return false;
                  }
                  binary.Left = current;
                }
                if (project.GetArgumentType(scope.CallContext, binary.Right).KindCode == 2) {
                  //adjust for fails in original operator resolution
                  current = new ڄ.UnaryNode();
                  current.Position.CopyFrom(binary.Right.Position);
                  ((ڄ.UnaryNode)current).Operator = ڄ.UnaryOperator.Cast;
                  ((ڄ.UnaryNode)current).ActualType = project.CommonNumericType;
                  ((ڄ.UnaryNode)current).Operand = binary.Right;
                  if (!ResolveExpression(project, scope, ref current, null)) {
                    return false;
                  }
                  binary.Right = current;
                }
              }
            }
          }
          current = binary;
          // Adding two constants of kind 13 is folded here, before operator binding runs. The left
          // value is copied into a fresh constant and then the right value is added to it.
          if (binary.Operator == ڄ.BinaryOperator.Add && type != null && type.KindCode == 13 && binary.Left.ValueKind == ڄ.ValueKind.Constant && binary.Right.ValueKind == ڄ.ValueKind.Constant) {
            current = new ڄ.ConstantExpression();
            current.Position.CopyFrom(binary.Position);
            ((ڄ.ConstantExpression)current).Value = new ڄ.ConstantValue();
            ((ڄ.ConstantExpression)current).Value.ActualType = type;
            expression = current;
            ((ڄ.ConstantExpression)current).Value.CopyFrom(((ڄ.ConstantExpression)binary.Left).Value);
            ((ڄ.ConstantExpression)current).Value.Add(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
          } else {
            // A Resolved result replaces the node and returns at once. Only Unresolved goes on to
            // fold constants or type the node by hand, and any other result is treated as success.
            switch (project.BindBinaryOperator(scope, binary.Left, binary.Right, ref current, binary.Operator)) {
              case ڄ.ResolveResult.Failed:
                return false;

              case ڄ.ResolveResult.Resolved:
                expression = current;
                return true;

              case ڄ.ResolveResult.Unresolved:
                break;

              default:
                return true;
            }
            if (type == null) {
              project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenTypeMismatchAssign, project.GetDisplayTypeName(scope.CallContext, binary.Left) + '|' + ڄ.ConstantValue.OperatorSymbol(binary.Operator) + '|' + project.GetDisplayTypeName(scope.CallContext, binary.Right));
              return false;
            }
            binary.ActualType = type;
            if (binary.Left.ValueKind == ڄ.ValueKind.Constant && binary.Right.ValueKind == ڄ.ValueKind.Constant) {
              current = new ڄ.ConstantExpression();
              current.Position.CopyFrom(binary.Position);
              ((ڄ.ConstantExpression)current).Value = new ڄ.ConstantValue();
              ((ڄ.ConstantExpression)current).Value.ActualType = type;
              ((ڄ.ConstantExpression)current).Expression = expression;
              expression = current;
              // Arithmetic and bitwise operators ordered before Less start from a copy of the left
              // value and combine the right value into it. Comparisons only set BoolValue.
              if (binary.Operator < ڄ.BinaryOperator.Less) {
                ((ڄ.ConstantExpression)current).Value.AssignFrom(((ڄ.ConstantExpression)binary.Left).Value);
              }
              // Folding errors become diagnostics. An OverflowException reports a math overflow,
              // and any other exception reports a general math error; both fail the expression.
              try {
                switch (binary.Operator) {
                  case ڄ.BinaryOperator.Add:
                    ((ڄ.ConstantExpression)current).Value.Add(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Subtract:
                    ((ڄ.ConstantExpression)current).Value.Subtract(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Multiply:
                    ((ڄ.ConstantExpression)current).Value.Multiply(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.IntDivide:
                    ((ڄ.ConstantExpression)current).Value.IntDivide(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Divide:
                    ((ڄ.ConstantExpression)current).Value.Divide(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Modulo:
                    ((ڄ.ConstantExpression)current).Value.Modulo(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.ShiftLeft:
                    ((ڄ.ConstantExpression)current).Value.ShiftLeft(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.ShiftRight:
                    ((ڄ.ConstantExpression)current).Value.ShiftRight(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.And:
                    ((ڄ.ConstantExpression)current).Value.And(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Or:
                    ((ڄ.ConstantExpression)current).Value.Or(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Xor:
                    ((ڄ.ConstantExpression)current).Value.Xor(((ڄ.ConstantExpression)binary.Right).Value, ((ڄ.ConstantExpression)current).Value);
                    break;
                  case ڄ.BinaryOperator.Less:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsLessThan(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  case ڄ.BinaryOperator.Greater:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsGreaterThan(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  case ڄ.BinaryOperator.Equal:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsEqual(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  case ڄ.BinaryOperator.NotEqual:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsNotEqual(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  case ڄ.BinaryOperator.GreaterOrEqual:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsGreaterOrEqual(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  case ڄ.BinaryOperator.LessOrEqual:
                    ((ڄ.ConstantExpression)current).Value.BoolValue = ((ڄ.ConstantExpression)binary.Left).Value.IsLessOrEqual(((ڄ.ConstantExpression)binary.Right).Value);
                    break;
                  default:
                    project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenTypeMismatch, "");
                    return false;
                }
              }
              catch (System.OverflowException) {
                project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenMathOverflowError, "");
                return false;
              }

              catch {
                project.AddDiagnostic(binary.Position, ڄ.ErrorCode.GenMathError, "");
                return false;
              }
            } else {
              type = project.GetArgumentType(scope.CallContext, binary.Left);
              // Boolean And and Or with identical operand types become conditionals: "a and b" is
              // "if a then b else false", and "a or b" is "if a then true else b". The right side
              // is then evaluated only when needed. The original node is kept on the conditional.
              if (binary.Operator == ڄ.BinaryOperator.And || binary.Operator == ڄ.BinaryOperator.Or) {
                // type is not null-checked before KindCode is read, so a null left type throws
                // here.
                if (type.KindCode == 1 && project.GetArgumentType(scope.CallContext, binary.Right) == type) {
                  if (binary.Operator == ڄ.BinaryOperator.And) {
                    current = new ڄ.ConditionalExpression(binary.Left, (ڄ.ExpressionNode)project.CreateBooleanConstant(binary.Position, false), binary.Right, project.CharType);
                    current.Position.CopyFrom(binary.Position);
                    ((ڄ.ConditionalExpression)current).OriginalExpression = binary;
                  } else {
                    current = new ڄ.ConditionalExpression(binary.Left, binary.Right, (ڄ.ExpressionNode)project.CreateBooleanConstant(binary.Position, true), project.CharType);
                    current.Position.CopyFrom(binary.Position);
                    ((ڄ.ConditionalExpression)current).OriginalExpression = binary;
                  }
                  expression = current;
                }
              }
            }
            ExpressionHelper.FinishBinaryExpression(project, scope, ref expression);
          }
          break;
        case ڄ.ValueKind.Conditional:
          break;

        default:
          break;
      }
      return true;
    }

    /// <summary>
    /// Converts a constant value in place to targetType. A snapshot of the original is read from,
    /// so writing the new field cannot corrupt the source. Returns false when no rule applies, and
    /// in that case value is left as it was.
    /// </summary>
    internal static bool TryConvertConstant(ڄ.ConstantValue value, ڄ.TypeSymbol targetType) {
      ڄ.ConstantValue original = new ڄ.ConstantValue();
      original.CopyFrom(value);

      // Integral, kind 203 and kind 1 sources move between these kinds by reading the field for
      // the target kind from the snapshot. Targets with no case keep only the new ActualType.
      if (ڄ.Helpers.IsIntegralKind(targetType.KindCode) || targetType.KindCode == 203 || targetType.KindCode == 1) {
        if (value.IsIntegral || value.KindCode == 203 || value.KindCode == 1) {
          value.ActualType = targetType;
          switch (targetType.KindCode) {
            case 4:
              value.ByteValue = original.ByteValue;
              break;
            case 3:
              value.SByteValue = original.SByteValue;
              break;
            case 6:
              value.UInt16Value = original.UInt16Value;
              break;
            case 5:
              value.Int16Value = original.Int16Value;
              break;
            case 8:
              value.UInt32Value = original.UInt32Value;
              break;
            case 7:
              value.Int32Value = original.Int32Value;
              break;
            case 10:
              value.UInt64Value = original.UInt64Value;
              break;
            case 9:
              value.Int64Value = original.Int64Value;
              break;
            case 203:
              value.Int64Value = original.Int64Value;
              break;
          }
          return true;
        }
      }
      // Any numeric source converts to a float kind: kind 12 reads DoubleValue and kind 11 reads
      // SingleValue.
      if (ڄ.Helpers.IsFloatKind(targetType.KindCode) && ڄ.Helpers.IsNumericKind(value.KindCode)) {
        value.ActualType = targetType;
        switch (targetType.KindCode) {
          case 12:
            value.DoubleValue = original.DoubleValue;
            break;
          case 11:
            value.SingleValue = original.SingleValue;
            break;
        }
        return true;
      }
      // The same kind needs no change.
      if (targetType.KindCode == value.KindCode) {
        return true;
      }
      if (targetType.IsEnum || ڄ.Helpers.IsIntegralKind(targetType.KindCode)) {
        // A kind 2 source converts to an enum or integral target by casting CharValue to the
        // target's field type.
        if (value.KindCode == 2) {
          value.ActualType = targetType;
          switch (targetType.KindCode) {
            case 4:
              value.ByteValue = (byte)original.CharValue;
              break;
            case 3:
              value.SByteValue = (sbyte)original.CharValue;
              break;
            case 6:
              value.UInt16Value = original.CharValue;
              break;
            case 5:
              value.Int16Value = (short)original.CharValue;
              break;
            case 8:
              value.UInt32Value = original.CharValue;
              break;
            case 7:
              value.Int32Value = original.CharValue;
              break;
            case 10:
              value.UInt64Value = original.CharValue;
              break;
            case 9:
              value.Int64Value = original.CharValue;
              break;
          }
          return true;
        }
      }
      // Integral or enum values become kind 2 through their Int32Value.
      if (targetType.KindCode == 2) {
        if (ڄ.Helpers.IsIntegralKind(value.KindCode) || value.ActualType != null && value.ActualType.IsEnum) {
          value.ActualType = targetType;
          value.CharValue = (char)original.Int32Value;
          return true;
        }
      }
      // A kind 2 value converts to kind 13 as a one-character string.
      if (targetType.KindCode == 13 && value.KindCode == 2) {
        value.ActualType = targetType;
        value.StringValue = original.CharValue.ToString();
        return true;
      }
      return false;
    }
  }
}
