/*
 * Turns lambda expressions into closures. RewriteLambda binds a lambda to its target delegate type
 * and records its scope in the tree of scopes. Later, CreateClosureMethods runs for each method.
 * If any values are captured, CreateDisplayClass builds a nested class with one field per captured
 * value. EmitDisplayClassInstance creates an instance of that class at the start of the method
 * body, and CapturedVariableRewriter redirects every access to a captured value through that
 * instance. Each lambda scope then becomes a generated method plus a delegate constructor call,
 * and nested scopes recurse. The field chosen for each captured member is set in
 * DeclarationInfo.Location, and later steps read it, so the display class must exist before the
 * closure methods are made.
 */
using System;
using System.Collections.Generic;
using CoreModel;
using CodeModel;
using Metadata;
using GenericParam = BranoMex.Prirara.Compiler.GenericParam;

namespace FrontEnd
{
	/// <summary>
	/// Has only static methods and one nested rewriter class, so no state is kept between calls.
	/// </summary>
	internal class LambdaRewriter
	{
		/// <summary>
		/// Returns the lambda symbol itself as the bound expression. On failure it reports a
		/// diagnostic and returns null; a failed coercion of the body returns null without its own
		/// diagnostic.
		/// </summary>
		internal static ExpressionNode RewriteLambda(CompilerProject project, ScopeContext context, TypeReference targetType, TypeSymbol lambda, TypeReference implicitSelfType, IList<TypeReference> currentClosures)
		{
			// The owner is the declaring type of the current method, or the current type when
			// there is no method. A lambda outside any method is rejected.
			ClassSymbol owner = (ClassSymbol)(context.Method != null ? context.Method.DeclaringType : context.CurrentType);
			if (owner == null || context.Method == null)
			{
				project.AddDiagnostic(lambda, ErrorCode.ᢤ, "");
				return null;
			}
			// The Invoke method of the instantiated delegate type must take exactly as many
			// parameters as the lambda declares. For example, a two-parameter delegate with a
			// one-parameter lambda is rejected.
			MethodSymbol invokeMethod = OverloadResolver.GetInvokeMethod(project.InstantiateType(implicitSelfType, currentClosures, targetType));
			if (invokeMethod == null || invokeMethod.ParameterCount != lambda.MemberList.Count)
			{
				project.ReportError(lambda, OpCode.ᤄ, "");
				return null;
			}
			// The instantiated delegate type is kept and later stored in DeclaringSymbol.
			// CreateClosureMethod reads it back there as the type whose constructor it calls.
			TypeReference delegateType = project.InstantiateType(implicitSelfType, currentClosures, targetType);
			// The lambda's scope is hung under the enclosing lambda when there is one, and
			// otherwise under the method. The Contains check stops the same scope from being added
			// twice if the lambda is bound again.
			lambda.Parent = context.RuleSet;
			if (lambda.Parent != null)
			{
				if (lambda.Parent.ScopeData.ChildScopes == null)
				{
					lambda.Parent.ScopeData.ChildScopes = new ScopeList();
				}
				if (!lambda.Parent.ScopeData.ChildScopes.Contains(lambda.ScopeData))
				{
					lambda.Parent.ScopeData.ChildScopes.Add(lambda.ScopeData);
				}
			}
			else
			{
				if (context.Method.ChildScopes == null)
				{
					context.Method.ChildScopes = new ScopeList();
				}
				if (!context.Method.ChildScopes.Contains(lambda.ScopeData))
				{
					context.Method.ChildScopes.Add(lambda.ScopeData);
				}
			}
			// Links the rule sets of the outer contexts into a parent chain, from the innermost
			// outward. With outer contexts holding A and then B around the current C, this sets
			// C.Parent to B and B.Parent to A; a context with the same rule set as the last one is
			// skipped.
			TypeSymbol enclosing = context.RuleSet;
			ScopeContext scope;
			if (enclosing != null)
			{
				for (scope = context.Parent; scope != null; scope = scope.Parent)
				{
					if (scope.RuleSet != null && (object)scope.RuleSet != (object)enclosing)
					{
						enclosing.Parent = scope.RuleSet;
						enclosing = scope.RuleSet;
					}
				}
			}
			// The derived context makes this lambda the innermost rule set, so nested lookups and
			// coercions see it.
			ScopeContext lambdaContext = context.Derive();
			lambdaContext.RuleSet = lambda;
			TypeReference argumentType = null;
			ExpressionNode body;
			TypeReference returnType;
			// An expression-bodied lambda appears as a Return node with a value. Only that value
			// is coerced to the delegate's result type, which is instantiated against the delegate
			// type so that generic arguments are filled in.
			if (lambda.Origin != null && lambda.Origin.Kind == NodeKind2.Return && ((ReferenceTemp)lambda.Origin).Value != null)
			{
				body = ((ReferenceTemp)lambda.Origin).Value;
				returnType = project.InstantiateType(delegateType, invokeMethod.Result.Type);
				// Coercion is skipped when the result type is null or has kind ᓶ. If the coerced
				// body is non-null, it replaces the original return value.
				if (returnType != null && returnType.Kind != TypeKind.ᓶ)
				{
					if (!project.CoerceExpression(lambdaContext, returnType, ref body))
					{
						return null;
					}
					if (body != null)
					{
						((ReferenceTemp)lambda.Origin).Value = body;
					}
				}
				// argumentType is the type of the body expression. It stays null for lambdas
				// without an expression body.
				argumentType = project.GetArgumentType(lambdaContext.Method, body);
			}
			ExpressionNode coerced;
			// When the delegate returns a value and the lambda is public, the result type is
			// recorded on the member list and checked against the body's type. The body is then
			// coerced again. A failure here sets the fatal flag but does not stop binding.
			if (invokeMethod.Result.Type != null && lambda.IsPublic)
			{
				lambda.MemberList.ResultType = ((OverloadResolver)project).InstantiateType(delegateType, (IList<TypeReference>)null, invokeMethod.Result.Type);
				project.IsCompatibleWith(lambda.MemberList.ResultType, argumentType, currentClosures);
				lambda.MemberList.ResultType = ((OverloadResolver)project).InstantiateType(delegateType, (IList<TypeReference>)null, invokeMethod.Result.Type);
				if (lambda.Origin != null && lambda.Origin.Kind == NodeKind2.Return && ((ReferenceTemp)lambda.Origin).Value != null)
				{
					coerced = ((ReferenceTemp)lambda.Origin).Value;
					if (!project.CoerceExpression(lambdaContext, lambda.MemberList.ResultType, ref coerced))
					{
						project.HasFatalError = true;
					}
					// The body type is worked out again only when coercion produced a new node.
					if ((object)coerced != (object)((ReferenceTemp)lambda.Origin).Value)
					{
						((ReferenceTemp)lambda.Origin).Value = coerced;
						argumentType = project.GetArgumentType(lambdaContext.Method, coerced);
					}
				}
			}
			// A body whose type IsFuture is rebound through BindDelegateInvoke, unless the
			// recorded result type is itself a delegate.
			if (argumentType != null && argumentType.IsFuture && (lambda.MemberList.ResultType == null || !lambda.MemberList.ResultType.IsDelegate) && lambda.Origin != null && lambda.Origin.Kind == NodeKind2.Return && ((ReferenceTemp)lambda.Origin).Value != null)
			{
				((ReferenceTemp)lambda.Origin).Value = project.BindDelegateInvoke(lambdaContext.Method, ((ReferenceTemp)lambda.Origin).Value, argumentType);
			}
			// The visitor walks the lambda's body in the lambda's own context before the delegate
			// type is stored.
			ValueTrackingVisitor tracker = new ValueTrackingVisitor(lambda, project, lambdaContext);
			tracker.Visit(lambda.Origin);
			lambda.DeclaringSymbol = delegateType;
			return lambda;
		}

