/*
 * Works out expression types for code completion and builds signature hints and completion items
 * from them. GetBinaryOperatorResult derives an operator's result type from its two operand nodes.
 * It tries built-in rules first, then searches the operand types' own operators through overload
 * resolution. ResolveExpressionType evaluates a parse node and, for an anonymous method with an
 * expected type in the context, calls ResolveAnonymousMethod, which adds the lambda's parameters
 * to the shared SymbolContext's Locals, evaluates the body in scope and removes them again.
 * AddMethodHints turns a method list into parameter-hint signatures on context.ParameterHints,
 * while FindNamedMemberType and AddPropertyAssignments look up members by name and offer 'name :=
 * ' items for properties.
 */
namespace CodeCompletion
{
    using BranoMex.Prirara.CodeModel;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using CoreModel;
    using ParseTree;
    using BranoMex.Prirara.Compiler.Properties;

    public partial class CodeCompletionProvider : CoreModel.OverloadResolver
    {
        /// <summary>
        /// Returns a TypedValue holding the result type of left op right, or an ErrorValue when no
        /// rule and no operator applies. Operand types come from GetArgumentType. Nullable operands
        /// are unwrapped so the rules see their underlying types, and a found result is wrapped as
        /// nullable again at the end. Is, IsNot, In, As and Coalesce return straight from the
        /// switch and skip that wrapping.
        /// </summary>
        internal CoreModel.ExpressionNode GetBinaryOperatorResult(SymbolContext context, CoreModel.ExpressionNode left, CoreModel.ExpressionNode right, ParseTree.BinaryOperator op)
        {
            CoreModel.ExpressionNode result;
            CoreModel.TypeReference leftType = base.GetArgumentType(null, left);
            CoreModel.TypeReference rightType = base.GetArgumentType(null, right);
            CoreModel.TypeReference resultType = null;
            // Set when either operand is nullable. It makes the operator search pass plain typed
            // values of the unwrapped types, and it makes the final result nullable.
            bool nullable = false;
            if ((leftType != null) && leftType.IsNullable)
            {
                nullable = true;
                // GetGenInstParam(0) takes the nullable type's single type argument, so a nullable
                // Int32 operand is treated as Int32 from here on.
                leftType = leftType.GetGenInstParam(0);
            }
            if ((rightType != null) && rightType.IsNullable)
            {
                nullable = true;
                rightType = rightType.GetGenInstParam(0);
            }
            // Modified types are peeled one layer per pass until an unmodified type remains, so
            // the TypeCode tests below see the actual type.
            while ((leftType != null) && (leftType.Kind == CoreModel.TypeKind.Modified))
            {
                leftType = leftType.ModActualType;
            }
            while ((rightType != null) && (rightType.Kind == CoreModel.TypeKind.Modified))
            {
                rightType = rightType.ModActualType;
            }
            // A null literal has no type of its own, so it takes the other side's type and goes
            // through that type's rules. Only one side is filled. When both sides are null
            // literals, both types stay null, no rule runs and the result is an ErrorValue.
            if (((rightType == null) && (right != null)) && (right.ValueKind == CoreModel.ValueKind.tyNull))
            {
                rightType = leftType;
            }
            else if (((leftType == null) && (left != null)) && (left.ValueKind == CoreModel.ValueKind.tyNull))
            {
                leftType = rightType;
            }
            // Rules run when both types are known, or when only the left type is known and the
            // operator is Is, IsNot or As. Otherwise resultType stays null, and the operator
            // search below is skipped as well, because it needs both types.
            if (((leftType != null) && (rightType != null)) || (((leftType != null) && (rightType == null)) && (((op == ParseTree.BinaryOperator.IsNot) || (op == ParseTree.BinaryOperator.Is)) || (op == ParseTree.BinaryOperator.As))))
            {
                switch (op)
                {
                    case ParseTree.BinaryOperator.Add:
                        // An unmanaged pointer, or a type with TypeCode 203, plus an integer keeps
                        // the left type.
                        if ((leftType.IsUnmanagedPtr && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode)) || ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode)))
                        {
                            resultType = leftType;
                        }
                        else if (((leftType.TypeCode == 203) && (rightType.TypeCode == 203)) && CoreModel.OverloadResolver.Compare(leftType, rightType, false))
                        {
                            resultType = leftType;
                        }
                        else if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            // Two integers give the common integer type from GetCommonIntegerType.
                            resultType = base.GetCommonIntegerType(leftType, rightType);
                        }
                        else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode))
                        {
                            // For two numeric operands, the left type wins when it is a floating
                            // type; otherwise the right type is used.
                            if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            {
                                resultType = leftType;
                                break;
                            }
                            // For example, Int32 + Double reaches this line and gives Double,
                            // while Double + Int32 takes the branch above and also gives Double.
                            resultType = rightType;
                        }
                        else if ((leftType.TypeCode == 13) || (leftType.TypeCode == 2))
                        {
                            if ((rightType.TypeCode == 13) || (rightType.TypeCode == 2))
                            {
                                resultType = this.FStringTypeDef;
                            }
                        }
                        break;

                    case ParseTree.BinaryOperator.Subtract:
                        // Subtract mirrors Add for TypeCode 203 or a pointer minus an integer. It
                        // has no rule for two TypeCode 203 values or for the string codes, so
                        // those cases go to the operator search.
                        if ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = leftType;
                        }
                        else if ((leftType.IsUnmanagedPtr && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode)) && (op == ParseTree.BinaryOperator.Subtract))
                        {
                            resultType = leftType;
                        }
                        else if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = base.GetCommonIntegerType(leftType, rightType);
                        }
                        else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode))
                        {
                            if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            {
                                resultType = leftType;
                            }
                            else
                            {
                                resultType = rightType;
                            }
                        }
                        break;

                    case ParseTree.BinaryOperator.Multiply:
                    case ParseTree.BinaryOperator.Divide:
                    case ParseTree.BinaryOperator.Modulus:
                        if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = base.GetCommonIntegerType(leftType, rightType);
                        }
                        // This is a separate if, not else-if. Two integers also pass the numeric
                        // test, and its result overwrites the integer one.
                        if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode))
                        {
                            if (CoreModel.Helpers.IsFloatKind(leftType.TypeCode))
                            {
                                resultType = leftType;
                                break;
                            }
                            resultType = rightType;
                        }
                        break;

                    // IntegerDivide has only the integer rule. Floating operands fall through to
                    // the operator search.
                    case ParseTree.BinaryOperator.IntegerDivide:
                        if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = base.GetCommonIntegerType(leftType, rightType);
                        }
                        break;

                    case ParseTree.BinaryOperator.ShiftLeft:
                    case ParseTree.BinaryOperator.ShiftRight:
                        if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            // A shift keeps the left operand's type. The right integer type does
                            // not widen it.
                            resultType = leftType;
                        }
                        break;

                    case ParseTree.BinaryOperator.And:
                    case ParseTree.BinaryOperator.Or:
                    case ParseTree.BinaryOperator.Xor:
                        // Integers combine to the common integer type. A TypeCode 203 operand with
                        // itself, or with an integer on either side, keeps the TypeCode 203 side.
                        // Two FBooleanTypeDef operands stay Boolean. The first TypeCode 203 branch
                        // compares the two TypeReference objects by reference.
                        if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = base.GetCommonIntegerType(leftType, rightType);
                        }
                        else if ((leftType == rightType) && (leftType.TypeCode == 203))
                        {
                            resultType = leftType;
                        }
                        else if ((leftType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            resultType = leftType;
                        }
                        else if ((rightType.TypeCode == 203) && CoreModel.Helpers.IsIntegerKind(leftType.TypeCode))
                        {
                            resultType = rightType;
                        }
                        else if ((leftType == this.FBooleanTypeDef) && (rightType == this.FBooleanTypeDef))
                        {
                            resultType = leftType;
                        }
                        break;

                    case ParseTree.BinaryOperator.Less:
                    case ParseTree.BinaryOperator.Greater:
                    case ParseTree.BinaryOperator.LessOrEqual:
                    case ParseTree.BinaryOperator.GreaterOrEqual:
                        if (CoreModel.Helpers.IsIntegerKind(leftType.TypeCode) && CoreModel.Helpers.IsIntegerKind(rightType.TypeCode))
                        {
                            // Ordering between integers is accepted when both are unsigned or both
                            // signed, or when their size classes differ.
                            if ((CoreModel.Helpers.IsIntegerKindCode(leftType.TypeCode) == CoreModel.Helpers.IsIntegerKindCode(rightType.TypeCode)) || (CoreModel.Helpers.GetSizeClass(leftType.TypeCode) != CoreModel.Helpers.GetSizeClass(rightType.TypeCode)))
                            {
                                // A signed and an unsigned integer of the same size class set
                                // nothing here and go on to the operator search.
                                resultType = this.FBooleanTypeDef;
                            }
                        }
                        else if (CoreModel.Helpers.IsNumericCode(leftType.TypeCode) && CoreModel.Helpers.IsNumericCode(rightType.TypeCode))
                        {
                            resultType = this.FBooleanTypeDef;
                        }
                        else if ((leftType.TypeCode == 203) && (rightType.TypeCode == 203))
                        {
                            if (CoreModel.OverloadResolver.Compare(leftType, rightType, false))
                            {
                                resultType = this.FBooleanTypeDef;
                            }
                        }
                        else if ((leftType.TypeCode == 13) || (leftType.TypeCode == 2))
                        {
                            if ((rightType.TypeCode == 13) || (rightType.TypeCode == 2))
                            {
                                resultType = this.FBooleanTypeDef;
                            }
                        }
                        break;

                    case ParseTree.BinaryOperator.Equal:
                    case ParseTree.BinaryOperator.NotEqual:
                        // Equality needs either side to be assignable to the other. It is refused
                        // when either side is a CompilerDirective, and for two value types whose TypeCode
                        // is -1.
                        if ((base.IsCompatibleWith(rightType, leftType) || base.IsCompatibleWith(leftType, rightType)) && !(((leftType is CoreModel.CompilerDirective) || (rightType is CoreModel.CompilerDirective)) || ((leftType.IsValueType && rightType.IsValueType) && (leftType.TypeCode == -1))))
                        {
                            resultType = this.FBooleanTypeDef;
                        }
                        break;

                    case ParseTree.BinaryOperator.Is:
                    case ParseTree.BinaryOperator.IsNot:
                        // Is and IsNot always give Boolean, whatever the operand types, including
                        // when the right side has no type.
                        return new TypedValue(this.FBooleanTypeDef);

                    case ParseTree.BinaryOperator.As:
                        // As needs a right operand. Without one, the result is an ErrorValue built
                        // from Resources.ᯢ.
                        if (right == null)
                        {
                            return new ErrorValue(Resources.ᯢ(right));
                        }
                        // When the right operand names a type (a class reference), that type is the
                        // result.
                        if (right.ValueKind == CoreModel.ValueKind.ClassReference)
                        {
                            return new TypedValue((right as CoreModel.ClassReference).ReferencedType);
                        }
                        // Otherwise the right operand's evaluated type, after nullable and
                        // modifier unwrapping, is the result.
                        return new TypedValue(rightType);

                    case ParseTree.BinaryOperator.In:
                        // In always gives Boolean.
                        return new TypedValue(this.FBooleanTypeDef);

                    case ParseTree.BinaryOperator.Coalesce:
                        // Coalesce returns the left operand node itself, not a TypedValue of its
                        // unwrapped type.
                        return left;
                }
            }
            // No built-in rule matched. Operators declared on the left type are tried first, then
            // those on the right type, and the first match's result type is used.
            if (resultType == null)
            {
                CoreModel.ArgumentList arguments = new CoreModel.ArgumentList();
                // For nullable operands the arguments are TypedValues of the unwrapped types, so
                // the operators are matched against the underlying types. Otherwise the original
                // operand nodes are passed as they are.
                if (nullable)
                {
                    arguments.Add().Value = new TypedValue(leftType);
                }
                else
                {
                    arguments.Add().Value = left;
                }
                if (nullable)
                {
                    arguments.Add().Value = new TypedValue(rightType);
                }
                else
                {
                    arguments.Add().Value = right;
                }
                CoreModel.MethodList operators = new CoreModel.MethodList();
                if ((leftType != null) && (rightType != null))
                {
                    leftType.GetBinOperators(op, operators);
                    // MatchContext.State is set to the caller's context before each FindBestMatch
                    // call, including the second one.
                    MatchContext.State = context;
                    base.FindBestMatch(null, null, MatchContext, leftType, operators, arguments);
                    // When operators still holds an entry after FindBestMatch, the first entry's
                    // result type is used, instantiated with arguments.GenericArguments against
                    // the left type.
                    if (operators.Count > 0)
                    {
                        resultType = base.InstantiateGenerics(leftType, arguments.GenericArguments, operators.GetItem(0).Result.Type);
                    }
                    else
                    {
                        // The same list is reused here. It is empty at this point, because the
                        // left search left no entry.
                        rightType.GetBinOperators(op, operators);
                        MatchContext.State = context;
                        base.FindBestMatch(null, null, MatchContext, rightType, operators, arguments);
                        if (operators.Count > 0)
                        {
                            resultType = base.InstantiateGenerics(rightType, arguments.GenericArguments, operators.GetItem(0).Result.Type);
                        }
                    }
                }
            }
            if (resultType != null)
            {
                if (nullable)
                {
                    // A nullable result is rebuilt by wrapping the result type with NullableTypeMarker, the same
                    // way the operands were unwrapped.
                    result = new TypedValue(new CoreModel.NullableType(this, base.NullableTypeMarker, resultType));
                    return result;
                }
                result = new TypedValue(resultType);
                return result;
            }
            // The error text is the left type name, the operator symbol and the right type name,
            // joined by single spaces and passed to Resources.ᰁ.
            result = new ErrorValue(Resources.ᰁ(base.GetTypeName(null, left) + " " + CoreModel.ConstantValue.BinaryOperatorSymbol(op) + " " + base.GetTypeName(null, right)));
            return result;
        }

        /// <summary>
        /// Resolves a node's type. An anonymous method is resolved against the expected delegate in
        /// context.ExpectedType, and a result stored in context.PrecomputedValue takes priority. Outside a parameter list,
        /// a meta-type result becomes null.
        /// </summary>
        internal CoreModel.ExpressionNode ResolveExpressionType(SymbolContext context, ParseTree.ParseNode node)
        {
            CoreModel.ExpressionNode result = EvaluateExpression(context, node);
            if (((result != null) && (result.ValueKind == CoreModel.ValueKind.tyAnonymousMethod)) && (context.ExpectedType != null))
            {
                ResolveAnonymousMethod(context, context.ExpectedType, null, result as AnonymousMethodResult, null);
                // A PrecomputedValue present after resolution is returned at once and replaces the
                // evaluated anonymous method.
                if (context.PrecomputedValue != null) return context.PrecomputedValue;
            }
            if (context.PrecomputedValue != null)
            {
                result = context.PrecomputedValue;
            }
            else if ((context.ContextNode == null) || (context.ContextNode.NodeType != ParseTree.MessageCode.ntParameters))
            {
                // A meta-type result (what the anonymous-method resolution above also takes for
                // no result) is none outside a parameter list; values and types are kept, so a
                // call's arguments resolve.
                if ((result != null) && (result.ValueKind == CoreModel.ValueKind.tyMetaType))
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one signature to context.ParameterHints for each distinct method in members, once
        /// ShouldCollectSignatures agrees. Methods whose generic parameter count differs from the
        /// explicit type arguments are skipped. A method whose signature repeats an earlier one is
        /// also dropped. For extension methods, the first parameter is the receiver: it must accept
        /// type and is left out of the shown parameters.
        /// </summary>
        internal void AddMethodHints(CoreModel.TypeReference type, SymbolContext context, [DefaultParameterValue(null)] ParseTree.GenericArgumentsNode typeArgs, [DefaultParameterValue(null)] IList<CoreModel.TypeReference> genericArgs, ParseTree.SyntaxNode node, CoreModel.MethodList members, [DefaultParameterValue(false)] bool isExtension)
        {
            if (!ShouldCollectSignatures(context, typeArgs, genericArgs, node))
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            // genericArgs is reassigned for each method below, so originalArgs keeps the caller's
            // list and each method starts from it.
            IList<CoreModel.TypeReference> originalArgs = genericArgs;
            for (int i = 0; i < members.Count; i++)
            {
                CoreModel.MethodSymbol member = members.GetItem(i);
                if ((typeArgs != null) && (member.GenericParameterCount != typeArgs.Units.Count))
                {
                    continue;
                }
                CoreModel.TypeReference owner = base.GetDeclaringInstance(type, (CoreModel.ITypedMember)member);
                // An earlier method hides this one when its parameter count, result type and every
                // parameter's modifier and type are equal. Types are instantiated against each
                // method's declaring instance and compared by Compare. Names are not compared. For
                // example, with equal result types, [A(x: Int32), B(y: Int32)] keeps only A.
                for (int k = 0; k < i; k++)
                {
                    CoreModel.MethodSymbol other = members.GetItem(k);
                    CoreModel.TypeReference otherOwner = base.GetDeclaringInstance(type, (CoreModel.ITypedMember)other);
                    if (other.ParameterCount != member.ParameterCount)
                    {
                        continue;
                    }
                    if ((typeArgs != null) && (other.GenericParameterCount != typeArgs.Units.Count))
                    {
                        continue;
                    }
                    if (!CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(owner, null, member.Result.Type), base.InstantiateGenerics(otherOwner, null, other.Result.Type), true))
                    {
                        continue;
                    }
                    for (int p = 0; p < member.ParameterCount; p++)
                    {
                        if ((member.GetParameter(p).Modifier != other.GetParameter(p).Modifier) || !CoreModel.OverloadResolver.Compare(base.InstantiateGenerics(owner, null, member.GetParameter(p).Type), base.InstantiateGenerics(otherOwner, null, other.GetParameter(p).Type), true))
                        {
                            // A differing parameter clears other, which marks that earlier method
                            // as not a duplicate.
                            other = null;
                            break;
                        }
                    }
                    if (other != null)
                    {
                        // Clearing member marks the current method as a duplicate, and the
                        // continue below skips it.
                        member = null;
                        break;
                    }
                }
                if (member == null)
                {
                    continue;
                }
                genericArgs = originalArgs;
                // With no caller-supplied generic arguments, an extension method must accept type
                // in its first parameter. IsCompatibleWith is given a fresh list of null slots,
                // one per generic parameter, and that list then instantiates the shown parameter
                // and result types. A method that fails the check is skipped.
                if ((((originalArgs == null) && isExtension) && (type != null)) && (member.ParameterCount > 0))
                {
                    genericArgs = new List<CoreModel.TypeReference>();
                    for (int k = 0; k < member.GenericParameterCount; k++)
                    {
                        genericArgs.Add(null);
                    }
                    if (!base.IsCompatibleWith(member.GetParameter(0).Type, type, genericArgs))
                    {
                        continue;
                    }
                }
                // For an extension method the receiver is left out, so entry j shows parameter j +
                // 1.
                ParseTree.ParameterSignature[] parameters = new ParseTree.ParameterSignature[member.ParameterCount - (isExtension ? 1 : 0)];
                for (int j = 0; j < parameters.Length; j++)
                {
                    CoreModel.ParameterSymbol parameter = member.GetParameter(j + (isExtension ? 1 : 0));
                    // sb is shared across parameters and cleared for each one.
                    sb.Length = 0;
                    // params takes precedence over the modifier. Only Var and Out add a prefix.
                    if (parameter.IsParams)
                    {
                        sb.Append("params ");
                    }
                    else
                    {
                        switch (parameter.Modifier)
                        {
                            case CoreModel.ParameterMode.Var:
                                {
                                    sb.Append("var ");
                                    break;
                                }

                            case CoreModel.ParameterMode.Out:
                                {
                                    sb.Append("out ");
                                    break;
                                }
                        }
                    }
                    sb.Append(parameter.Name);
                    sb.Append(": ");
                    // Each parameter reads 'name: Type', plus ' := value' when a default constant
                    // exists, as in 'var x: T := value'.
                    sb.Append(FormatContextTypeName(context, base.InstantiateGenerics(type, genericArgs, parameter.Type)));
                    CoreModel.ConstantValue initializer = parameter.DefaultConstant;
                    if (initializer != null)
                    {
                        sb.Append(" := ");
                        sb.Append(RelativePathToValue(initializer));
                    }
                    parameters[j] = new ParseTree.ParameterSignature(parameter.Name, sb.ToString(), this.GetDocText(parameter));
                }
                string caption = "";
                // A constructor's caption is the type name. For a method implementation node the
                // hints are locked, and the method name loses its first four characters. Otherwise
                // the caption is 'Type.Name'.
                if (member.Kind == CoreModel.MethodKind2.Constructor)
                {
                    caption = CoreModel.OverloadResolver.GetTypeName(type);
                }
                else if (node.NodeType == ParseTree.MessageCode.ntMethodImpl)
                {
                    context.ParameterHints.IsLocked = true;
                    caption = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", new object[] { FormatContextTypeName(context, type), member.Name.Substring(4) });
                }
                else
                {
                    caption = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", new object[] { FormatContextTypeName(context, type), member.Name });
                }
                // The result part is ' : Type', with the result type instantiated the same way as
                // the parameters, or empty when the method has no result type.
                ParseTree.MethodSignature item = new ParseTree.MethodSignature(caption, ((member.Result.Type != null) ? (" : " + FormatContextTypeName(context, base.InstantiateGenerics(type, genericArgs, member.Result.Type))) : ""), this.GetDocText(member), parameters);
                // Generic parameters are listed in order, with their names and doc text.
                if (member.GenericParameterCount > 0)
                {
                    item.GenericParameters = new List<ParseTree.GenericParameterSignature>();
                    for (int k = 0; k < member.GenericParameterCount; k++)
                    {
                        item.GenericParameters.Add(new ParseTree.GenericParameterSignature(member.GetGenericParameter(k).Name, this.GetDocText(member.GetGenericParameter(k))));
                    }
                }
                context.ParameterHints.AddSignature(item);
            }
        }

        /// <summary>
        /// Returns the type of a variable named name on type. Failing that, it returns the first
        /// parameter type of the first property entry that has exactly one parameter. It returns
        /// null when type is null or nothing matches. The name is upper-cased before HasVar, GetVar
        /// and GetProperties receive it.
        /// </summary>
        internal CoreModel.TypeReference FindNamedMemberType(SymbolContext context, CoreModel.TypeReference type, CoreModel.TypeFindMethodsMask visibility, string name)
        {
            CoreModel.TypeReference result = default(CoreModel.TypeReference);
            if (type == null) return result;
            name = CoreModel.Helpers.ToUpperFast(name);
            if (type.HasVar(visibility, name)) return ((CoreModel.ITypedMember)type.GetVar(visibility, name)).Type;
            CoreModel.MethodList values = new CoreModel.MethodList();
            type.GetProperties(visibility, name, true, values);
            // Entries are removed from the end, so RemoveAt never shifts an entry that is still to
            // be checked.
            for (int i = values.Count - 1; i >= 0; i--)
            {
                if (values.GetItem(i).ParameterCount != 1) values.RemoveAt(i);
            }
            if (values.Count == 0) return null;
            return values.GetItem(0).GetParameter(0).Type;
        }

        /// <summary>
        /// Adds a 'Name := ' item for each accessible property or static property of type. This
        /// happens only when the current link node is a member access or get-message node. A name
        /// that matches a keyword once upper-cased is prefixed with '&amp;', so a member X in the
        /// keyword table is inserted as '&amp;X := '.
        /// </summary>
        internal void AddPropertyAssignments(SymbolContext context, CoreModel.TypeReference type, CoreModel.TypeFindMethodsMask visibility, IDEListItemCollection items)
        {
            if (context.CurrentLinkNode == null)
            {
                return;
            }
            if ((context.CurrentLinkNode.NodeType != ParseTree.MessageCode.ntMemberAccess) && (context.CurrentLinkNode.NodeType != ParseTree.MessageCode.ntGetMessage))
            {
                return;
            }
            if (type == null)
            {
                return;
            }
            CoreModel.MemberEntry[] members = null;
            // GetMembers may leave members null, and count then stays zero.
            type.GetMembers(ref members);
            int count = (members != null) ? members.Length : 0;
            for (int i = 0; i < count; i++)
            {
                if (!CoreModel.Helpers.IsAccessible(members[i].Access, visibility))
                {
                    continue;
                }
                string name = members[i].Name;
                if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(name)))
                {
                    name = "&" + name;
                }
                name = name + " := ";
                // Only properties and static properties become items. Other accessible members are
                // passed over after their name is built.
                if ((members[i].KindWithStatic == CoreModel.MemberKindWithStatic.Property) || (members[i].KindWithStatic == CoreModel.MemberKindWithStatic.Static_Property))
                {
                    items.Add(new ParseTree.MemberInfo(type, members[i], type, this, false)
                    {
                        InsertText = name
                    }, false);
                }
            }
        }

        /// <summary>
        /// Infers an anonymous method's result from the delegate it is assigned to. A generic type
        /// compatible with TargetType is first unwrapped to its first argument. The method fails when the
        /// delegate is not a delegate type, the context is null, or the parameter count differs
        /// from Invoke.
        /// </summary>
        internal bool ResolveAnonymousMethod(SymbolContext context, CoreModel.TypeReference delegateType, CoreModel.TypeReference owner, AnonymousMethodResult method, IList<CoreModel.TypeReference> genericArgs)
        {
            // When TargetType is set, accepts delegateType and delegateType is a generic instance,
            // the first type argument is taken as the delegate to match.
            if (((TargetType != null) && TargetType.IsCompatibleWith(delegateType, null)) && (delegateType is CoreModel.GenericInstance))
            {
                delegateType = (delegateType as CoreModel.GenericInstance).TypeArguments[0];
            }
            if (!delegateType.IsDelegate)
            {
                return false;
            }
            if (context == null)
            {
                return false;
            }
            CoreModel.MethodSymbol invoke = CoreModel.OverloadResolver.GetDelegateInvoke(base.InstantiateGenerics(owner, genericArgs, delegateType));
            // The lambda must name exactly as many parameters as the delegate's Invoke method
            // takes.
            if ((invoke == null) || (invoke.ParameterCount != method.Node.ParameterNames.Count))
            {
                return false;
            }
            CoreModel.TypeReference resolvedDelegate = base.InstantiateGenerics(owner, genericArgs, delegateType);
            // Each lambda parameter becomes a LocalVariable typed from the matching Invoke
            // parameter and is added to context.Locals so the body can see it. Every return after
            // this point removes them again in reverse order.
            LocalVariable[] locals = new LocalVariable[method.Node.ParameterNames.Count];
            for (int i = 0; i < method.Node.ParameterNames.Count; i++)
            {
                locals[i] = new LocalVariable(this, context, method.Node.ParameterNames[i].sb, base.InstantiateGenerics(resolvedDelegate, invoke.GetParameter(i).Type));
                context.Locals.Add(locals[i]);
            }
            // Scope is set at the last parameter name, or at the first expression descendant when
            // there are no parameters, before the body is evaluated.
            ParseTree.SyntaxNode node = null;
            if (method.Node.ParameterNames.Count > 0)
            {
                node = method.Node.ParameterNames[method.Node.ParameterNames.Count - 1];
            }
            else
            {
                node = method.Node.FindDescendantOfKind(ParseTree.MessageCode.ntExpression);
            }
            this.SetScope(context, node, true);
            CoreModel.ExpressionNode bodyResult = this.EvaluateExpression(context, method.Node.Body);
            // A null or meta-type body result is a failure. Scope is set at the body and the
            // locals are removed before returning false.
            if ((bodyResult == null) || (bodyResult.ValueKind == CoreModel.ValueKind.tyMetaType))
            {
                this.SetScope(context, method.Node.Body, false);
                for (int j = locals.Length - 1; j >= 0; j--)
                {
                    context.Locals.Remove(locals[j]);
                }
                return false;
            }
            CoreModel.TypeReference targetType = base.InstantiateGenerics(owner, genericArgs, delegateType);
            // GetBodyResultType gives the body's type against the instantiated delegate.
            // IsCompatibleWith is then run between Invoke's result type and that type with
            // genericArgs passed in, and the method goes on whatever it returns.
            CoreModel.TypeReference genericResult = this.GetBodyResultType(context, method.Node.Body, targetType);
            if (invoke.Result.Type != null)
            {
                base.IsCompatibleWith(base.InstantiateGenerics(targetType, null, invoke.Result.Type), genericResult, genericArgs);
            }
            // The inferred body type is stored on the AnonymousMethodResult, and scope and locals
            // are restored before returning true.
            method.BodyType = genericResult;
            bool flag = true;
            this.SetScope(context, method.Node.Body, false);
            for (int k = locals.Length - 1; k >= 0; k--)
            {
                context.Locals.Remove(locals[k]);
            }
            return flag;
        }
    }
}
