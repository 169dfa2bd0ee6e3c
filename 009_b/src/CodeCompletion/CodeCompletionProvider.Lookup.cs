/*
 * Resolves names for code completion and reports the outcome as a LookupOutcome.
 * LookupWithInterfaces asks DetectType about a type and then about each of its interfaces,
 * stopping at the first Found or Error. ResolveIntrinsic matches a name against a fixed set of
 * intrinsic functions. For each match it may add signature hints to context.Signatures, then
 * resolves and counts the arguments, sets result to a TypedValue describing the call's type, and
 * moves node past the argument list. Both methods hand their answer back through the ref
 * parameters result and node, so callers must read them only after Found.
 */
namespace CodeCompletion {
	using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

	public partial class CodeCompletionProvider : CoreModel.OverloadResolver {
		/// <summary>
		/// Searches one type and then its interfaces, in array order, for a member called name. The
		/// first Found or Error from DetectType ends the search. NotFound is returned only when the
		/// type and every interface miss.
		/// </summary>
		internal CoreModel.LookupOutcome LookupWithInterfaces(SymbolContext context, ref CoreModel.ExpressionNode result, bool isStatic, CoreModel.TypeReference type, string name, ref ParseTree.SyntaxNode node, ParseTree.ArgumentList argumentList) {
			// The type itself is checked first. Any outcome other than Found or Error falls
			// through to the interface loop, so the type's own members take precedence over
			// interface members.
			CoreModel.LookupOutcome outcome = DetectType(context, ref result, isStatic, type, name, ref node, argumentList);
			switch (outcome) {
				case CoreModel.LookupOutcome.Found:
					return CoreModel.LookupOutcome.Found;
				case CoreModel.LookupOutcome.Error:
					return CoreModel.LookupOutcome.Error;
			}
			// A null Interfaces array is treated as zero interfaces, so the method then returns
			// NotFound straight after the type's own check.
			CoreModel.TypeReference[] interfaces = type.Interfaces;
			int count;
			if (interfaces != null) count = interfaces.Length; else {
				count = 0;
			}
			// Each interface gets the same context, result, node and argumentList as the type did.
			// When several interfaces match the name, the earliest one in the array wins.
			for (int i = 0; i < count; i++) {
				outcome = DetectType(context, ref result, isStatic, interfaces[i], name, ref node, argumentList);
				switch (outcome) {
					case CoreModel.LookupOutcome.Found:
						return CoreModel.LookupOutcome.Found;
					case CoreModel.LookupOutcome.Error:
						return CoreModel.LookupOutcome.Error;
				}
			}
			// Reached only when DetectType neither found the name nor failed on the type or on any
			// interface.
			return CoreModel.LookupOutcome.NotFound;
		}