		/// <summary>
		/// Creates the display-class instance in a hidden local at the start of the method, copies
		/// pre-existing values into its fields, and rewrites the body. Returns the expression for
		/// that local, which is the same object as scopes.Container.
		/// </summary>
		private static ExpressionNode EmitDisplayClassInstance(CompilerProject project, ClassSymbol displayClass, ScopeContext context, MethodDefinition method, ScopeList scopes, CallNode constructorCall)
		{
			ElementBase2 original;
			// The body is made a block so statements can be inserted. A body that was not a block
			// becomes the only child of the new block and keeps its position.
			if (method.Body == null || method.Body.Kind != NodeKind2.Block)
			{
				original = method.Body;
				method.Body = new BlockNode2((ElementBase2)null);
				if (original != null)
				{
					((BlockNode2)method.Body).Add(original);
					original.Parent = method.Body;
					method.Body.Position.Assign(original.Position);
				}
			}
			AssignNode assignment = new AssignNode(method.Body);
			// The hidden local is typed as the instantiated display class. It is marked ignored,
			// referenced and used. Its index is Count - 1 right after it is added.
			SymbolDefinition local = new SymbolDefinition("@AnonymousLocals", "@ANONYMOUSLOCALS", constructorCall.InstantiatedType);
			local.Position.Assign(method.Position);
			local.IsIgnored = true;
			local.IsReferenced = true;
			local.MarkUsed();
			method.Locals.Add(local);
			assignment.Target = new ConstantHandle(method.Locals.Count - 1);
			assignment.Target.Position.Assign(method.Position);
			// Container must be set before the rewriter runs, because every rewritten capture
			// builds a field access on it.
			scopes.Container = assignment.Target;
			assignment.Value = constructorCall;
			// NamedArguments is used here only as a temporary list of field initializations. It is
			// cleared further down.
			if (constructorCall.NamedArguments == null)
			{
				constructorCall.NamedArguments = new NamedArgumentList();
			}
			CapturedVariableRewriter rewriter = new CapturedVariableRewriter(scopes);
			// Members of kind Argument, Self or ᘚ get a field initialization from their current
			// value. Every member also gets a mapping, so each of its uses in the body is
			// redirected to its field.
			for (int i = 0; i < scopes.Members.Count; i++)
			{
				Prirara.Compiler.DeclarationInfo member = scopes.Members[i];
				if (member != null)
				{
					ValueKind kind = member.Target.ValueKind;
					if (kind == ValueKind.Argument || kind == ValueKind.Self || kind == ValueKind.ᘚ)
					{
						NamedArgument argument = constructorCall.NamedArguments.Add();
						argument.DeclaringScope = member.Location;
						argument.IsField = true;
						argument.Value = member.Target;
						argument.Position.Assign(method.Position);
					}
					rewriter.AddCaptureMapping(member.Target, member.Location);
				}
			}
			// Captured locals are removed before the body is visited. RemoveHoistedLocals takes
			// the snapshot of the locals list that VisitLocalValue needs to renumber the locals
			// that remain.
			rewriter.RemoveHoistedLocals(project, context, method);
			method.Body = rewriter.Visit(method.Body);
			((ConstantHandle)scopes.Container).LocalIndex = method.Locals.IndexOf(local);
			ElementBase2 initializer = assignment;
			// When there are field initializations, the statement becomes a block: first the
			// instance assignment, then one field assignment per named argument. Clearing the list
			// leaves the constructor call with no named arguments.
			if (constructorCall.NamedArguments != null && constructorCall.NamedArguments.Count > 0)
			{
				initializer = new BlockNode2(method.Body);
				assignment.Parent = initializer;
				((BlockNode2)initializer).Add(assignment);
				initializer.Position.Assign(assignment.Position);
				for (int j = 0; j < constructorCall.NamedArguments.Count; j++)
				{
					AssignNode fieldAssignment = new AssignNode(initializer);
					fieldAssignment.Target = new ParamRefNode(constructorCall.NamedArguments[j].DeclaringScope as FieldSymbol, scopes.Container);
					fieldAssignment.Value = constructorCall.NamedArguments[j].Value;
					((BlockNode2)initializer).Add(fieldAssignment);
				}
				constructorCall.NamedArguments.Clear();
			}
			// In a constructor whose body block has an Owner statement, the initializer goes right
			// after it (if Owner is child 0, the initializer becomes child 1). Otherwise it
			// becomes the first statement.
			if (method.MethodKind == MethodKind2.Constructor && method.Body is ScopeBlock2 && ((ScopeBlock2)method.Body).Owner != null)
			{
				((ScopeBlock2)method.Body).InsertChild(initializer, 1 + ((ScopeBlock2)method.Body).IndexOfChild(((ScopeBlock2)method.Body).Owner));
			}
			else
			{
				((BlockNode2)method.Body).InsertChild(initializer, 0);
			}
			return assignment.Target;
		}

