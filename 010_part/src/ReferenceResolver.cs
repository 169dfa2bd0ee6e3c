/*
 * Binds anonymous methods and lambda bodies to a target delegate type and infers types inside
 * those bodies. ResolveExpression wraps a bare expression in a new TypeSymbol, takes its
 * parameters and result type from the target's INVOKE method, and then calls ResolveCall.
 * ResolveCall first runs TryBindInvoke, which checks counts and modifiers, fills untyped
 * parameters for a while, resolves a nested body, checks its result type and then puts the
 * parameter types back. ResolveCall then sets the parameter types for good and hands the symbol to
 * ExpressionConverter or LambdaRewriter. TypeInferenceVisitor walks a body and reports failures
 * through the host's HasFatalError flag, which ResolveBody saves and restores around the walk.
 */
using System;
using System.Collections.Generic;
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// The value resolver under this file's name for it (the first commit's CompilerHost calls it
// Semantics.ValueResolver), and the lookup's method list.
using ReferenceResolver = FrontEnd.ValueResolver;
using MethodCollection = CoreModel.MethodList;

/// <summary>
/// Mutable holder for a resolved flag, four type references and three method symbols. Each property
/// reads or writes its own field directly, with no checks.
/// </summary>
internal class ResolutionState
{
    private bool isResolved;
    
    private TypeReference returnType;
    
    private TypeReference parameterType;
    
    private TypeReference elementType;
    
    private TypeReference containerType;
    
    private MethodSymbol methodSignature;
    
    private MethodSymbol implementationSignature;
    
    private MethodSymbol genericSignature;
    
    public bool IsResolved
    {
        get
        {
            return this.isResolved;
        }
        set
        {
            this.isResolved = value;
        }
    }
    
    public TypeReference ReturnType
    {
        get
        {
            return this.returnType;
        }
        set
        {
            this.returnType = value;
        }
    }
    
    public TypeReference ParameterType
    {
        get
        {
            return this.parameterType;
        }
        set
        {
            this.parameterType = value;
        }
    }
    
    public TypeReference ElementType
    {
        get
        {
            return this.elementType;
        }
        set
        {
            this.elementType = value;
        }
    }
    
    public TypeReference ContainerType
    {
        get
        {
            return this.containerType;
        }
        set
        {
            this.containerType = value;
        }
    }
    
    public MethodSymbol MethodSignature
    {
        get
        {
            return this.methodSignature;
        }
        set
        {
            this.methodSignature = value;
        }
    }
    
    public MethodSymbol ImplementationSignature
    {
        get
        {
            return this.implementationSignature;
        }
        set
        {
            this.implementationSignature = value;
        }
    }
    
    public MethodSymbol GenericSignature
    {
        get
        {
            return this.genericSignature;
        }
        set
        {
            this.genericSignature = value;
        }
    }
}
internal partial class ExpressionResolver
{

    /// <summary>
    /// Empty and private, so the class cannot be created from outside itself and is used through
    /// its static members.
    /// </summary>
    private ExpressionResolver()
    {
    }

