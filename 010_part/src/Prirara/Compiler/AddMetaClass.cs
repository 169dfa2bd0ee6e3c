/*
 * Moves class-level behavior onto a class's companion metaclass so it can be reached through the
 * metaclass's singleton instance. For an instance constructor, it adds a compiler-generated "new"
 * method to the metaclass, whose body either constructs the class with the same arguments or
 * throws. For a static method it works the other way round. The method itself is moved to the
 * metaclass as an instance method, and a static stub with the original name stays on the class and
 * forwards each call through the metaclass's instance field. Each path leaves the method either
 * linked or no longer static, so a repeated call returns early.
 */
namespace Prirara.Compiler
{
	using System;
	using System.Collections.Generic;
	using CoreModel;
	using FrontEnd;
	using Metadata;
	using Visibility = CoreModel.AccessLevel;
	using TypeSymbol = CoreModel.TypeReference;
	using StringConstant = CoreModel.ConstantValue;

	internal static partial class MetaClassBuilder
	{
		internal static void BindGenericOverride(CompilerProject project, ScopeContext scope, ClassSymbol classSymbol, MethodDefinition method)
		{
			// Without a metaclass there is nothing to bind to, so the method stays as declared.
			if (classSymbol.MetaClassSymbol == null)
			{
				return;
			}
			// A constructor gets LinkedMethod once its factory exists, so this stops a second
			// factory being added.
			if (method.LinkedMethod != null)
			{
				return;
			}
			if (method.Kind == MethodKind2.Constructor)
			{
				// Static constructors stay on the class; only instance constructors get a factory
				// on the metaclass.
				if (method.IsStatic)
				{
					return;
				}
				var wrapper = classSymbol.MetaClassSymbol.AddMethod();
				wrapper.Signature.Assign(method.Signature);
				wrapper.IsCompilerGenerated = true;
				method.LinkedMethod = wrapper;
				// The factory's declared result is the object type, not the class it builds.
				wrapper.Signature.ResultType = project.FObjectTypeDef;
				wrapper.Position.Assign(method.Position);
				// Every instance constructor maps to a method named new on the metaclass, so
				// overloads differ only by signature.
				wrapper.SetName("new", "NEW");
				wrapper.Attributes = method.Attributes;
				wrapper.Unit = method.Unit;
				wrapper.IsOverride = method.IsOverride;
				wrapper.Visibility = method.Visibility;
				for (var i = 0; i < wrapper.Signature.Count; i++)
				{
					var parameter = wrapper.Signature[i];
					// The signature was copied, so each parameter carrying a Tag is re-pointed at
					// the constructor's parameter at the same index.
					if (parameter.Tag != null)
					{
						parameter.Tag = method.Signature[i];
					}
				}
				// Replaces the value copied above: the factory counts as an override exactly when
				// the constructor had no attribute flags. The constructor's flags are then
				// cleared, so any abstract or virtual marking lives only on the factory.
				wrapper.IsOverride = method.Attributes == MethodFlags.None;
				method.Attributes = MethodFlags.None;
				wrapper.Body = new BlockNode2(null);
				wrapper.Body.Position.Assign(wrapper.Position);
				var generated = true;
				wrapper.IsCompilerGenerated = generated;
				// An abstract class or a constructor flagged abstract cannot be instantiated, so
				// the factory body throws instead of constructing.
				if (classSymbol.IsAbstract || wrapper.Attributes == MethodFlags.Abstract)
				{
					// An abstract factory becomes virtual, and the constructor itself is given an
					// empty body.
					if (wrapper.Attributes == MethodFlags.Abstract)
					{
						wrapper.Attributes = MethodFlags.Virtual;
						method.Body = new ScopeBlock2(null);
					}
					var raise = new ExprNodeD((BlockNode2)wrapper.Body);
					raise.Position.Assign(wrapper.Position);
					((BlockNode2)wrapper.Body).Add(raise);
					var exceptionCall = new CallNode
					{
						Kind = CallKind.Constructor
					};
					exceptionCall.Position.Assign(method.Position);
					raise.Exception = exceptionCall;
					// Builds the equivalent of throw new System.Exception("Abstract Class"). If
					// overload resolution for that constructor fails, the project is marked fatal
					// and binding stops.
					exceptionCall.TargetType = project.Resolver.FindType("SYSTEM.EXCEPTION");
					exceptionCall.Self = new CoreModel.LocalVariableExpression(method.Position, exceptionCall.TargetType);
					var message = exceptionCall.Arguments.Add();
					message.Value = new CodeModel.ConstantInitializer
					{
						Value = new StringConstant(project.FStringTypeDef)
						{
							Text = "Abstract Class",
						},
					};
					if (!CallBinder.ResolveCall(project, scope, exceptionCall)) { project.HasFatalError = true; return; }
				}
				else
				{
					// Non-abstract case: the factory's result is a new instance, made by calling
					// the original constructor with the factory's own arguments.
					var assign = new AssignNode((BlockNode2)wrapper.Body);
					assign.Position.Assign(wrapper.Position);
					((BlockNode2)wrapper.Body).Add(assign);
					assign.Target = new DefaultValueNode();
					assign.Target.Position.Assign(method.Position);
					// For a generic class, the constructed type is the class instantiated with the
					// metaclass's type arguments, because the factory sits in the metaclass's
					// generic context.
					var call = new CallNode
					{
						Kind = CallKind.Constructor,
						Method = method,
						TargetType = (classSymbol.GenericCount > 0) ? project.MakeGenericType(classSymbol, ((GenericInstance)classSymbol.MetaClassSymbol.SelfType).TypeArguments) : classSymbol,
					};
					call.Position.Assign(method.Position);
					call.ResultType = call.TargetType;
					assign.Source = call;
					// Each argument loads the factory parameter at the same index, using the
					// constructor's mode and type, so the call passes everything straight through.
					for (var i = 0; i < method.Signature.Count; i++)
					{
						var argument = call.Arguments.Add();
						argument.Mode = method.Signature[i].Mode;
						argument.Type = method.Signature[i].Type;
						argument.Value = new ArgumentLoad
						{
							Index = i,
						};
						argument.Value.Position.Assign(method.Position);
					}
				}
			}
			else
			{
				// In this branch only static methods move; instance methods, external methods,
				// operators and names starting with @@ keep their place on the class.
				if (!method.IsStatic)
				{
					return;
				}
				if (method.IsExternal)
				{
					return;
				}
				if (method.Kind == MethodKind2.Operator)
				{
					return;
				}
				if (method.UpperName.StartsWith("@@"))
				{
					return;
				}
				// NEW is the name given to the constructor factories above; these two names are
				// reported as reserved and treated as fatal.
				if (method.UpperName == "NEW" || method.UpperName == "GET_INSTANCE")
				{
					project.ReportError(method, OpCode.ReservedClassMethodName, method.SourceName);
					project.HasFatalError = true;
					return;
				}
				// The stub takes the method's place on the class, with the same signature and
				// names, and it receives the method's generic parameters.
				var stub = classSymbol.AddMethod();
				stub.Signature.Assign(method.Signature);
				method.MoveGenericParametersTo(stub);
				stub.Position.Assign(method.Position);
				stub.SetName(method.SourceName, method.UpperName);
				stub.Attributes = MethodFlags.None;
				stub.Unit = method.Unit;
				stub.IsCompilerGenerated = true;
				TypeSymbol ownerType = classSymbol;
				List<TypeSymbol> stubGenericParameters = null;
				List<TypeSymbol> methodGenericParameters = null;
				// ownerType is the class instantiated with the metaclass's type arguments, the
				// context into which the moved method's types are translated.
				if (ownerType.GenericCount > 0)
				{
					ownerType = project.MakeGenericType(ownerType, ((GenericInstance)classSymbol.MetaClassSymbol.SelfType).TypeArguments);
				}
				if (stub.GenericCount > 0)
				{
					stubGenericParameters = new List<TypeSymbol>();
					methodGenericParameters = new List<TypeSymbol>();
				}
				// The method gave its generic parameters to the stub, so fresh ones are made with
				// the same names and reference and constructor flags. The two lists pair them by
				// index: for a static M<T>(), the stub keeps T and the method gets a new T.
				for (int i = 0; i < stub.GenericCount; i++)
				{
					var methodParameter = method.AddGenericParameter();
					var stubParameter = stub.GetGenericParam(i);
					methodParameter.AssignName(stubParameter.Name, stubParameter.UpperName);

					methodParameter.SetIsReference(stubParameter.IsReference);
					methodParameter.SetEmptyPublicCtors(stubParameter.EmptyPublicCtors);

					methodGenericParameters.Add(methodParameter);
					stubGenericParameters.Add(stubParameter);
				}
				// Constraints are added in a second pass, after every new parameter exists, so a
				// constraint such as U : T can be mapped onto the method's own parameters.
				for (int i = 0; i < stub.GenericCount; i++)
				{
					var methodParameter = (BranoMex.Prirara.Compiler.GenericParam)method.GetGenericParam(i);
					var stubParameter = stub.GetGenericParam(i);
					for (int c = 0; c < stubParameter.ConstraintCount; c++)
					{
						methodParameter.AddConstraint(project.InstantiateType(ownerType, methodGenericParameters, stubParameter.GetConstraint(c)));
					}
					methodParameter.Complete();
				}
				// The moved method's parameter and result types are rewritten into ownerType and
				// its new generic parameters; the stub keeps the original types.
				for (int i = 0; i < stub.Signature.Count; i++)
				{
					var parameter = stub.Signature[i];
					if (parameter.Tag != null)
					{
						parameter.Tag = method.Signature[i];
					}
					method.Signature[i].Type = project.InstantiateType(ownerType, methodGenericParameters, method.Signature[i].Type);
				}
				if (method.Signature.ResultType != null)
				{
					method.Signature.ResultType = project.InstantiateType(ownerType, methodGenericParameters, method.Signature.ResultType);
				}
				// The method becomes an instance method of the metaclass; the stub, static on the
				// class, links to it.
				method.DeclaringClass = classSymbol.MetaClassSymbol;
				method.IsStatic = false;
				stub.LinkedMethod = method;
				stub.IsStatic = true;
				stub.Visibility = method.Visibility;
				// The stub keeps the declared visibility while the method, now on the nested
				// metaclass, is widened: private becomes assembly, and protected or
				// assembly-and-protected become assembly-or-protected.
				switch (method.Visibility)
				{
				case Visibility.Private: method.Visibility = Visibility.Assembly; break;
				case Visibility.Protected:
				case Visibility.AssemblyAndProtected: method.Visibility = Visibility.AssemblyOrProtected; break;
				}

				stub.Body = new BlockNode2(null);
				stub.Body.Position.Assign(stub.Position);
				var generated = true;
				stub.IsCompilerGenerated = generated;

				// Custom attributes move to the stub, which is the member callers see under the
				// original name.
				stub.CustomAttributes = method.CustomAttributes;
				method.CustomAttributes = null;

				var forwardAssign = new AssignNode((BlockNode2)stub.Body);
				forwardAssign.Position.Assign(stub.Position);
				((BlockNode2)stub.Body).Add(forwardAssign);

				// The result is assigned only when there is one; a void stub just evaluates the
				// call.
				if (stub.Signature.ResultType != null)
				{
					forwardAssign.Target = new DefaultValueNode();
					forwardAssign.Target.Position.Assign(stub.Position);
				}

				// The forwarding call is typed against the metaclass instantiated with the class's
				// type arguments, the reverse of the ownerType mapping above.
				ownerType = classSymbol.MetaClassSymbol;
				if (ownerType.GenericCount > 0)
				{
					ownerType = project.MakeGenericType(ownerType, ((GenericInstance)classSymbol.SelfType).TypeArguments);
				}
				var forwardCall = new CallNode();
				forwardCall.Position.Assign(stub.Position);
				forwardAssign.Source = forwardCall;
				// The receiver is the metaclass's field 0, which BuildMetaClassMembers adds first
				// as the static instance field.
				var instanceAccess = new FieldAccessExpression
				{
					Field = classSymbol.MetaClassSymbol.GetField(0),
					OwnerType = ownerType,
				};
				instanceAccess.Position.Assign(stub.Position);
				forwardCall.Self = instanceAccess;
				forwardCall.Kind = CallKind.Instance;
				forwardCall.Method = method;
				forwardCall.TargetType = ((FieldAccessExpression)forwardCall.Self).OwnerType;
				forwardCall.ResultType = project.InstantiateType(ownerType, stubGenericParameters, method.Signature.ResultType);
				// A generic method gets the stub's generic parameters as type arguments, in order,
				// so M<T> forwards as instance.M<T>.
				if (method.GenericCount > 0)
				{
					forwardCall.Arguments.GenericArguments = new List<TypeSymbol>();
					for (var i = 0; i < method.GenericCount; i++)
					{
						forwardCall.Arguments.GenericArguments.Add(stubGenericParameters[i]);
					}
				}
				for (var i = 0; i < stub.Signature.Count; i++)
				{
					var argument = forwardCall.Arguments.Add();
					argument.Mode = stub.Signature[i].Mode;
					argument.Type = project.InstantiateType(ownerType, stubGenericParameters, stub.Signature[i].Type);
					argument.Value = new ArgumentLoad
					{
						Index = i,
					};
					argument.Value.Position.Assign(stub.Position);
				}

				// An abstract static method becomes a virtual metaclass method whose body throws
				// the same Abstract Class exception. If the exception constructor cannot be
				// resolved, the project is marked fatal.
				if (method.Attributes == MethodFlags.Abstract)
				{
					method.Attributes = MethodFlags.Virtual;
					method.Body = new BlockNode2(null);
					method.IsCompilerGenerated = true;
					var raise = new ExprNodeD((BlockNode2)method.Body);
					((BlockNode2)method.Body).Add(raise);
					var exceptionCall = new CallNode
					{
						Kind = CallKind.Constructor
					};
					exceptionCall.Position.Assign(method.Position);
					raise.Exception = exceptionCall;
					exceptionCall.TargetType = project.Resolver.FindType("SYSTEM.EXCEPTION");
					exceptionCall.Self = new CoreModel.LocalVariableExpression(method.Position, exceptionCall.TargetType);
					var message = exceptionCall.Arguments.Add();
					message.Value = new CodeModel.ConstantInitializer
					{
						Value = new StringConstant(project.FStringTypeDef)
						{
							Text = "Abstract Class",
						},
					};
					if (!CallBinder.ResolveCall(project, scope, exceptionCall)) { project.HasFatalError = true; }
				}
			}
		}
	}
}
