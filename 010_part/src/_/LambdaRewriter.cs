using System;
using System.Collections.Generic;
using ڄ;

namespace ᅂ
{
	internal class LambdaRewriter
	{
		internal static ᄿ RewriteLambda(CompilerProject project, ScopeContext context, ڎ targetType, TypeSymbol lambda, ڎ implicitSelfType, IList<ڎ> currentClosures)
		{
			// The owner class comes from the current member's declaring class when there is a
			// member, otherwise from the context class; no current member is reported as an error.
			ClassSymbol owner = (ClassSymbol)(context.ᒆ != null ? context.ᒆ.irh : context.ᙓ);
			if (owner == null || context.ᒆ == null)
			{
				project.AddDiagnostic(lambda, ErrorCode.ᢤ, "");
				return null;
			}
			MethodSymbol invokeMethod = OverloadResolver.GetInvokeMethod(project.ᇤ(implicitSelfType, currentClosures, targetType));
			// The delegate's Invoke method must exist and have as many parameters as the anonymous
			// method.
			if (invokeMethod == null || invokeMethod.ᇠ != lambda.MemberList.ሏ)
			{
				project.ReportError(lambda, OpCode.ᤄ, "");
				return null;
			}
			ڎ delegateType = project.ᇤ(implicitSelfType, currentClosures, targetType);
			lambda.Parent = context.RuleSet;
			// The anonymous method's scope is attached to its enclosing anonymous method, or to
			// the member when it is top level; Contains keeps repeated checks from adding it
			// twice.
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
				if (context.ᒆ.ᙜ == null)
				{
					context.ᒆ.ᙜ = new ScopeList();
				}
				if (!context.ᒆ.ᙜ.Contains(lambda.ScopeData))
				{
					context.ᒆ.ᙜ.Add(lambda.ScopeData);
				}
			}
			TypeSymbol enclosing = context.RuleSet;
			ScopeContext scope;
			if (enclosing != null)
			{
				// Links each enclosing anonymous method to the next outer one found in parent
				// contexts, building the chain that captured references are later resolved
				// through.
				for (scope = context.Parent; scope != null; scope = scope.Parent)
				{
					if (scope.RuleSet != null && (object)scope.RuleSet != (object)enclosing)
					{
						enclosing.Parent = scope.RuleSet;
						enclosing = scope.RuleSet;
					}
				}
			}
			ScopeContext lambdaContext = context.Derive();
			lambdaContext.RuleSet = lambda;
			ڎ argumentType = null;
			ᄿ body;
			ڎ returnType;
			if (lambda.Origin != null && lambda.Origin.Kind == NodeKind2.ᚵ && ((ReferenceTemp)lambda.Origin).jpi != null)
			{
				body = ((ReferenceTemp)lambda.Origin).jpi;
				returnType = project.ᇤ(delegateType, invokeMethod.ᇥ.ৼ);
				if (returnType != null && returnType.Kind != ᄙ.ᓶ)
				{
					if (!project.CoerceExpression(lambdaContext, returnType, ref body))
					{
						return null;
					}
					if (body != null)
					{
						((ReferenceTemp)lambda.Origin).jpi = body;
					}
				}
				argumentType = project.GetArgumentType(lambdaContext.ᒆ, body);
			}
			ᄿ coerced;
			if (invokeMethod.ᇥ.ৼ != null && lambda.IsPublic)
			{
				// The result type is computed, then recomputed after inference runs so it reflects
				// any types that inference settled.
				lambda.MemberList.ᇥ = ((OverloadResolver)project).ᇤ(delegateType, (IList<ڎ>)null, invokeMethod.ᇥ.ৼ);
				project.س(lambda.MemberList.ᇥ, argumentType, currentClosures);
				lambda.MemberList.ᇥ = ((OverloadResolver)project).ᇤ(delegateType, (IList<ڎ>)null, invokeMethod.ᇥ.ৼ);
				if (lambda.Origin != null && lambda.Origin.Kind == NodeKind2.ᚵ && ((ReferenceTemp)lambda.Origin).jpi != null)
				{
					coerced = ((ReferenceTemp)lambda.Origin).jpi;
					if (!project.CoerceExpression(lambdaContext, lambda.MemberList.ᇥ, ref coerced))
					{
						project.HasFatalError = true;
					}
					if ((object)coerced != (object)((ReferenceTemp)lambda.Origin).jpi)
					{
						((ReferenceTemp)lambda.Origin).jpi = coerced;
						argumentType = project.GetArgumentType(lambdaContext.ᒆ, coerced);
					}
				}
			}
			if (argumentType != null && argumentType.IsFuture && (lambda.MemberList.ᇥ == null || !lambda.MemberList.ᇥ.IsDelegate) && lambda.Origin != null && lambda.Origin.Kind == NodeKind2.ᚵ && ((ReferenceTemp)lambda.Origin).jpi != null)
			{
				((ReferenceTemp)lambda.Origin).jpi = project.BindDelegateInvoke(lambdaContext.ᒆ, ((ReferenceTemp)lambda.Origin).jpi, argumentType);
			}
			ValueTrackingVisitor tracker = new ValueTrackingVisitor(lambda, project, lambdaContext);
			tracker.Visit(lambda.Origin);
			lambda.DeclaringSymbol = delegateType;
			return lambda;
		}

