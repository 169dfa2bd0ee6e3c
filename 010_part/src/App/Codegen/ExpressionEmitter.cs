/*
 * Lowers expression nodes to stack-machine instructions through context.Builder. It resolves
 * binary operators: it folds comparisons against a true constant, picks a user operator or an
 * EQUALS method on types of code -1, and otherwise builds a plain boolean node. It also emits
 * assignments with implicit type conversion and optional integer range checks, conditional
 * expressions and chained comparisons with branch labels, set-membership conditions built through
 * NodeFactory, and byte offsets into bounded arrays. Most emit methods return false as soon as a
 * nested Prepare or Emit step fails. Stack depth is tracked by hand through context.AdjustStack
 * next to each Builder instruction, and every branch sets context.HasBranches.
 */
namespace App.Codegen;
using CoreModel;
using OpCode = Metadata.OpCode;
using ConstantNode = CodeModel.ConstantInitializer;
using ParameterModifier = CoreModel.ParameterMode;

using System;
using Sem = App.Semantics;
using Visibility = CoreModel.TypeFindMethodsMask;

internal partial class CodeGenerator
{
  /// <summary>CodeGenerator.CodeEmitter.Binary.cs's name for CreateCall.</summary>
  private static CallNode BuildMethodCall(EmitContext context, TypeReference owner, MethodSymbol method, ExpressionNode self, params ExpressionNode[] arguments)
  {
    // Pure forwarder: owner, method, self and every argument reach CreateCall unchanged.
    return CreateCall(context, owner, method, self, arguments);
  }

  /// <summary>Both nodes name the same variable (Helpers.AreSameConstant).</summary>
  private static bool IsSameLocation(ExpressionNode first, ExpressionNode second)
  {
    return Helpers.AreSameConstant(first, second);
  }

  /// <summary>
  /// Builds a call node without emitting anything. Each argument is paired with its parameter's
  /// type instantiated against owner, so a generic owner gives concrete argument types. A null
  /// arguments array yields a call with no arguments.
  /// </summary>
  private static CallNode CreateCall(EmitContext context, TypeReference owner, MethodSymbol method, ExpressionNode self, params ExpressionNode[] arguments)
  {
    var call = new CallNode();
    call.Method = method;
    call.OwnerType = owner;
    call.Self = self;
    if (arguments != null)
      for (var i = 0; i < arguments.Length; i++)
        call.Arguments.Add(arguments[i], ((OverloadResolver)context.Resolver).InstantiateType(owner, null, method.GetParameter(i).Type), ArgumentMode.Positional);
    // Only a static, non-virtual method gets a direct call; every instance method, and a static
    // virtual one, gets the Virtual kind.
    call.Kind = (method.IsStatic && !method.IsVirtual ? CallKind.Direct : CallKind.Virtual);
    // The result type is instantiated against owner in the same way as the argument types.
    call.ResultType = ((OverloadResolver)context.Resolver).InstantiateType(owner, null, call.Method.ReturnParameter.Type);
    return call;
  }

