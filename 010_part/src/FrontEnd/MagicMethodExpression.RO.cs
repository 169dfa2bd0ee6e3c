/*
 * Lowers calls to built-in pseudo-functions into ordinary expression nodes while a method body is
 * being bound. ResolveIntrinsicCall first resolves the call's generic arguments and parameters. It
 * then matches the name against the SpecialFunctions names, checks the argument shape, builds a
 * replacement node, writes it into the ref expression and returns Handled. Any error is reported
 * and gives Failed, and an unrecognised name gives NotHandled with the expression left as it was.
 * The Build* helpers hold the per-function lowering; when one reports an error it returns null,
 * which the dispatcher turns into Failed. All state flows through the ScopeContext, its Host and
 * the CompilerProject, and the class keeps none of its own.
 */
namespace FrontEnd
{
    using System;
    using System.CodeDom;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using CoreModel;

    /// <summary>
    /// Holds only static lowering routines and carries no per-instance state, so calls from
    /// different binding contexts share nothing through it.
    /// </summary>
    internal class IntrinsicResolver
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is reached statically.
        /// </summary>
        private IntrinsicResolver()
        {
        }

        /// <summary>
        /// Builds the boolean test used by Assigned: an IsAssigned unary over the argument, typed
        /// as the host's boolean type. A future-typed argument is first rewritten through
        /// BindDelegateInvoke, so the test applies to the invoked result rather than the future
        /// itself. If that binding fails the method returns null. A non-nullable value type gets a
        /// warning that the check always evaluates to true, but the node is still produced.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildTypeCast(ScopeContext context, CoreModel.ExpressionNode expression)
        {
            // The type is read from the original argument and is not refreshed after the future
            // rewrite below, so the value-type warning judges the argument's own type, not the
            // invoked result's type.
            CoreModel.TypeReference type = context.Host.GetArgumentType(context.Method, expression);
            if ((type != null) && type.IsFuture)
            {
                CoreModel.ExpressionNode invoked = context.Host.BindDelegateInvoke(context.Method, expression, type);
                // A failed delegate binding aborts the whole Assigned lowering; the dispatcher
                // maps this null to Failed.
                if (invoked == null)
                {
                    return null;
                }
                expression = invoked;
            }
            // A generic parameter triggers the warning only when it carries the value-type
            // constraint. Nodes without a valid source position never produce the warning.
            if ((((type != null) && type.IsValueType) && !type.IsNullable) && (((type.Kind != CoreModel.TypeKind.GenericParameter) || type.HasIsValueTypeConstraint) && expression.Position.IsValid))
            {
                context.Host.AddWarning(expression, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, "true");
            }
            // The unary takes the argument's position, so later diagnostics on the check point at
            // the argument text.
            CoreModel.UnaryNode unary = new CoreModel.UnaryNode();
            unary.Position.Assign(expression.Position);
            unary.Operator = CoreModel.OperatorKind.IsAssigned;
            unary.Operand = expression;
            unary.Type = context.Host.FBooleanTypeDef;
            return unary;
        }

        /// <summary>
        /// Builds the check for FutureAssigned: the same IsAssigned unary as BuildTypeCast, but
        /// with no delegate-invoke rewrite and no warning. An argument whose type is unknown or not
        /// a future is rejected with a TypeMismatch and null.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildFutureCheck(ScopeContext context, CoreModel.ExpressionNode expression)
        {
            CoreModel.TypeReference type = context.Host.GetArgumentType(context.Method, expression);
            if ((type == null) || !type.IsFuture)
            {
                // The message argument pairs the found type name and the expected kind, separated
                // by a pipe, as in the other mismatch reports in this class.
                context.Host.AddDiagnostic(expression, CoreModel.ErrorCode.TypeMismatch, CoreModel.Helpers.GetDisplayTypeName(type) + "|future");
                return null;
            }
            CoreModel.UnaryNode unary = new CoreModel.UnaryNode();
            unary.Position.Assign(expression.Position);
            unary.Operator = CoreModel.OperatorKind.IsAssigned;
            unary.Operand = expression;
            unary.Type = context.Host.FBooleanTypeDef;
            return unary;
        }

