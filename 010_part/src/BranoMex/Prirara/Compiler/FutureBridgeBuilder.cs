/*
 * Generates two hidden sealed helper classes inside the project's private implementation details
 * type. The generic FutureHelper`1 backs futures over value-returning Func delegates and caches
 * their value; the non-generic FutureHelper backs futures over Action delegates. TryBuild creates
 * both classes and then builds their fields, constructors, GetValue, IsDone, Execute and
 * ExecuteAsync bodies as syntax trees. It builds an IAsyncResult/ThreadPool form or a Task/Future
 * form, depending on whether FindTaskLibrary resolves the task members. The generated entry points
 * go into DispatchSlots, and bridge methods on the non-generic class later replace some slots with
 * generic forwarders. The file also rewrites parallel loops into calls on the project's parallel
 * adapter, with ContinuationVisitor turning each loop body into a delegate body.
 */
using System.Collections.Generic;
using CoreModel;
using FrontEnd;
using Metadata;
using CodeModel;

namespace BranoMex.Prirara.Compiler
{
  using ConstantExpression = CodeModel.ConstantInitializer;
  using Expression = CoreModel.ExpressionNode;
  using MemberCollection = CoreModel.MethodList;
  using MemberVisibility = CoreModel.TypeFindMethodsMask;
  using BinaryOperator = CoreModel.OperatorKind;
  using UnaryOperator = CoreModel.OperatorKind;
  /// <summary>
  /// Holds the state of one generation pass: the session and project, the two helper classes,
  /// cached field references and the generated methods, so later Build steps can refer to what
  /// earlier ones created. Each Build method reads members set by earlier ones, which is why
  /// TryBuild calls them in a fixed order.
  /// </summary>
  internal class FutureBridgeBuilder {

    private Session session;
    private ScopeContext scope;
    private CompilerProject project;
    private DispatchSlots slots;
    private ClassSymbol genericHelper;
    private ClassSymbol helper;
    private GenericParam typeParameter;
    /// <summary>
    /// Field references are created by BuildGenericFields and BuildHelperFields, and each pairs its
    /// field with a NullExpression instance. The IsDone bodies instead build fresh references on
    /// their lFuture local. The two async-result references stay null in task mode.
    /// </summary>
    private ParamRefNode asyncResultField;
    private ParamRefNode methodField;
    private ParamRefNode valueField;
    private ParamRefNode helperAsyncResultField;
    private ParamRefNode helperMethodField;
    /// <summary>
    /// Func delegate closed over the generic helper's T. BuildGenericFields sets it, and most
    /// generic members then use it as their parameter, field or result type.
    /// </summary>
    private TypeReference futureType;
    /// <summary>
    /// Generated methods are kept here so later bodies can call or reference them. The async-start
    /// and generic thread-pool methods stay null in task mode. In that mode helperThreadPoolInvoke
    /// holds the Invoke method from BuildHelperInvoke instead.
    /// </summary>
    private MethodDefinition genericConstructor;
    private MethodDefinition genericGetValue;
    private MethodDefinition genericAsyncStart;
    private MethodDefinition genericThreadPoolInvoke;
    private MethodDefinition helperConstructor;
    private MethodDefinition helperGetValue;
    private MethodDefinition helperAsyncStart;
    private MethodDefinition helperThreadPoolInvoke;
    /// <summary>
    /// True only when FindTaskLibrary found every member it checks. It selects the Task/Future form
    /// of the generated code over the IAsyncResult/ThreadPool form.
    /// </summary>
    private bool useTasks;
    /// <summary>
    /// Task-library types and members found by FindTaskLibrary. Outside that method, only the
    /// task-mode builders read them.
    /// </summary>
    private TypeReference taskType;
    private TypeReference futureFactoryType;
    private TypeReference genericFutureType;
    private TypeReference actionType;
    private MethodSymbol futureCreateMethod;
    private MethodSymbol taskCreateMethod;
    private MethodSymbol futureValueGetter;
    private MethodSymbol taskWaitMethod;

    /// <summary>
    /// Private, so instances come only from TryBuild, which fills the context fields before any
    /// Build method runs.
    /// </summary>
    private FutureBridgeBuilder() {
    }

    /// <summary>
    /// Always returns true; the task-library probe only chooses which form to generate. Order
    /// matters in what follows. Fields come first because every body reads the cached field
    /// references. ThreadPoolInvoke is built before AsyncStart, which references it, and AsyncStart
    /// before the constructor, which calls it. The constructor and GetValue come before Execute and
    /// ExecuteAsync, which create the helper and bind a delegate to GetValue.
    /// </summary>
    public static bool TryBuild(CompilerProject project, DispatchSlots slots, Session session) {
      var details = project.GetPrivateImplementationDetails(session);
      var builder = new FutureBridgeBuilder();
      builder.session = session;
      builder.project = project;
      builder.slots = slots;
      // This derived scope is passed later to WrapInMonitorLock when the GetValue bodies are
      // locked.
      builder.scope = session.RootScope.Derive();
      builder.useTasks = builder.FindTaskLibrary();
      var genericHelper = new ClassSymbol(session, project);
      details.NestedTypes.Add(genericHelper);
      // Every name in this file is set in a display form and an upper-case form. The `1 suffix
      // matches the single generic parameter added just below.
      genericHelper.SetName("FutureHelper`1", "FUTUREHELPER`1");
      genericHelper.IsVisible = false;
      genericHelper.DeclaringType = details;
      genericHelper.Visibility = AccessLevel.Assembly;
      genericHelper.BaseType = project.FObjectTypeDef;
      genericHelper.IsSealed = true;
      var typeParameter = genericHelper.AddGenericParameter();
      typeParameter.SetName("T", "T");
      typeParameter.Complete();
      var helper = new ClassSymbol(session, project);
      details.NestedTypes.Add(helper);
      helper.SetName("FutureHelper", "FUTUREHELPER");
      helper.IsVisible = false;
      helper.DeclaringType = details;
      helper.Visibility = AccessLevel.Assembly;
      helper.BaseType = project.FObjectTypeDef;
      helper.IsSealed = true;
      // The stored type parameter is what BuildGenericFields closes futureType over and uses as
      // the type of fValue.
      builder.typeParameter = typeParameter;
      builder.genericHelper = genericHelper;
      builder.helper = helper;
      builder.BuildGenericFields();
      // In non-task mode only, these build the ThreadPoolInvoke and AsyncStart members that the
      // constructor then calls. In task mode the constructor has no aAsync parameter and never
      // starts work itself.
      if (!builder.useTasks) {
        builder.BuildGenericThreadPoolInvoke();
        builder.BuildGenericAsyncStart();
      }
      builder.BuildGenericConstructor();
      builder.BuildGenericGetValue();
      builder.BuildGenericIsDone();
      builder.BuildGenericExecute();
      if (!builder.useTasks) {
        builder.BuildGenericExecuteAsync();
      }
      // The non-generic helper repeats the same sequence for Action delegates. In task mode
      // BuildHelperInvoke takes the place of the thread-pool method, and
      // BuildHelperTaskExecuteAsync binds its result.
      builder.BuildHelperFields();
      if (!builder.useTasks) {
        builder.BuildHelperThreadPoolInvoke();
        builder.BuildHelperAsyncStart();
      } else {
        builder.BuildHelperInvoke();
      }
      builder.BuildHelperConstructor();
      builder.BuildHelperGetValue();
      builder.BuildHelperIsDone();
      builder.BuildHelperExecute();
      if (builder.useTasks) {
        builder.BuildHelperTaskExecuteAsync();
      } else {
        builder.BuildHelperExecuteAsync();
      }
      // The bridges must come last: each one reads a slot that the generic helper's method set
      // above and then overwrites it with a forwarding method on the non-generic class. In task
      // mode BuildTaskExecuteAsync fills the tertiary slot directly instead of forwarding.
      builder.BuildIsDoneBridge();
      builder.BuildExecuteBridge();
      if (builder.useTasks) {
        builder.BuildTaskExecuteAsync();
      } else {
        builder.BuildExecuteAsyncBridge();
      }
      return true;
    }

    /// <summary>
    /// Builds ThreadPoolInvoke(dummy), the WaitCallback target that the non-generic AsyncStart
    /// queues. Its body calls fMethod's Invoke and ignores its own argument. The first INVOKE
    /// method found on the Action delegate type is used.
    /// </summary>
    private void BuildHelperThreadPoolInvoke() {
      var method = CompilerProject.AddMethod(helper, "ThreadPoolInvoke", "THREADPOOLINVOKE", MethodKind2.Method, false, AccessLevel.Public);
      helperThreadPoolInvoke = method;
      CompilerProject.AddParameter(method, "dummy", "DUMMY", project.FObjectTypeDef, ParameterMode.Positional);
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      // An assignment node with only a value, and no target set, is how these bodies evaluate a
      // call as a statement.
      var assign = new AssignNode(body);
      body.Add(assign);
      var call = new CallNode();
      assign.Value = call;
      call.Instance = helperMethodField;
      var methods = new MemberCollection();
      project.FActionDelegateTypeDef.GetMethods(MemberVisibility.Default, "INVOKE", methods);
      call.Method = methods.At(0);
    }

    /// <summary>
    /// Task-mode replacement for ThreadPoolInvoke, stored in the same field so
    /// BuildHelperTaskExecuteAsync can bind it to an Action&lt;object&gt;. The body casts its
    /// object argument with as to the Action delegate type and invokes it. Task.Create receives the
    /// caller's Action as that argument, so the cast recovers it.
    /// </summary>
    private void BuildHelperInvoke() {
      var method = CompilerProject.AddMethod(helper, "Invoke", "INVOKE", MethodKind2.Method, true, AccessLevel.Private);
      helperThreadPoolInvoke = method;
      CompilerProject.AddParameter(method, "param", "param", project.FObjectTypeDef, ParameterMode.Positional);
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      var call = new CallNode();
      assign.Value = call;
      call.Instance = new UnaryNode(new ArgumentLoad(0), project.FActionDelegateTypeDef, UnaryOperator.As);
      var methods = new MemberCollection();
      project.FActionDelegateTypeDef.GetMethods(MemberVisibility.Default, "INVOKE", methods);
      call.Method = methods.At(0);
    }