		private static ᄿ EmitDisplayClassInstance(CompilerProject project, ClassSymbol displayClass, ScopeContext context, MethodDefinition method, ScopeList scopes, CallNode constructorCall)
		{
			ElementBase2 original;
			// The body is wrapped in a block when it is not one already, so initializers can be
			// inserted in front of the existing statements.
			if (method.ᘊ == null || method.ᘊ.Kind != NodeKind2.ᚰ)
			{
				original = method.ᘊ;
				method.ᘊ = new BlockNode2((ElementBase2)null);
				if (original != null)
				{
					((BlockNode2)method.ᘊ).ݯ(original);
					original.Parent = method.ᘊ;
					method.ᘊ.ด.ጷ(original);
				}
			}
			AssignNode assignment = new AssignNode(method.ᘊ);
			// The instance of the display class is held in a new local appended to the method; its
			// slot is the last index at the time of the append.
			AttributeSpec local = new AttributeSpec("@AnonymousLocals", "@ANONYMOUSLOCALS", constructorCall.ᒜ);
			local.ด.ጷ(method.ด);
			local.ଡ଼ = true;
			local.ᜌ = true;
			local.gcd();
			method.ᛐ.Add(local);
			assignment.ጙ = new ConstantHandle(method.ᛐ.Count - 1);
			assignment.ጙ.ด.ጷ(method.ด);
			scopes.Container = assignment.ጙ;
			assignment.jpa = constructorCall;
			if (constructorCall.jjh == null)
			{
				constructorCall.jjh = new NamedArgumentList();
			}
			CapturedVariableRewriter rewriter = new CapturedVariableRewriter(scopes);
			for (int i = 0; i < scopes.Members.Count; i++)
			{
				DeclarationInfo member = scopes.Members[i];
				if (member != null)
				{
					ValueKind kind = member.Target.ValueKind;
					if (kind == ValueKind.ᘇ || kind == ValueKind.Փ || kind == ValueKind.ᘚ)
					{
						NamedArgument argument = constructorCall.jjh.ݯ();
						argument.DeclaringScope = member.Location;
						argument.IsField = true;
						argument.Value = member.Target;
						argument.ด.ጷ(method.ด);
					}
					rewriter.AddCaptureMapping(member.Target, member.Location);
				}
			}
			rewriter.RemoveHoistedLocals(project, context, method);
			method.ᘊ = rewriter.Visit(method.ᘊ);
			((ConstantHandle)scopes.Container).jhw = method.ᛐ.IndexOf(local);
			ElementBase2 initializer = assignment;
			// Captured arguments become field assignments that run right after the display class
			// is constructed, and the argument list is then cleared so the constructor call itself
			// takes no values.
			if (constructorCall.jjh != null && constructorCall.jjh.ا > 0)
			{
				initializer = new BlockNode2(method.ᘊ);
				assignment.Parent = initializer;
				((BlockNode2)initializer).ݯ(assignment);
				initializer.ด.ጷ(assignment.ด);
				for (int j = 0; j < constructorCall.jjh.ا; j++)
				{
					AssignNode fieldAssignment = new AssignNode(initializer);
					fieldAssignment.ጙ = new ParamRefNode(constructorCall.jjh[j].DeclaringScope as ᄒ, scopes.Container);
					fieldAssignment.jpa = constructorCall.jjh[j].Value;
					((BlockNode2)initializer).ݯ(fieldAssignment);
				}
				constructorCall.jjh.ݧ();
			}
			// For this method kind with an owner node, the initializer goes right after that node
			// rather than first, so it runs after the owner statement; otherwise it is placed at
			// the very start of the body.
			if (method.ᇪ == MethodKind2.Ꮣ && method.ᘊ is ScopeBlock2 && ((ScopeBlock2)method.ᘊ).Owner != null)
			{
				((ScopeBlock2)method.ᘊ).InsertChild(initializer, 1 + ((ScopeBlock2)method.ᘊ).IndexOfChild(((ScopeBlock2)method.ᘊ).Owner));
			}
			else
			{
				((BlockNode2)method.ᘊ).InsertChild(initializer, 0);
			}
			return assignment.ጙ;
		}