    /// <summary>
    /// Turns exp into an anonymous method whose body assigns exp to the result, typed from
    /// requireType's INVOKE method. Returns what ResolveCall builds from it, or null if exp does
    /// not resolve.
    /// </summary>
    internal static ExpressionNode ResolveExpression(CompilerProject ascope, ScopeContext blockScope, ExpressionNode exp, TypeReference requireType)
    {
        var anonymousMethod = new TypeSymbol(false, false, false);
        // The reparenter gets the enclosing method and the new symbol, and it visits exp before
        // exp is resolved.
        var reparenter = new ReferenceResolver.AnonymousMethodReparenter(blockScope.Method, anonymousMethod);
        reparenter.VisitValue(exp);
        anonymousMethod.Position.CopyFrom(exp.Position);
        // A derived scope, marked AnonymousMethod, with the new symbol as its RuleSet, so exp is
        // resolved as if it were inside the anonymous method rather than the enclosing block.
        var scope = blockScope.Derive();
        scope.Kind = ContextKind.AnonymousMethod;
        scope.RuleSet = anonymousMethod;
        var methods = new MethodCollection();
        // Precondition: requireType must expose at least one INVOKE method, because the first one
        // is taken with no count check.
        requireType.GetMethods(TypeFindMethodsMask.All, "INVOKE", methods);
        var invokeMethod = methods.GetMethod(0);
        // The result type and each parameter type are INVOKE's types instantiated against
        // requireType, so generic parameters of the delegate become its concrete arguments.
        anonymousMethod.MemberList.ResultType = ((OverloadResolver)ascope).InstantiateGenerics(requireType, null, invokeMethod.Result.Type);
        for (var i = 0; i < invokeMethod.ParameterCount; i++)
        {
            var parameter = invokeMethod.GetParameter(i);
            // Parameters keep INVOKE's location, name and modifier, in the same order, because
            // later binding matches them by index.
            anonymousMethod.MemberList.Add(parameter.Location, parameter.Name, ((OverloadResolver)ascope).InstantiateGenerics(requireType, null, parameter.Type), parameter.Modifier);
        }

        // exp is resolved in the derived scope only after the parameters exist, so names in it can
        // bind to them. On failure null is returned and no body is built.
        if (ReferenceResolver.ResolveValueRef(ascope, scope, ref exp) == false) return null;

        // The body is one block holding one assignment whose source is exp. The target is a
        // DefaultValueNode only when a result type exists; otherwise it stays unset.
        var block = new BlockNode2(null);
        anonymousMethod.Origin = block;
        var assignment = new AssignNode(anonymousMethod.Origin);
        block.Add(assignment);
        if (anonymousMethod.MemberList.ResultType != null) assignment.Target = new DefaultValueNode();
        assignment.Source = exp;
        assignment.Position.CopyFrom(exp.Position);
        block.Position.CopyFrom(exp.Position);
        exp = anonymousMethod;
        // ResolveCall is given blockScope, not the derived scope, with no container type and no
        // type parameters.
        return ResolveCall(ascope, blockScope, requireType, anonymousMethod, null, null);
    }
    /// <summary>
    /// Checks that codeParameters fits the Invoke method of contextType without changing its
    /// parameter types for good. It returns false, after a diagnostic, on a missing method, a count
    /// mismatch or a modifier mismatch, and also when a nested body fails to resolve.
    /// </summary>
    public static bool TryBindInvoke(CompilerProject ascope, ScopeContext blockScope, TypeReference contextType, TypeSymbol codeParameters, TypeReference containerType, System.Collections.Generic.IList<TypeReference> typeParameters)
    {
        var declaringClass = (ClassSymbol)(blockScope.Method != null ? blockScope.Method.DeclaringType : blockScope.CurrentType);
        // Both a declaring class and a current method are required. A block outside any method
        // fails here with GenTypeMismatch.
        if (declaringClass is null || blockScope.Method is null)
        {
            ascope.AddDiagnostic(codeParameters, OpCode.GenTypeMismatch, "");
            return false;
        }

        // A generic instance compatible with FExpressionTypeDef and having exactly one argument is
        // unwrapped to that argument before the Invoke method is looked up.
        if (ascope.FExpressionTypeDef is not null && ascope.FExpressionTypeDef.IsCompatibleWith(contextType, null) && contextType is GenericInstance genericType && genericType.TypeArguments.Count == 1)
            contextType = contextType.GetGenInstParam(0);

        // Invoke is looked up on contextType instantiated with containerType and typeParameters,
        // so its parameter types are already concrete.
        var invokeMethod = OverloadResolver.GetInvokeMethod(ascope.InstantiateGenerics(containerType, typeParameters, contextType));
        // && binds tighter than ||, so the count check is skipped for an abstract codeParameters,
        // whose parameters ResolveCall copies from Invoke. A null Invoke fails in every case.
        if (invokeMethod is null || invokeMethod.ParameterCount != codeParameters.MemberList.Count && !codeParameters.IsAbstract)
        {
            ascope.ReportError(codeParameters, OpCode.NoMatchingMethodDeclaration, Helpers.GetDisplayTypeName(contextType));
            return false;
        }
        var token = ascope.InstantiateGenerics(containerType, typeParameters, contextType);
        var savedTypes = default(TypeReference[]);
        // Static-class and abstract symbols skip the per-parameter check. savedTypes then stays
        // null, so nothing is restored later.
        if (!codeParameters.IsStaticClass && !codeParameters.IsAbstract)
        {
            savedTypes = new TypeReference[invokeMethod.ParameterCount];
            for (int i = 0; i < invokeMethod.ParameterCount; i++)
            {
                var parameter = codeParameters.MemberList[i];
                // Unspecified (and a query's transparent range variable) counts as Positional, so a parameter written with no modifier
                // matches a plain Invoke parameter, while any other kind must match exactly.
                if (invokeMethod.GetParameter(i).Modifier != (parameter.Modifier == ParameterMode.Default || parameter.Modifier == ParameterMode.Transparent ? ParameterMode.Positional : parameter.Modifier))
                {
                    ascope.ReportError(codeParameters, OpCode.NoMatchingMethodDeclaration, Helpers.GetDisplayTypeName(contextType));
                    return false;
                }
                // The declared type is saved before an untyped parameter is filled from Invoke.
                // The body can then be resolved with full types, and the null is put back
                // afterwards.
                savedTypes[i] = parameter.Type;
                if (parameter.Type is null) parameter.Type = ascope.InstantiateGenerics(token, invokeMethod.GetParameter(i).Type);
            }
        }
        // Only a body still marked nested is resolved here. ResolveBody clears IsNested, so a
        // later call skips this step.
        if (codeParameters.IsNested && ResolveBody(ascope, blockScope, codeParameters) == false) return false;

        var resultType = codeParameters.MemberList.ResultType;
        // Invoke's result type is instantiated against the container-instantiated context type,
        // and the body's inferred result type is checked against it.
        var resultToken = ((OverloadResolver)ascope).InstantiateGenerics(ascope.InstantiateGenerics(containerType, typeParameters, contextType), null, invokeMethod.Result.Type);
        ascope.CheckResultType(resultToken, resultType, typeParameters);

        // Restoring makes parameters that had no declared type null again. ResolveCall then fills
        // them in itself and keeps those types.
        if (savedTypes is not null)
            for (int i = 0; i < invokeMethod.ParameterCount; i++)
            {
                codeParameters.MemberList[i].Type = savedTypes[i];
            }
        return true;
    }
    /// <summary>
    /// Runs a non-checking TypeInferenceVisitor over the body with exp as the scope's RuleSet.
    /// exp.Parent records the previous RuleSet so that it can be put back after the walk.
    /// </summary>
    private static bool ResolveBody(CompilerProject ascope, ScopeContext blockScope, TypeSymbol exp)
    {
        exp.Parent = blockScope.RuleSet;
        blockScope.RuleSet = exp;
        var visitor = new TypeInferenceVisitor(blockScope, false);
        // fatalFlag is cleared before the walk and restored only after HasFatalError has been
        // read, so the result comes from the state the walk left.
        var savedFlag = ascope.fatalFlag;
        ascope.fatalFlag = false;
        exp.Origin = visitor.Visit(exp.Origin);
        exp.IsNested = false;
        // The merged type of all returned values is written as the result type only when
        // exp.IsPublic.
        if (exp.IsPublic) exp.MemberList.ResultType = visitor.ResultType;

        blockScope.RuleSet = exp.Parent;
        var abort = ascope.HasFatalError;
        ascope.fatalFlag = savedFlag;

        return !abort;
    }
    /// <summary>
    /// Binds codeParameters to contextType and returns the rewritten node, or null after any
    /// failure. After TryBindInvoke succeeds it repeats the Invoke lookup and, unlike
    /// TryBindInvoke, keeps the parameter types it fills in.
    /// </summary>
    public static ExpressionNode? ResolveCall(CompilerProject ascope, ScopeContext blockScope, TypeReference contextType, TypeSymbol codeParameters, TypeReference containerType, System.Collections.Generic.IList<TypeReference> typeParameters)
    {
        // The hint is set only when no earlier position has been recorded.
        if (blockScope.Hint is null) blockScope.Hint = codeParameters.Position;
        if (TryBindInvoke(ascope, blockScope, contextType, codeParameters, containerType, typeParameters) == false) return null;

        var declaringClass = (ClassSymbol)(blockScope.Method != null ? blockScope.Method.DeclaringType : blockScope.CurrentType);
        if (declaringClass is null || blockScope.Method is null)
        {
            ascope.AddDiagnostic(codeParameters, OpCode.GenTypeMismatch, "");
            return null;
        }

        var unwrapped = false;
        // This is the same unwrap as in TryBindInvoke, but here it is remembered. An unwrapped
        // type sends the symbol to ExpressionConverter.CompileDelegateInvoke instead of
        // LambdaRewriter.
        if (ascope.FExpressionTypeDef is not null && ascope.FExpressionTypeDef.IsCompatibleWith(contextType, null) && contextType is GenericInstance genericType && genericType.TypeArguments.Count == 1)
        {
            unwrapped = true;
            contextType = contextType.GetGenInstParam(0);
        }

        // In an AsyncBlock scope, an unwrapped type only resolves the body and returns
        // codeParameters itself, with no parameter checks or rewriting.
        if (unwrapped == true && blockScope.Kind == ContextKind.AsyncBlock)
        {
            if (ResolveBody(ascope, blockScope, codeParameters) is false) return null;
            return codeParameters;
        }

        var invokeMethod = OverloadResolver.GetInvokeMethod(ascope.InstantiateGenerics(containerType, typeParameters, contextType));
        if (invokeMethod is null || invokeMethod.ParameterCount != codeParameters.MemberList.Count && !codeParameters.IsAbstract)
        {
            ascope.ReportError(codeParameters, OpCode.NoMatchingMethodDeclaration, "");
            return null;
        }
        var token = ascope.InstantiateGenerics(containerType, typeParameters, contextType);

        if (!codeParameters.IsStaticClass)
        {
            // An abstract symbol gets parameters appended with Invoke's names and modifiers and
            // null types. For Invoke(int x, string y) it gains x and y, and the loop below types
            // them int and string.
            if (codeParameters.IsAbstract)
            {
                for (int i = 0; i < invokeMethod.ParameterCount; i++)
                {
                    codeParameters.MemberList.Add(invokeMethod.GetParameter(i).Location, invokeMethod.GetParameter(i).Name, null, invokeMethod.GetParameter(i).Modifier);
                }
            }
            for (int i = 0; i < invokeMethod.ParameterCount; i++)
            {
                var parameter = codeParameters.MemberList[i];
                // This is the same modifier rule as in TryBindInvoke. Parameters appended above
                // copy Invoke's modifier, so they fail only when that modifier is Default or
                // Transparent.
                if (invokeMethod.GetParameter(i).Modifier != (parameter.Modifier == ParameterMode.Default || parameter.Modifier == ParameterMode.Transparent ? ParameterMode.Positional : parameter.Modifier))
                {
                    ascope.ReportError(codeParameters, OpCode.NoMatchingMethodDeclaration, Helpers.GetDisplayTypeName(contextType));
                    return null;
                }
                // Unlike in TryBindInvoke, the filled-in type is not restored afterwards.
                if (parameter.Type is null) parameter.Type = ascope.InstantiateGenerics(token, invokeMethod.GetParameter(i).Type);
            }
        }
        if (unwrapped) 
            return ExpressionConverter.CompileDelegateInvoke(ascope, blockScope, contextType, codeParameters, containerType, typeParameters);
        else
            return LambdaRewriter.RewriteLambda(ascope, blockScope, contextType, codeParameters, containerType, typeParameters);
    }
}
/// <summary>
/// Walks a body as an ExpressionRewriter. It resolves each value in the current scope, keeps one
/// merged result type from every result assignment and exit value, and sets HasFatalError instead
/// of stopping at the first error. Block, loop, with and except handlers each swap in a derived
/// scope for their names and restore the saved scope before returning.
/// </summary>
internal class TypeInferenceVisitor : ExpressionRewriter
{
    private ScopeContext scope;