		/// <summary>
		/// Builds a sealed, nested display class for the method's captured members, with one public
		/// field per member, then emits its instance. Returns false, and reports the problem, when
		/// validation fails or a field type cannot be found.
		/// </summary>
		internal static bool CreateDisplayClass(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method, ScopeList scopes, out ClassSymbol displayClass)
		{
			displayClass = new ClassSymbol(context.aFile, project);
			displayClass.DeclaringType = ownerClass;
			// Picks the first unused hexadecimal index. If DisplayClass1 and DisplayClass2 exist
			// it picks 3, and index 10 would be written as "a". A method with two generic
			// parameters adds the suffix "`2". The lookup uses the upper-case form of the name.
			int index = 1;
			string prefix = "<>C__DISPLAYCLASS";
			string suffix = "";
			if (method.GenericParameterCount > 0)
			{
				suffix = "`" + method.GenericParameterCount.ToString();
			}
			while (ownerClass.GetNestedClass(TypeFindMethodsMask.ᔀ, prefix + index.ToString("x") + suffix) != null)
			{
				index++;
			}
			displayClass.SetName("<>c__DisplayClass" + index.ToString("x") + suffix, prefix + index.ToString("x") + suffix);
			displayClass.Visibility = AccessLevel.ፄ;
			displayClass.DeclaringType = ownerClass;
			project.AddCompilerGeneratedAttribute(displayClass);
			displayClass.BaseType = project.FObjectTypeDef;
			ownerClass.NestedTypes.Add((TypeReference)displayClass);
			displayClass.IsSealed = true;
			// A failed validation sets the fatal flag as well as returning false.
			if (!TypeValidator.ValidateTypeDefinition(project, displayClass) || !TypeValidator.ValidateTypeHierarchy(project, displayClass) || !TypeValidator.ValidateTypeSemantics(project, displayClass))
			{
				project.HasFatalError = true;
				return false;
			}
			// genericOffset is the class's parameter count before the method's parameters are
			// appended. It is passed to ApplyGenericOffset when field types are mapped into the
			// class.
			int genericOffset = displayClass.GenericParameterCount;
			GenericParam parameter;
			GenericParameterSymbol source;
			if (method.GenericParameterCount > 0)
			{
				for (int i = 0; i < method.GenericParameterCount; i++)
				{
					// Each method generic parameter is copied with its names, its constructor and
					// reference flags, and its constraints. It is numbered by its position in the
					// class's list.
					parameter = displayClass.AddGenericParameter();
					parameter.SetParameterNo(displayClass.GenericParameterCount - 1);
					source = method.GetGenericParameter(i);
					parameter.SetNames(source.Name, source.UpperName);
					parameter.SetEmptyPublicCtors(source.EmptyPublicCtors);
					parameter.SetIsReference(source.IsReference);
					for (int j = 0; j < source.ConstraintCount; j++)
					{
						parameter.AddConstraint(source.GetConstraint(j));
					}
					parameter.Complete();
				}
			}
			CallNode constructorCall = new CallNode();
			// A generic display class is instantiated with the current type's parameters first and
			// then the method's, in the same order the class declares them.
			if (displayClass.GenericParameterCount > 0)
			{
				IList<TypeReference> typeArguments = new List<TypeReference>();
				for (int i = 0; i < context.CurrentType.GenericParameterCount; i++)
				{
					typeArguments.Add((TypeReference)context.CurrentType.GetGenericParameter(i));
				}
				for (int i = 0; i < ((context.Method is MethodDefinition) ? ((MethodDefinition)context.Method).GenericParameterCount : 0); i++)
				{
					typeArguments.Add((TypeReference)((MethodDefinition)context.Method).GetGenericParameter(i));
				}
				constructorCall.InstantiatedType = project.MakeGenericInstance(displayClass, typeArguments);
			}
			else
			{
				constructorCall.InstantiatedType = displayClass.SelfType;
			}
			constructorCall.Kind = CallKind.Ꮔ;
			constructorCall.Method = displayClass.GetOrCreateConstructor(0);
			constructorCall.OwnerType = constructorCall.InstantiatedType;
			constructorCall.Position.Assign(method.Position);
			// When scopes is sealed or generic, an extra member whose target is a NullExpression
			// is appended, so the loop below gives it a field as well.
			if (scopes.IsSealed)
			{
				scopes.Members.Add(new Prirara.Compiler.DeclarationInfo((ExpressionNode)new Prirara.Compiler.NullExpression()));
			}
			else if (scopes.IsGeneric)
			{
				scopes.Members.Add(new Prirara.Compiler.DeclarationInfo((ExpressionNode)new Prirara.Compiler.NullExpression()));
			}
			for (int i = 0; i < scopes.Members.Count; i++)
			{
				Prirara.Compiler.DeclarationInfo member = scopes.Members[i];
				// A Self member takes the owner's own type; any other member takes the type of its
				// value. In both cases the type is shifted by genericOffset. A null type stops the
				// whole build with a diagnostic.
				TypeReference fieldType = project.ApplyGenericOffset(genericOffset, member.Target.ValueKind == ValueKind.Self ? ownerClass.SelfType : project.GetArgumentType(context.Method, member.Target), displayClass, null);
				if (fieldType == null)
				{
					project.AddDiagnostic(member.Target, ErrorCode.ᢤ, "");
					return false;
				}
				FieldSymbol field = displayClass.CreateField();
				field.Visibility = MemberVisibility.Public;
				field.Final = true;
				field.Static = true;
				field.Sig = fieldType;
				field.IsStatic = false;
				// Location links the member to its field. EmitDisplayClassInstance, the rewriter
				// and ResolveCapturedReference all read it.
				member.Location = field;
				// Locals and arguments keep their own names, and result and self get fixed names.
				// A Wrapped variable keeps its name unless the owner class already has a member
				// with that name; such clashes and every other kind fall through to an @With_
				// name.
				switch (member.Target.ValueKind)
				{
				case ValueKind.Wrapped:
					if (((ExpressionWrapper)member.Target).Variable.Name != null && ownerClass.FindMember(((ExpressionWrapper)member.Target).Variable.UpperName, null, default(LookupFlags), false) == null)
					{
						field.SetName(((ExpressionWrapper)member.Target).Variable.Name, ((ExpressionWrapper)member.Target).Variable.UpperName);
						continue;
					}
					break;
				case ValueKind.Local:
					field.SetName(((MethodDefinition)context.Method).Locals[((ConstantHandle)member.Target).LocalIndex].Name, ((MethodDefinition)context.Method).Locals[((ConstantHandle)member.Target).LocalIndex].UpperName);
					continue;
				case ValueKind.Argument:
					field.SetName(context.Method.Parameters[((ArgumentLoad)member.Target).Index].Name, context.Method.Parameters[((ArgumentLoad)member.Target).Index].UpperName);
					continue;
				case ValueKind.Result:
					field.SetName("@RESULT", "@Result");
					continue;
				case ValueKind.Self:
					field.SetName("@SELF", "@Self");
					continue;
				}
				// Picks the first unused hexadecimal @With_ index on the display class. If @WITH_0
				// exists, the field becomes @With_1.
				index = 0;
				prefix = "@WITH_";
				while (displayClass.FindMember(prefix + index.ToString("x"), null, default(LookupFlags), false) != null)
				{
					index++;
				}
				field.SetName("@With_" + index.ToString("x"), prefix + index.ToString("x"));
			}
			// The instance is emitted only after all fields exist, because the initializations and
			// rewrites use member.Location.
			EmitDisplayClassInstance(project, displayClass, context, method, scopes, constructorCall);
			return true;
		}