		internal static bool CreateDisplayClass(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method, ScopeList scopes, out ClassSymbol displayClass)
		{
			displayClass = new ClassSymbol(context.aFile, project);
			displayClass.ᔬ = ownerClass;
			int index = 1;
			string prefix = "<>C__DISPLAYCLASS";
			string suffix = "";
			if (method.ᆸ > 0)
			{
				// Generic methods give the display class a backtick arity suffix, so a method with
				// 2 type parameters yields a name ending in "`2".
				suffix = "`" + method.ᆸ.ToString();
			}
			// Display class names are numbered in hex, skipping any already taken in the owner
			// class, so a second closure host in the same class gets a fresh name, for example
			// index 1 then 2.
			while (ownerClass.GetNestedClass(ᄔ.ᔀ, prefix + index.ToString("x") + suffix) != null)
			{
				index++;
			}
			displayClass.acq("<>c__DisplayClass" + index.ToString("x") + suffix, prefix + index.ToString("x") + suffix);
			displayClass.ᔩ = ᄡ.ፄ;
			displayClass.ᔬ = ownerClass;
			project.AddCompilerGeneratedAttribute(displayClass);
			displayClass.ᕂ = project.UnknownType;
			ownerClass.ᔪ.Add((ڎ)displayClass);
			displayClass.ᔹ = true;
			if (!TypeValidator.ValidateTypeDefinition(project, displayClass) || !TypeValidator.ValidateTypeHierarchy(project, displayClass) || !TypeValidator.ValidateTypeSemantics(project, displayClass))
			{
				project.HasFatalError = true;
				return false;
			}
			// The count of generic parameters the display class has before copying the method's
			// ones; field types are shifted by this offset when they are mapped into the class.
			int genericOffset = displayClass.ᆸ;
			GenericParam parameter;
			GenericParameterSymbol source;
			if (method.ᆸ > 0)
			{
				for (int i = 0; i < method.ᆸ; i++)
				{
					parameter = displayClass.ᕷ();
					source = method.ᆹ(i);
					parameter.acq(source.ᆷ, source.iwf);
					parameter.ᖡ(source.EmptyPublicCtors);
					parameter.ᖠ(source.IsReference);
					for (int j = 0; j < source.ConstraintCount; j++)
					{
						parameter.ᖤ(source.GetConstraint(j));
					}
					parameter.ᒙ();
				}
			}
			CallNode constructorCall = new CallNode();
			if (displayClass.ᆸ > 0)
			{
				IList<ڎ> typeArguments = new List<ڎ>();
				// Type arguments are the enclosing type's parameters followed by the method's,
				// matching the order in which generic parameters were declared on the display
				// class.
				for (int i = 0; i < context.ᙓ.ᆸ; i++)
				{
					typeArguments.Add((ڎ)context.ᙓ.ᆹ(i));
				}
				for (int i = 0; i < ((context.ᒆ is MethodDefinition) ? ((MethodDefinition)context.ᒆ).ᆸ : 0); i++)
				{
					typeArguments.Add((ڎ)((MethodDefinition)context.ᒆ).ᆹ(i));
				}
				constructorCall.ᒜ = project.ᆺ(displayClass, typeArguments);
			}
			else
			{
				constructorCall.ᒜ = displayClass.SelfType;
			}
			constructorCall.jjl = CallKind.Ꮔ;
			constructorCall.jjm = displayClass.ᕼ(0);
			constructorCall.jji = constructorCall.ᒜ;
			constructorCall.ด.ጷ(method.ด);
			// Sealed or generic scope lists get an extra member here so the display class has a
			// field for it as well.
			if (scopes.IsSealed)
			{
				scopes.Members.Add(new DeclarationInfo((ᄿ)new NullExpression()));
			}
			else if (scopes.IsGeneric)
			{
				scopes.Members.Add(new DeclarationInfo((ᄿ)new NullExpression()));
			}
			for (int i = 0; i < scopes.Members.Count; i++)
			{
				DeclarationInfo member = scopes.Members[i];
				ڎ fieldType = project.ApplyGenericOffset(genericOffset, member.Target.ValueKind == ValueKind.Փ ? ownerClass.SelfType : project.GetArgumentType(context.ᒆ, member.Target), displayClass, null);
				if (fieldType == null)
				{
					project.AddDiagnostic(member.Target, ErrorCode.ᢤ, "");
					return false;
				}
				ItemRecord field = displayClass.ࢅ();
				field.ፂ = ᄡ.ፉ;
				field.Final = true;
				field.Static = true;
				field.Sig = fieldType;
				field.ላ = false;
				member.Location = field;
				// Each captured kind gets a field named after its source where one exists; cases
				// that continue are done, and the rest fall through to a generated unique "@With_"
				// name.
				switch (member.Target.ValueKind)
				{
				case ValueKind.ᗼ:
					// A with-value keeps its own name only if the owner class has no member of
					// that name already; otherwise it falls back to a generated name.
					if (((ExpressionWrapper)member.Target).ո.jit != null && ownerClass.ᖄ(((ExpressionWrapper)member.Target).ո.ᇒ, null, default(LookupFlags), false) == null)
					{
						field.apo(((ExpressionWrapper)member.Target).ո.jit, ((ExpressionWrapper)member.Target).ո.ᇒ);
						continue;
					}
					break;
				case ValueKind.ᘄ:
					field.apo(((MethodDefinition)context.ᒆ).ᛐ[((ConstantHandle)member.Target).jhw].ጘ, ((MethodDefinition)context.ᒆ).ᛐ[((ConstantHandle)member.Target).jhw].jtb);
					continue;
				case ValueKind.ᘇ:
					field.apo(context.ᒆ.iri[((ArgumentLoad)member.Target).ᙹ].ጘ, context.ᒆ.iri[((ArgumentLoad)member.Target).ᙹ].jru);
					continue;
				case ValueKind.ᇥ:
					field.apo("@RESULT", "@Result");
					continue;
				case ValueKind.Փ:
					field.apo("@SELF", "@Self");
					continue;
				}
				index = 0;
				prefix = "@WITH_";
				while (ownerClass.ᖄ(prefix + index.ToString("x"), null, default(LookupFlags), false) != null)
				{
					index++;
				}
				field.apo("@With_" + index.ToString("x"), prefix + index.ToString("x"));
			}
			EmitDisplayClassInstance(project, displayClass, context, method, scopes, constructorCall);
			return true;
		}

