/*
 * Lowers and checks class members during compilation, with one static helper for each kind of
 * member. Field initializers and automatic array constructions become assignments inserted into
 * method bodies. A lock expression wraps a body in Monitor Enter and Exit calls, and an async
 * method is split into a worker method plus a nested class queued on the thread pool. Events and
 * properties get generated, bound accessor methods. Operator methods are checked and renamed, and
 * constants, parameter defaults and field types are resolved. Most errors set
 * aProject.HasFatalError and processing continues, so a true return does not mean the member is
 * free of errors.
 */
using System;
using System.Collections.Generic;
using CoreModel;
using FrontEnd;
using Metadata;
using CodeModel;
using ParameterModifier = CoreModel.ParameterMode;
using BinaryOperator = CoreModel.OperatorKind;
using UnaryOperator = CoreModel.OperatorKind;
using Visibility = CoreModel.AccessLevel;
using ConstantNode = CodeModel.ConstantInitializer;
using MetaClassBuilder = Prirara.Compiler.MetaClassBuilder;
using PropertyDefinition = Prirara.Compiler.PropertyDefinition;
using ParameterExpression = Prirara.Compiler.ParameterExpression;
using ForwardTypeSymbol = BranoMex.Prirara.Compiler.ForwardTypeSymbol;
using EventDefinition = Prirara.Compiler.EventDefinition;
using ElementBase = Prirara.Compiler.ElementBase;
using PropertySymbol = CoreModel.IProperty;
using IScopeInfo = CoreModel.ResolutionContext;
using FeatureFlags = BranoMex.Prirara.Compiler.FeatureFlags;

/// <summary>
/// Keeps no state of its own; each helper works only on the project, scope context and symbols it
/// is given, reports through aProject and changes the passed symbols in place.
/// </summary>
internal static class MemberBuilder {