		/// <summary>
		/// Does nothing once a fatal error is set. Without captured members, closures are placed on
		/// the owner class itself. method.ChildScopes is used without a null check, so callers must
		/// pass a method that has one. The scopes are cleared once all are processed.
		/// </summary>
		internal static void CreateClosureMethods(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method)
		{
			if (!project.HasFatalError)
			{
				ClassSymbol displayClass = ownerClass;
				if (method.ChildScopes.Members != null && method.ChildScopes.Members.Count > 0 && !CreateDisplayClass(project, context, ownerClass, method, method.ChildScopes, out displayClass))
				{
					project.HasFatalError = true;
					return;
				}
				for (int i = 0; i < method.ChildScopes.Count; i++)
				{
					CreateClosureMethod(project, context, ownerClass, method, method.ChildScopes[i], displayClass);
				}
				method.ChildScopes.Clear();
			}
		}

		/// <summary>
		/// Turns one lambda scope into a generated method on displayClass. It then builds the
		/// delegate construction that replaces the lambda and stores it in the lambda's BaseType.
		/// </summary>
		private static void CreateClosureMethod(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method, ScopeEntry scope, ClassSymbol displayClass)
		{
			int index = 0;
			string prefix = "<" + context.Method.UpperName + ">B__";
			// bindToSelf holds only when the closure sits on the current type itself and the
			// method is static or the scope is not active. The same flag is passed to the name
			// lookup and to CreateMethod.
			bool bindToSelf = (method.IsStatic || !scope.IsActive) && (object)displayClass == (object)context.CurrentType;
			// Names follow "<Name>b__" plus the first free hexadecimal index. For a method Foo
			// that already has <Foo>b__0, the new method is <Foo>b__1.
			while (displayClass.FindMember(prefix + index.ToString("x"), null, default(LookupFlags), bindToSelf) != null)
			{
				index++;
			}
			MethodDefinition closureMethod = CompilerProject.CreateMethod(displayClass, "<" + context.Method.Name + ">b__" + index.ToString("x"), prefix + index.ToString("x"), MethodKind2.Ꮥ, bindToSelf, AccessLevel.ፉ);
			closureMethod.Position.Assign(scope.Symbol.Position);
			TypeReference closureType;
			// A generic closure type is instantiated with the owner's parameters and then the
			// method's. Otherwise the plain self type is used.
			if (closureMethod.SelfType.GenericParameterCount > 0)
			{
				IList<TypeReference> typeArguments = new List<TypeReference>();
				for (int i = 0; i < ownerClass.GenericParameterCount; i++)
				{
					typeArguments.Add((TypeReference)ownerClass.GetGenericParameter(i));
				}
				for (int i = 0; i < method.GenericParameterCount; i++)
				{
					typeArguments.Add((TypeReference)method.GetGenericParameter(i));
				}
				closureType = project.MakeGenericInstance(closureMethod.SelfType, typeArguments);
			}
			else
			{
				closureType = closureMethod.SelfType.SelfType;
			}
			// With no separate display class, the closure method carries copies of the method's
			// own generic parameters, including their constraints.
			if ((object)displayClass == (object)context.CurrentType)
			{
				for (int i = 0; i < method.GenericParameterCount; i++)
				{
					GenericParam parameter = closureMethod.AddGenericParameter();
					GenericParameterSymbol source = ((MethodDefinition)context.Method).GetGenericParameter(i);
					parameter.SetNames(source.Name, source.UpperName);
					parameter.SetEmptyPublicCtors(source.EmptyPublicCtors);
					parameter.SetIsReference(source.IsReference);
					for (int j = 0; j < source.ConstraintCount; j++)
					{
						parameter.AddConstraint(source.GetConstraint(j));
					}
					parameter.Complete();
				}
			}
			for (int i = 0; i < scope.Symbol.MemberList.Count; i++)
			{
				// Parameters of these kinds (a query's transparent range variable too) are declared as plain positional parameters on the
				// closure method; all others keep their kind.
				if (scope.Symbol.MemberList[i].Modifier == ParameterMode.Default || scope.Symbol.MemberList[i].Modifier == ParameterMode.Transparent)
				{
					closureMethod.Parameters.AddItem(scope.Symbol.MemberList[i].Name, scope.Symbol.MemberList[i].UpperName, scope.Symbol.MemberList[i].Type, ParameterMode.Positional);
				}
				else
				{
					closureMethod.Parameters.AddItem(scope.Symbol.MemberList[i].Name, scope.Symbol.MemberList[i].UpperName, scope.Symbol.MemberList[i].Type, scope.Symbol.MemberList[i].Modifier);
				}
			}
			closureMethod.Parameters.ResultType = scope.Symbol.MemberList.ResultType;
			// For generic methods, or when the closure lives on another type, parameter and result
			// types are shifted by the owner's generic count. They are written back to the member
			// list so both stay in agreement.
			if (context.Method is MethodDefinition && ((MethodDefinition)context.Method).GenericParameterCount > 0 || (object)context.Method.DeclaringType != (object)closureMethod.SelfType)
			{
				int offset = context.Method.DeclaringType.GenericParameterCount;
				for (int i = 0; i < closureMethod.ParameterCount; i++)
				{
					closureMethod.Parameters[i].Type = project.ApplyGenericOffset(offset, scope.Symbol.MemberList[i].Type, displayClass, (object)displayClass == (object)context.CurrentType ? closureMethod : null);
					scope.Symbol.MemberList[i].Type = closureMethod.Parameters[i].Type;
				}
				closureMethod.Parameters.ResultType = project.ApplyGenericOffset(offset, scope.Symbol.MemberList.ResultType, displayClass, (object)displayClass == (object)context.CurrentType ? closureMethod : null);
				scope.Symbol.MemberList.ResultType = closureMethod.Parameters.ResultType;
			}
			// The lambda body and its nested scopes move onto the generated method.
			closureMethod.Body = scope.Symbol.Origin;
			closureMethod.ChildScopes = scope.ChildScopes;
			// The sg pass is given the closure method only when it sits on the owner class. It
			// also gets the closure's own type or the display class, and the owner's generic
			// parameter count.
			sg remapper = new sg(project, (object)displayClass != (object)ownerClass ? null : closureMethod, (object)displayClass == (object)context.CurrentType ? closureMethod.SelfType : displayClass, context.Method.DeclaringType.GenericParameterCount);
			closureMethod.Body = remapper.Visit(closureMethod.Body);
			// Nested lambdas are processed recursively with this display class as their owner.
			if (closureMethod.ChildScopes != null)
			{
				CreateClosureMethods(project, context, displayClass, closureMethod);
			}
			// The delegate is built with the first constructor of the delegate type stored by
			// RewriteLambda. It takes a target object followed by a method reference typed as
			// IntPtr.
			CallNode constructorCall = new CallNode();
			constructorCall.Kind = CallKind.Ꮔ;
			constructorCall.OwnerType = scope.Symbol.DeclaringSymbol;
			MethodList constructors = new MethodList();
			constructorCall.OwnerType.GetConstructors(TypeFindMethodsMask.ᔀ, constructors);
			constructorCall.Method = constructors.GetItem(0);
			constructorCall.InstantiatedType = constructorCall.OwnerType;
			constructorCall.Position.Assign(scope.Symbol.Position);
			// The target is a literal node when the closure is bound to self, a NullExpression
			// when it lives on the owner class without a display class, and otherwise the
			// display-class instance.
			if (bindToSelf)
			{
				constructorCall.Arguments.Add((ExpressionNode)new LiteralNode(), project.FObjectTypeDef, ParameterMode.Positional);
			}
			else if ((object)ownerClass == (object)displayClass)
			{
				constructorCall.Arguments.Add((ExpressionNode)new Prirara.Compiler.NullExpression(), project.FObjectTypeDef, ParameterMode.Positional);
			}
			else
			{
				constructorCall.Arguments.Add(method.ChildScopes.Container, project.FObjectTypeDef, ParameterMode.Positional);
			}
			MethodCallNode methodReference = new MethodCallNode();
			methodReference.Method = closureMethod;
			methodReference.InstanceType = closureType;
			if (methodReference.Method.GenericParameterCount > 0)
			{
				methodReference.GenericArguments = new List<TypeReference>();
				for (int j = 0; j < method.GenericParameterCount; j++)
				{
					methodReference.GenericArguments.Add((TypeReference)method.GetGenericParameter(j));
				}
			}
			constructorCall.Arguments.Add((ExpressionNode)methodReference, project.IntPtrType, ParameterMode.Positional);
			scope.Symbol.BaseType = constructorCall;
			// A closure with no result type but an expression body has its return replaced by an
			// assignment carrying only the value, so the expression is evaluated without being
			// returned.
			if (closureMethod.Parameters.ResultType == null && closureMethod.Body != null && closureMethod.Body.Kind == NodeKind2.Return && ((ReferenceTemp)closureMethod.Body).Value != null)
			{
				AssignNode statement = new AssignNode((ElementBase2)null);
				statement.Value = ((ReferenceTemp)closureMethod.Body).Value;
				statement.Position.Assign(closureMethod.Body.Position);
				closureMethod.Body = statement;
			}
			// Each entry's value is redirected to the display-class field that holds it, if one
			// exists.
			for (int j = 0; j < scope.Entries.Count; j++)
			{
				scope.Entries[j].Value = ResolveCapturedReference(project, context, scope, scope.Entries[j].Value);
			}
			scope.Role = closureMethod;
		}