    /// <summary>
    /// Generic counterpart that the thread pool runs when the caller does not want the result. It
    /// calls fMethod's Invoke with result type T and discards the value, so this path never assigns
    /// fValue.
    /// </summary>
    private void BuildGenericThreadPoolInvoke() {
      var method = CompilerProject.AddMethod(genericHelper, "ThreadPoolInvoke", "THREADPOOLINVOKE", MethodKind2.Method, false, AccessLevel.Public);
      genericThreadPoolInvoke = method;
      CompilerProject.AddParameter(method, "dummy", "DUMMY", project.FObjectTypeDef, ParameterMode.Positional);
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      var call = new CallNode();
      assign.Value = call;
      call.DeclaringType = futureType;
      var methods = new MemberCollection();
      futureType.GetMethods(MemberVisibility.Default, "INVOKE", methods);
      call.Instance = methodField;
      call.Method = methods.At(0);
      call.ResultType = genericHelper.GetGenericParameter(0);
    }

    /// <summary>
    /// Generic IsDone&lt;T&gt; on the non-generic helper. It takes a Func&lt;T&gt; future and
    /// forwards it to the IsDone of FutureHelper&lt;T&gt;, which slots.PrimarySlot still holds at
    /// this point. The argument type is resolved against that method's first parameter as seen from
    /// the constructed FutureHelper&lt;T&gt;. Afterwards the slot holds this bridge instead.
    /// </summary>
    private void BuildIsDoneBridge() {
      var method = CompilerProject.AddMethod(helper, "IsDone", "ISDONE", MethodKind2.Method, true, AccessLevel.Public);
      var parameter = method.AddGenericParameter();
      parameter.SetName("T", "T");
      parameter.Complete();
      method.Signature.ResultType = project.FBooleanTypeDef;
      // The parameter type is built from the Func delegate definition and this method's own T, the
      // same shape as the generic helper's futureType.
      CompilerProject.AddParameter(method, "aFuture", "aFuture", new FutureType(project, project.FFuncGenDelegateTypeDef, parameter), ParameterMode.Positional);
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      var exit = new ReferenceTemp(body);
      body.Add(exit);
      var call = new CallNode();
      call.Method = slots.PrimarySlot;
      // The declaring type is FutureHelper<T> closed over this method's own T, so the forwarded
      // call is typed by each caller's T.
      call.DeclaringType = project.MakeGenericType(genericHelper, new TypeReference[]{parameter});
      call.Arguments.Add(new ArgumentLoad(0), ((OverloadResolver)project).ResolveInstance(call.DeclaringType, (IList<TypeReference>)null, slots.PrimarySlot.GetParameter(0).Type), ParameterMode.Positional);
      call.ResultType = project.FBooleanTypeDef;
      exit.Value = call;
      slots.PrimarySlot = method;
    }

    /// <summary>
    /// Same forwarding as the IsDone bridge, applied to Execute. The bridge's result type is its
    /// own parameter type, the future delegate. SecondarySlot moves from
    /// FutureHelper&lt;T&gt;.Execute to this method.
    /// </summary>
    private void BuildExecuteBridge() {
      var method = CompilerProject.AddMethod(helper, "Execute", "EXECUTE", MethodKind2.Method, true, AccessLevel.Public);
      var parameter = method.AddGenericParameter();
      parameter.SetName("T", "T");
      parameter.Complete();
      CompilerProject.AddParameter(method, "aFuture", "aFuture", new FutureType(project, project.FFuncGenDelegateTypeDef, parameter), ParameterMode.Positional);
      method.Signature.ResultType = method.Signature[0].Type;
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      var exit = new ReferenceTemp(body);
      body.Add(exit);
      var call = new CallNode();
      call.Method = slots.SecondarySlot;
      call.DeclaringType = project.MakeGenericType(genericHelper, new TypeReference[]{parameter});
      call.Arguments.Add(new ArgumentLoad(0), ((OverloadResolver)project).ResolveInstance(call.DeclaringType, (IList<TypeReference>)null, slots.SecondarySlot.GetParameter(0).Type), ParameterMode.Positional);
      call.ResultType = method.Signature.ResultType;
      exit.Value = call;
      slots.SecondarySlot = method;
    }