		/// <summary>
		/// Treats name as a call to an intrinsic and works out the call's result type for
		/// completion. Every branch follows the same order: optionally add signature hints, resolve
		/// the arguments, check the argument count, set result, advance node past the argument
		/// list, return Found. A failed resolution or a wrong count returns Error. A name that
		/// matches no intrinsic returns NotFound and leaves result and node untouched.
		/// </summary>
		internal CoreModel.LookupOutcome ResolveIntrinsic(SymbolContext context, ref CoreModel.ExpressionNode result, string name, ref ParseTree.SyntaxNode node, ParseTree.ArgumentList argumentList) {
			// The hash is computed once. Each branch compares the hash before the string, so most
			// branches are rejected by an integer compare, while the string compare still
			// separates different names that share a hash.
			int hash = CoreModel.Helpers.GetStringHash(name);
			CoreModel.ExpressionNode[] arguments = null;
			ParseTree.GenericArgumentsNode unitsNode;
			ParseTree.ParameterSignature[] parameterList;
			// Handles unquote, which can carry generic arguments, as in unquote<T>(x). The
			// generic-arguments node is the sibling right after node.
			if (hash == FrontEnd.IntrinsicNames.UnquoteHash && name == FrontEnd.IntrinsicNames.Unquote) {
				unitsNode = node.NextSibling(true) as ParseTree.GenericArgumentsNode;
				// When the caller passes no argument list and generic arguments are present, the
				// argument list is taken from the sibling after the generic-arguments node.
				if (argumentList == null && unitsNode != null) argumentList = unitsNode.NextSibling(true) as ParseTree.ArgumentList;
				// Hints are recorded before the arguments are resolved, so the signature is
				// offered even when resolution then fails with Error.
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.UnquoteValueType, Resources.UnquoteValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("unquote", "", Resources.UnquoteHint, parameterList));
				}
				// Fails unless exactly one argument resolves. For example, unquote(a, b) yields
				// two arguments and returns Error.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				// When exactly one generic unit is given, its text is looked up through FindType,
				// using the current member cast to MethodSymbol plus the scope and module.
				// Otherwise the result is a TypedValue with a null type.
				if (unitsNode != null && unitsNode.Units.Count == 1) result = new TypedValue(FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Module, unitsNode.Units[0].Text)); else result = new TypedValue(null);
				// Moves node past the argument list so the caller carries on after the call.
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// disposeAndNil takes exactly one argument and produces a TypedValue with a null type.
			if (hash == FrontEnd.IntrinsicNames.DisposeAndNilHash && name == FrontEnd.IntrinsicNames.DisposeAndNil) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aVariable", Resources.DisposeAndNilVariableType, Resources.DisposeAndNilVariableHint);
					context.Signatures.Add(new ParseTree.MethodSignature("disposeAndNil", "", Resources.DisposeAndNilHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// assert offers two overloads, condition alone and condition with a message, so one or
			// two arguments are accepted.
			if (hash == FrontEnd.IntrinsicNames.AssertHash && name == FrontEnd.IntrinsicNames.Assert) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aCondition", "Boolean", Resources.AssertConditionHint);
					context.Signatures.Add(new ParseTree.MethodSignature("assert", "", Resources.AssertHint, parameterList));
					parameterList = new ParseTree.ParameterSignature[2];
					parameterList[0] = new ParseTree.ParameterSignature("aCondition", "Boolean", Resources.AssertConditionHint);
					parameterList[1] = new ParseTree.ParameterSignature("aMessage", "String", Resources.AssertMessageHint);
					context.Signatures.Add(new ParseTree.MethodSignature("assert", "", Resources.AssertWithMessageHint, parameterList));
				}
				// Three or more arguments, or none, return Error.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// inc offers a one-argument and a two-argument form, the second adding a step. One or
			// two arguments are accepted.
			if (hash == FrontEnd.IntrinsicNames.IncHash && name == FrontEnd.IntrinsicNames.Inc) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.IncVariableHint);
					context.Signatures.Add(new ParseTree.MethodSignature("inc", "", Resources.IncHint, parameterList));
					parameterList = new ParseTree.ParameterSignature[2];
					parameterList[0] = new ParseTree.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.IncVariableHint);
					parameterList[1] = new ParseTree.ParameterSignature("aIncrement", Resources.StepTypeName, Resources.IncIncrementHint);
					context.Signatures.Add(new ParseTree.MethodSignature("inc", "", Resources.IncByHint, parameterList));
				}
				// As with assert, a count outside 1 to 2 returns Error. The result carries a null
				// type.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// dec mirrors inc: a variable and an optional step, one or two arguments, and a
			// null-typed result.
			if (hash == FrontEnd.IntrinsicNames.DecHash && name == FrontEnd.IntrinsicNames.Dec) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.DecVariableHint);
					context.Signatures.Add(new ParseTree.MethodSignature("dec", "", Resources.DecHint, parameterList));
					parameterList = new ParseTree.ParameterSignature[2];
					parameterList[0] = new ParseTree.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.DecVariableHint);
					parameterList[1] = new ParseTree.ParameterSignature("aDecrement", Resources.StepTypeName, Resources.DecDecrementHint);
					context.Signatures.Add(new ParseTree.MethodSignature("dec", "", Resources.DecByHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// valueOrDefault returns the underlying type of its nullable first argument. An
			// optional second argument supplies the default.
			if (hash == FrontEnd.IntrinsicNames.ValueOrDefaultHash && name == FrontEnd.IntrinsicNames.ValueOrDefault) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.NullableTypeName, Resources.ValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("valueOrDefault", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
					parameterList = new ParseTree.ParameterSignature[2];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.NullableTypeName, Resources.ValueHint);
					parameterList[1] = new ParseTree.ParameterSignature("aDefault", Resources.TypeParameterTypeName, Resources.DefaultValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("valueOrDefault", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return CoreModel.LookupOutcome.Error;
				// result briefly holds the first argument so that GetArgumentType can read its
				// type. It is overwritten on both the error path and the success path.
				result = arguments[0];
				CoreModel.TypeReference valueType = base.GetArgumentType((CoreModel.DisplayContext)null, result);
				// An unknown type or a non-nullable type stores an ErrorValue in result and
				// returns Error. In that case node is not advanced.
				if (valueType == null || !valueType.IsNullable) {
					result = new ErrorValue(Resources.NullableExpectedError);
					return CoreModel.LookupOutcome.Error;
				}
				// node is advanced only after the nullable check has passed.
				node = argumentList.NextSibling(true);
				// The cast goes through NullableType to GenericInstance; the nullable check
				// above is what makes this type hold one type argument, and that first argument is
				// the underlying value type returned to completion.
				result = new TypedValue(((CoreModel.GenericInstance)((object)valueType as CoreModel.NullableType)).TypeArguments[0]);
				return CoreModel.LookupOutcome.Found;
			}
			// coalesce is shown with a single params signature, yet at least two arguments are
			// required. coalesce(a) returns Error.
			if (hash == FrontEnd.IntrinsicNames.CoalesceHash && name == FrontEnd.IntrinsicNames.Coalesce) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("params aValue: array of Object", Resources.ObjectArrayTypeName, Resources.ValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("coalesce", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
				}
				// One argument is rejected here, since the count test allows only two or more.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 2) return CoreModel.LookupOutcome.Error;
				// Each argument is added to a CompositeValue with no declared type and mode None,
				// so ResolveCommonType sees only the argument expressions.
				CoreModel.CompositeValue candidates = new CoreModel.CompositeValue();
				int count;
				if (arguments != null) count = arguments.Length; else {
					count = 0;
				}
				for (int i = 0; i < count; i++) {
					candidates.Arguments.Add(arguments[i], (CoreModel.TypeReference)null, CoreModel.ParameterMode.None);
				}
				node = argumentList.NextSibling(true);
				// The result type is the common type that ResolveCommonType derives across all the
				// candidates. For example, coalesce(a, b, c) passes three candidates.
				result = new TypedValue(base.ResolveCommonType((CoreModel.DisplayContext)null, candidates));
				return CoreModel.LookupOutcome.Found;
			}
			// default takes exactly one argument, normally a type name.
			if (hash == FrontEnd.IntrinsicNames.DefaultHash && name == FrontEnd.IntrinsicNames.Default) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aType", Resources.TypeParameterTypeName, Resources.DefaultTypeHint);
					context.Signatures.Add(new ParseTree.MethodSignature("default", Resources.AnyTypeName, Resources.DefaultHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				// When the argument is not a TypeValue, the resolved argument expression itself
				// becomes the result.
				result = arguments[0];
				// A TypeValue, such as default(Integer), is turned into a TypedValue of that type,
				// so completion treats the call as a value of that type.
				if (result is TypeValue) result = new TypedValue(((TypeValue)result).Type);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// chr takes exactly one argument, and its result is typed with FObjectTypeDef whatever
			// the argument is.
			if (hash == FrontEnd.IntrinsicNames.ChrHash && name == FrontEnd.IntrinsicNames.Chr) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.OrdinalTypeName, Resources.ChrValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("chr", Resources.AnyTypeName, Resources.ChrHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FObjectTypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// ord takes exactly one argument and always yields FInt32TypeDef.
			if (hash == FrontEnd.IntrinsicNames.OrdHash && name == FrontEnd.IntrinsicNames.Ord) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", "WideChar", Resources.OrdValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("ord", Resources.AnyTypeName, Resources.OrdHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// iif needs exactly three arguments: the condition and both branches. The result is
			// typed with FObjectTypeDef, not with the type of either branch.
			if (hash == FrontEnd.IntrinsicNames.IifHash && name == FrontEnd.IntrinsicNames.Iif) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[3];
					parameterList[0] = new ParseTree.ParameterSignature("aCondition", "Boolean", Resources.IifConditionHint);
					parameterList[1] = new ParseTree.ParameterSignature("aTrue", Resources.AnyTypeName, Resources.IifTrueHint);
					parameterList[2] = new ParseTree.ParameterSignature("aFalse", Resources.AnyTypeName, Resources.IifFalseHint);
					context.Signatures.Add(new ParseTree.MethodSignature("iif", Resources.AnyTypeName, Resources.IifHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 3) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FObjectTypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// assigned takes exactly one argument of any type and yields FBooleanTypeDef.
			if (hash == FrontEnd.IntrinsicNames.AssignedHash && name == FrontEnd.IntrinsicNames.Assigned) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.AnyTypeName, Resources.AssignedValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("assigned", "Boolean", Resources.AssignedHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FBooleanTypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// futureAssigned has the same shape as assigned: exactly one argument and a boolean
			// result, with its own hint.
			if (hash == FrontEnd.IntrinsicNames.FutureAssignedHash && name == FrontEnd.IntrinsicNames.FutureAssigned) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.AnyTypeName, Resources.AssignedValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("futureAssigned", "Boolean", Resources.FutureAssignedHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FBooleanTypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// length takes exactly one argument and yields FInt32TypeDef.
			if (hash == FrontEnd.IntrinsicNames.LengthHash && name == FrontEnd.IntrinsicNames.Length) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.LengthValueTypeName, Resources.LengthValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("length", "Integer", Resources.LengthHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// low takes exactly one argument and yields FInt32TypeDef, whatever the argument's
			// index type is.
			if (hash == FrontEnd.IntrinsicNames.LowHash && name == FrontEnd.IntrinsicNames.Low) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.ArrayTypeName, Resources.LowValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("low", "Integer", Resources.LowHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// high takes exactly one argument and, like low, yields FInt32TypeDef.
			if (hash == FrontEnd.IntrinsicNames.HighHash && name == FrontEnd.IntrinsicNames.High) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.ArrayTypeName, Resources.HighValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("high", "Integer", Resources.HighHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// sizeOf takes exactly one argument of any kind and yields FInt32TypeDef.
			if (hash == FrontEnd.IntrinsicNames.SizeOfHash && name == FrontEnd.IntrinsicNames.SizeOf) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aValue", Resources.AnyTypeName, Resources.SizeOfValueHint);
					context.Signatures.Add(new ParseTree.MethodSignature("sizeOf", "Integer", Resources.SizeOfHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// typeOf takes exactly one argument and yields SystemTypeType, whatever the argument
			// names.
			if (hash == FrontEnd.IntrinsicNames.TypeOfHash && name == FrontEnd.IntrinsicNames.TypeOf) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new ParseTree.ParameterSignature[1];
					parameterList[0] = new ParseTree.ParameterSignature("aType", Resources.TypeParameterTypeName, Resources.TypeOfTypeHint);
					context.Signatures.Add(new ParseTree.MethodSignature("typeOf", "System.Type", Resources.TypeOfHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return CoreModel.LookupOutcome.Error;
				result = new TypedValue(base.SystemTypeType);
				node = argumentList.NextSibling(true);
				return CoreModel.LookupOutcome.Found;
			}
			// Reached when name matches none of the intrinsics above. No signatures are added, and
			// result and node keep the values they came in with.
			return CoreModel.LookupOutcome.NotFound;
		}
	}
}