    private TypeReference resultType;

    /// <summary>
    /// When true, each resolved value is also passed to the base visitor so its sub-nodes are
    /// visited. ResolveBody creates the visitor with false.
    /// </summary>
    private bool checkType;

    public TypeReference? ResultType
    {
        get
        {
            return this.resultType;
        }
    }

    public TypeInferenceVisitor(ScopeContext scope, bool checkType) : 
        base(true)
    {
        this.checkType = checkType;
        this.scope = scope;
    }

    public override ExpressionNode VisitValue(ExpressionNode rx)
    {
        if (rx == null)
            return null;

        if (this.checkType)
            return base.VisitValue(this.ResolveValue(rx));
        else
            return this.ResolveValue(rx);
    }
    /// <summary>
    /// A value that fails to resolve, or fails CheckExpression, sets HasFatalError but is still
    /// returned, so the walk goes on and reports later errors as well. The short-circuit skips
    /// CheckExpression when resolution fails, and ResolveValueRef may replace the node.
    /// </summary>
    private ExpressionNode ResolveValue(ExpressionNode value)
    {
        if (value == null)
            return null;
        if (ReferenceResolver.ResolveValueRef(this.scope.Host, this.scope, ref value) == false
            || CallBinder.CheckExpression(this.scope.Host, this.scope, value) == false
            )
        this.scope.Host.HasFatalError = true;

        return value;
    }