        /// <summary>
        /// Builds an Int32-typed conditional that yields expression when source is assigned and the
        /// constant 0 otherwise. For example, an unassigned source makes the whole node evaluate to
        /// 0. The condition is an IsAssigned unary over source typed as primitive type 1.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildCopyCall(ScopeContext context, CoreModel.ExpressionNode expression, CoreModel.ExpressionNode source)
        {
            CoreModel.ConditionalExpression result = new CoreModel.ConditionalExpression();
            result.WhenTrue = expression;
            // The false branch is a zero constant of primitive type 7, the code that BuildLowBound
            // and BuildHighBound give the 32-bit signed range.
            result.WhenFalse = new CodeModel.ConstantInitializer();
            ((CodeModel.ConstantInitializer) result.WhenFalse).Value = new CoreModel.ConstantValue(context.Host.GetPrimitiveType(7));
            ((CodeModel.ConstantInitializer) result.WhenFalse).Value.AsInt32 = 0;
            result.Type = context.Host.FInt32TypeDef;
            result.Condition = new CoreModel.UnaryNode();
            ((CoreModel.UnaryNode) result.Condition).Operand = source;
            ((CoreModel.UnaryNode) result.Condition).Operator = CoreModel.OperatorKind.IsAssigned;
            ((CoreModel.UnaryNode) result.Condition).Type = context.Host.GetPrimitiveType(1);
            // All three new nodes copy expression's position rather than source's, so any report
            // on the condition points at the wrapped value.
            result.Position.Assign(expression.Position);
            result.WhenFalse.Position.Assign(expression.Position);
            result.Condition.Position.Assign(expression.Position);
            return result;
        }

        /// <summary>
        /// Wraps the argument in a Prirara.Compiler.CastExpression and resolves it through
        /// CallBinder; Length uses it directly and the array branch of BuildHighBound builds on it.
        /// Type code 13 is admitted without further checks. Otherwise the type must be an array, a
        /// subtype of the host's FTArrayTypeDef, or match the host's collection interfaces.
        /// Anything else, including an unknown type, is reported as a TypeMismatch and gives null.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildCollectionSource(ScopeContext context, CoreModel.ExpressionNode expression)
        {
            Prirara.Compiler.CastExpression cast;
            CoreModel.TypeReference type = context.Host.GetArgumentType(context.Method, expression);
            // Code 13 skips the array and collection tests entirely.
            if ((type != null) && (type.TypeCode == 13))
            {
                cast = new Prirara.Compiler.CastExpression();
                cast.Operand = expression;
                cast.Position.Assign(expression.Position);
            }
            else
            {
                // The subtype test passes false as its last argument, in the same way as other
                // calls into the overload resolver.
                bool isArrayLike = (type != null) && (type.IsArray || CoreModel.OverloadResolver.IsSubtypeOf(type, context.Host.FTArrayTypeDef, false));
                // Both collection tests require the host to have an ICollectionType; without one
                // only array-like types pass. The generic lookup runs only when the plain
                // compatibility test fails and FICollectionOfTypeDef exists.
                bool isCollection = (type != null) && (context.Host.ICollectionType != null) && (context.Host.ICollectionType.IsCompatibleWith(type, null) || ((context.Host.FICollectionOfTypeDef != null) && (context.Host.FindGenericInstance(context.Host.FICollectionOfTypeDef, type) != null)));
                if (!isArrayLike && !isCollection)
                {
                    context.Host.AddDiagnostic(expression.Position, CoreModel.ErrorCode.TypeMismatch, context.Host.GetExpressionTypeName(context.Method, expression) + "|String/Array/ICollection");
                    return null;
                }
                // This node is built the same way as in the code-13 branch; only the admission
                // test differs between the two paths.
                cast = new Prirara.Compiler.CastExpression();
                cast.Operand = expression;
                cast.Position.Assign(expression.Position);
            }
            // Resolution can still fail after the node is built; the node is then dropped and null
            // is returned.
            if (!CallBinder.ResolveExpression(context.Host, context, cast))
            {
                return null;
            }
            return cast;
        }

