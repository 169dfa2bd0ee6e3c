/*
 * Turns dynamic binary, unary, conversion and member operations into call-site code. Each builder
 * looks up CallSite, CallSiteBinder, CallSite<T> and a Func type whose first parameter is
 * CallSite, then gets a static site field in a nested static class made once per method. Site
 * fields are keyed by a string built from the operation and its operand types, so the same
 * operation on the same types in one method shares a field. Subclasses supply the binder
 * expression through the abstract methods. The returned block creates the site on first use and
 * then calls site.Target(site, operands...). A null result means failure, and the missing-type and
 * missing-member paths report an error before returning it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
using ParameterExpression = Prirara.Compiler.ParameterExpression;

/// <summary>
/// Subclasses implement the six binder factories. One instance caches the call-site types and
/// members in its fields and reuses them for every later build call.
/// </summary>
public abstract class ExpressionBuilder
{
  /// <summary>
  /// The next five fields are filled lazily by EnsureCallSiteTypes. They stay null until a lookup
  /// succeeds and are never reset afterwards.
  /// </summary>
  private TypeReference callSiteType;
  private TypeReference callSiteBinderType;
  private TypeReference genericCallSiteType;
  /// <summary>
  /// This is the CallSite&lt;T&gt;.Create overload that takes one by-value CallSiteBinder. It is
  /// set together with targetField, the Target field read when a site is invoked.
  /// </summary>
  private MethodSymbol createMethod;
  private FieldSymbol targetField;

  /// <summary>
  /// Returns the method's site container and builds it only on the first request. It returns null
  /// when the current member is not a MethodDefinition or when the new class fails type validation,
  /// and in that second case it also marks the host fatal.
  /// </summary>
  protected MessageContext GetSiteContainer(ScopeContext context)
  {
    MethodDefinition method = context.Member as MethodDefinition;
    if(method == null)
    {
      return null;
    }
    if(method.SiteContainer != null)
    {
      return method.SiteContainer;
    }
    // The container is stored on the method, so later operations in the same method get it back
    // from the check above.
    method.SiteContainer = new MessageContext();
    method.SiteContainer.Scope = new ClassSymbol(context.Unit, context.Host);
    string name = "<" + method.Name + ">__SiteContainer";
    string upperName = "<" + method.UpperName + ">__SITECONTAINER";
    // Tries suffixes 0, 1, 2 and so on against the upper-case name. For example, if
    // "<M>__SITECONTAINER0" is already a nested class or generic nested class, index becomes 1.
    // The free index found here is appended to both names below.
    int index = 0;
    while(true)
    {
      string candidate = upperName + index.ToString();
      if(context.CurrentType.GetNestedClass(TypeFindMethodsMask.All, candidate) == null && context.CurrentType.GetGenericNestedClass(TypeFindMethodsMask.All, candidate) == null)
      {
        break;
      }
      index++;
    }
    // Copies the method's generic context onto the container so that site field types can use type
    // parameters. The Source chosen below is how the fields are reached.
    CompilerProject.CopyGenericParameters(context, method.SiteContainer.Scope);
    if(!TypeValidator.ValidateTypeDefinition(context.Host, method.SiteContainer.Scope) || !TypeValidator.ValidateTypeHierarchy(context.Host, method.SiteContainer.Scope))
    {
      context.Host.HasFatalError = true;
      return null;
    }
    // A non-generic container is used directly. A generic one is instantiated with the declaring
    // type's parameters followed by the method's own, so Outer<T>.M<U> yields a container
    // instantiated over T then U.
    if(method.SiteContainer.Scope.GenericParameterCount == 0)
    {
      method.SiteContainer.Source = method.SiteContainer.Scope;
    }
    else
    {
      List<TypeReference> genericArguments = new List<TypeReference>();
      for(int i = 0; i < method.DeclaringType.GenericParameterCount; i++)
      {
        genericArguments.Add((TypeReference)method.DeclaringType.GetGenericParameter(i));
      }
      for(int i = 0; i < method.GenericParameterCount; i++)
      {
        genericArguments.Add((TypeReference)method.GetGenericParameter(i));
      }
      method.SiteContainer.Source = context.Host.InstantiateInterface(method.SiteContainer.Scope, genericArguments);
    }
    // Names are set only after the probe picked an index. The class is then registered as a
    // private, static, generated, non-exported nested class whose parent is the object type
    // definition.
    method.SiteContainer.Scope.SetNames(name + index.ToString(), upperName + index.ToString());
    method.DeclaringType.NestedTypes.Add(method.SiteContainer.Scope);
    method.SiteContainer.Scope.IsExported = false;
    method.SiteContainer.Scope.NestedIn = method.DeclaringType;
    method.SiteContainer.Scope.Visibility = AccessLevel.Private;
    method.SiteContainer.Scope.ParentType = context.Host.FObjectTypeDef;
    method.SiteContainer.Scope.IsStatic = true;
    method.SiteContainer.Scope.IsGenerated = true;
    return method.SiteContainer;
  }

  /// <summary>
  /// Reuses an existing field only when the key matches and that field's type compares equal to
  /// siteType. Otherwise it creates a new public static field and records its access expression
  /// under the key.
  /// </summary>
  protected FieldAccessExpression GetOrAddSiteField(MessageContext container, string key, TypeReference siteType)
  {
    FieldAccessExpression access;
    if(container.Messages.TryGetValue(key, out access) && OverloadResolver.Compare(access.Field.FieldType, siteType, false, null, false))
    {
      return access;
    }
    FieldSymbol field = container.Scope.CreateField();
    field.Visibility = MemberVisibility.Public;
    field.IsStatic = true;
    field.Type = siteType;
    // FieldCount already includes the field just created, so the first field of a container is
    // named "<>p__Site0", the second "<>p__Site1", and so on.
    field.SetNames(string.Concat((object)"<>p__Site", (object)(container.Scope.FieldCount - 1)), string.Concat((object)"<>P__SITE", (object)(container.Scope.FieldCount - 1)));
    access = new FieldAccessExpression(field, container.Source);
    container.Messages.Add(key, access);
    return access;
  }

  /// <summary>
  /// Each lookup runs only while its cached field is null. A failed lookup reports the type or
  /// member name and returns false, and callers then return null.
  /// </summary>
  private bool EnsureCallSiteTypes(ScopeContext context, SourceLocation location)
  {
    if(callSiteType == null)
    {
      callSiteType = context.Host.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLSITE");
      if(callSiteType == null)
      {
        context.Host.ReportError(location, OpCode.TypeNotFound, "System.Runtime.CompilerServices.CallSite");
        return false;
      }
    }
    if(callSiteBinderType == null)
    {
      callSiteBinderType = context.Host.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLSITEBINDER");
      if(callSiteBinderType == null)
      {
        context.Host.ReportError(location, OpCode.TypeNotFound, "System.Runtime.CompilerServices.CallSiteBinder");
        return false;
      }
    }
    MethodList methods = null;
    if(genericCallSiteType == null)
    {
      genericCallSiteType = context.Host.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLSITE`1");
      if(genericCallSiteType == null)
      {
        context.Host.ReportError(location, OpCode.TypeNotFound, "System.Runtime.CompilerServices.CallSite<T>");
        return false;
      }
      methods = new MethodList();
      genericCallSiteType.GetStaticMethods(TypeFindMethodsMask.None, "CREATE", methods);
      // Walks backwards so that RemoveAt does not shift entries that are still to be checked. Only
      // overloads with exactly one by-value parameter that matches CallSiteBinder survive, and the
      // first survivor becomes createMethod.
      for(int i = methods.Count - 1; i >= 0; i--)
      {
        if(methods.GetItem(i).ParameterCount != 1 || !OverloadResolver.Compare(methods.GetItem(i).GetParameter(0).Type, callSiteBinderType, true) || methods.GetItem(i).GetParameter(0).Mode != ParameterMode.Value)
        {
          methods.RemoveAt(i);
        }
      }
      if(methods.Count == 0)
      {
        context.Host.ReportError(location, OpCode.MemberNotFound, "System.Runtime.CompilerServices.CallSite<T>.Create");
        return false;
      }
      createMethod = methods.GetItem(0);
      targetField = genericCallSiteType.GetVar(TypeFindMethodsMask.None, "TARGET");
      if(targetField == null)
      {
        context.Host.ReportError(location, OpCode.MemberNotFound, "System.Runtime.CompilerServices.CallSite<T>.Target");
        return false;
      }
    }
    return true;
  }

  public ExpressionBuilder()
  {
    ;
  }

  protected abstract ExpressionNode GetBinaryExpression(ScopeContext context, SourceLocation location, TypeReference leftType, TypeReference rightType, OperatorKind op);
  protected abstract ExpressionNode GetUnaryExpression(ScopeContext context, SourceLocation location, TypeReference operandType, OperatorKind op);
  protected abstract ExpressionNode GetCastExpression(ScopeContext context, SourceLocation location, TypeReference sourceType, TypeReference targetType, bool isExplicit);
  protected abstract ExpressionNode PropGetPropertyExpression(ScopeContext context, SourceLocation location, TypeReference selfType, bool isStatic, string name, ArgumentSpec[] arguments);
  protected abstract ExpressionNode PropSetPropertyExpression(ScopeContext context, SourceLocation location, TypeReference selfType, bool isStatic, string name, ArgumentSpec[] arguments, TypeReference valueType);
  protected abstract ExpressionNode PropCallMemberExpression(ScopeContext context, SourceLocation location, TypeReference selfType, bool isStatic, string name, TypeReference[] genericArguments, ArgumentSpec[] arguments);

  /// <summary>
  /// Builds a block whose prelude creates the site field if needed and whose value invokes the
  /// site's Target with the site, left and right.
  /// </summary>
  public ExpressionNode BuildBinaryExpression(ScopeContext context, ExpressionNode left, ExpressionNode right, OperatorKind op)
  {
    // If either operand type cannot be determined, a diagnostic with the text
    // "left|operator|right" is added to left and the method returns null.
    TypeReference leftType = context.Host.GetArgumentType(context.Member, left);
    TypeReference rightType = context.Host.GetArgumentType(context.Member, right);
    if(leftType == null || rightType == null)
    {
      context.Host.AddDiagnostic(left, OpCode.OperatorNotApplicable, context.Host.ValueToString(left) + "|" + ConstantValue.OperatorSymbol(op) + "|" + context.Host.ValueToString(right));
      return null;
    }
    // Dynamic operands are treated as the object type, both in the delegate signature and in the
    // site key.
    if(leftType.IsDynamic)
    {
      leftType = context.Host.FObjectTypeDef;
    }
    if(rightType.IsDynamic)
    {
      rightType = context.Host.FObjectTypeDef;
    }
    if(!EnsureCallSiteTypes(context, left))
    {
      return null;
    }
    // Func`4 supplies the delegate shape: CallSite, left type, right type, then the result type.
    TypeReference funcType = context.Host.FindType("SYSTEM.FUNC`4");
    MethodList invokeMethods = new MethodList();
    if(funcType == null)
    {
      context.Host.ReportError(left, OpCode.TypeNotFound, "System.Func<T1,T2,T3,TResult>");
      context.Host.HasFatalError = true;
      return null;
    }
    funcType.GetMethods(TypeFindMethodsMask.None, "INVOKE", invokeMethods);
    if(invokeMethods.Count != 1)
    {
      context.Host.ReportError(left, OpCode.TypeNotFound, "System.Func<T1,T2,T3,TResult>.Invoke");
      context.Host.HasFatalError = true;
      return null;
    }
    // This depends on the comparison operators lying next to each other between Equal and
    // GreaterOrEqual in the enum; they give a FBooleanTypeDef result instead of the unknown type.
    bool isComparison = (op >= OperatorKind.Equal && op <= OperatorKind.GreaterOrEqual);
    funcType = context.Host.InstantiateInterface(funcType, new TypeReference[4]
    {
      callSiteType, leftType, rightType, isComparison ? context.Host.FBooleanTypeDef : context.Host.FObjectTypeDef
    });
    // Invoke was taken from the open Func type found before it was instantiated.
    MethodSymbol invokeMethod = invokeMethods[0];
    TypeReference siteType = context.Host.InstantiateInterface(genericCallSiteType, new TypeReference[1] { funcType });
    // The key is "Binary|", the operator symbol, then the two display type names separated by '|'.
    // A different operator or operand type gives a separate site.
    StringBuilder key = new StringBuilder();
    key.Append("Binary|");
    key.Append(ConstantValue.OperatorSymbol(op));
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(leftType));
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(rightType));
    // The container is requested only after every type and member lookup has succeeded, so
    // failures above never add a nested class.
    MessageContext container = GetSiteContainer(context);
    if(container == null)
    {
      return null;
    }
    FieldAccessExpression siteField = GetOrAddSiteField(container, key.ToString(), siteType);
    if(siteField == null)
    {
      return null;
    }
    // The binder is built after the field exists, with left doubling as the source location.
    ExpressionNode binder = GetBinaryExpression(context, left, leftType, rightType, op);
    if(binder == null)
    {
      return null;
    }
    // The Create call is typed as the site type because it produces the CallSite<Func<...>> value
    // stored into the field.
    CallNode call = new CallNode();
    call.Kind = CallKind.Normal;
    call.OwnerType = siteType;
    call.Method = createMethod;
    call.Arguments.Add(binder, null, ParameterMode.Positional);
    call.ResolvedType = siteType;
    // The prelude assigns the field only while it is unassigned, so the binder and Create run on
    // the first evaluation and later evaluations reuse the site.
    ExprNodeC init = new ExprNodeC(null);
    init.Condition = new UnaryNode(siteField, context.Host.FBooleanTypeDef, OperatorKind.NotAssigned);
    init.Statement = new AssignNode(init, siteField, call);
    BlockNode block = new BlockNode();
    block.Span.CopyFrom(left.Span);
    block.Prelude = init;
    call = new CallNode();
    // The invocation target is siteField.Target. The site itself is passed as the first argument,
    // which matches the delegate's leading CallSite parameter.
    call.Self = new ParamRefNode(targetField, siteField);
    call.Method = invokeMethod;
    call.OwnerType = funcType;
    // Comparisons resolve to the boolean type, matching their delegate result. Every other
    // operator resolves to ConstraintMarkerType, although its delegate returns the object type.
    call.ResolvedType = isComparison ? context.Host.FBooleanTypeDef : context.Host.ConstraintMarkerType;
    call.Arguments.Add(siteField, callSiteType, ParameterMode.Positional);
    call.Arguments.Add(left, leftType, ParameterMode.Positional);
    call.Arguments.Add(right, rightType, ParameterMode.Positional);
    block.Value = call;
    return block;
  }

  /// <summary>
  /// Same lowering as the binary case, using a two-argument Func`3 of CallSite, operand type and
  /// object result.
  /// </summary>
  public ExpressionNode BuildUnaryExpression(ScopeContext context, ExpressionNode operand, OperatorKind op)
  {
    // Unlike the binary builder, this result is used without a null check.
    TypeReference operandType = context.Host.GetArgumentType(context.Member, operand);
    if(operandType.IsDynamic)
    {
      operandType = context.Host.FObjectTypeDef;
    }
    if(!EnsureCallSiteTypes(context, operand))
    {
      return null;
    }
    TypeReference funcType = context.Host.FindType("SYSTEM.FUNC`3");
    MethodList invokeMethods = new MethodList();
    if(funcType == null)
    {
      context.Host.ReportError(operand, OpCode.TypeNotFound, "System.Func<T1,T2,TResult>");
      context.Host.HasFatalError = true;
      return null;
    }
    funcType.GetMethods(TypeFindMethodsMask.None, "INVOKE", invokeMethods);
    if(invokeMethods.Count != 1)
    {
      context.Host.ReportError(operand, OpCode.TypeNotFound, "System.Func<T1,T2,TResult>.Invoke");
      context.Host.HasFatalError = true;
      return null;
    }
    funcType = context.Host.InstantiateInterface(funcType, new TypeReference[3] {
      callSiteType, operandType, context.Host.FObjectTypeDef
    });
    MethodSymbol invokeMethod = invokeMethods[0];
    TypeReference siteType = context.Host.InstantiateInterface(genericCallSiteType, new TypeReference[1] { funcType });
    StringBuilder key = new StringBuilder();
    key.Append("Unary|");
    // The key uses the numeric value of the operator rather than its symbol, for example "Unary|"
    // + number + "|" + type name.
    key.Append((int)op);
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(operandType));
    MessageContext container = GetSiteContainer(context);
    if(container == null)
    {
      return null;
    }
    FieldAccessExpression siteField = GetOrAddSiteField(container, key.ToString(), siteType);
    if(siteField == null)
    {
      return null;
    }
    ExpressionNode binder = GetUnaryExpression(context, operand, operandType, op);
    if(binder == null)
    {
      return null;
    }
    CallNode call = new CallNode();
    call.Kind = CallKind.Normal;
    call.OwnerType = siteType;
    call.Method = createMethod;
    call.Arguments.Add(binder, null, ParameterMode.Positional);
    call.ResolvedType = siteType;
    ExprNodeC init = new ExprNodeC(null);
    init.Condition = new UnaryNode(siteField, context.Host.FBooleanTypeDef, OperatorKind.NotAssigned);
    init.Statement = new AssignNode(init, siteField, call);
    BlockNode block = new BlockNode();
    block.Span.CopyFrom(operand.Span);
    block.Prelude = init;
    call = new CallNode();
    call.Self = new ParamRefNode(targetField, siteField);
    call.Method = invokeMethod;
    call.OwnerType = funcType;
    // The call is typed as ConstraintMarkerType, while the delegate result is the object type.
    call.ResolvedType = context.Host.ConstraintMarkerType;
    call.Arguments.Add(siteField, callSiteType, ParameterMode.Positional);
    call.Arguments.Add(operand, operandType, ParameterMode.Positional);
    block.Value = call;
    return block;
  }

  /// <summary>
  /// The target type is the delegate's result type and goes into the key, so two conversions of
  /// the same operand type to different targets get a site field each.
  /// </summary>
  public ExpressionNode BuildConvertExpression(ScopeContext context, ExpressionNode operand, TypeReference targetType, bool isExplicit)
  {
    TypeReference operandType = context.Host.GetArgumentType(context.Member, operand);
    if(operandType.IsDynamic)
    {
      operandType = context.Host.FObjectTypeDef;
    }
    if(!EnsureCallSiteTypes(context, operand))
    {
      return null;
    }
    TypeReference funcType = context.Host.FindType("SYSTEM.FUNC`3");
    MethodList invokeMethods = new MethodList();
    if(funcType == null)
    {
      context.Host.ReportError(operand, OpCode.TypeNotFound, "System.Func<T1,T2,TResult>");
      context.Host.HasFatalError = true;
      return null;
    }
    funcType.GetMethods(TypeFindMethodsMask.None, "INVOKE", invokeMethods);
    if(invokeMethods.Count != 1)
    {
      context.Host.ReportError(operand, OpCode.TypeNotFound, "System.Func<T1,T2,TResult>.Invoke");
      context.Host.HasFatalError = true;
      return null;
    }
    // The delegate's result slot is the requested target type, not the object type.
    funcType = context.Host.InstantiateInterface(funcType, new TypeReference[3]
    {
      callSiteType, operandType, targetType
    });
    MethodSymbol invokeMethod = invokeMethods[0];
    TypeReference siteType = context.Host.InstantiateInterface(genericCallSiteType, new TypeReference[1] { funcType });
    StringBuilder key = new StringBuilder();
    key.Append("Convert|");
    // The bool is appended as "True" or "False", so implicit and explicit conversions of the same
    // types get separate site fields.
    key.Append(isExplicit);
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(operandType));
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(targetType));
    MessageContext container = GetSiteContainer(context);
    if(container == null)
    {
      return null;
    }
    FieldAccessExpression siteField = GetOrAddSiteField(container, key.ToString(), siteType);
    if(siteField == null)
    {
      return null;
    }
    ExpressionNode binder = GetCastExpression(context, operand, operandType, targetType, isExplicit);
    if(binder == null)
    {
      return null;
    }
    CallNode call = new CallNode();
    call.Kind = CallKind.Normal;
    call.OwnerType = siteType;
    call.Method = createMethod;
    call.Arguments.Add(binder, null, ParameterMode.Positional);
    call.ResolvedType = siteType;
    ExprNodeC init = new ExprNodeC(null);
    init.Condition = new UnaryNode(siteField, context.Host.FBooleanTypeDef, OperatorKind.NotAssigned);
    init.Statement = new AssignNode(init, siteField, call);
    BlockNode block = new BlockNode();
    block.Span.CopyFrom(operand.Span);
    block.Prelude = init;
    call = new CallNode();
    call.Self = new ParamRefNode(targetField, siteField);
    call.Method = invokeMethod;
    call.OwnerType = funcType;
    // Here the call is typed as the target type, the same as the delegate result, unlike the unary
    // and binary builders.
    call.ResolvedType = targetType;
    call.Arguments.Add(siteField, callSiteType, ParameterMode.Positional);
    call.Arguments.Add(operand, operandType, ParameterMode.Positional);
    block.Value = call;
    return block;
  }

  /// <summary>
  /// Builds the delegate parameter list CallSite, receiver type, one entry per argument, and an
  /// object result. The Func arity is the count of that list: a call with two arguments needs 1 + 1
  /// + 2 + 1 = 5 slots and uses Func`5.
  /// </summary>
  public ExpressionNode BuildCallExpression(ScopeContext context, CallNode source)
  {
    List<TypeReference> types = new List<TypeReference>();
    if(!EnsureCallSiteTypes(context, source))
    {
      return null;
    }
    types.Add(callSiteType);
    TypeReference currentType = context.Host.GetArgumentType(context.Member, source.Self);
    bool isStatic = false;
    // For a static call the receiver is a type reference. It is swapped for a parameter expression
    // of that type, and the delegate slot takes FTypeTypeDef.
    if(source.Self.ValueKind == ValueKind.TypeName)
    {
      currentType = context.Host.FTypeTypeDef;
      isStatic = true;
      // The replacement is written back into source, so the caller's node now holds the parameter
      // expression instead of the type reference.
      ParameterExpression replacement = new ParameterExpression(((LocalVariableExpression)source.Self).Type);
      replacement.Span.CopyFrom(source.Self.Span);
      source.Self = replacement;
    }
    if(currentType == null)
    {
      // Falls back to the whole call as the diagnostic location when Self is null.
      context.Host.AddDiagnostic(source.Self ?? source, OpCode.TypeNotInferred, "");
      return null;
    }
    if(currentType.IsDynamic)
    {
      currentType = context.Host.FObjectTypeDef;
    }
    TypeReference selfType = currentType;
    types.Add(currentType);
    StringBuilder key = new StringBuilder();
    key.Append("Call|");
    // The key holds the numeric call kind, the static flag, the receiver type, the member name
    // (empty when null), each explicit type argument prefixed by '<', and then every argument
    // type.
    key.Append((int)source.Kind);
    key.Append('|');
    key.Append(isStatic);
    key.Append('|');
    key.Append(Helpers.GetDisplayTypeName(currentType));
    key.Append('|');
    if(source.MemberName != null)
    {
      key.Append(source.MemberName);
    }
    // Explicit type arguments go to the binder, so calls that differ only in them need a site each.
    if(source.Arguments.GenericArguments != null)
    {
      for(int i = 0; i < source.Arguments.GenericArguments.Count; i++)
      {
        key.Append('<');
        key.Append(Helpers.GetDisplayTypeName(source.Arguments.GenericArguments[i]));
      }
    }
    key.Append('|');
    List<ArgumentSpec> argumentSpecs = new List<ArgumentSpec>();
    TypeReference valueType = null;
    int index;
    for(index = 0; index < source.Arguments.Count; index++)
    {
      currentType = context.Host.GetArgumentType(context.Member, source.Arguments[index].Value);
      if(currentType == null)
      {
        // An untyped collection literal is given an object-array type, and that type is written
        // back to the array expression so later stages see the same type as the delegate.
        if(source.Arguments[index].Value.ValueKind == ValueKind.CollectionLiteral)
        {
          currentType = context.Host.FObjectTypeDef.GetAsSimpleArray();
          ((ArrayExpression)source.Arguments[index].Value).Type = currentType;
        }
        else
        {
          context.Host.AddDiagnostic(source.Arguments[index].Value, OpCode.TypeNotInferred, "");
          return null;
        }
      }
      if(currentType.IsDynamic)
      {
        currentType = context.Host.FObjectTypeDef;
      }
      types.Add(currentType);
      // For a property set, the last argument is the assigned value. It goes to valueType instead
      // of the argument specs, but its type still enters types and the key.
      if(source.Arguments.Count - 1 == index && source.Kind == CallKind.SetProperty)
      {
        valueType = currentType;
      }
      else
      {
        argumentSpecs.Add(new ArgumentSpec(currentType, source.Arguments[index].Mode));
      }
      key.Append(Helpers.GetDisplayTypeName(currentType));
    }
    // The result slot is always the object type, whatever the call kind.
    types.Add(context.Host.FObjectTypeDef);
    TypeReference funcType = context.Host.FindType("SYSTEM.FUNC`" + types.Count);
    MethodList invokeMethods = new MethodList();
    if(funcType == null)
    {
      context.Host.ReportError(source, OpCode.TypeNotFound, "System.Func`" + types.Count);
      context.Host.HasFatalError = true;
      return null;
    }
    funcType.GetMethods(TypeFindMethodsMask.None, "INVOKE", invokeMethods);
    if(invokeMethods.Count != 1)
    {
      context.Host.ReportError(source, OpCode.TypeNotFound, "System.Func`" + types.Count + ".Invoke");
      context.Host.HasFatalError = true;
      return null;
    }
    funcType = context.Host.InstantiateInterface(funcType, types);
    MethodSymbol invokeMethod = invokeMethods[0];
    TypeReference siteType = context.Host.InstantiateInterface(genericCallSiteType, new TypeReference[1] { funcType });
    MessageContext container = GetSiteContainer(context);
    if(container == null)
    {
      return null;
    }
    FieldAccessExpression siteField = GetOrAddSiteField(container, key.ToString(), siteType);
    if(siteField == null)
    {
      return null;
    }
    ExpressionNode binder;
    switch(source.Kind)
    {
      case CallKind.GetProperty:
        binder = PropGetPropertyExpression(context, source, selfType, isStatic, source.MemberName, argumentSpecs.ToArray());
        break;
      case CallKind.SetProperty:
        binder = PropSetPropertyExpression(context, source, selfType, isStatic, source.MemberName, argumentSpecs.ToArray(), valueType);
        break;
      default:
        // The binder receives explicit type arguments as an array, or null when the call had none.
        binder = PropCallMemberExpression(context, source, selfType, isStatic, source.MemberName, source.Arguments.GenericArguments == null ? null : source.Arguments.GenericArguments.ToArray(), argumentSpecs.ToArray());
        break;
    }
    if(binder == null)
    {
      return null;
    }
    CallNode call = new CallNode();
    call.Kind = CallKind.Normal;
    call.OwnerType = siteType;
    call.Method = createMethod;
    call.Arguments.Add(binder, null, ParameterMode.Positional);
    call.ResolvedType = siteType;
    ExprNodeC init = new ExprNodeC(null);
    init.Condition = new UnaryNode(siteField, context.Host.FBooleanTypeDef, OperatorKind.NotAssigned);
    init.Statement = new AssignNode(init, siteField, call);
    BlockNode block = new BlockNode();
    block.Span.CopyFrom(source.Span);
    block.Prelude = init;
    call = new CallNode();
    call.Self = new ParamRefNode(targetField, siteField);
    call.Method = invokeMethod;
    call.OwnerType = funcType;
    call.ResolvedType = context.Host.ConstraintMarkerType;
    call.Arguments.Add(siteField, callSiteType, ParameterMode.Positional);
    // The receiver is passed with selfType, which is FTypeTypeDef for static calls and the object
    // type for dynamic receivers.
    call.Arguments.Add(source.Self, selfType, ParameterMode.Positional);
    for(int i = 0; i < source.Arguments.Count; i++)
    {
      // types[0] is CallSite and types[1] is the receiver, so argument i's type sits at i + 2.
      // Every argument added one entry in the loop above, so the indices line up.
      call.Arguments.Add(source.Arguments[i].Value, types[i + 2], ParameterMode.Positional);
    }
    block.Value = call;
    return block;
  }
}