    public override ElementBase2 VisitExit(ReferenceTemp node)
    {
        // The base visit runs first, so the exit value is resolved before its type is merged.
        node = (ReferenceTemp)base.VisitExit(node);
        if (node.ReturnValue != null)
            this.MergeResultType(node.ReturnValue);
        return node;
    }
    /// <summary>
    /// Values with no type are ignored. The first typed value is taken as it is, even a future;
    /// only later ones are unwrapped through IsFuture to their first generic argument. After that,
    /// a later type that shares no common supertype with the current result turns the result into
    /// FObjectTypeDef.
    /// </summary>
    private void MergeResultType(ExpressionNode value)
    {
        var type = this.scope.Host.GetArgumentType(this.scope.Method, value);
        if (type == null)
            return;
        if (this.resultType == null)
        {
            this.resultType = type;
            return;
        }
        if (type.IsFuture)
            type = type.GetGenInstParam(0);
        // If no common supertype exists, the result becomes FObjectTypeDef rather than null, so later
        // returns do not restart the merge.
        type = this.scope.Host.FindCommonSuperType(this.resultType, type);
        if (type == null)
            this.resultType = this.scope.Host.FObjectTypeDef;
        else
            this.resultType = type;
    }

    public override ElementBase2 VisitAssignment(AssignNode node)
    {
        node = base.VisitAssignment(node) as AssignNode;
        var source = node.Source;
        if (node.Target != null)
        {
            // The merge happens before coercion, so the inferred result is the source's own type,
            // not the target's.
            if (node.Target.ValueKind == ValueKind.Result)
                this.MergeResultType(source!);
            // CoerceExpression may replace the source. The possibly replaced source is written
            // back to the node whether or not coercion succeeded.
            if (CompilerProject.CoerceExpression(this.scope, node.Target, ref source) == false)
                this.scope.Host.HasFatalError = true;
        }
        node.Source = source;
        return node;
    }

