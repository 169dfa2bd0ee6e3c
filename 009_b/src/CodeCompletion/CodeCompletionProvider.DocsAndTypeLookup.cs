/*
 * Answers editor questions for the completion provider. It finds where an event handler's body
 * sits, looks up XML documentation summaries and remarks in a static cache keyed by documentation
 * IDs, and walks chain links to find the root of an expression. It also overrides
 * overload-resolution hooks so that selector, method-group, conversion and future values match
 * parameters, and it resolves short type names through a fixed search order. The public instance
 * methods run under EnterLock/ExitLock. GetEventDelegateType takes the lock again while
 * FindEventHandler already holds it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ParseTree;
using CompilerCore;
using XmlDocumentation;
using LiteralNode = CoreModel.LiteralNode;

namespace CodeCompletion
{
	public partial class CodeCompletionProvider : OverloadResolver
	{
		/// <summary>
		/// Resolves the event's delegate type, then tries to bind a method of the named class to
		/// that delegate through FindValidDelegateMethod. On success it reports a source position
		/// inside the matched method. It returns false when the event is unknown or no method fits.
		/// In those cases position stays at (0, 0).
		/// </summary>
		public bool FindEventHandler(String className, String typeName, String eventName, String methodName, out SourcePosition position)
		{
			EnterLock();
			try
			{
				Boolean found = false;

				// Assigned before any lookup so the out parameter is set on every return path,
				// including failures.
				position = new SourcePosition(0, 0);

				TypeReference delegateType = this.GetEventDelegateType(typeName, eventName);

				if (delegateType != null)
				{
					AnonymousMethodValue anonymousMethod = new AnonymousMethodValue();

					TypeReference classType = this.FindType(CoreModel.StringHelper.Clean(className));
					ResolutionContext context = new ResolutionContext(MatchContext, this, classType, null);

					// The anonymous value stands for a method of the class, referenced by name, so
					// delegate matching can check it like a method reference argument.
					anonymousMethod.SelfValue = new ExtendedTypeValue(classType);
					anonymousMethod.MethodName = CoreModel.StringHelper.Clean(methodName);
					anonymousMethod.DisplayName = CoreModel.StringHelper.Clean(methodName);

					CallNode match = this.FindValidDelegateMethod(context, anonymousMethod, null, null, delegateType);

					// Only a match whose second argument is the anonymous value carries the
					// resolved method, so any other shape of match is treated as not found.
					if (match != null)
						if (match.Arguments.Count == 2 && match.Arguments[1].Value != null && match.Arguments[1].Value.ValueKind == CoreModel.ValueKind.Anonymous)
						{
							Member method = (match.Arguments[1].Value as AnonymousMethodValue).Method;

							if (method is CodeMethod)
							{
								DeclarationList declarations = (method as CodeMethod).Scope.Declarations;

								// Without declarations in the method scope the position stays (0,
								// 0), but the handler still counts as found.
								if (declarations?.LastMember != null)
								{
									position = declarations.LastMember.GetStartPoint();

									SourcePosition firstPosition = declarations[0].GetStartPoint();
									if (firstPosition.Line < position.Line - 1)
									{
										position = firstPosition;
										position.Line = position.Line + 1;

										// In this case the column is stored negated, or as -5000
										// when it is zero or negative, so it is never positive.
										if (position.Column > 0)
											position.Column = -position.Column;
										else
											position.Column = -5000;
									}
								}
							}

							// Set for any accepted match, even when the method is not a CodeMethod
							// and no position was computed.
							found = true;
						}
				}

				return found;
			}
			finally
			{
				ExitLock();
			}
		}

		/// <summary>
		/// Looks up event procedures of the named event on the named type and returns the type of
		/// the first procedure's first parameter. It returns null when the type or event is not
		/// found. FindEventHandler calls it while already holding the lock.
		/// </summary>
		public TypeReference GetEventDelegateType(String typeName, String eventName)
		{
			EnterLock();
			try
			{
				TypeReference result = null;

				TypeReference type = this.FindType(CoreModel.StringHelper.Clean(typeName));

				if (type != null)
				{
					MethodList eventProcs = new MethodList();
					// Event procedures of every kind are looked up by name (EventProcKind.None),
					// and only the first match is used.
					type.GetEventProcs(TypeFindMethodsMask.None, CoreModel.StringHelper.Clean(eventName), EventProcKind.None, eventProcs);

					if (eventProcs.Count > 0)
					{
						Member eventProc = eventProcs.GetItem(0);

						// The cast assumes the event procedure is a MethodMember with at least one
						// parameter.
						IParameter parameter = ((MethodMember)eventProc).GetParameter(0);
						result = parameter.Type;
					}
				}

				return result;
			}
			finally
			{
				ExitLock();
			}
		}

		/// <summary>
		/// Source-defined events return their own DocText. Other events are looked up in docCache
		/// under an "E:" ID. When the cache yields no entry, the result is the empty string.
		/// </summary>
		public static String GetDocSummary(CoreModel.IEventSymbol member)
		{
			String result = "";

			if (member is SourceMember)
				return (member as SourceMember).DocText;

			// The second part of the ID comes from GetTypeId of the member's MemberType, appended
			// after the declaring type's full name.
			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "E:{0}.{1}", member.DeclaringType.FullName, XmlDocIds.GetTypeId(member.MemberType, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.GetSummary(false);

			return result;
		}

		/// <summary>
		/// General members get their ID from XmlDocIds.GetMemberId. This needs the declaring type's
		/// Provider to be a CodeCompletionProvider, or the cast throws.
		/// </summary>
		public static String GetDocSummary(Member member)
		{
			String result = "";

			if (member is SourceMember)
				return (member as SourceMember).DocText;

			var id = XmlDocIds.GetMemberId(member.DeclaringType, member, (CodeCompletionProvider)member.DeclaringType.Provider);

			var entry = docCache[id];
			if (entry != null)
				result = entry.GetSummary(false);

			return result;
		}

		public static String GetDocSummary(CoreModel.IPropertyElement member)
		{
			String result = "";

			if (member is SourceMember)
				return (member as SourceMember).DocText;

			var id = XmlDocIds.GetMemberId(member.DeclaringType, member, (CodeCompletionProvider)member.DeclaringType.Provider);

			var entry = docCache[id];
			if (entry != null)
				result = entry.GetSummary(false);

			return result;
		}

		/// <summary>
		/// Before building the "F:" ID, the field's type is expanded against its declaring type
		/// through the owning provider. Fields in the same type therefore share an ID only if their
		/// expanded types match.
		/// </summary>
		public static String GetDocSummary(FieldMember member)
		{
			String result = "";

			if (member is SourceMember)
				return (member as SourceMember).DocText;

			var memberType = ((CodeCompletionProvider)member.DeclaringType.Provider).ExpandMemberType(member.DeclaringType, member.MemberType);

			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "F:{0}.{1}", member.DeclaringType.FullName, XmlDocIds.GetTypeId(memberType, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.GetSummary(false);

			return result;
		}

		/// <summary>
		/// Types defined in source return their DocText. Others use a "T:" ID built from GetTypeId.
		/// </summary>
		public static String GetDocSummary(TypeReference type)
		{
			String result = "";

			if (type is SourceTypeBase)
				return (type as SourceTypeBase).DocText;

			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "T:{0}", XmlDocIds.GetTypeId(type, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.GetSummary(false);

			return result;
		}

		/// <summary>
		/// The remarks lookups build the same IDs as the matching GetDocSummary overloads, but read
		/// Remarks instead of the summary.
		/// </summary>
		public static String GetDocRemarks(CoreModel.IEventSymbol member)
		{
			String result = "";

			// Source-defined members return the empty string, not DocText, so remarks only ever
			// come from the XML cache.
			if (member is SourceMember)
				return result;

			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "E:{0}.{1}", member.DeclaringType.FullName, XmlDocIds.GetTypeId(member.MemberType, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.Remarks;

			return result;
		}

		public static String GetDocRemarks(Member member)
		{
			String result = "";

			if (member is SourceMember)
				return result;

			var id = XmlDocIds.GetMemberId(member.DeclaringType, member, (CodeCompletionProvider)member.DeclaringType.Provider);

			var entry = docCache[id];
			if (entry != null)
				result = entry.Remarks;

			return result;
		}

		public static String GetDocRemarks(CoreModel.IPropertyElement member)
		{
			String result = "";

			if (member is SourceMember)
				return result;

			var id = XmlDocIds.GetMemberId(member.DeclaringType, member, (CodeCompletionProvider)member.DeclaringType.Provider);

			var entry = docCache[id];
			if (entry != null)
				result = entry.Remarks;

			return result;
		}

		public static String GetDocRemarks(FieldMember member)
		{
			String result = "";

			if (member is SourceMember)
				return result;

			var memberType = ((CodeCompletionProvider)member.DeclaringType.Provider).ExpandMemberType(member.DeclaringType, member.MemberType);

			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "F:{0}.{1}", member.DeclaringType.FullName, XmlDocIds.GetTypeId(memberType, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.Remarks;

			return result;
		}

		public static String GetDocRemarks(TypeReference type)
		{
			String result = "";

			if (type is SourceTypeBase)
				return result;

			var id = String.Format(System.Globalization.CultureInfo.InvariantCulture, "T:{0}", XmlDocIds.GetTypeId(type, true));

			var entry = docCache[id];
			if (entry != null)
				result = entry.Remarks;

			return result;
		}

		/// <summary>
		/// docCache is static, so clearing it drops cached documentation for every provider
		/// instance.
		/// </summary>
		public static void ClearDocCache()
		{
			docCache.Clear();
		}

		/// <summary>
		/// Works in two passes. The first moves context.Current outward from context.Start along
		/// Outer links while the link's OuterCode is one of the listed codes or a dot, dereference,
		/// assignment or procedure link. The second climbs root from context.Start along Parent
		/// links.
		/// </summary>
		private void FindExpressionRoot(SymbolContext context, out ChainLink root)
		{
			context.Current = context.Start;

			root = context.Current;

			MessageCode code;

			while (true)
			{
				// Stops at the outermost link, or at the first code not listed below.
				if (context.Current.Outer == null)
					break;

				code = context.Current.OuterCode;
				switch (code)
				{
					case MessageCode.Value104:
					case MessageCode.Value105:
					case MessageCode.Value106:
					case MessageCode.Value108:

					case MessageCode.Value129:
					case MessageCode.Value180:

					case MessageCode.Value183:
					case MessageCode.Value184:
					case MessageCode.Value186:
					case MessageCode.Value187:
					case MessageCode.Value188:
					case MessageCode.Value189:
					case MessageCode.Value190:
					case MessageCode.Value191:
					case MessageCode.Value192:
					case MessageCode.Value193:
					case MessageCode.Value194:
					case MessageCode.Value195:
					case MessageCode.Value196:
					case MessageCode.Value197:
					case MessageCode.Value198:
					case MessageCode.Value199:
					case MessageCode.Value200:
					case MessageCode.Value201:
					case MessageCode.Value202:
					case MessageCode.Value203:
					case MessageCode.Value206:

						context.Current = context.Current.Outer;
						continue;
				}

				if (code == MessageCode.Dot || code == MessageCode.DeRef || code == MessageCode.AssignTo || code == MessageCode.AssignToCreate || code == MessageCode.Procedure)
				{
					context.Current = context.Current.Outer;
					continue;
				}

				break;
			}

			// Root keeps climbing while the parent's node is a ParseNode, or while the parent's
			// code is an if-expression, question, protected or plus-equals. No null check is made
			// on Parent, so the chain must reach another kind of parent before it ends.
			while (true)
			{
				if (!(root.Parent.Node is ParseNode))
				{
					code = root.Parent.Code;

					if (code != MessageCode.IfExpression && code != MessageCode.Question && code != MessageCode.Protected && code != MessageCode.PlusEquals)
						break;
				}

				root = root.Parent;
			}
		}

		/// <summary>
		/// Implicit selector expressions count as anonymous values during overload resolution,
		/// alongside whatever the base class accepts.
		/// </summary>
		protected override Boolean IsAnonymous(ExpressionNode value)
		{
			if (value.ValueKind == CoreModel.ValueKind.ImplicitSelectorExpression)
				return true;

			return base.IsAnonymous(value);
		}

		/// <summary>
		/// For implicit selectors the type comes from the selector's own AnonymousType, not from
		/// the base resolver.
		/// </summary>
		protected override TypeReference GetAnonymousValueType(ResolutionContext context, ExpressionNode value)
		{
			if (value.ValueKind == CoreModel.ValueKind.ImplicitSelectorExpression)
				return (value as ImplicitSelectorValue).AnonymousType;

			return base.GetAnonymousValueType(context, value);
		}

		/// <summary>
		/// Returns the type a value names or carries, or null when the value is none of the handled
		/// kinds. Checks run in order, so the first matching kind decides.
		/// </summary>
		protected override TypeReference GetExtendedTypeNo(DisplayContext typeContext, ExpressionNode value)
		{
			if (value.ValueKind == CoreModel.ValueKind.ExtendedTypeExpression)
				return (value as ExtendedTypeValue).Type;
			// The provider's own values: one known by its type, a type named as a value.
			if (value is TypedNode)
				return (value as TypedNode).Type;
			if (value is TypeValue)
				return (value as TypeValue).Type;
			// A class reference yields the type it refers to. A conversion yields its target type.
			if (value is ClassReference)
				return (value as ClassReference).ReferencedType;
			if (value.ValueKind == CoreModel.ValueKind.ConversionExpression)
				return (value as ConversionValue).TargetType;

			return null;
		}

		/// <summary>
		/// Decides whether an argument can bind to a parameter. Kind-specific checks may return
		/// early. Any argument not settled by them falls through to the conversion or assignability
		/// checks at the end, which default to true.
		/// </summary>
		protected override Boolean IsCompatibleParameter(ResolutionContext context, TypeReference ownerType, IList<TypeReference> genericArgs, ArgumentSlot argument, ParameterSymbol parameter, TypeReference paramType)
		{
			// For parameters with a mode set, an unspecified type owned by the current context
			// owner matches anything. Otherwise only arguments whose type is definitely different
			// are rejected.
			if (parameter.Mode != ParamMode.None)
			{
				if (paramType is UnspecifiedType && (paramType as UnspecifiedType).Owner == this.ContextOwner)
					return true;

				if (OverloadResolver.AreDefinitelyDifferent(base.GetArgumentType((DisplayContext)null, argument.Value), paramType, genericArgs))
					return false;
			}
			else
			{
				// A missing parameter type or argument value never matches in the plain-mode
				// branch.
				if (paramType == null || argument.Value == null)
					return false;

				// Anonymous methods match Delegate and MulticastDelegate themselves. A specific
				// delegate type matches only when a method fitting it can be found.
				if (argument.Value.ValueKind == CoreModel.ValueKind.Anonymous)
				{
					if (OverloadResolver.Compare(paramType, base.DelegateType, false))
						return true;

					if (OverloadResolver.Compare(paramType, base.MulticastDelegateType, false))
						return true;

					if (paramType != null && paramType.IsDelegate && this.FindValidDelegateMethod(MatchContext, argument.Value as AnonymousMethodValue, ownerType, genericArgs, paramType) != null)
						return true;

					return false;
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.AttributeValue)
				{
					// An attribute value matches a metaclass parameter when the referenced type's
					// metaclass is compatible with the parameter type.
					if (paramType.IsMetaClassFor != null)
					{
						var referencedType = (argument.Value as TypeReferenceValue).Type;

						if (referencedType != null && referencedType.MetaClass != null && paramType.IsCompatibleWith(referencedType.MetaClass, null))
							return true;
					}
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.MethodGroup && paramType.IsDelegate)
				{
					// A method group matches a delegate by parameter count alone: a delegate of
					// arity 2 accepts a group whose invocation takes 2 parameters.
					if (OverloadResolver.GetDelegateArity(paramType) == (argument.Value as MethodGroupValue).Invocation.ParameterCount)
						return true;
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.ImplicitSelectorExpression && ExpressionType != null && ExpressionType.IsCompatibleWith(paramType, null) && paramType is GenericInstance && (paramType as GenericInstance).GenericArguments.Count == 1)
				{
					// When the expression type fits a single-argument generic parameter, the arity
					// is read from that generic argument and then checked through
					// CheckSelectorCompatibility.
					if (OverloadResolver.GetDelegateArity((paramType as GenericInstance).GenericArguments[0]) == (argument.Value as ImplicitSelectorValue).Signature.Parameters.Count)
						return CheckSelectorCompatibility(context.aFile as SymbolContext, paramType, ownerType, argument.Value as ImplicitSelectorValue, genericArgs);
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.ImplicitSelectorExpression && paramType.IsDelegate)
				{
					var paramCount = OverloadResolver.GetDelegateArity(paramType);

					if (paramCount == (argument.Value as ImplicitSelectorValue).Signature.Parameters.Count)
					{
						// For a params array parameter whose resolved type is not an array, the
						// selector is checked against the array's element type.
						if (parameter.Type.IsArray && !paramType.IsArray && parameter.IsParams)
							return CheckSelectorCompatibility(context.aFile as SymbolContext, parameter.Type.SubType, ownerType, argument.Value as ImplicitSelectorValue, genericArgs);

						return CheckSelectorCompatibility(context.aFile as SymbolContext, parameter.Type, ownerType, argument.Value as ImplicitSelectorValue, genericArgs);
					}
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.CallableSelectorExpression && ExpressionType != null && ExpressionType.IsCompatibleWith(paramType, null) && paramType is GenericInstance && (paramType as GenericInstance).GenericArguments.Count == 1)
				{
					if (OverloadResolver.GetDelegateArity((paramType as GenericInstance).GenericArguments[0]) == 1)
						return CheckSelectorCompatibility(context.aFile as SymbolContext, paramType, ownerType, argument.Value as CallableSelectorValue, genericArgs);
				}
				else if (argument.Value.ValueKind == CoreModel.ValueKind.CallableSelectorExpression && paramType.IsDelegate)
				{
					var paramCount = OverloadResolver.GetDelegateArity(paramType);

					// Selectors of kind CallablePropertyOrFieldOrDelegate accept delegates of
					// arity 2 or 1. Every other callable selector kind accepts arity 1 only.
					if (((argument.Value as CallableSelectorValue).Kind == SelectorKind.CallablePropertyOrFieldOrDelegate && paramCount == 2) || paramCount == 1)
						return CheckSelectorCompatibility(context.aFile as SymbolContext, paramType, ownerType, argument.Value as CallableSelectorValue, genericArgs);
				}

				// Conversions are decided by CheckConversion. They never reach the assignability
				// test below.
				if (argument.Value.ValueKind == CoreModel.ValueKind.ConversionExpression)
				{
					if (!base.CheckConversion(null, argument.Value as ConversionValue, paramType, genericArgs))
						return true;
				}
				else
				{
					// A nil argument always fits a nullable parameter.
					if (paramType.IsNullable && argument.Value.ValueKind == CoreModel.ValueKind.Nil)
						return true;

					// The assignability test is skipped only for a parameter that is not a value
					// type, or is one with type code 15 or 16, when the argument is an untyped nil
					// literal or an inherited call with no arguments.
					if ((paramType.IsValueType && paramType.TypeCode != 15 && paramType.TypeCode != 16)
						|| !((argument.Value.ValueKind == CoreModel.ValueKind.Nil && (argument.Value as LiteralNode).LiteralType == null) || (argument.Value.ValueKind == CoreModel.ValueKind.InheritedExpression && (argument.Value as InheritedValue).Arguments.Count == 0)))
					{
						var argType = context.Provider.GetArgumentType(context.TypeContext, argument.Value);

						// Future types are unwrapped to their first generic argument on whichever
						// side is a future, unless the other side is a delegate. A future
						// parameter is compared by its inner type.
						if (argType != null && paramType.IsFuture && !argType.IsDelegate)
							paramType = paramType.GetGenInstParam(0);
						else if (argType != null && argType.IsFuture && !paramType.IsDelegate)
							argType = argType.GetGenInstParam(0);

						if (!base.IsAssignable(paramType, argType, genericArgs))
						{
							// A params array parameter also accepts a single argument assignable
							// to its element type.
							if (paramType.IsArray && parameter.IsParams)
							{
								if (!base.IsAssignable(paramType.SubType, argType, genericArgs))
									return false;
							}
							else
								return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Resolves a type name by a fixed order of scopes and returns the first hit, or null. Each
		/// lookup tries TypeCache before Settings.LookupType.
		/// </summary>
		internal TypeReference FindTypeByName([Optional, DefaultParameterValue(null)] Member method, [Optional, DefaultParameterValue(null)] TypeReference type, [Optional, DefaultParameterValue(null)] CodeDocument document, String name)
		{
			TypeReference result;

			// Simple names search scopes from innermost outward. Dotted names skip to the
			// namespace-qualified and bare lookups.
			if (name.IndexOf('.') == -1)
			{
				// Method generic parameters shadow everything else, including the generic
				// parameters of the enclosing type.
				if (method != null)
					for (int i = 0, last = method.GenericParamCount - 1; i <= last; i++)
					{
						if (method.GetGenericParam(i).Name == name)
							return method.GetGenericParam(i);
					}

				// For each type from the given one outward through NestedIn, its generic
				// parameters are checked before its nested classes.
				while (type != null)
				{
					for (int i = 0, last = type.GenericParamCount - 1; i <= last; i++)
					{
						if (type.GetGenericParam(i).Name == name)
							return type.GetGenericParam(i);
					}

					var nested = type.GetNestedClass(TypeFindMethodsMask.None, name);

					if (nested != null)
						return nested;

					type = type.NestedIn;
				}

				if (document?.Directives != null)
					for (int i = 0, last = (document.Directives?.Length ?? 0) - 1; i <= last; i++)
					{
						if (document.Directives[i].Name == name)
							return document.Directives[i];
					}

				// With no document namespace the bare name is tried here. Otherwise it is
				// qualified: in namespace App, name List becomes App.List.
				if ((document?.Namespace?.Length ?? 0) == 0)
				{
					if (this.TypeCache.TryGetValue(name, out result))
						return result;

					result = this.Settings.LookupType(name);
				}
				else
				{
					if (this.TypeCache.TryGetValue(document.Namespace + "." + name, out result))
						return result;

					result = this.Settings.LookupType(document.Namespace + "." + name);
				}

				if (result != null)
					return result;

				// Usings are scanned from last to first, so a later using wins. For usings System
				// and then System.Collections.Generic, System.Collections.Generic.List is tried
				// before System.List.
				if (document != null)
					for (int i = document.Usings.Count - 1, first = 0; i >= first; i--)
					{
						String fullName = document.Usings[i] + "." + name;

						if (this.TypeCache.TryGetValue(fullName, out result))
							return result;

						result = this.Settings.LookupType(fullName);

						if (result != null)
							return result;
					}

				// The language's own type names (Integer, Word, Real, ...) are aliases in its
				// system namespace, which every unit uses without naming it.
				// The alias stands for its target (Integer is Int32), so a parameter of alias type
				// matches an argument of the target type.
				String systemName = CoreModel.Helpers.PriraraSystemUpper + "." + name;
				if (this.TypeCache.TryGetValue(systemName, out result))
					return UnwrapLink(result);
				result = this.Settings.LookupType(systemName);
				if (result != null)
					return UnwrapLink(result);
			}
			else if (document != null)
			{
				// A dotted name is first tried relative to the document's namespace, then as
				// given.
				String fullName = document.Namespace + "." + name;

				if (this.TypeCache.TryGetValue(fullName, out result))
					return result;

				result = this.Settings.LookupType(fullName);

				if (result != null)
					return result;
			}

			// Reached for dotted names and for simple names that no scope resolved. Simple names
			// then repeat the bare lookup.
			if (this.TypeCache.TryGetValue(name, out result))
				return result;

			return this.Settings.LookupType(name);
		}

		/// <summary>
		/// Builds the context's local symbol list at most once. A non-null list means collection
		/// already ran, so later calls return at once.
		/// </summary>
		internal void EnsureLocalSymbols(SymbolContext context)
		{
			if (context.LocalSymbols != null)
				return;

			// The empty list is assigned before collection starts, so even a context with no
			// locals is not collected again.
			context.LocalSymbols = new List<LocalSymbol>();
			CollectLocalSymbols(context, context.Start);
		}
	}
}
