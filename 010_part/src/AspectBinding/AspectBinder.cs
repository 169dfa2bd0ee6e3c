/*
 * Binds an aspect declaration to a target symbol and produces an AttributeApplier for it.
 * BindAspect checks the aspect type against the base aspect type and the decorator lookups done in
 * the constructor. It then turns the constructor and named arguments into constant values,
 * attaches cached attribute info and asks ValidateAspectTarget to check the class that owns the
 * target. ValidateAspectTarget collects every unmet requirement of that class before it fails.
 * Runner and Services share one lazy CreateRunner call, which builds both in a separate app domain
 * on first access of either.
 */
namespace AspectBinding
{
	#region Using Directives
		using System;
		using System.Reflection;

		using BranoMex.Prirara.Cirrus;
		using BranoMex.Prirara.Compiler.Properties;

		using Metadata;
		using CoreModel;
		using FrontEnd;
	#endregion
	public class AspectBinder
	{
		/// <summary>
		/// Project that supplies the resolver, the base aspect type, diagnostics and the
		/// HasFatalError flag used on every failure path.
		/// </summary>
		internal CompilerProject Host;
		/// <summary>
		/// Set together with runner only by CreateRunner, so read both through Services and Runner
		/// to have them created on demand.
		/// </summary>
		internal CompilerHost services;
		internal BranoMex.Prirara.Cirrus.Implementation.Runner runner;

		internal TypeReference autoGenMethodDecorator;

		internal TypeReference methodInterfaceDecorator;
		internal TypeReference typeInterfaceDecorator;
		internal TypeReference fieldInterfaceDecorator;
		internal TypeReference propertyInterfaceDecorator;
		internal TypeReference eventInterfaceDecorator;

		internal TypeReference methodImplementationDecorator;
		internal TypeReference typeImplementationDecorator;
		internal TypeReference propertyImplementationDecorator;
		internal TypeReference eventImplementationDecorator;

		/// <summary>
		/// 0 means not yet computed, 1 means every checked decorator type was found, 2 means at
		/// least one was missing; DecoratorsAvailable computes it once and nothing resets it.
		/// </summary>
		private int decoratorState;

		#region Operations

		internal CompilerHost Services
		{
			get
			{
				if (services == null)
					CreateRunner();
				return services;
			}
		}

		/// <summary>
		/// Each null return comes after a diagnostic has been reported and HasFatalError set,
		/// either here or inside ValidateAspectTarget.
		/// </summary>
		public AttributeApplier BindAspect(AspectDeclaration aspect, SymbolOwner target)
		{
			// An implementation type, when present, takes precedence over the declared aspect type
			// for checks, caching and the applier.
			TypeReference lAspectType = aspect.ImplementationType;
			if (lAspectType == null)
				lAspectType = aspect.Type;

			// Either failure reports a type mismatch whose argument joins the aspect's display
			// name and the base aspect interface name with '|'.
			if ((!DecoratorsAvailable) || (!Host.FBaseAspectType.IsCompatibleWith(lAspectType, null)))
			{
				Host.AddDiagnostic(aspect, ErrorCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(lAspectType) + "|BranoMex.Prirara.Cirrus.IBaseAspect");
				Host.HasFatalError = true;
				return null;
			}

			object[] lArgs = new object[aspect.ArgumentCount];
			try
			{
				// Order maps an argument's position to its parameter index when it is not null, so
				// with Order = [1, 0] argument 0 is converted to parameter 1's type.
				for (int i = 0; i < aspect.ArgumentCount; i++)
					lArgs[i] = this.CreateValue(aspect.Arguments[i].Expression, aspect.Constructor.GetParameter(aspect.Arguments.Order == null ? i : aspect.Arguments.Order[i]).Type);

				AttributeApplier result = new AttributeApplier(this, aspect, lAspectType, lArgs);

				// Attribute info is cached on the aspect type, so later aspects of that type skip
				// ReadAttributes; if it produced null, the cache holds null, the type test fails
				// next time and it is read again.
				if (lAspectType.CachedAttributeInfo is OverloadResolver.AttributeInfo)
					result.Info = (OverloadResolver.AttributeInfo)lAspectType.CachedAttributeInfo;
				else
				{
					OverloadResolver.AttributeInfo lInfo = null;
					Host.ReadAttributes(Host.Resolver, target, lAspectType, ref lInfo);

					lAspectType.CachedAttributeInfo = lInfo;

					result.Info = lInfo;
				}

				// With no attribute info the target is not validated at all.
				if ((result.Info != null) && (!ValidateAspectTarget(result.Info, target, aspect)))
					return null;

				// Named argument values are converted without a target type and passed to the
				// applier under their raw names.
				for (int i = 0; i < aspect.NamedArguments.Count; i++)
					result.SetAttributeNamedParameter(aspect.NamedArguments[i].RawName, this.CreateValue(aspect.NamedArguments[i].Value));
				return result;
			}
			catch (Exception ex)
			{
				Host.ReportError(aspect, OpCode.ExceptionDuringAspect, ex.Message);
				Host.HasFatalError = true;
				return null;
			}
		}