    public override ElementBase2 VisitIf(ExprNodeC node)
    {
        node = base.VisitIf(node) as ExprNodeC;
        node.Value = this.CheckCondition(node.Value);
        return node;
    }
    /// <summary>
    /// A nullable condition is replaced by an instance call to the nullable's
    /// GetValueOrDefaultMethod, typed as its first generic argument. A condition with no type, or
    /// with a type code other than 1, is reported against Boolean and sets HasFatalError, and the
    /// node is returned either way.
    /// </summary>
    private ExpressionNode CheckCondition(ExpressionNode value)
    {
        var type = this.scope.Host.GetArgumentType(this.scope.Method, value);
        if (type != null && type.IsNullable)
        {
            var call = new CallNode();
            call.Position.CopyFrom(value.Position);
            call.Instance = value;
            call.InstanceType = type;
            call.Method = ((NullableType)type).GetValueOrDefaultMethod();
            call.CallKind = CallKind.Instance;
            call.ResultType = ((NullableType)type).GenericArguments[0];
            value = call;
            type = call.ResultType;
        }
        if (type == null || type.TypeCode != 1)
        {
            this.scope.Host.AddDiagnostic(value, OpCode.GenTypeMismatchAssign, this.scope.Host.GetExpressionTypeName(this.scope.Method, value) + "|Boolean");
            this.scope.Host.HasFatalError = true;
        }
        return value;
    }
    public override ElementBase2 VisitRepeat(StateExpression node)
    {
        // The condition is checked only after the base visit has processed the node. VisitWhile
        // follows the same order.
        node = (StateExpression)base.VisitRepeat(node);
        node.Value = this.CheckCondition(node.Value);
        return node;
    }