		/// <summary>
		/// Searches from the lambda's parent scope outward to the method's scopes and returns a
		/// field access for the first member equal to value. In a generic scope the instance is
		/// extended through that scope's Self field, so a match further out gives outer.field on
		/// inner.self. Returns value unchanged when nothing matches.
		/// </summary>
		private static ExpressionNode ResolveCapturedReference(CompilerProject project, ScopeContext context, ScopeEntry scope, ExpressionNode value)
		{
			ExpressionNode instance = new Prirara.Compiler.NullExpression();
			ScopeEntry current = ((scope.Symbol.Parent != null) ? scope.Symbol.Parent.ScopeData : null);
			while (true)
			{
				// A null current means the method level. That is always the last scope searched.
				ScopeList scopes = ((current == null) ? context.Method.ChildScopes : current.ChildScopes);
				if (scopes != null && scopes.Members != null)
				{
					// Self values are never matched inside generic scopes; there they only extend
					// the instance chain.
					if (value.ValueKind != ValueKind.Self || !scopes.IsGeneric)
					{
						for (int i = 0; i < scopes.Members.Count; i++)
						{
							if (ExpressionNode.AreEqual(scopes.Members[i].Target, value))
							{
								return new ParamRefNode((FieldSymbol)scopes.Members[i].Location, instance);
							}
						}
					}
					if (scopes.Members.Count > 0 && scopes.IsGeneric)
					{
						for (int i = 0; i < scopes.Members.Count; i++)
						{
							if (scopes.Members[i].Target.ValueKind == ValueKind.Self)
							{
								instance = new ParamRefNode((FieldSymbol)scopes.Members[i].Location, instance);
								break;
							}
						}
					}
				}
				if (current == null)
				{
					break;
				}
				current = ((current.Symbol.Parent != null) ? current.Symbol.Parent.ScopeData : null);
			}
			return value;
		}

