namespace a {
	using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

	public partial class CodeCompletionProvider : ڄ.OverloadResolver {
		/// <summary>
		/// Looks a member up on the type itself first, then on each directly listed interface in
		/// order. The first Found or Error ends the search, so a member on the type hides one with
		/// the same name on an interface, and an error on an earlier interface stops later ones
		/// from being tried.
		/// </summary>
		internal ڄ.LookupOutcome LookupWithInterfaces(SymbolContext context, ref ڄ.ExpressionNode result, bool isStatic, ڄ.TypeReference type, string name, ref b.SyntaxNode node, b.ArgumentList argumentList) {
			ڄ.LookupOutcome outcome = DetectType(context, ref result, isStatic, type, name, ref node, argumentList);
			switch (outcome) {
				case ڄ.LookupOutcome.Found:
					return ڄ.LookupOutcome.Found;
				case ڄ.LookupOutcome.Error:
					return ڄ.LookupOutcome.Error;
			}
			// A null interface list is treated as empty, so a type without interfaces just returns
			// NotFound after its own lookup.
			ڄ.TypeReference[] interfaces = type.Interfaces;
			int count;
			if (interfaces != null) count = interfaces.Length; else {
				count = 0;
			}
			for (int i = 0; i < count; i++) {
				outcome = DetectType(context, ref result, isStatic, interfaces[i], name, ref node, argumentList);
				switch (outcome) {
					case ڄ.LookupOutcome.Found:
						return ڄ.LookupOutcome.Found;
					case ڄ.LookupOutcome.Error:
						return ڄ.LookupOutcome.Error;
				}
			}
			// Only interfaces listed directly on the type are searched here; NotFound means
			// neither the type nor any of them matched.
			return ڄ.LookupOutcome.NotFound;
		}