    /// <summary>
    /// Non-task ExecuteAsync bridge: it forwards both the future and aWantResult to
    /// FutureHelper&lt;T&gt;.ExecuteAsync, taken from TertiarySlot. Unlike the other two bridges,
    /// its argument types are this method's own parameter type and Boolean, with no ResolveInstance
    /// step.
    /// </summary>
    private void BuildExecuteAsyncBridge() {
      var method = CompilerProject.AddMethod(helper, "ExecuteAsync", "EXECUTEASYNC", MethodKind2.Method, true, AccessLevel.Public);
      var parameter = method.AddGenericParameter();
      parameter.SetName("T", "T");
      parameter.Complete();
      CompilerProject.AddParameter(method, "aFuture", "aFuture", new FutureType(project, project.FFuncGenDelegateTypeDef, parameter), ParameterMode.Positional);
      CompilerProject.AddParameter(method, "aWantResult", "aWantResult", project.FBooleanTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = method.Signature[0].Type;
      var body = new BlockNode2((ElementBase2)null);
      method.IsPrebuilt = true;
      method.Body = body;
      var exit = new ReferenceTemp(body);
      body.Add(exit);
      var call = new CallNode();
      call.Method = slots.TertiarySlot;
      call.DeclaringType = project.MakeGenericType(genericHelper, new TypeReference[]{parameter});
      call.Arguments.Add(new ArgumentLoad(0), method.GetParameter(0).Type, ParameterMode.Positional);
      call.Arguments.Add(new ArgumentLoad(1), project.FBooleanTypeDef, ParameterMode.Positional);
      call.ResultType = method.Signature.ResultType;
      exit.Value = call;
      slots.TertiarySlot = method;
    }

    /// <summary>
    /// Looks up Action`1, Task, Future and Future`1, first among the project's own types and then
    /// through the resolver, and returns false at the first one missing. It then picks members by
    /// shape rather than by exact signature. It returns false if no Future.Create, Task.Create or
    /// Task.Wait matches, and leaves the members it found in fields for the task-mode builders.
    /// </summary>
    private bool FindTaskLibrary() {
      actionType = project.FindTypeByName("SYSTEM.ACTION`1");
      if (actionType == null) {
        actionType = project.Resolver.FindType("SYSTEM.ACTION`1");
      }
      if (actionType == null) {
        return false;
      }
      taskType = project.FindTypeByName("SYSTEM.THREADING.TASKS.TASK");
      if (taskType == null) {
        taskType = project.Resolver.FindType("SYSTEM.THREADING.TASKS.TASK");
      }
      if (taskType == null) {
        return false;
      }
      futureFactoryType = project.FindTypeByName("SYSTEM.THREADING.TASKS.FUTURE");
      if (futureFactoryType == null) {
        futureFactoryType = project.Resolver.FindType("SYSTEM.THREADING.TASKS.FUTURE");
      }
      if (futureFactoryType == null) {
        return false;
      }
      genericFutureType = project.FindTypeByName("SYSTEM.THREADING.TASKS.FUTURE`1");
      if (genericFutureType == null) {
        genericFutureType = project.Resolver.FindType("SYSTEM.THREADING.TASKS.FUTURE`1");
      }
      if (genericFutureType == null) {
        return false;
      }
      var members = new MemberCollection();
      futureFactoryType.GetStaticMethods(MemberVisibility.Default, "CREATE", members);
      // The scan runs from the last overload backwards, so when several match, the one at the
      // highest index wins. The wanted Create has one Func-compatible parameter and one generic
      // parameter, and returns something compatible with Future`1.
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        var candidate = members.At(i);
        if (candidate.ParameterCount == 1 && candidate.GenericParameterCount == 1 && OverloadResolver.IsCompatible(candidate.GetParameter(0).Type.GenInstType, project.FFuncGenDelegateTypeDef, false) && candidate.ReturnParameter.Type != null && OverloadResolver.IsCompatible(candidate.ReturnParameter.Type.GenInstType, genericFutureType, false)) {
          futureCreateMethod = candidate;
          break;
        }
      }
      if (futureCreateMethod == null) {
        return false;
      }
      members.Clear();
      taskType.GetStaticMethods(MemberVisibility.Default, "CREATE", members);
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        var candidate = members.At(i);
        // The wanted Task.Create is non-generic, takes two parameters compatible with Action`1 and
        // object, and returns Task. BuildHelperTaskExecuteAsync passes it an Action<object> and
        // the caller's delegate.
        if (candidate.ParameterCount == 2 && candidate.GenericParameterCount == 0 && OverloadResolver.IsCompatible(candidate.GetParameter(0).Type.GenInstType, actionType, false) && OverloadResolver.IsCompatible(candidate.GetParameter(1).Type, project.FObjectTypeDef, false) && candidate.ReturnParameter.Type != null && OverloadResolver.IsCompatible(candidate.ReturnParameter.Type, taskType, false)) {
          taskCreateMethod = candidate;
          break;
        }
      }
      if (taskCreateMethod == null) {
        return false;
      }
      members.Clear();
      // Looks for a parameterless Value property on Future`1 whose type matches that type's T.
      // BuildTaskExecuteAsync binds the returned delegate to this getter.
      genericFutureType.GetProperties(MemberVisibility.Default, "VALUE", false, members);
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        if (OverloadResolver.IsCompatible(members.At(i).ReturnParameter.Type, genericFutureType.GetGenericParameter(0), false) && members.At(i).ParameterCount == 0) {
          futureValueGetter = members.At(i);
          break;
        }
      }
      members.Clear();
      // A parameterless Wait with no return type becomes the method of the Action returned in task
      // mode.
      taskType.GetMethods(MemberVisibility.Default, "WAIT", members);
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        if (members.At(i).ParameterCount == 0 && members.At(i).ReturnParameter.Type == null) {
          taskWaitMethod = members.At(i);
          break;
        }
      }
      if (taskWaitMethod == null) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Creates fMethod, fValue and, outside task mode, fAsyncResult on FutureHelper`1, and caches a
    /// reference to each. futureType is computed first because fMethod's type and the later bodies
    /// need it.
    /// </summary>
    private void BuildGenericFields() {
      ItemRecord field;
      this.futureType = project.MakeGenericType(project.FFuncGenDelegateTypeDef, new TypeReference[]{typeParameter});
      if (!useTasks) {
        field = genericHelper.AddField();
        field.Static = true;
        field.Final = true;
        field.SetName("fAsyncResult", "fASYNCRESULT");
        field.Visibility = CoreModel.MemberVisibility.Private;
        // fAsyncResult holds what BeginInvoke returns in AsyncStart; GetValue hands it back to
        // EndInvoke.
        field.Sig = project.Resolver.FindType("SYSTEM.IASYNCRESULT");
        asyncResultField = new ParamRefNode(field, new NullExpression());
      }
      field = genericHelper.AddField();
      field.Static = true;
      field.Final = true;
      field.SetName("fMethod", "FMETHOD");
      field.Visibility = CoreModel.MemberVisibility.Private;
      field.Sig = futureType;
      methodField = new ParamRefNode(field, new NullExpression());
      field = genericHelper.AddField();
      field.Static = true;
      field.Final = true;
      field.SetName("fValue", "FVALUE");
      field.Visibility = CoreModel.MemberVisibility.Private;
      // fValue caches the computed result, so later GetValue calls return it without invoking
      // fMethod again.
      field.Sig = typeParameter;
      valueField = new ParamRefNode(field, new NullExpression());
    }

    /// <summary>
    /// Builds the internal constructor, which stores aMethod in fMethod. Outside task mode it also
    /// takes an Int32 aAsync: 0 starts nothing, and any other value calls AsyncStart. Execute
    /// passes 0, and ExecuteAsync passes 1 or 2.
    /// </summary>
    private void BuildGenericConstructor() {
      genericConstructor = CompilerProject.AddMethod(genericHelper, ".ctor", "CTOR", MethodKind2.Constructor, false, AccessLevel.Assembly);
      genericConstructor.Session = session;
      CompilerProject.AddParameter(genericConstructor, "aMethod", "AMETHOD", futureType, ParameterMode.Positional);
      if (!useTasks) {
        CompilerProject.AddParameter(genericConstructor, "aAsync", "AASYNC", project.FInt32TypeDef, ParameterMode.Positional);
      }
      var body = new ScopeBlock2((ElementBase2)null);
      genericConstructor.Body = body;
      ExpressionVerifier.CheckObjectCreation(project, body, genericHelper, genericConstructor);
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = methodField;
      assign.Value = new ArgumentLoad(0);
      if (!useTasks) {
        var check = new ExprNodeC(body);
        body.Add(check);
        assign = new AssignNode(check);
        // The Int32 aAsync itself is the condition, so Execute's 0 skips the async start.
        check.Condition = new ArgumentLoad(1);
        check.Then = assign;
        var call = new CallNode();
        assign.Value = call;
        call.DeclaringType = genericHelper.SelfType;
        call.Instance = new NullExpression();
        call.Method = genericAsyncStart;
        call.Kind = CallKind.Direct;
        // The argument is aAsync != 2. So 1 gives SkipResult true, which queues ThreadPoolInvoke,
        // and 2 gives SkipResult false, which calls BeginInvoke and keeps the IAsyncResult for
        // GetValue.
        call.Arguments.Add(new BinaryNode(new ArgumentLoad(1), new ConstantExpression(project.FInt32TypeDef, 2), project.FBooleanTypeDef, BinaryOperator.NotEqual), project.FBooleanTypeDef, ParameterMode.Positional);
      }
    }

    /// <summary>
    /// Builds AsyncStart(SkipResult). When SkipResult is false, fAsyncResult receives
    /// fMethod.BeginInvoke with literal callback and state arguments. When it is true,
    /// ThreadPool.QueueUserWorkItem runs ThreadPoolInvoke through a WaitCallback and no
    /// IAsyncResult is kept. If ThreadPool or a suitable QueueUserWorkItem overload is not found,
    /// slots.IsPrepared is set and building stops there.
    /// </summary>
    private void BuildGenericAsyncStart() {
      genericAsyncStart = CompilerProject.AddMethod(genericHelper, "AsyncStart", "ASYNCSTART", MethodKind2.Method, false, AccessLevel.Private);
      CompilerProject.AddParameter(genericAsyncStart, "SkipResult", "SKIPRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      genericAsyncStart.Session = session;
      var body = new BlockNode2((ElementBase2)null);
      genericAsyncStart.Body = body;
      var check = new ExprNodeC(body);
      check.Condition = new ArgumentLoad(0);
      body.Add(check);
      var assign = new AssignNode(check);
      check.Else = assign;
      assign.Target = asyncResultField;
      var call = new CallNode();
      assign.Value = call;
      call.Kind = CallKind.Direct;
      // The BeginInvoke call takes the field's own IAsyncResult type as its result type, so the
      // assignment matches.
      call.ResultType = asyncResultField.Field.FieldType;
      call.Instance = methodField;
      call.DeclaringType = futureType;
      call.Arguments.Add(new LiteralNode(), (TypeReference)null, ParameterMode.Positional);
      call.Arguments.Add(new LiteralNode(), (TypeReference)null, ParameterMode.Positional);
      var methods = new MemberCollection();
      futureType.GetMethods(MemberVisibility.Default, "BEGININVOKE", methods);
      call.Method = methods.At(0);
      assign = new AssignNode(check);
      check.Then = assign;
      call = new CallNode();
      assign.Value = call;
      call.DeclaringType = project.Resolver.FindType("SYSTEM.THREADING.THREADPOOL");
      if (call.DeclaringType == null) {
        slots.IsPrepared = true;
        return;
      }
      var candidates = new MemberCollection();
      // The WaitCallback is built like any delegate creation here: a target object, in this case a
      // NullExpression, and a reference to ThreadPoolInvoke passed as IntPtr, using the delegate
      // type's first constructor.
      var callback = new CallNode();
      callback.DeclaringType = project.Resolver.FindType("SYSTEM.THREADING.WAITCALLBACK");
      callback.DeclaringType.GetConstructors(Helpers.BuildRelationFlags(false, false), candidates);
      callback.ResultType = callback.DeclaringType;
      callback.Method = candidates.At(0);
      callback.Kind = CallKind.Create;
      var reference = new MethodCallNode();
      reference.Method = genericThreadPoolInvoke;
      reference.Type = genericHelper.SelfType;
      callback.Arguments.Add(new NullExpression(), project.FObjectTypeDef, ParameterMode.Positional);
      callback.Arguments.Add(reference, project.IntPtrType, ParameterMode.Positional);
      candidates.Clear();
      call.DeclaringType.GetStaticMethods(Helpers.BuildRelationFlags(false, false), "QUEUEUSERWORKITEM", candidates);
      // Keeps only overloads with exactly one parameter whose type is that same WaitCallback type,
      // compared by reference. The first survivor is used.
      for (var i = candidates.Count - 1; i >= 0; i -= 1) {
        if (candidates.At(i).ParameterCount != 1) {
          candidates.RemoveAt(i);
        } else if (candidates.At(i).GetParameter(0).Type != callback.ResultType) {
          candidates.RemoveAt(i);
        }
      }
      if (candidates.Count == 0) {
        slots.IsPrepared = true;
        return;
      }
      call.Method = candidates.At(0);
      call.ResultType = project.FBooleanTypeDef;
      call.Kind = CallKind.Direct;
      call.Arguments.Add(callback, callback.DeclaringType, ParameterMode.Positional);
    }

    /// <summary>
    /// Builds the private GetValue that returned future delegates are bound to. Once fMethod has
    /// been cleared, it just returns fValue. Otherwise it computes fValue with EndInvoke on
    /// fAsyncResult when AsyncStart began a call, or by invoking fMethod directly. It then clears
    /// fMethod and returns fValue, so the wrapped delegate runs at most once through GetValue. The
    /// finished body is put under a monitor lock, so concurrent callers see the check, computation
    /// and clearing as one step.
    /// </summary>
    private void BuildGenericGetValue() {
      var method = CompilerProject.AddMethod(genericHelper, "GetValue", "GetValue", MethodKind2.Method, false, AccessLevel.Private);
      method.Session = session;
      genericGetValue = method;
      method.Signature.ResultType = typeParameter;
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var check = new ExprNodeC(body);
      body.Add(check);
      // An assigned fMethod means the value has not been computed yet. The Else branch exits with
      // the cached fValue.
      check.Condition = new UnaryNode(methodField, project.FBooleanTypeDef, UnaryOperator.Assigned);
      check.Else = new ReferenceTemp(check);
      ((ReferenceTemp)check.Else).Value = valueField;
      AssignNode assign;
      CallNode call;
      MemberCollection methods;
      if (!useTasks) {
        check = new ExprNodeC(body);
        body.Add(check);
        // A non-null fAsyncResult means AsyncStart used BeginInvoke, so the value is collected
        // with EndInvoke on that result rather than by invoking again.
        check.Condition = new UnaryNode(asyncResultField, project.FBooleanTypeDef, UnaryOperator.Assigned);
        assign = new AssignNode(check);
        check.Then = assign;
        assign.Target = valueField;
        call = new CallNode();
        assign.Value = call;
        methods = new MemberCollection();
        call.Kind = CallKind.Virtual;
        call.Arguments.Add(asyncResultField, asyncResultField.Field.FieldType, ParameterMode.Positional);
        call.Instance = methodField;
        call.DeclaringType = futureType;
        call.ResultType = typeParameter;
        futureType.GetMethods(MemberVisibility.Default, "ENDINVOKE", methods);
        call.Method = methods.At(0);
        methods.Clear();
      } else {
        methods = new MemberCollection();
      }
      // In task mode there is no second check, so the Invoke assignment goes straight into the
      // body. Otherwise it becomes the Else branch of the fAsyncResult test.
      assign = new AssignNode(check);
      if (useTasks) {
        body.Add(assign);
      } else {
        check.Else = assign;
      }
      assign.Target = valueField;
      call = new CallNode();
      assign.Value = call;
      call.Kind = CallKind.Virtual;
      call.Instance = methodField;
      call.DeclaringType = futureType;
      futureType.GetMethods(MemberVisibility.Default, "INVOKE", methods);
      call.Method = methods.At(0);
      call.ResultType = typeParameter;
      assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = methodField;
      assign.Value = new LiteralNode();
      assign = new AssignNode(body);
      body.Add(assign);
      // The DefaultValueNode target stands for the method's result, here set to the cached fValue.
      assign.Target = new DefaultValueNode();
      assign.Value = valueField;
      MemberBuilder.WrapInMonitorLock(project, scope, genericHelper, method);
    }

    /// <summary>
    /// Builds public IsDone(aFuture) for FutureHelper&lt;T&gt; and records it in PrimarySlot. It
    /// recovers the helper from the future delegate's Target and raises ArgumentException when that
    /// is not a FutureHelper&lt;T&gt;. In non-task mode the result is true if fMethod is empty,
    /// otherwise IsCompleted of fAsyncResult if there is one, otherwise true. For example, a helper
    /// made by Execute has no async result, so it reports true even before GetValue runs. One made
    /// by ExecuteAsync with aWantResult true reports IsCompleted.
    /// </summary>
    private void BuildGenericIsDone() {
      var method = CompilerProject.AddMethod(genericHelper, "IsDone", "ISDONE", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      method.Signature.ResultType = project.FBooleanTypeDef;
      slots.PrimarySlot = method;
      CompilerProject.AddParameter(method, "aFuture", "AFUTURE", futureType, ParameterMode.Positional);
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", genericHelper.SelfType));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      // ConstantHandle(0) addresses local slot 0, the lFuture declared above.
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      // Target returns the delegate's bound object. The as cast yields nothing when that object is
      // not a FutureHelper<T>, and the next check turns that into an exception.
      assign.Value = new UnaryNode(call, genericHelper.SelfType, UnaryOperator.As);
      call.Instance = new ArgumentLoad(0);
      call.DeclaringType = futureType;
      call.ResultType = project.FObjectTypeDef;
      var members = new MemberCollection();
      futureType.GetProperties(MemberVisibility.Default, "TARGET", false, members);
      call.Method = members.At(0);
      call.Kind = CallKind.Direct;
      var check = new ExprNodeC(body);
      body.Add(check);
      check.Condition = new UnaryNode(new ConstantHandle(0), project.FBooleanTypeDef, UnaryOperator.Assigned);
      check.Else = new ExprNodeD(check);
      call = new CallNode();
      ((ExprNodeD)check.Else).Exception = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = project.Resolver.FindType("SYSTEM.ARGUMENTEXCEPTION");
      members.Clear();
      call.DeclaringType.GetConstructors(MemberVisibility.Default, members);
      // Removing every constructor that takes arguments leaves the parameterless one to be chosen.
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        if (members.At(i).ParameterCount != 0) {
          members.RemoveAt(i);
        }
      }
      call.Method = members.At(0);
      assign = new AssignNode(body);
      body.Add(assign);
      // In task mode the result is simply whether lFuture's fMethod is still assigned.
      if (useTasks) {
        assign.Target = new DefaultValueNode();
        assign.Value = new UnaryNode(new ParamRefNode(methodField.Field, new ConstantHandle(0)), project.FBooleanTypeDef, UnaryOperator.Assigned);
      } else {
        call = new CallNode();
        // Here the field references use lFuture as their instance, unlike the cached references
        // built with a NullExpression.
        call.Instance = new ParamRefNode(asyncResultField.Field, new ConstantHandle(0));
        call.DeclaringType = futureType;
        call.ResultType = project.FBooleanTypeDef;
        call.Kind = CallKind.Virtual;
        members.Clear();
        asyncResultField.Field.FieldType.GetProperties(MemberVisibility.Default, "ISCOMPLETED", false, members);
        call.Method = members.At(0);
        assign.Target = new DefaultValueNode();
        // The outer conditional tests lFuture.fMethod against the literal, and the inner one tests
        // lFuture.fAsyncResult; both fall back to true.
        assign.Value = new ConditionalExpression(new BinaryNode(new ParamRefNode(methodField.Field, new ConstantHandle(0)), new LiteralNode(), project.FBooleanTypeDef, BinaryOperator.NotEqual), new ConditionalExpression(new BinaryNode(call.Instance, new LiteralNode(), project.FBooleanTypeDef, BinaryOperator.NotEqual), call, new ConstantExpression(project.FBooleanTypeDef, true), project.FBooleanTypeDef), new ConstantExpression(project.FBooleanTypeDef, true), project.FBooleanTypeDef);
      }
    }

    /// <summary>
    /// Builds public Execute(aMethod) and records it in SecondarySlot. It creates a
    /// FutureHelper&lt;T&gt; with aAsync 0, so nothing starts now. It returns a new future delegate
    /// whose target is that helper and whose method is GetValue. Calling that delegate computes the
    /// value on first use and returns the cache afterwards. IsDone finds the helper through the
    /// delegate's Target.
    /// </summary>
    private void BuildGenericExecute() {
      var method = CompilerProject.AddMethod(genericHelper, "Execute", "EXECUTE", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", futureType, ParameterMode.Positional);
      method.Signature.ResultType = futureType;
      slots.SecondarySlot = method;
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", genericHelper.SelfType));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      call.Kind = CallKind.Create;
      call.ResultType = genericHelper.SelfType;
      call.DeclaringType = genericHelper.SelfType;
      call.Method = genericConstructor;
      call.Arguments.Add(new ArgumentLoad(0), futureType, ParameterMode.Positional);
      // The 0 here means the constructor starts no async work.
      call.Arguments.Add(new ConstantExpression(project.FInt32TypeDef, 0), project.FInt32TypeDef, ParameterMode.Positional);
      assign.Value = call;
      call = new CallNode();
      assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new DefaultValueNode();
      assign.Value = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = futureType;
      call.ResultType = futureType;
      // Delegate creation takes the target object and then the method reference, as in the
      // WaitCallback creation in AsyncStart; the delegate type's first constructor is used.
      call.Arguments.Add(new ConstantHandle(0), project.FObjectTypeDef, ParameterMode.Positional);
      var reference = new MethodCallNode();
      reference.Type = genericHelper.SelfType;
      reference.Method = genericGetValue;
      call.Arguments.Add(reference, (TypeReference)null, ParameterMode.Positional);
      var constructors = new MemberCollection();
      futureType.GetConstructors(MemberVisibility.Default, constructors);
      call.Method = constructors.At(0);
    }

    /// <summary>
    /// Task-mode ExecuteAsync&lt;T&gt; on the non-generic helper, stored straight into TertiarySlot
    /// with no FutureHelper&lt;T&gt; involved. It calls Future.Create&lt;T&gt;(aMethod) and returns
    /// a new future delegate whose target is the resulting Future&lt;T&gt; and whose method is its
    /// Value getter. Invoking the returned delegate therefore reads Future&lt;T&gt;.Value.
    /// </summary>
    private void BuildTaskExecuteAsync() {
      var method = CompilerProject.AddMethod(helper, "ExecuteAsync", "EXECUTEASYNC", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      var parameter = method.AddGenericParameter();
      parameter.SetName("T", "T");
      TypeReference future = new FutureType(project, project.FFuncGenDelegateTypeDef, method.GetGenericParameter(0));
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", future, ParameterMode.Positional);
      CompilerProject.AddParameter(method, "aWantResult", "AWANTRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = future;
      slots.TertiarySlot = method;
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var exit = new ReferenceTemp(body);
      body.Add(exit);
      var constructors = new MemberCollection();
      future.GetConstructors(MemberVisibility.Default, constructors);
      var getter = new MethodCallNode();
      getter.Method = futureValueGetter;
      getter.Type = project.MakeGenericType(genericFutureType, new TypeReference[]{parameter});
      var create = new CallNode();
      create.Method = futureCreateMethod;
      // Create is generic, so T is given as an explicit generic argument. Its result is typed
      // Future<T>, the same type the getter reference is bound to.
      create.Arguments.GenericArguments = new List<TypeReference>();
      create.Arguments.GenericArguments.Add(parameter);
      create.Kind = CallKind.Direct;
      create.Arguments.Add(new ArgumentLoad(0), future, ParameterMode.Positional);
      create.ResultType = getter.Type;
      var call = new CallNode();
      call.DeclaringType = future;
      call.ResultType = future;
      call.Kind = CallKind.Create;
      // As in Execute, the future delegate's first constructor is used.
      call.Method = constructors.At(0);
      call.Arguments.Add(create, project.FObjectTypeDef, ParameterMode.Positional);
      call.Arguments.Add(getter, project.IntPtrType, ParameterMode.Positional);
      exit.Value = call;
    }

    /// <summary>
    /// Task-mode ExecuteAsync for Action delegates, recorded in SenarySlot. It wraps the Invoke
    /// method from BuildHelperInvoke in an Action&lt;object&gt; and starts it with Task.Create,
    /// passing aMethod as the state object. It returns a new Action whose target is that task and
    /// whose method is Wait, so invoking the returned Action waits for the task.
    /// </summary>
    private void BuildHelperTaskExecuteAsync() {
      var method = CompilerProject.AddMethod(helper, "ExecuteAsync", "EXECUTEASYNC", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", project.FActionDelegateTypeDef, ParameterMode.Positional);
      CompilerProject.AddParameter(method, "aWantResult", "AWANTRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = project.FActionDelegateTypeDef;
      slots.SenarySlot = method;
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var exit = new ReferenceTemp(body);
      body.Add(exit);
      var constructors = new MemberCollection();
      actionType.GetConstructors(MemberVisibility.Default, constructors);
      var reference = new MethodCallNode();
      reference.Method = helperThreadPoolInvoke;
      var action = new CallNode();
      action.Method = constructors.At(0);
      action.Kind = CallKind.Create;
      // Action`1 is closed over object to match Invoke's single object parameter. The target
      // argument is a literal because Invoke uses only its argument.
      action.DeclaringType = project.MakeGenericType(actionType, new TypeReference[]{project.FObjectTypeDef});
      action.ResultType = action.DeclaringType;
      action.Arguments.Add(new LiteralNode(), project.FObjectTypeDef, ParameterMode.Positional);
      action.Arguments.Add(reference, project.IntPtrType, ParameterMode.Positional);
      var start = new CallNode();
      start.Method = taskCreateMethod;
      start.Kind = CallKind.Direct;
      start.ResultType = taskType;
      // The arguments are the Action<object> followed by aMethod as its state object, matching the
      // Task.Create overload chosen in FindTaskLibrary.
      start.Arguments.Add(action, action.DeclaringType, ParameterMode.Positional);
      start.Arguments.Add(new ArgumentLoad(0), project.FObjectTypeDef, ParameterMode.Positional);
      constructors.Clear();
      project.FActionDelegateTypeDef.GetConstructors(MemberVisibility.Default, constructors);
      reference = new MethodCallNode();
      reference.Method = taskWaitMethod;
      var call = new CallNode();
      call.DeclaringType = project.FActionDelegateTypeDef;
      call.ResultType = project.FActionDelegateTypeDef;
      call.Kind = CallKind.Create;
      call.Method = constructors.At(0);
      // The returned Action is bound to the task object that Task.Create produced, with Wait as
      // its method.
      call.Arguments.Add(start, project.FObjectTypeDef, ParameterMode.Positional);
      call.Arguments.Add(reference, project.IntPtrType, ParameterMode.Positional);
      exit.Value = call;
    }

    /// <summary>
    /// Non-task ExecuteAsync for FutureHelper&lt;T&gt;, recorded in TertiarySlot until the bridge
    /// replaces it. Like Execute, it returns a delegate bound to the new helper's GetValue.
    /// </summary>
    private void BuildGenericExecuteAsync() {
      var method = CompilerProject.AddMethod(genericHelper, "ExecuteAsync", "EXECUTEASYNC", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", futureType, ParameterMode.Positional);
      CompilerProject.AddParameter(method, "aWantResult", "AWANTRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = futureType;
      slots.TertiarySlot = method;
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", genericHelper.SelfType));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      call.Kind = CallKind.Create;
      call.Method = genericConstructor;
      call.ResultType = genericHelper.SelfType;
      call.DeclaringType = genericHelper.SelfType;
      call.Arguments.Add(new ArgumentLoad(0), futureType, ParameterMode.Positional);
      // aWantResult true gives 2 and false gives 1. Both are nonzero, so this constructor call
      // always starts work through AsyncStart.
      call.Arguments.Add(new ConditionalExpression(new ArgumentLoad(1), new ConstantExpression(project.FInt32TypeDef, 2), new ConstantExpression(project.FInt32TypeDef, 1), project.FInt32TypeDef), project.FInt32TypeDef, ParameterMode.Positional);
      assign.Value = call;
      call = new CallNode();
      assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new DefaultValueNode();
      assign.Value = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = futureType;
      call.ResultType = futureType;
      call.Arguments.Add(new ConstantHandle(0), project.FObjectTypeDef, ParameterMode.Positional);
      var reference = new MethodCallNode();
      reference.Type = genericHelper.SelfType;
      reference.Method = genericGetValue;
      call.Arguments.Add(reference, (TypeReference)null, ParameterMode.Positional);
      var constructors = new MemberCollection();
      futureType.GetConstructors(MemberVisibility.Default, constructors);
      call.Method = constructors.At(0);
    }

    /// <summary>
    /// Non-generic helper fields: fMethod holds the Action and, outside task mode, fAsyncResult
    /// holds the BeginInvoke result. There is no fValue because an Action returns nothing.
    /// </summary>
    private void BuildHelperFields() {
      ItemRecord field;
      if (!useTasks) {
        field = helper.AddField();
        field.Static = true;
        field.Final = true;
        field.SetName("fAsyncResult", "fASYNCRESULT");
        field.Visibility = CoreModel.MemberVisibility.Private;
        field.Sig = project.Resolver.FindType("SYSTEM.IASYNCRESULT");
        helperAsyncResultField = new ParamRefNode(field, new NullExpression());
      }
      field = helper.AddField();
      field.Static = true;
      field.Final = true;
      field.SetName("fMethod", "FMETHOD");
      field.Visibility = CoreModel.MemberVisibility.Private;
      field.Sig = project.FActionDelegateTypeDef;
      helperMethodField = new ParamRefNode(field, new NullExpression());
    }

    /// <summary>
    /// Same shape as the generic constructor, but private and typed on the Action delegate. The
    /// aAsync values mean the same: 0 starts nothing, 1 queues ThreadPoolInvoke and 2 calls
    /// BeginInvoke.
    /// </summary>
    private void BuildHelperConstructor() {
      helperConstructor = CompilerProject.AddMethod(helper, ".ctor", "CTOR", MethodKind2.Constructor, false, AccessLevel.Private);
      helperConstructor.Session = session;
      CompilerProject.AddParameter(helperConstructor, "aMethod", "AMETHOD", project.FActionDelegateTypeDef, ParameterMode.Positional);
      if (!useTasks) {
        CompilerProject.AddParameter(helperConstructor, "aAsync", "AASYNC", project.FInt32TypeDef, ParameterMode.Positional);
      }
      var body = new ScopeBlock2((ElementBase2)null);
      helperConstructor.Body = body;
      ExpressionVerifier.CheckObjectCreation(project, body, helper, helperConstructor);
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = helperMethodField;
      assign.Value = new ArgumentLoad(0);
      if (!useTasks) {
        var check = new ExprNodeC(body);
        body.Add(check);
        check.Condition = new ArgumentLoad(1);
        assign = new AssignNode(check);
        check.Then = assign;
        var call = new CallNode();
        assign.Value = call;
        call.DeclaringType = helper.SelfType;
        call.Instance = new NullExpression();
        call.Method = helperAsyncStart;
        call.Kind = CallKind.Direct;
        call.Arguments.Add(new BinaryNode(new ArgumentLoad(1), new ConstantExpression(project.FInt32TypeDef, 2), project.FBooleanTypeDef, BinaryOperator.NotEqual), project.FBooleanTypeDef, ParameterMode.Positional);
      }
    }

    /// <summary>
    /// The generic AsyncStart repeated for the Action delegate. It calls BeginInvoke when
    /// SkipResult is false and queues ThreadPoolInvoke when it is true. It returns early with
    /// slots.IsPrepared set, in the same way, when ThreadPool or a one-parameter WaitCallback
    /// overload is missing.
    /// </summary>
    private void BuildHelperAsyncStart() {
      helperAsyncStart = CompilerProject.AddMethod(helper, "AsyncStart", "ASYNCSTART", MethodKind2.Method, false, AccessLevel.Private);
      CompilerProject.AddParameter(helperAsyncStart, "SkipResult", "SKIPRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      helperAsyncStart.Session = session;
      var body = new BlockNode2((ElementBase2)null);
      helperAsyncStart.Body = body;
      var check = new ExprNodeC(body);
      check.Condition = new ArgumentLoad(0);
      body.Add(check);
      var assign = new AssignNode(check);
      check.Else = assign;
      assign.Target = helperAsyncResultField;
      var call = new CallNode();
      assign.Value = call;
      call.Kind = CallKind.Direct;
      call.ResultType = helperAsyncResultField.Field.FieldType;
      call.Instance = helperMethodField;
      call.DeclaringType = project.FActionDelegateTypeDef;
      call.Arguments.Add(new LiteralNode(), (TypeReference)null, ParameterMode.Positional);
      call.Arguments.Add(new LiteralNode(), (TypeReference)null, ParameterMode.Positional);
      var methods = new MemberCollection();
      project.FActionDelegateTypeDef.GetMethods(MemberVisibility.Default, "BEGININVOKE", methods);
      call.Method = methods.At(0);
      assign = new AssignNode(check);
      check.Then = assign;
      call = new CallNode();
      assign.Value = call;
      call.DeclaringType = project.Resolver.FindType("SYSTEM.THREADING.THREADPOOL");
      if (call.DeclaringType == null) {
        slots.IsPrepared = true;
        return;
      }
      var candidates = new MemberCollection();
      var callback = new CallNode();
      callback.DeclaringType = project.Resolver.FindType("SYSTEM.THREADING.WAITCALLBACK");
      callback.DeclaringType.GetConstructors(Helpers.BuildRelationFlags(false, false), candidates);
      callback.ResultType = callback.DeclaringType;
      callback.Method = candidates.At(0);
      callback.Kind = CallKind.Create;
      var reference = new MethodCallNode();
      reference.Method = helperThreadPoolInvoke;
      reference.Type = helper.SelfType;
      callback.Arguments.Add(new NullExpression(), project.FObjectTypeDef, ParameterMode.Positional);
      callback.Arguments.Add(reference, project.IntPtrType, ParameterMode.Positional);
      candidates.Clear();
      call.DeclaringType.GetStaticMethods(Helpers.BuildRelationFlags(false, false), "QUEUEUSERWORKITEM", candidates);
      for (var i = candidates.Count - 1; i >= 0; i -= 1) {
        if (candidates.At(i).ParameterCount != 1) {
          candidates.RemoveAt(i);
        } else if (candidates.At(i).GetParameter(0).Type != callback.ResultType) {
          candidates.RemoveAt(i);
        }
      }
      if (candidates.Count == 0) {
        slots.IsPrepared = true;
        return;
      }
      call.Method = candidates.At(0);
      call.ResultType = project.FBooleanTypeDef;
      call.Kind = CallKind.Direct;
      call.Arguments.Add(callback, callback.DeclaringType, ParameterMode.Positional);
    }

    /// <summary>
    /// GetValue for Action futures. It exits at once if fMethod is already cleared. Otherwise it
    /// ends the BeginInvoke call or invokes fMethod, then clears fMethod. Like the generic version
    /// it is wrapped in a monitor lock, so the Action runs through here at most once.
    /// </summary>
    private void BuildHelperGetValue() {
      var method = CompilerProject.AddMethod(helper, "GetValue", "GetValue", MethodKind2.Method, false, AccessLevel.Private);
      method.Session = session;
      helperGetValue = method;
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var check = new ExprNodeC(body);
      body.Add(check);
      check.Condition = new UnaryNode(helperMethodField, project.FBooleanTypeDef, UnaryOperator.Assigned);
      check.Else = new ReferenceTemp(check);
      AssignNode assign;
      MemberCollection methods;
      CallNode call;
      if (!useTasks) {
        check = new ExprNodeC(body);
        body.Add(check);
        check.Condition = new UnaryNode(helperAsyncResultField, project.FBooleanTypeDef, UnaryOperator.Assigned);
        assign = new AssignNode(check);
        check.Then = assign;
        call = new CallNode();
        assign.Value = call;
        methods = new MemberCollection();
        call.Kind = CallKind.Virtual;
        call.Arguments.Add(helperAsyncResultField, helperAsyncResultField.Field.FieldType, ParameterMode.Positional);
        call.Instance = helperMethodField;
        call.DeclaringType = project.FActionDelegateTypeDef;
        // The null result type marks the call as producing no value, matching the Action delegate.
        call.ResultType = null;
        project.FActionDelegateTypeDef.GetMethods(MemberVisibility.Default, "ENDINVOKE", methods);
        call.Method = methods.At(0);
        methods.Clear();
      } else {
        methods = new MemberCollection();
      }
      assign = new AssignNode(check);
      if (useTasks) {
        body.Add(assign);
      } else {
        check.Else = assign;
      }
      call = new CallNode();
      assign.Value = call;
      call.Kind = CallKind.Virtual;
      call.Instance = helperMethodField;
      call.DeclaringType = project.FActionDelegateTypeDef;
      project.FActionDelegateTypeDef.GetMethods(MemberVisibility.Default, "INVOKE", methods);
      call.Method = methods.At(0);
      call.ResultType = null;
      assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = helperMethodField;
      assign.Value = new LiteralNode();
      MemberBuilder.WrapInMonitorLock(project, scope, helper, method);
    }

    /// <summary>
    /// Action version of the generic IsDone, recorded in QuaternarySlot. It finds the helper
    /// through the Action's Target, raises ArgumentException when that is not a FutureHelper, and
    /// builds the same result from fMethod and fAsyncResult.
    /// </summary>
    private void BuildHelperIsDone() {
      var method = CompilerProject.AddMethod(helper, "IsDone", "ISDONE", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      method.Signature.ResultType = project.FBooleanTypeDef;
      slots.QuaternarySlot = method;
      CompilerProject.AddParameter(method, "aFuture", "AFUTURE", project.FActionDelegateTypeDef, ParameterMode.Positional);
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", helper.SelfType));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      assign.Value = new UnaryNode(call, helper.SelfType, UnaryOperator.As);
      call.Instance = new ArgumentLoad(0);
      call.DeclaringType = project.FActionDelegateTypeDef;
      call.ResultType = project.FObjectTypeDef;
      var members = new MemberCollection();
      project.FActionDelegateTypeDef.GetProperties(MemberVisibility.Default, "TARGET", false, members);
      call.Method = members.At(0);
      call.Kind = CallKind.Direct;
      var check = new ExprNodeC(body);
      body.Add(check);
      check.Condition = new UnaryNode(new ConstantHandle(0), project.FBooleanTypeDef, UnaryOperator.Assigned);
      check.Else = new ExprNodeD(check);
      call = new CallNode();
      ((ExprNodeD)check.Else).Exception = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = project.Resolver.FindType("SYSTEM.ARGUMENTEXCEPTION");
      members.Clear();
      call.DeclaringType.GetConstructors(MemberVisibility.Default, members);
      for (var i = members.Count - 1; i >= 0; i -= 1) {
        if (members.At(i).ParameterCount != 0) {
          members.RemoveAt(i);
        }
      }
      call.Method = members.At(0);
      assign = new AssignNode(body);
      body.Add(assign);
      if (useTasks) {
        assign.Target = new DefaultValueNode();
        assign.Value = new UnaryNode(new ParamRefNode(helperMethodField.Field, new ConstantHandle(0)), project.FBooleanTypeDef, UnaryOperator.Assigned);
      } else {
        call = new CallNode();
        call.Instance = new ParamRefNode(helperAsyncResultField.Field, new ConstantHandle(0));
        call.DeclaringType = futureType;
        call.ResultType = project.FBooleanTypeDef;
        call.Kind = CallKind.Virtual;
        members.Clear();
        helperAsyncResultField.Field.FieldType.GetProperties(MemberVisibility.Default, "ISCOMPLETED", false, members);
        call.Method = members.At(0);
        assign.Target = new DefaultValueNode();
        assign.Value = new ConditionalExpression(new BinaryNode(new ParamRefNode(helperMethodField.Field, new ConstantHandle(0)), new LiteralNode(), project.FBooleanTypeDef, BinaryOperator.NotEqual), new ConditionalExpression(new BinaryNode(call.Instance, new LiteralNode(), project.FBooleanTypeDef, BinaryOperator.NotEqual), call, new ConstantExpression(project.FBooleanTypeDef, true), project.FBooleanTypeDef), new ConstantExpression(project.FBooleanTypeDef, true), project.FBooleanTypeDef);
      }
    }

    /// <summary>
    /// Builds Execute for Action delegates and records it in QuinarySlot. It creates a FutureHelper
    /// with aAsync 0 and returns a new Action bound to the helper's GetValue, so the wrapped Action
    /// runs when the returned one is first invoked.
    /// </summary>
    private void BuildHelperExecute() {
      var method = CompilerProject.AddMethod(helper, "Execute", "EXECUTE", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", project.FActionDelegateTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = project.FActionDelegateTypeDef;
      slots.QuinarySlot = method;
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", helper.SelfType));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      call.Kind = CallKind.Create;
      call.ResultType = helper;
      call.DeclaringType = helper;
      call.Method = helperConstructor;
      call.Arguments.Add(new ArgumentLoad(0), project.FActionDelegateTypeDef, ParameterMode.Positional);
      call.Arguments.Add(new ConstantExpression(project.FInt32TypeDef, 0), project.FInt32TypeDef, ParameterMode.Positional);
      assign.Value = call;
      call = new CallNode();
      assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new DefaultValueNode();
      assign.Value = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = project.FActionDelegateTypeDef;
      call.ResultType = project.FActionDelegateTypeDef;
      call.Arguments.Add(new ConstantHandle(0), project.FObjectTypeDef, ParameterMode.Positional);
      var reference = new MethodCallNode();
      reference.Type = helper.SelfType;
      reference.Method = helperGetValue;
      call.Arguments.Add(reference, (TypeReference)null, ParameterMode.Positional);
      var constructors = new MemberCollection();
      project.FActionDelegateTypeDef.GetConstructors(MemberVisibility.Default, constructors);
      call.Method = constructors.At(0);
    }

    /// <summary>
    /// Non-task ExecuteAsync for Action delegates, recorded in SenarySlot. The helper is created
    /// with aAsync 2 when aWantResult is true and 1 otherwise. The body assigns a result Action
    /// bound to GetValue only when aWantResult is true; when it is false, no result is assigned
    /// here.
    /// </summary>
    private void BuildHelperExecuteAsync() {
      var method = CompilerProject.AddMethod(helper, "ExecuteAsync", "EXECUTEASYNC", MethodKind2.Method, true, AccessLevel.Public);
      method.Session = session;
      CompilerProject.AddParameter(method, "aMethod", "AMETHOD", project.FActionDelegateTypeDef, ParameterMode.Positional);
      CompilerProject.AddParameter(method, "aWantResult", "AWANTRESULT", project.FBooleanTypeDef, ParameterMode.Positional);
      method.Signature.ResultType = project.FActionDelegateTypeDef;
      slots.SenarySlot = method;
      method.Locals.Add(new AttributeSpec("lFuture", "LFUTURE", helper));
      var body = new BlockNode2((ElementBase2)null);
      method.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      assign.Target = new ConstantHandle(0);
      var call = new CallNode();
      call.Kind = CallKind.Create;
      call.Method = helperConstructor;
      call.ResultType = helper;
      call.DeclaringType = helper;
      call.Arguments.Add(new ArgumentLoad(0), project.FActionDelegateTypeDef, ParameterMode.Positional);
      call.Arguments.Add(new ConditionalExpression(new ArgumentLoad(1), new ConstantExpression(project.FInt32TypeDef, 2), new ConstantExpression(project.FInt32TypeDef, 1), project.FInt32TypeDef), project.FInt32TypeDef, ParameterMode.Positional);
      assign.Value = call;
      var check = new ExprNodeC(body);
      body.Add(check);
      check.Condition = new ArgumentLoad(1);
      call = new CallNode();
      assign = new AssignNode(body);
      check.Then = assign;
      assign.Target = new DefaultValueNode();
      assign.Value = call;
      call.Kind = CallKind.Create;
      call.DeclaringType = project.FActionDelegateTypeDef;
      call.ResultType = project.FActionDelegateTypeDef;
      call.Arguments.Add(new ConstantHandle(0), project.FObjectTypeDef, ParameterMode.Positional);
      var reference = new MethodCallNode();
      reference.Type = helper.SelfType;
      reference.Method = helperGetValue;
      call.Arguments.Add(reference, (TypeReference)null, ParameterMode.Positional);
      var constructors = new MemberCollection();
      project.FActionDelegateTypeDef.GetConstructors(MemberVisibility.Default, constructors);
      call.Method = constructors.At(0);
    }

    /// <summary>
    /// Rewrites a parallel loop over a sequence into one call of the parallel adapter's
    /// ImplementationSignature. The call takes the sequence and a delegate whose parameters are the
    /// element, an Int32 index and the adapter's state container. On any error it reports a
    /// diagnostic and returns the loop node unchanged. Otherwise it returns a statement node under
    /// the loop's parent that holds the call, with the loop body turned into the delegate body by
    /// ContinuationVisitor.
    /// </summary>
    internal static ElementBase2 RewriteEnumerable(ScopeContext context, CompilerProject project, Session session, NegatedConditional loop) {
      var state = project.GetParallelAdapter();
      if (state == null || !state.IsResolved) {
        project.ReportError(loop, OpCode.ParallelSupportMissing, "");
        return loop;
      }
      if (loop.Body == null) {
        project.AddDiagnostic(loop.Right, ErrorCode.VariableExpected, "");
        project.HasFatalError = true;
        return loop;
      }
      // When loop.Alternative is present, loop.Tail must exist and be Int32, because it names the
      // index parameter.
      if (loop.Alternative != null) {
        if (loop.Tail == null) {
          project.AddDiagnostic(loop.Right, ErrorCode.VariableExpected, "");
          project.HasFatalError = true;
          return loop;
        }
        if (loop.Tail.Type != project.FInt32TypeDef) {
          project.AddDiagnostic(loop.Tail.Position, ErrorCode.TypeMismatch, Helpers.GetDisplayTypeName(loop.Tail.Type) + "|Integer");
          project.HasFatalError = true;
          return loop;
        }
      }
      // The element type is the T for which the guard's type resolves to an instance of the
      // project's sequence type. For example, a guard whose type is a sequence of String gives
      // String.
      var elementType = project.GetArgumentType(context.Frame, loop.Guard);
      var sequence = ((OverloadResolver)project).ResolveInstance(elementType, (IList<TypeReference>)null, project.FindGenericInstance(project.SequenceType, elementType)) as GenericInstance;
      if (sequence != null) {
        elementType = sequence.GetGenInstParam(0);
      } else {
        project.AddDiagnostic(loop.Guard, ErrorCode.TypeMismatch, Helpers.GetDisplayTypeName(elementType) + "|System.IEnumerable<T>");
        project.HasFatalError = true;
        return loop;
      }
      // If the loop variable's type accepts the element type, the first parameter keeps the
      // variable's name. Otherwise it is named @value and the variable is declared inside the body
      // instead, so both names can coexist. The index uses loop.Tail's name or @index, and @state
      // carries the adapter's container.
      var method = new TypeSymbol(false, false, false);
      if (OverloadResolver.IsCompatible(loop.Body.Type, elementType, false)) {
        method.MemberList.Declare(loop.Body.Name, loop.Body.UpperName, elementType, ParameterMode.Positional);
      } else {
        method.MemberList.Declare("@value", "@VALUE", elementType, ParameterMode.Positional);
      }
      if (loop.Tail != null) {
        method.MemberList.Declare(loop.Tail.Name, loop.Tail.UpperName, project.FInt32TypeDef, ParameterMode.Positional);
      } else {
        method.MemberList.Declare("@index", "@INDEX", project.FInt32TypeDef, ParameterMode.Positional);
      }
      method.MemberList.Declare("@state", "@STATE", state.ContainerType, ParameterMode.Positional);
      // The body is processed in a derived context marked as an anonymous method, with the new
      // method symbol as its rule set.
      var innerContext = context.Derive();
      innerContext.Kind = ContextKind.AnonymousMethod;
      innerContext.RuleSet = method;
      Expression value = new ArgumentLoad(0);
      ArgumentLoad original = null;
      value.Position.CopyFrom(loop.Position);
      // When the variable's type is not compatible with the element type, each element is
      // converted with as at the top of the body. References to the raw argument are then tracked
      // separately through original.
      if (!OverloadResolver.IsCompatible(loop.Body.Type, elementType, false)) {
        BlockNode2 block;
        // A statement that is not a block is wrapped in a new block, so a variable and leading
        // statements can be inserted.
        if (loop.Statement.Kind != NodeKind2.Block) {
          block = new BlockNode2(loop.Statement.Parent);
          loop.Statement.Parent = block;
          block.Add(loop.Statement);
          block.Position.CopyFrom(loop.Statement);
          loop.Statement = block;
        } else {
          block = loop.Statement as BlockNode2;
        }
        // The block variable reuses the loop variable's name and type, and its declaration points
        // at the loop variable's wrapper.
        var variable = block.Variables.Add();
        variable.Name = loop.Body.Name;
        variable.DeclaredType = loop.Body.Type;
        variable.Declaration = new ExpressionWrapper(loop.Body);
        var assign = new AssignNode(block);
        block.InsertChild(assign, 0);
        assign.Target = new ExpressionWrapper(loop.Body);
        assign.Value = new UnaryNode(value, loop.Body.Type, UnaryOperator.As);
        // In a negated loop, elements that do not fit the variable's type are skipped with
        // continue. If either side is a value type, the test is an is-not check inserted before
        // the conversion. For reference types, an assigned check on the converted variable is
        // inserted after the conversion at index 1, so an as that produced nothing skips the
        // element.
        if (loop.IsNegated) {
          if (loop.Body.Type.IsValueType || elementType.IsValueType) {
            var typeCheck = new ExprNodeC(block);
            block.InsertChild(typeCheck, 0);
            typeCheck.Condition = new BinaryNode(value, new LocalVariableExpression((SourcePosition)null, loop.Body.Type), project.FBooleanTypeDef, BinaryOperator.IsNot);
            typeCheck.Then = new ContinueStatement(typeCheck);
          } else {
            var nilCheck = new ExprNodeC(block);
            block.InsertChild(nilCheck, 1);
            nilCheck.Condition = new UnaryNode(assign.Target, project.FBooleanTypeDef, UnaryOperator.Assigned);
            nilCheck.Else = new ContinueStatement(nilCheck);
          }
        }
        // From here on, value stands for the loop variable rather than argument 0, and original
        // remembers argument 0.
        original = (ArgumentLoad)value;
        value = assign.Target;
      }
      var index = new ArgumentLoad(1);
      index.Position.CopyFrom(loop.Position);
      // These placeholders reach the visitor empty and get their values only after the callback
      // resolves. On failure the loop is returned as it was.
      var valueArgument = new ByRefArgument();
      var indexArgument = new ByRefArgument();
      var originalArgument = original != null ? new ByRefArgument() : null;
      // The visitor pairs the loop variable item with valueArgument, the index item with
      // indexArgument and the original argument load with originalArgument. Its result becomes the
      // delegate body.
      var visitor = new ContinuationVisitor(method, project, innerContext, loop.Body, valueArgument, loop.Tail, indexArgument, loop.Statement, state, original, originalArgument);
      method.Origin = visitor.Visit(loop.Statement);
      // The delegate type is the adapter's ParameterType closed over the element, Int32 and the
      // container, matching the three declared parameters.
      var delegateType = project.MakeGenericType(state.ParameterType, new TypeReference[]{sequence.GetGenInstParam(0), project.FInt32TypeDef, state.ContainerType});
      // Resolving the anonymous method against the delegate type gives the callback expression. A
      // null result returns the loop with the fatal flag set.
      var callback = ExpressionResolver.ResolveCall(project, context, delegateType, method, null, null);
      if (callback == null) {
        project.HasFatalError = true;
        return loop;
      }
      valueArgument.Value = value;
      indexArgument.Value = index;
      if (originalArgument != null) {
        originalArgument.Value = original;
      }
      // The adapter method is generic in the element type. It takes the guard, typed as a sequence
      // of that element, followed by the callback.
      var call = new CallNode();
      call.Position.CopyFrom(loop.Position);
      call.Arguments.GenericArguments = new List<TypeReference>();
      call.Arguments.GenericArguments.Add(sequence.GetGenInstParam(0));
      call.Arguments.Add(loop.Guard, project.MakeGenericType(project.SequenceType, new TypeReference[]{sequence.GetGenInstParam(0)}), ParameterMode.Positional);
      call.Arguments.Add(callback, delegateType, ParameterMode.Positional);
      call.Kind = CallKind.Direct;
      call.Method = state.ImplementationSignature;
      // An assignment node with only a value carries the call as a statement in place of the loop.
      var result = new AssignNode(loop.Parent);
      result.Position.CopyFrom(loop.Position);
      result.Value = call;
      return result;
    }

    /// <summary>
    /// Rewrites a parallel counting loop into a call of the adapter's MethodSignature. The call
    /// passes loop.Condition, an upper bound of loop.Left plus one, a step and a delegate over an
    /// Int32 index and the state container. The adapter, the loop variable and the loop form are
    /// checked first; the two bound expressions are checked only after the callback has resolved.
    /// Every failure sets HasFatalError and returns the loop unchanged.
    /// </summary>
    internal static ElementBase2 RewriteIndexedLoop(ScopeContext context, CompilerProject project, Session session, ConditionalNode loop) {
      var state = project.GetParallelAdapter();
      if (state == null || !state.IsResolved) {
        project.ReportError(loop, OpCode.ParallelSupportMissing, "");
        project.HasFatalError = true;
        return loop;
      }
      if (loop.Body == null) {
        project.AddDiagnostic(loop, ErrorCode.VariableExpected, "");
        project.HasFatalError = true;
        return loop;
      }
      if (loop.IsSimple) {
        project.ReportError(loop, OpCode.UnsupportedParallelLoop, "");
        project.HasFatalError = true;
        return loop;
      }
      // The loop variable becomes the delegate's Int32 index parameter, so any other type is a
      // mismatch.
      if (loop.Body.Type != project.FInt32TypeDef) {
        project.AddDiagnostic(loop.Body.Position, ErrorCode.TypeMismatch, Helpers.GetDisplayTypeName(loop.Body.Type) + "|Integer");
        project.HasFatalError = true;
        return loop;
      }
      var method = new TypeSymbol(false, false, false);
      // The delegate has only two parameters here: the loop variable as the index, and @state.
      method.MemberList.Declare(loop.Body.Name, loop.Body.UpperName, loop.Body.Type, ParameterMode.Positional);
      method.MemberList.Declare("@state", "@STATE", state.ContainerType, ParameterMode.Positional);
      var innerContext = context.Derive();
      innerContext.Kind = ContextKind.AnonymousMethod;
      innerContext.RuleSet = method;
      var index = new ArgumentLoad(0);
      index.Position.CopyFrom(loop.Position);
      var indexArgument = new ByRefArgument();
      // Only the loop variable is replaced; there is no index item or original argument. Because
      // indexReplacement is null, break reads the state from argument 1.
      var visitor = new ContinuationVisitor(method, project, innerContext, loop.Body, indexArgument, null, null, loop.Statement, state, null, null);
      method.Origin = visitor.Visit(loop.Statement);
      // This delegate type is the adapter's ElementType closed over Int32 and the container.
      var delegateType = project.MakeGenericType(state.ElementType, new TypeReference[]{project.FInt32TypeDef, state.ContainerType});
      var callback = ExpressionResolver.ResolveCall(project, context, delegateType, method, null, null);
      if (callback == null) {
        project.HasFatalError = true;
        return loop;
      }
      indexArgument.Value = index;
      var call = new CallNode();
      call.Position.CopyFrom(loop.Position);
      // loop.Condition must have an ordinal type; it is passed as the first Int32 argument.
      var boundType = project.GetArgumentType(context.Frame, loop.Condition);
      if (boundType == null || !Helpers.IsOrdinal(boundType.OrdinalKind)) {
        project.AddDiagnostic(loop.Condition, ErrorCode.TypeMismatch, Helpers.GetDisplayTypeName(boundType) + "|Integer");
        project.HasFatalError = true;
        return loop;
      }
      call.Arguments.Add(loop.Condition, project.FInt32TypeDef, ParameterMode.Positional);
      boundType = project.GetArgumentType(context.Frame, loop.Left);
      if (boundType == null || !Helpers.IsOrdinal(boundType.OrdinalKind)) {
        project.AddDiagnostic(loop.Left, ErrorCode.TypeMismatch, Helpers.GetDisplayTypeName(boundType) + "|Integer");
        project.HasFatalError = true;
        return loop;
      }
      Expression upperBound;
      // A constant integer end is incremented in place, which changes the loop's own constant
      // node. Any other end becomes loop.Left + 1, typed as the bound's type. For example, a
      // constant end of 9 is passed as 10, and an end expression n is passed as n + 1.
      if ((loop.Left.ValueKind == ValueKind.Constant) && (((ConstantExpression)loop.Left).Value.IsInteger)) {
        upperBound = loop.Left;
        ((ConstantExpression)upperBound).Value.IntValue += 1;
      } else {
        upperBound = new BinaryNode(loop.Left, new ConstantExpression(project.FInt32TypeDef, 1), boundType, BinaryOperator.Add);
        upperBound.Position.CopyFrom(loop.Left.Position);
      }
      call.Arguments.Add(upperBound, project.FInt32TypeDef, ParameterMode.Positional);
      // loop.Result supplies the step when present; otherwise the step is 1.
      if (loop.Result != null) {
        call.Arguments.Add(loop.Result, project.FInt32TypeDef, ParameterMode.Positional);
      } else {
        call.Arguments.Add(new ConstantExpression(project.FInt32TypeDef, 1), project.FInt32TypeDef, ParameterMode.Positional);
      }
      call.Arguments.Add(callback, delegateType, ParameterMode.Positional);
      call.Kind = CallKind.Direct;
      call.Method = state.MethodSignature;
      var result = new AssignNode(loop.Parent);
      result.Position.CopyFrom(loop.Position);
      result.Value = call;
      return result;
    }

    /// <summary>
    /// Rewrites a loop body into the body of the delegate built by the two Rewrite methods.
    /// References to the loop variable, the index and the original element argument are swapped for
    /// the given replacements. A break or continue that belongs to this loop becomes a delegate
    /// exit. Any yield in the body, and any exit inside it, is reported as a fatal error.
    /// </summary>
    internal class ContinuationVisitor : ExpressionRewriter {

      private ScopeContext context;
      private CompilerProject project;
      private TypeSymbol method;
      private ArgumentItem valueItem;
      private ArgumentItem indexItem;
      private Expression valueReplacement;
      private Expression indexReplacement;
      private Expression originalReplacement;
      private ArgumentLoad originalArgument;
      private ElementBase2 loopBody;
      private ResolutionState state;

      /// <summary>
      /// The replacements may still be empty ByRefArgument placeholders. They are stored as
      /// references and not read here, so values filled in later still take effect.
      /// </summary>
      public ContinuationVisitor(TypeSymbol method, CompilerProject project, ScopeContext context, ArgumentItem valueItem, Expression valueReplacement, ArgumentItem indexItem, Expression indexReplacement, ElementBase2 loopBody, ResolutionState state, ArgumentLoad originalArgument, Expression originalReplacement) : base(true) {
        this.method = method;
        this.loopBody = loopBody;
        this.state = state;
        this.project = project;
        this.context = context;
        this.valueItem = valueItem;
        this.indexItem = indexItem;
        this.valueReplacement = valueReplacement;
        this.indexReplacement = indexReplacement;
        this.originalReplacement = originalReplacement;
        this.originalArgument = originalArgument;
      }

      /// <summary>
      /// The statement is still visited and returned; the error report and the fatal flag are what
      /// reject it.
      /// </summary>
      public override ElementBase2 VisitYield(YieldStatement statement) {
        var result = base.VisitYield(statement);
        project.HasFatalError = true;
        project.ReportError(statement, OpCode.YieldNotAllowed, "");
        return result;
      }

      /// <summary>
      /// Walks up from the statement. Reaching loopBody first means the statement belongs to this
      /// loop. Meeting a nested for, foreach, while or repeat loop first means it belongs to that
      /// inner loop and is left alone. For example, a break inside a while inside the body gives
      /// false.
      /// </summary>
      private bool BelongsToLoop(ElementBase2 element) {
        for (; element != null; element = element.Parent) {
          if (element == loopBody) {
            return true;
          }
          switch (element.Kind) {
            case NodeKind2.ForLoop:
            case NodeKind2.ForEachLoop:
            case NodeKind2.WhileLoop:
            case NodeKind2.RepeatLoop:
              return false;
          }
        }
        return false;
      }

      /// <summary>
      /// Unlike BelongsToLoop, nested loops do not stop the walk, so a statement anywhere under
      /// loopBody counts.
      /// </summary>
      private bool IsInsideLoop(ElementBase2 element) {
        for (; element != null; element = element.Parent) {
          if (element == loopBody) {
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// The break calls the state's generic signature on the state argument (the last argument) and
      /// then returns from the delegate. The block's second child is the exit node, and it takes
      /// the statement's position.
      /// </summary>
      public override ElementBase2 VisitBreak(BreakStatement statement) {
        if (BelongsToLoop(statement)) {
          var block = new BlockNode2(statement.Parent);
          var assign = new AssignNode(block);
          assign.Position.CopyFrom(statement.Position);
          var call = new CallNode();
          assign.Value = call;
          call.Position.CopyFrom(assign.Position);
          call.Method = state.GenericSignature;
          // The sequence form has parameters (value, index, @state), so the state is argument 2.
          // The indexed form has (index, @state), so it is argument 1. The two are told apart by
          // whether an index replacement was given.
          call.Instance = new ArgumentLoad(indexReplacement != null ? 2 : 1);
          call.Kind = CallKind.Direct;
          block.Add(assign);
          block.Add(new ReferenceTemp(block));
          block.Position.CopyFrom(statement);
          block[1].Position.CopyFrom(statement);
          return block;
        }
        return base.VisitBreak(statement);
      }

      public override ElementBase2 VisitExit(ReferenceTemp statement) {
        // An exit inside the body would only leave the generated delegate, so it is reported at
        // any nesting depth.
        if (IsInsideLoop(statement)) {
          project.ReportError(statement, OpCode.ExitNotAllowed, "");
          project.HasFatalError = true;
        }
        return base.VisitExit(statement);
      }

      public override ElementBase2 VisitContinue(ContinueStatement statement) {
        // A continue that belongs to this loop becomes an exit that ends the current delegate
        // call. A continue of a nested loop is left alone.
        if (BelongsToLoop(statement)) {
          var exit = new ReferenceTemp(statement.Parent);
          exit.Position.CopyFrom(statement.Position);
          return exit;
        }
        return base.VisitContinue(statement);
      }

      protected override Expression VisitParamValue(ArgumentLoad argument) {
        // Only the particular ArgumentLoad saved as original in RewriteEnumerable is swapped,
        // matched by identity; other argument loads pass through.
        if (argument == originalArgument) {
          return originalReplacement;
        }
        return base.VisitParamValue(argument);
      }

      protected override Expression VisitWithValue(ExpressionWrapper wrapper) {
        // References to the loop variable or the index item are matched by their ArgumentItem and
        // replaced. Wrappers with no argument go to the base visit unchanged.
        if (wrapper.Argument != null) {
          if (wrapper.Argument == valueItem) {
            return valueReplacement;
          }
          if (wrapper.Argument == indexItem) {
            return indexReplacement;
          }
        }
        return base.VisitWithValue(wrapper);
      }

    } // ContinuationVisitor
  } // FutureBridgeBuilder
}