		internal static void CreateClosureMethods(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method)
		{
			if (!project.HasFatalError)
			{
				ClassSymbol displayClass = ownerClass;
				// A display class is built only when something is captured; otherwise the closure
				// methods are placed directly on the owner class.
				if (method.ᙜ.Members != null && method.ᙜ.Members.Count > 0 && !CreateDisplayClass(project, context, ownerClass, method, method.ᙜ, out displayClass))
				{
					project.HasFatalError = true;
					return;
				}
				for (int i = 0; i < method.ᙜ.Count; i++)
				{
					CreateClosureMethod(project, context, ownerClass, method, method.ᙜ[i], displayClass);
				}
				// The scopes are cleared once handled so a later pass over the same method does
				// not generate its closure methods twice.
				method.ᙜ.Clear();
			}
		}

		private static void CreateClosureMethod(CompilerProject project, ScopeContext context, ClassSymbol ownerClass, MethodDefinition method, ScopeEntry scope, ClassSymbol displayClass)
		{
			int index = 0;
			string prefix = "<" + context.ᒆ.ᇒ + ">B__";
			// The closure binds to itself when the method has that flag set or the scope is
			// inactive, and only when no separate display class was created.
			bool bindToSelf = (method.ላ || !scope.IsActive) && (object)displayClass == (object)context.ᙓ;
			// Closure method names are numbered in hex from 0, skipping names already used in the
			// host class.
			while (displayClass.ᖄ(prefix + index.ToString("x"), null, default(LookupFlags), bindToSelf) != null)
			{
				index++;
			}
			MethodDefinition closureMethod = CompilerProject.ݞ(displayClass, "<" + context.ᒆ.ጘ + ">b__" + index.ToString("x"), prefix + index.ToString("x"), MethodKind2.Ꮥ, bindToSelf, ᄡ.ፉ);
			closureMethod.ด.ጷ(scope.Symbol.ด);
			ڎ closureType;
			if (closureMethod.jan.ᆸ > 0)
			{
				IList<ڎ> typeArguments = new List<ڎ>();
				for (int i = 0; i < ownerClass.ᆸ; i++)
				{
					typeArguments.Add((ڎ)ownerClass.ᆹ(i));
				}
				for (int i = 0; i < method.ᆸ; i++)
				{
					typeArguments.Add((ڎ)method.ᆹ(i));
				}
				closureType = project.ᆺ(closureMethod.jan, typeArguments);
			}
			else
			{
				closureType = closureMethod.jan.SelfType;
			}
			// When the closure is hosted on the enclosing class itself, it must carry the method's
			// own generic parameters because no display class carries them.
			if ((object)displayClass == (object)context.ᙓ)
			{
				for (int i = 0; i < method.ᆸ; i++)
				{
					GenericParam parameter = closureMethod.ᕷ();
					GenericParameterSymbol source = ((MethodDefinition)context.ᒆ).ᆹ(i);
					parameter.acq(source.ᆷ, source.iwf);
					parameter.ᖡ(source.EmptyPublicCtors);
					parameter.ᖠ(source.IsReference);
					for (int j = 0; j < source.ConstraintCount; j++)
					{
						parameter.ᖤ(source.GetConstraint(j));
					}
					parameter.ᒙ();
				}
			}
			for (int i = 0; i < scope.Symbol.MemberList.ሏ; i++)
			{
				// Parameters of this kind are declared as plain positional parameters on the
				// closure method; all others keep their kind.
				if (scope.Symbol.MemberList[i].ᇣ == ᄣ.ፏ)
				{
					closureMethod.jsy.ᙧ(scope.Symbol.MemberList[i].ጘ, scope.Symbol.MemberList[i].jru, scope.Symbol.MemberList[i].ԛ, ᄣ.Positional);
				}
				else
				{
					closureMethod.jsy.ᙧ(scope.Symbol.MemberList[i].ጘ, scope.Symbol.MemberList[i].jru, scope.Symbol.MemberList[i].ԛ, scope.Symbol.MemberList[i].ᇣ);
				}
			}
			closureMethod.jsy.ᇥ = scope.Symbol.MemberList.ᇥ;
			// Parameter and result types are shifted by the owner's generic parameter count and
			// written back to the anonymous method, so both signatures keep agreeing.
			if (context.ᒆ is MethodDefinition && ((MethodDefinition)context.ᒆ).ᆸ > 0 || (object)context.ᒆ.irh != (object)closureMethod.jan)
			{
				int offset = context.ᒆ.irh.ᆸ;
				for (int i = 0; i < closureMethod.ᇠ; i++)
				{
					closureMethod.jsy[i].ԛ = project.ApplyGenericOffset(offset, scope.Symbol.MemberList[i].ԛ, displayClass, (object)displayClass == (object)context.ᙓ ? closureMethod : null);
					scope.Symbol.MemberList[i].ԛ = closureMethod.jsy[i].ԛ;
				}
				closureMethod.jsy.ᇥ = project.ApplyGenericOffset(offset, scope.Symbol.MemberList.ᇥ, displayClass, (object)displayClass == (object)context.ᙓ ? closureMethod : null);
				scope.Symbol.MemberList.ᇥ = closureMethod.jsy.ᇥ;
			}
			closureMethod.ᘊ = scope.Symbol.Origin;
			closureMethod.ᙜ = scope.ChildScopes;
			sg remapper = new sg(project, (object)displayClass != (object)ownerClass ? null : closureMethod, (object)displayClass == (object)context.ᙓ ? closureMethod.jan : displayClass, context.ᒆ.irh.ᆸ);
			closureMethod.ᘊ = remapper.Visit(closureMethod.ᘊ);
			// Nested anonymous methods are processed after this body is remapped, using this
			// closure's host class as their owner.
			if (closureMethod.ᙜ != null)
			{
				CreateClosureMethods(project, context, displayClass, closureMethod);
			}
			CallNode constructorCall = new CallNode();
			constructorCall.jjl = CallKind.Ꮔ;
			constructorCall.jji = scope.Symbol.DeclaringSymbol;
			ᄖ constructors = new ᄖ();
			constructorCall.jji.GetConstructors(ᄔ.ᔀ, constructors);
			constructorCall.jjm = constructors.ᇑ(0);
			constructorCall.ᒜ = constructorCall.jji;
			constructorCall.ด.ጷ(scope.Symbol.ด);
			// The first delegate constructor argument is the target object: a literal when bound
			// to itself, a null when hosted on the owner class, and otherwise the display class
			// instance.
			if (bindToSelf)
			{
				constructorCall.jjn.ݯ((ᄿ)new LiteralNode(), project.UnknownType, ᄣ.Positional);
			}
			else if ((object)ownerClass == (object)displayClass)
			{
				constructorCall.jjn.ݯ((ᄿ)new NullExpression(), project.UnknownType, ᄣ.Positional);
			}
			else
			{
				constructorCall.jjn.ݯ(method.ᙜ.Container, project.UnknownType, ᄣ.Positional);
			}
			MethodCallNode methodReference = new MethodCallNode();
			methodReference.jil = closureMethod;
			methodReference.jii = closureType;
			if (methodReference.jil.ᆸ > 0)
			{
				methodReference.ᗩ = new List<ڎ>();
				for (int j = 0; j < method.ᆸ; j++)
				{
					methodReference.ᗩ.Add((ڎ)method.ᆹ(j));
				}
			}
			constructorCall.jjn.ݯ((ᄿ)methodReference, project.IntPtrType, ᄣ.Positional);
			scope.Symbol.BaseType = constructorCall;
			// A closure with no result type whose body is a bare expression is turned into an
			// assignment statement, so the value is evaluated for its effects only.
			if (closureMethod.jsy.ᇥ == null && closureMethod.ᘊ != null && closureMethod.ᘊ.Kind == NodeKind2.ᚵ && ((ReferenceTemp)closureMethod.ᘊ).jpi != null)
			{
				AssignNode statement = new AssignNode((ElementBase2)null);
				statement.jpa = ((ReferenceTemp)closureMethod.ᘊ).jpi;
				statement.ด.ጷ(closureMethod.ᘊ.ด);
				closureMethod.ᘊ = statement;
			}
			// Each entry is resolved through the display class fields only after the closure
			// method exists.
			for (int j = 0; j < scope.Entries.Count; j++)
			{
				scope.Entries[j].ඨ = ResolveCapturedReference(project, context, scope, scope.Entries[j].ඨ);
			}
			scope.Role = closureMethod;
		}