		/// <summary>
		/// Resolves a call to a built-in pseudo-function by name. Returns NotFound when the name is
		/// no intrinsic, Error when arguments fail to resolve or their count is outside the allowed
		/// range, and Found with the result type and the node after the call otherwise.
		/// </summary>
		internal ڄ.LookupOutcome ResolveIntrinsic(SymbolContext context, ref ڄ.ExpressionNode result, string name, ref b.SyntaxNode node, b.ArgumentList argumentList) {
			// The hash is compared before the string so most names are rejected with an integer
			// test; both must match, so a hash collision alone never selects an intrinsic.
			int hash = ڄ.Helpers.GetStringHash(name);
			ڄ.ExpressionNode[] arguments = null;
			b.GenericArgumentsNode unitsNode;
			b.ParameterSignature[] parameterList;
			if (hash == ᅂ.IntrinsicNames.UnquoteHash && name == ᅂ.IntrinsicNames.Unquote) {
				// For unquote, a units node may follow the name directly, and the argument list
				// then comes after it rather than next to the name. The argument list is looked up
				// past the units node only when the caller passed none.
				unitsNode = node.NextSibling(true) as b.GenericArgumentsNode;
				if (argumentList == null && unitsNode != null) argumentList = unitsNode.NextSibling(true) as b.ArgumentList;
				// Signatures are only gathered when the caller asks for them for this argument
				// list; resolution of the result type happens either way.
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.UnquoteValueType, Resources.UnquoteValueHint);
					context.Signatures.Add(new b.MethodSignature("unquote", "", Resources.UnquoteHint, parameterList));
				}
				// The argument resolution runs after signatures are collected, so parameter hints
				// still show even when the call has the wrong number of arguments and Error is
				// returned.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				// With exactly one unit, its text is resolved as a type name in the current
				// member, scope and module; with zero or several units the result carries a null
				// type.
				if (unitsNode != null && unitsNode.Units.Count == 1) result = new TypedValue(FindType((ڄ.MethodSymbol)context.Member, context.Scope, context.Module, unitsNode.Units[0].Text)); else result = new TypedValue(null);
				// The node is moved past the argument list so the caller carries on resolving from
				// whatever follows the call. Every branch that returns Found does the same.
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.DisposeAndNilHash && name == ᅂ.IntrinsicNames.DisposeAndNil) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aVariable", Resources.DisposeAndNilVariableType, Resources.DisposeAndNilVariableHint);
					context.Signatures.Add(new b.MethodSignature("disposeAndNil", "", Resources.DisposeAndNilHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.AssertHash && name == ᅂ.IntrinsicNames.Assert) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aCondition", "Boolean", Resources.AssertConditionHint);
					context.Signatures.Add(new b.MethodSignature("assert", "", Resources.AssertHint, parameterList));
					parameterList = new b.ParameterSignature[2];
					parameterList[0] = new b.ParameterSignature("aCondition", "Boolean", Resources.AssertConditionHint);
					parameterList[1] = new b.ParameterSignature("aMessage", "String", Resources.AssertMessageHint);
					context.Signatures.Add(new b.MethodSignature("assert", "", Resources.AssertWithMessageHint, parameterList));
				}
				// Assert accepts one or two arguments, matching the two overloads offered above;
				// zero or three give Error.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return ڄ.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.IncHash && name == ᅂ.IntrinsicNames.Inc) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.IncVariableHint);
					context.Signatures.Add(new b.MethodSignature("inc", "", Resources.IncHint, parameterList));
					parameterList = new b.ParameterSignature[2];
					parameterList[0] = new b.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.IncVariableHint);
					parameterList[1] = new b.ParameterSignature("aIncrement", Resources.StepTypeName, Resources.IncIncrementHint);
					context.Signatures.Add(new b.MethodSignature("inc", "", Resources.IncByHint, parameterList));
				}
				// One or two arguments, matching the plain and stepped overloads; the call itself
				// yields no value, hence the null type below.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return ڄ.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.DecHash && name == ᅂ.IntrinsicNames.Dec) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.DecVariableHint);
					context.Signatures.Add(new b.MethodSignature("dec", "", Resources.DecHint, parameterList));
					parameterList = new b.ParameterSignature[2];
					parameterList[0] = new b.ParameterSignature("aVariable", Resources.OrdinalTypeName, Resources.DecVariableHint);
					parameterList[1] = new b.ParameterSignature("aDecrement", Resources.StepTypeName, Resources.DecDecrementHint);
					context.Signatures.Add(new b.MethodSignature("dec", "", Resources.DecByHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return ڄ.LookupOutcome.Error;
				result = new TypedValue(null);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.ValueOrDefaultHash && name == ᅂ.IntrinsicNames.ValueOrDefault) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.NullableTypeName, Resources.ValueHint);
					context.Signatures.Add(new b.MethodSignature("valueOrDefault", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
					parameterList = new b.ParameterSignature[2];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.NullableTypeName, Resources.ValueHint);
					parameterList[1] = new b.ParameterSignature("aDefault", Resources.TypeParameterTypeName, Resources.DefaultValueHint);
					context.Signatures.Add(new b.MethodSignature("valueOrDefault", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 1 || arguments.Length > 2) return ڄ.LookupOutcome.Error;
				// Only the first argument decides the result type; the optional default argument
				// is counted but not inspected.
				result = arguments[0];
				ڄ.TypeReference valueType = base.GetArgumentType((ڄ.DisplayContext)null, result);
				// Any argument whose type is unknown or not nullable is reported as an error value
				// rather than guessed, so completion does not carry on with a wrong type.
				if (valueType == null || !valueType.IsNullable) {
					result = new ErrorValue(Resources.NullableExpectedError);
					return ڄ.LookupOutcome.Error;
				}
				node = argumentList.NextSibling(true);
				// The cast goes through NullableType to GenericInstance; the nullable check
				// above is what makes this type hold one type argument, and that first argument is
				// the underlying value type returned to completion.
				result = new TypedValue(((ڄ.GenericInstance)((object)valueType as ڄ.NullableType)).TypeArguments[0]);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.CoalesceHash && name == ᅂ.IntrinsicNames.Coalesce) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("params aValue: array of Object", Resources.ObjectArrayTypeName, Resources.ValueHint);
					context.Signatures.Add(new b.MethodSignature("coalesce", Resources.AnyTypeName, Resources.ValueOrDefaultHint, parameterList));
				}
				// Coalesce needs at least two arguments even though its single hint is a params
				// array.
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length < 2) return ڄ.LookupOutcome.Error;
				ڄ.CompositeValue candidates = new ڄ.CompositeValue();
				int count;
				if (arguments != null) count = arguments.Length; else {
					count = 0;
				}
				// Every argument is added as a candidate so the result type is the common type of
				// all of them, for example a common type of an Integer and a nullable Integer
				// argument.
				for (int i = 0; i < count; i++) {
					candidates.Arguments.Add(arguments[i], (ڄ.TypeReference)null, ڄ.ParameterMode.None);
				}
				node = argumentList.NextSibling(true);
				result = new TypedValue(base.ResolveCommonType((ڄ.DisplayContext)null, candidates));
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.DefaultHash && name == ᅂ.IntrinsicNames.Default) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aType", Resources.TypeParameterTypeName, Resources.DefaultTypeHint);
					context.Signatures.Add(new b.MethodSignature("default", Resources.AnyTypeName, Resources.DefaultHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = arguments[0];
				// A type written as the argument becomes a value of that type; any other argument
				// is passed on unchanged as the result.
				if (result is TypeValue) result = new TypedValue(((TypeValue)result).Type);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.ChrHash && name == ᅂ.IntrinsicNames.Chr) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.OrdinalTypeName, Resources.ChrValueHint);
					context.Signatures.Add(new b.MethodSignature("chr", Resources.AnyTypeName, Resources.ChrHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				// The result type of chr is left unknown here rather than fixed to a character
				// type.
				result = new TypedValue(base.FObjectTypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.OrdHash && name == ᅂ.IntrinsicNames.Ord) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", "WideChar", Resources.OrdValueHint);
					context.Signatures.Add(new b.MethodSignature("ord", Resources.AnyTypeName, Resources.OrdHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.IifHash && name == ᅂ.IntrinsicNames.Iif) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[3];
					parameterList[0] = new b.ParameterSignature("aCondition", "Boolean", Resources.IifConditionHint);
					parameterList[1] = new b.ParameterSignature("aTrue", Resources.AnyTypeName, Resources.IifTrueHint);
					parameterList[2] = new b.ParameterSignature("aFalse", Resources.AnyTypeName, Resources.IifFalseHint);
					context.Signatures.Add(new b.MethodSignature("iif", Resources.AnyTypeName, Resources.IifHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 3) return ڄ.LookupOutcome.Error;
				// The result type of iif is left unknown; the two branch types are not merged as
				// coalesce does.
				result = new TypedValue(base.FObjectTypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.AssignedHash && name == ᅂ.IntrinsicNames.Assigned) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.AnyTypeName, Resources.AssignedValueHint);
					context.Signatures.Add(new b.MethodSignature("assigned", "Boolean", Resources.AssignedHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FBooleanTypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.FutureAssignedHash && name == ᅂ.IntrinsicNames.FutureAssigned) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.AnyTypeName, Resources.AssignedValueHint);
					context.Signatures.Add(new b.MethodSignature("futureAssigned", "Boolean", Resources.FutureAssignedHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FBooleanTypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.LengthHash && name == ᅂ.IntrinsicNames.Length) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.LengthValueTypeName, Resources.LengthValueHint);
					context.Signatures.Add(new b.MethodSignature("length", "Integer", Resources.LengthHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.LowHash && name == ᅂ.IntrinsicNames.Low) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.ArrayTypeName, Resources.LowValueHint);
					context.Signatures.Add(new b.MethodSignature("low", "Integer", Resources.LowHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.HighHash && name == ᅂ.IntrinsicNames.High) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.ArrayTypeName, Resources.HighValueHint);
					context.Signatures.Add(new b.MethodSignature("high", "Integer", Resources.HighHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.SizeOfHash && name == ᅂ.IntrinsicNames.SizeOf) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aValue", Resources.AnyTypeName, Resources.SizeOfValueHint);
					context.Signatures.Add(new b.MethodSignature("sizeOf", "Integer", Resources.SizeOfHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.FInt32TypeDef);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			if (hash == ᅂ.IntrinsicNames.TypeOfHash && name == ᅂ.IntrinsicNames.TypeOf) {
				if (ShouldCollectSignatures(context, null, null, argumentList)) {
					parameterList = new b.ParameterSignature[1];
					parameterList[0] = new b.ParameterSignature("aType", Resources.TypeParameterTypeName, Resources.TypeOfTypeHint);
					context.Signatures.Add(new b.MethodSignature("typeOf", "System.Type", Resources.TypeOfHint, parameterList));
				}
				if (!TryResolveArguments(argumentList, ref result, ref arguments, context) || arguments.Length != 1) return ڄ.LookupOutcome.Error;
				result = new TypedValue(base.SystemTypeType);
				node = argumentList.NextSibling(true);
				return ڄ.LookupOutcome.Found;
			}
			// Names that are not intrinsics leave result and node untouched so the caller can try
			// ordinary lookup.
			return ڄ.LookupOutcome.NotFound;
		}
	}
}