		/// <summary>
		/// Redirects each captured value in a method body to its field on scopes.Container.
		/// capturedValues and capturedFields are parallel lists with a shared index.
		/// </summary>
		private class CapturedVariableRewriter : ExpressionRewriter
		{
			private ScopeList scopes;
			/// <summary>
			/// Both stay null until a local is removed, and while they are null local indices are
			/// left unchanged.
			/// </summary>
			private List<SymbolDefinition> originalLocals;
			private ItemList currentLocals;
			private List<ExpressionNode> capturedValues = new List<ExpressionNode>();
			private List<FieldSymbol> capturedFields = new List<FieldSymbol>();

			public CapturedVariableRewriter(ScopeList scopes) : base(true)
			{
				this.scopes = scopes;
			}

			public void AddCaptureMapping(ExpressionNode value, FieldSymbol field)
			{
				capturedValues.Add(value);
				capturedFields.Add(field);
			}

			/// <summary>
			/// Nested anonymous methods are returned as they are, so this rewriter does not change
			/// anything inside them.
			/// </summary>
			protected override ExpressionNode VisitAnonymousMethodValue(TypeSymbol node)
			{
				return node;
			}

			/// <summary>
			/// Walks the locals from last to first so that RemoveAt does not shift indices still to
			/// be checked. Initializers are inserted at 0 in that order, so for captured locals 1
			/// and 3 the initializer for 1 ends up first. The method body must already be a block.
			/// </summary>
			public void RemoveHoistedLocals(CompilerProject project, ScopeContext context, MethodDefinition method)
			{
				for (int i = method.Locals.Count - 1; i >= 0; i--)
				{
					int found = -1;
					// When several mappings refer to the same local, the last one wins.
					for (int j = capturedValues.Count - 1; j >= 0; j--)
					{
						ExpressionNode value = capturedValues[j];
						if (value.ValueKind == ValueKind.Local && ((ConstantHandle)value).LocalIndex == i)
						{
							found = j;
							break;
						}
					}
					if (found != -1)
					{
						SymbolDefinition local = method.Locals[i];
						if (originalLocals == null)
						{
							originalLocals = new List<SymbolDefinition>(method.Locals);
							currentLocals = method.Locals;
						}
						method.Locals.RemoveAt(i);
						if (local.DefaultValue != null)
						{
							AssignNode assignment = new AssignNode(method.Body);
							assignment.Target = new ParamRefNode(capturedFields[found], scopes.Container);
							assignment.Target.Position.Assign(local.Position);
							ExpressionNode initialValue = local.DefaultValue;
							// If the default value cannot be coerced, the fatal flag is set and
							// that initializer is dropped.
							if (!project.CoerceExpression(context, local.Type, ref initialValue))
							{
								project.HasFatalError = true;
							}
							else
							{
								assignment.Value = initialValue;
								((BlockNode2)method.Body).InsertChild(assignment, 0);
							}
						}
					}
				}
			}