    public override ElementBase2 VisitWhile(WrappedOperand node)
    {
        node = (WrappedOperand)base.VisitWhile(node);
        node.Value = this.CheckCondition(node.Value);
        return node;
    }

    /// <summary>
    /// A derived scope is made only when the block has declarations. Each declaration is added
    /// under its UpperName, and the saved scope is restored after the block's statements are
    /// visited.
    /// </summary>
    public override ElementBase2 VisitBegin(BlockNode2 node)
    {
        var saved = this.scope;
        if (node.Declarations.Count > 0)
        {
            this.scope = this.scope.Derive();
            for (var i = 0; i < node.Declarations.Count; i++)
            {
                // A declaration with no type takes the type of its resolved initial value.
                // Resolving may return a new node, so the block's first assignment to that
                // declaration whose source is the very same initial node, matched by reference, is
                // pointed at the resolved one.
                if (node.Declarations[i].Type == null)
                {
                    var initial = node.Declarations[i].Reference.Value.Value;
                    var original = this.ResolveValue(node.Declarations[i].Reference.Value.Value);
                    for (int j = 0; j < node.Count; j++)
                        if (node[j].Kind == NodeKind2.Assignment && ((AssignNode)node[j]).Target == node.Declarations[i].Reference && ReferenceEquals(((AssignNode)node[j]).Source, initial))
                        {
                            ((AssignNode)node[j]).Source = original;
                            break;
                        }
                    node.Declarations[i].Type = this.scope.Host.GetArgumentType(this.scope.Method, original);
                    // When no type can be inferred, a diagnostic with the unknown-type text is
                    // reported and HasFatalError is set. The null type is still copied to the
                    // reference.
                    if (node.Declarations[i].Type == null)
                    {
                        this.scope.Host.AddDiagnostic(node.Declarations[i].Reference.Value.Value, OpCode.GenTypeMismatchAssign, this.scope.Host.GetExpressionTypeName(this.scope.Method, original) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.COUnknownType);
                        this.scope.Host.HasFatalError = true;
                    }
                    node.Declarations[i].Reference.Value.Type = node.Declarations[i].Type;
                }
                // Declarations are added in order, so each initial value sees only the
                // declarations before it and not itself.
                this.scope.Children.Add(new NamedValue(node.Declarations[i].Reference.Value.UpperName, node.Declarations[i].Reference));
            }
        }
        node = (BlockNode2)base.VisitBegin(node);
        this.scope = saved;
        return node;
    }