  private static ExpressionNode ResolveBinaryOperator(EmitContext context, TypeReference leftType, TypeReference rightType, ExpressionNode left, ExpressionNode right, OperatorKind op, ref bool handled)
  {
    // Folding applies only when both operand types are the same reference with type code 1 and op
    // is Equal or NotEqual. If one side is a constant whose Value.IsTrue holds, x == true reduces
    // to x and x != true to a Not node over x. Example: left is the true constant, right is x and
    // op is NotEqual, which gives UnaryNode(x, Not).
    if (leftType == rightType && leftType.TypeCode == 1)
    {
      if (op == OperatorKind.NotEqual || op == OperatorKind.Equal)
      {
        if (left.ValueKind == ValueKind.Constant && ((ConstantNode)left).Value.IsTrue)
        {
          if (right.ValueKind == ValueKind.Constant && ((ConstantNode)right).Value.IsTrue)
            return left;
          else if (op == OperatorKind.Equal)
            return right;
          else
            return new UnaryNode(right, leftType, OperatorKind.Not);
        }
        else if (right.ValueKind == ValueKind.Constant && ((ConstantNode)right).Value.IsTrue)
        {
          if (op == OperatorKind.Equal)
            return left;
          else
            return new UnaryNode(left, leftType, OperatorKind.Not);
        }
      }
    }

    // If either type has code -1, an operator method is sought instead of a plain node. The order
    // is leftType's binary operators, then rightType's, then an EQUALS method on leftType.
    if (leftType.TypeCode == -1 || rightType.TypeCode == -1)
    {
      var methods = new MethodList();

      // A candidate is kept only with exactly two unmodified parameters whose types, instantiated
      // against leftType, match leftType and rightType exactly. Advancing i only when an item is
      // kept stops RemoveAt from skipping the item that slides into slot i.
      leftType.GetBinOperators(op, methods);
      for (int i = 0; i < methods.Count; ) {
        var method = methods.GetItem(i);
        if (method.ParameterCount != 2 || method.GetParameter(0).Modifier != ParameterModifier.None || method.GetParameter(1).Modifier != ParameterModifier.None || !OverloadResolver.IsSameType(((OverloadResolver) context.Resolver).InstantiateType(leftType, null, method.GetParameter(0).Type), leftType, false) || !OverloadResolver.IsSameType(((OverloadResolver) context.Resolver).InstantiateType(leftType, null, method.GetParameter(1).Type), rightType, false))
          methods.RemoveAt(i);
        else
          i++;
      }
      // The first survivor wins, and several survivors are not ranked against each other.
      if (methods.Count > 0)
        return CreateCall(context, leftType, methods.GetItem(0), null, left, right);

      // The list is reused; it is empty here because any survivor returned above, so it now holds
      // only rightType's operators.
      rightType.GetBinOperators(op, methods);
      for (int i = 0; i < methods.Count; ) {
        var method = methods.GetItem(i);
        // Parameters are instantiated against rightType but still compared with leftType and then
        // rightType, so the call keeps the left, right operand order.
        if (method.ParameterCount != 2 || method.GetParameter(0).Modifier != ParameterModifier.None || method.GetParameter(1).Modifier != ParameterModifier.None || !OverloadResolver.IsSameType(((OverloadResolver) context.Resolver).InstantiateType(rightType, null, method.GetParameter(0).Type), leftType, false) || !OverloadResolver.IsSameType(((OverloadResolver) context.Resolver).InstantiateType(rightType, null, method.GetParameter(1).Type), rightType, false))
          methods.RemoveAt(i);
        else
          i++;
      }
      if (methods.Count > 0)
        return CreateCall(context, rightType, methods.GetItem(0), null, left, right);

      // op is not consulted from here on. The EQUALS lookup uses the relation between the current
      // scope's owner type and leftType, so which methods are visible depends on where the
      // expression sits. The resulting call is an instance call with left as self and right as its
      // one argument.
      leftType.GetMethods(TypeUtils.GetTypeRelation(context.Scope.OwnerType, leftType, false), "EQUALS", methods);
      // count is read once, since nothing is removed in this pass. The first one-parameter EQUALS
      // whose instantiated parameter type equals rightType is returned.
      for (int i = 0, count = methods.Count; i < count; i++) {
        var method = methods.GetItem(i);
        if (method.ParameterCount == 1 && OverloadResolver.IsSameType(((OverloadResolver) context.Resolver).InstantiateType(leftType, null, method.GetParameter(0).Type), rightType, false))
          return CreateCall(context, leftType, method, left, right);
      }

      // If no exact match is found, only one-parameter EQUALS methods whose parameter type is
      // FObjectTypeDef (compared by reference) are kept, and the first one is called.
      for (int i = 0; i < methods.Count; ) { // keep only unary ops
        var method = methods.GetItem(i);
        if (method.ParameterCount != 1 || method.GetParameter(0).Type != context.Resolver.FObjectTypeDef)
          methods.RemoveAt(i);
        else
          i++;
      }
      return CreateCall(context, leftType, methods.GetItem(0), left, right);
    }

    // Every other case becomes a BinaryNode typed FBooleanTypeDef and is left for the later emit
    // pass.
    var comparison = new BinaryNode(left, right, context.Resolver.FBooleanTypeDef, op);
    comparison.Position.CopyFrom(right.Position); // at the value compared with (a case label), where a mismatch is reported
    return comparison;
  }

