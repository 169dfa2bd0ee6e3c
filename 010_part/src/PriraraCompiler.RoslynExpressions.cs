/*
 * Binds dotted name chains from the parser, such as A.B(x).C, into bound nodes: type references,
 * field accesses, property or method calls, constructor calls, constants, argument loads, casts or
 * extension calls. ResolveExpression drives the walk by calling TryResolveNamePart again and
 * again; each call consumes one or more parts through the ref node and replaces the ref target
 * with the node built so far. TryResolveNamePart decides where a name is searched and hands each
 * candidate type to ResolveMember, which tries one member category after another on that single
 * type. ResolveInheritedMember widens the search to direct interfaces and the parent. Errors are
 * reported through the project, and a false or Error result stops the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Metadata;
using Prirara.Compiler;
using CoreModel;
using FrontEnd;
using ConstantValue = Prirara.Compiler.ConstantValue;
using LocalVariableExpression = CoreModel.LocalVariableExpression;
using GenericTypeReference = CoreModel.LocalVariableExpression; // an open generic named by its arity (List<1>) where a value is expected: a type expression
using SymbolUtil = CoreModel.Helpers;
using ISymbolRef = CoreModel.SymbolOwner;
using IConstantSymbol = CoreModel.ConstantSymbol;
using Visibility = CoreModel.TypeFindMethodsMask;
using ConstantExpression = CodeModel.ConstantInitializer; // a named constant's value node (its Value a CoreModel.ConstantValue)
using Constant = CoreModel.ConstantValue;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver; // the name-lookup helpers (not the model's CoreModel.TypeResolver)

/// <summary>
/// Holds only static resolution helpers; the private constructor keeps instances from being
/// created.
/// </summary>
internal class MemberResolver3
{
	private MemberResolver3() { }

	/// <summary>
	/// Looks up aPart's upper-cased name (Format) on aType alone, without walking ancestors, in a
	/// fixed order: instance field, property, method and event (all four skipped when aStaticOnly),
	/// then nested type, constructor, static field, constant, static property, static method and
	/// static event. The first match wins: aTarget is replaced by the bound node, aNext is set to
	/// the first part not consumed, and Found is returned. NotFound leaves aTarget unchanged so the
	/// caller can try another type; Error means a diagnostic was already reported.
	/// </summary>
	internal static ResolveResult ResolveMember(CompilerProject aProject, Boolean aStaticOnly, TypeReference aType, ref ExpressionNode aTarget, StringExpression aPart, out ExpressionNode aNext, LambdaExpression aArguments, ScopeContext aScope)
	{
		Boolean lHasParameters = false;
		// The visibility mask comes from how the calling type (the method's owner, else the
		// current type) relates to aType; the last flag passes whether the name is unqualified or
		// qualified by a self value.
		Visibility lVisibility = SymbolUtil.GetTypeRelation(aScope.Method != null ? aScope.Method.Owner : aScope.CurrentType, aType, aTarget != null && aTarget.ValueKind == ValueKind.Self || aTarget == null);
		aNext = aPart.Next;
		// In a member-reference context instance members are searched even for a static target,
		// since every instance branch there returns a ConstantValue that names the member instead
		// of reading it.
		if (aScope.Kind == ContextKind.MemberReference)
			aStaticOnly = false;
		// A bare "." part is normalized to the constructor name, and the new Format is written
		// back into aPart, so any later lookup of the same part sees ".CTOR".
		if (aPart.Format == ".")
			aPart.Format = ".CTOR";
		// Constructing an interface is redirected to its CoClass when one exists; an interface
		// without one is reported and ends the lookup.
		if (aPart.Format == ".CTOR" && aType.IsInterface) {
			TypeReference lCoClass = aType.CoClass;
			if (lCoClass != null)
				aType = lCoClass;
			if (aType.IsInterface) {
				aProject.ReportError(aPart, OpCode.NoCoClass, SymbolUtil.GetDisplayTypeName(aType));
				return ResolveResult.Error;
			}
		}

		// Instance members are tried before nested types and static members; for each kind, a
		// member-reference context produces a ConstantValue carrying the type, member kind and
		// both spellings of the name.
		if (!aStaticOnly) {
			if (aType.HasVar(lVisibility, aPart.Format)) {
				if (aScope.Kind == ContextKind.MemberReference) {
					ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Field, aPart.Text, aPart.Format);
					lMemberRef.Position.Assign(aPart.Position);
					aTarget = lMemberRef;
					return ResolveResult.Found;
				}
				// The field access gets aTarget as its target, or a NullExpression placeholder at
				// the name's position when the name was unqualified.
				ParamRefNode lFieldRef = new ParamRefNode();
				lFieldRef.Position.Assign(aPart.Position);
				lFieldRef.Field = aType.GetVar(lVisibility, aPart.Format);
				// CheckFileNameCase receives the spelling as written and the resolved symbol, and
				// only runs when warnings are shown.
				if (aProject.ShowWarnings)
					aProject.CheckFileNameCase((SourceLocation)aPart, aPart.Text, (ISymbolRef)lFieldRef.Field);
				// An obsolete field yields the message "Type.Field text"; an error-level attribute
				// also sets HasFatalError, a warning-level one is only an issue, and the field
				// access is built in both cases.
				ObsoleteAttribute lObsolete = lFieldRef.Field.Obsolete;
				if (lObsolete != null) {
					String lMessage = SymbolUtil.GetDisplayTypeName(lFieldRef.Field.DeclaringType) + "." + lFieldRef.Field.Name + " " + lObsolete.Message;
					if (lObsolete.IsError) {
						aProject.ReportError(lFieldRef.Position, OpCode.ObsoleteError, lMessage);
						aProject.HasFatalError = true;
					}
					else {
						aProject.ReportIssue(lFieldRef.Position, ElementType.Obsolete, lMessage);
					}
				}
				if (aTarget == null) {
					lFieldRef.Target = new NullExpression();
					lFieldRef.Target.Position.Assign(aPart.Position);
				}
				else {
					lFieldRef.Target = aTarget;
				}
				aTarget = lFieldRef;
				return ResolveResult.Found;
			}

			// HasProperty fills lHasParameters, which later decides whether a following bracketed
			// list is bound as index arguments.
			if (aType.HasProperty(lVisibility, aPart.Format, ref lHasParameters)) {
				if (aScope.Kind == ContextKind.MemberReference) {
					ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Property, aPart.Text, aPart.Format);
					lMemberRef.Position.Assign(aPart.Position);
					aTarget = lMemberRef;
					return ResolveResult.Found;
				}
				// EnsureProperty receives the class symbol that declares the property: the type
				// itself, or the generic type behind a generic instance; any other type skips it.
				if (aType is ClassSymbol)
					ValueResolver.EnsureProperty(aProject, aScope, (ClassSymbol)aType, aPart.Format);
				else if (aType is GenericInstance && ((GenericInstance)aType).GenericType is ClassSymbol)
					ValueResolver.EnsureProperty(aProject, aScope, (ClassSymbol)((GenericInstance)aType).GenericType, aPart.Format);
				// For a property only a bracketed list (IsAsync, which the Lambda case of
				// TryResolveNamePart handles as indexing) is kept as index arguments; a
				// parenthesized list is dropped here and, since aNext still points at it, stays in
				// the chain for the next step.
				if (aArguments != null && !aArguments.IsAsync)
					aArguments = null;
				// With nothing after the name, no arguments and a method-reference context, the
				// property becomes a reference (a MethodCallNode flagged IsProperty) rather than
				// being read.
				if (aPart.Next == null && aArguments == null && (aScope.Kind == ContextKind.StaticMethodReference || aScope.Kind == ContextKind.MethodReference)) {
					MethodCallNode lMethodRef = new MethodCallNode();
					lMethodRef.Position.Assign(aPart.Position);
					if (aTarget == null) {
						lMethodRef.Target = new NullExpression();
						// Unqualified: the declaring type is the current type, or the self type of
						// the method's owner when there is no current type.
						lMethodRef.DeclaringType = aScope.CurrentType == null ? aScope.Method.Owner.SelfType : aScope.CurrentType;
						lMethodRef.Target.Position.Assign(aPart.Position);
					}
					else {
						lMethodRef.Target = aTarget;
						lMethodRef.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType; // where it was found, as a call's (an array's Length is System.Array's)
					}
					lMethodRef.SetName(aPart.Text, aPart.Format);
					lMethodRef.IsProperty = true;
					aTarget = lMethodRef;
					return ResolveResult.Found;
				}
				ExpressionNode lSelf;
				if (aTarget == null) {
					lSelf = new NullExpression();
					lSelf.Position.Assign(aPart.Position);
				}
				else {
					lSelf = aTarget;
				}
				CallNode lPropertyCall;
				// A plain getter call is built when the property has no parameters or no bracketed
				// list followed; otherwise the list's parameters become index arguments and aNext
				// moves past the list.
				if (!lHasParameters || aArguments == null) {
					lPropertyCall = new CallNode();
				}
				else {
					// A failed argument binding sets HasFatalError but construction goes on, so
					// BindCall still runs and can report further errors.
					if (!CallBinder.BindArguments(aProject, aScope, aArguments, false))
						aProject.HasFatalError = true;
					lPropertyCall = new CallNode(aArguments.Parameters);
					lPropertyCall.TypeParameters = aArguments.Body;
					aNext = aArguments.Next;
				}
				lPropertyCall.Position.Assign(aPart.Position);
				lPropertyCall.Target = lSelf;
				lPropertyCall.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
				lPropertyCall.Kind = CallKind.Property;
				lPropertyCall.SetName(aPart.Text, aPart.Format);
				// A failed BindCall ends the lookup with Error, so the caller tries no ancestor
				// type.
				if (!CallBinder.BindCall(aProject, aScope, lPropertyCall))
					return ResolveResult.Error;
				aTarget = lPropertyCall;
				return ResolveResult.Found;
			}

			if (aType.HasMethod(lVisibility, aPart.Format)) {
				if (aScope.Kind == ContextKind.MemberReference) {
					ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Method, aPart.Text, aPart.Format);
					lMemberRef.Position.Assign(aPart.Position);
					aTarget = lMemberRef;
					return ResolveResult.Found;
				}
				// An ArrayExpression2 directly after a method name is its explicit generic
				// argument list, and the arguments, if any, are whatever follows that list.
				ArrayExpression2 lGenerics = aPart.Next as ArrayExpression2;
				if (lGenerics != null) {
					// Generic arguments on a name with no generic overload are reported as a
					// syntax error; binding continues with HasFatalError set.
					if (!aType.HasGenericMethod(lVisibility, aPart.Format)) {
						aProject.ReportError(aPart.Position, OpCode.SyntaxError, "");
						aProject.HasFatalError = true;
					}
					aArguments = lGenerics.Next as LambdaExpression;
					if (!CallBinder.BindGenericArguments(aProject, aScope, lGenerics))
						aProject.HasFatalError = true;
				}
				// Opposite to the property branch: a bracketed list after a method name is not its
				// argument list and is left for the next step.
				if (aArguments != null && aArguments.IsAsync)
					aArguments = null;
				// Method reference without a call; unlike the property form, no DeclaringType is
				// set and IsProperty stays unset.
				if (aPart.Next == null && aArguments == null && (aScope.Kind == ContextKind.StaticMethodReference || aScope.Kind == ContextKind.MethodReference)) {
					MethodCallNode lMethodRef = new MethodCallNode();
					lMethodRef.Position.Assign(aPart.Position);
					if (aTarget == null) {
						lMethodRef.Target = new NullExpression();
						lMethodRef.Target.Position.Assign(aPart.Position);
					}
					else {
						lMethodRef.Target = aTarget;
					}
					lMethodRef.SetName(aPart.Text, aPart.Format);
					aTarget = lMethodRef;
					return ResolveResult.Found;
				}
				CallNode lMethodCall;
				// With arguments, aNext moves past the argument list; without, past the generic
				// list if one was given, so a bare Name<T> consumes both the name and its
				// generics.
				if (aArguments != null) {
					if (!CallBinder.BindArguments(aProject, aScope, aArguments, false))
						aProject.HasFatalError = true;
					lMethodCall = new CallNode(aArguments.Parameters);
					lMethodCall.TypeParameters = aArguments.Body;
					aNext = aArguments.Next;
				}
				else {
					lMethodCall = new CallNode();
					if (lGenerics != null)
						aNext = lGenerics.Next;
					if (!CallBinder.BindGenericArguments(aProject, aScope, lGenerics))
						aProject.HasFatalError = true;
				}
				// Generic arguments are copied element by element; an element that is not a
				// TypeReference becomes null through the as-cast.
				if (lGenerics != null) {
					lMethodCall.Arguments.GenericArguments = new List<TypeReference>();
					for (Int32 i = 0; i < lGenerics.Elements.Count; i++)
						lMethodCall.Arguments.GenericArguments.Add(lGenerics.Elements[i] as TypeReference);
				}
				lMethodCall.Position.Assign(aPart.Position);
				if (aTarget == null) {
					lMethodCall.Target = new NullExpression();
					lMethodCall.Target.Position.Assign(aPart.Position);
				}
				else {
					lMethodCall.Target = aTarget;
				}
				lMethodCall.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
				lMethodCall.Kind = CallKind.Method;
				lMethodCall.SetName(aPart.Text, aPart.Format);
				if (!CallBinder.BindCall(aProject, aScope, lMethodCall))
					return ResolveResult.Error;
				aTarget = lMethodCall;
				return ResolveResult.Found;
			}

			// Events resolve here only as member references; in any other context an event name
			// falls through to the nested-type and static lookups below.
			if (aType.HasEvent(lVisibility, aPart.Format) && aScope.Kind == ContextKind.MemberReference) {
				ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Event, aPart.Text, aPart.Format);
				lMemberRef.Position.Assign(aPart.Position);
				aTarget = lMemberRef;
				return ResolveResult.Found;
			}
		}

		// Nested types are looked up whatever aStaticOnly says, but may only follow a type
		// reference or start an unqualified name.
		if (aType.GetNestedClass(lVisibility, aPart.Format) != null || aType.GetGenericNestedClass(lVisibility, aPart.Format) != null) {
			if (aTarget != null && aTarget.ValueKind != ValueKind.TypeReference) {
				aProject.ReportError(aPart.Position, OpCode.TypeReferenceExpected, "");
				return ResolveResult.Error;
			}
			if (aPart.Next is ArrayExpression2) {
				ArrayExpression2 lNestedGenerics = (ArrayExpression2)aPart.Next;
				if (!CallBinder.BindGenericArguments(aProject, aScope, lNestedGenerics))
					return ResolveResult.Error;
				// The outer type's arguments are inserted in front of the written ones, in place
				// in lNestedGenerics.Elements, because candidates are compared against the
				// combined count. Example: Outer<String>.Inner<Int32> gives [String, Int32], so
				// only a nested Inner with two generic parameters matches; an open outer type
				// inserts its own generic parameters instead.
				ArrayList lTypeArguments = lNestedGenerics.Elements;
				if (aType is GenericInstance) {
					GenericInstance lOuterInstance = (GenericInstance)aType;
					for (Int32 i = 0; i < lOuterInstance.TypeArguments.Count; i++)
						lTypeArguments.Insert(i, lOuterInstance.TypeArguments[i]);
				}
				else {
					for (Int32 i = 0; i < aType.GenericParameterCount; i++)
						lTypeArguments.Insert(i, aType.GetGenericParameter(i));
				}
				TypeReference[] lCandidates = aType.GetGenericNestedClass(lVisibility, aPart.Format);
				LocalVariableExpression lGenericTypeRef = new LocalVariableExpression();
				aTarget = lGenericTypeRef;
				lGenericTypeRef.Position.Assign(aPart.Position);
				// Candidates are scanned from last to first and the first with matching arity is
				// taken; a null candidate array starts the index at -1, so the loop is skipped and
				// the error below fires.
				for (Int32 i = lCandidates == null ? -1 : lCandidates.Length - 1; i >= 0; i--) {
					if (lCandidates[i].GenericParameterCount == lTypeArguments.Count) {
						lGenericTypeRef.Type = lCandidates[i];
						break;
					}
				}
				if (lGenericTypeRef.Type == null) {
					aProject.ReportError(lGenericTypeRef.Position, OpCode.GenericTypeNotFound, "");
					return ResolveResult.Error;
				}
				if (aProject.ShowWarnings)
					aProject.CheckFileNameCase((SourceLocation)aPart, aPart.Text, (ISymbolRef)lGenericTypeRef.Type);
				// The matched type is instantiated with the combined arguments and its constraints
				// are checked; a null instance or a failed check returns Error.
				lGenericTypeRef.Type = GenericBinder.Instantiate(aScope.aFile as Session, aPart, lGenericTypeRef.Type, (TypeReference[])lTypeArguments.ToArray(typeof(TypeReference)));
				if (lGenericTypeRef.Type == null)
					return ResolveResult.Error;
				GenericInstance lNestedInstance = (GenericInstance)lGenericTypeRef.Type;
				if (!GenericBinder.CheckConstraints(aScope.aFile as Session, aPart, null, aScope.CurrentType, lNestedInstance, lNestedInstance.GenericType, lNestedInstance.TypeArguments))
					return ResolveResult.Error;
				// aNext skips the generic list, so the caller continues after Inner<...>.
				aNext = lNestedGenerics.Next;
				return ResolveResult.Found;
			}
			// Non-generic nested type: an unqualified name gets a new type-reference node, while a
			// qualifying type reference is reused and retyped in place, so the outer type
			// expression becomes the nested one.
			if (aTarget == null) {
				aTarget = new LocalVariableExpression();
				aTarget.Position.Assign(aPart.Position);
			}
			LocalVariableExpression lNestedTypeRef = (LocalVariableExpression)aTarget;
			lNestedTypeRef.Type = aType.GetNestedClass(lVisibility, aPart.Format);
			if (lNestedTypeRef.Type == null) {
				aProject.ReportError(aPart, OpCode.GenericTypeNotFound, "");
				return ResolveResult.Error;
			}
			// A nested type of a generic outer type is instantiated with the outer arguments, e.g.
			// the nested type reached through Outer<Int32> gets [Int32], and through an open Outer
			// its own generic parameters.
			if (aType.GenericParameterCount != 0 || aType is GenericInstance) {
				TypeReference[] lOuterArguments;
				if (aType is GenericInstance) {
					GenericInstance lOuter = (GenericInstance)aType;
					lOuterArguments = new TypeReference[lOuter.TypeArguments.Count];
					for (Int32 i = 0; i < lOuter.TypeArguments.Count; i++)
						lOuterArguments[i] = lOuter.TypeArguments[i];
				}
				else {
					lOuterArguments = new TypeReference[aType.GenericParameterCount];
					for (Int32 i = 0; i < lOuterArguments.Length; i++)
						lOuterArguments[i] = aType.GetGenericParameter(i);
				}
				lNestedTypeRef.Type = aProject.InstantiateGeneric(lNestedTypeRef.Type, lOuterArguments);
			}
			return ResolveResult.Found;
		}

		// A constructor call is valid only on a type reference; the call's target is a fresh
		// type-reference node for aType.
		if (aPart.Format == ".CTOR" && aType.HasConstructor(lVisibility)) {
			if (aTarget.ValueKind != ValueKind.TypeReference) {
				aProject.ReportError(aTarget.Position, OpCode.TypeReferenceExpected, "");
				return ResolveResult.Error;
			}
			if (aArguments != null && aArguments.IsAsync)
				aArguments = null;
			CallNode lConstructorCall;
			if (aArguments != null) {
				if (!CallBinder.BindArguments(aProject, aScope, aArguments, false))
					aProject.HasFatalError = true;
				lConstructorCall = new CallNode(aArguments.Parameters);
				lConstructorCall.TypeParameters = aArguments.Body;
				aNext = aArguments.Next;
			}
			else {
				lConstructorCall = new CallNode();
			}
			lConstructorCall.Position.Assign(aPart.Position);
			lConstructorCall.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
			lConstructorCall.Target = new LocalVariableExpression(aPart.Position, aType);
			lConstructorCall.Kind = CallKind.Constructor;
			lConstructorCall.SetName(aPart.Text, aPart.Format);
			if (!CallBinder.BindCall(aProject, aScope, lConstructorCall))
				return ResolveResult.Error;
			// Order matters: BindCall, then BindConstructor, then ResultType, so the result type
			// set last overrides whatever binding set.
			if (aArguments != null)
				lConstructorCall.TypeParameters = aArguments.Body;
			CallBinder.BindConstructor(aProject, aScope, lConstructorCall, aType);
			lConstructorCall.ResultType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
			aTarget = lConstructorCall;
			return ResolveResult.Found;
		}

		// A static field becomes a FieldAccessExpression whose Type is the type it was found on;
		// no target expression is attached, and obsolete handling matches the instance field case.
		if (aType.HasStaticVar(lVisibility, aPart.Format)) {
			if (aScope.Kind == ContextKind.MemberReference) {
				ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Field, aPart.Text, aPart.Format);
				lMemberRef.Position.Assign(aPart.Position);
				aTarget = lMemberRef;
				return ResolveResult.Found;
			}
			FieldAccessExpression lStaticField = new FieldAccessExpression();
			lStaticField.Type = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
			lStaticField.Position.Assign(aPart.Position);
			lStaticField.Field = aType.GetStaticVar(lVisibility, aPart.Format);
			if (aProject.ShowWarnings)
				aProject.CheckFileNameCase((SourceLocation)aPart, aPart.Text, (ISymbolRef)lStaticField.Field);
			ObsoleteAttribute lStaticObsolete = lStaticField.Field.Obsolete;
			if (lStaticObsolete != null) {
				String lStaticMessage = SymbolUtil.GetDisplayTypeName(lStaticField.Field.DeclaringType) + "." + lStaticField.Field.Name + " " + lStaticObsolete.Message;
				if (lStaticObsolete.IsError) {
					aProject.ReportError(lStaticField.Position, OpCode.ObsoleteError, lStaticMessage);
					aProject.HasFatalError = true;
				}
				else {
					aProject.ReportIssue(lStaticField.Position, ElementType.Obsolete, lStaticMessage);
				}
			}
			aTarget = lStaticField;
			return ResolveResult.Found;
		}

		// A constant becomes a ConstantExpression holding a clone of the symbol's value converted
		// to its type. An EntryView with attributes has its variable type resolved first, and an
		// EntryView whose Children have neither a type nor flags gets no value at all.
		if (aType.HasConst(lVisibility, aPart.Format)) {
			ConstantExpression lConstant = new ConstantExpression();
			lConstant.Position.Assign(aPart.Position);
			IConstantSymbol lConstSymbol = aType.GetConst(lVisibility, aPart.Format);
			if (aProject.ShowWarnings)
				aProject.CheckFileNameCase((SourceLocation)aPart, aPart.Text, (ISymbolRef)lConstSymbol);
			if (lConstSymbol is EntryView && ((EntryView)lConstSymbol).Attributes != null)
				MemberBuilder.ResolveVariableType(aProject, null, aType as ClassSymbol, (EntryView)lConstSymbol, null);
			// Any exception from CloneAs is swallowed and leaves Value null, which the check below
			// reports as an unknown identifier.
			try {
				if (!(lConstSymbol is EntryView) || ((EntryView)lConstSymbol).Children.Type != null || ((EntryView)lConstSymbol).Children.Flags != 0)
					lConstant.Value = Constant.CloneAs(lConstSymbol.Value, lConstSymbol.Type);
			}
			catch {
			}
			if (lConstant.Value == null) {
				aProject.ReportError(aPart.Position, OpCode.UnknownIdentifier, aPart.Text);
				return ResolveResult.Error;
			}
			aTarget = lConstant;
			return ResolveResult.Found;
		}

		// Static properties follow the instance property rules, except that the reference form
		// gets a type-reference target instead of a NullExpression.
		if (aType.HasStaticProperty(lVisibility, aPart.Format, ref lHasParameters)) {
			if (aScope.Kind == ContextKind.MemberReference) {
				ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Property, aPart.Text, aPart.Format);
				lMemberRef.Position.Assign(aPart.Position);
				aTarget = lMemberRef;
				return ResolveResult.Found;
			}
			if (aType is ClassSymbol)
				ValueResolver.EnsureProperty(aProject, aScope, (ClassSymbol)aType, aPart.Format);
			else if (aType is GenericInstance && ((GenericInstance)aType).GenericType is ClassSymbol)
				ValueResolver.EnsureProperty(aProject, aScope, (ClassSymbol)((GenericInstance)aType).GenericType, aPart.Format);
			if (aArguments != null && !aArguments.IsAsync)
				aArguments = null;
			if (aPart.Next == null && aArguments == null && (aScope.Kind == ContextKind.StaticMethodReference || aScope.Kind == ContextKind.MethodReference)) {
				MethodCallNode lStaticPropertyRef = new MethodCallNode();
				lStaticPropertyRef.Position.Assign(aPart.Position);
				lStaticPropertyRef.Target = new LocalVariableExpression(lStaticPropertyRef.Position, aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType);
				lStaticPropertyRef.SetName(aPart.Text, aPart.Format);
				lStaticPropertyRef.IsProperty = true;
				aTarget = lStaticPropertyRef;
				return ResolveResult.Found;
			}
			CallNode lStaticPropertyCall;
			if (!lHasParameters || aArguments == null) {
				lStaticPropertyCall = new CallNode();
			}
			else {
				if (!CallBinder.BindArguments(aProject, aScope, aArguments, false))
					aProject.HasFatalError = true;
				lStaticPropertyCall = new CallNode(aArguments.Parameters);
				lStaticPropertyCall.TypeParameters = aArguments.Body;
				aNext = aArguments.Next;
			}
			lStaticPropertyCall.Position.Assign(aPart.Position);
			lStaticPropertyCall.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
			lStaticPropertyCall.Kind = CallKind.Property;
			lStaticPropertyCall.SetName(aPart.Text, aPart.Format);
			if (!CallBinder.BindCall(aProject, aScope, lStaticPropertyCall))
				return ResolveResult.Error;
			aTarget = lStaticPropertyCall;
			return ResolveResult.Found;
		}

		// Static methods follow the instance method rules; HasStaticGenericMethod decides whether
		// explicit generic arguments are allowed, and the reference form targets a type reference.
		if (aType.HasStaticMethod(lVisibility, aPart.Format)) {
			if (aScope.Kind == ContextKind.MemberReference) {
				ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Method, aPart.Text, aPart.Format);
				lMemberRef.Position.Assign(aPart.Position);
				aTarget = lMemberRef;
				return ResolveResult.Found;
			}
			ArrayExpression2 lStaticGenerics = aPart.Next as ArrayExpression2;
			if (lStaticGenerics != null) {
				if (!aType.HasStaticGenericMethod(lVisibility, aPart.Format)) {
					aProject.ReportError(aPart.Position, OpCode.SyntaxError, "");
					aProject.HasFatalError = true;
				}
				aArguments = lStaticGenerics.Next as LambdaExpression;
				if (!CallBinder.BindGenericArguments(aProject, aScope, lStaticGenerics))
					aProject.HasFatalError = true;
			}
			if (aArguments != null && aArguments.IsAsync)
				aArguments = null;
			if (aPart.Next == null && aArguments == null && (aScope.Kind == ContextKind.StaticMethodReference || aScope.Kind == ContextKind.MethodReference)) {
				MethodCallNode lStaticMethodRef = new MethodCallNode();
				lStaticMethodRef.Position.Assign(aPart.Position);
				lStaticMethodRef.Target = new LocalVariableExpression(lStaticMethodRef.Position, aType);
				lStaticMethodRef.SetName(aPart.Text, aPart.Format);
				aTarget = lStaticMethodRef;
				return ResolveResult.Found;
			}
			CallNode lStaticMethodCall;
			if (aArguments != null) {
				if (!CallBinder.BindArguments(aProject, aScope, aArguments, false))
					aProject.HasFatalError = true;
				lStaticMethodCall = new CallNode(aArguments.Parameters);
				lStaticMethodCall.TypeParameters = aArguments.Body;
				aNext = aArguments.Next;
			}
			else {
				lStaticMethodCall = new CallNode();
				if (lStaticGenerics != null)
					aNext = lStaticGenerics.Next;
			}
			if (lStaticGenerics != null) {
				lStaticMethodCall.Arguments.GenericArguments = new List<TypeReference>();
				for (Int32 i = 0; i < lStaticGenerics.Elements.Count; i++)
					lStaticMethodCall.Arguments.GenericArguments.Add(lStaticGenerics.Elements[i] as TypeReference);
			}
			lStaticMethodCall.Position.Assign(aPart.Position);
			lStaticMethodCall.DeclaringType = aType is ClassSymbol ? ((ClassSymbol)aType).SelfType : aType;
			lStaticMethodCall.Kind = CallKind.Method;
			lStaticMethodCall.SetName(aPart.Text, aPart.Format);
			if (!CallBinder.BindCall(aProject, aScope, lStaticMethodCall))
				return ResolveResult.Error;
			aTarget = lStaticMethodCall;
			return ResolveResult.Found;
		}

		// Static events, like instance ones, resolve only as member references; anything else ends
		// in NotFound.
		if (aType.HasStaticEvent(lVisibility, aPart.Format) && aScope.Kind == ContextKind.MemberReference) {
			ConstantValue lMemberRef = new ConstantValue(aType, MemberKind.Event, aPart.Text, aPart.Format);
			lMemberRef.Position.Assign(aPart.Position);
			aTarget = lMemberRef;
			return ResolveResult.Found;
		}
		return ResolveResult.NotFound;
	}

	/// <summary>
	/// Resolves a whole chain starting at aNode and returns the final node, or null after setting
	/// HasFatalError. When the node comes from a different source file than the scope's, a scope
	/// for that file is built first, keeping the current type and method, so file-level lookups use
	/// the right file.
	/// </summary>
	internal static ExpressionNode ResolveExpression(CompilerProject aProject, ScopeContext aScope, TypedExpression aNode)
	{
		if (aNode.Position.File != null && (object)aScope.aFile != aProject.SourceFilesByName[aNode.Position.FileName]) {
			aScope = ScopeContext.Resolve(aProject.SourceFilesByName[aNode.Position.FileName], aScope, aScope.CurrentType, aScope.Method);
		}
		ExpressionNode lResult = null;
		// Each TryResolveNamePart call must advance aNode; a true result that leaves aNode on the
		// same part is reported as a syntax error, which keeps the loop from spinning. The loop
		// ends once aNode is null, meaning no parts remain.
		while (aNode != null) {
			TypedExpression lPrevious = aNode;
			if (!TryResolveNamePart(aProject, aScope, ref lResult, ref aNode)) {
				aProject.HasFatalError = true;
				return null;
			}
			if ((object)lPrevious == aNode) {
				aProject.ReportError(aNode, OpCode.SyntaxError, "");
				aProject.HasFatalError = true;
				return null;
			}
		}
		return lResult;
	}

	/// <summary>
	/// Consumes the next part or parts of the chain. On success aTarget holds the node built so far
	/// and aNode points at the first unconsumed part, or null at the end; on false an error was
	/// reported. With no target yet, the part starts a name; otherwise it is applied to the target
	/// as member access, indexing, cast or invocation.
	/// </summary>
	internal static Boolean TryResolveNamePart(CompilerProject aProject, ScopeContext aScope, ref ExpressionNode aTarget, ref TypedExpression aNode)
	{
		// A part may carry a leading expression; it becomes the first target and is resolved as a
		// value before any lookup.
		if (aTarget == null) {
			aTarget = aNode.Expression;
			if (aTarget != null && !ValueResolver.ResolveValueRef(aProject, aScope, ref aTarget))
				return false;
		}
		Boolean lStaticOnly;
		TypeReference lType;
		ExpressionNode lNext;

		// Unqualified parts and the Inherited and New kinds start a fresh lookup. Without a
		// method, instance members are allowed only in method-reference, instance-body and
		// member-reference contexts; inside a method, only when it is not static.
		if (aTarget == null || aNode.ValueKind == ValueKind.Inherited || aNode.ValueKind == ValueKind.New) {
			if (aScope.Method == null)
				lStaticOnly = aScope.Kind != ContextKind.MethodReference && aScope.Kind != ContextKind.InstanceBody && aScope.Kind != ContextKind.MemberReference;
			else
				lStaticOnly = aScope.Method.IsStatic;

			// A ThisReference followed by a name skips the current type and searches the ancestors
			// from the parent upward, stopping at the first type where ResolveMember finds the
			// name.
			if (aNode is ThisReference && aNode.Next != null) {
				lType = aScope.CurrentType;
				if (lType == null) {
					aProject.AddDiagnostic(aNode.Position, ErrorCode.InternalError, "");
					return false;
				}
				if (lType is ClassSymbol)
					lType = ((ClassSymbol)lType).SelfType;
				TypedExpression lInherited = aNode;
				aNode = aNode.Next as TypedExpression;
				aTarget = null;
				if (!(aNode is StringExpression)) {
					aProject.ReportError(lInherited.Position, OpCode.ExpectedIdentifier, "");
					return false;
				}
				Boolean lInheritedFound = false;
				// Example: in C derived from B derived from A, a name declared only in A tries B,
				// then A, and lType ends as A, the type where it was found.
				do {
					lType = lType.ParentType;
					if (lType == null) {
						lNext = null;
						break;
					}
					ResolveResult lInheritedResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, aNode as StringExpression, out lNext, aNode.Next as LambdaExpression, aScope);
					if (lInheritedResult == ResolveResult.Error)
						return false;
					if (lInheritedResult == ResolveResult.Found)
						lInheritedFound = true;
				} while (lType != null && !lInheritedFound);
				if (!lInheritedFound) {
					aProject.ReportError(aNode.Position, OpCode.UnknownIdentifier, ((StringExpression)aNode).Text);
					return false;
				}
				aNode = lNext as TypedExpression;
				// The result is marked IsInherited; a method reference also gets as its target a
				// cast of a NullExpression operand to the ancestor type where the name was found.
				if (aTarget.ValueKind == ValueKind.Call) {
					((CallNode)aTarget).IsInherited = true;
				}
				else if (aTarget.ValueKind == ValueKind.MethodReference) {
					MethodCallNode lInheritedRef = (MethodCallNode)aTarget;
					lInheritedRef.IsInherited = true;
					UnaryNode lSelfCast = new UnaryNode();
					lInheritedRef.Target = lSelfCast;
					lSelfCast.Type = lType;
					lSelfCast.Operand = new NullExpression();
					lSelfCast.Operator = OperatorKind.Cast;
				}
				return true;
			}

			// The DelegateReference branch resolves the following name parts as a type in a scope
			// derived with a null type, then turns that type into a constructor call, an array
			// creation or a default value.
			if (aNode is DelegateReference) {
				aTarget = aNode.Expression;
				aNode = aNode.Next as TypedExpression;
				if (aNode is LambdaExpression && aTarget == null)
					aTarget = aNode.Expression;
				lStaticOnly = true;
				ScopeContext lTypeScope = aScope.Derive((TypeReference)null, aScope.Method);
				// Name parts are consumed one call at a time until something other than a
				// StringExpression follows or a call makes no progress.
				while (aNode is StringExpression) {
					TypedExpression lPart = aNode;
					if (!TryResolveNamePart(aProject, lTypeScope, ref aTarget, ref aNode))
						return false;
					if ((object)aNode == lPart)
						break;
				}
				// An interface is replaced by its CoClass before construction, as in
				// ResolveMember; lRequestedType keeps the original for the cast at the end.
				if (aTarget is LocalVariableExpression) {
					LocalVariableExpression lCreatedTypeRef = (LocalVariableExpression)aTarget;
					TypeReference lRequestedType = lCreatedTypeRef.Type;
					if (lCreatedTypeRef.Type.IsInterface) {
						TypeReference lCoClass = lCreatedTypeRef.Type.CoClass;
						if (lCoClass != null)
							lCreatedTypeRef.Type = lCoClass;
						if (lCreatedTypeRef.Type.IsInterface) {
							aProject.ReportError(aNode, OpCode.NoCoClass, SymbolUtil.GetDisplayTypeName(lCreatedTypeRef.Type));
							return false;
						}
					}
					CallNode lCreateCall;
					if (aNode is LambdaExpression) {
						LambdaExpression lCreateArguments = (LambdaExpression)aNode;
						if (!CallBinder.BindArguments(aProject, aScope, lCreateArguments, lCreatedTypeRef.Type != null && lCreatedTypeRef.Type.IsDelegate))
							return false;
						// A bracketed list after the type creates an array: the type becomes a
						// simple array type and exactly one argument is required; two or more
						// report an ArrayRankMismatch.
						if (lCreateArguments.IsAsync) {
							ArrayAccessNode lNewArray = new ArrayAccessNode(lCreateArguments.Parameters);
							lNewArray.ArrayType = lCreatedTypeRef.Type.GetAsSimpleArray();
							if (lNewArray.Arguments.Count != 1) {
								aProject.ReportError(aNode, OpCode.ArrayRankMismatch, "");
								return false;
							}
							if (!CallBinder.Bind(aProject, aScope, lNewArray))
								return false;
							aNode = aNode.Next as TypedExpression;
							aTarget = lNewArray;
							return true;
						}
						lCreateCall = new CallNode(lCreateArguments.Parameters);
						lCreateCall.TypeParameters = lCreateArguments.Body;
						aNode = aNode.Next as TypedExpression;
					}
					else {
						lCreateCall = new CallNode();
					}
					lCreateCall.Position.Assign(aTarget.Position);
					lCreateCall.Kind = CallKind.Constructor;
					lCreateCall.DeclaringType = lCreatedTypeRef.Type;
					lCreateCall.ResultType = lCreateCall.DeclaringType;
					lCreateCall.Target = aTarget;
					// A creation without arguments of a value type whose SymbolUtil.GetTypeCode is
					// zero and which has no parameterless constructor becomes a default-value node
					// (NullableExpr) instead of a call. Constructors with parameters are removed
					// from the end backward, so RemoveAt never shifts an unvisited item.
					if (lCreateCall.Arguments.Count == 0 && lCreateCall.DeclaringType.IsValueType && SymbolUtil.GetTypeCode(lCreateCall.DeclaringType.FullName) == 0) {
						MethodList lConstructors = new MethodList();
						lCreateCall.DeclaringType.GetConstructors(SymbolUtil.GetTypeRelation(aScope, lCreateCall.DeclaringType, false), lConstructors);
						for (Int32 i = lConstructors.Count - 1; i >= 0; i--) {
							if (lConstructors.GetItem(i).ParameterCount != 0)
								lConstructors.RemoveAt(i);
						}
						if (lConstructors.Count == 0) {
							NullableExpr lDefaultValue = new NullableExpr(lCreateCall.DeclaringType);
							lDefaultValue.Position.Assign(lCreateCall.Position);
							aTarget = lDefaultValue;
							return true;
						}
					}
					if (!CallBinder.Bind(aProject, aScope, lCreateCall))
						return false;
					// When a CoClass was substituted and IsAssignableTo(requested, created) is
					// false, the call is wrapped in a cast to the requested type; otherwise the
					// call itself is the result.
					if ((object)lRequestedType != lCreatedTypeRef.Type && !aProject.IsAssignableTo(lRequestedType, lCreatedTypeRef.Type, (IList<TypeReference>)null, false)) {
						aTarget = new UnaryNode((ExpressionNode)lCreateCall, lRequestedType, OperatorKind.Cast);
						aTarget.Position.Assign(lCreateCall.Position);
					}
					else {
						aTarget = lCreateCall;
					}
				}
				else {
					aProject.ReportError(aNode, OpCode.TypeReferenceExpected, "");
					return false;
				}
				return true;
			}

			// Plain names are tried in order: rule-set scope entries, named values of the scope
			// chain, parameters of the current member, members of the current type and its
			// ancestors, the metaclass target, the file's global class, global classes of the
			// file's used names, generic parameters of the current type, types and namespaces, and
			// finally intrinsic calls. In a TypeLookup context most member lookups are replaced by
			// a search of the current type's nested types. The first hit returns.
			if (aNode is StringExpression) {
				StringExpression lName = (StringExpression)aNode;
				lType = aScope.CurrentType;
				if (lType is ClassSymbol)
					lType = ((ClassSymbol)lType).SelfType;

				CodeModel.TypeSymbol lScopeEntry = aScope.RuleSet;
				if (lScopeEntry != null) {
					// Entries are matched by precomputed hash and then by upper-case name, walking
					// from the innermost entry outward through Parent, so inner names shadow outer
					// ones; a hit becomes a ConstantNode for that entry and index.
					Int32 lHash = SymbolUtil.GetStringHash(lName.Format);
					for (; lScopeEntry != null; lScopeEntry = lScopeEntry.Parent) {
						for (Int32 i = 0; i < lScopeEntry.MemberList.Count; i++) {
							if (lScopeEntry.MemberList[i].Hash == lHash && lScopeEntry.MemberList[i].UpperName == lName.Format) {
								if (aProject.ShowWarnings)
									aProject.CheckFileNameCase((SourceLocation)aNode, lName.Text, lScopeEntry.MemberList[i].Symbol);
								aTarget = new ConstantNode(lScopeEntry, i);
								aTarget.Position.Assign(aNode.Position);
								aNode = aNode.Next as TypedExpression;
								return true;
							}
						}
						// An entry whose first member is Transparent exposes that member's
						// anonymous-type fields, so a bare field name resolves as a member of it;
						// a generic instance type is first reduced to its GenInstType.
						if (lScopeEntry.MemberList.Count > 0 && lScopeEntry.MemberList[0].Modifier == ParameterMode.Transparent) {
							TypeReference lWithType = lScopeEntry.MemberList[0].Type;
							if (lWithType is GenericInstance)
								lWithType = lWithType.GenInstType;
							aTarget = ValueResolver.ResolveAnonymousMember(new ConstantNode(lScopeEntry, 0), lScopeEntry.MemberList[0].Type, lWithType as AnonymousType, lName.Format);
							if (aTarget != null) {
								aTarget.Position.Assign(aNode.Position);
								aNode = aNode.Next as TypedExpression;
								return true;
							}
						}
					}
				}

				ScopeContext lContext = aScope;
				// Named values of the scope and its parents are searched innermost first, except
				// in TypeLookup contexts; a stored value is cast to ExpressionWrapper, which then
				// becomes the target itself.
				if (aScope.aFile != null && lContext.Kind != ContextKind.TypeLookup) {
					for (; lContext != null; lContext = lContext.Parent) {
						for (Int32 i = 0; i < lContext.Children.Count; i++) {
							NamedValue lNamedValue = lContext.Children[i];
							if (lNamedValue.Name != null && lNamedValue.Name == lName.Format) {
								if (aProject.ShowWarnings)
									aProject.CheckFileNameCase((SourceLocation)aNode, lName.Text, ((ExpressionWrapper)lNamedValue.Value).Inner.Symbol);
								aTarget = (ExpressionWrapper)lNamedValue.Value;
								aNode = aNode.Next as TypedExpression;
								return true;
							}
						}
					}
				}

				if (aScope.Kind != ContextKind.TypeLookup) {
					if (aScope.Method != null || aScope.CurrentMember is PropertyDefinition) { // an indexed property's clauses read its index parameters, those of the accessors built from them
						for (Int32 i = 0; i < aScope.CurrentMember.Parameters.Count; i++) {
							if (aScope.CurrentMember.Parameters[i].UpperName == lName.Format) {
								if (aProject.ShowWarnings)
									aProject.CheckFileNameCase((SourceLocation)aNode, lName.Text, (ISymbolRef)aScope.CurrentMember.Parameters[i]);
								// A matching parameter becomes an ArgumentLoad of its index in the
								// current member's list; e.g. the second parameter loads index 1.
								aTarget = new ArgumentLoad(i);
								aNode = aNode.Next as TypedExpression;
								return true;
							}
						}
					}
					// Walks the current type and its ancestors, with lStaticOnly deciding whether
					// instance members count.
					while (lType != null) {
						ResolveResult lLocalResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lName, out lNext, lName.Next as LambdaExpression, aScope);
						if (lLocalResult == ResolveResult.Error)
							return false;
						if (lLocalResult == ResolveResult.Found) {
							aNode = lNext as TypedExpression;
							return true;
						}
						lType = lType.ParentType;
					}
					// In a static-only context, the type returned by IsMetaClassFor is searched
					// too, with a NullExpression target, and is first instantiated with the
					// current type's type arguments when both are generic.
					if (aScope.CurrentType != null && lStaticOnly) {
						lType = aScope.CurrentType.IsMetaClassFor;
						if (lType != null) {
							if (lType.GenericParameterCount > 0 && lType.SelfType.Kind == TypeKind.GenericInstance)
								lType = aScope.Host.InstantiateGeneric(lType, ((GenericInstance)aScope.CurrentType.SelfType).TypeArguments);
							aTarget = new NullExpression();
							aTarget.Position.Assign(lName);
							ResolveResult lMetaResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lName, out lNext, lName.Next as LambdaExpression, aScope);
							if (lMetaResult == ResolveResult.Error)
								return false;
							// Error has already returned, so anything but NotFound is a hit; a
							// miss resets aTarget to null so the later steps start without a
							// target.
							if (lMetaResult != ResolveResult.NotFound) {
								aNode = lNext as TypedExpression;
								return true;
							}
							aTarget = null;
						}
					}
					// The file's global class is looked up without being created, falling back to
					// the resolver under the file's label plus ".__GLOBAL".
					lType = TypeResolver.GetOrCreateGlobalClass(aScope, false);
					if (lType == null)
						lType = aProject.Resolver.FindType(((Session)aScope.aFile).label + ".__GLOBAL");
					if (lType != null) {
						ResolveResult lGlobalResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lName, out lNext, lName.Next as LambdaExpression, aScope);
						if (lGlobalResult == ResolveResult.Error)
							return false;
						if (lGlobalResult == ResolveResult.Found) {
							aNode = lNext as TypedExpression;
							return true;
						}
					}
				}
				else if (aScope.CurrentType != null && (aScope.CurrentType.GetNestedClass(Visibility.SameType, lName.Format) != null || aScope.CurrentType.GetGenericNestedClass(Visibility.SameType, lName.Format) != null)) {
					ResolveResult lNestedResult = ResolveMember(aProject, true, aScope.CurrentType, ref aTarget, lName, out lNext, lName.Next as LambdaExpression, aScope);
					if (lNestedResult == ResolveResult.Error)
						return false;
					if (lNestedResult == ResolveResult.Found) {
						aNode = lNext as TypedExpression;
						return true;
					}
				}

				// Each entry of the file's nameList is tried as a namespace with a __GLOBAL class,
				// first in the project and then through the resolver; its members are searched
				// only outside TypeLookup contexts.
				for (Int32 i = 0; i < ((Session)aScope.aFile).nameList.Count; i++) {
					lType = aProject.FindTypeByName(((Session)aScope.aFile).nameList[i] + ".__GLOBAL");
					if (lType == null)
						lType = aProject.Resolver.FindType(((Session)aScope.aFile).nameList[i] + ".__GLOBAL");
					if (lType != null && aScope.Kind != ContextKind.TypeLookup) {
						ResolveResult lUsedResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lName, out lNext, lName.Next as LambdaExpression, aScope);
						if (lUsedResult == ResolveResult.Error)
							return false;
						if (lUsedResult == ResolveResult.Found) {
							aNode = lNext as TypedExpression;
							return true;
						}
					}
				}

				// lUpperName is the lookup key and lDisplayName the spelling for messages; both
				// are qualified with the file's own label and title when that forms a known
				// namespace.
				String lDisplayName = lName.Text;
				String lUpperName = lName.Format;
				if (aProject.IsKnownNamespace(((Session)aScope.aFile).label + "." + lUpperName)) {
					lUpperName = ((Session)aScope.aFile).label + "." + lUpperName;
					lDisplayName = ((Session)aScope.aFile).title + "." + lDisplayName;
				}
				// A generic parameter of the current type becomes a type-reference node for that
				// parameter.
				if (aScope.CurrentType != null) {
					for (Int32 i = 0; i < aScope.CurrentType.GenericParameterCount; i++) {
						GenericParameterSymbol lGenericParameter = aScope.CurrentType.GetGenericParameter(i);
						if (lGenericParameter.UpperName == lName.Format) {
							if (aProject.ShowWarnings)
								aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, (ISymbolRef)lGenericParameter);
							aTarget = new LocalVariableExpression(lName.Position, (TypeReference)lGenericParameter);
							aNode = aNode.Next as TypedExpression;
							return true;
						}
					}
				}

				// Each pass tries the dotted name built so far as a type; if it is only a
				// namespace, the next part is appended and the loop repeats, e.g. A, then A.B,
				// then A.B.C. When a generic list follows, the name is first looked up with an
				// arity suffix.
				lType = null;
				while (true) {
					if (aNode.Next is ArrayExpression2) {
						ArrayExpression2 lGenerics = (ArrayExpression2)aNode.Next;
						// A single integral constant in the list is an arity: Name<2> looks up
						// "Name`2" and yields an open generic type reference, consuming both the
						// name and the list. Otherwise the element count gives the arity, and the
						// elements are bound and used to instantiate the type.
						if (lGenerics.Elements.Count == 1 && lGenerics.Elements[0] is ConstantExpression && ((ConstantExpression)lGenerics.Elements[0]).Value.IsIntegral) {
							lType = TypeResolver.LookupTypeInContext(aScope, lDisplayName + "`" + ((ConstantExpression)lGenerics.Elements[0]).Value.IntValue, lUpperName + "`" + ((ConstantExpression)lGenerics.Elements[0]).Value.IntValue, lName.Position);
							if (lType != null) {
								if (aProject.ShowWarnings)
									aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, (ISymbolRef)lType);
								GenericTypeReference lArityRef = new GenericTypeReference();
								lArityRef.Type = lType;
								lArityRef.Position.Assign(aNode.Position);
								aTarget = lArityRef;
								aNode = aNode.Next as TypedExpression;
								aNode = aNode.Next as TypedExpression;
								return true;
							}
						}
						else {
							lType = TypeResolver.LookupTypeInContext(aScope, lDisplayName + "`" + lGenerics.Elements.Count, lUpperName + "`" + lGenerics.Elements.Count, lName.Position);
							if (lType != null) {
								if (aProject.ShowWarnings)
									aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, (ISymbolRef)lType);
								if (!CallBinder.BindGenericArguments(aProject, aScope, lGenerics))
									return false;
								lType = GenericBinder.Instantiate(aScope.aFile as Session, aNode.Position, lType, (TypeReference[])lGenerics.Elements.ToArray(typeof(TypeReference)));
								if (lType == null)
									return false;
								if (lType is GenericInstance && !GenericBinder.CheckConstraints(aScope.aFile as Session, aNode.Position, null, aScope.CurrentType, (GenericInstance)lType, ((GenericInstance)lType).GenericType, ((GenericInstance)lType).TypeArguments))
									return false;
								aNode = aNode.Next as TypedExpression;
							}
						}
					}
					// Without a generic list, or when the arity form found nothing, the plain name
					// is looked up; a match is unwrapped by UnwrapLink and becomes a type
					// reference.
					if (lType == null)
						lType = TypeResolver.LookupTypeInContext(aScope, lDisplayName, lUpperName, lName.Position);
					if (lType != null) {
						if (aProject.ShowWarnings)
							aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, (ISymbolRef)lType);
						lType = OverloadResolver.UnwrapLink(lType);
						aTarget = new LocalVariableExpression(aNode.Position, lType);
						aNode = aNode.Next as TypedExpression;
						return true;
					}
					// A name that is neither a type nor a known namespace leaves the loop for the
					// intrinsic check below; a namespace must be followed by another name part.
					if (!aProject.IsKnownNamespace(lUpperName))
						break;
					if (!(aNode.Next is StringExpression)) {
						aProject.ReportError(aNode, OpCode.UnknownIdentifier, lDisplayName);
						return false;
					}
					aNode = aNode.Next as TypedExpression;
					Boolean lIsSystemNamespace = false;
					// Either system namespace held by SymbolUtil holds only intrinsic calls: the
					// next name must have an argument list, optionally after a generic list, and
					// is resolved through IntrinsicResolver.
					if (lUpperName == SymbolUtil.PriraraSystemUpper) {
						lIsSystemNamespace = true;
						if (aProject.ShowWarnings)
							aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, SymbolUtil.PriraraSystemNamespace);
					}
					else if (lUpperName == SymbolUtil.ChromeSystemUpper) {
						lIsSystemNamespace = true;
						if (aProject.ShowWarnings)
							aProject.CheckFileNameCase((SourceLocation)aNode, lDisplayName, SymbolUtil.ChromeSystemNamespace);
					}
					if (lIsSystemNamespace) {
						StringExpression lIntrinsic = (StringExpression)aNode;
						if (!((lIntrinsic.Next is ArrayExpression2 ? ((ArrayExpression2)lIntrinsic.Next).Next : lIntrinsic.Next) is LambdaExpression)) {
							aProject.ReportError(aNode, OpCode.ExpectedArguments, "");
							return false;
						}
						ArrayExpression2 lIntrinsicGenerics = lIntrinsic.Next as ArrayExpression2;
						ResolveResult lIntrinsicResult = IntrinsicResolver.ResolveIntrinsicCall(aProject, aScope, ref aTarget, lIntrinsic.Format, lIntrinsicGenerics, lIntrinsicGenerics == null ? lIntrinsic.Next as LambdaExpression : lIntrinsicGenerics.Next as LambdaExpression);
						if (lIntrinsicResult == ResolveResult.Found) {
							// On success aNode moves past the intrinsic name, its generic list if
							// any, and its argument list.
							aNode = (lIntrinsicGenerics != null ? lIntrinsicGenerics.Next : aNode.Next) as TypedExpression;
							if (aNode != null)
								aNode = aNode.Next as TypedExpression;
							return true;
						}
						if (lIntrinsicResult == ResolveResult.Error)
							return false;
						aProject.ReportError(aNode.Position, OpCode.UnknownIdentifier, lDisplayName + "." + lIntrinsic.Text);
						return false;
					}
					// In other namespaces, the next name is first tried as a member of the
					// namespace's __GLOBAL class before being appended to the dotted name.
					lType = aProject.FindTypeByName(lUpperName + ".__GLOBAL");
					if (lType == null)
						lType = aProject.Resolver.FindType(lUpperName + ".__GLOBAL");
					if (lType != null) {
						ResolveResult lNamespaceResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, aNode as StringExpression, out lNext, aNode.Next as LambdaExpression, aScope);
						if (lNamespaceResult == ResolveResult.Error)
							return false;
						if (lNamespaceResult == ResolveResult.Found) {
							aNode = lNext as TypedExpression;
							return true;
						}
					}
					lUpperName = lUpperName + "." + ((StringExpression)aNode).Format;
					lDisplayName = lDisplayName + "." + ((StringExpression)aNode).Text;
				}
				// An unknown name without a dot is tried as an intrinsic call before being
				// reported; a dotted one is reported at once with its full spelling.
				if (lDisplayName.IndexOf('.') == -1) {
					StringExpression lIntrinsic = (StringExpression)aNode;
					ArrayExpression2 lIntrinsicGenerics = lIntrinsic.Next as ArrayExpression2;
					ResolveResult lIntrinsicResult = IntrinsicResolver.ResolveIntrinsicCall(aProject, aScope, ref aTarget, lIntrinsic.Format, lIntrinsicGenerics, lIntrinsicGenerics == null ? lIntrinsic.Next as LambdaExpression : lIntrinsicGenerics.Next as LambdaExpression);
					if (lIntrinsicResult == ResolveResult.Found) {
						aNode = (lIntrinsicGenerics != null ? lIntrinsicGenerics.Next : aNode.Next) as TypedExpression;
						if (aNode != null)
							aNode = aNode.Next as TypedExpression;
						return true;
					}
					if (lIntrinsicResult == ResolveResult.Error)
						return false;
					aProject.ReportError(aNode.Position, OpCode.UnknownIdentifier, lDisplayName);
					return false;
				}
				aProject.ReportError(aNode.Position, OpCode.UnknownIdentifier, lDisplayName);
				return false;
			}
			// Any other node kind without a target is an internal error.
			aProject.AddDiagnostic(aNode, ErrorCode.InternalError, "");
			return false;
		}

		// Qualified part: a type-reference target allows only static members and its Type is
		// searched; any other target has its value type searched.
		lStaticOnly = aTarget.ValueKind == ValueKind.TypeReference;
		if (lStaticOnly)
			lType = ((LocalVariableExpression)aTarget).Type;
		else
			lType = aProject.GetArgumentType(aScope.CurrentMember, aTarget);
		// A nullable target is unwrapped through an implicit call of the method from
		// GetValueMethod, and the underlying type is used for the member lookup.
		if (lType != null && lType.IsNullable) {
			CallNode lValueCall = new CallNode();
			lValueCall.Kind = CallKind.Property;
			lValueCall.DeclaringType = lType;
			lValueCall.Method = ((NullableType)lType).GetValueMethod();
			lValueCall.Target = aTarget;
			lValueCall.Position.Assign(aTarget.Position);
			lValueCall.ResultType = ((NullableType)lType).UnderlyingType;
			lType = lValueCall.ResultType;
			aTarget = lValueCall;
		}

		switch (aNode.ValueKind) {
			case ValueKind.Name: {
				// A member after an assignment target first prepares, resolves and binds the
				// assigned value, and switches the shared scope's kind from a reference context to
				// the matching body context; the switch is not undone.
				if (aTarget.ValueKind == ValueKind.AssignmentTarget) {
					if (aScope.Kind == ContextKind.StaticMethodReference)
						aScope.Kind = ContextKind.StaticBody;
					if (aScope.Kind == ContextKind.MethodReference)
						aScope.Kind = ContextKind.InstanceBody;
					AssignmentTarget lAssignment = (AssignmentTarget)aTarget;
					ExpressionNode lAssignedValue = lAssignment.Value;
					ValueResolver.PrepareAssignment(aProject, aScope, ref lAssignedValue);
					if (!ValueResolver.ResolveValueRef(aProject, aScope, ref lAssignedValue))
						return false;
					if (!CallBinder.Bind(aProject, aScope, lAssignedValue))
						return false;
					lAssignment.Value = lAssignedValue;
					lType = aProject.GetArgumentType(aScope.CurrentMember, lAssignedValue);
					// A nullable value sets the result type to its underlying type; a plain value
					// type drops the assignment node and keeps only its value as the target; a
					// reference type sets the result type to the value's type.
					if (lType != null) {
						if (lType.IsNullable) {
							lType = ((NullableType)lType).UnderlyingType;
							lAssignment.ResultType = lType;
						}
						else if (lType.IsValueType) {
							aTarget = lAssignment.Value;
						}
						else {
							lAssignment.ResultType = lType;
						}
					}
				}
				else if (lType != null && lType.IsFuture) {
					aTarget = aProject.BindDelegateInvoke(aScope.Method, aTarget, lType);
					lType = aProject.GetArgumentType(aScope.CurrentMember, aTarget);
				}

				Boolean lFound = false;
				// Interfaces and generic parameters use ResolveInheritedMember, which also checks
				// direct interfaces; other types walk the parent chain until the first Found.
				if (lType != null && (lType.IsInterface || lType is GenericParameterSymbol)) {
					switch (ResolveInheritedMember(aProject, lStaticOnly, lType, ref aTarget, aNode as StringExpression, out lNext, aNode.Next as LambdaExpression, aScope)) {
						case ResolveResult.Error:
							return false;
						case ResolveResult.Found:
							aNode = lNext as TypedExpression;
							lFound = true;
							break;
					}
				}
				else {
					while (lType != null && !lFound) {
						ResolveResult lMemberResult = ResolveMember(aProject, lStaticOnly, lType, ref aTarget, aNode as StringExpression, out lNext, aNode.Next as LambdaExpression, aScope);
						if (lMemberResult == ResolveResult.Error)
							return false;
						if (lMemberResult == ResolveResult.Found) {
							aNode = lNext as TypedExpression;
							lFound = true;
						}
						lType = lType.ParentType;
					}
				}

				// Extension methods are tried only for a value target that no member matched, when
				// TraceEnabled is set and a file exists; the file's candidate sink is built on
				// first use.
				if (!lFound && aTarget != null && !lStaticOnly && aProject.TraceEnabled && aScope.aFile != null) {
					if (((Session)aScope.aFile).sink == null)
						ParseHelpers.BuildPendingTypeList(aScope);
					StringExpression lNamePart = aNode as StringExpression;
					MethodList lExtensions = new MethodList();
					((Session)aScope.aFile).sink.CollectByName(lNamePart.Format, lExtensions);
					if (lExtensions.Count > 0) {
						Boolean lHasGenerics = false;
						// Explicit generic arguments after the name are taken only when some
						// candidate is generic; they are then unlinked from the chain by rewriting
						// aNode.Next, which changes the parsed tree.
						for (Int32 i = lExtensions.Count - 1; i >= 0; i--) {
							if (lExtensions.GetItem(i).GenericParameterCount > 0)
								lHasGenerics = true;
						}
						CallNode lExtensionCall = new CallNode();
						if (aNode.Next != null && aNode.Next.ValueKind == ValueKind.Array) {
							if (lHasGenerics) {
								ArrayExpression2 lExtensionGenerics = (ArrayExpression2)aNode.Next;
								if (!CallBinder.BindGenericArguments(aProject, aScope, lExtensionGenerics))
									return false;
								lExtensionCall.Arguments.GenericArguments = new List<TypeReference>();
								for (Int32 i = 0; i < lExtensionGenerics.Elements.Count; i++)
									lExtensionCall.Arguments.GenericArguments.Add(lExtensionGenerics.Elements[i] as TypeReference);
								aNode.Next = ((TypedExpression)aNode.Next).Next;
							}
						}
						// The receiver becomes the first argument, followed by the bound arguments
						// of a parenthesized list; a bracketed list is not an argument list and
						// stays in the chain.
						LambdaExpression lExtensionArguments = aNode.Next as LambdaExpression;
						if (lExtensionArguments != null && lExtensionArguments.IsAsync)
							lExtensionArguments = null;
						lExtensionCall.Arguments.Add().Expression = aTarget;
						if (lExtensionArguments != null) {
							if (!CallBinder.BindArguments(aProject, aScope, lExtensionArguments, false))
								aProject.HasFatalError = true;
							lExtensionCall.TypeParameters = lExtensionArguments.Body;
							if (lExtensionCall.Arguments.GenericArguments == null)
								lExtensionCall.Arguments.GenericArguments = lExtensionArguments.Parameters.GenericArguments;
							for (Int32 i = 0; i < lExtensionArguments.Parameters.Count; i++)
								lExtensionCall.Arguments.Add().Expression = lExtensionArguments.Parameters[i].Expression;
							// The consumed argument list is unlinked the same way, so aNode.Next
							// below lands on the part after the call.
							aNode.Next = lExtensionArguments.Next;
						}
						lExtensionCall.Position.Assign(lNamePart.Position);
						lExtensionCall.Kind = CallKind.Method;
						lExtensionCall.SetName(lNamePart.Text, lNamePart.Format);
						// Overload resolution runs with the scope kind set to ExtensionLookup and
						// restored afterwards; an empty candidate list after it ends the lookup
						// with false, and otherwise the first candidate is used.
						ContextKind lSavedKind = aScope.Kind;
						aScope.Kind = ContextKind.ExtensionLookup;
						aProject.ResolveOverloads(lNamePart.Position, lExtensionCall.Name, aScope, lExtensions, lExtensionCall.Arguments);
						aScope.Kind = lSavedKind;
						if (lExtensions.Count == 0)
							return false;
						lExtensionCall.Method = lExtensions.GetItem(0);
						if (aProject.ShowWarnings)
							aProject.CheckFileNameCase((SourceLocation)aNode, lExtensionCall.Name, (ISymbolRef)lExtensions.GetItem(0));
						ObsoleteAttribute lExtensionObsolete = lExtensionCall.Method.Obsolete;
						if (lExtensionObsolete != null) {
							if (lExtensionObsolete.IsError) {
								aProject.ReportError(aNode.Position, OpCode.ObsoleteMethod, SymbolUtil.FormatMethod(lExtensionCall.Method) + " " + lExtensionObsolete.Message);
								aProject.HasFatalError = true;
							}
							else {
								aProject.ReportIssue(aNode.Position, ElementType.ObsoleteMethod, SymbolUtil.FormatMethod(lExtensionCall.Method) + " " + lExtensionObsolete.Message);
							}
						}
						// After argument conversions the call is marked as an extension call; its
						// result type is the method's result type, substituted against the
						// receiver type when generic arguments are present, and DeclaringType
						// becomes the receiver type.
						ValidatorBase.ApplyArgumentConversions(aProject, aScope, lExtensionCall.DeclaringType, lExtensionCall.Arguments.GenericArguments, lExtensionCall);
						lExtensionCall.Kind = CallKind.Extension;
						lExtensionCall.ResultType = lExtensionCall.Method.Result.Type;
						if (lExtensionCall.Arguments.GenericArguments != null)
							lExtensionCall.ResultType = aProject.SubstituteGenericArguments(lType, (IList<TypeReference>)lExtensionCall.Arguments.GenericArguments, lExtensionCall.ResultType);
						lExtensionCall.DeclaringType = lType;
						aTarget = lExtensionCall;
						aNode = aNode.Next as TypedExpression;
						lFound = true;
					}
				}

				// Last resort: a field of an anonymous type with fields, looked up on the target's
				// current type.
				if (!lFound) {
					if (lStaticOnly)
						lType = ((LocalVariableExpression)aTarget).Type;
					else
						lType = aProject.GetArgumentType(aScope.CurrentMember, aTarget);
					if (lType is AnonymousType && ((AnonymousType)lType).Fields != null) {
						ExpressionNode lAnonymousMember = ValueResolver.ResolveAnonymousMember(aTarget, lType, lType as AnonymousType, ((StringExpression)aNode).Format);
						if (lAnonymousMember != null) {
							aTarget = lAnonymousMember;
							aNode = aNode.Next as TypedExpression;
							lFound = true;
						}
					}
				}

				if (lFound) {
					// A found ExpressionRef is bound. When it wraps an assignment target and
					// yields a value type, IsParallelSupported is required; then an unconstrained
					// generic parameter is an error, one constrained to reference types is left as
					// is, and any other value type wraps the assignment target's type in a
					// NullableType.
					if (aTarget is ExpressionRef) {
						if (!CallBinder.Bind(aProject, aScope, aTarget))
							return false;
						lType = aProject.GetArgumentType(aScope.CurrentMember, aTarget);
						ExpressionRef lReference = (ExpressionRef)aTarget;
						if (lType != null && lType.IsValueType && lReference.Expression != null && lReference.Expression.ValueKind == ValueKind.AssignmentTarget) {
							if (!aProject.IsParallelSupported) {
								aProject.ReportError(aTarget, OpCode.NullableNotSupported, "");
								return false;
							}
							if (lType is GenericParameterSymbol && !lType.HasIsValueTypeConstraint) {
								if (!lType.HasIsReferenceConstraint) {
									aProject.ReportError(aTarget, OpCode.ConstraintRequired, "");
									return false;
								}
							}
							else {
								((AssignmentTarget)lReference.Expression).Type = new NullableType(aProject, aProject.NullableTypeMarker, lType);
							}
						}
					}
					return true;
				}

				// Without a target or type the name is reported as unknown; otherwise the message
				// joins the type name, the member and the printed expression with "|" separators.
				if (aTarget == null || lType == null) {
					aProject.ReportError(aNode.Position, OpCode.UnknownIdentifier, ((StringExpression)aNode).Text);
				}
				else {
					aProject.ReportError(aNode.Position, OpCode.EcUnknownMemberInType, SymbolUtil.GetDisplayTypeName(lType) + "|" + ((StringExpression)aNode).Text + "|" + global::Compiler.Printing.Printer.Format(aScope, aTarget) + "." + ((StringExpression)aNode).Text);
				}
				return false;
			}

			// An argument list applied to a target, after its arguments are bound: a bracketed
			// list indexes through the type's default property or an array, while a parenthesized
			// list after a type is a cast and after a delegate value an Invoke call.
			case ValueKind.Lambda: {
				LambdaExpression lArguments = (LambdaExpression)aNode;
				if (!CallBinder.BindArguments(aProject, aScope, lArguments, false))
					return false;
				if (lArguments.IsAsync) {
					// Default property indexing is rewritten as access of that property by name,
					// e.g. x[i] with default property Items becomes x.Items[i], resolved by
					// ResolveMember with the list as its arguments.
					if (lType != null && lType.GetDefaultPropertyName() != null) {
						StringExpression lDefaultProperty = new StringExpression();
						lDefaultProperty.Position.Assign(aNode.Position);
						lDefaultProperty.Text = lType.GetDefaultPropertyName();
						lDefaultProperty.Format = SymbolUtil.ToUpperFast(lDefaultProperty.Text);
						lDefaultProperty.Next = lArguments;
						switch (ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lDefaultProperty, out lNext, lArguments, aScope)) {
							case ResolveResult.Found:
								aNode = lNext as TypedExpression;
								return true;
							case ResolveResult.NotFound:
								aProject.ReportError(aNode.Position, OpCode.NotIndexable, "");
								return false;
							default:
								return false;
						}
					}
					// Arrays: a bracketed list with no Body becomes an ArgumentsNode indexing the
					// target by each parameter; with a Body it is reported as not indexable.
					if (lType != null && lType.IsArray) {
						if (lType != null && lType.IsArray && lArguments.Body == null) {
							ArgumentsNode lIndexer = new ArgumentsNode();
							lIndexer.Target = aTarget;
							lIndexer.Position.Assign(aNode.Position);
							for (Int32 i = 0; i < lArguments.Parameters.Count; i++)
								lIndexer.Add(lArguments.Parameters[i].Expression);
							if (!CallBinder.Bind(aProject, aScope, lIndexer))
								return false;
							aTarget = lIndexer;
							aNode = aNode.Next as TypedExpression;
							return true;
						}
						aProject.ReportError(aNode.Position, OpCode.NotIndexable, "");
						aProject.HasFatalError = true;
						return false;
					}
				}
				else {
					// Type(x) is a cast needing exactly one parameter and no Body; zero
					// parameters, a second parameter or a Body are each reported at their own
					// position.
					if (aTarget != null && aTarget.ValueKind == ValueKind.TypeReference) {
						if (lArguments.Body != null || lArguments.Parameters.Count != 1) {
							if (lArguments.Parameters.Count == 0)
								aProject.ReportError(lArguments.Position, OpCode.ExpectedIdentifier, "");
							else if (lArguments.Parameters.Count > 1)
								aProject.ReportError(lArguments.Parameters[1].Expression.Position, OpCode.InvalidCastArguments, "");
							else
								aProject.ReportError(lArguments.Body[0].Position, OpCode.InvalidCastArguments, "");
							return false;
						}
						UnaryNode lTypeCast = new UnaryNode();
						lTypeCast.Position.Assign(aTarget.Position);
						lTypeCast.Type = ((LocalVariableExpression)aTarget).Type;
						lTypeCast.Operator = OperatorKind.Cast;
						lTypeCast.Operand = lArguments.Parameters[0].Expression;
						aTarget = lTypeCast;
						aNode = lArguments.Next as TypedExpression;
						ValueResolver.ResolveConversion(aProject, aScope, ref aTarget);
						return true;
					}
					// A delegate value called with arguments becomes a call of its Invoke method
					// through ResolveMember.
					if (!lStaticOnly && lType != null && lType.IsDelegate) {
						StringExpression lInvoke = new StringExpression();
						lInvoke.Position.Assign(aNode.Position);
						lInvoke.Format = "INVOKE";
						lInvoke.Text = "Invoke";
						lInvoke.Next = lArguments;
						switch (ResolveMember(aProject, lStaticOnly, lType, ref aTarget, lInvoke, out lNext, lArguments, aScope)) {
							case ResolveResult.Found:
								aNode = lNext as TypedExpression;
								return true;
							case ResolveResult.NotFound:
								aProject.ReportError(aNode, OpCode.SyntaxError, "");
								return false;
							default:
								return false;
						}
					}
					aProject.ReportError(aNode, OpCode.SyntaxError, "");
					return false;
				}
				// A bracketed list on a type with neither a default property nor an array type
				// ends here as a syntax error.
				aProject.ReportError(aNode.Position, OpCode.SyntaxError, "");
				return false;
			}

			default:
				aProject.ReportError(aNode.Position, OpCode.SyntaxError, "");
				return false;
		}
	}

	/// <summary>
	/// Tries aType, then each of its direct interfaces in order, then its parent, returning the
	/// first Found or any Error. It does not recurse: interfaces of those interfaces and further
	/// ancestors are not searched here.
	/// </summary>
	internal static ResolveResult ResolveInheritedMember(CompilerProject aProject, Boolean aStaticOnly, TypeReference aType, ref ExpressionNode aTarget, StringExpression aPart, out ExpressionNode aNext, LambdaExpression aArguments, ScopeContext aScope)
	{
		ResolveResult lResult = ResolveMember(aProject, aStaticOnly, aType, ref aTarget, aPart, out aNext, aArguments, aScope);
		if (lResult == ResolveResult.Found || lResult == ResolveResult.Error)
			return lResult;
		TypeReference[] lInterfaces = aType.Interfaces;
		if (lInterfaces == null)
			return ResolveResult.NotFound;
		for (Int32 i = 0; i < lInterfaces.Length; i++) {
			lResult = ResolveMember(aProject, aStaticOnly, lInterfaces[i], ref aTarget, aPart, out aNext, aArguments, aScope);
			if (lResult == ResolveResult.Found || lResult == ResolveResult.Error)
				return lResult;
		}
		if (aType.ParentType != null) {
			lResult = ResolveMember(aProject, aStaticOnly, aType.ParentType, ref aTarget, aPart, out aNext, aArguments, aScope);
			if (lResult == ResolveResult.Found || lResult == ResolveResult.Error)
				return lResult;
		}
		return ResolveResult.NotFound;
	}
}