    public override ElementBase2 VisitFor(ConditionalNode node)
    {
        var saved = this.scope;
        this.scope = this.scope.Derive();
        // Right, Condition and Left are resolved in the derived scope, in that order, before the
        // loop variable named by Body is added, so none of them can refer to it.
        node.Right = this.VisitValue(node.Right!);
        node.Condition = this.VisitValue(node.Condition!);
        node.Left = this.VisitValue(node.Left!);
        // The loop variable is added to the derived scope only, so it is not seen after the loop.
        if (node.Body != null)
            this.scope.Children.Add(new NamedValue(node.Body.DisplayName, node.Right));
        // If Right has no type, the loop variable takes Condition's type instead.
        if (node.Body != null && this.scope.Host.GetArgumentType(this.scope.Method, node.Right) == null)
            node.Body.Type = this.scope.Host.GetArgumentType(this.scope.Method, node.Condition);
        // A declared type was named in deferred mode, as a forward name: it is bound here.
        if (node.Body != null && node.Body.Type is BranoMex.Prirara.Compiler.ForwardTypeSymbol)
            node.Body.Type = this.scope.Host.ResolveTypeReference(this.scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)node.Body.Type);

        // The check uses Right's type, whatever Body.Type now holds. A missing type is reported
        // against Integer, restores the saved scope and returns without visiting the statement.
        var type = this.scope.Host.GetArgumentType(this.scope.Method, node.Right);
        if (type == null)
        {
            this.scope.Host.AddDiagnostic(node.Condition, OpCode.GenTypeMismatchAssign, "Integer|" + this.scope.Host.GetExpressionTypeName(this.scope.Method, node.Right));
            this.scope.Host.HasFatalError = true;
            this.scope = saved;
            return node;
        }
        // A type code of 203 is replaced by its SubType before the switch. Codes 2 to 12 and 203
        // are accepted; any other code is reported against Integer, and the walk still continues.
        if (type.TypeCode == 203)
            type = type.SubType;

        switch (type.TypeCode)
        {
            case 2: break;
            case 3: break;
            case 4: break;
            case 5: break;
            case 6: break;
            case 7: break;
            case 8: break;
            case 9: break;
            case 10: break;
            case 11: break;
            case 12: break;
            case 203: break;
            default:
                this.scope.Host.AddDiagnostic(node.Right, OpCode.GenTypeMismatchAssign, "Integer|" + this.scope.Host.GetExpressionTypeName(this.scope.Method, node.Right));
                this.scope.Host.HasFatalError = true;
                break;
        }