  /// <summary>
  /// Target is prepared before value, and value is emitted before target. The loaded address is
  /// therefore produced after the target's setup and consumed by the target's StoreAddress step.
  /// </summary>
  internal static Boolean CheckOperandPair(EmitContext context, ExpressionNode value, ExpressionNode target)
  {
    if (!PrepareNode(context, target, EmitMode.StoreAddress))
      return false;
    if (!PrepareNode(context, value, EmitMode.LoadAddress))
      return false;
    if (!EmitNode(context, value, EmitMode.LoadAddress))
      return false;
    if (!EmitNode(context, target, EmitMode.StoreAddress))
      return false;
    return true;
  }

  /// <summary>
  /// Stores value into target with conversion. PrepareOperand may replace value through ref, so
  /// every later test sees the replacement.
  /// </summary>
  internal static Boolean EmitImplicitConversion(EmitContext context, ExpressionNode value, ExpressionNode target)
  {
    if (!PrepareOperand(context, target, ref value))
      return false;

    // When TypeUtils.AreSameConstant says value and target match, nothing is emitted and the
    // assignment counts as done.
    if (TypeUtils.AreSameConstant(target, value))
      return true;

    // Dispatch works as follows. A call whose method IsOmitted emits nothing and reports success;
    // any other call is emitted straight into the prepared target. Because && binds tighter than
    // ||, a unary node always takes the operation path, while a binary node takes it when it is
    // not the same location as target or when its Right operand is not target. Each operation path
    // converts the result to the target's type and then stores it. Everything else falls to the
    // general load path.
    if (value.ValueKind == ValueKind.Call)
      if (((CallNode) value).Method.IsOmitted)
        return true;
      else if (!PrepareNode(context, target, EmitMode.Store))
        return false;
      else if (!EmitCall(context, (CallNode)value))
        return false;
      else if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, value), context.Resolver.GetArgumentType(context.Scope, target), value.ValueKind == ValueKind.Constant))
        return false;
      else
        EmitNode(context, target, EmitMode.Store);
    else 
      if (!IsSameLocation(value, target) && value.ValueKind == ValueKind.Binary || value.ValueKind == ValueKind.Unary)
      if (value.ValueKind == ValueKind.Binary)
        if (!PrepareNode(context, target, EmitMode.Store))
          return false;
        else if (!EmitBinaryOperation(context, (BinaryNode)value) || !EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, value), context.Resolver.GetArgumentType(context.Scope, target), value.ValueKind == ValueKind.Constant))
          return false;
        else
          EmitNode(context, target, EmitMode.Store);
      else
        if (!PrepareNode(context, target, EmitMode.Store))
          return false;
        else if (!EmitUnaryOperation(context, (UnaryNode)value) || !EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, value), context.Resolver.GetArgumentType(context.Scope, target), value.ValueKind == ValueKind.Constant))
          return false;
        else
          EmitNode(context, target, EmitMode.Store);
    else
      if (value.ValueKind == ValueKind.Binary && !IsSameLocation(((BinaryNode) value).Right, target))
      if (!PrepareNode(context, target, EmitMode.Store))
        return false;
      else if (!EmitBinaryOperation(context, (BinaryNode)value) || !EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, value), context.Resolver.GetArgumentType(context.Scope, target), value.ValueKind == ValueKind.Constant))
        return false;
      else
        EmitNode(context, target, EmitMode.Store);
    else
    {
      // General path: ConvertConstant first reshapes a constant value to the target's type. Then
      // the target is prepared, the value is loaded, converted and stored. A constant value also
      // passes isConstant true, which skips the range check in EmitTypeConversion.
      ConvertConstant(context, context.Resolver.GetArgumentType(context.Scope, target), value);
      if (!PrepareNode(context, target, EmitMode.Store))
        return false;
      if (!PrepareNode(context, value, EmitMode.Load))
        return false;
      if (!EmitNode(context, value, EmitMode.Load))
        return false;
      if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, value), context.Resolver.GetArgumentType(context.Scope, target), value.ValueKind == ValueKind.Constant))
        return false;
      if (!EmitNode(context, target, EmitMode.Store))
        return false;
    }

    return true;
  }

  /// <summary>
  /// Converts the value on top of the stack from source to target. A null type on either side emits
  /// nothing. This method returns true on every path.
  /// </summary>
  internal static bool EmitTypeConversion(EmitContext context, TypeReference source, TypeReference target, Boolean isConstant)
  {
    if (source == null || target == null)
      return true;
    // The range check runs on the declared target before modifiers are stripped, and only when
    // CheckRanges is set and the value is not a constant.
    if (context.CheckRanges && !isConstant && target.IsIntegerRange) 
      EmitIntegerRangeCheck(context, source, (IntegerSubrangeType)target);

    // Modifier wrappers are peeled repeatedly, so a nested chain resolves to its underlying type.
    while (source.Kind == TypeKind.Modified)
      source = ((ModifiedType)source).ModActualType;
    while (target.Kind == TypeKind.Modified)
      target = ((ModifiedType)target).ModActualType;

    // A dynamic type on either side is treated as the object type definition.
    if (source.IsDynamic)
      source = source.Resolver.FObjectTypeDef;
    if (target.IsDynamic)
      target = source.Resolver.FObjectTypeDef;

    // Nothing is emitted when the types are identical or EmitBuiltinConversion handles the pair.
    // Otherwise the cases are tried in order: type code 2 to type code 13, then an implicit
    // operator, then a value-type source, then a class cast.
    if (!OverloadResolver.IsSameType(source, target, false) && !EmitBuiltinConversion(context, source, target))
    {
      if (source.TypeCode == 2 && target.TypeCode == 13)
      {
        // The +1 then -1 leaves the tracked depth as it was around the single ConvertToPointer
        // instruction.
        context.AdjustStack(+1);
        context.AdjustStack(-1);
        context.Builder.Emit(StackOp.ConvertToPointer);
      }
      else
        if (context.Resolver.HasImplicitConversion(target, source))
      {
        // Implicit operators from source and then target go into one list. sourceCount marks the
        // boundary, so each candidate's declaring type can be recovered from its index.
        var owner = default(TypeReference);
        var operators = new MethodList();
        source.GetUnOperators(OperatorKind.Implicit, operators);
        var sourceCount = operators.Count;
        target.GetUnOperators(OperatorKind.Implicit, operators);

        // Walking backwards lets RemoveAt leave unvisited indices intact. A candidate survives
        // when its return type equals target and its first parameter equals source, both
        // instantiated against the declaring type. owner ends as the declaring type of the
        // lowest-index survivor, which matches GetItem(0). Example: if a source operator at index
        // 0 and a target operator at index 1 both match, owner is source.
        for (var i = operators.Count - 1; i >= 0; i--)
        {
          var method = operators.GetItem(i);
          var declaringType = i < sourceCount ? source : target;
          if (!OverloadResolver.IsSameType(context.Resolver.InstantiateType(declaringType, method.ReturnParameter.Type), target, false) || !OverloadResolver.IsSameType(context.Resolver.InstantiateType(declaringType, method.GetParameter(0).Type), source, false))
            operators.RemoveAt(i);
          else
            owner = declaringType;
        }
        // owner is passed through "as GenericInstance", so a non-generic owner reaches
        // GetMethodRef as null. If no candidate survives, no instruction is emitted.
        if (operators.Count > 0)
          context.Builder.EmitMethodCall(RefKind.Call, context.Module.GetMethodRef(owner as GenericInstance, operators.GetItem(0)));
      }
      else
        if (source.IsValueType)
      {
        // A value-type source emits EmitLoadType with its own type reference. A target that is
        // both a value type and an interface also gets EmitCastValue.
        context.Builder.EmitLoadType(context.Module.GetTypeRef(source));
        if (target.IsValueType && target.IsInterface)
          context.Builder.EmitCastValue(context.Module.GetTypeRef(target), true);
      }
      else
        if (!target.IsCompatibleWith(source, null) && !source.IsUnmanagedPtr) {
        // A nil source needs no cast to a class target; an object is unboxed to a value type.
        if (target.IsValueType && source.Kind != TypeKind.Nil)
          context.Builder.EmitUnbox(context.Module.GetTypeRef(target), true);
        else if (source.Kind != TypeKind.Nil || target.Kind != TypeKind.Class)
          context.Builder.EmitCastClass(context.Module.GetTypeRef(target));
      }
    }

    return true;
  }

  /// <summary>
  /// Checks the value on top of the stack against target.Low..target.High and leaves it in place. A
  /// duplicate minus Low is compared unsigned with High-Low, so a single comparison covers both
  /// bounds. Example: for Low 1 and High 10, v=5 gives 4, which is at most 9 and passes. v=0 gives
  /// 0-1, which wraps to the largest unsigned value and reaches the throw.
  /// </summary>
  private static void EmitIntegerRangeCheck(EmitContext context, TypeReference source, IntegerSubrangeType target)
  {
    // A full-range target needs no check.
    if (target.IsFullRange)
      return;

    if (source.IsIntegerRange)
    {
      if (OverloadResolver.IsSameType(source, target, false, null, false))
        return;

      // A source range lying inside the target's range cannot fail; for example, 0..5 into 0..10
      // emits nothing.
      if (source.Low >= target.Low && source.High <= target.High)
        return;
    }

    context.AdjustStack(+1);
    // Subtypes with code 9 or 10 use 64-bit constants; all others use 32-bit ones.
    var is64Bit = (target.SubType.TypeCode == 10 || target.SubType.TypeCode == 9);
    context.Builder.Emit(StackOp.Duplicate);
    // The subtraction is skipped when Low is 0, since v-0 is v.
    if (target.Low != 0)
    {
      if (is64Bit)
        ((IStackBuilder)context.Builder).EmitLong((ulong)target.Low);
      else
        ((IStackBuilder)context.Builder).EmitInt((uint)target.Low);
      context.Builder.Emit(StackOp.Subtract);
    }
    context.AdjustStack(+1);
    context.AdjustStack(-1);

    // The label is taken here and placed after the throw sequence, so a passing value jumps over
    // the throw.
    var inRange = context.Builder.GetCodeGen();
    if (is64Bit)
      ((IStackBuilder)context.Builder).EmitLong((ulong)(target.High - target.Low));
    else
      ((IStackBuilder)context.Builder).EmitInt((uint)(target.High - target.Low));
    context.Builder.EmitJump(ScopeKind.IfLessOrEqualUnsigned, inRange);

    context.HasBranches = true;

    // A parameterless constructor is looked up first. If one exists, a constructor taking
    // FStringTypeDef replaces it when present, so with both available the string one is used.
    var constructors = new MethodList();
    context.Resolver.OverflowExceptionType.GetConstructors(Visibility.Public, constructors);
    var constructor = default(MethodSymbol);
    for (var i = 0; i < constructors.Count; i++)
      if (constructors.GetItem(i).ParameterCount == 0)
      {
        constructor = constructors.GetItem(i);
        break;
      }

    if (constructor != null)
      for (var i = 0; i < constructors.Count; i++)
        if (constructors.GetItem(i).ParameterCount == 1 && OverloadResolver.IsSameType(constructors.GetItem(i).GetParameter(0).Type, context.Resolver.FStringTypeDef, false, null, false))
        {
          constructor = constructors.GetItem(i);
          break;
        }

    // A one-parameter constructor gets its argument from EmitPushValue.
    if (constructor.ParameterCount == 1)
    {
      context.AdjustStack(+1);
      context.AdjustStack(-1);
      context.Builder.EmitPushValue();
    }

    context.Builder.EmitMethodCall(RefKind.NewObject, context.Module.GetMethodRef(null, constructor));
    context.Builder.Emit(StackOp.Throw);
    context.Builder.SetCodeGen(inRange);

    // This balances the +1 counted for the duplicate, which the comparison consumed.
    context.AdjustStack(-1);
  }

  /// <summary>
  /// Two modes are chosen by expression.Result. When Result is null, it emits the chained test
  /// Condition TrueType WhenTrue, and then WhenTrue FalseType WhenFalse only if the first test
  /// held. Example: a, b, c with both operators Less give a&lt;b and then b&lt;c, pushing false as
  /// soon as a&lt;b fails.
  /// </summary>
  internal static Boolean EmitAssignment(EmitContext context, Prirara.Compiler.ConditionalExpression2 expression)
    {
      BinaryNode comparison;
      if (expression.Result == null)
      {
        ExpressionNode temp;
        // A middle operand that is not a local, parameter or field is copied into a temp. It is
        // then evaluated once even though both comparisons use it.
        if (expression.WhenTrue.ValueKind != ValueKind.Local && expression.WhenTrue.ValueKind != ValueKind.Parameter && expression.WhenTrue.ValueKind != ValueKind.Field)
        {
          temp = context.Module.DeclareTemp(context, "", context.Resolver.GetArgumentType(context.Scope, expression.WhenTrue), false);
          temp.Position.Assign(expression.WhenTrue.Position);
          if (!EmitImplicitConversion(context, expression.WhenTrue, temp))
            return false;
        }
        else
          temp = expression.WhenTrue;

        // One BinaryNode is built and emitted, then mutated and emitted again for the second
        // comparison.
        comparison = new BinaryNode();
        comparison.Type = context.Resolver.FBooleanTypeDef;
        comparison.Position.Assign(expression.Condition.Position);
        comparison.Left = expression.Condition;
        comparison.Right = temp;
        comparison.Operator = expression.TrueType;
        if (!EmitBinaryOperation(context, comparison))
          return false;

        var falseLabel = context.Builder.GetCodeGen();
        var endLabel = context.Builder.GetCodeGen();
        // A false first comparison jumps to falseLabel, where the false constant replaces the
        // missing second result.
        context.Builder.EmitJump(ScopeKind.IfFalse, falseLabel);
        context.HasBranches = true;
        // The conditional jump consumed the first result.
        context.AdjustStack(-1);
        comparison.Position.Assign(expression.Condition.Position);
        comparison.Left = temp;
        comparison.Right = expression.WhenFalse;
        comparison.Operator = expression.FalseType;
        if (!EmitBinaryOperation(context, comparison))
          return false;
        // Both branches leave one value, so it is dropped here before the jump and counted once at
        // the join.
        context.AdjustStack(-1);
        context.Builder.EmitJump(ScopeKind.Always, endLabel);
        context.Builder.SetCodeGen(falseLabel);
        context.Builder.EmitBool(false);
        context.Builder.SetCodeGen(endLabel);

        // A temp is released only when one was declared, using the same test as its creation.
        if (expression.WhenTrue.ValueKind != ValueKind.Local && expression.WhenTrue.ValueKind != ValueKind.Parameter && expression.WhenTrue.ValueKind != ValueKind.Field)
          ModuleEmitter.ReleaseTemp(context, temp);
        context.AdjustStack(+1);
        return true;
      }

      ExpressionNode value;
      // Second mode: a member that is not a parameter, field or local is evaluated once into a
      // temp of Location.Type, and the variable itself is used otherwise.
      if (expression.Location.Member.ValueKind != ValueKind.Parameter && expression.Location.Member.ValueKind != ValueKind.Field && expression.Location.Member.ValueKind != ValueKind.Local)
      {
        value = context.Module.DeclareTemp(context, "", expression.Location.Type, false);
        value.Position.Assign(expression.Location.Member.Position);
        if (!EmitImplicitConversion(context, expression.Location.Member, value))
          return false;
      }
      else
        value = expression.Location.Member;
      // IsBound and Temp are set before Result is emitted, so they are in place during that
      // emission; they are not reset afterwards.
      expression.Location.IsBound = true;
      expression.Location.Temp = value;

      if (!EmitNode(context, expression.Result, EmitMode.Load))
        return false;

      if (expression.Location.Member.ValueKind != ValueKind.Parameter && expression.Location.Member.ValueKind != ValueKind.Field && expression.Location.Member.ValueKind != ValueKind.Local)
        ModuleEmitter.ReleaseTemp(context, value);

      return true;
    }

    /// <summary>
    /// ct is the false-branch label and cf is the end label. Both operands are prepared, and
    /// possibly replaced, before anything is emitted, and the replacements are written back into
    /// the expression.
    /// </summary>
    internal static Boolean EmitConditionalPair(EmitContext context, ConditionalExpression expression)
    {
      var ct = context.Builder.GetCodeGen();
      var cf = context.Builder.GetCodeGen();

      var operand = expression.WhenTrue;
      if (!PrepareOperand(context, expression, ref operand))
        return false;
      expression.WhenTrue = operand;

      operand = expression.WhenFalse;
      if (!PrepareOperand(context, expression, ref operand))
        return false;
      expression.WhenFalse = operand;

      if (!EmitNode(context, expression.Condition, EmitMode.Load))
        return false;

      // A false condition jumps to ct. The true branch falls through and then jumps past the false
      // branch to cf.
      context.Builder.EmitJump(ScopeKind.IfFalse, ct);
      context.HasBranches = true;
      context.AdjustStack(-1);

      // Each branch converts a constant to expression.Type, loads the operand, and converts the
      // loaded value to expression.Type.
      ConvertConstant(context, expression.Type, expression.WhenTrue);
      if (!EmitNode(context, expression.WhenTrue, EmitMode.Load))
        return false;

      if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, expression.WhenTrue), expression.Type, expression.WhenTrue.ValueKind == ValueKind.Constant))
        return false;

      // The true branch's value is uncounted here, because the false branch pushes the same stack
      // slot.
      context.AdjustStack(-1);
      context.Builder.EmitJump(ScopeKind.Always, cf);
      context.Builder.SetCodeGen(ct);
      ConvertConstant(context, expression.Type, expression.WhenFalse);
      if (!EmitNode(context, expression.WhenFalse, EmitMode.Load))
        return false;
      if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, expression.WhenFalse), expression.Type, expression.WhenFalse.ValueKind == ValueKind.Constant))
        return false;
      context.Builder.SetCodeGen(cf);
      return true;
    }

    /// <summary>
    /// Builds a membership condition and emits nothing. value is tested against each element and
    /// the tests are joined with Or. Example: elements 1 and 3..5 give value==1 Or (value&gt;=3 And
    /// value&lt;=5).
    /// </summary>
    internal static ExpressionNode EmitElementAddress(EmitContext context, ExpressionNode value, ArrayExpression expression)
    {
      var result = EmitSingleIndex(context, value, expression[0]);
      for (var i = 1; i < expression.Count; i++)
        result = NodeFactory.CreateBinary(context, result, EmitSingleIndex(context, value, expression[i]), OperatorKind.Or, true);
      return result;
    }

    internal static ExpressionNode EmitSingleIndex(EmitContext context, ExpressionNode value, ExpressionNode index)
    {
      ExpressionNode result;
      // A range element becomes GreaterOrEqual Left And LessOrEqual Right. Those comparisons go
      // through operator resolution, so user operators apply, while the And join is logical. A
      // null or single element becomes Equal.
      if (index != null && index.ValueKind == ValueKind.Range)
        result = NodeFactory.CreateBinary(context,
          NodeFactory.CreateBinary(context, value, ((BinaryExpression) index).Left, OperatorKind.GreaterOrEqual, false),
          NodeFactory.CreateBinary(context, value, ((BinaryExpression) index).Right, OperatorKind.LessOrEqual, false),
          OperatorKind.And, true);
      else
        result = NodeFactory.CreateBinary(context, value, index, OperatorKind.Equal, false);
      return result;
    }

    /// <summary>
    /// After EmitArrayStart, adds the element's byte offset to the address on the stack. Element
    /// size comes from the element type code: 0, 1, 3 and 4 give 1; 2, 5 and 6 give 2; 7, 8 and 11
    /// give 4; 9, 10 and 12 give 8. Any other code reports InvalidArrayIndex.
    /// </summary>
    internal static Boolean EmitArrayElementAddress(EmitContext context, BoundedArray array, ArgumentsNode indexes)
    {
      context.Builder.EmitArrayStart(array);
      var elementSize = 0;
      switch (array.ElementType.TypeCode)
      {
        case 0: elementSize = 1; break;
        case 1:
        case 3:
        case 4:
          elementSize = 1;
          break;
        case 2:
        case 5:
        case 6:
          elementSize = 2;
          break;
        case 7:
        case 8:
          elementSize = 4;
          break;
        case 9:
        case 10:
          elementSize = 8;
          break;
        case 11:
          elementSize = 4;
          break;
        case 12:
          elementSize = 8;
          break;
        default:
          context.Resolver.ReportError(indexes, OpCode.InvalidArrayIndex, "");
          return false;
      }

      // firstVariable stays at Count when every index is a constant integer.
      var firstVariable = indexes.Count;

      var offset = 0L;

      // Leading constant indexes are folded at compile time in row-major order. Each one adds its
      // index minus the low bound, and the total is multiplied by the next dimension's length
      // unless the index is the last. Example: bounds [1..3, 0..4], 4-byte elements and indexes
      // (2, 3) give 1, then 5, then 8, then 32 bytes.
      for (var i = 0; i < indexes.Count; i++)
      {
        var constant = indexes[i] as ConstantNode;
        if (constant != null && constant.Value.IsInteger)
        {
          offset = offset + constant.Value.IntValue - array.LowBounds[i];
          if (i != indexes.Count - 1)
            offset *= array.GetDimensionLength(i + 1);
        }
        else
        {
          firstVariable = i;
          break;
        }
      }
      offset *= elementSize;

      // A zero offset emits nothing. Otherwise the offset is pushed as a native int and added,
      // going through a long when it falls outside the int range.
      if (offset != 0)
      {
        if (offset < Int32.MinValue || offset > Int32.MaxValue)
        {
          ((IStackBuilder)context.Builder).EmitLong(offset);
          context.Builder.EmitConversion(NumericConversion.ToNativeInt);
        }
        else
        {
          ((IStackBuilder)context.Builder).EmitInt((int)offset);
          context.Builder.EmitConversion(NumericConversion.ToNativeInt);
        }
        context.Builder.Emit(StackOp.Add);
        context.AdjustStack(+1);
        context.AdjustStack(-1);
      }

      // Each remaining index adds (index minus low bound) times a stride. The stride is the next
      // dimension's length times the element size, or just the element size for the last index.
      for (var i = firstVariable; i < indexes.Count; i++)
      {
        var index = indexes[i];
        if (index != null && index.ValueKind == ValueKind.Constant && ((ConstantNode)index).Value.IsInteger)
        {
          var emitted = false;
          // A constant index equal to its low bound contributes nothing and emits no instructions.
          if (((ConstantNode)index).Value.IntValue - array.LowBounds[i] != 0)
          {
            emitted = true;
            ((IStackBuilder)context.Builder).EmitInt(((ConstantNode)index).Value.IntValue - array.LowBounds[i]);
            context.Builder.EmitConversion(NumericConversion.ToNativeInt);
          }
          if (emitted && (i != indexes.Count - 1 || elementSize != 1))
          {
            ((IStackBuilder)context.Builder).EmitInt((i == indexes.Count - 1 ? 1 : array.GetDimensionLength(i + 1)) * elementSize);
            context.Builder.EmitConversion(NumericConversion.ToNativeInt);
            if (emitted)
              context.Builder.Emit(StackOp.Multiply);
            emitted = true;
          }
          if (emitted)
          {
            context.Builder.Emit(StackOp.Add);
            context.AdjustStack(+1);
            context.AdjustStack(-1);
          }
        }
        else
        {
          // A non-constant index must have an integer type code. One with type code 15 skips the
          // ToNativeInt conversion.
          var indexType = context.Resolver.GetArgumentType(context.Scope, index);
          if (!TypeUtils.IsIntegerTypeCode(indexType.TypeCode))
          {
            context.Resolver.ReportError(index, OpCode.InvalidArrayIndex, "");
            return false;
          }
          if (!PrepareNode(context, index, EmitMode.Load))
            return false;
          if (!EmitNode(context, index, EmitMode.Load))
            return false;
          context.AdjustStack(-1);
          if (indexType.TypeCode != 15)
            context.Builder.EmitConversion(NumericConversion.ToNativeInt);

          if (array.LowBounds[i] != 0)
          {
            ((IStackBuilder)context.Builder).EmitInt((int)array.LowBounds[i]);
            context.Builder.EmitConversion(NumericConversion.ToNativeInt);
            context.AdjustStack(+2);
            context.AdjustStack(-2);
            context.Builder.Emit(StackOp.Subtract);
          }
          // The multiply is skipped only for the last index with 1-byte elements, where the stride
          // is 1.
          if (i != indexes.Count - 1 || elementSize != 1)
          {
            ((IStackBuilder)context.Builder).EmitInt((i == indexes.Count - 1 ? 1 : array.GetDimensionLength(i + 1)) * elementSize);
            context.Builder.EmitConversion(NumericConversion.ToNativeInt);
            context.AdjustStack(+2);
            context.AdjustStack(-2);
            context.Builder.Emit(StackOp.Multiply);
          }
          context.Builder.Emit(StackOp.Add);
        }
      }
      return true;
    }

  /// <summary>Builds the operator nodes the set-membership tests combine.</summary>
  internal static class NodeFactory
  {
    /// <summary>
    /// left op right. With logical, both sides are already conditions and are joined as they are;
    /// otherwise the operator is resolved over the operands' types (a user operator or EQUALS on
    /// types of code -1, a plain binary node else).
    /// </summary>
    internal static ExpressionNode CreateBinary(EmitContext context, ExpressionNode left, ExpressionNode right, OperatorKind op, bool logical)
    {
      if (logical)
        return new BinaryNode(left, right, context.Resolver.FBooleanTypeDef, op);
      // handled only fills the ref parameter and is not read after the call.
      var handled = false;
      return ResolveBinaryOperator(context, context.Resolver.GetArgumentType(context.Scope, left), context.Resolver.GetArgumentType(context.Scope, right), left, right, op, ref handled);
    }
  }
}
