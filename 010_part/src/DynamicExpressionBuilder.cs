/*
 * Builds constructor calls on the C# runtime binder types for binary and unary operators,
 * conversions, member and index reads and writes, and invocations. Every override follows the same
 * order: it makes sure the project references Microsoft.CSharp, loads and caches the binder types,
 * and then builds its arguments. It returns null if a type is missing, if the operator is not
 * handled or if binding fails. Each result comes from ExpressionHelper.BuildCallExpression, which
 * binds a constructor call on the given type. Its arguments are constants, the current scope's own
 * type and an array of CSharpArgumentInfo constructor calls, one per operand or argument. The
 * cached type fields and the reference flag stay with the instance across calls.
 */
using System;

using System.Collections.Generic;

using System.IO;
using System.Reflection;

using BranoMex.Prirara;
using BranoMex.Prirara.Cirrus;
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;

public class DynamicExpressionBuilder
	:
	ExpressionBuilder
{
	/// <summary>
	/// Set once Microsoft.CSharp is known to be referenced. It stays false when no mscorlib code
	/// base is found, so the search runs again on the next call. The flag belongs to this builder
	/// rather than to a project, so after it is set, a call made with another project skips the
	/// check.
	/// </summary>
	private bool csharpReferenceAdded;
	/// <summary>
	/// These cached types are filled by LoadBinderTypes. Each stays null until its type is first
	/// found and is then reused by every later call on this instance.
	/// </summary>
	private TypeReference binaryOperationBinderType;
	private TypeReference unaryOperationBinderType;
	private TypeReference expressionTypeType;
	private TypeReference argumentInfoType;
	private TypeReference argumentInfoFlagsType;
	private TypeReference setIndexBinderType;
	private TypeReference getIndexBinderType;
	private TypeReference setMemberBinderType;
	private TypeReference getMemberBinderType;
	private TypeReference invokeBinderType;
	private TypeReference invokeMemberBinderType;
	private TypeReference callFlagsType;
	private TypeReference convertBinderType;
	private TypeReference conversionKindType;

	/// <summary>
	/// Adds Microsoft.CSharp.dll from the folder mscorlib was loaded from, unless a reference named
	/// Microsoft.CSharp already exists. Names are compared ignoring case, so "microsoft.csharp"
	/// also counts as present.
	/// </summary>
	private void EnsureCSharpReference(CompilerProject project)
	{
		if (csharpReferenceAdded)
		{
			return;
		}
		string directory;
		directory = null;
		int index;
		AssemblyName reference;
		for (index = 0; index < project.Resolver.ReferenceCount; index++)
		{
			reference = project.Resolver.GetReference(index);
			// Finding the reference anywhere in the list ends the scan at once, and nothing is
			// added.
			if (String.Compare(reference.Name, "Microsoft.CSharp", StringComparison.OrdinalIgnoreCase) == 0)
			{
				csharpReferenceAdded = true;
				return;
			}
			// An mscorlib with an empty code base is ignored. If several references match, the
			// last one's folder is kept.
			if (String.Compare(reference.Name, "mscorlib", StringComparison.OrdinalIgnoreCase) == 0 && !String.IsNullOrEmpty(reference.CodeBase))
			{
				directory = System.IO.Path.GetDirectoryName(reference.CodeBase);
			}
		}
		// With no mscorlib folder nothing is added, and the flag stays false.
		if (directory == null)
		{
			return;
		}
		// The DLL is expected to sit beside mscorlib. The combined path is handed to the resolver
		// as is, without checking that the file exists.
		directory = System.IO.Path.Combine(directory, "Microsoft.CSharp.dll");
		AssemblyName assemblyName;
		assemblyName = project.Resolver.LoadAssemblyName(directory, false, (Assembly)null);
		// The reference list may not exist yet, so it is created before the first entry is added.
		if (project.ReferencedAssemblies == null)
		{
			project.ReferencedAssemblies = new List<AssemblyName>();
		}
		project.ReferencedAssemblies.Add(assemblyName);
		csharpReferenceAdded = true;
	}

	/// <summary>
	/// Looks up each binder and enum type by its full name in upper case and stores it in its
	/// field. It stops at the first type not found, reports TypeNotFound with the usual spelling of
	/// that name and returns false, so at most one error is reported per call. Types found on an
	/// earlier call are skipped, so a later call only looks up fields that are still null.
	/// </summary>
	private bool LoadBinderTypes(ScopeContext context, SourceLocation location)
	{
		if (expressionTypeType == null)
		{
			expressionTypeType = context.Host.FindType("SYSTEM.LINQ.EXPRESSIONS.EXPRESSIONTYPE");
			if (expressionTypeType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "System.Linq.Expressions.ExpressionType");
				return false;
			}
		}
		if (argumentInfoType == null)
		{
			argumentInfoType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPARGUMENTINFO");
			if (argumentInfoType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo");
				return false;
			}
		}
		if (argumentInfoFlagsType == null)
		{
			argumentInfoFlagsType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPARGUMENTINFOFLAGS");
			if (argumentInfoFlagsType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags");
				return false;
			}
		}
		if (convertBinderType == null)
		{
			convertBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPCONVERTBINDER");
			if (convertBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpConvertBinder");
				return false;
			}
		}
		if (conversionKindType == null)
		{
			conversionKindType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPCONVERSIONKIND");
			if (conversionKindType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpConversionKind");
				return false;
			}
		}
		if (unaryOperationBinderType == null)
		{
			unaryOperationBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPUNARYOPERATIONBINDER");
			if (unaryOperationBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpUnaryOperationBinder");
				return false;
			}
		}
		if (binaryOperationBinderType == null)
		{
			binaryOperationBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPBINARYOPERATIONBINDER");
			if (binaryOperationBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpBinaryOperationBinder");
				return false;
			}
		}
		if (setIndexBinderType == null)
		{
			setIndexBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPSETINDEXBINDER");
			if (setIndexBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpSetIndexBinder");
				return false;
			}
		}
		if (getIndexBinderType == null)
		{
			getIndexBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPGETINDEXBINDER");
			if (getIndexBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpGetIndexBinder");
				return false;
			}
		}
		if (setMemberBinderType == null)
		{
			setMemberBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPSETMEMBERBINDER");
			if (setMemberBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpSetMemberBinder");
				return false;
			}
		}
		if (getMemberBinderType == null)
		{
			getMemberBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPGETMEMBERBINDER");
			if (getMemberBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpGetMemberBinder");
				return false;
			}
		}
		if (invokeBinderType == null)
		{
			invokeBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPINVOKEBINDER");
			if (invokeBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpInvokeBinder");
				return false;
			}
		}
		if (invokeMemberBinderType == null)
		{
			invokeMemberBinderType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPINVOKEMEMBERBINDER");
			if (invokeMemberBinderType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpInvokeMemberBinder");
				return false;
			}
		}
		if (callFlagsType == null)
		{
			callFlagsType = context.Host.FindType("MICROSOFT.CSHARP.RUNTIMEBINDER.CSHARPCALLFLAGS");
			if (callFlagsType == null)
			{
				context.Host.ReportError(location, OpCode.TypeNotFound, "Microsoft.CSharp.RuntimeBinder.CSharpCallFlags");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds a constructor call on the binary operation binder. The operator becomes an
	/// ExpressionType constant, and each of the two operands gets one argument-info entry. The
	/// operand types are not used.
	/// </summary>
	protected override ExpressionNode GetBinaryExpression(ScopeContext context, SourceLocation location, TypeReference leftType, TypeReference rightType, OperatorKind op)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		int expressionType;
		OperatorKind kind;
		kind = op;
		// The numbers are ExpressionType enum values, passed as constants typed with that enum.
		// Divide and IntegerDivide share one value, so both build the same binder call.
		switch (kind)
		{
			case OperatorKind.Add:
				{
					expressionType = 0;
					break;
				}
			case OperatorKind.Subtract:
				{
					expressionType = 42;
					break;
				}
			case OperatorKind.Multiply:
				{
					expressionType = 26;
					break;
				}
			case OperatorKind.Divide:
			case OperatorKind.IntegerDivide:
				{
					expressionType = 12;
					break;
				}
			case OperatorKind.Modulus:
				{
					expressionType = 25;
					break;
				}
			case OperatorKind.ShiftLeft:
				{
					expressionType = 19;
					break;
				}
			case OperatorKind.ShiftRight:
				{
					expressionType = 41;
					break;
				}
			case OperatorKind.And:
				{
					expressionType = 2;
					break;
				}
			case OperatorKind.Or:
				{
					expressionType = 36;
					break;
				}
			case OperatorKind.Xor:
				{
					expressionType = 14;
					break;
				}
			case OperatorKind.GreaterOrEqual:
				{
					expressionType = 16;
					break;
				}
			case OperatorKind.LessOrEqual:
				{
					expressionType = 21;
					break;
				}
			case OperatorKind.Greater:
				{
					expressionType = 15;
					break;
				}
			case OperatorKind.Less:
				{
					expressionType = 20;
					break;
				}
			case OperatorKind.Equal:
				{
					expressionType = 13;
					break;
				}
			case OperatorKind.NotEqual:
				{
					expressionType = 35;
					break;
				}
			// Any other operator gets an OperatorNotSupported diagnostic with empty text, and no
			// node is built.
			default:
				{
					context.Host.AddDiagnostic(location, OpCode.OperatorNotSupported, "");
					return null;
				}
		}
		ScopeContext callContext;
		callContext = context;
		TypeReference binderType;
		binderType = this.binaryOperationBinderType;
		ExpressionNode[] arguments;
		// The argument order is: the ExpressionType constant, two false flags, then an array of
		// two argument-info constructor calls, each built from flags 0 and a literal node.
		arguments = new ExpressionNode[] { new ConstantInitializer(this.expressionTypeType, expressionType), new ConstantInitializer(context.Host.FBooleanTypeDef, false), new ConstantInitializer(context.Host.FBooleanTypeDef, false), new ArrayExpression(new ExpressionNode[] { ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }), ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }) }) };
		return ExpressionHelper.BuildCallExpression(callContext, binderType, arguments);
	}

	/// <summary>
	/// Has the same shape as GetBinaryExpression with a single operand: the ExpressionType
	/// constant, one false flag and a one-entry argument-info array.
	/// </summary>
	protected override ExpressionNode GetUnaryExpression(ScopeContext context, SourceLocation location, TypeReference operandType, OperatorKind op)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		int expressionType;
		OperatorKind kind;
		kind = op;
		// As in the binary case, these are the numeric values of the ExpressionType enum; the unary
		// binder takes Increment and Decrement, not their assigning forms.
		switch (kind)
		{
			case OperatorKind.Minus:
				{
					expressionType = 28;
					break;
				}
			case OperatorKind.Decrement:
				{
					expressionType = 49;
					break;
				}
			case OperatorKind.Increment:
				{
					expressionType = 54;
					break;
				}
			case OperatorKind.Not:
				{
					expressionType = 82;
					break;
				}
			case OperatorKind.Plus:
				{
					expressionType = 29;
					break;
				}
			default:
				{
					// As in the binary case, an operator outside this list yields a diagnostic and
					// null.
					context.Host.AddDiagnostic(location, OpCode.OperatorNotSupported, "");
					return null;
				}
		}
		ScopeContext callContext;
		callContext = context;
		TypeReference binderType;
		binderType = this.unaryOperationBinderType;
		ExpressionNode[] arguments;
		arguments = new ExpressionNode[] { new ConstantInitializer(this.expressionTypeType, expressionType), new ConstantInitializer(context.Host.FBooleanTypeDef, false), new ArrayExpression(new ExpressionNode[] { ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }) }) };
		return ExpressionHelper.BuildCallExpression(callContext, binderType, arguments);
	}

	/// <summary>
	/// Builds a constructor call on the convert binder. Its arguments are the target type as a type
	/// expression, a conversion-kind constant chosen by isExplicit and a false flag. No
	/// argument-info array is passed here.
	/// </summary>
	protected override ExpressionNode GetCastExpression(ScopeContext context, SourceLocation location, TypeReference sourceType, TypeReference targetType, bool isExplicit)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		ScopeContext callContext;
		callContext = context;
		TypeReference binderType;
		binderType = this.convertBinderType;
		ExpressionNode[] arguments;
		arguments = new ExpressionNode[] { new Prirara.Compiler.ParameterExpression(targetType), new ConstantInitializer(this.conversionKindType, isExplicit ? 1 : 0), new ConstantInitializer(context.Host.FBooleanTypeDef, false) };
		return ExpressionHelper.BuildCallExpression(callContext, binderType, arguments);
	}

	/// <summary>
	/// Builds a get-index binder call when name is null and a get-member binder call otherwise.
	/// Both take the current scope's own type and an argument-info array. The array has one entry
	/// for the receiver, whose flags differ when isStatic is set, then one entry per index
	/// argument; a null arguments array counts as none. For example, obj[1, 2] gives three entries
	/// and obj.P gives one.
	/// </summary>
	protected override ExpressionNode PropGetPropertyExpression(ScopeContext context, SourceLocation location, TypeReference targetType, bool isStatic, string name, ArgumentSpec[] arguments)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		ArrayExpression argumentInfos = new ArrayExpression() { Type = this.argumentInfoType.GetAsSimpleArray() };
		// The receiver entry always comes first. Only the count of arguments matters after it:
		// their types and modes do not change the entries, which all use flags 0.
		argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, isStatic ? 33 : 0), new LiteralNode() }));
		if (arguments != null)
		{
			int index;
			for (index = 0; index < arguments.Length; index++)
			{
				argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }));
			}
		}
		// A null name means indexing rather than a named member, so no name constant is passed.
		if (name == null)
		{
			return ExpressionHelper.BuildCallExpression(context, this.getIndexBinderType, new ExpressionNode[] { new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), argumentInfos });
		}
		else
		{
			return ExpressionHelper.BuildCallExpression(context, this.getMemberBinderType, new ExpressionNode[] { new ConstantInitializer(context.Host.FStringTypeDef, name), new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), argumentInfos });
		}
	}

	/// <summary>
	/// Works like PropGetPropertyExpression for setting, with the same receiver and index entries
	/// plus one final entry for the assigned value. For example, obj.P = v gives two entries and
	/// obj[i] = v gives three. A null name selects the set-index binder; otherwise the set-member
	/// binder receives the name.
	/// </summary>
	protected override ExpressionNode PropSetPropertyExpression(ScopeContext context, SourceLocation location, TypeReference targetType, bool isStatic, string name, ArgumentSpec[] arguments, TypeReference valueType)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		ArrayExpression argumentInfos = new ArrayExpression() { Type = this.argumentInfoType.GetAsSimpleArray() };
		argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, isStatic ? 33 : 0), new LiteralNode() }));
		if (arguments != null)
		{
			int index;
			for (index = 0; index < arguments.Length; index++)
			{
				argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }));
			}
		}
		// Added after the loop so that the value's entry is always last, after the receiver and
		// index entries.
		argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }));
		if (name == null)
		{
			return ExpressionHelper.BuildCallExpression(context, this.setIndexBinderType, new ExpressionNode[] { new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), argumentInfos });
		}
		else
		{
			return ExpressionHelper.BuildCallExpression(context, this.setMemberBinderType, new ExpressionNode[] { new ConstantInitializer(context.Host.FStringTypeDef, name), new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), argumentInfos });
		}
	}

	/// <summary>
	/// Builds an invoke binder call when name is null and an invoke-member binder call otherwise,
	/// with call flags 0 in both. Unlike the get and set methods, this one reads arguments without
	/// a null check, so callers must pass an array, empty when there are no arguments. For example,
	/// obj.M(a, b) gives three argument-info entries.
	/// </summary>
	protected override ExpressionNode PropCallMemberExpression(ScopeContext context, SourceLocation location, TypeReference targetType, bool isStatic, string name, TypeReference[] typeArguments, ArgumentSpec[] arguments)
	{
		this.EnsureCSharpReference(context.Host);
		if (!this.LoadBinderTypes(context, location))
		{
			return null;
		}
		ArrayExpression argumentInfos = new ArrayExpression() { Type = this.argumentInfoType.GetAsSimpleArray() };
		argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, isStatic ? 33 : 0), new LiteralNode() }));
		int index;
		for (index = 0; index < arguments.Length; index++)
		{
			argumentInfos.Add(ExpressionHelper.BuildCallExpression(context, this.argumentInfoType, new ExpressionNode[] { new ConstantInitializer(this.argumentInfoFlagsType, 0), new LiteralNode() }));
		}
		// With no name, the value itself is invoked, so neither a name nor a type-argument list is
		// passed.
		if (name == null)
		{
			return ExpressionHelper.BuildCallExpression(context, this.invokeBinderType, new ExpressionNode[] { new ConstantInitializer(this.callFlagsType, 0), new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), argumentInfos });
		}
		else
		{
			ExpressionNode typeArgumentList;
			// Type arguments become an array of type expressions in the given order. When there
			// are none, whether the array is null or empty, a literal node fills that slot.
			if (typeArguments != null && typeArguments.Length > 0)
			{
				ArrayExpression typeArgumentArray = new ArrayExpression();
				typeArgumentList = typeArgumentArray;
				int typeIndex;
				for (typeIndex = 0; typeIndex < typeArguments.Length; typeIndex++)
				{
					typeArgumentArray.Add(new Prirara.Compiler.ParameterExpression(typeArguments[typeIndex]));
				}
			}
			else
			{
				typeArgumentList = new LiteralNode();
			}
			// The invoke-member binder arguments go in this order: call flags, member name, scope
			// type, type arguments, then the argument infos.
			return ExpressionHelper.BuildCallExpression(context, this.invokeMemberBinderType, new ExpressionNode[] { new ConstantInitializer(this.callFlagsType, 0), new ConstantInitializer(context.Host.FStringTypeDef, name), new Prirara.Compiler.ParameterExpression(context.ContextReference.Scope.SelfType), typeArgumentList, argumentInfos });
		}
	}
}