        // The optional Result must be of a kind that Helpers.IsIntegerKind accepts; otherwise a
        // mismatch against Integer is reported.
        if (node.Result != null)
        {
            type = this.scope.Host.GetArgumentType(this.scope.Method, node.Result);
            if (type == null || Helpers.IsIntegerKind(type.TypeCode) == false)
            {
                this.scope.Host.AddDiagnostic(node.Result, OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(type) + "|Integer");
                this.scope.Host.HasFatalError = true;
            }
        }
        // The statement is visited last, with the loop variable in scope, and the outer scope is
        // restored afterwards.
        node.Statement = this.Visit(node.Statement);
        this.scope = saved;
        return node;
    }

    /// <summary>
    /// Resolves Right and Guard, then adds Body and, if present, Tail as names bound to Right and
    /// Alternative. Body then receives the element type of Guard.
    /// </summary>
    public override ElementBase2 VisitForIn(NegatedConditional node)
    {
        var saved = this.scope;
        this.scope = this.scope.Derive();
        node.Right = this.VisitValue(node.Right!);
        node.Guard = this.VisitValue(node.Guard);
        if (node.Body != null)
            this.scope.Children.Add(new NamedValue(node.Body.DisplayName, node.Right));
        if (node.Tail != null)
            this.scope.Children.Add(new NamedValue(node.Tail.DisplayName, node.Alternative));

        var type = this.scope.Host.GetArgumentType(this.scope.Method, node.Guard);
        if (type == null)
        {
            this.scope.Host.AddDiagnostic(node.Guard, OpCode.GenTypeMismatch, "");
            this.scope.Host.HasFatalError = true;
            this.scope = saved;
            return node;
        }
        // A future-typed source is first turned into a delegate invoke through BindDelegateInvoke,
        // and its type is read again.
        if (type.IsFuture)
        {
            node.Guard = this.scope.Host.BindDelegateInvoke(this.scope.Method, node.Guard, type);
            type = this.scope.Host.GetArgumentType(this.scope.Method, node.Guard);
        }
        if (type.IsArray)
        {
            type = type.SubType;
        }
        else
        {
            // For a non-array, the element type is the first generic argument of the type's
            // SequenceType instance, if one is found. A type compatible with FIEnumerableTypeDef
            // gets a ForInOnFuture error and elements typed FObjectTypeDef. Any other type is
            // reported against IEnumerable/IEnumerable<T> and keeps the source type itself.
            var sequence = ((OverloadResolver)this.scope.Host).InstantiateGenerics(type, null, this.scope.Host.FindGenericInstance(this.scope.Host.SequenceType, type)) as GenericInstance;
            if (sequence != null)
            {
                type = sequence.GenericArguments[0];
            }
            else if (this.scope.Host.FIEnumerableTypeDef.IsCompatibleWith(type, null) == true)
            {
                this.scope.Host.ReportError(node.Guard, OpCode.ForInOnFuture, "");
                type = this.scope.Host.FObjectTypeDef;
                this.scope.Host.HasFatalError = true;
            }
            else
            {
                this.scope.Host.AddDiagnostic(node.Guard, OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(type) + "|IEnumerable/IEnumerable<T>");
                this.scope.Host.HasFatalError = true;
            }
        }
        // The element type is stored on Body before the statement is visited, so uses of the loop
        // variable inside it are typed.
        node.Body.Type = type;
        node.Statement = this.Visit(node.Statement);
        this.scope = saved;
        return node;
    }

    public override ElementBase2 VisitWith(StatementBlock node)
    {
        var saved = this.scope;
        this.scope = this.scope.Derive();
        for (int i = 0; i < node.Count; i++)
        {
            // Each item is resolved and then added to the derived scope, wrapped in
            // ExpressionWrapper, before the next item is resolved. A later item can therefore
            // refer to an earlier one by its DisplayName.
            node[i].Value = this.VisitValue(node[i].Value!);
            this.scope.Children.Add(new NamedValue(node[i].DisplayName, new ExpressionWrapper(node[i])));
        }
        node.Statement = this.Visit(node.Statement);
        this.scope = saved;
        return node;
    }

    public override ExceptItem VisitExceptItem(ExceptItem node)
    {
        var saved = this.scope;
        this.scope = this.scope.Derive();
        // The exception variable, when present, is added before Value and Statement are visited,
        // so both can see it. It is out of scope once the saved scope is restored.
        if (node.ExceptionVariable != null)
            this.scope.Children.Add(new NamedValue(node.ExceptionVariable.Value.DisplayName, node.ExceptionVariable));
        node.Value = this.VisitValue(node.Value!);
        node.Statement = this.Visit(node.Statement);
        this.scope = saved;
        return node;
    }
}