		/// <summary>
		/// Walks from the anonymous method's parent scope outward to the method level, returning a
		/// field reference for the first scope that captured the value; the instance chain follows
		/// each generic scope's self field on the way out.
		/// </summary>
		private static ᄿ ResolveCapturedReference(CompilerProject project, ScopeContext context, ScopeEntry scope, ᄿ value)
		{
			ᄿ instance = new NullExpression();
			ScopeEntry current = ((scope.Symbol.Parent != null) ? scope.Symbol.Parent.ScopeData : null);
			while (true)
			{
				ScopeList scopes = ((current == null) ? context.ᒆ.ᙜ : current.ChildScopes);
				if (scopes != null && scopes.Members != null)
				{
					if (value.ValueKind != ValueKind.Փ || !scopes.IsGeneric)
					{
						for (int i = 0; i < scopes.Members.Count; i++)
						{
							if (ᄿ.ᗶ(scopes.Members[i].Target, value))
							{
								return new ParamRefNode((ᄒ)scopes.Members[i].Location, instance);
							}
						}
					}
					if (scopes.Members.Count > 0 && scopes.IsGeneric)
					{
						for (int i = 0; i < scopes.Members.Count; i++)
						{
							if (scopes.Members[i].Target.ValueKind == ValueKind.Փ)
							{
								instance = new ParamRefNode((ᄒ)scopes.Members[i].Location, instance);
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
			// Values not captured by any enclosing scope are returned unchanged.
			return value;
		}

		private class CapturedVariableRewriter : ExpressionRewriter
		{
			private ScopeList scopes;
			private List<AttributeSpec> originalLocals;
			private List<AttributeSpec> currentLocals;
			private List<ᄿ> capturedValues = new List<ᄿ>();
			private List<ᄒ> capturedFields = new List<ᄒ>();

			public CapturedVariableRewriter(ScopeList scopes) : base(true)
			{
				this.scopes = scopes;
			}

			public void AddCaptureMapping(ᄿ value, ᄒ field)
			{
				capturedValues.Add(value);
				capturedFields.Add(field);
			}

			protected override ᄿ VisitAnonymousMethodValue(TypeSymbol node)
			{
				return node;
			}

			public void RemoveHoistedLocals(CompilerProject project, ScopeContext context, MethodDefinition method)
			{
				// Slots are walked from the highest index down so that RemoveAt does not shift the
				// indexes of slots still to be checked.
				for (int i = method.ᛐ.Count - 1; i >= 0; i--)
				{
					int found = -1;
					for (int j = capturedValues.Count - 1; j >= 0; j--)
					{
						ᄿ value = capturedValues[j];
						if (value.ValueKind == ValueKind.ᘄ && ((ConstantHandle)value).jhw == i)
						{
							found = j;
							break;
						}
					}
					if (found != -1)
					{
						AttributeSpec local = method.ᛐ[i];
						// A snapshot of the locals list is taken once, before the first removal,
						// so VisitLocalValue can later translate an old slot index into its
						// position in the shortened list.
						if (originalLocals == null)
						{
							originalLocals = new List<AttributeSpec>(method.ᛐ);
							currentLocals = method.ᛐ;
						}
						// A hoisted local no longer needs its own slot; its value now lives in a
						// display class field, and any initializer is moved into an assignment to
						// that field at the start of the body.
						method.ᛐ.RemoveAt(i);
						if (local.ᜊ != null)
						{
							AssignNode assignment = new AssignNode(method.ᘊ);
							assignment.ጙ = new ParamRefNode(capturedFields[found], scopes.Container);
							assignment.ጙ.ด.ጷ(local.ด);
							ᄿ initialValue = local.ᜊ;
							if (!project.CoerceExpression(context, local.ᜋ, ref initialValue))
							{
								project.HasFatalError = true;
							}
							else
							{
								assignment.jpa = initialValue;
								((BlockNode2)method.ᘊ).InsertChild(assignment, 0);
							}
						}
					}
				}
			}

			private int FindCapture(ᄿ value)
			{
				for (int i = 0; i < capturedValues.Count; i++)
				{
					ᄿ captured = capturedValues[i];
					if (captured.ValueKind == value.ValueKind)
					{
						switch (captured.ValueKind)
						{
						case ValueKind.ᘄ:
							if (((ConstantHandle)captured).jhw == ((ConstantHandle)value).jhw)
							{
								return i;
							}
							break;
						case ValueKind.ᇥ:
							return i;
						case ValueKind.ᘇ:
							if (((ArgumentLoad)captured).ᙹ == ((ArgumentLoad)value).ᙹ)
							{
								return i;
							}
							break;
						case ValueKind.ᗼ:
							if ((object)((ExpressionWrapper)captured).ո == (object)((ExpressionWrapper)value).ո)
							{
								return i;
							}
							break;
						case ValueKind.ᘔ:
							if ((object)((AnonymousFieldValue)captured).jig == (object)((AnonymousFieldValue)value).jig)
							{
								return i;
							}
							break;
						}
					}
				}
				return -1;
			}

			private int FindCapture(ArgumentItem item)
			{
				for (int i = 0; i < capturedValues.Count; i++)
				{
					ᄿ captured = capturedValues[i];
					if (captured.ValueKind == ValueKind.ᗼ && (object)((ExpressionWrapper)captured).ո == (object)item)
					{
						return i;
					}
				}
				return -1;
			}

			private ᄿ ReplaceCaptured(ᄿ value)
			{
				int found = FindCapture(value);
				if (found == -1)
				{
					return value;
				}
				ParamRefNode reference = new ParamRefNode(capturedFields[found], scopes.Container);
				reference.ด.ጷ(value.ด);
				return reference;
			}

			protected override ᄿ VisitLocalValue(ConstantHandle node)
			{
				ᄿ result = ReplaceCaptured(node);
				// When the local was not captured but the locals list was rewritten, the old slot
				// number is mapped through the snapshot to the local's new position, so surviving
				// locals keep referring to the same declaration after earlier slots were removed.
				if ((object)result == (object)node && originalLocals != null)
				{
					result = new ConstantHandle(currentLocals.IndexOf(originalLocals[node.jhw]));
					result.ด.ጷ(node.ด);
				}
				return result;
			}

			protected override ᄿ VisitResultValue(DefaultValueNode node)
			{
				return ReplaceCaptured(node);
			}

			protected override ᄿ VisitParamValue(ArgumentLoad node)
			{
				return ReplaceCaptured(node);
			}

			protected override ᄿ VisitAnonymousFieldValue(AnonymousFieldValue node)
			{
				return ReplaceCaptured(node);
			}

			protected override ᄿ VisitWithValue(ExpressionWrapper node)
			{
				return ReplaceCaptured(node);
			}

			public override ElementBase2 VisitBegin(BlockNode2 node)
			{
				if (node.Ἲ != null)
				{
					// Declarations of captured variables are removed from the block, back to front
					// so removal does not shift the remaining indexes.
					for (int i = node.Ἲ.ا - 1; i >= 0; i--)
					{
						int found = FindCapture((ᄿ)node.Ἲ[i].jom);
						if (found != -1)
						{
							node.Ἲ.ᅫ(i);
						}
					}
				}
				return base.VisitBegin(node);
			}

			public override ElementBase2 VisitWith(StatementBlock node)
			{
				for (int i = 0; i < node.ا; i++)
				{
					int found = FindCapture(node[i]);
					if (found != -1)
					{
						node[i].jir = new ParamRefNode(capturedFields[found], scopes.Container);
						node[i].jir.ด.ጷ(node.ด);
					}
				}
				return base.VisitWith(node);
			}

			public override pu VisitExceptItem(pu node)
			{
				if (node.jpf != null)
				{
					int found = FindCapture(node.jpf.ո);
					if (found != -1)
					{
						node.jpf.ո.jir = new ParamRefNode(capturedFields[found], scopes.Container);
						node.jpf.ո.jir.ด.ጷ(node.ด);
					}
				}
				return base.VisitExceptItem(node);
			}

			public override ElementBase2 VisitFor(ConditionalNode node)
			{
				int found = FindCapture(node.Body);
				if (found != -1)
				{
					node.Body.jir = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Body.jir.ด.ጷ(node.ด);
				}
				return base.VisitFor(node);
			}

			public override ElementBase2 VisitForIn(NegatedConditional node)
			{
				int found = FindCapture(node.Body);
				if (found != -1)
				{
					node.Body.jir = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Body.jir.ด.ጷ(node.ด);
				}
				found = FindCapture(node.Tail);
				if (found != -1)
				{
					node.Tail.jir = new ParamRefNode(capturedFields[found], scopes.Container);
					node.Tail.jir.ด.ጷ(node.ด);
				}
				return base.VisitForIn(node);
			}
		}
	}
}