        /// <summary>
        /// Computes Low(x) as a compile-time constant, never as a runtime expression. Subranges
        /// give their Low value, typed by their ordinal type. Integer kinds give the minimum of
        /// their range, so code 5 gives -32768. Code 203 gives its own Low, and arrays give their
        /// single declared lower bound or 0. Other types, and arrays with more than one lower
        /// bound, get a TypeMismatch and null.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildLowBound(ScopeContext context, CoreModel.ExpressionNode expression)
        {
            long low;
            CoreModel.TypeReference valueType;
            CodeModel.ConstantInitializer result = null;
            CoreModel.TypeReference type = context.Host.GetArgumentType(context.Method, expression);
            // When the argument names a type rather than a value, that type replaces the argument
            // type, so a type name and a variable of that type take the same path.
            if (expression.ValueKind == CoreModel.ValueKind.Type)
            {
                type = ((CoreModel.LocalVariableExpression) expression).Type;
            }
            // Defaults are bound 0 and no value type; a null value type makes the constant fall
            // back to primitive type 7 below.
            low = 0L;
            valueType = null;
            if ((type != null) && type.IsIntegerRange)
            {
                low = type.Low;
                // A subrange without an ordinal type leaves valueType null, so its Low is emitted
                // as a primitive-7 constant.
                valueType = ((CoreModel.IntegerSubrangeType) type).OrdinalType;
            }
            else if ((type != null) && CoreModel.Helpers.IsIntegerKind(type.TypeCode))
            {
                valueType = type;
                // Unsigned codes 4, 6, 8 and 10 start at 0, and the signed codes get their
                // two's-complement minimum; for example, code 3 gives -128. An integer code
                // missing from the switch keeps the default 0.
                switch (type.TypeCode)
                {
                    case 4:
                        low = 0L;
                        break;

                    case 3:
                        low = -128L;
                        break;

                    case 5:
                        low = -32768L;
                        break;

                    case 6:
                        low = 0L;
                        break;

                    case 7:
                        low = -2147483648L;
                        break;

                    case 8:
                        low = 0L;
                        break;

                    case 9:
                        low = long.MinValue;
                        break;

                    case 10:
                        low = 0L;
                        break;
                }
            }
            else if ((type != null) && (type.TypeCode == 203))
            {
                low = type.Low;
                valueType = type;
            }
            else
            {
                // Reached for anything that is not a subrange, an integer kind or code 203; only
                // arrays may continue.
                if ((type == null) || !type.IsArray)
                {
                    context.Host.AddDiagnostic(expression.Position, CoreModel.ErrorCode.TypeMismatch, context.Host.GetExpressionTypeName(context.Method, expression) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COSimpleType + "/Array");
                    return null;
                }
                // Dynamic arrays always start at 0, whatever their LowBounds holds.
                if (type.Kind == CoreModel.TypeKind.DynamicArray)
                {
                    low = 0L;
                }
                else
                {
                    int[] lowBounds;
                    lowBounds = type.LowBounds;
                    // A static array with no recorded lower bounds is treated as zero-based.
                    if ((lowBounds == null) || (lowBounds.Length == 0))
                    {
                        low = 0L;
                    }
                    else if (lowBounds.Length > 1)
                    {
                        // More than one lower bound is rejected with the same mismatch report as a
                        // non-array.
                        context.Host.AddDiagnostic(expression.Position, CoreModel.ErrorCode.TypeMismatch, context.Host.GetExpressionTypeName(context.Method, expression) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COSimpleType + "/Array");
                        return null;
                    }
                    else
                    {
                        // An array declared to start at 1 therefore yields the constant 1.
                        low = lowBounds[0];
                    }
                }
            }
            result = new CodeModel.ConstantInitializer();
            if (valueType != null)
            {
                result.Value = new CoreModel.ConstantValue(valueType);
            }
            else
            {
                result.Value = new CoreModel.ConstantValue(context.Host.GetPrimitiveType(7));
            }
            // The bound is stored through AsInt64 whatever the constant's type, so the full long
            // range, including long.MinValue for code 9, is kept.
            result.Value.AsInt64 = low;
            result.Position.Assign(expression.Position);
            return result;
        }