    /// <summary>
    /// Turns the initializer expressions of aType's fields into assignments inserted into aBlock.
    /// Only fields whose IsClassMember matches aMethod's are taken, so one call handles either the
    /// class fields or the instance fields. Each initializer is resolved, bound and coerced to the
    /// field type; a field that fails at any step sets HasFatalError and is skipped while the loop
    /// goes on. Returns false only for a null block, otherwise true even after errors.
    /// </summary>
    internal static bool ResolveCallArguments(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, MethodDefinition aMethod, ScopeBlock2 aBlock) {
        // The caller's context is only used to reach its session; a context derived from the root
        // scope for aType and aMethod is used from here on.
        aContext = aContext.Session.RootScope.Derive(aType, aMethod);
        // lVisibleAt counts the assignments placed at the front of the block, and lInsertAt is the
        // position for the next of the other assignments.
        int lInsertAt = 0;
        int lVisibleAt = 0;
        if (aBlock == null)
            return false;
        // For an instance method the other assignments start just after the child that is the
        // block's Owner. Example: Owner at index 2 gives lInsertAt 3; one front insert shifts the
        // Owner to 3 and raises lInsertAt to 4, so the next assignment still lands right after it.
        if (!aMethod.IsClassMember)
            lInsertAt = aBlock.IndexOfChild(aBlock.Owner) + 1;
        for (int i = 0; i < aType.FieldCount; i++) {
            ItemRecord lField = aType.GetField(i);
            // A field whose type passes IsUntypedValueNode and has no initializer gets a synthetic
            // call to that array type's parameterless Constructor as its initializer. This runs
            // for every field whatever its IsClassMember, so a pass over the instance fields also
            // fills in the initializers of the class fields.
            if (IsUntypedValueNode(lField.Sig) && lField.Attributes == null) {
                CallNode lCreate = new CallNode();
                lCreate.CallKind = CallKind.Constructor;
                lCreate.Method = (lField.Sig as ArrayType).Constructor;
                lCreate.Type = lField.Sig;
                lField.Final = true;
                lField.Attributes = lCreate;
            }
            // Only fields on the same side as aMethod that now have an initializer are moved into
            // the block, and Final is set on each of them.
            if (lField.IsClassMember == aMethod.IsClassMember && lField.Attributes != null) {
                lField.Final = true;
                ExpressionNode lValue = lField.Attributes;
                // An initializer written in another source file is resolved in a context for that
                // file's session, found by file name in SourceFilesByName, so its names resolve as
                // they would in that file. The replaced context stays in use for the fields that
                // follow.
                if (lValue.Location.IsValid && lValue.Location.FileName != ((Session)aContext.aFile).Name) {
                    Session lSession = aProject.SourceFilesByName[lValue.Location.FileName];
                    aContext = ScopeContext.Resolve(lSession, aContext, aType, aMethod);
                }
                // The context kind tells the resolver whether this is a class or an instance field
                // initializer. It is set again for every field because the context may have been
                // replaced just above.
                aContext.Context = lField.IsClassMember ? ContextKind.ClassFieldInitializer : ContextKind.FieldInitializer;
                // Four steps run in order, each on the result of the one before: resolve
                // references, resolve with the field type as the expected type, bind calls, and
                // coerce to the field type. The first failing step sets HasFatalError, and no
                // assignment is built for this field.
                if (!ValueResolver.ResolveValueRef(aProject, aContext, ref lValue)) {
                    aProject.HasFatalError = true;
                } else if (!ValueResolver.ResolveWithExpectedType(aProject, aContext, lField.Sig, ref lValue)) {
                    aProject.HasFatalError = true;
                } else if (!CallBinder.BindExpression(aProject, aContext, lValue)) {
                    aProject.HasFatalError = true;
                } else if (!aProject.CoerceExpression(aContext, lField.Sig, ref lValue)) {
                    aProject.HasFatalError = true;
                } else {
                    // The bound and coerced expression replaces the field's initializer, so the
                    // assignment built below and any later pass see the same node.
                    lField.Attributes = lValue;
                    AssignNode lAssign = new AssignNode(aBlock);
                    // The assignment carries the field declaration's source line and location
                    // rather than the method's.
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lField.Location.Line);
                    lAssign.Location.CopyFrom(lField.Location);
                    // A class field is stored through a FieldAccessExpression whose Type is
                    // SelfType when aType is generic, so the store goes through the type's own
                    // generic instance. An instance field is stored through a ParamRefNode whose
                    // Instance is a NullExpression.
                    if (lField.IsClassMember) {
                        FieldAccessExpression lAccess = new FieldAccessExpression();
                        lAccess.Type = aType.GenericParameterCount != 0 ? aType.SelfType : aType;
                        lAccess.Field = lField;
                        lAssign.Target = lAccess;
                    } else {
                        ParamRefNode lRef = new ParamRefNode();
                        lRef.Field = lField;
                        lRef.Instance = new NullExpression();
                        lAssign.Target = lRef;
                    }
                    lAssign.Target.Location.CopyFrom(lField.Location);
                    lAssign.Value = lField.Attributes;
                    // ExpressionVerifier.CheckValue sets Visible for the field and with it the
                    // placement. Visible assignments go, in field order, to the front of the
                    // block, and the others go, in order, at lInsertAt. A front insert advances
                    // both counters because it shifts every later child by one.
                    lField.Visible = ExpressionVerifier.CheckValue(aProject, lField.Attributes, aMethod, true);
                    if (lField.Visible) {
                        aBlock.InsertChild(lAssign, lVisibleAt);
                        lVisibleAt++;
                        lInsertAt++;
                    } else {
                        aBlock.InsertChild(lAssign, lInsertAt);
                        lInsertAt++;
                    }
                }
            }
        }
        // The anonymous methods collected on aMethod become closure methods only after all
        // initializer assignments have been inserted.
        if (aMethod.AnonymousMethods != null && aMethod.AnonymousMethods.Count > 0)
            LambdaRewriter.CreateClosureMethods(aProject, aContext, aType, aMethod);
        return true;
    }

    /// <summary>
    /// Decides which types get an automatic constructor call. It is true only for a non-null type
    /// of kind StaticArray that is not a BoundedArray and whose Constructor takes no parameters.
    /// The fields, locals, results and out parameters handled in this class all use this test.
    /// </summary>
    internal static bool IsUntypedValueNode(TypeReference aType) {
        return aType != null && aType.Kind == TypeKind.StaticArray && !(aType is BoundedArray) && ((ArrayType)aType).Constructor.ParameterCount == 0;
    }

    /// <summary>
    /// Builds one initialization block at the front of a method body. It holds an assignment for
    /// each local with an initializer, a constructor call stored into the result when the result
    /// type passes IsUntypedValueNode, and one for each such out parameter. It also reports
    /// ArrayParameterNotSupported when any local's type is array-like. Always returns true; errors
    /// go through HasFatalError.
    /// </summary>
    internal static bool CaptureOuterVariables(CompilerProject aProject, ClassSymbol aType, MethodDefinition aMethod) {
        BlockNode2 lInitBlock = null;
        bool lHasArray = false;
        // Nothing is inserted unless the body is a Block. The array check below still runs, but
        // lHasArray can only be set inside this branch.
        if (aMethod.Body != null && aMethod.Body.Kind == NodeKind2.Block) {
            // Every loop runs from the last index down and inserts at index 0. That leaves each
            // group in ascending order, with later groups in front of earlier ones. Example:
            // locals 0 and 1 with initializers, a qualifying result and out parameter 2 give the
            // order parameter 2, result, local 0, local 1.
            for (int i = aMethod.Locals.Count - 1; i >= 0; i--) {
                // A local of a qualifying array type with no initializer gets the constructor call
                // stored as its Initializer, so the change stays on the local after this method
                // returns.
                if (IsUntypedValueNode(aMethod.Locals[i].Type) && aMethod.Locals[i].Initializer == null) {
                    CallNode lCreate = new CallNode();
                    lCreate.CallKind = CallKind.Constructor;
                    lCreate.Method = (aMethod.Locals[i].Type as ArrayType).Constructor;
                    lCreate.Type = aMethod.Locals[i].Type;
                    aMethod.Locals[i].Initializer = lCreate;
                }
                if (aMethod.Locals[i].Initializer != null) {
                    AttributeSpec lLocal = aMethod.Locals[i];
                    AssignNode lAssign = new AssignNode(aMethod.Body);
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lLocal.Location.Line);
                    lAssign.Location.CopyFrom(lLocal.Location);
                    // The target is a ConstantHandle carrying the local's index i and the
                    // declaration's location. The value is the local's own initializer node, so
                    // the same object is shared.
                    ConstantHandle lHandle = new ConstantHandle();
                    lHandle.Index = i;
                    lHandle.Location.CopyFrom(lLocal.Location);
                    lAssign.Target = lHandle;
                    lAssign.Value = lLocal.Initializer;
                    if (lInitBlock == null)
                        lInitBlock = new BlockNode2(aMethod.Body);
                    lInitBlock.InsertChild(lAssign, 0);
                }
                // IsArrayLike is checked for every local, with or without an initializer.
                if (aProject.IsArrayLike(aMethod.Locals[i].Type))
                    lHasArray = true;
            }
            // The result is stored through a DefaultValueNode target. This assignment gets no
            // source line or location.
            if (IsUntypedValueNode(aMethod.Parameters.ResultType)) {
                CallNode lCreate = new CallNode();
                lCreate.CallKind = CallKind.Constructor;
                lCreate.Method = (aMethod.Parameters.ResultType as ArrayType).Constructor;
                lCreate.Type = aMethod.Parameters.ResultType;
                AssignNode lAssign = new AssignNode(aMethod.Body);
                lAssign.Target = new DefaultValueNode();
                lAssign.Value = lCreate;
                if (lInitBlock == null)
                    lInitBlock = new BlockNode2(aMethod.Body);
                lInitBlock.InsertChild(lAssign, 0);
            }
            for (int i = aMethod.Parameters.Count - 1; i >= 0; i--) {
                // Only out parameters are constructed, with an ArgumentLoad of index i as the
                // target.
                if (IsUntypedValueNode(aMethod.Parameters[i].Type) && aMethod.Parameters[i].Modifier == ParameterModifier.Out) {
                    CallNode lCreate = new CallNode();
                    lCreate.CallKind = CallKind.Constructor;
                    lCreate.Method = (aMethod.Parameters[i].Type as ArrayType).Constructor;
                    lCreate.Type = aMethod.Parameters[i].Type;
                    AssignNode lAssign = new AssignNode(aMethod.Body);
                    lAssign.Target = new ArgumentLoad(i);
                    lAssign.Value = lCreate;
                    if (lInitBlock == null)
                        lInitBlock = new BlockNode2(aMethod.Body);
                    lInitBlock.InsertChild(lAssign, 0);
                }
            }
        }
        // The error is skipped when ArrayErrorReported is already set on the method;
        // ResolveOperatorBody sets that flag when it reports the same code.
        if (lHasArray && !aMethod.ArrayErrorReported) {
            aProject.ReportError(aMethod, OpCode.ArrayParameterNotSupported, "");
            aProject.HasFatalError = true;
        }
        // The block is recorded in InitializationBlock and becomes the first child of the body. It
        // only exists when the body was a Block, which the cast relies on.
        if (lInitBlock != null) {
            aMethod.InitializationBlock = lInitBlock;
            ((BlockNode2)aMethod.Body).InsertChild(lInitBlock, 0);
        }
        return true;
    }

    /// <summary>
    /// Wraps a method body so that a Monitor Enter call on a lock object runs first and a Monitor
    /// Exit call on the same object follows the body. The new body is a block holding an optional
    /// store of the lock object, the Enter call, and a PairNode whose First is the old body and
    /// whose Second holds the Exit call. Finalizers and constructors are left unchanged, and the
    /// method returns true for them.
    /// </summary>
    internal static bool WrapInMonitorLock(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, MethodDefinition aMethod) {
        if (aMethod.Kind == MethodKind2.Finalizer || aMethod.Kind == MethodKind2.Constructor)
            return true;
        // A null context is passed on to the binder as it is; any other context is narrowed to
        // aType and aMethod.
        if (aContext != null)
            aContext = ScopeContext.Resolve(aContext, aType, aMethod);
        // The lock expression is read from aMethod.Documentation. With none, a class method locks
        // on a ParameterExpression naming aType and an instance method on a NullExpression. In
        // that case no local is made, and the same node object becomes the argument of both calls.
        ExpressionNode lLockTarget = aMethod.Documentation;
        int lLockSlot = -1;
        if (lLockTarget == null) {
            if (aMethod.IsClassMember) {
                ParameterExpression lTypeRef = new ParameterExpression();
                lTypeRef.Type = aType;
                lLockTarget = lTypeRef;
            } else {
                lLockTarget = new NullExpression();
            }
        } else {
            // Resolution needs a session on the method, so a missing one is taken from the
            // declaring type.
            if (aMethod.Session == null)
                aMethod.Session = aType.Session;
            // A lock expression that fails to resolve or bind ends the rewrite with false and
            // leaves the body untouched.
            if (!ValueResolver.ResolveValueRef(aProject, aContext, ref lLockTarget) || !CallBinder.BindExpression(aProject, aContext, lLockTarget))
                return false;
            // Locking on Self is refused in an instance method of a value type.
            if (lLockTarget.ValueKind == ValueKind.Self && !aMethod.IsClassMember && aType.IsValueType) {
                aProject.ReportError(lLockTarget, OpCode.EcInvalidCombinationOfModifiers, "");
                return false;
            }
            // The evaluated lock object is kept in a new local named @lock, marked as used, whose
            // type GetArgumentType derives from the bound expression.
            AttributeSpec lLockLocal = new AttributeSpec();
            lLockLocal.Type = aProject.GetArgumentType(aMethod, lLockTarget);
            lLockLocal.SetName("@lock", "@LOCK");
            lLockLocal.Location.CopyFrom(aMethod.Location);
            lLockLocal.MarkUsed();
            // The slot is the index the local gets when it is appended: a method with 3 locals
            // keeps the lock object in slot 3.
            lLockSlot = aMethod.Locals.Count;
            aMethod.Locals.Add(lLockLocal);
        }
        // An explicit lock expression is evaluated once into a local, which is then the argument
        // to both Enter and Exit. Both calls must therefore refer to the same object.
        lLockTarget.Location.CopyFrom(aMethod.Location);
        // The outer block has no parent yet; it replaces the method body at the end.
        BlockNode2 lOuter = new BlockNode2((ElementBase2)null);
        if (lLockSlot >= 0) {
            AssignNode lStore = new AssignNode(lOuter);
            lStore.Location.CopyFrom(aMethod.Location);
            lStore.Target = new ConstantHandle(lLockSlot);
            lStore.Value = lLockTarget;
            lOuter.Add(lStore);
        }
        AssignNode lAssign = new AssignNode(lOuter);
        lAssign.Location.CopyFrom(aMethod.Location);
        CallNode lEnter = new CallNode();
        lAssign.Value = lEnter;
        lEnter.SetName("Enter", "ENTER");
        lEnter.Location.CopyFrom(aMethod.Location);
        LocalVariableExpression lMonitor = new LocalVariableExpression();
        // System.Threading.Monitor is looked up by its upper-case full name. Enter and Exit each
        // get their own LocalVariableExpression carrying that type as Self.
        lMonitor.Type = aProject.Resolver.FindType("SYSTEM.THREADING.MONITOR");
        lEnter.Self = lMonitor;
        lEnter.Arguments.Add().Value = lLockSlot >= 0 ? (ExpressionNode)new ConstantHandle(lLockSlot) : lLockTarget;
        lOuter.Add(lAssign);
        // A bind failure of Enter, or of Exit below, sets HasFatalError, but the rewrite still
        // completes and returns true.
        if (!CallBinder.BindCall(aProject, aContext, lEnter))
            aProject.HasFatalError = true;
        PairNode lTry = new PairNode(lOuter);
        lTry.Location.CopyFrom(lOuter.Location);
        // The old body moves under the PairNode and is reparented to it.
        lTry.First = aMethod.Body;
        if (lTry.First != null)
            lTry.First.Parent = lTry;
        lTry.Second = new BlockNode2(lTry);
        lOuter.Add(lTry);
        lAssign = new AssignNode(lTry);
        lAssign.Location.CopyFrom(lOuter.Location);
        CallNode lExit = new CallNode();
        lAssign.Value = lExit;
        lExit.SetName("Exit", "EXIT");
        lExit.Location.CopyFrom(lOuter.Location);
        lMonitor = new LocalVariableExpression();
        lMonitor.Type = aProject.Resolver.FindType("SYSTEM.THREADING.MONITOR");
        lExit.Self = lMonitor;
        lExit.Arguments.Add().Value = lLockSlot >= 0 ? (ExpressionNode)new ConstantHandle(lLockSlot) : lLockTarget;
        ((BlockNode2)lTry.Second).Add(lAssign);
        if (!CallBinder.BindCall(aProject, aContext, lExit))
            aProject.HasFatalError = true;
        aMethod.Body = lOuter;
        return true;
    }

    internal static bool BuildAsyncStateMachine(CompilerProject aProject, ClassSymbol aType, MethodDefinition aMethod) {
        ClassSymbol lAsyncClass = new ClassSymbol(aType.Session, aProject);
        lAsyncClass.BaseType = aProject.FObjectTypeDef;
        lAsyncClass.DeclaringType = aType;
        int lIndex = 0;
        // Picks the lowest index whose class name is free among aType's nested types, comparing
        // NameHash and Key. Example: with @Async_0_Run already nested, index 1 is taken, and the
        // proc then becomes @AsyncProc_1_Run.
        while (true) {
            lAsyncClass.SetName(String.Concat("@Async_", lIndex, "_", aMethod.SourceName), String.Concat("@ASYNC_", lIndex, "_", aMethod.UpperName));
            bool lUnique = true;
            for (int i = 0; i < aType.NestedTypes.Count; i++) {
                ClassSymbol lNested = (ClassSymbol)aType.NestedTypes[i];
                if (lNested.NameHash == lAsyncClass.NameHash && lNested.Key == lAsyncClass.Key) {
                    lUnique = false;
                    break;
                }
            }
            if (lUnique)
                break;
            lIndex++;
        }
        // The nested class and the proc are added to aType before the checks further down, so a
        // false return leaves them on the type.
        aType.NestedTypes.Add(lAsyncClass);
        lAsyncClass.Location.CopyFrom(aMethod.Location);
        lAsyncClass.TypeVisibility = Visibility.Private;

        MethodDefinition lProc = aType.AddMethod();
        lProc.IsClassMember = aMethod.IsClassMember;
        lProc.Attributes = MethodFlags.None;
        lProc.Visibility = Visibility.Private;
        lProc.SetName(String.Concat("@AsyncProc_", lIndex, "_", aMethod.SourceName), String.Concat("@ASYNCPROC_", lIndex, "_", aMethod.UpperName));
        // The proc takes all the locals and aMethod's list is cleared, which makes temp, added
        // next, local 0. Every ConstantHandle with Index 0 below refers to temp.
        lProc.Locals.AddRange(aMethod.Locals);
        lProc.Body = aMethod.Body;
        aMethod.Locals.Clear();
        lProc.Location.CopyFrom(aMethod.Location);
        lProc.Parameters.CopyFrom(aMethod.Parameters);

        AttributeSpec lTemp = new AttributeSpec();
        lTemp.Type = lAsyncClass;
        lTemp.SetName("temp", "TEMP");
        lTemp.Location.CopyFrom(aMethod.Location);
        lTemp.MarkUsed();
        aMethod.Locals.Add(lTemp);
        aMethod.Body = new BlockNode2((ElementBase2)null);
        aMethod.Body.Location.CopyFrom(aMethod.Location);

        MethodDefinition lExecute = lAsyncClass.AddMethod();
        lExecute.SetName("Execute", "EXECUTE");
        lExecute.Visibility = Visibility.Public;
        lExecute.IsClassMember = false;
        lExecute.Location.CopyFrom(aMethod.Location);
        lExecute.Body = new BlockNode2((ElementBase2)null);
        // Execute takes one object parameter named state; the body built below only calls the proc
        // and does not read it.
        SymbolDefinition lState = lExecute.Parameters.AddItem();
        lState.Initialize("state", "STATE");
        lState.Type = aProject.FObjectTypeDef;

        MethodDefinition lCtor = lAsyncClass.AddMethod();
        lCtor.Location.CopyFrom(aMethod.Location);
        lCtor.Visibility = Visibility.Public;
        lCtor.SetName(".ctor", ".CTOR");
        lCtor.Kind = MethodKind2.Constructor;
        lCtor.Body = new ScopeBlock2((ElementBase2)null);
        // ExpressionVerifier.CheckObjectCreation fills in the constructor body for the new class;
        // a failure returns false.
        if (!ExpressionVerifier.CheckObjectCreation(aProject, (BlockNode2)lCtor.Body, lAsyncClass, lCtor))
            return false;
        // A result type is refused only at this point, after the class, proc, Execute and
        // constructor already exist.
        if (aMethod.Parameters.ResultType != null) {
            aProject.ReportError(aMethod, OpCode.AsyncMethodCannotHaveResult, "");
            return false;
        }

        ItemRecord lSelfField;
        // An instance method needs its receiver inside Execute, so the class gets a @self field of
        // aType as its first field. A class method gets none, and the proc is then called without
        // Self. Being the first field is what lets GetField(0) find @self further down.
        if (aMethod.IsClassMember) {
            lSelfField = null;
        } else {
            lSelfField = lAsyncClass.AddField();
            lSelfField.Visibility = MemberVisibility.Public;
            lSelfField.SetName("@self", "@SELF");
            lSelfField.Final = true;
            lSelfField.Static = true;
            lSelfField.Location.CopyFrom(aMethod.Location);
            lSelfField.Sig = aType;
        }

        // Execute's body is a single assignment without a target whose value calls the proc. For
        // an instance method the call's Self reads @self through a ParamRefNode.
        CallNode lProcCall = new CallNode();
        lProcCall.Location.CopyFrom(lExecute.Location);
        lProcCall.Method = lProc;
        if (lSelfField != null) {
            ParamRefNode lSelfRef = new ParamRefNode();
            lSelfRef.Instance = new NullExpression();
            lSelfRef.Field = lSelfField;
            lProcCall.Self = lSelfRef;
        }
        AssignNode lAssign = new AssignNode(lExecute.Body);
        lAssign.Location.CopyFrom(lExecute.Location);
        lAssign.Value = lProcCall;
        ((BlockNode2)lExecute.Body).Add(lAssign);

        // The first statement of the new body stores a new instance, built through the constructor
        // just made, into temp.
        lAssign = new AssignNode(aMethod.Body);
        ((BlockNode2)aMethod.Body).Add(lAssign);
        lAssign.Location.CopyFrom(aMethod.Location);
        ConstantHandle lTempRef = new ConstantHandle();
        lTempRef.Index = 0;
        lAssign.Target = lTempRef;
        CallNode lCreate = new CallNode();
        lCreate.CallKind = CallKind.Constructor;
        lCreate.Method = lCtor;
        lCreate.Type = lAsyncClass;
        lAssign.Value = lCreate;

        // Each parameter must be passed by value; any other modifier reports
        // AsyncParameterMustBeByValue and returns false with the build half done. Parameter i gets
        // a public field of the same name and type, the proc call gets a positional argument
        // reading that field, and the new body stores argument i into temp's field. Example:
        // Run(a, b) yields fields a and b, stores of arguments 0 and 1 into temp.a and temp.b, and
        // a proc call reading both fields.
        for (int i = 0; i < aMethod.Parameters.Count; i++) {
            if (aMethod.Parameters[i].Modifier != ParameterModifier.Default) {
                aProject.ReportError(aMethod.Parameters[i], OpCode.AsyncParameterMustBeByValue, "");
                return false;
            }
            ItemRecord lField = lAsyncClass.AddField();
            lField.Final = true;
            lField.Static = true;
            lField.Visibility = MemberVisibility.Public;
            lField.SetName(aMethod.Parameters[i].SourceName, aMethod.Parameters[i].ResolvedFileName);
            lField.Location.CopyFrom(aMethod.Parameters[i].Location);
            lField.Sig = aMethod.Parameters[i].Type;

            ArgumentSlot lArgument = lProcCall.Arguments.Add();
            lArgument.Type = lField.Sig;
            lArgument.Modifier = ParameterModifier.Positional;
            ParamRefNode lFieldRef = new ParamRefNode();
            lFieldRef.Instance = new NullExpression();
            lFieldRef.Field = lField;
            lArgument.Value = lFieldRef;

            lAssign = new AssignNode(aMethod.Body);
            lAssign.Location.CopyFrom(aMethod.Location);
            ((BlockNode2)aMethod.Body).Add(lAssign);
            ArgumentLoad lLoad = new ArgumentLoad();
            lLoad.Index = i;
            lAssign.Value = lLoad;
            ParamRefNode lTarget = new ParamRefNode();
            ConstantHandle lTargetTemp = new ConstantHandle();
            lTargetTemp.Index = 0;
            lTarget.Instance = lTargetTemp;
            lTarget.Field = lField;
            lAssign.Target = lTarget;
        }
        // For an instance method, field 0 of temp, which is @self, is assigned a NullExpression.
        if (!aMethod.IsClassMember) {
            lAssign = new AssignNode(aMethod.Body);
            lAssign.Location.CopyFrom(aMethod.Location);
            ((BlockNode2)aMethod.Body).Add(lAssign);
            ParamRefNode lSelfTarget = new ParamRefNode();
            lSelfTarget.Instance = new ConstantHandle(0);
            lSelfTarget.Field = lAsyncClass.GetField(0);
            lAssign.Target = lSelfTarget;
            lAssign.Value = new NullExpression();
        }

        lAssign = new AssignNode(aMethod.Body);
        lAssign.Location.CopyFrom(aMethod.Location);
        ((BlockNode2)aMethod.Body).Add(lAssign);
        // The last statement is the queue call. The WaitCallback constructor used is the first one
        // GetConstructors returns, and it receives temp and a method reference to Execute as its
        // two arguments.
        MethodList lMethods = new MethodList();
        CallNode lQueueCall = new CallNode();
        CallNode lCallback = new CallNode();
        lCallback.TargetType = aProject.Resolver.FindType("SYSTEM.THREADING.WAITCALLBACK");
        lCallback.TargetType.GetConstructors(TypeUtils.BuildRelationFlags(false, false), lMethods);
        lCallback.Type = lCallback.TargetType;
        lCallback.Method = lMethods.Get(0);
        lCallback.CallKind = CallKind.Constructor;
        lAssign.Value = lQueueCall;
        // A missing ThreadPool type is an internal error that stops the build with false.
        lQueueCall.TargetType = aProject.Resolver.FindType("SYSTEM.THREADING.THREADPOOL");
        if (lQueueCall.TargetType == null) {
            aProject.AddDiagnostic(aMethod.Location, ErrorCode.InternalError, "No Threadpool type");
            aProject.HasFatalError = true;
            return false;
        }
        lMethods.Clear();
        // Only QueueUserWorkItem overloads with exactly one parameter whose type is the same
        // WaitCallback type object are kept, and the first survivor is called. If none is left, an
        // internal error is reported.
        lQueueCall.TargetType.GetStaticMethods(TypeUtils.BuildRelationFlags(false, false), "QUEUEUSERWORKITEM", lMethods);
        for (int i = lMethods.Count - 1; i >= 0; i--) {
            if (lMethods.Get(i).ParameterCount != 1)
                lMethods.RemoveAt(i);
            else if (!ReferenceEquals(lMethods.Get(i).GetParameter(0).Sig, lCallback.Type))
                lMethods.RemoveAt(i);
        }
        if (lMethods.Count == 0) {
            aProject.AddDiagnostic(aMethod.Location, ErrorCode.InternalError, "No Threadpool/QueueUserWorkItem method type");
            aProject.HasFatalError = true;
            return false;
        }
        // The queue call is typed Boolean and Direct; it sits in an assignment without a target,
        // so its value is dropped.
        lQueueCall.Type = aProject.FBooleanTypeDef;
        lQueueCall.Method = lMethods.Get(0);
        lQueueCall.CallKind = CallKind.Direct;
        lQueueCall.Location.CopyFrom(aMethod.Location);
        ArgumentSlot lSlot = lQueueCall.Arguments.Add();
        lSlot.Value = lCallback;
        lSlot = lCallback.Arguments.Add();
        ConstantHandle lInstance = new ConstantHandle();
        lInstance.Index = 0;
        lSlot.Value = lInstance;
        lSlot = lCallback.Arguments.Add();
        MethodCallNode lMethodRef = new MethodCallNode();
        lMethodRef.Method = lExecute;
        lSlot.Value = lMethodRef;
        return true;
    }

    /// <summary>
    /// Builds the add, remove and optional raise accessors of an event: the add accessor is kept in
    /// Getter as add_Name, the remove accessor in Adder as remove_Name, and the raise accessor in
    /// Setter as raise_Name. A DeclarationNode body names existing methods, which are forwarded to
    /// or taken over directly. A field-backed event gets Delegate.Combine and Delegate.Remove
    /// bodies and a raise body that invokes the field when it is assigned. Returns true at once
    /// when Getter or Adder is already set.
    /// </summary>
    internal static bool BuildEventAccessors(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, EventDefinition aEvent) {
        if (aEvent.Getter != null || aEvent.Adder != null)
            return true;
        // The event type is unwrapped from links and resolved when it is still unresolved, and it
        // must end up a delegate type; otherwise an error is reported and false returned.
        aEvent.EventType = OverloadResolver.UnwrapLink(aEvent.EventType);
        if (aEvent.EventType != null && aEvent.EventType.Kind == TypeKind.Unresolved) {
            TypeReference lResolved = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)aEvent.EventType);
            if (lResolved == null) {
                aProject.ReportError(aEvent.EventType.Location, OpCode.TypeNotFound, aEvent.EventType.DisplayName);
                return false;
            }
            aEvent.EventType = lResolved;
        }
        if (aEvent.EventType == null || !aEvent.EventType.IsDelegate) {
            aProject.ReportError(aEvent, OpCode.EventMustBeDelegateType, "");
            return false;
        }
        aEvent.EventType = OverloadResolver.UnwrapLink(aEvent.EventType);
        if (aEvent.EventType != null && aEvent.EventType.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)aEvent.EventType))
            aProject.HasFatalError = true;

        // A raise accessor is wanted only for a KindedNode body, a NamedTypedNode with Flag set,
        // or a DeclarationNode with a Prefix. In those cases lInvoke is the delegate type's first
        // public INVOKE method, whose parameters and result shape the raise accessor. Otherwise
        // lInvoke stays null and no raise accessor is built.
        MethodSymbol lInvoke;
        if (aEvent.EventBody is KindedNode
            || (aEvent.EventBody is NamedTypedNode && ((NamedTypedNode)aEvent.EventBody).Flag)
            || (aEvent.EventBody is DeclarationNode && ((DeclarationNode)aEvent.EventBody).Prefix != null)) {
            MethodList lInvokes = new MethodList();
            aEvent.EventType.GetMethods(MemberFilter.Public, "INVOKE", lInvokes);
            if (lInvokes.Count == 0) {
                aProject.AddDiagnostic(((DeclarationNode)aEvent.EventBody).Attributes, ErrorCode.GenTypeMismatch, "");
                return false;
            }
            lInvoke = lInvokes.Get(0);
        } else {
            lInvoke = null;
        }

        // Named accessors are matched only for a non-abstract event with a DeclarationNode body.
        // Name names the add method, Alias the remove method and Prefix the optional raise method,
        // each looked up among the static or the instance methods to match the event.
        MemberFilter lFilter = MemberFilter.All;
        if (aEvent.Attributes != MethodFlags.Abstract && aEvent.EventBody is DeclarationNode) {
            DeclarationNode lDecl = (DeclarationNode)aEvent.EventBody;
            MethodList lCandidates = new MethodList();
            if (lDecl.Name == null) {
                aProject.ReportError(lDecl.Children, OpCode.EventMustHaveAddRemoveMember, "");
                return false;
            }
            if (aEvent.IsClassMember)
                aType.GetStaticMethods(lFilter, lDecl.Name, lCandidates);
            else
                aType.GetMethods(lFilter, lDecl.Name, lCandidates);
            if (lCandidates.Count == 0) {
                aProject.ReportError(lDecl.Children, OpCode.UnknownIdentifier, lDecl.Suffix);
                return false;
            }
            // A candidate stays only when it has no result, has exactly one by-value parameter
            // whose type is the event type object itself, and is declared on aType. The first
            // survivor is taken, and its Attributes are set to the event's.
            for (int i = lCandidates.Count - 1; i >= 0; i--) {
                MethodSymbol lCandidate = lCandidates.Get(i);
                if (lCandidate.ResultParameter != null && lCandidate.ResultParameter.Sig != null)
                    lCandidates.RemoveAt(i);
                else if (lCandidate.ParameterCount != 1 || lCandidate.GetParameter(0).Modifier != ParameterModifier.Default || !ReferenceEquals(lCandidate.GetParameter(0).Sig, aEvent.EventType) || !ReferenceEquals(lCandidate.Owner, aType))
                    lCandidates.RemoveAt(i);
            }
            if (lCandidates.Count == 0) {
                aProject.ReportError(lDecl.Children, OpCode.NoMatchingOverload, "");
                return false;
            }
            lDecl.First = lCandidates.Get(0);
            if (lCandidates.Get(0) is MethodDefinition && ((MethodDefinition)lCandidates.Get(0)).Attributes != aEvent.Attributes)
                ((MethodDefinition)lCandidates.Get(0)).Attributes = aEvent.Attributes;

            lCandidates.Clear();
            if (lDecl.Alias == null) {
                aProject.ReportError(lDecl.Parameters, OpCode.EventMustHaveAddRemoveMember, "");
                return false;
            }
            if (aEvent.IsClassMember)
                aType.GetStaticMethods(lFilter, lDecl.Alias, lCandidates);
            else
                aType.GetMethods(lFilter, lDecl.Alias, lCandidates);
            if (lCandidates.Count == 0) {
                aProject.ReportError(lDecl.Children, OpCode.UnknownIdentifier, lDecl.Path);
                return false;
            }
            for (int i = lCandidates.Count - 1; i >= 0; i--) {
                MethodSymbol lCandidate = lCandidates.Get(i);
                if (lCandidate.ResultParameter != null && lCandidate.ResultParameter.Sig != null)
                    lCandidates.RemoveAt(i);
                else if (lCandidate.ParameterCount != 1 || lCandidate.GetParameter(0).Modifier != ParameterModifier.Default || !ReferenceEquals(lCandidate.GetParameter(0).Sig, aEvent.EventType) || !ReferenceEquals(lCandidate.Owner, aType))
                    lCandidates.RemoveAt(i);
            }
            if (lCandidates.Count == 0) {
                aProject.ReportError(lDecl.Parameters, OpCode.NoMatchingOverload, "");
                return false;
            }
            lDecl.Second = lCandidates.Get(0);
            if (lCandidates.Get(0) is MethodDefinition && ((MethodDefinition)lCandidates.Get(0)).Attributes != aEvent.Attributes)
                ((MethodDefinition)lCandidates.Get(0)).Attributes = aEvent.Attributes;

            if (lDecl.Prefix != null) {
                lCandidates.Clear();
                if (aEvent.IsClassMember)
                    aType.GetStaticMethods(lFilter, lDecl.Prefix, lCandidates);
                else
                    aType.GetMethods(lFilter, lDecl.Prefix, lCandidates);
                if (lCandidates.Count == 0) {
                    aProject.ReportError(lDecl.Attributes, OpCode.UnknownIdentifier, lDecl.Text);
                    return false;
                }
                // Raise candidates are filtered by FilterByGenericConstraints against a composite
                // of SelfType and the event type, with lInvoke, instead of by the one-parameter
                // rule used for add and remove.
                aProject.FilterByGenericConstraints(null, new CompositeType((OverloadResolver)aProject, new TypeReference[] { aType.SelfType, aEvent.EventType }), lCandidates, lInvoke, true);
                if (lCandidates.Count == 0) {
                    aProject.ReportError(lDecl.Attributes, OpCode.NoMatchingOverload, "");
                    return false;
                }
                lDecl.Third = lCandidates.Get(0);
                if (lCandidates.Get(0) is MethodDefinition && ((MethodDefinition)lCandidates.Get(0)).Attributes != aEvent.Attributes)
                    ((MethodDefinition)lCandidates.Get(0)).Attributes = aEvent.Attributes;
            }
            // Named methods that already carry the standard names become the accessors themselves.
            // Example: for event Click, methods named ADD_CLICK and REMOVE_CLICK become Getter and
            // Adder. The forwarding bodies below are then skipped, because each accessor is the
            // same object as its target. A RAISE_CLICK method becomes Setter in the same way.
            if (lDecl.Name.StartsWith("ADD_") && lDecl.Alias.StartsWith("REMOVE_") && lDecl.Name == String.Concat("ADD_", aEvent.UpperName) && lDecl.Alias == String.Concat("REMOVE_", aEvent.UpperName)) {
                aEvent.Getter = (MethodDefinition)lDecl.First;
                aEvent.Adder = (MethodDefinition)lDecl.Second;
            }
            if (lDecl.Third != null && lDecl.Prefix.StartsWith("RAISE_") && lDecl.Prefix == String.Concat("RAISE_", aEvent.UpperName))
                aEvent.Setter = lDecl.Third as MethodDefinition;
        }

        // A member named ADD_Name or REMOVE_Name, inherited ones included, clashes with the
        // accessors about to be generated. When both clash the message names the event itself,
        // otherwise it names add_Name. A clash on REMOVE_Name alone names remove_Name, and a clash
        // on RAISE_Name counts only when a raise accessor is wanted.
        if (aEvent.Getter == null && aType.FindMember(String.Concat("ADD_", aEvent.UpperName), null, LookupFlags.IncludeInherited, false) != null) {
            if (aEvent.Adder == null && aType.FindMember(String.Concat("REMOVE_", aEvent.UpperName), null, LookupFlags.IncludeInherited, false) != null)
                aProject.ReportError(aEvent.Location, OpCode.DuplicateIdentifier, aEvent.SourceName);
            else
                aProject.ReportError(aEvent.Location, OpCode.DuplicateIdentifier, String.Concat("add_", aEvent.SourceName));
            return false;
        }
        if (aEvent.Adder == null && aType.FindMember(String.Concat("REMOVE_", aEvent.UpperName), null, LookupFlags.IncludeInherited, false) != null) {
            aProject.ReportError(aEvent.Location, OpCode.DuplicateIdentifier, String.Concat("remove_", aEvent.SourceName));
            return false;
        }
        if (lInvoke != null && aEvent.Setter == null && aType.FindMember(String.Concat("RAISE_", aEvent.UpperName), null, LookupFlags.IncludeInherited, false) != null) {
            aProject.ReportError(aEvent.Location, OpCode.DuplicateIdentifier, String.Concat("raise_", aEvent.SourceName));
            return false;
        }

        SymbolDefinition lParameter;
        // A missing add accessor is generated with an empty body at the event's source line and
        // one parameter named Parameter of the event type. Whether taken over or generated, it is
        // then renamed add_Name and given the event's static-ness, visibility and documentation,
        // and IsSpecialName is set.
        if (aEvent.Getter == null) {
            aEvent.Getter = aType.AddMethod();
            aEvent.Getter.IsGenerated = true;
            aEvent.Getter.Body = new BlockNode2((ElementBase2)null);
            aEvent.Getter.Body.SourceLine = ((Session)aType.Session).Document.GetLine(aEvent.Location.Line);
            aEvent.Getter.Body.Location.CopyFrom(aEvent.Location);
            aEvent.Getter.Location.CopyFrom(aEvent.Location);
            lParameter = aEvent.Getter.Parameters.AddItem();
            lParameter.Initialize("Parameter", "PARAMETER");
            lParameter.Type = aEvent.EventType;
        }
        aEvent.Getter.SetName(String.Concat("add_", aEvent.SourceName), String.Concat("ADD_", aEvent.UpperName));
        aEvent.Getter.IsClassMember = aEvent.IsClassMember;
        aEvent.Getter.Visibility = aEvent.Visibility;
        aEvent.Getter.Documentation = aEvent.Documentation;
        aEvent.Getter.IsSpecialName = true;

        // The remove accessor is handled the same way as the add accessor, under the name
        // remove_Name.
        if (aEvent.Adder == null) {
            aEvent.Adder = aType.AddMethod();
            aEvent.Adder.IsGenerated = true;
            aEvent.Adder.Body = new BlockNode2((ElementBase2)null);
            aEvent.Adder.Body.SourceLine = ((Session)aType.Session).Document.GetLine(aEvent.Location.Line);
            aEvent.Adder.Body.Location.CopyFrom(aEvent.Location);
            aEvent.Adder.Location.CopyFrom(aEvent.Location);
            lParameter = aEvent.Adder.Parameters.AddItem();
            lParameter.Initialize("Parameter", "PARAMETER");
            lParameter.Type = aEvent.EventType;
        }
        aEvent.Adder.SetName(String.Concat("remove_", aEvent.SourceName), String.Concat("REMOVE_", aEvent.UpperName));
        aEvent.Adder.IsClassMember = aEvent.IsClassMember;
        aEvent.Adder.Visibility = aEvent.Visibility;
        aEvent.Adder.IsSpecialName = true;
        aEvent.Adder.Documentation = aEvent.Documentation;

        // A generated raise accessor copies Invoke's parameters and result, with the types
        // instantiated against the event type so that a generic delegate's type arguments are
        // applied.
        if (lInvoke != null) {
            if (aEvent.Setter == null) {
                aEvent.Setter = aType.AddMethod();
                aEvent.Setter.IsGenerated = true;
                aEvent.Setter.Body = new BlockNode2((ElementBase2)null);
                aEvent.Setter.Body.SourceLine = ((Session)aType.Session).Document.GetLine(aEvent.Location.Line);
                aEvent.Setter.Body.Location.CopyFrom(aEvent.Location);
                aEvent.Setter.Location.CopyFrom(aEvent.Location);
                for (int i = 0; i < lInvoke.ParameterCount; i++)
                    aEvent.Setter.Parameters.AddItem(lInvoke.GetParameter(i).SourceName, lInvoke.GetParameter(i).UpperName, ((OverloadResolver)aProject).InstantiateType(aEvent.EventType, (IList<TypeReference>)null, lInvoke.GetParameter(i).Sig), lInvoke.GetParameter(i).Modifier);
                aEvent.Setter.Parameters.ResultType = ((OverloadResolver)aProject).InstantiateType(aEvent.EventType, (IList<TypeReference>)null, lInvoke.ResultParameter.Sig);
            }
            aEvent.Setter.SetName(String.Concat("raise_", aEvent.SourceName), String.Concat("RAISE_", aEvent.UpperName));
            aEvent.Setter.IsClassMember = aEvent.IsClassMember;
            // Its visibility comes from the Kind of the event body node; Unspecified falls back to
            // the event's visibility.
            aEvent.Setter.Visibility = Visibility.Unspecified;
            if (aEvent.EventBody is KindedNode)
                aEvent.Setter.Visibility = ((KindedNode)aEvent.EventBody).Kind;
            else if (aEvent.EventBody is DeclarationNode)
                aEvent.Setter.Visibility = ((DeclarationNode)aEvent.EventBody).Kind;
            else if (aEvent.EventBody is NamedTypedNode)
                aEvent.Setter.Visibility = ((NamedTypedNode)aEvent.EventBody).Kind;
            if (aEvent.Setter.Visibility == Visibility.Unspecified)
                aEvent.Setter.Visibility = aEvent.Visibility;
            aEvent.Setter.IsSpecialName = true;
        }

        // A KindedNode body carries no storage of its own, so it is dropped here and the event is
        // then treated as one without a body.
        if (aEvent.EventBody is KindedNode)
            aEvent.EventBody = null;
        // An abstract event must have no body. A non-abstract event without one gets a backing
        // field @e_Name of the event type, on the same side as the event, and a NamedTypedNode
        // pointing at that field becomes its body.
        if (aEvent.Attributes == MethodFlags.Abstract) {
            if (aEvent.EventBody != null) {
                aProject.ReportError(aEvent, OpCode.AbstractEventCannotHaveImplementation, "");
                aProject.HasFatalError = true;
            }
        } else if (aEvent.EventBody == null) {
            ItemRecord lStorage = aType.AddField();
            lStorage.Location.CopyFrom(aEvent.Location);
            lStorage.SetName(String.Concat("@e_", aEvent.SourceName), String.Concat("@E_", aEvent.UpperName));
            lStorage.Final = true;
            lStorage.Static = true;
            lStorage.IsClassMember = aEvent.IsClassMember;
            lStorage.Sig = aEvent.EventType;
            NamedTypedNode lNamed = new NamedTypedNode();
            lNamed.Location.CopyFrom(aEvent.Location);
            lNamed.Target = lStorage;
            aEvent.EventBody = lNamed;
        }

        if (aEvent.EventBody != null) {
            if (aEvent.EventBody is DeclarationNode) {
                DeclarationNode lDecl = (DeclarationNode)aEvent.EventBody;
                AssignNode lAssign;
                CallNode lCall;
                // Each accessor that is not itself the named method gets one statement that calls
                // the method. The call is virtual when the target is virtual and direct otherwise,
                // with TargetType being SelfType for a generic type, and an instance event uses a
                // NullExpression as Self. The add and remove forwards pass argument 0; the raise
                // forward passes every raise parameter in order.
                if (!ReferenceEquals(lDecl.First, aEvent.Getter)) {
                    lAssign = new AssignNode(aEvent.Getter.Body);
                    ((BlockNode2)aEvent.Getter.Body).Add(lAssign);
                    lCall = new CallNode();
                    if (lDecl.First.IsVirtual)
                        lCall.CallKind = CallKind.Virtual;
                    else
                        lCall.CallKind = CallKind.Direct;
                    lCall.Method = lDecl.First;
                    lCall.TargetType = aType.GenericParameterCount != 0 ? aType.SelfType : aType;
                    lCall.Location.CopyFrom(lDecl.Children);
                    lAssign.Location.CopyFrom(lDecl.Children);
                    if (!aEvent.IsClassMember)
                        lCall.Self = new NullExpression();
                    ArgumentLoad lLoad = new ArgumentLoad();
                    lLoad.Index = 0;
                    lCall.Arguments.Add().Value = lLoad;
                    lAssign.Value = lCall;
                }
                if (!ReferenceEquals(lDecl.Third, aEvent.Setter) && lInvoke != null) {
                    lAssign = new AssignNode(aEvent.Setter.Body);
                    ((BlockNode2)aEvent.Setter.Body).Add(lAssign);
                    lCall = new CallNode();
                    if (lDecl.Third.IsVirtual)
                        lCall.CallKind = CallKind.Virtual;
                    else
                        lCall.CallKind = CallKind.Direct;
                    lCall.Method = lDecl.Third;
                    lCall.TargetType = aType.GenericParameterCount != 0 ? aType.SelfType : aType;
                    lCall.Location.CopyFrom(lDecl.Attributes);
                    lAssign.Location.CopyFrom(lDecl.Attributes);
                    if (!aEvent.IsClassMember)
                        lCall.Self = new NullExpression();
                    for (int i = 0; i < aEvent.Setter.ParameterCount; i++) {
                        ArgumentLoad lLoad = new ArgumentLoad();
                        lLoad.Index = i;
                        lCall.Arguments.Add().Value = lLoad;
                    }
                    lAssign.Value = lCall;
                }
                if (!ReferenceEquals(lDecl.Second, aEvent.Adder)) {
                    lAssign = new AssignNode(aEvent.Adder.Body);
                    ((BlockNode2)aEvent.Adder.Body).Add(lAssign);
                    lCall = new CallNode();
                    if (lDecl.Second.IsVirtual)
                        lCall.CallKind = CallKind.Virtual;
                    else
                        lCall.CallKind = CallKind.Direct;
                    lCall.Method = lDecl.Second;
                    lCall.TargetType = aType.GenericParameterCount != 0 ? aType.SelfType : aType;
                    lCall.Location.CopyFrom(lDecl.Parameters);
                    lAssign.Location.CopyFrom(lDecl.Parameters);
                    if (!aEvent.IsClassMember)
                        lCall.Self = new NullExpression();
                    ArgumentLoad lLoad = new ArgumentLoad();
                    lLoad.Index = 0;
                    lCall.Arguments.Add().Value = lLoad;
                    lAssign.Value = lCall;
                }
            } else if (aEvent.EventBody is NamedTypedNode) {
                NamedTypedNode lNamed = (NamedTypedNode)aEvent.EventBody;
                // A NamedTypedNode without a Target names a field by its Label, looked up as a
                // static or an instance variable to match the event. An unknown name is reported
                // at the session and returns false.
                if (lNamed.Target == null) {
                    if (aEvent.IsClassMember) {
                        if (aType.GetStaticVar(lFilter, lNamed.Label) == null) {
                            aProject.ReportError(aContext.Session, OpCode.UnknownIdentifier, lNamed.Name);
                            return false;
                        }
                        lNamed.Target = aType.GetStaticVar(lFilter, lNamed.Label);
                    } else {
                        if (aType.GetVar(lFilter, lNamed.Label) == null) {
                            aProject.ReportError(aContext.Session, OpCode.UnknownIdentifier, lNamed.Name);
                            return false;
                        }
                        lNamed.Target = aType.GetVar(lFilter, lNamed.Label);
                    }
                }

                // The add body stores (EventType)Delegate.Combine(field, value) into the field,
                // with argument 0 as the value. The explicit cast is needed because Combine
                // returns Delegate. The same storage node is both Combine's first argument and the
                // assignment target.
                AssignNode lAssign = new AssignNode(aEvent.Getter.Body);
                lAssign.Location.CopyFrom(aEvent.Getter.Location);
                ((BlockNode2)aEvent.Getter.Body).Add(lAssign);
                CallNode lCombine = new CallNode();
                lCombine.Location.CopyFrom(lAssign.Location);
                lCombine.CallKind = CallKind.Direct;
                LocalVariableExpression lDelegateType = new LocalVariableExpression();
                lDelegateType.Type = aProject.Resolver.FindType("SYSTEM.DELEGATE");
                lCombine.Self = lDelegateType;
                lCombine.SetName("Combine", "COMBINE");
                ExpressionNode lStorageRef;
                if (aEvent.IsClassMember) {
                    FieldAccessExpression lAccess = new FieldAccessExpression();
                    if (aType.GenericParameterCount != 0)
                        lAccess.Type = aType.SelfType;
                    lAccess.Location.CopyFrom(lCombine.Location);
                    lAccess.Field = lNamed.Target;
                    lStorageRef = lAccess;
                } else {
                    ParamRefNode lRef = new ParamRefNode();
                    lRef.Location.CopyFrom(lCombine.Location);
                    lRef.Field = lNamed.Target;
                    lRef.Instance = new NullExpression();
                    lStorageRef = lRef;
                }
                lCombine.Arguments.Add().Value = lStorageRef;
                // The storage must be assignable as a variable, as RequiresValidation decides. A
                // false answer reports EcVariableExpected and sets HasFatalError while the build
                // goes on.
                if (!aProject.RequiresValidation(null, lStorageRef, true)) {
                    aProject.ReportError(aEvent.EventBody.Location, OpCode.EcVariableExpected, "");
                    aProject.HasFatalError = true;
                }
                ArgumentSlot lSlot = lCombine.Arguments.Add();
                ArgumentLoad lValueLoad = new ArgumentLoad();
                lValueLoad.Location.CopyFrom(lCombine.Location);
                lValueLoad.Index = 0;
                lSlot.Value = lValueLoad;
                lAssign.Target = lStorageRef;
                UnaryNode lCast = new UnaryNode();
                lCast.Operand = lCombine;
                lCast.Type = aEvent.EventType;
                lCast.Operator = UnaryOperator.Explicit;
                lAssign.Value = lCast;
                // The cast and the Combine call are bound in a context for the add accessor, and
                // the bound node is stored back as the value.
                aContext = ScopeContext.Resolve(aContext, aType, aEvent.Getter);
                ExpressionNode lBound = lAssign.Value;
                if (!CallBinder.BindExpression(aProject, aContext, lBound))
                    return false;
                lAssign.Value = lBound;

                // The remove body mirrors the add body, using Delegate.Remove, and is bound in the
                // remove accessor's context.
                lAssign = new AssignNode(aEvent.Adder.Body);
                lAssign.Location.CopyFrom(aEvent.Adder.Location);
                ((BlockNode2)aEvent.Adder.Body).Add(lAssign);
                CallNode lRemove = new CallNode();
                lRemove.Location.CopyFrom(lAssign.Location);
                lRemove.CallKind = CallKind.Direct;
                lDelegateType = new LocalVariableExpression();
                lDelegateType.Type = aProject.Resolver.FindType("SYSTEM.DELEGATE");
                lRemove.Self = lDelegateType;
                lRemove.SetName("Remove", "REMOVE");
                if (aEvent.IsClassMember) {
                    FieldAccessExpression lAccess = new FieldAccessExpression();
                    lAccess.Location.CopyFrom(lRemove.Location);
                    lAccess.Type = aType.SelfType;
                    lAccess.Field = lNamed.Target;
                    lStorageRef = lAccess;
                } else {
                    ParamRefNode lRef = new ParamRefNode();
                    lRef.Location.CopyFrom(lRemove.Location);
                    lRef.Field = lNamed.Target;
                    lRef.Instance = new NullExpression();
                    lStorageRef = lRef;
                }
                lRemove.Arguments.Add().Value = lStorageRef;
                lSlot = lRemove.Arguments.Add();
                lValueLoad = new ArgumentLoad();
                lValueLoad.Location.CopyFrom(lRemove.Location);
                lValueLoad.Index = 0;
                lSlot.Value = lValueLoad;
                lAssign.Target = lStorageRef;
                lCast = new UnaryNode();
                lCast.Operand = lRemove;
                lCast.Type = aEvent.EventType;
                lCast.Operator = UnaryOperator.Explicit;
                lAssign.Value = lCast;
                aContext = ScopeContext.Resolve(aContext, aType, aEvent.Adder);
                lBound = lAssign.Value;
                if (!CallBinder.BindExpression(aProject, aContext, lBound))
                    return false;
                lAssign.Value = lBound;

                // The raise body is a conditional whose condition is an Assigned check on the
                // storage; it reuses the storage node built for the remove body. Its statement
                // calls Invoke virtually on the storage, passing each raise argument with Invoke's
                // instantiated parameter types. When Invoke has a result it goes to a
                // DefaultValueNode target. This body is not bound here.
                if (aEvent.Setter != null) {
                    ExprNodeC lCheck = new ExprNodeC(aEvent.Setter.Body);
                    ((BlockNode2)aEvent.Setter.Body).Add(lCheck);
                    lCheck.Location.CopyFrom(aEvent.Setter.Location);
                    lCheck.Condition = new UnaryNode(lStorageRef, aProject.FBooleanTypeDef, UnaryOperator.Assigned);
                    lAssign = new AssignNode(lCheck);
                    lCheck.Body = lAssign;
                    CallNode lInvokeCall = new CallNode();
                    lInvokeCall.Method = lInvoke;
                    lInvokeCall.TargetType = aEvent.EventType;
                    lInvokeCall.Self = lStorageRef;
                    lInvokeCall.CallKind = CallKind.Virtual;
                    lInvokeCall.Type = ((OverloadResolver)aProject).InstantiateType(aEvent.EventType, (IList<TypeReference>)null, lInvoke.ResultParameter.Sig);
                    for (int i = 0; i < lInvoke.ParameterCount; i++)
                        lInvokeCall.Arguments.Add((ExpressionNode)new ArgumentLoad(i), ((OverloadResolver)aProject).InstantiateType(aEvent.EventType, (IList<TypeReference>)null, lInvoke.GetParameter(i).Sig), lInvoke.GetParameter(i).Modifier);
                    if (lInvokeCall.Type != null)
                        lAssign.Target = new DefaultValueNode();
                    lAssign.Value = lInvokeCall;
                }
            } else {
                // Any other kind of body node gives false without a report here.
                return false;
            }
        }
        // Attributes, IsStatic and IsOverride are copied from the event to every accessor last, so
        // methods that were taken over carry them too.
        aEvent.Getter.Attributes = aEvent.Attributes;
        aEvent.Getter.IsStatic = aEvent.IsStatic;
        aEvent.Getter.IsOverride = aEvent.IsOverride;
        aEvent.Adder.Attributes = aEvent.Attributes;
        aEvent.Adder.IsStatic = aEvent.IsStatic;
        aEvent.Adder.IsOverride = aEvent.IsOverride;
        if (aEvent.Setter != null) {
            aEvent.Setter.Attributes = aEvent.Attributes;
            aEvent.Setter.IsStatic = aEvent.IsStatic;
            aEvent.Setter.IsOverride = aEvent.IsOverride;
        }
        return true;
    }

    /// <summary>
    /// Turns one read or write specifier of a property into a holder node. A write specifier that
    /// reads a property with an ImplementedAccessor gives a ProcHolderNode, a method reference
    /// gives a ProcPtrHolderNode, and anything else gives a ValueHolderNode around the resolved
    /// expression. Returns null after reporting an error.
    /// </summary>
    internal static ElementBase BuildPropertyAccessor(CompilerProject aProject, ScopeContext aContext, PropertyDefinition aProperty, ValueNode aAccessor, bool aIsSetter) {
        // A class property of a type that has a metaclass resolves in the metaclass's context; the
        // context kind then marks a class or an instance property.
        if (aProperty.DeclaringType.MetaClass != null && aProperty.IsClassMember)
            aContext = ScopeContext.Resolve(aContext, aProperty.DeclaringType.MetaClass, aProperty);
        else
            aContext = ScopeContext.Resolve(aContext, aProperty.DeclaringType, aProperty);
        if (aProperty.IsClassMember)
            aContext.Context = ContextKind.ClassProperty;
        else
            aContext.Context = ContextKind.Property;
        ExpressionNode lValue = aAccessor.Value;
        ExpressionNode lOriginal = aAccessor.Value;
        if (lValue == null) {
            aProject.ReportError(aProperty, OpCode.EcVariableNotInitializedYet, "");
            return null;
        }
        // Value is cleared while the specifier resolves and put back only when resolution
        // succeeds; after a failure it stays null.
        aAccessor.Value = null;
        if (!ValueResolver.ResolveValueRef(aProject, aContext, ref lValue))
            return null;
        aAccessor.Value = lOriginal;
        ElementBase lResult = null;
        // A specifier that resolves to a call of one of this property's own accessor methods is
        // refused.
        if (lValue.ValueKind == ValueKind.Call && ((CallNode)lValue).Method != null && ReferenceEquals(((CallNode)lValue).Method.Owner.GetPropertyForMethod(((CallNode)lValue).Method), aProperty)) {
            aProject.ReportError(aProperty, OpCode.EcVariableNotInitializedYet, "");
            return null;
        }
        // For a write specifier that reads another property through its read method, a property
        // with an ImplementedAccessor has the call switched to that accessor. The call then gets
        // one more positional argument loading the value parameter, whose index is this property's
        // parameter count. Example: with one index parameter the value is passed as argument 1.
        if (aIsSetter && lValue.ValueKind == ValueKind.Call && ((CallNode)lValue).Method != null) {
            CallNode lCall = (CallNode)lValue;
            PropertySymbol lOther = lCall.Method.Owner.GetPropertyForMethod(lCall.Method);
            if (lOther != null && ReferenceEquals(lOther.ReadMethod, lCall.Method) && lOther.ImplementedAccessor != null) {
                lCall.Method = lOther.ImplementedAccessor;
                lCall.Arguments.Add((ExpressionNode)new ArgumentLoad(aProperty.Parameters.Count), ((OverloadResolver)aProject).InstantiateType(lCall.TargetType, (IList<TypeReference>)null, lCall.Method.GetParameter(lCall.Method.ParameterCount - 1).Sig), ParameterModifier.Positional);
                // An existing ArgumentMap is extended by one entry that maps the new argument to
                // the method's last parameter. Example: map [0] for a two-parameter method becomes
                // [0, 1].
                if (lCall.Arguments.ArgumentMap != null) {
                    int[] lMap = new int[lCall.Arguments.ArgumentMap.Length + 1];
                    Array.Copy(lCall.Arguments.ArgumentMap, 0, lMap, 0, lMap.Length - 1);
                    lMap[lCall.Arguments.Count - 1] = lCall.Method.ParameterCount - 1;
                    lCall.Arguments.ArgumentMap = lMap;
                }
                // The value argument's instantiated type is checked against the property type with
                // IsAssignable; a failure reports GenTypeMismatchAssign naming both types and
                // returns null.
                TypeReference lLastType = lCall.Arguments[lCall.Arguments.Count - 1].Type;
                if (!aProject.IsAssignable(lLastType, aProperty.Parameters.ResultType)) {
                    aProject.AddDiagnostic(aAccessor.Location, ErrorCode.GenTypeMismatchAssign, String.Concat(TypeUtils.GetDisplayTypeName(aProperty.Parameters.ResultType), "|", TypeUtils.GetDisplayTypeName(lLastType)));
                    return null;
                }
                ProcHolderNode lHolder = new ProcHolderNode();
                lHolder.Proc = lCall;
                // The call's Type is cleared so that it is used as a statement without a value.
                lCall.Type = null;
                lResult = lHolder;
            }
        }
        if (lValue.ValueKind == ValueKind.MethodReference) {
            MethodCallNode lRef = (MethodCallNode)lValue;
            ProcPtrHolderNode lPointer = new ProcPtrHolderNode();
            lPointer.ProcPtr = lRef;
            lResult = lPointer;
            // A method reference marked as a property name is renamed to the accessor form:
            // set_Name for a write specifier and get_Name for a read one.
            if (lRef.IsPropertyName) {
                if (aIsSetter)
                    lRef.SetName(String.Concat("set_", lRef.SourceName), String.Concat("SET_", lRef.UpperName));
                else
                    lRef.SetName(String.Concat("get_", lRef.SourceName), String.Concat("GET_", lRef.UpperName));
            }
        }
        if (lResult == null) {
            ValueHolderNode lHolder = new ValueHolderNode();
            lHolder.Value = lValue;
            lResult = lHolder;
            // A plain write specifier must be a variable, as RequiresValidation decides; a failure
            // reports EcVariableExpected and returns null.
            if (aIsSetter && !aProject.RequiresValidation(null, lValue, true)) {
                aProject.ReportError(aAccessor.Value, OpCode.EcVariableExpected, "");
                return null;
            }
        }
        lResult.Location.CopyFrom(aAccessor.Value.Location);
        return lResult;
    }

    /// <summary>
    /// Creates or adopts a property's getter and setter and binds their bodies. ContainingType
    /// holds the getter method, ExplicitOwner the setter, DeclaringScope the read specifier and
    /// ImplementedScope the write specifier. UserData set to the property itself marks it as in
    /// progress, and the call returns true at once when it is set or when either accessor is
    /// already attached. Early failures clear UserData so that a later call can run again.
    /// </summary>
    internal static bool ResolvePropertyAccessors(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, PropertyDefinition aProperty) {
        if (aProperty.UserData == (object)aProperty || aProperty.ContainingType != null || aProperty.ExplicitOwner != null)
            return true;
        aProperty.UserData = aProperty;
        // ImplementsAccessor must resolve to a constant whose type code is 2 or 13. Otherwise an
        // error is reported and it is cleared, so no notification is built later.
        if (aProperty.ImplementsAccessor != null) {
            ExpressionNode lNotify = aProperty.ImplementsAccessor;
            aContext = ScopeContext.Resolve(aContext, aType, null);
            if (!ValueResolver.ResolveValueRef(aProject, aContext, ref lNotify)) {
                aProject.HasFatalError = true;
                aProperty.ImplementsAccessor = null;
            } else if (lNotify != null && lNotify.ValueKind == ValueKind.Constant) {
                if (((ConstantNode)lNotify).Value.TypeCode == 2 || ((ConstantNode)lNotify).Value.TypeCode == 13) {
                    aProperty.ImplementsAccessor = lNotify;
                } else {
                    aProject.AddDiagnostic(lNotify, ErrorCode.GenTypeMismatch, null);
                    aProject.HasFatalError = true;
                    aProperty.ImplementsAccessor = null;
                }
            } else {
                aProject.ReportError(lNotify, OpCode.ConstantExpected, null);
                aProject.HasFatalError = true;
                aProperty.ImplementsAccessor = null;
            }
        }
        // Variance checks on the result type apply only when the declaring type has a generic
        // parameter with a non-zero Variance.
        bool lHasVariance = false;
        for (int i = 0; i < aType.GenericParameterCount; i++) {
            if (aType.GetGenericParameter(i).Variance != 0)
                lHasVariance = true;
        }
        MemberFilter lFilter = MemberFilter.All;
        // The result type is unwrapped from links, resolved if it is still unresolved, and
        // unwrapped again. A failure clears UserData and returns false.
        aProperty.Parameters.ResultType = OverloadResolver.UnwrapLink(aProperty.Parameters.ResultType);
        if (aProperty.Parameters.ResultType != null && aProperty.Parameters.ResultType.Kind == TypeKind.Unresolved) {
            TypeReference lResolved = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)aProperty.Parameters.ResultType);
            if (lResolved == null) {
                aProject.ReportError((ForwardTypeSymbol)aProperty.Parameters.ResultType, OpCode.UnknownIdentifier, aProperty.Parameters.ResultType.DisplayName);
                aProperty.UserData = null;
                return false;
            }
            aProperty.Parameters.ResultType = lResolved;
        }
        aProperty.Parameters.ResultType = OverloadResolver.UnwrapLink(aProperty.Parameters.ResultType);
        if (aProperty.Parameters.ResultType != null && aProperty.Parameters.ResultType.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)aProperty.Parameters.ResultType))
            aProject.HasFatalError = true;
        // The mode given to CheckVariance depends on which specifiers exist: Positional without a
        // read specifier, Result with a read specifier but no write specifier, and Var with both.
        if (lHasVariance && aProperty.Parameters.ResultType != null) {
            if (aProperty.DeclaringScope == null) {
                if (!GenericBinder.CheckVariance(aProject, aContext, aProperty, aProperty.Parameters.ResultType, ParameterModifier.Positional))
                    aProject.HasFatalError = true;
            } else if (aProperty.ImplementedScope == null) {
                if (!GenericBinder.CheckVariance(aProject, aContext, aProperty, aProperty.Parameters.ResultType, ParameterModifier.Result))
                    aProject.HasFatalError = true;
            } else if (!GenericBinder.CheckVariance(aProject, aContext, aProperty, aProperty.Parameters.ResultType, ParameterModifier.Var)) {
                aProject.HasFatalError = true;
            }
        }
        // Each index parameter type is resolved like the result type and written back. Each is
        // checked for variance with its own modifier, even when the type has no variant
        // parameters.
        for (int i = 0; i < aProperty.Parameters.Count; i++) {
            TypeReference lParamType = aProperty.Parameters[i].Type;
            lParamType = OverloadResolver.UnwrapLink(lParamType);
            if (lParamType != null && lParamType.Kind == TypeKind.Unresolved) {
                TypeReference lResolved = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)lParamType);
                if (lResolved == null) {
                    aProject.ReportError((ForwardTypeSymbol)lParamType, OpCode.UnknownIdentifier, ((ForwardTypeSymbol)lParamType).DisplayName);
                    aProperty.UserData = null;
                    return false;
                }
                lParamType = lResolved;
            }
            lParamType = OverloadResolver.UnwrapLink(lParamType);
            aProperty.Parameters[i].Type = lParamType;
            if (!GenericBinder.CheckVariance(aProject, aContext, aProperty, aProperty.Parameters[i].Type, aProperty.Parameters[i].Modifier))
                aProject.HasFatalError = true;
            if (lParamType != null && lParamType.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)lParamType))
                aProject.HasFatalError = true;
        }
        // ValueNode specifiers become holder nodes through BuildPropertyAccessor; a null result
        // clears the specifier and sets HasFatalError.
        if (aProperty.DeclaringScope is ValueNode) {
            aProperty.DeclaringScope = BuildPropertyAccessor(aProject, aContext, aProperty, (ValueNode)aProperty.DeclaringScope, false);
            if (aProperty.DeclaringScope == null)
                aProject.HasFatalError = true;
        }
        if (aProperty.ImplementedScope is ValueNode) {
            aProperty.ImplementedScope = BuildPropertyAccessor(aProject, aContext, aProperty, (ValueNode)aProperty.ImplementedScope, true);
            if (aProperty.ImplementedScope == null)
                aProject.HasFatalError = true;
        }

        // An automatic property, one with no specifiers or with two empty ones while not abstract,
        // gets a private backing field @p_Name of the property type on the same side as the
        // property. A read holder on that field becomes the read specifier, and a write holder is
        // added unless IsAbstract is set. Abstract properties without accessors and indexed
        // properties are reported here, but the field is still created.
        if ((aProperty.DeclaringScope == null && aProperty.ImplementedScope == null)
            || (aProperty.DeclaringScope is EmptyNode && aProperty.ImplementedScope is EmptyNode && aProperty.Attributes != MethodFlags.Abstract)) {
            if (aProperty.Attributes == MethodFlags.Abstract) {
                aProject.ReportError(aProperty, OpCode.AbstractPropertyNeedsAccessors, "");
                aProject.HasFatalError = true;
                aProperty.Attributes = MethodFlags.None;
            }
            if (aProperty.Parameters.Count > 0) {
                aProject.ReportError(aProperty, OpCode.EcIndexPropertiesCannotHaveImplicitVariable, "");
                aProject.HasFatalError = true;
            }
            ItemRecord lStorage = aType.AddField();
            lStorage.Location.CopyFrom(aProperty.Location);
            lStorage.SetName(String.Concat("@p_", aProperty.SourceName), String.Concat("@P_", aProperty.UpperName));
            lStorage.Static = true;
            lStorage.Final = true;
            lStorage.Visibility = MemberVisibility.Private;
            lStorage.IsClassMember = aProperty.IsClassMember;
            lStorage.Sig = aProperty.Parameters.ResultType;
            lStorage.Abstract = aProperty.IsAbstract;
            ExpressionNode lStorageRef;
            if (aProperty.IsClassMember) {
                FieldAccessExpression lAccess = new FieldAccessExpression();
                if (aType.GenericParameterCount != 0)
                    lAccess.Type = aType.SelfType;
                lAccess.Location.CopyFrom(aProperty.Location);
                lAccess.Field = lStorage;
                lStorageRef = lAccess;
            } else {
                ParamRefNode lRef = new ParamRefNode();
                lRef.Instance = new NullExpression();
                lRef.Location.CopyFrom(aProperty.Location);
                lRef.Field = lStorage;
                lStorageRef = lRef;
            }
            ValueHolderNode lReadHolder = new ValueHolderNode();
            lReadHolder.Location.CopyFrom(aProperty.Location);
            lReadHolder.Value = lStorageRef;
            aProperty.DeclaringScope = lReadHolder;
            if (!aProperty.IsAbstract) {
                ValueHolderNode lWriteHolder = new ValueHolderNode();
                lWriteHolder.Location.CopyFrom(aProperty.Location);
                lWriteHolder.Value = lStorageRef;
                aProperty.ImplementedScope = lWriteHolder;
            }
            // A property initializer held in Implements moves to the backing field's Attributes
            // and is cleared, so the check below fires only for properties with explicit
            // specifiers.
            lStorage.Attributes = aProperty.Implements;
            aProperty.Implements = null;
        } else if (aProperty.IsAbstract) {
            aProject.ReportError(aProperty, OpCode.ReadOnlyPropertyNeedsImplicitField, "");
            aProject.HasFatalError = true;
        }
        if (aProperty.Implements != null) {
            aProject.ReportError(aProperty.Implements, OpCode.EcInvalidPropertyInitialization, aProperty.SourceName);
            aProject.HasFatalError = true;
        }
        // An abstract property may only have empty or missing specifiers, and a non-abstract one
        // may have no empty specifier.
        if (aProperty.Attributes == MethodFlags.Abstract) {
            if ((aProperty.DeclaringScope != null && !(aProperty.DeclaringScope is EmptyNode)) || (aProperty.ImplementedScope != null && !(aProperty.ImplementedScope is EmptyNode))) {
                aProject.ReportError(aProperty, OpCode.AbstractPropertyCannotHaveImplementation, "");
                aProject.HasFatalError = true;
            }
        } else if (aProperty.DeclaringScope is EmptyNode || aProperty.ImplementedScope is EmptyNode) {
            aProject.ReportError(aProperty, OpCode.EmptyAccessorRequiresAbstract, "");
            aProject.HasFatalError = true;
        }

        // A read specifier naming GET_Name on Self, or on the type's own SelfType, may name an
        // existing method that serves directly as the getter. A method qualifies when it is
        // declared on aType, has a result not definitely different from the property type, and
        // matches the parameter count, types and modifiers. The first one left becomes
        // ContainingType, renamed get_Name, and no wrapper getter is generated.
        if (aProperty.DeclaringScope is ProcPtrHolderNode) {
            MethodCallNode lReadRef = ((ProcPtrHolderNode)aProperty.DeclaringScope).ProcPtr;
            if (lReadRef.Self.ValueKind == ValueKind.Self || (lReadRef.Self.ValueKind == ValueKind.Type && OverloadResolver.IsSameType(((LocalVariableExpression)lReadRef.Self).Type, aType.SelfType, true))) {
                if (lReadRef.UpperName == String.Concat("GET_", aProperty.UpperName)) {
                    MethodList lGetters = new MethodList();
                    if (aProperty.IsClassMember)
                        aType.GetStaticMethods(lFilter, lReadRef.UpperName, lGetters);
                    else
                        aType.GetMethods(lFilter, lReadRef.UpperName, lGetters);
                    for (int i = lGetters.Count - 1; i >= 0; i--) {
                        MethodSymbol lGetter = lGetters.Get(i);
                        if (!ReferenceEquals(lGetter.Owner, aType)) {
                            lGetters.RemoveAt(i);
                        } else if (lGetter.ResultParameter == null || OverloadResolver.AreDefinitelyDifferent(lGetter.ResultParameter.Sig, aProperty.Parameters.ResultType, null) || lGetter.ParameterCount != aProperty.Parameters.Count) {
                            lGetters.RemoveAt(i);
                        } else {
                            for (int j = 0; j < lGetter.ParameterCount; j++) {
                                if (OverloadResolver.AreDefinitelyDifferent(lGetter.GetParameter(j).Sig, aProperty.Parameters[j].Type, null) || lGetter.GetParameter(j).Modifier != aProperty.Parameters[j].Modifier) {
                                    lGetter = null;
                                    break;
                                }
                            }
                            if (lGetter == null)
                                lGetters.RemoveAt(i);
                        }
                    }
                    if (lGetters.Count != 0) {
                        aProperty.ContainingType = (MethodDefinition)lGetters.Get(0);
                        aProperty.ContainingType.SetName(String.Concat("get_", aProperty.SourceName), String.Concat("GET_", aProperty.UpperName));
                        aProperty.ContainingType.Visibility = aProperty.Visibility;
                        aProperty.ContainingType.IsSpecialName = true;
                        if (aProperty.ContainingType != null && aProperty.ContainingType.Attributes != aProperty.Attributes)
                            aProperty.ContainingType.Attributes = aProperty.Attributes;
                    }
                }
            }
        }

        // The write specifier is matched the same way against SET_Name, using a signature of the
        // property parameters plus a value parameter of the property type and no result. An
        // adopted setter cannot carry a notification, so an ImplementsAccessor is reported there.
        if (aProperty.ImplementedScope is ProcPtrHolderNode) {
            MethodCallNode lWriteRef = ((ProcPtrHolderNode)aProperty.ImplementedScope).ProcPtr;
            if (lWriteRef.Self.ValueKind == ValueKind.Self || (lWriteRef.Self.ValueKind == ValueKind.Type && OverloadResolver.IsSameType(((LocalVariableExpression)lWriteRef.Self).Type, aType.SelfType, true))) {
                if (lWriteRef.UpperName == String.Concat("SET_", aProperty.UpperName)) {
                    MethodList lSetters = new MethodList();
                    if (aProperty.IsClassMember)
                        aType.GetStaticMethods(lFilter, lWriteRef.UpperName, lSetters);
                    else
                        aType.GetMethods(lFilter, lWriteRef.UpperName, lSetters);
                    ItemList lSignature = new ItemList(null);
                    lSignature.CopyFrom(aProperty.Parameters);
                    SymbolDefinition lValueParam = lSignature.AddItem();
                    lValueParam.Type = lSignature.ResultType;
                    lValueParam.Initialize("value", "VALUE");
                    lSignature.ResultType = null;
                    for (int i = lSetters.Count - 1; i >= 0; i--) {
                        MethodSymbol lSetter = lSetters.Get(i);
                        if (!ReferenceEquals(lSetter.Owner, aType)) {
                            lSetters.RemoveAt(i);
                        } else if ((lSetter.ResultParameter != null && lSetter.ResultParameter.Sig != null) || lSetter.ParameterCount != lSignature.Count) {
                            lSetters.RemoveAt(i);
                        } else {
                            for (int j = 0; j < lSetter.ParameterCount; j++) {
                                if (OverloadResolver.AreDefinitelyDifferent(lSetter.GetParameter(j).Sig, lSignature[j].Type, null) || lSetter.GetParameter(j).Modifier != lSignature[j].Modifier) {
                                    lSetter = null;
                                    break;
                                }
                            }
                            if (lSetter == null)
                                lSetters.RemoveAt(i);
                        }
                    }
                    if (lSetters.Count != 0) {
                        aProperty.ExplicitOwner = (MethodDefinition)lSetters.Get(0);
                        aProperty.ExplicitOwner.SetName(String.Concat("set_", aProperty.SourceName), String.Concat("SET_", aProperty.UpperName));
                        aProperty.ExplicitOwner.Visibility = aProperty.Visibility;
                        aProperty.ExplicitOwner.IsSpecialName = true;
                        if (aProperty.ExplicitOwner != null && aProperty.ExplicitOwner.Attributes != aProperty.Attributes)
                            aProperty.ExplicitOwner.Attributes = aProperty.Attributes;
                        if (aProperty.ImplementsAccessor != null) {
                            aProject.ReportError(aProperty.ImplementsAccessor, OpCode.DirectiveNotSupportedHere, "");
                            aProject.HasFatalError = true;
                        }
                    }
                }
            }
        }

        AssignNode lAssign;
        ExpressionNode lBound;
        // Without an adopted getter a new one is generated with the property parameters and the
        // get_Name name. It also takes over the anonymous methods gathered on the property's
        // Getter, which is then cleared. Its location is the read specifier's when that location
        // is valid.
        if (aProperty.DeclaringScope != null && aProperty.ContainingType == null) {
            MethodDefinition lGetter = aType.AddMethod();
            aProperty.ContainingType = lGetter;
            lGetter.AnonymousMethods = aProperty.Getter;
            aProperty.Getter = null;
            lGetter.Location.CopyFrom(aProperty.Location);
            lGetter.IsGenerated = true;
            lGetter.Parameters.CopyFrom(aProperty.Parameters);
            lGetter.SetName(String.Concat("get_", aProperty.SourceName), String.Concat("GET_", aProperty.UpperName));
            if (!aProperty.DeclaringScope.Location.IsValid)
                lGetter.Location.CopyFrom(aProperty.Location);
            else
                lGetter.Location.CopyFrom(aProperty.DeclaringScope.Location);
            lGetter.IsClassMember = aProperty.IsClassMember;
            lGetter.Visibility = aProperty.Visibility;
            lGetter.IsSpecialName = true;
            lGetter.Body = new BlockNode2((ElementBase2)null);
            lGetter.Body.Location.CopyFrom(lGetter.Location);
            // Any other method with the same name, ImplementationIndex 0 and parameters matching
            // under TypeUtils.ParametersMatch makes the generated getter a duplicate. This clears
            // UserData and returns false.
            for (int i = 0; i < aType.MethodCount; i++) {
                MethodDefinition lExisting = aType.GetMethod(i);
                if (!ReferenceEquals(lExisting, lGetter) && lExisting.NameHash == lGetter.NameHash && lExisting.UpperName == lGetter.UpperName && lExisting.ImplementationIndex == 0 && TypeUtils.ParametersMatch(aType.ParentType, lExisting, lGetter, false, true)) {
                    aProject.ReportError(lGetter, OpCode.DuplicateIdentifier, lGetter.SourceName);
                    aProject.HasFatalError = true;
                    aProperty.UserData = null;
                    return false;
                }
            }
            aContext = ScopeContext.Resolve(aContext, aType, lGetter);
            if (!(aProperty.DeclaringScope is EmptyNode)) {
                // For an indexed property, a method reference first collects the named methods:
                // the static ones on a type reference, and both kinds on an instance. When none
                // has exactly the property's parameter count, a call by name is used instead. It
                // carries the reference's generic arguments and no arguments of its own and is
                // bound with BindCall.
                if (aProperty.DeclaringScope is ProcPtrHolderNode) {
                    lAssign = new AssignNode(lGetter.Body);
                    ((BlockNode2)lGetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lGetter.Body.Location);
                    lAssign.Target = new DefaultValueNode();
                    ProcPtrHolderNode lPointer = (ProcPtrHolderNode)aProperty.DeclaringScope;
                    if (aProperty.Parameters.Count > 0) {
                        MethodList lOverloads = new MethodList();
                        if (lPointer.ProcPtr.Self != null && lPointer.ProcPtr.Self.ValueKind == ValueKind.Type) {
                            TypeReference lStaticType = ((LocalVariableExpression)lPointer.ProcPtr.Self).Type;
                            lStaticType.GetStaticMethods(TypeUtils.GetTypeRelation((IScopeInfo)aContext, lStaticType, false), lPointer.ProcPtr.UpperName, lOverloads);
                        } else {
                            TypeReference lSelfType = aProject.GetArgumentType(aContext.CurrentMember, lPointer.ProcPtr.Self);
                            if (lSelfType != null) {
                                lSelfType.GetMethods(TypeUtils.GetTypeRelation((IScopeInfo)aContext, lSelfType, lPointer.ProcPtr.Self.ValueKind == ValueKind.Self), lPointer.ProcPtr.UpperName, lOverloads);
                                lSelfType.GetStaticMethods(TypeUtils.GetTypeRelation((IScopeInfo)aContext, lSelfType, lPointer.ProcPtr.Self.ValueKind == ValueKind.Self), lPointer.ProcPtr.UpperName, lOverloads);
                            }
                        }
                        if (lOverloads.Count > 0) {
                            for (int i = 0; i < lOverloads.Count; i++) {
                                if (lOverloads.Get(i).ParameterCount == aProperty.Parameters.Count) {
                                    lOverloads = null;
                                    break;
                                }
                            }
                            if (lOverloads != null) {
                                CallNode lOverloadCall = new CallNode();
                                lOverloadCall.Location.CopyFrom(lPointer.ProcPtr.Location);
                                lOverloadCall.SetName(lPointer.ProcPtr.SourceName, lPointer.ProcPtr.UpperName);
                                lOverloadCall.TargetType = lPointer.ProcPtr.TargetType;
                                lOverloadCall.Self = lPointer.ProcPtr.Self;
                                lOverloadCall.Arguments.GenericArguments = lPointer.ProcPtr.ArgumentList;
                                if (!CallBinder.BindCall(aProject, aContext, lOverloadCall))
                                    aProject.HasFatalError = true;
                                lAssign.Value = lOverloadCall;
                            }
                        }
                    }
                    // Otherwise the getter calls the named method, passing each index parameter in
                    // order as ArgumentLoad 0, 1 and so on; a property without parameters passes
                    // nothing.
                    if (lAssign.Value == null) {
                        CallNode lDirectCall = new CallNode();
                        lDirectCall.Location.CopyFrom(lAssign.Location);
                        lDirectCall.SourceName = lPointer.ProcPtr.SourceName;
                        lDirectCall.UpperName = lPointer.ProcPtr.UpperName;
                        lDirectCall.CallKind = CallKind.Normal; // the binder dispatches a virtual accessor method (not an inherited one) on self
                        lDirectCall.IsInherited = lPointer.ProcPtr.IsInherited;
                        lDirectCall.Self = lPointer.ProcPtr.Self;
                        lDirectCall.TargetType = lPointer.ProcPtr.TargetType; // the type the reference was found on, as the overload call's
                        for (int i = 0; i < aProperty.Parameters.Count; i++) {
                            ArgumentLoad lLoad = new ArgumentLoad();
                            lLoad.Location.CopyFrom(lAssign.Location);
                            lLoad.Index = i;
                            lDirectCall.Arguments.Add().Value = lLoad;
                        }
                        lAssign.Value = lDirectCall;
                    }
                } else if (aProperty.DeclaringScope is ProcHolderNode) {
                    lAssign = new AssignNode(lGetter.Body);
                    ((BlockNode2)lGetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lGetter.Body.Location);
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lGetter.Body.Location.Line);
                    lAssign.Value = ((ProcHolderNode)aProperty.DeclaringScope).Proc;
                } else {
                    lAssign = new AssignNode(lGetter.Body);
                    ((BlockNode2)lGetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lGetter.Body.Location);
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lGetter.Body.Location.Line);
                    lAssign.Target = new DefaultValueNode();
                    lAssign.Target.Location.CopyFrom(lAssign.Location);
                    lAssign.Value = ((ValueHolderNode)aProperty.DeclaringScope).Value;
                }
                // Target and value are bound in the getter's context and written back; a bind
                // failure clears UserData and returns false.
                lBound = lAssign.Target;
                if (!CallBinder.BindExpression(aProject, aContext, lBound)) {
                    aProperty.UserData = null;
                    return false;
                }
                lAssign.Target = lBound;
                lBound = lAssign.Value;
                if (!CallBinder.BindExpression(aProject, aContext, lBound)) {
                    aProperty.UserData = null;
                    return false;
                }
                lAssign.Value = lBound;
                // A getter whose bound value calls the getter itself, with no Self, with Self, or
                // with a type reference, is reported as EcVariableNotInitializedYet.
                if (lBound.ValueKind == ValueKind.Call && ReferenceEquals(((CallNode)lBound).Method, lGetter)) {
                    CallNode lSelfCall = (CallNode)lBound;
                    if (lSelfCall.Self == null || lSelfCall.Self.ValueKind == ValueKind.Self || lSelfCall.Self.ValueKind == ValueKind.Type) {
                        aProject.ReportError(aProperty.DeclaringScope, OpCode.EcVariableNotInitializedYet, ((ProcPtrHolderNode)aProperty.DeclaringScope).ProcPtr.SourceName);
                        aProject.HasFatalError = true;
                    }
                }
            }
            // Closures are built only at this point, after the getter body exists.
            if (lGetter.AnonymousMethods != null && lGetter.AnonymousMethods.Count > 0) {
                aContext = ScopeContext.Resolve(aContext, aType, lGetter);
                LambdaRewriter.CreateClosureMethods(aProject, aContext, aType, lGetter);
            }
        }

        // A setter is generated like the getter when there is a write specifier and no adopted
        // setter. It gets the property parameters plus a trailing value parameter of the property
        // type, no result and the name set_Name, and goes through the same duplicate check.
        if (aProperty.ImplementedScope != null && aProperty.ExplicitOwner == null) {
            MethodDefinition lSetter = aType.AddMethod();
            aProperty.ExplicitOwner = lSetter;
            lSetter.IsGenerated = true;
            lSetter.Parameters.CopyFrom(aProperty.Parameters);
            lSetter.Location.CopyFrom(aProperty.Location);
            SymbolDefinition lValueParam = lSetter.Parameters.AddItem();
            lValueParam.Type = aProperty.Parameters.ResultType;
            lValueParam.Initialize("value", "VALUE");
            lSetter.Parameters.ResultType = null;
            lSetter.SetName(String.Concat("set_", aProperty.SourceName), String.Concat("SET_", aProperty.UpperName));
            if (!aProperty.ImplementedScope.Location.IsValid)
                lSetter.Location.CopyFrom(aProperty.Location);
            else
                lSetter.Location.CopyFrom(aProperty.ImplementedScope.Location);
            lSetter.IsClassMember = aProperty.IsClassMember;
            lSetter.Visibility = aProperty.Visibility;
            lSetter.Body = new BlockNode2((ElementBase2)null);
            lSetter.IsSpecialName = true;
            lSetter.Body.Location.CopyFrom(aProperty.Location);
            lSetter.Body.Location.CopyFrom(lSetter.Location);
            for (int i = 0; i < aType.MethodCount; i++) {
                MethodDefinition lExisting = aType.GetMethod(i);
                if (!ReferenceEquals(lExisting, lSetter) && lExisting.NameHash == lSetter.NameHash && lExisting.UpperName == lSetter.UpperName && lExisting.ImplementationIndex == 0 && TypeUtils.ParametersMatch(aType.ParentType, lExisting, lSetter, false, true)) {
                    aProject.ReportError(lSetter, OpCode.DuplicateIdentifier, lSetter.SourceName);
                    aProject.HasFatalError = true;
                    aProperty.UserData = null;
                    return false;
                }
            }
            if (!(aProperty.ImplementedScope is EmptyNode)) {
                // A method reference is called with each index parameter and then the value, and
                // the statement has no target. Example: one index parameter gives ArgumentLoad 0
                // and 1.
                if (aProperty.ImplementedScope is ProcPtrHolderNode) {
                    lAssign = new AssignNode(lSetter.Body);
                    ((BlockNode2)lSetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lSetter.Body.Location);
                    lAssign.Target = null;
                    MethodCallNode lWriteRef = ((ProcPtrHolderNode)aProperty.ImplementedScope).ProcPtr;
                    CallNode lCall = new CallNode();
                    lCall.IsInherited = lWriteRef.IsInherited;
                    lCall.Location.CopyFrom(lAssign.Location);
                    lCall.SourceName = lWriteRef.SourceName;
                    lCall.UpperName = lWriteRef.UpperName;
                    lCall.CallKind = CallKind.Normal;
                    lCall.Self = lWriteRef.Self;
                    ArgumentLoad lLoad;
                    for (int i = 0; i < aProperty.Parameters.Count; i++) {
                        lLoad = new ArgumentLoad();
                        lLoad.Location.CopyFrom(lAssign.Location);
                        lLoad.Index = i;
                        lCall.Arguments.Add().Value = lLoad;
                    }
                    lLoad = new ArgumentLoad();
                    lLoad.Location.CopyFrom(lAssign.Location);
                    lLoad.Index = aProperty.Parameters.Count;
                    lCall.Arguments.Add().Value = lLoad;
                    lAssign.Value = lCall;
                } else if (aProperty.ImplementedScope is ProcHolderNode) {
                    lAssign = new AssignNode(lSetter.Body);
                    ((BlockNode2)lSetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lSetter.Body.Location);
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lSetter.Body.Location.Line);
                    lAssign.Value = ((ProcHolderNode)aProperty.ImplementedScope).Proc;
                } else {
                    lAssign = new AssignNode(lSetter.Body);
                    ((BlockNode2)lSetter.Body).Add(lAssign);
                    lAssign.Location.CopyFrom(lSetter.Body.Location);
                    lAssign.SourceLine = ((Session)aType.Session).Document.GetLine(lSetter.Body.Location.Line);
                    ArgumentLoad lValueLoad = new ArgumentLoad();
                    lAssign.Value = lValueLoad;
                    lValueLoad.Location.CopyFrom(lAssign.Location);
                    lValueLoad.Index = aProperty.Parameters.Count;
                    lAssign.Target = ((ValueHolderNode)aProperty.ImplementedScope).Value;
                }
                // The setter's target and value are bound in the setter's context, with the same
                // failure handling as the getter.
                aContext = ScopeContext.Resolve(aContext, aType, lSetter);
                if (lAssign.Target != null) {
                    lBound = lAssign.Target;
                    if (!CallBinder.BindExpression(aProject, aContext, lBound)) {
                        aProperty.UserData = null;
                        return false;
                    }
                    lAssign.Target = lBound;
                }
                lBound = lAssign.Value;
                if (!CallBinder.BindExpression(aProject, aContext, lBound)) {
                    aProperty.UserData = null;
                    return false;
                }
                lAssign.Value = lBound;
                // A setter whose bound value calls the setter itself, with no Self, with Self, or
                // with a type reference, is reported.
                if (lBound.ValueKind == ValueKind.Call && ReferenceEquals(((CallNode)lBound).Method, lSetter)) {
                    CallNode lSelfCall = (CallNode)lBound;
                    if (lSelfCall.Self == null || lSelfCall.Self.ValueKind == ValueKind.Self || lSelfCall.Self.ValueKind == ValueKind.Type) {
                        aProject.ReportError(aProperty.DeclaringScope, OpCode.UnknownIdentifier, ((ProcPtrHolderNode)aProperty.ImplementedScope).ProcPtr.SourceName);
                        aProject.HasFatalError = true;
                    }
                }
                // A notification needs an instance setter. SplitNotifyExpression yields the notify
                // call, which is appended after the store, and an optional prefix, which is
                // inserted at the front. For a store into a target, BuildChangeCondition may
                // return a condition. If it does, the whole body moves under an ExprNodeC with
                // that condition, so the store and the notification run only when it holds.
                if (aProperty.ImplementsAccessor != null) {
                    ExpressionNode lPrefix;
                    ExpressionNode lNotifyCall;
                    if (lSetter.IsClassMember) {
                        aProject.ReportError(aProperty.ImplementsAccessor, OpCode.DirectiveNotSupportedHere, "");
                        aProject.HasFatalError = true;
                    } else if (!GenericBinder.SplitNotifyExpression(aProject, aContext, aType, aProperty.ImplementsAccessor, aProperty.ImplementsAccessor, out lPrefix, out lNotifyCall)) {
                        aProject.HasFatalError = true;
                    } else {
                        AssignNode lNotify = new AssignNode(lSetter.Body);
                        ((BlockNode2)lSetter.Body).Add(lNotify);
                        lNotify.Value = lNotifyCall;
                        if (lPrefix != null) {
                            lNotify = new AssignNode(lSetter.Body);
                            ((BlockNode2)lSetter.Body).InsertChild(lNotify, 0);
                            lNotify.Value = lPrefix;
                        }
                        if (lAssign.Target != null) {
                            ExprNodeC lGuard = new ExprNodeC(null);
                            aContext = ScopeContext.Resolve(aContext, aType, lSetter);
                            lGuard.Condition = GenericBinder.BuildChangeCondition(aProject, aContext, lAssign.Value, lAssign.Target);
                            if (lGuard.Condition != null) {
                                lGuard.Body = (BlockNode2)lSetter.Body;
                                lGuard.Body.Parent = lGuard;
                                lSetter.Body = new BlockNode2((ElementBase2)null);
                                ((BlockNode2)lSetter.Body).Add(lGuard);
                            }
                        }
                    }
                }
            } else if (aProperty.ImplementsAccessor != null) {
                aProject.ReportError(aProperty.ImplementsAccessor, OpCode.DirectiveNotSupportedHere, "");
                aProject.HasFatalError = true;
            }
        }

        // An unspecified getter or setter accessibility takes the property's visibility.
        if (aProperty.Accessibility == Visibility.Unspecified)
            aProperty.Accessibility = aProperty.Visibility;
        if (aProperty.SetterAccessibility == Visibility.Unspecified)
            aProperty.SetterAccessibility = aProperty.Visibility;
        bool lMovedToMeta = false;
        // The getter takes the property's static-ness, attributes, override flag, getter
        // accessibility and documentation, and any GetterBody is appended to its AccessorBody.
        // BindGenericOverride may move the getter to another declaring type, which is recorded in
        // lMovedToMeta.
        if (aProperty.ContainingType != null) {
            aProperty.ContainingType.IsStatic = aProperty.IsStatic;
            aProperty.ContainingType.Attributes = aProperty.Attributes;
            aProperty.ContainingType.IsOverride = aProperty.IsOverride;
            aProperty.ContainingType.Visibility = aProperty.Accessibility;
            aProperty.ContainingType.Documentation = aProperty.Documentation;
            if (aProperty.ContainingType.AccessorBody == null)
                aProperty.ContainingType.AccessorBody = aProperty.GetterBody;
            else if (aProperty.GetterBody != null)
                aProperty.ContainingType.AccessorBody.AppendChildren(aProperty.GetterBody);
            aProperty.GetterBody = null;
            MetaClassBuilder.BindGenericOverride(aProject, aContext, aType, aProperty.ContainingType);
            lMovedToMeta = lMovedToMeta || !ReferenceEquals(aProperty.ContainingType.DeclaringType, aType);
        } else if (aProperty.GetterBody != null && aProperty.GetterBody.Count > 0) {
            aProject.ReportError(aProperty.GetterBody[0].Location, OpCode.AccessorBodyWithoutAccessor, "");
            aProject.HasFatalError = true;
        }
        // The setter is handled the same way as the getter, using SetterAccessibility and
        // SetterBody.
        if (aProperty.ExplicitOwner != null) {
            aProperty.ExplicitOwner.IsStatic = aProperty.IsStatic;
            aProperty.ExplicitOwner.Attributes = aProperty.Attributes;
            aProperty.ExplicitOwner.IsOverride = aProperty.IsOverride;
            aProperty.ExplicitOwner.Visibility = aProperty.SetterAccessibility;
            aProperty.ExplicitOwner.Documentation = aProperty.Documentation;
            if (aProperty.ExplicitOwner.AccessorBody == null)
                aProperty.ExplicitOwner.AccessorBody = aProperty.SetterBody;
            else if (aProperty.SetterBody != null)
                aProperty.ExplicitOwner.AccessorBody.AppendChildren(aProperty.SetterBody);
            aProperty.SetterBody = null;
            MetaClassBuilder.BindGenericOverride(aProject, aContext, aType, aProperty.ExplicitOwner);
            lMovedToMeta = lMovedToMeta || !ReferenceEquals(aProperty.ExplicitOwner.DeclaringType, aType);
        } else if (aProperty.SetterBody != null && aProperty.SetterBody.Count > 0) {
            aProject.ReportError(aProperty.SetterBody[0].Location, OpCode.AccessorBodyWithoutAccessor, "");
            aProject.HasFatalError = true;
        }

        // When an accessor of a class property moved to another type, a matching instance property
        // is added to MetaClassType, pointing at the moved accessors. The original property then
        // points at the method on aType whose OriginalMethod is the moved one, or at null when
        // there is none. lMethodCount is read once, before both searches.
        if (lMovedToMeta && aProperty.IsClassMember) {
            PropertyDefinition lMetaProperty = aType.MetaClassType.AddProperty();
            lMetaProperty.Visibility = aProperty.Visibility;
            lMetaProperty.IsClassMember = false;
            lMetaProperty.ContainingType = aProperty.ContainingType;
            lMetaProperty.ExplicitOwner = aProperty.ExplicitOwner;
            lMetaProperty.SetName(aProperty.SourceName, aProperty.UpperName);
            lMetaProperty.IsStatic = aProperty.IsStatic;
            lMetaProperty.Attributes = aProperty.Attributes;
            lMetaProperty.Parameters.CopyFrom(aProperty.Parameters);
            MethodDefinition lMoved;
            int lMethodCount = aType.MethodCount;
            if (aProperty.ContainingType != null) {
                lMoved = aProperty.ContainingType;
                aProperty.ContainingType = null;
                for (int i = 0; i < lMethodCount; i++) {
                    if (ReferenceEquals(aType.GetMethod(i).OriginalMethod, lMoved)) {
                        aProperty.ContainingType = aType.GetMethod(i);
                        break;
                    }
                }
            }
            if (aProperty.ExplicitOwner != null) {
                lMoved = aProperty.ExplicitOwner;
                aProperty.ExplicitOwner = null;
                for (int i = 0; i < lMethodCount; i++) {
                    if (ReferenceEquals(aType.GetMethod(i).OriginalMethod, lMoved)) {
                        aProperty.ExplicitOwner = aType.GetMethod(i);
                        break;
                    }
                }
            }
        }

        // A warning is issued when no attached accessor keeps the property's visibility. Example:
        // a public property with a private getter and a protected setter is warned about, but one
        // with a public getter is not.
        if (aProperty.ContainingType != null && aProperty.ExplicitOwner != null) {
            if (aProperty.Accessibility != aProperty.Visibility && aProperty.SetterAccessibility != aProperty.Visibility)
                aProject.ReportIssue(aProperty, ElementType.EwAtLeastOnePropertyAccessorMustMatch, aProperty.SourceName);
        } else if (aProperty.ContainingType != null && aProperty.Accessibility != aProperty.Visibility) {
            aProject.ReportIssue(aProperty, ElementType.EwAtLeastOnePropertyAccessorMustMatch, aProperty.SourceName);
        } else if (aProperty.ImplementedScope != null && aProperty.SetterAccessibility != aProperty.Visibility) {
            aProject.ReportIssue(aProperty, ElementType.EwAtLeastOnePropertyAccessorMustMatch, aProperty.SourceName);
        }
        // The first virtual property sets DefaultPropertyName; a later virtual property with a
        // different name reports DuplicateDefaultPropertyName.
        if (aProperty.IsVirtual) {
            if (aType.DefaultPropertyName == null) {
                aType.DefaultPropertyName = aProperty.SourceName;
            } else if (aType.DefaultPropertyName != aProperty.SourceName) {
                aProject.ReportError(aProperty, OpCode.DuplicateDefaultPropertyName, aType.DefaultPropertyName);
                aProject.HasFatalError = true;
            }
        }
        // UserData is cleared and then reused as a report-once mark. When another property shares
        // the name and only one of the two is indexed, the parameterless one gets
        // EcIndexPropertiesMustHaveParameters once, and its UserData is set to itself. A property
        // left marked this way makes a later call for it return at once.
        aProperty.UserData = null;
        for (int i = 0; i < aType.PropertyCount; i++) {
            PropertyDefinition lOther = aType.GetProperty(i);
            if (!ReferenceEquals(lOther, aProperty) && lOther.NameHash == aProperty.NameHash && lOther.UpperName == aProperty.UpperName && (lOther.ParameterCount == 0) != (aProperty.ParameterCount == 0)) {
                if (lOther.ParameterCount == 0) {
                    if (lOther.UserData != (object)lOther)
                        aProject.ReportError(lOther.Location, OpCode.EcIndexPropertiesMustHaveParameters, "");
                    lOther.UserData = lOther;
                    aProject.HasFatalError = true;
                } else {
                    if (aProperty.UserData != (object)aProperty)
                        aProject.ReportError(aProperty.Location, OpCode.EcIndexPropertiesMustHaveParameters, "");
                    aProperty.UserData = aProperty;
                    aProject.HasFatalError = true;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Resolves and checks a method's signature and finishes special kinds of method. Result and
    /// parameter types are resolved and validated, and they are checked for variance and, in
    /// exported types, for accessibility; params and array types are checked too. An operator is
    /// checked against its signature rules and renamed to its op_ name, and a finalizer body is
    /// followed by a call to the inherited Finalize. Most errors set HasFatalError and go on, while
    /// signature errors return false.
    /// </summary>
    internal static bool ResolveOperatorBody(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, MethodDefinition aMethod) {
        TypeReference lType;
        bool lHasArray = false;
        bool lHasVariance = false;
        for (int i = 0; i < aType.GenericParameterCount; i++) {
            if (aType.GetGenericParameter(i).Variance != 0)
                lHasVariance = true;
        }
        // BeginInvoke and EndInvoke of a delegate type are not checked for variance.
        if (aType.IsDelegate) {
            if (aMethod.UpperName == "BEGININVOKE" || aMethod.UpperName == "ENDINVOKE")
                lHasVariance = false;
        }
        aContext = ScopeContext.Resolve(aContext, aType, aMethod);
        lType = aMethod.Parameters.ResultType;
        if (lType != null && lType.Kind == TypeKind.Link)
            lType = OverloadResolver.UnwrapLink(lType);
        // An unresolved result type is resolved in the method's context; a failure is reported at
        // the method's location and sets HasFatalError.
        if (lType != null && lType.Kind == TypeKind.Unresolved) {
            lType = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)lType);
            if (lType == null) {
                aProject.ReportError((ForwardTypeSymbol)aMethod.Parameters.ResultType, OpCode.UnknownIdentifier, ((ForwardTypeSymbol)aMethod.Parameters.ResultType).DisplayName).Location.CopyFrom(aMethod.Location);
                aProject.HasFatalError = true;
            }
            lType = OverloadResolver.UnwrapLink(lType);
        } else {
            lType = OverloadResolver.UnwrapLink(lType);
        }
        aMethod.Parameters.ResultType = lType;
        if (aProject.IsArrayLike(lType))
            lHasArray = true;
        if (lType != null && lType.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)aMethod.Parameters.ResultType))
            aProject.HasFatalError = true;
        // A Void result counts as no result for the variance check, while the stored ResultType
        // keeps Void.
        if (ReferenceEquals(lType, aProject.VoidType))
            lType = null;
        if (lHasVariance && lType != null && !GenericBinder.CheckVariance(aProject, aContext, aMethod, lType, ParameterModifier.Result))
            aProject.HasFatalError = true;
        // In an exported type, a result type less visible than the method is reported, and a class
        // result type is marked exported.
        if (aType.IsExported && aMethod.Parameters.ResultType != null && !GenericBinder.IsVisibleEnough(aMethod.Parameters.ResultType, GenericBinder.CreateVisibilityRef(aMethod.DeclaringType, aMethod.Visibility))) {
            if (aMethod.Parameters.ResultType.Kind == TypeKind.Class)
                ((ClassSymbol)aMethod.Parameters.ResultType).IsExported = true;
            aProject.ReportError(aMethod, OpCode.InconsistentAccessibility, String.Concat(TypeUtils.GetDisplayTypeName(aType), "|", TypeUtils.GetDisplayTypeName(aMethod.Parameters.ResultType)));
            aProject.HasFatalError = true;
        }

        // lSelfType is the type as seen from inside itself: for a generic type an instance over
        // its own generic parameters, otherwise aType. The conversion operator checks compare
        // against it.
        TypeReference lSelfType;
        if (aType.GenericParameterCount > 0) {
            TypeReference[] lArguments = new TypeReference[aType.GenericParameterCount];
            for (int i = lArguments.Length - 1; i >= 0; i--)
                lArguments[i] = aType.GetGenericParameter(i);
            lSelfType = aProject.MakeGenericInstance(aType, lArguments);
        } else {
            lSelfType = aType;
        }

        // Each parameter type is resolved the same way as the result type, and a null type skips
        // the remaining checks for that parameter.
        for (int i = 0; i < aMethod.Parameters.Count; i++) {
            lType = aMethod.Parameters[i].Type;
            if (lType == null)
                continue;
            if (lType.Kind == TypeKind.Link)
                aMethod.Parameters[i].Type = lType = OverloadResolver.UnwrapLink(lType);
            if (lType != null && lType.Kind == TypeKind.Unresolved) {
                lType = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)aMethod.Parameters[i].Type);
                if (lType == null) {
                    aProject.ReportError((ForwardTypeSymbol)aMethod.Parameters[i].Type, OpCode.UnknownIdentifier, ((ForwardTypeSymbol)aMethod.Parameters[i].Type).DisplayName);
                    aProject.HasFatalError = true;
                }
            }
            lType = OverloadResolver.UnwrapLink(lType);
            aMethod.Parameters[i].Type = lType;
            if (lType == null)
                continue;
            if (lType.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)lType))
                aProject.HasFatalError = true;
            if (lHasVariance && !GenericBinder.CheckVariance(aProject, aContext, aMethod, lType, aMethod.Parameters[i].Modifier))
                aProject.HasFatalError = true;
            if (aProject.IsArrayLike(lType))
                lHasArray = true;
            if (aType.IsExported && lType != null && !GenericBinder.IsVisibleEnough(lType, GenericBinder.CreateVisibilityRef(aMethod.DeclaringType, aMethod.Visibility))) {
                if (lType.Kind == TypeKind.Class)
                    ((ClassSymbol)lType).IsExported = true;
                aProject.ReportError(aMethod, OpCode.InconsistentAccessibility, String.Concat(TypeUtils.GetDisplayTypeName(aType), "|", TypeUtils.GetDisplayTypeName(lType)));
                aProject.HasFatalError = true;
            }
            // A parameter with IsLocked set must have a dynamic array type.
            if (aMethod.Parameters[i].IsLocked && aMethod.Parameters[i].Type.Kind != TypeKind.DynamicArray) {
                aProject.ReportError(aMethod, OpCode.InvalidParamsParameterType, "");
                aProject.HasFatalError = true;
            }
        }

        // Method generic parameters are validated only once, guarded by GenericsValidated. A
        // method type parameter with the same NameHash and Key as one of the type's own generic
        // parameters is a duplicate and sets HasInvalidGenerics.
        if (aMethod.GenericParameterCount != 0 && !aMethod.GenericsValidated) {
            aMethod.GenericsValidated = true;
            TypeValidator.ValidateMethodParameters(aProject, aContext, aMethod);
            for (int i = 0; i < aMethod.GenericParameterCount; i++) {
                int lHash = aMethod.GetGenericParameter(i).NameHash;
                string lKey = aMethod.GetGenericParameter(i).Key;
                for (int j = aType.GenericParameterCount - 1; j >= 0; j--) {
                    if (aType.GetGenericParameter(j).NameHash == lHash && aType.GetGenericParameter(j).Key == lKey) {
                        aProject.ReportError(aMethod, OpCode.DuplicateIdentifier, aMethod.GetGenericParameter(i).DisplayName);
                        aMethod.HasInvalidGenerics = true;
                        aProject.HasFatalError = true;
                    }
                }
            }
        }
        // ArrayParameterNotSupported is reported once per method, and ArrayErrorReported records
        // that it was.
        if (lHasArray && !aMethod.ArrayErrorReported) {
            aProject.ReportError(aMethod, OpCode.ArrayParameterNotSupported, "");
            aMethod.ArrayErrorReported = true;
            aProject.HasFatalError = true;
        }

        // An operator method not yet marked special is identified by its upper-case name minus the
        // first three characters. Example: a remainder of ADD is the binary Add operator, and
        // EQUAL is a comparison. An unknown remainder reports EcOperatorInvalidName and returns
        // false. IsSpecialName is set once the checks pass, so a second call skips this block.
        if (aMethod.Kind == MethodKind2.Operator && !aMethod.IsSpecialName) {
            string lOperator = aMethod.UpperName.Substring(3);
            bool lIsBinary = false;
            bool lIsComparison = false;
            BinaryOperator lBinary = BinaryOperator.Add;
            UnaryOperator lUnary = UnaryOperator.Assigned;
            switch (lOperator) {
                case "PLUS": lIsBinary = false; lUnary = UnaryOperator.Plus; break;
                case "MINUS": lIsBinary = false; lUnary = UnaryOperator.Minus; break;
                case "BITWISENOT": lIsBinary = false; lUnary = UnaryOperator.BitwiseNot; break;
                case "INCREMENT": lIsBinary = false; lUnary = UnaryOperator.Increment; break;
                case "DECREMENT": lIsBinary = false; lUnary = UnaryOperator.Decrement; break;
                case "IMPLICIT": lIsBinary = false; lUnary = UnaryOperator.Implicit; break;
                case "EXPLICIT": lIsBinary = false; lUnary = UnaryOperator.Explicit; break;
                case "ADD": lIsBinary = true; lBinary = BinaryOperator.Add; break;
                case "SUBTRACT": lIsBinary = true; lBinary = BinaryOperator.Subtract; break;
                case "MULTIPLY": lIsBinary = true; lBinary = BinaryOperator.Multiply; break;
                case "DIVIDE": lIsBinary = true; lBinary = BinaryOperator.Divide; break;
                case "MODULUS": lIsBinary = true; lBinary = BinaryOperator.Modulus; break;
                case "BITWISEAND": lIsBinary = true; lBinary = BinaryOperator.BitwiseAnd; break;
                case "BITWISEOR": lIsBinary = true; lBinary = BinaryOperator.BitwiseOr; break;
                case "BITWISEXOR": lIsBinary = true; lBinary = BinaryOperator.BitwiseXor; break;
                case "SHIFTLEFT": lIsBinary = true; lBinary = BinaryOperator.ShiftLeft; break;
                case "SHIFTRIGHT": lIsBinary = true; lBinary = BinaryOperator.ShiftRight; break;
                case "EQUAL": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.Equal; break;
                case "NOTEQUAL": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.NotEqual; break;
                case "LESS": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.Less; break;
                case "LESSOREQUAL": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.LessOrEqual; break;
                case "GREATER": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.Greater; break;
                case "GREATEROREQUAL": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.GreaterOrEqual; break;
                case "IN": lIsBinary = true; lIsComparison = true; lBinary = BinaryOperator.In; break;
                default:
                    aProject.ReportError(aMethod, OpCode.EcOperatorInvalidName, aMethod.SourceName.Substring(3));
                    return false;
            }
            // An implicit or explicit conversion takes exactly one by-value parameter, and either
            // that parameter or the result must be the type itself. Neither side may be an
            // interface, and no conversion may already exist under TypeReference.ConversionExists.
            // An explicit one is also refused when a conversion exists with the arguments in the
            // other order.
            if (!lIsBinary && (lUnary == UnaryOperator.Implicit || lUnary == UnaryOperator.Explicit)) {
                if (aMethod.Parameters.Count != 1 || aMethod.Parameters[0].Modifier != ParameterModifier.Default
                    || (!OverloadResolver.IsSameType(aMethod.Parameters.ResultType, lSelfType, false) && !OverloadResolver.IsSameType(aMethod.Parameters[0].Type, lSelfType, false))) {
                    aProject.ReportError(aMethod, OpCode.EcOperatorInvalidSignature, "");
                    return false;
                }
                if (aMethod.Parameters[0].Type.IsInterface) {
                    aProject.ReportError(aMethod, OpCode.ConversionWithInterface, TypeUtils.GetDisplayTypeName(aMethod.Parameters[0].Type));
                    return false;
                }
                if (aMethod.Parameters.ResultType.IsInterface) {
                    aProject.ReportError(aMethod, OpCode.ConversionWithInterface, TypeUtils.GetDisplayTypeName(aMethod.Parameters.ResultType));
                    return false;
                }
                if (TypeReference.ConversionExists(aMethod.Parameters.ResultType, aMethod.Parameters[0].Type, null)) {
                    aProject.ReportError(aMethod, OpCode.EcImplicitConversionAlreadyExists, String.Concat(TypeUtils.GetDisplayTypeName(aMethod.Parameters[0].Type), "|", TypeUtils.GetDisplayTypeName(aMethod.Parameters.ResultType)));
                    return false;
                }
                if (lUnary == UnaryOperator.Explicit && TypeReference.ConversionExists(aMethod.Parameters[0].Type, aMethod.Parameters.ResultType, null)) {
                    aProject.ReportError(aMethod, OpCode.ExplicitConversionAlreadyExists, String.Concat(TypeUtils.GetDisplayTypeName(aMethod.Parameters[0].Type), "|", TypeUtils.GetDisplayTypeName(aMethod.Parameters.ResultType)));
                    return false;
                }
            } else {
                // Other operators take one parameter, or two when binary, all passed by value.
                // Comparisons must return Boolean, and shift operators need an integer type as
                // their second parameter.
                if (aMethod.Parameters.Count != (lIsBinary ? 2 : 1) || aMethod.Parameters[0].Modifier != ParameterModifier.Default
                    || (lIsBinary && aMethod.Parameters[1].Modifier != ParameterModifier.Default)
                    || (lIsComparison && !OverloadResolver.IsSameType(aMethod.Parameters.ResultType, aProject.FBooleanTypeDef, false))) {
                    aProject.ReportError(aMethod, OpCode.EcOperatorInvalidSignature, "");
                    return false;
                }
                if (lIsBinary && (lBinary == BinaryOperator.ShiftLeft || lBinary == BinaryOperator.ShiftRight)) {
                    if (aMethod.Parameters[1].Type == null || !TypeUtils.IsIntegerTypeCode(aMethod.Parameters[1].Type.TypeCode)) {
                        aProject.ReportError(aMethod, OpCode.EcIntegerTypeExpectedForShiftOperatorOverload, "");
                        return false;
                    }
                }
            }
            aMethod.IsSpecialName = true;
            if (lIsBinary) {
                if (aMethod.Parameters[1].Modifier != ParameterModifier.Default) {
                    aProject.ReportError(aMethod, OpCode.EcOperatorInvalidSignature, "");
                    return false;
                }
                // The operator is renamed to its op_ name, for example Add to op_Addition and
                // Equal to op_Equality; IntDivide and Divide both become op_Division.
                switch (lBinary) {
                    case BinaryOperator.Add: aMethod.SetName("op_Addition", "OP_ADDITION"); break;
                    case BinaryOperator.Subtract: aMethod.SetName("op_Subtraction", "OP_SUBTRACTION"); break;
                    case BinaryOperator.Multiply: aMethod.SetName("op_Multiply", "OP_MULTIPLY"); break;
                    case BinaryOperator.IntDivide:
                    case BinaryOperator.Divide: aMethod.SetName("op_Division", "OP_DIVISION"); break;
                    case BinaryOperator.Modulus: aMethod.SetName("op_Modulus", "OP_MODULUS"); break;
                    case BinaryOperator.BitwiseAnd: aMethod.SetName("op_BitwiseAnd", "OP_BITWISEAND"); break;
                    case BinaryOperator.BitwiseOr: aMethod.SetName("op_BitwiseOr", "OP_BITWISEOR"); break;
                    case BinaryOperator.BitwiseXor: aMethod.SetName("op_ExclusiveOr", "OP_EXCLUSIVEOR"); break;
                    case BinaryOperator.ShiftLeft: aMethod.SetName("op_LeftShift", "OP_LEFTSHIFT"); break;
                    case BinaryOperator.ShiftRight: aMethod.SetName("op_RightShift", "OP_RIGHTSHIFT"); break;
                    case BinaryOperator.Equal: aMethod.SetName("op_Equality", "OP_EQUALITY"); break;
                    case BinaryOperator.NotEqual: aMethod.SetName("op_Inequality", "OP_INEQUALITY"); break;
                    case BinaryOperator.Less: aMethod.SetName("op_LessThan", "OP_LESSTHAN"); break;
                    case BinaryOperator.LessOrEqual: aMethod.SetName("op_LessThanOrEqual", "OP_LESSTHANOREQUAL"); break;
                    case BinaryOperator.Greater: aMethod.SetName("op_GreaterThan", "OP_GREATERTHAN"); break;
                    case BinaryOperator.GreaterOrEqual: aMethod.SetName("op_GreaterThanOrEqual", "OP_GREATERTHANOREQUAL"); break;
                    case BinaryOperator.In: aMethod.SetName("op_In", "OP_IN"); break;
                }
            } else {
                switch (lUnary) {
                    case UnaryOperator.Plus: aMethod.SetName("op_UnaryPlus", "OP_UNARYPLUS"); break;
                    case UnaryOperator.Minus: aMethod.SetName("op_UnaryNegation", "OP_UNARYNEGATION"); break;
                    case UnaryOperator.BitwiseNot: aMethod.SetName("op_OnesComplement", "OP_ONESCOMPLEMENT"); break;
                    case UnaryOperator.Increment: aMethod.SetName("op_Increment", "OP_INCREMENT"); break;
                    case UnaryOperator.Decrement: aMethod.SetName("op_Decrement", "OP_DECREMENT"); break;
                    case UnaryOperator.Implicit: aMethod.SetName("op_Implicit", "OP_IMPLICIT"); break;
                    case UnaryOperator.Explicit: aMethod.SetName("op_Explicit", "OP_EXPLICIT"); break;
                }
            }
        }

        // A finalizer with a body on a real source line gets a PairNode whose Statement is the old
        // body and whose Second assigns a direct inherited call to the parent type's parameterless
        // FINALIZE. When the parent has none, an internal error is reported and false returned,
        // with the body already replaced.
        if (aMethod.Kind == MethodKind2.Finalizer && aMethod.Body != null && aMethod.Body.Location.Line != 0) {
            PairNode lTry = new PairNode(null);
            lTry.Statement = aMethod.Body;
            if (lTry.Statement != null)
                lTry.Statement.Parent = lTry;
            aMethod.Body = lTry;
            AssignNode lFinally = new AssignNode(lTry);
            lTry.Second = lFinally;
            lTry.Second.Location.CopyFrom(lTry.Location);
            CallNode lInherited = new CallNode();
            lInherited.Location.CopyFrom(lTry.Second.Location);
            lFinally.Value = lInherited;
            lInherited.CallKind = CallKind.Direct;
            lInherited.IsInherited = true;
            lInherited.Self = new NullExpression();
            MethodList lFinalizers = new MethodList();
            aMethod.DeclaringType.ParentType.GetMethods(TypeUtils.BuildRelationFlags(true, false), "FINALIZE", lFinalizers);
            for (int i = lFinalizers.Count - 1; i >= 0; i--) {
                if (lFinalizers.Get(i).ParameterCount != 0)
                    lFinalizers.RemoveAt(i);
            }
            if (lFinalizers.Count == 0) {
                aProject.AddDiagnostic(aMethod.Location, ErrorCode.InternalError, BranoMex.Prirara.Compiler.Properties.Resources.COInheritedFinalizeNotFound);
                return false;
            }
            lInherited.Method = lFinalizers.Get(0);
        }
        // For a published method, each parameter type and the result type that is a class is
        // marked exported.
        if (aMethod.IsPublished) {
            for (int i = 0; i < aMethod.Parameters.Count; i++)
                GenericBinder.MarkExported(aMethod.Parameters[i].Type as ClassSymbol);
            GenericBinder.MarkExported(aMethod.Parameters.ResultType as ClassSymbol);
        }
        if (aMethod.AnonymousMethods != null && aMethod.AnonymousMethods.Count > 0)
            LambdaRewriter.CreateClosureMethods(aProject, aContext, aType, aMethod);
        return true;
    }

    /// <summary>
    /// Reduces an expression to a constant node. References are resolved first, and on failure an
    /// equality expression also gets an AssignmentHint notice. A TypeOf value becomes a constant of
    /// the Type type holding the assembly-qualified name, and nil becomes a constant with type code
    /// 0. Constants pass, and type references pass when aAllowType is set. Anything else reports
    /// ConstantExpected and returns false.
    /// </summary>
    internal static bool EnsureResolvedTypeRef(CompilerProject aProject, ScopeContext aContext, ref ExpressionNode aValue, bool aAllowArray, bool aAllowType) {
        if (!ValueResolver.ResolveValueRef(aProject, aContext, ref aValue)) {
            if (aValue != null && aValue.ValueKind == ValueKind.Binary && ((BinaryNode)aValue).Operator == BinaryOperator.Equal)
                aProject.ReportNotice(aValue, SignatureFlags.AssignmentHint, "");
            return false;
        }
        // With aAllowArray false, an array literal is kept, but each element is reduced in place
        // with arrays and types refused inside it.
        if (!aAllowArray && aValue.ValueKind == ValueKind.ArrayLiteral) {
            ArrayExpression lArray = (ArrayExpression)aValue;
            for (int i = 0; i < lArray.Count; i++) {
                ExpressionNode lItem = lArray[i];
                if (!EnsureResolvedTypeRef(aProject, aContext, ref lItem, false, false))
                    return false;
                lArray[i] = lItem;
            }
            return true;
        }
        if (aValue.ValueKind == ValueKind.Type && aAllowType)
            return true;
        if (aValue.ValueKind == ValueKind.TypeOf) {
            ConstantNode lTypeName = new ConstantNode();
            lTypeName.Location.CopyFrom(aValue.Location);
            lTypeName.Value = new ConstantValue(aProject.FTypeTypeDef);
            lTypeName.Value.AsAnsiString = ValidatorBase.GetAssemblyQualifiedName(((ParameterExpression)aValue).Type);
            aValue = lTypeName;
            return true;
        }
        if (aValue.ValueKind == ValueKind.Nil) {
            ConstantNode lNil = new ConstantNode();
            lNil.Location.CopyFrom(aValue.Location);
            lNil.Value = new ConstantValue();
            lNil.Value.TypeCode = 0;
            aValue = lNil;
            return true;
        }
        if (aValue.ValueKind == ValueKind.Constant)
            return true;
        aProject.ReportError(aValue, OpCode.ConstantExpected, "");
        return false;
    }

    /// <summary>
    /// Checks a field declaration. A field that is not a class member is refused in a class-member
    /// type, the field type is resolved and validated, a type less visible than the field is
    /// reported, and a field with Hidden set is checked for an allowed type.
    /// </summary>
    public static void CheckFieldTypeRules(CompilerProject aProject, ClassSymbol aType, ScopeContext aContext, ItemRecord aField) {
        if (aType.IsClassMember && !aField.IsClassMember) {
            aProject.HasFatalError = true;
            aProject.ReportError(aField, OpCode.StaticClassMemberMustBeStatic, "");
        }
        if (aField.Sig != null && aField.Sig.Kind == TypeKind.Link)
            aField.Sig = OverloadResolver.UnwrapLink(aField.Sig);
        // A type that cannot be resolved is reported and set to null, so the checks below skip it.
        if (aField.Sig != null && aField.Sig.Kind == TypeKind.Unresolved) {
            TypeReference lResolved = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)aField.Sig);
            if (lResolved == null) {
                aProject.ReportError((ForwardTypeSymbol)aField.Sig, OpCode.UnknownIdentifier, ((ForwardTypeSymbol)aField.Sig).DisplayName).Location.CopyFrom(aField.Location);
                aProject.HasFatalError = true;
            }
            aField.Sig = lResolved;
        }
        aField.Sig = OverloadResolver.UnwrapLink(aField.Sig);
        if (aField.Sig != null && aField.Sig.Kind == TypeKind.Class && !TypeValidator.ValidateTypeDefinition(aProject, (ClassSymbol)aField.Sig))
            aProject.HasFatalError = true;
        // A field type less visible than the field is reported and, when it is a class, marked
        // exported.
        if (aField.Sig != null && !GenericBinder.IsVisibleEnough(aField.Sig, (IMemberRef)aField)) {
            if (aField.Sig != null && aField.Sig.Kind == TypeKind.Class)
                ((ClassSymbol)aField.Sig).IsExported = true;
            aProject.ReportError(aField, OpCode.InconsistentAccessibility, TypeUtils.GetDisplayTypeName(aType) + "|" + TypeUtils.GetDisplayTypeName(aField.Sig));
            aProject.HasFatalError = true;
        }
        // For a field with Hidden set, the listed type codes and unmanaged pointers are allowed.
        // So are enums whose underlying type code is neither 10 nor 9, and generic parameters with
        // a reference constraint. Any other value type is reported, Hidden is cleared and
        // HasFatalError is set.
        if (aField.Hidden && aField.Sig != null) {
            switch (aField.Sig.TypeCode) {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 11:
                case 15:
                case 16:
                    return;
            }
            if (!aField.Sig.IsUnmanagedPtr) {
                if (aField.Sig.IsEnum && aField.Sig.UnderlyingType.TypeCode != 10 && aField.Sig.UnderlyingType.TypeCode != 9)
                    return;
                if (aField.Sig.Kind != TypeKind.GenericParameter || !aField.Sig.HasIsReferenceConstraint) {
                    if (aField.Sig.IsValueType) {
                        aProject.ReportError(aField, OpCode.EcVolatileFieldTypeMismatch, "");
                        aField.Hidden = false;
                        aProject.HasFatalError = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves a constant declaration. A null context becomes one for aType at its session's root
    /// scope. With an initializer the declared type is resolved. An array literal turns the
    /// constant into a field. Any other value is reduced to a constant and copied into Children,
    /// then either converted to the declared type or, when no type is declared, used to supply it.
    /// Unexpected exceptions become internal errors.
    /// </summary>
    internal static bool ResolveVariableType(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, EntryView aConstant, MethodDefinition aMethod) {
        if (aContext == null)
            aContext = ScopeContext.Resolve(aType.Session as Session, ((Session)aType.Session).RootScope, aType, null);
        try {
            if (aConstant.Attributes != null) {
                if (aConstant.Sig != null && aConstant.Sig.Kind == TypeKind.Unresolved) {
                    TypeReference lResolved = aProject.ResolveTypeReference(aContext, (ForwardTypeSymbol)aConstant.Sig);
                    if (lResolved == null) {
                        aProject.ReportError(aConstant.Sig, OpCode.UnknownIdentifier, ((ForwardTypeSymbol)aConstant.Sig).DisplayName);
                        return false;
                    }
                    aConstant.Sig = lResolved;
                }
                aConstant.Sig = OverloadResolver.UnwrapLink(aConstant.Sig);
                // Array literal constants are stored as fields. Inside a method, a constant not
                // yet linked through Parent gets a new class field @Cn_Method@n with its value and
                // type, where n is the first unused index. Otherwise the constant itself moves
                // from the type's constants to its fields. Both are marked IsClassMember and
                // Abstract.
                if (aConstant.Attributes.ValueKind == ValueKind.ArrayLiteral) {
                    if (aMethod != null && aConstant.Parent == null) {
                        ItemRecord lField = aType.AddField();
                        aConstant.Parent = lField;
                        int lIndex = 0;
                        // The lookup uses the upper-case name: when @CN_RUN@0 is taken, n becomes
                        // 1.
                        while (aType.FindMember("@CN_" + aMethod.UpperName + "@" + lIndex.ToString(), null, LookupFlags.None, false) != null)
                            lIndex++;
                        lField.SetName("@Cn_" + aMethod.SourceName + "@" + lIndex.ToString(), "@CN_" + aMethod.UpperName + "@" + lIndex.ToString());
                        lField.IsClassMember = true;
                        lField.Abstract = true;
                        lField.Attributes = aConstant.Attributes;
                        lField.Sig = aConstant.Sig;
                    } else {
                        aType.RemoveConstant(aConstant);
                        aType.AddField(aConstant);
                        aConstant.IsClassMember = true;
                        aConstant.Abstract = true;
                    }
                    if (aConstant.Sig == null) {
                        aProject.AddDiagnostic(aConstant.Location, ErrorCode.GenTypeMismatchAssign, "inline array|unknown type");
                        return false;
                    }
                    return true;
                }
                ExpressionNode lValue = aConstant.Attributes;
                // Attributes is cleared before the value is reduced and stays null on failure.
                aConstant.Attributes = null;
                if (!EnsureResolvedTypeRef(aProject, aContext, ref lValue, true, false)) {
                    aConstant.Attributes = null;
                    return false;
                }
                // EnsureResolvedTypeRef with aAllowType false gives a constant node on success, so
                // the cast can take its value.
                aConstant.Children.CopyFrom(((ConstantNode)lValue).Value);
                // Without a declared type, the constant's own type is used. With one, a non-nil
                // value is converted by ConstantValue.CloneAs, and a thrown exception counts like
                // a null result and reports a type mismatch.
                if (aConstant.Sig == null) {
                    aConstant.Sig = aConstant.Children.Type;
                } else if (aConstant.Children.TypeCode != 0) {
                    ConstantValue lConverted;
                    try {
                        lConverted = ConstantValue.CloneAs(aConstant.Children, aConstant.Sig);
                    } catch {
                        lConverted = null;
                    }
                    if (lConverted == null) {
                        aProject.AddDiagnostic(aConstant, ErrorCode.GenTypeMismatch, "");
                        return false;
                    }
                    aConstant.Children.CopyFrom(lConverted);
                }
            }
            // A nil value with no declared type is typed as Object.
            if (aConstant.Children != null && aConstant.Children.TypeCode == 0 && aConstant.Sig == null)
                aConstant.Sig = aProject.FObjectTypeDef;
            // A constant without a value, or with a negative type code, is reported as a type
            // mismatch.
            if (aConstant.Children == null || aConstant.Children.TypeCode < 0) {
                aProject.AddDiagnostic(aConstant, ErrorCode.GenTypeMismatch, "");
                return false;
            }
            aConstant.Attributes = null;
            return true;
        } catch (Exception ex) {
            if (ex is CompilerProject.TooManyMessagesException)
                return false;
            if (FeatureFlags.Enabled)
                aProject.AddDiagnostic(aConstant, ErrorCode.InternalError, "Int: " + ex.ToString());
            else
                aProject.AddDiagnostic(aConstant, ErrorCode.InternalError, "IECT");
            return false;
        }
    }

    /// <summary>
    /// Fills in parameter default values. Tag holds either another SymbolDefinition, whose
    /// initializer is copied when set, or an expression that GenericBinder.EvaluateConstant
    /// evaluates to a constant. Tag is cleared either way, and each default is then checked against
    /// its parameter type. Always returns true.
    /// </summary>
    internal static bool ResolveAttributeArguments(CompilerProject aProject, ScopeContext aContext, ClassSymbol aType, MethodDefinition aMethod) {
        for (int i = 0; i < aMethod.Parameters.Count; i++) {
            SymbolDefinition lParam = aMethod.Parameters[i];
            if (lParam.Tag is SymbolDefinition) {
                if (((SymbolDefinition)lParam.Tag).Initializer != null)
                    lParam.Initializer = ((SymbolDefinition)lParam.Tag).Initializer;
            } else if (lParam.Tag is ExpressionNode) {
                lParam.Initializer = GenericBinder.EvaluateConstant(aProject, aContext, (ExpressionNode)lParam.Tag);
                if (lParam.Value == null)
                    aProject.HasFatalError = true;
            }
            lParam.Tag = null;
            // A value of type code 2 for a parameter whose type code is 13 is turned into a
            // one-character string made from its CharValue.
            if (lParam.Value != null && lParam.Type != null && lParam.Type.TypeCode == 13 && lParam.Value.TypeCode == 2) {
                char lChar = lParam.Value.CharValue;
                lParam.Value.Type = aProject.FStringTypeDef;
                lParam.Value.StringValue = new string(lChar, 1);
            }
            // A default not assignable to its parameter type is reported. Two cases are let
            // through: a type code 0 value on a non-null reference type, and any value for a
            // nullable type.
            if (lParam.Initializer != null && lParam.Value.Value != null && !aProject.IsAssignable(lParam.Type, lParam.Value.Type)) {
                if (lParam.Value.TypeCode != 0 || lParam.Type == null || lParam.Type.IsValueType) {
                    if (lParam.Type == null || !lParam.Type.IsNullable) {
                        aProject.AddDiagnostic(aMethod, ErrorCode.GenTypeMismatchAssign, String.Concat(TypeUtils.GetDisplayTypeName(lParam.Value.Type), "|", TypeUtils.GetDisplayTypeName(lParam.Type)));
                        aProject.HasFatalError = true;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Runs semantic validation on a class type and on each of its interfaces whose ValidationStage
    /// is below 3. A generic instance is replaced by its generic type first, for the type and for
    /// each interface. Null and non-class types do nothing. The parameter aType is reused as the
    /// loop variable.
    /// </summary>
    internal static void ProcessInterfaceLinks(CompilerProject aProject, ScopeContext aContext, TypeReference aType) {
        if (aType == null)
            return;
        if (aType.Kind == TypeKind.GenericInstance)
            aType = aType.GenInstType;
        if (aType.Kind == TypeKind.Class) {
            ClassSymbol lClass = (ClassSymbol)aType;
            if (lClass.ValidationStage < 3)
                TypeValidator.ValidateTypeSemantics(aProject, lClass);
            TypeReference[] lInterfaces = aType.Interfaces;
            for (int i = lInterfaces.Length - 1; i >= 0; i--) {
                aType = lInterfaces[i];
                if (aType.Kind == TypeKind.GenericInstance)
                    aType = aType.GenInstType;
                lClass = aType as ClassSymbol;
                if (lClass != null && lClass.ValidationStage < 3)
                    TypeValidator.ValidateTypeSemantics(aProject, lClass);
            }
        }
    }
}