		/// <summary>
		/// The class checked is the method's scope, the type itself, or a member's declaring type;
		/// any other target, or an owner that is not a ClassSymbol, passes without checks.
		/// </summary>
		private bool ValidateAspectTarget(OverloadResolver.AttributeInfo info, SymbolOwner target, SourceLocation location)
		{
			ClassSymbol lClass;

			MethodDefinition lMethodDefinition = target as MethodDefinition;
			if (lMethodDefinition != null)
				lClass = lMethodDefinition.Scope;
			else if (target.Accessibility == MemberKind.Type)
				lClass = target as ClassSymbol;
			else if (target is MemberDefinition)
				lClass = ((MemberDefinition)target).DeclaringType as ClassSymbol;
			else
				return true;

			if (lClass == null)
				return true;

			bool Result = false;
			if ((info.RequiredBaseClass != null) && (!info.RequiredBaseClass.IsCompatibleWith(lClass.SelfType, null)))
			{
				Host.ReportError(location, OpCode.AspectRequiresType, Helpers.GetDisplayTypeName(info.RequiredBaseClass));
				Result = true;
			}
			if (info.RequiredInterfaces != null)
				for (int i = 0; i < info.RequiredInterfaces.Count; i++)
				{
					if (!info.RequiredInterfaces[i].IsCompatibleWith(lClass.SelfType, null))
					{
						Host.ReportError(location, OpCode.AspectRequiresInterface, Helpers.GetDisplayTypeName(info.RequiredInterfaces[i]));
						Result = true;
					}
				}
			if (info.RequiredInTargets != null)
			{
				// A single list is shared by every HasMatchingMethod call, which clears it before
				// each lookup.
				MethodList lMethods = new MethodList();
				for (int i = 0; i < info.RequiredInTargets.Count; i++)
				{
					MemberDefinition lMember = info.RequiredInTargets[i];
					switch (lMember.ElementKind)
					{
						// The member must exist under the same name with a type that
						// OverloadResolver.Compare accepts; a missing constant and a wrongly typed
						// one give the same error.
						case MemberKind.Constant :
							FieldSymbol lConstant = lClass.GetConst(TypeFindMethodsMask.All, lMember.Name);
							if ((lConstant == null) || (!OverloadResolver.Compare(((FieldSymbol)lMember).FieldType, lConstant.FieldType, false, null, false)))
							{
								Host.ReportError(location, OpCode.AspectRequiresConstant, lMember.Digest);
								Result = true;
							}
							break;
						case MemberKind.Field :
							FieldSymbol lField;

							// A static requirement is looked up only among static fields, an
							// instance one only among instance fields.
							if (((FieldSymbol)lMember).IsStatic)
								lField = lClass.GetStaticVar(TypeFindMethodsMask.All, lMember.Name);
							else
								lField = lClass.GetVar(TypeFindMethodsMask.All, lMember.Name);

							if ((lField == null) || (!OverloadResolver.Compare(((FieldSymbol)lMember).FieldType, lField.FieldType, false, null, false)))
							{
								Host.ReportError(location, OpCode.AspectRequiresField, lMember.Digest);
								Result = true;
							}
							break;
						// Accessors are tried in order and the first missing one stops the chain,
						// so an event yields at most one error; an accessor the requirement lacks
						// counts as matched.
						case MemberKind.Event :
							CoreModel.IEvent lEvent = (CoreModel.IEvent)lMember;
							if (!HasMatchingMethod(lClass, lEvent.AddMethod, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresEvent, lMember.Digest);
								Result = true;
							}
							else if (!HasMatchingMethod(lClass, lEvent.SetMethod, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresEvent, lMember.Digest);
								Result = true;
							}
							else if (!HasMatchingMethod(lClass, lEvent.GetMethod, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresEvent, lMember.Digest);
								Result = true;
							}
							break;
						case MemberKind.Method :
							if (!HasMatchingMethod(lClass, (MethodSymbol)lMember, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresMethod, lMember.Digest);
								Result = true;
							}
							break;
						// Same chain as for events: the read accessor first, then
						// ImplementedAccessor.
						case MemberKind.Property :
							CoreModel.IProperty lProperty = (CoreModel.IProperty)lMember;
							if (!HasMatchingMethod(lClass, lProperty.ReadMethod, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresProperty, lMember.Digest);
								Result = true;
							}
							else if (!HasMatchingMethod(lClass, lProperty.ImplementedAccessor, lMethods))
							{
								Host.ReportError(location, OpCode.AspectRequiresProperty, lMember.Digest);
								Result = true;
							}
							break;
					}
				}
			}
			// The target's generic parameter count must lie within the aspect's bounds. Too many is
			// tested first, so at most one of the two errors is reported.
			if (lClass.GenericParameterCount > info.GenericParamMax)
			{
				Host.ReportError(location, OpCode.AspectTargetVisibilityTooHigh, lClass.GenericParameterCount.ToString() + "|" + info.GenericParamMax.ToString());
				Result = true;
			}
			else if (lClass.GenericParameterCount < info.GenericParamMin)
			{
				Host.ReportError(location, OpCode.AspectTargetVisibilityTooLow, lClass.GenericParameterCount.ToString() + "|" + info.GenericParamMin.ToString());
				Result = true;
			}
			//Just colect all the errors/warnings first and Return False(don't continue) 
			if (Result)
			{
				Host.HasFatalError = true;
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// A null required method counts as present; otherwise methods with the same name and the
		/// same static-ness are gathered and filtered by generic constraints against the required
		/// method, and any survivor is a match.
		/// </summary>
		private bool HasMatchingMethod(ClassSymbol lClass, MethodSymbol lMethod, MethodList Arr)
		{
			if (lMethod == null)
				return true;

			Arr.Clear();
			if (lMethod.IsStatic)
				lClass.GetStaticMethods(TypeFindMethodsMask.All, lMethod.Name, Arr);
			else
				lClass.GetMethods(TypeFindMethodsMask.All, lMethod.Name, Arr);

			Host.FilterByGenericConstraints(null, lClass.SelfType, Arr, lMethod, true);
			return Arr.Count > 0;
		}

		/// <summary>
		/// Aspect arguments must be compile-time constants, and the raw constant value is passed to
		/// the runner; a constructor's argument first takes its parameter's type (a one-letter string
		/// is a Char constant), as ApplyAttribute gives a named argument its member's.
		/// </summary>
		private object CreateValue(ExpressionNode @value, TypeReference type = null)
		{
			if (@value.ValueKind == ValueKind.Constant)
			{
				ConstantValue constant = ((CodeModel.ConstantInitializer)@value).Value;
				// When CloneAs cannot convert and returns null, the unconverted constant is kept
				// rather than failing the argument.
				if (type != null && type.TypeCode != 18 && constant.Kind != 0)
					constant = ConstantValue.CloneAs(constant, type) ?? constant;
				return constant.Value;
			}
			else
				throw new Exception(Resources.ConstantExpected);
		}

		internal BranoMex.Prirara.Cirrus.Implementation.Runner Runner
		{
			get
			{
				if (runner == null)
					CreateRunner();
				return runner;
			}
		}

		/// <summary>
		/// Runs when either lazy property finds its field null, and fills both fields together.
		/// </summary>
		private void CreateRunner()
		{
			// The host domain holder is created once and kept on the shared context for later
			// runners.
			if (Host.Context.HostDomain == null)
				Host.Context.HostDomain = new Build.AppDomainHolder();

			Type lType = typeof (BranoMex.Prirara.Cirrus.Implementation.Runner);
			// The Runner is created inside the host domain by assembly and type name with
			// ignore-case set, default binding flags and no constructor arguments.
			runner = (BranoMex.Prirara.Cirrus.Implementation.Runner)Host.Context.HostDomain.Domain.CreateInstanceAndUnwrap(
							lType.Assembly.FullName,
							lType.FullName,
							true,
							BindingFlags.Default,
							null,
							new object[0],
							null,
							null,
							null);

			// The services object wraps this project and is handed to the runner as IServices.
			services = new CompilerHost(Host);
			runner.Services = (IServices)services;
			// Five minutes: zero hours, five minutes, zero seconds.
			runner.Timeout = new TimeSpan(  0,5,0);
			runner.OverrideResources(new ResourceStringManager());
		}

		public bool DecoratorsAvailable
		{
			get
			{
				// Computed on first read only, so decorator types that become resolvable later do
				// not change the answer.
				if (decoratorState == 0)
				{
					// autoGenMethodDecorator is not part of this check.
					if ((Host.FBaseAspectType != null) && (methodInterfaceDecorator != null) && (typeInterfaceDecorator != null) && (fieldInterfaceDecorator != null) && (propertyInterfaceDecorator != null) && (eventInterfaceDecorator != null) && (methodImplementationDecorator != null) && (typeImplementationDecorator != null) && (propertyImplementationDecorator != null) && (eventImplementationDecorator != null))
						decoratorState = 1;
					else
						decoratorState = 2;
				}
				return (decoratorState == 1);
			}
		}

		/// <summary>
		/// Every decorator type is resolved once here by full name; if a lookup gives null,
		/// DecoratorsAvailable is false and BindAspect rejects every aspect.
		/// </summary>
		public AspectBinder(CompilerProject Host)
		{
			this.Host = Host;

			this.methodInterfaceDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IMETHODINTERFACEDECORATOR");
			this.typeInterfaceDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.ITYPEINTERFACEDECORATOR");
			this.fieldInterfaceDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IFIELDINTERFACEDECORATOR");
			this.propertyInterfaceDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IPROPERTYINTERFACEDECORATOR");
			this.eventInterfaceDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IEVENTINTERFACEDECORATOR");

			this.methodImplementationDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IMETHODIMPLEMENTATIONDECORATOR");
			this.typeImplementationDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.ITYPEIMPLEMENTATIONDECORATOR");
			this.propertyImplementationDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IPROPERTYIMPLEMENTATIONDECORATOR");
			this.eventImplementationDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IEVENTIMPLEMENTATIONDECORATOR");

			this.autoGenMethodDecorator = this.Host.Resolver.FindType("BRANOMEX.PRIRARA.CIRRUS.IAUTOGENMETHODIMPLEMENTATIONDECORATOR");
		}

		#endregion
	}
}