			/// <summary>
			/// Returns the first mapping index whose value has the same kind and refers to the same
			/// local index, argument index, variable or field, or -1 if none does. Any Result value
			/// matches the first Result capture, and other kinds never match.
			/// </summary>
			private int FindCapture(ExpressionNode value)
			{
				for (int i = 0; i < capturedValues.Count; i++)
				{
					ExpressionNode captured = capturedValues[i];
					if (captured.ValueKind == value.ValueKind)
					{
						switch (captured.ValueKind)
						{
						case ValueKind.Local:
							if (((ConstantHandle)captured).LocalIndex == ((ConstantHandle)value).LocalIndex)
							{
								return i;
							}
							break;
						case ValueKind.Result:
							return i;
						case ValueKind.Argument:
							if (((ArgumentLoad)captured).Index == ((ArgumentLoad)value).Index)
							{
								return i;
							}
							break;
						case ValueKind.Wrapped:
							if ((object)((ExpressionWrapper)captured).Variable == (object)((ExpressionWrapper)value).Variable)
							{
								return i;
							}
							break;
						case ValueKind.AnonymousField:
							if ((object)((AnonymousFieldValue)captured).Field == (object)((AnonymousFieldValue)value).Field)
							{
								return i;
							}
							break;
						}
					}
				}
				return -1;
			}