        /// <summary>
        /// Computes High(x). Subranges, integer kinds and code 203 give a constant, as in
        /// BuildLowBound. Arrays instead give a runtime subtraction over the BuildCollectionSource
        /// node, resolved through ExpressionBinder. The type-argument rule and the rejection of
        /// non-arrays and multi-bound arrays match BuildLowBound.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildHighBound(ScopeContext context, CoreModel.ExpressionNode expression)
        {
            int lowBound;
            CoreModel.ExpressionNode result = null;
            CoreModel.TypeReference type = context.Host.GetArgumentType(context.Method, expression);
            // As in BuildLowBound, a type name stands for its declared type.
            if (expression.ValueKind == CoreModel.ValueKind.Type)
            {
                type = ((CoreModel.LocalVariableExpression) expression).Type;
            }
            // A subrange gives its High, typed by its ordinal type or by FInt32TypeDef when it has
            // none.
            if ((type != null) && type.IsIntegerRange)
            {
                result = new CodeModel.ConstantInitializer();
                ((CodeModel.ConstantInitializer) result).Value = new CoreModel.ConstantValue((((CoreModel.IntegerSubrangeType) type).OrdinalType != null) ? ((CoreModel.IntegerSubrangeType) type).OrdinalType : context.Host.FInt32TypeDef);
                ((CodeModel.ConstantInitializer) result).Value.AsInt64 = type.High;
                ((CodeModel.ConstantInitializer) result).Position.Assign(expression.Position);
            }
            else if ((type != null) && CoreModel.Helpers.IsIntegerKind(type.TypeCode))
            {
                result = new CodeModel.ConstantInitializer();
                ((CodeModel.ConstantInitializer) result).Value = new CoreModel.ConstantValue(type);
                ((CodeModel.ConstantInitializer) result).Position.Assign(expression.Position);
                // Each integer code stores its maximum through the setter of matching width; for
                // example, code 6 stores 0xffff via AsUInt16 and code 9 stores long.MaxValue. A
                // code missing from the switch leaves the constant's value as the ConstantValue
                // constructor set it.
                switch (type.TypeCode)
                {
                    case 4:
                        ((CodeModel.ConstantInitializer) result).Value.AsByte = 0xff;
                        break;

                    case 3:
                        ((CodeModel.ConstantInitializer) result).Value.AsSByte = 0x7f;
                        break;

                    case 5:
                        ((CodeModel.ConstantInitializer) result).Value.AsInt16 = 0x7fff;
                        break;

                    case 6:
                        ((CodeModel.ConstantInitializer) result).Value.AsUInt16 = 0xffff;
                        break;

                    case 7:
                        ((CodeModel.ConstantInitializer) result).Value.AsInt32 = 0x7fffffff;
                        break;

                    case 8:
                        ((CodeModel.ConstantInitializer) result).Value.AsUInt32 = 0xffffffff;
                        break;

                    case 9:
                        ((CodeModel.ConstantInitializer) result).Value.AsInt64 = 0x7fffffffffffffffL;
                        break;

                    case 10:
                        ((CodeModel.ConstantInitializer) result).Value.AsUInt64 = 0xffffffffffffffffL;
                        break;
                }
            }
            else if ((type != null) && (type.TypeCode == 203))
            {
                // Code 203 is typed as the type itself and takes its High through AsInt64.
                result = new CodeModel.ConstantInitializer();
                ((CodeModel.ConstantInitializer) result).Value = new CoreModel.ConstantValue(type);
                ((CodeModel.ConstantInitializer) result).Value.AsInt64 = type.High;
                ((CodeModel.ConstantInitializer) result).Position.Assign(expression.Position);
            }
            else
            {
                // Only arrays reach the runtime path; everything else is reported and gives null.
                if ((type == null) || !type.IsArray)
                {
                    context.Host.AddDiagnostic(expression.Position, CoreModel.ErrorCode.TypeMismatch, context.Host.GetExpressionTypeName(context.Method, expression) + "|Simple Type/Array");
                    return null;
                }
                // BuildCollectionSource can itself fail and report; on success expression is
                // replaced by the resolved node, so the later position and diagnostic use that
                // node.
                expression = FrontEnd.IntrinsicResolver.BuildCollectionSource(context, expression);
                if (expression == null)
                {
                    return null;
                }
                // The result is source minus Right, where Right starts as 1 and then has the low
                // bound subtracted. With bounds starting at 5 and three elements, Right is 1-5 =
                // -4 and the result is 3-(-4) = 7, the last index. A zero-based array of 10
                // elements gives 10-1 = 9.
                result = new CoreModel.BinaryNode();
                ((CoreModel.BinaryNode) result).Left = expression;
                ((CoreModel.BinaryNode) result).Position.Assign(expression.Position);
                ((CoreModel.BinaryNode) result).Operator = CoreModel.OperatorKind.Subtract;
                ((CoreModel.BinaryNode) result).Right = new CodeModel.ConstantInitializer();
                ((CodeModel.ConstantInitializer) ((CoreModel.BinaryNode) result).Right).Value = new CoreModel.ConstantValue(context.Host.GetPrimitiveType(7));
                ((CodeModel.ConstantInitializer) ((CoreModel.BinaryNode) result).Right).Value.AsInt32 = 1;
                // Dynamic arrays subtract a low bound of 0, leaving source minus 1.
                if (type.Kind == CoreModel.TypeKind.DynamicArray)
                {
                    lowBound = 0;
                }
                else
                {
                    int[] lowBounds;
                    lowBounds = type.LowBounds;
                    if ((lowBounds == null) || (lowBounds.Length == 0))
                    {
                        lowBound = 0;
                    }
                    else if (lowBounds.Length > 1)
                    {
                        // A multi-bound array is rejected only at this point, after the
                        // subtraction node was built; that node is discarded with the null return.
                        context.Host.AddDiagnostic(expression.Position, CoreModel.ErrorCode.TypeMismatch, context.Host.GetExpressionTypeName(context.Method, expression) + "|Simple Type/Array");
                        return null;
                    }
                    else
                    {
                        lowBound = lowBounds[0];
                    }
                }
                ((CodeModel.ConstantInitializer) ((CoreModel.BinaryNode) result).Right).Value.AsInt32 -= lowBound;
                // ResolveValueRef takes result by ref and may substitute it, so the returned node
                // can differ from the BinaryNode built above.
                if (!FrontEnd.ExpressionBinder.ResolveValueRef(context.Host, context, ref result))
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a primitive type code to a byte count, returned as a primitive-7 constant: code 0
        /// gives 0, codes 1/3/4 give 1, 2/5/6 give 2, 7/8/11 give 4, and 9/10/12 give 8. Any other
        /// code yields a Prirara.Compiler.ReturnExpression carrying the type instead. It reports
        /// nothing and never returns null. SizeOf relies on it after validating its argument.
        /// </summary>
        internal static CoreModel.ExpressionNode BuildDefaultValue(ScopeContext context, CoreModel.TypeReference type, CoreModel.SourcePosition position)
        {
            int size;
            CoreModel.ExpressionNode result;
            // -1 marks codes without a fixed entry; any code missing from the switch keeps it and
            // takes the second path.
            size = -1;
            switch (type.TypeCode)
            {
                case 0:
                    size = 0;
                    break;

                case 1:
                case 3:
                case 4:
                    size = 1;
                    break;

                case 2:
                case 5:
                case 6:
                    size = 2;
                    break;

                case 7:
                case 8:
                    size = 4;
                    break;

                case 9:
                case 10:
                    size = 8;
                    break;

                case 11:
                    size = 4;
                    break;

                case 12:
                    size = 8;
                    break;
            }
            if (size != -1)
            {
                // Sized codes become a constant positioned at the call's arguments.
                result = new CodeModel.ConstantInitializer();
                result.Position.Assign(position);
                ((CodeModel.ConstantInitializer) result).Value = new CoreModel.ConstantValue(context.Host.GetPrimitiveType(7));
                ((CodeModel.ConstantInitializer) result).Value.AsInt32 = size;
                return result;
            }
            // Types without a fixed entry keep the type on the node instead of a number.
            result = new Prirara.Compiler.ReturnExpression();
            result.Position.Assign(position);
            ((Prirara.Compiler.ReturnExpression) result).Type = type;
            return result;
        }

        /// <summary>
        /// Entry point that replaces an intrinsic call with its lowered form. Generic arguments and
        /// parameters are resolved before the name is examined, so any name passed in goes through
        /// that resolution, and a failure there returns Failed before any dispatch. On Handled the
        /// ref expression holds the new node. On Failed an error has been reported, and on
        /// NotHandled nothing has changed.
        /// </summary>
        internal static CoreModel.ResolveResult ResolveIntrinsicCall(CompilerProject project, ScopeContext context, ref CoreModel.ExpressionNode expression, string name, Prirara.Compiler.ArrayExpression2 genericArguments, Prirara.Compiler.LambdaExpression parameters)
        {
            int id;
            // The hash is compared first as a cheap filter; each branch then compares the full
            // name, so a hash collision cannot select the wrong intrinsic.
            id = CoreModel.Helpers.GetStringHash(name);
            if (!CallBinder.ResolveGenericArguments(project, context, genericArguments))
            {
                return CoreModel.ResolveResult.Failed;
            }
            if (!CallBinder.ResolveParameters(project, context, parameters, false))
            {
                return CoreModel.ResolveResult.Failed;
            }
            // Unquote takes an optional single generic argument and exactly one parameter, and
            // builds a TypeOfExpression from the parameter value and that type, or from the value
            // alone.
            if ((id == SpecialFunctions.UnquoteId) && (name == SpecialFunctions.UnquoteName))
            {
                // Absent generic arguments are allowed, but a present list must have exactly one
                // element.
                if ((genericArguments != null) && (genericArguments.Elements.Count != 1))
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                // The single generic element is cast straight to TypeReference.
                expression = new CoreModel.TypeOfExpression(parameters.Parameters[0].Value, (genericArguments != null) ? ((CoreModel.TypeReference) genericArguments.Elements[0]) : null);
                ((CoreModel.TypeOfExpression) expression).Position.Assign(parameters.Position);
                return CoreModel.ResolveResult.Handled;
            }
            // Coalesce takes no generic arguments and at least two parameters, and gathers them
            // into a CompositeValue.
            if ((id == SpecialFunctions.CoalesceId) && (name == SpecialFunctions.CoalesceName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                // Zero parameters report IdentifierExpected, and exactly one reports
                // InvalidNumberOfParameters with "2+".
                if ((parameters == null) || (parameters.Parameters.Count == 0))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.IdentifierExpected, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if (parameters.Parameters.Count < 2)
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.InvalidNumberOfParameters, "2+");
                    return CoreModel.ResolveResult.Failed;
                }
                CoreModel.CompositeValue composite;
                composite = new CoreModel.CompositeValue();
                composite.Position.Assign(parameters.Position);
                // Items are resolved again here one at a time, in order, and added positionally.
                // The first failure stops the loop and returns Failed with expression unchanged.
                for (int index = 0; index < parameters.Parameters.Count; index++)
                {
                    CoreModel.ExpressionNode item;
                    item = parameters.Parameters[index].Value;
                    if (!CallBinder.ResolveExpression(project, context, item))
                    {
                        return CoreModel.ResolveResult.Failed;
                    }
                    composite.Arguments.Add(item, null, CoreModel.ParameterMode.Positional);
                }
                // The collected items are validated together before the composite replaces the
                // call.
                if (!project.ValidateInitializerItems(context, composite))
                {
                    return CoreModel.ResolveResult.Failed;
                }
                expression = composite;
                return CoreModel.ResolveResult.Handled;
            }
            // TypeOf takes exactly one parameter that names a type, is a type value, or is self;
            // it becomes a ParameterExpression carrying that type.
            if ((id == SpecialFunctions.TypeOfId) && (name == SpecialFunctions.TypeOfName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count == 0))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.IdentifierExpected, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if (parameters.Parameters.Count > 1)
                {
                    // A surplus parameter is reported at the second argument's own position rather
                    // than at the argument list.
                    project.ReportError(parameters.Parameters[1].Value.Position, Metadata.OpCode.IdentifierExpected, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters.Parameters[0].Value != null) && (CoreModel.ValueKind.TypeName == parameters.Parameters[0].Value.ValueKind))
                {
                    expression = new Prirara.Compiler.ParameterExpression();
                    expression.Position.Assign(parameters.Position);
                    ((Prirara.Compiler.ParameterExpression) expression).Type = ((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type;
                    return CoreModel.ResolveResult.Handled;
                }
                // Self resolves to the enclosing method's declaring type, or to the context's
                // current type when there is no enclosing method.
                if (CoreModel.ValueKind.Self == parameters.Parameters[0].Value.ValueKind)
                {
                    expression = new Prirara.Compiler.ParameterExpression();
                    expression.Position.Assign(parameters.Position);
                    if (context.Method != null)
                    {
                        ((Prirara.Compiler.ParameterExpression) expression).Type = context.Method.DeclaringType;
                    }
                    else
                    {
                        ((Prirara.Compiler.ParameterExpression) expression).Type = context.CurrentType;
                    }
                    return CoreModel.ResolveResult.Handled;
                }
                if (CoreModel.ValueKind.Type == parameters.Parameters[0].Value.ValueKind)
                {
                    expression = new Prirara.Compiler.ParameterExpression();
                    expression.Position.Assign(parameters.Position);
                    ((Prirara.Compiler.ParameterExpression) expression).Type = ((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type;
                    return CoreModel.ResolveResult.Handled;
                }
                // Any other value kind, such as an ordinary variable, is rejected here.
                project.ReportError(parameters.Parameters[0].Value.Position, Metadata.OpCode.TypeOrExpressionExpected, "");
                return CoreModel.ResolveResult.Failed;
            }
            // ValueOrDefault takes one or two parameters; the first must be nullable, and the
            // optional second is the fallback value.
            if ((id == SpecialFunctions.ValueOrDefaultId) && (name == SpecialFunctions.ValueOrDefaultName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || ((parameters.Parameters.Count != 1) && (parameters.Parameters.Count != 2)))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                CoreModel.ExpressionNode defaultValue;
                defaultValue = null;
                // The fallback is resolved before the nullable argument, so an error in the
                // fallback is reported first.
                if (parameters.Parameters.Count == 2)
                {
                    defaultValue = parameters.Parameters[1].Value;
                    if (!CallBinder.ResolveExpression(project, context, defaultValue))
                    {
                        return CoreModel.ResolveResult.Failed;
                    }
                }
                if (!CallBinder.ResolveExpression(project, context, parameters.Parameters[0].Value))
                {
                    return CoreModel.ResolveResult.Failed;
                }
                CoreModel.TypeReference nullableType = context.Host.GetArgumentType(context.Method, parameters.Parameters[0].Value);
                // An unknown type is rejected here as well, since only a nullable type qualifies.
                if ((nullableType == null) || !nullableType.IsNullable)
                {
                    project.AddDiagnostic(parameters.Parameters[0].Value, CoreModel.ErrorCode.TypeMismatch, CoreModel.Helpers.GetDisplayTypeName(nullableType) + "|Nullable type");
                    return CoreModel.ResolveResult.Failed;
                }
                // The fallback must be assignable to the nullable's first type argument, as judged
                // by project.IsAssignable.
                if ((defaultValue != null) && !project.IsAssignable(((CoreModel.NullableType) nullableType).TypeArguments[0], context.Host.GetArgumentType(context.Method, defaultValue)))
                {
                    project.AddDiagnostic(defaultValue, CoreModel.ErrorCode.TypeMismatch, CoreModel.Helpers.GetDisplayTypeName(context.Host.GetArgumentType(context.Method, defaultValue)) + "|" + CoreModel.Helpers.GetDisplayTypeName(((CoreModel.NullableType) nullableType).TypeArguments[0]));
                    return CoreModel.ResolveResult.Failed;
                }
                // Lowered into an instance call named GetValueOrDefault on the nullable type,
                // positioned at the first argument. Both the upper-case and display forms of the
                // name are set.
                expression = new CoreModel.CallNode();
                expression.Position.Assign(parameters.Parameters[0].Value.Position);
                ((CoreModel.CallNode) expression).Kind = CoreModel.CallKind.Instance;
                ((CoreModel.CallNode) expression).UpperName = "GETVALUEORDEFAULT";
                ((CoreModel.CallNode) expression).TargetType = nullableType;
                ((CoreModel.CallNode) expression).Name = "GetValueOrDefault";
                // The one-argument form adds no call argument, so ResolveCall binds an overload
                // that takes no arguments.
                if (defaultValue != null)
                {
                    ((CoreModel.CallNode) expression).Arguments.Add().Value = defaultValue;
                }
                ((CoreModel.CallNode) expression).Instance = parameters.Parameters[0].Value;
                // ResolveCall binds the call node in place; a failure gives Failed with expression
                // already replaced.
                if (!CallBinder.ResolveCall(project, context, (CoreModel.CallNode) expression))
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // Ord becomes a Convert unary whose target depends on the operand type; the operand
            // itself is not validated here.
            if ((id == SpecialFunctions.OrdId) && (name == SpecialFunctions.OrdName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = new CoreModel.UnaryNode();
                expression.Position.Assign(parameters.Position);
                ((CoreModel.UnaryNode) expression).Operator = CoreModel.OperatorKind.Convert;
                CoreModel.TypeReference operandType;
                operandType = context.Host.GetArgumentType(context.Method, parameters.Parameters[0].Value);
                // Enums convert to their underlying type, or to FInt32TypeDef when none is
                // recorded.
                if ((operandType != null) && operandType.IsEnum)
                {
                    ((CoreModel.UnaryNode) expression).Type = operandType.UnderlyingType;
                    if (((CoreModel.UnaryNode) expression).Type == null)
                    {
                        ((CoreModel.UnaryNode) expression).Type = project.FInt32TypeDef;
                    }
                }
                else
                {
                    // Code 2 converts to FInt16TypeDef, and every other operand converts to
                    // primitive type 8.
                    if ((operandType != null) && (operandType.TypeCode == 2))
                    {
                        ((CoreModel.UnaryNode) expression).Type = project.FInt16TypeDef;
                    }
                    else
                    {
                        ((CoreModel.UnaryNode) expression).Type = project.GetPrimitiveType(8);
                    }
                }
                ((CoreModel.UnaryNode) expression).Operand = parameters.Parameters[0].Value;
                return CoreModel.ResolveResult.Handled;
            }
            // SizeOf requires a single type argument and returns BuildDefaultValue's size constant
            // or type-carrying node.
            if ((id == SpecialFunctions.SizeOfId) && (name == SpecialFunctions.SizeOfName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                // A value argument is rejected with a mismatch built from the resource strings for
                // value and type.
                if (CoreModel.ValueKind.Type != parameters.Parameters[0].Value.ValueKind)
                {
                    project.AddDiagnostic(parameters.Position, CoreModel.ErrorCode.TypeMismatch, BranoMex.Prirara.Compiler.Properties.Resources.COValue + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COType);
                    return CoreModel.ResolveResult.Failed;
                }
                // A non-value type inside a method that is not unsafe reports UnsafeCodeRequired
                // and sets HasFatalError. Lowering still continues and returns Handled. Outside
                // any method the check is skipped.
                if (!((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type.IsValueType && ((context.Method != null) && !context.Method.IsUnsafe))
                {
                    project.ReportError(parameters, Metadata.OpCode.UnsafeCodeRequired, "");
                    project.HasFatalError = true;
                }
                expression = FrontEnd.IntrinsicResolver.BuildDefaultValue(context, ((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type, parameters.Position);
                return CoreModel.ResolveResult.Handled;
            }
            // Chr becomes a Convert unary to primitive type 2, the code Ord maps to FInt16TypeDef;
            // the operand type is not checked.
            if ((id == SpecialFunctions.ChrId) && (name == SpecialFunctions.ChrName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = new CoreModel.UnaryNode();
                expression.Position.Assign(parameters.Position);
                ((CoreModel.UnaryNode) expression).Operator = CoreModel.OperatorKind.Convert;
                ((CoreModel.UnaryNode) expression).Type = project.GetPrimitiveType(2);
                ((CoreModel.UnaryNode) expression).Operand = parameters.Parameters[0].Value;
                return CoreModel.ResolveResult.Handled;
            }
            // Default requires a single type argument and builds the default value for that type.
            if ((id == SpecialFunctions.DefaultId) && (name == SpecialFunctions.DefaultName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if (CoreModel.ValueKind.Type != parameters.Parameters[0].Value.ValueKind)
                {
                    project.AddDiagnostic(parameters.Position, CoreModel.ErrorCode.TypeMismatch, BranoMex.Prirara.Compiler.Properties.Resources.COValue + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COType);
                    return CoreModel.ResolveResult.Failed;
                }
                // Codes 1 to 12, 15 and 16 give a constant whose ConstantValue is built from the
                // type alone. Codes 13 and 14 are listed but share the default branch.
                switch (((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type.TypeCode)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 15:
                    case 0x10:
                        expression = new CodeModel.ConstantInitializer();
                        ((CodeModel.ConstantInitializer) expression).Value = new CoreModel.ConstantValue(((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type);
                        break;

                    case 13:
                    case 14:
                    default:
                        // Other value types get a NullableExpr of the type, and every remaining
                        // type gets a LiteralNode.
                        if (((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type.IsValueType)
                        {
                            expression = new CoreModel.NullableExpr(((CoreModel.LocalVariableExpression) parameters.Parameters[0].Value).Type);
                        }
                        else
                        {
                            expression = new CoreModel.LiteralNode();
                        }
                        break;
                }
                // The position is set once after the switch, covering all three node kinds.
                expression.Position.Assign(parameters.Position);
                return CoreModel.ResolveResult.Handled;
            }
            // Iif takes two or three parameters and becomes a ConditionalExpression; with two,
            // WhenFalse is left unset.
            if ((id == SpecialFunctions.IifId) && (name == SpecialFunctions.IifName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || ((parameters.Parameters.Count != 2) && (parameters.Parameters.Count != 3)))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = new CoreModel.ConditionalExpression();
                ((CoreModel.ConditionalExpression) expression).Condition = parameters.Parameters[0].Value;
                ((CoreModel.ConditionalExpression) expression).WhenTrue = parameters.Parameters[1].Value;
                if (parameters.Parameters.Count > 2)
                {
                    ((CoreModel.ConditionalExpression) expression).WhenFalse = parameters.Parameters[2].Value;
                }
                // ResolveConditional receives the node by ref and may substitute it; a failure
                // gives Failed.
                if (!FrontEnd.ExpressionBinder.ResolveConditional(project, context, 0, ref expression))
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // Assigned takes exactly one parameter and delegates to BuildTypeCast, whose null
            // result means an error was already handled.
            if ((id == SpecialFunctions.AssignedId) && (name == SpecialFunctions.AssignedName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = FrontEnd.IntrinsicResolver.BuildTypeCast(context, parameters.Parameters[0].Value);
                if (expression == null)
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // FutureAssigned takes exactly one parameter and delegates to BuildFutureCheck, which
            // rejects non-future arguments.
            if ((id == SpecialFunctions.FutureAssignedId) && (name == SpecialFunctions.FutureAssignedName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = FrontEnd.IntrinsicResolver.BuildFutureCheck(context, parameters.Parameters[0].Value);
                if (expression == null)
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // Length takes exactly one parameter and delegates to BuildCollectionSource, which
            // enforces the accepted operand types.
            if ((id == SpecialFunctions.LengthId) && (name == SpecialFunctions.LengthName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = FrontEnd.IntrinsicResolver.BuildCollectionSource(context, parameters.Parameters[0].Value);
                if (expression == null)
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // Low takes exactly one parameter and delegates to BuildLowBound, which always yields
            // a constant.
            if ((id == SpecialFunctions.LowId) && (name == SpecialFunctions.LowName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = FrontEnd.IntrinsicResolver.BuildLowBound(context, parameters.Parameters[0].Value);
                if (expression == null)
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // High takes exactly one parameter and delegates to BuildHighBound, which yields a
            // constant or a resolved subtraction.
            if ((id == SpecialFunctions.HighId) && (name == SpecialFunctions.HighName))
            {
                if (genericArguments != null)
                {
                    project.ReportError(genericArguments.Position, Metadata.OpCode.NoOverloadWithTheseGenericParameters, "");
                    return CoreModel.ResolveResult.Failed;
                }
                if ((parameters == null) || (parameters.Parameters.Count != 1))
                {
                    project.ReportError(parameters.Position, Metadata.OpCode.ParameterCountMismatch, "");
                    return CoreModel.ResolveResult.Failed;
                }
                expression = FrontEnd.IntrinsicResolver.BuildHighBound(context, parameters.Parameters[0].Value);
                if (expression == null)
                {
                    return CoreModel.ResolveResult.Failed;
                }
                return CoreModel.ResolveResult.Handled;
            }
            // No intrinsic matched; the caller keeps the original expression and resolves it by
            // other means.
            return CoreModel.ResolveResult.NotHandled;
        }
    }
}