			/// <summary>
			/// Matches only Wrapped captures whose variable is this exact item.
			/// </summary>
			private int FindCapture(ArgumentItem item)
			{
				for (int i = 0; i < capturedValues.Count; i++)
				{
					ExpressionNode captured = capturedValues[i];
					if (captured.ValueKind == ValueKind.Wrapped && (object)((ExpressionWrapper)captured).Variable == (object)item)
					{
						return i;
					}
				}
				return -1;
			}

			private ExpressionNode ReplaceCaptured(ExpressionNode value)
			{
				int found = FindCapture(value);
				if (found == -1)
				{
					return value;
				}
				ParamRefNode reference = new ParamRefNode(capturedFields[found], scopes.Container);
				reference.Position.Assign(value.Position);
				return reference;
			}

			/// <summary>
			/// A local that is not captured is renumbered through the snapshot. With locals [x, y,
			/// z] and y removed, z moves from index 2 to 1.
			/// </summary>
			protected override ExpressionNode VisitLocalValue(ConstantHandle node)
			{
				ExpressionNode result = ReplaceCaptured(node);
				if ((object)result == (object)node && originalLocals != null)
				{
					result = new ConstantHandle(currentLocals.IndexOf(originalLocals[node.LocalIndex]));
					result.Position.Assign(node.Position);
				}
				return result;
			}

			protected override ExpressionNode VisitResultValue(DefaultValueNode node)
			{
				return ReplaceCaptured(node);
			}

			protected override ExpressionNode VisitParamValue(ArgumentLoad node)
			{
				return ReplaceCaptured(node);
			}

			protected override ExpressionNode VisitAnonymousFieldValue(AnonymousFieldValue node)
			{
				return ReplaceCaptured(node);
			}

			protected override ExpressionNode VisitWithValue(ExpressionWrapper node)
			{
				return ReplaceCaptured(node);
			}

			/// <summary>
			/// Captured locals declared in a block are removed from its declarations, going
			/// backwards so indices stay valid, before the block's contents are visited.
			/// </summary>
			public override ElementBase2 VisitBegin(BlockNode2 node)
			{
				if (node.Locals != null)
				{
					for (int i = node.Locals.Count - 1; i >= 0; i--)
					{
						int found = FindCapture((ExpressionNode)node.Locals[i].Declaration);
						if (found != -1)
						{
							node.Locals.RemoveAt(i);
						}
					}
				}
				return base.VisitBegin(node);
			}

			/// <summary>
			/// Each captured with-item gets a field access as its value before the statement is
			/// visited.
			/// </summary>
			public override ElementBase2 VisitWith(StatementBlock node)
			{
				for (int i = 0; i < node.Count; i++)
				{
					int found = FindCapture(node[i]);
					if (found != -1)
					{
						node[i].Value = new ParamRefNode(capturedFields[found], scopes.Container);
						node[i].Value.Position.Assign(node.Position);
					}
				}
				return base.VisitWith(node);
			}

			/// <summary>
			/// A captured exception variable is redirected to its field in the same way.
			/// </summary>
			public override ExceptItem VisitExceptItem(ExceptItem node)
			{
				if (node.Variable != null)
				{
					int found = FindCapture(node.Variable.Variable);
					if (found != -1)
					{
						node.Variable.Variable.Value = new ParamRefNode(capturedFields[found], scopes.Container);
						node.Variable.Variable.Value.Position.Assign(node.Position);
					}
				}
				return base.VisitExceptItem(node);
			}

			/// <summary>
			/// A captured loop variable of a for statement is redirected to its field.
			/// </summary>
			public override ElementBase2 VisitFor(ConditionalNode node)
			{
				int found = FindCapture(node.Body);
				if (found != -1)
				{
					node.Body.Value = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Body.Value.Position.Assign(node.Position);
				}
				return base.VisitFor(node);
			}

			/// <summary>
			/// A for-in statement checks both of its variables, Body and Tail, separately.
			/// </summary>
			public override ElementBase2 VisitForIn(NegatedConditional node)
			{
				int found = FindCapture(node.Body);
				if (found != -1)
				{
					node.Body.Value = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Body.Value.Position.Assign(node.Position);
				}
				found = FindCapture(node.Tail);
				if (found != -1)
				{
					node.Tail.Value = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Tail.Value.Position.Assign(node.Position);
				}
				return base.VisitForIn(node);
			}
		}
	}
}
