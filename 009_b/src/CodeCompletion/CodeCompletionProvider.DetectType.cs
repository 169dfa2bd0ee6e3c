/*
 * Works out what a member access on a known type resolves to, for completion, hover and parameter
 * hints. It walks the syntax siblings that follow the name node. The lookups run in a fixed order:
 * instance field, property, event and method first (skipped when `staticOnly` holds), then nested
 * type, constructor, static field, constant, static property, static event and static method. The
 * first kind that has the name decides the outcome, even if a later kind would also match. Each
 * branch advances the `ref node` past what it consumed, writes the type or an `ErrorValue` into
 * `ref result`, and records the hovered symbol in `context` when the hover node is the starting
 * name node. Overloads go through `FindBestMatch` using the shared `MatchContext`; the code treats
 * the list left in `members` afterwards as the matches and takes its first entry.
 */
namespace CodeCompletion
{
	using System;
	using System.Collections.Generic;
	using ParseTree;
	using CoreModel;

	public partial class CodeCompletionProvider : OverloadResolver
	{
		/// <summary>
		/// Returns Found with `result` holding the member's type, Failed with `result` holding an
		/// `ErrorValue`, or NotFound with `result` and `node` left as they came in. On entry `node`
		/// is the name (or `New` keyword) node. After a Found it points past the consumed nodes;
		/// after a Failed it may already have been moved.
		/// </summary>
		internal LookupOutcome DetectType(SymbolContext context, ref CoreModel.ExpressionNode result, bool staticOnly, TypeReference target, string name, ref SyntaxNode node, ParseTree.ArgumentList arguments)
		{
			// Without a type there is nothing to look into, so neither ref argument is touched.
			if (target == null) return LookupOutcome.NotFound;
			// An alias (Integer for Int32) is looked into as its target.
			target = UnwrapLink(target);
			// An unspecified type that carries a subtype is searched as that subtype.
			if (target is UnspecifiedType && target.SubType != null) target = target.SubType;
			// A nullable of T is searched as T, its first type argument.
			if (target is NullableType) target = ((GenericInstance)(target as NullableType)).TypeArguments[0];
			// The `else` pairs with the inner `if`. A future type with no instance parameters
			// becomes null and ends in NotFound just below; otherwise its first instance parameter
			// is searched.
			if (target is FutureType) if (target.GenInstParamCount == 0) target = null; else target = target.GetGenInstParam(0);
			if (target == null) return LookupOutcome.NotFound;

			// Filled by `HasProperty` or `HasStaticProperty` through `ref`, and read only in the
			// property branches to decide whether indexer arguments are consumed.
			bool hasParameters = false;
			// `node` moves as siblings are consumed, so the original name node is kept for the
			// hover checks and for the text of "no matching overload" errors.
			SyntaxNode startNode = node;
			// One visibility mask, from the caller's scope and unit against the searched type, is
			// passed to every lookup below so all member kinds are filtered alike.
			TypeFindMethodsMask access = SymbolContext.GetAccessLevel(context.Scope, context.Unit, target);
			// A `New` keyword node, or the name ".", both turn into the sentinel name that the
			// constructor branch tests for.
			if (node != null && node.NodeType == MessageCode.Keyword && node.Token.Kind == Tokens.TokenKind.New) name = ".CTOR\0"; else if (name == ".") name = ".CTOR\0";
			// With no caret in the context, instance members are searched too, whatever the caller
			// asked for.
			if (context.Caret == null) staticOnly = false;

			// Instance kinds come first. A field of a given name therefore wins over a property,
			// event or method of the same name, and any instance member wins over a nested type.
			if (!staticOnly)
			{
				if (target.HasVar(access, name))
				{
					FieldSymbol field = target.GetVar(access, name);
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = field;
						context.FoundSymbolOwner = target;
					}
					// The result is built before the missing-type check below, so on failure it is
					// replaced and `node` has already moved past the name.
					result = new TypeValue(InstantiateGenerics(target, ((TypedSymbol)field).Type));
					node = node.NextSibling(true);
					if (((TypedSymbol)field).Type == null)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.MemberHasNoType(string.Concat(OverloadResolver.GetTypeName(target), ".", field.Name)));
						return LookupOutcome.Failed;
					}
					return LookupOutcome.Found;
				}

				if (target.HasProperty(access, name, ref hasParameters))
				{
					// Unless the current node is the indexer itself (a default property's), the indexer
					// arguments are looked for one node further on, after the property's name.
					SyntaxNode nextNode = node;
					// When the current node is already the indexer arguments, they are used
					// directly; otherwise the node after the property name is taken as the
					// candidate arguments.
					if (!(nextNode is IndexerArgumentsNode)) nextNode = node.NextSibling(true);
					CoreModel.ArgumentList args = new CoreModel.ArgumentList();
					MethodList members = new MethodList();
					target.GetProperties(access, name, false, members);
					// The first candidate is only a provisional hover symbol; it is replaced after
					// overload resolution below.
					if (context.HoverTarget.Node == startNode && members.Count > 0)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
					}
					// Hints are added before the arguments are resolved, so parameter info still
					// appears when an argument fails.
					if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, nextNode as IndexerArgumentsNode, members, false);
					// Indexer arguments are consumed only when the property takes parameters and
					// they are present. Otherwise `args` stays empty and the overloads are matched
					// against no arguments.
					if (hasParameters && nextNode is IndexerArgumentsNode)
					{
						node = nextNode;
						IndexerArgumentsNode indexer = nextNode as IndexerArgumentsNode;
						for (int i = 0; i < indexer.Items.Count; i++)
						{
							// The first argument that fails ends the lookup, with `result` holding
							// its error and `node` left on the indexer arguments.
							result = ResolveExpressionType(context, indexer.Items[i] as ParseNode);
							if (result == null) result = new ErrorValue(indexer.Items[i]);
							if (result.ValueKind == CoreModel.ValueKind.Error) return LookupOutcome.Failed;
							args.AddArgument().Value = result;
						}
					}
					// `MatchContext` is shared provider state, so it is pointed at this context
					// before each call to `FindBestMatch`.
					MatchContext.State = context;
					FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
					// An empty list after matching means no overload accepts these arguments; the
					// message quotes the original name text.
					if (members.Count == 0)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
						return LookupOutcome.Failed;
					}
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
						// Hover prefers the property that owns the chosen accessor over the
						// accessor method itself.
						PropertySymbol property = target.GetPropertyForMethod(members.MemberAt(0));
						if (property != null) context.FoundSymbol = property;
					}
					// From here `target` is the property's type: the chosen accessor's result type
					// passed through `InstantiateGenerics` with the owner.
					target = InstantiateGenerics(target, ((MethodSymbol)members.MemberAt(0)).Result.Type);
					result = new TypeValue(target);
					// This steps past the indexer arguments if they were consumed, or else past
					// the property name.
					node = node.NextSibling(true);
					return LookupOutcome.Found;
				}

				if (target.HasEvent(access, name))
				{
					// An argument list after an event name selects its raise procedure. Without
					// one, the event itself is referenced and its add procedure decides the type.
					SyntaxNode nextNode = node.NextSibling(true);
					MethodList members = new MethodList();
					if (nextNode != null && nextNode.NodeType == MessageCode.ArgumentList)
					{
						node = node.NextSibling(true);
						target.GetEventProcs(access, name, EventProcKind.Raise, members);
						if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, node as ParseTree.ArgumentList, members, false);
						CoreModel.ArgumentList args = new CoreModel.ArgumentList();
						ParseTree.ArgumentList argumentList = node as ParseTree.ArgumentList;
						// As with methods, the first argument that resolves to null or to an error
						// fails the lookup, and `result` becomes an error on that argument's
						// expression.
						for (int i = 0; i < argumentList.Labels.Count; i++)
						{
							result = ResolveExpressionType(context, argumentList.Labels[i].Expression);
							if (result == null || result.ValueKind == CoreModel.ValueKind.Error)
							{
								result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
								return LookupOutcome.Failed;
							}
							args.AddArgument().Value = result;
						}
						// Step past the argument list, so that on success `node` points at
						// whatever follows the call.
						node = node.NextSibling(true);
						MatchContext.State = context;
						FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
						if (members.Count == 0)
						{
							result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
							return LookupOutcome.Failed;
						}
						if (context.HoverTarget.Node == startNode)
						{
							context.FoundSymbol = members.MemberAt(0);
							context.FoundSymbolOwner = target;
						}
						// The type comes from the chosen raise procedure's result type.
						target = InstantiateGenerics(target, (IList<TypeReference>)args.GenericArguments, ((MethodSymbol)members.MemberAt(0)).Result.Type);
						result = new TypeValue(target);
						return LookupOutcome.Found;
					}
					// The event is referenced without a call, so no overload matching is done; the
					// first add procedure found is used.
					target.GetEventProcs(access, name, EventProcKind.Add, members);
					MatchContext.State = context;
					if (members.Count == 0)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
						return LookupOutcome.Failed;
					}
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
						CoreModel.IEvent eventSymbol = target.GetEventForMethod(members.MemberAt(0));
						if (eventSymbol != null) context.FoundSymbol = eventSymbol;
					}
					// The type is the add procedure's first parameter type. If that procedure
					// takes a handler of type H, `result` becomes a `TypeValue` of H after generic
					// instantiation.
					target = InstantiateGenerics(target, ((MethodSymbol)members.MemberAt(0)).GetParameter(0).Type);
					result = new TypeValue(target);
					node = node.NextSibling(true);
					return LookupOutcome.Found;
				}

				if (target.HasMethod(access, name))
				{
					// After the method name may come generic arguments, then an argument list, and
					// each is optional.
					node = node.NextSibling(true);
					CoreModel.ArgumentList args = new CoreModel.ArgumentList();
					MethodList members = new MethodList();
					target.GetMethods(access, name, members);
					if (context.HoverTarget.Node == startNode && members.Count > 0)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
					}
					if (node is GenericArgumentsNode)
					{
						List<TypeReference> typeArgs = new List<TypeReference>();
						CoreModel.ExpressionNode typeError = null;
						GenericArgumentsNode genericArgs = node as GenericArgumentsNode;
						// Every generic argument is resolved before failing, and `typeError` is
						// overwritten each time. If the second and fourth cannot be resolved, the
						// error reported is on the fourth.
						for (int i = 0; i < genericArgs.Units.Count; i++)
						{
							typeArgs.Add(ResolveType((Member)context.Member, context.Scope, context.Unit, genericArgs.Units[i].TypeNode));
							if (typeArgs[i] == null) typeError = new ErrorValue((SyntaxNode)genericArgs.Units[i].TypeNode);
						}
						if (typeError != null)
						{
							result = typeError;
							return LookupOutcome.Failed;
						}
						// The hints get the resolved type arguments and the argument list that
						// follows the generic arguments.
						if (context.ParameterInfo != null) AddMethodHints(target, context, genericArgs, typeArgs, node.NextSibling(true) as ParseTree.ArgumentList, members, false);
						args.GenericArguments = typeArgs;
						node = node.NextSibling(true);
					}
					else if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, node as ParseTree.ArgumentList, members, false);
					// Without parentheses the method is matched with no arguments, and `node`
					// stays just past the name or the generic arguments.
					if (node is ParseTree.ArgumentList)
					{
						ParseTree.ArgumentList argumentList = node as ParseTree.ArgumentList;
						for (int i = 0; i < argumentList.Labels.Count; i++)
						{
							result = ResolveExpressionType(context, argumentList.Labels[i].Expression);
							if (result == null || result.ValueKind == CoreModel.ValueKind.Error)
							{
								result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
								return LookupOutcome.Failed;
							}
							args.AddArgument().Value = result;
						}
						node = node.NextSibling(true);
					}
					MatchContext.State = context;
					FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
					if (members.Count == 0)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
						return LookupOutcome.Failed;
					}
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
					}
					// The chosen overload's result type is instantiated with both the owner and
					// any explicit method type arguments.
					target = InstantiateGenerics(target, (IList<TypeReference>)args.GenericArguments, ((MethodSymbol)members.MemberAt(0)).Result.Type);
					result = new TypeValue(target);
					return LookupOutcome.Found;
				}
			}

			// Nested types are searched even when `staticOnly` holds, and before constructors and
			// all static members.
			if (target.GetNestedClass(access, name) != null || target.GetGenericNestedClass(access, name) != null)
			{
				node = node.NextSibling(true);
				TypeReference nestedType;
				if (node is GenericArgumentsNode)
				{
					List<TypeReference> typeArgs = new List<TypeReference>();
					GenericArgumentsNode genericArgs = node as GenericArgumentsNode;
					// Unlike the method branches, the first unresolvable type argument ends the
					// lookup at once.
					for (int i = 0; i < genericArgs.Units.Count; i++)
					{
						typeArgs.Add(ResolveType((Member)context.Member, context.Scope, context.Unit, genericArgs.Units[i].TypeNode));
						if (typeArgs[i] == null)
						{
							result = new ErrorValue((SyntaxNode)genericArgs.Units[i].TypeNode);
							return LookupOutcome.Failed;
						}
					}
					node = node.NextSibling(true);
					// The owner's type arguments or parameters go in front of the written ones.
					// For an owner `Outer(Of A)` and `Inner(Of B)`, the list becomes [A, B], so a
					// candidate with two generic parameters is sought.
					if (target is GenericInstance)
					{
						GenericInstance genericOwner = target as GenericInstance;
						for (int i = 0; i < genericOwner.TypeArguments.Count; i++)
							typeArgs.Insert(i, genericOwner.TypeArguments[i]);
					}
					else
					{
						for (int i = 0; i < target.GenericParamCount; i++)
							typeArgs.Insert(i, (TypeReference)target.GetGenericParam(i));
					}
					TypeReference[] candidates = target.GetGenericNestedClass(access, name);
					nestedType = null;
					int candidateCount = candidates != null ? candidates.Length : 0;
					// The first candidate whose generic parameter count equals the combined count
					// is taken. With no such arity an unknown-nested-type error is returned.
					for (int i = 0; i < candidateCount; i++)
					{
						if (candidates[i].GenericParamCount == typeArgs.Count)
						{
							nestedType = candidates[i];
							break;
						}
					}
					if (nestedType == null)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.UnknownNestedType(string.Concat(OverloadResolver.GetTypeName(target), ".", startNode.GetString(false))));
						return LookupOutcome.Failed;
					}
					// The constructed nested type is recorded for hover as both the symbol and its
					// owner.
					target = MakeGenericType(nestedType, (IList<TypeReference>)typeArgs);
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = target;
						context.FoundSymbolOwner = target;
					}
					// Type-valued branches produce a `TypeReferenceValue`, while member branches
					// produce a `TypeValue`.
					result = new TypeReferenceValue((ValueSource)null, target);
					return LookupOutcome.Found;
				}
				nestedType = target.GetNestedClass(access, name);
				if (nestedType == null)
				{
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.UnknownNestedType(string.Concat(OverloadResolver.GetTypeName(target), ".", startNode.GetString(false))));
					return LookupOutcome.Failed;
				}
				// A non-generic nested type inside a generic owner is still constructed with the
				// owner's arguments, so `Outer(Of A).Inner` yields Inner over [A].
				if (target.GenericParamCount != 0 || target is GenericInstance)
				{
					List<TypeReference> typeArgs = new List<TypeReference>();
					if (target is GenericInstance)
					{
						GenericInstance genericOwner = target as GenericInstance;
						for (int i = 0; i < genericOwner.TypeArguments.Count; i++)
							typeArgs.Add(genericOwner.TypeArguments[i]);
					}
					else
					{
						for (int i = 0; i < target.GenericParamCount; i++)
							typeArgs.Add((TypeReference)target.GetGenericParam(i));
					}
					nestedType = MakeGenericType(nestedType, (IList<TypeReference>)typeArgs);
				}
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = nestedType;
					context.FoundSymbolOwner = target;
				}
				result = new TypeReferenceValue((ValueSource)null, nestedType);
				return LookupOutcome.Found;
			}

			// Constructors are searched only under the sentinel name set near the top, and only
			// after nested types.
			if (name == ".CTOR\0" && target.HasConstructor(access))
			{
				// Skip the `New` keyword, so that the argument list (if any) is the current node.
				if (node is KeywordNode) node = node.NextSibling(true);
				CoreModel.ArgumentList args = new CoreModel.ArgumentList();
				// Set once constructor completions have been added, or once they must no longer be
				// offered for this argument list.
				bool completionHandled = false;
				MethodList members = new MethodList();
				target.GetConstructors(access, members);
				if (context.HoverTarget.Node == startNode && members.Count > 0)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
				}
				if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, node as ParseTree.ArgumentList, members, false);
				if (node is ParseTree.ArgumentList)
				{
					bool hasError = false;
					ParseTree.ArgumentList argumentList = node as ParseTree.ArgumentList;
					for (int i = 0; i < argumentList.Labels.Count; i++)
					{
						// A named argument is one with a `Value`. Its name part must be a
						// `Designator` whose first element is a keyword node; otherwise an error
						// is recorded, but the loop goes on and the value is still resolved.
						if (argumentList.Labels[i].Value != null)
						{
							SyntaxNode nameNode = argumentList.Labels[i].Expression[0];
							if (nameNode == null || nameNode.NodeType != MessageCode.Value180 || (nameNode as Designator).Count == 0 || (nameNode as Designator)[0].NodeType != MessageCode.Keyword)
							{
								result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
								hasError = true;
							}
							// With the caret inside a named argument, no constructor completions
							// are offered for this list.
							if (argumentList.Labels[i].Contains(context.Caret.Node.GetStartPoint())) completionHandled = true;
							result = ResolveExpressionType(context, argumentList.Labels[i].Value);
						}
						else
						{
							result = ResolveExpressionType(context, argumentList.Labels[i].Expression);
							if (result == null || result.ValueKind == CoreModel.ValueKind.Error)
							{
								if (result == null) result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
								// On a failing positional argument with the caret in the list,
								// completions are offered once, and only when the start node is an
								// object creation or an attribute usage.
								if (!completionHandled && node.Contains(context.Caret.Node.GetStartPoint()) && context.CompletionList != null && (context.StartNode.NodeType == MessageCode.ObjectCreation || context.StartNode.NodeType == MessageCode.AttributeUsage))
								{
									AddConstructorCompletions(context, target, access, context.CompletionList);
									completionHandled = true;
								}
								// Outside attribute usages and base calls, a failing argument
								// stops any later completion for this list.
								if (context.StartNode.NodeType != MessageCode.AttributeUsage && context.StartNode.NodeType != MessageCode.BaseCall) completionHandled = true;
								hasError = true;
							}
							// Failing arguments are still added; the failure is reported only
							// after the whole list has been walked.
							args.AddArgument().Value = result;
						}
					}
					// If no argument led to completions, they are still offered when the caret
					// lies inside the argument list.
					if (!completionHandled && node.Contains(context.Caret.Node.GetStartPoint()) && context.CompletionList != null) AddConstructorCompletions(context, target, access, context.CompletionList);
					// Failed is returned only after the completions are added, so the list is
					// filled even for broken calls.
					if (hasError) return LookupOutcome.Failed;
					node = node.NextSibling(true);
				}
				MatchContext.State = context;
				FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
				if (members.Count == 0)
				{
					// Only this branch guards against a null start node when building the error
					// text.
					string text = startNode != null ? startNode.GetString(false) : null;
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(text));
					return LookupOutcome.Failed;
				}
				if (context.HoverTarget.Node == startNode)
				{
					// Hover on a constructor call reports the type being created rather than the
					// constructor.
					context.FoundSymbol = target;
					context.FoundSymbolOwner = target;
				}
				result = new TypeValue(target);
				return LookupOutcome.Found;
			}

			// Same steps as the instance field branch, for static fields.
			if (target.HasStaticVar(access, name))
			{
				FieldSymbol field = target.GetStaticVar(access, name);
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = field;
					context.FoundSymbolOwner = target;
				}
				result = new TypeValue(InstantiateGenerics(target, ((TypedSymbol)field).Type));
				node = node.NextSibling(true);
				if (((TypedSymbol)field).Type == null)
				{
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.MemberHasNoType(string.Concat(OverloadResolver.GetTypeName(target), ".", field.Name)));
					return LookupOutcome.Failed;
				}
				return LookupOutcome.Found;
			}

			if (target.HasConst(access, name))
			{
				ConstantSymbol constant = target.GetConst(access, name);
				// Unlike the field branches, a missing type is caught before `node` advances, so
				// on failure `node` still points at the name.
				if (((TypedSymbol)constant).Type == null)
				{
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.MemberHasNoType(string.Concat(OverloadResolver.GetTypeName(target), ".", constant.Name)));
					return LookupOutcome.Failed;
				}
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = constant;
					context.FoundSymbolOwner = target;
				}
				// When constants are evaluated, `result` carries the constant's value instead of
				// its type.
				if (context.EvaluateConstants)
				{
					result = new CodeModel.ConstantInitializer();
					(result as CodeModel.ConstantInitializer).Value = constant.Value;
				}
				else result = new TypeValue(((TypedSymbol)constant).Type);
				node = node.NextSibling(true);
				return LookupOutcome.Found;
			}

			if (target.HasStaticProperty(access, name, ref hasParameters))
			{
				// Unlike the instance property branch, the node after the name is always taken as
				// the candidate indexer arguments.
				SyntaxNode nextNode = node.NextSibling(true);
				CoreModel.ArgumentList args = new CoreModel.ArgumentList();
				MethodList members = new MethodList();
				target.GetStaticProperties(access, name, false, members);
				if (context.HoverTarget.Node == startNode && members.Count > 0)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
				}
				if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, nextNode as IndexerArgumentsNode, members, false);
				if (hasParameters && nextNode is IndexerArgumentsNode)
				{
					node = nextNode;
					IndexerArgumentsNode indexer = nextNode as IndexerArgumentsNode;
					for (int i = 0; i < indexer.Items.Count; i++)
					{
						result = ResolveExpressionType(context, indexer.Items[i] as ParseNode);
						if (result == null) result = new ErrorValue(indexer.Items[i]);
						if (result.ValueKind == CoreModel.ValueKind.Error) return LookupOutcome.Failed;
						args.AddArgument().Value = result;
					}
				}
				MatchContext.State = context;
				FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
				if (members.Count == 0)
				{
					// The message text comes from `node`, which is the indexer node once indexer
					// arguments have been consumed.
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(node.GetString(false)));
					return LookupOutcome.Failed;
				}
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
					PropertySymbol property = target.GetPropertyForMethod(members.MemberAt(0));
					if (property != null) context.FoundSymbol = property;
				}
				target = InstantiateGenerics(target, ((MethodSymbol)members.MemberAt(0)).Result.Type);
				result = new TypeValue(target);
				node = node.NextSibling(true);
				return LookupOutcome.Found;
			}

			// Same split as the instance event branch: raise procedures when an argument list
			// follows, add procedures otherwise.
			if (target.HasStaticEvent(access, name))
			{
				SyntaxNode nextNode = node.NextSibling(true);
				MethodList members = new MethodList();
				if (nextNode != null && nextNode.NodeType == MessageCode.ArgumentList)
				{
					node = node.NextSibling(true);
					target.GetStaticEventProcs(access, name, EventProcKind.Raise, members);
					if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, node as ParseTree.ArgumentList, members, false);
					CoreModel.ArgumentList args = new CoreModel.ArgumentList();
					ParseTree.ArgumentList argumentList = node as ParseTree.ArgumentList;
					for (int i = 0; i < argumentList.Labels.Count; i++)
					{
						result = ResolveExpressionType(context, argumentList.Labels[i].Expression);
						if (result == null || result.ValueKind == CoreModel.ValueKind.Error)
						{
							result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
							return LookupOutcome.Failed;
						}
						args.AddArgument().Value = result;
					}
					node = node.NextSibling(true);
					MatchContext.State = context;
					FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
					if (members.Count == 0)
					{
						result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
						return LookupOutcome.Failed;
					}
					if (context.HoverTarget.Node == startNode)
					{
						context.FoundSymbol = members.MemberAt(0);
						context.FoundSymbolOwner = target;
					}
					target = InstantiateGenerics(target, (IList<TypeReference>)args.GenericArguments, ((MethodSymbol)members.MemberAt(0)).Result.Type);
					result = new TypeValue(target);
					return LookupOutcome.Found;
				}
				target.GetStaticEventProcs(access, name, EventProcKind.Add, members);
				MatchContext.State = context;
				if (members.Count == 0)
				{
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
					return LookupOutcome.Failed;
				}
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
					CoreModel.IEvent eventSymbol = target.GetEventForMethod(members.MemberAt(0));
					if (eventSymbol != null) context.FoundSymbol = eventSymbol;
				}
				target = InstantiateGenerics(target, ((MethodSymbol)members.MemberAt(0)).GetParameter(0).Type);
				result = new TypeValue(target);
				node = node.NextSibling(true);
				return LookupOutcome.Found;
			}

			// Same steps as the instance method branch, using static methods only.
			if (target.HasStaticMethod(access, name))
			{
				node = node.NextSibling(true);
				CoreModel.ArgumentList args = new CoreModel.ArgumentList();
				MethodList members = new MethodList();
				target.GetStaticMethods(access, name, members);
				if (context.HoverTarget.Node == startNode && members.Count > 0)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
				}
				if (node is GenericArgumentsNode)
				{
					List<TypeReference> typeArgs = new List<TypeReference>();
					CoreModel.ExpressionNode typeError = null;
					GenericArgumentsNode genericArgs = node as GenericArgumentsNode;
					for (int i = 0; i < genericArgs.Units.Count; i++)
					{
						typeArgs.Add(ResolveType((Member)context.Member, context.Scope, context.Unit, genericArgs.Units[i].TypeNode));
						if (typeArgs[i] == null) typeError = new ErrorValue((SyntaxNode)genericArgs.Units[i].TypeNode);
					}
					if (typeError != null)
					{
						result = typeError;
						return LookupOutcome.Failed;
					}
					if (context.ParameterInfo != null) AddMethodHints(target, context, genericArgs, typeArgs, node.NextSibling(true) as ParseTree.ArgumentList, members, false);
					args.GenericArguments = typeArgs;
					node = node.NextSibling(true);
				}
				else if (context.ParameterInfo != null) AddMethodHints(target, context, null, null, node as ParseTree.ArgumentList, members, false);
				if (node is ParseTree.ArgumentList)
				{
					ParseTree.ArgumentList argumentList = node as ParseTree.ArgumentList;
					for (int i = 0; i < argumentList.Labels.Count; i++)
					{
						result = ResolveExpressionType(context, argumentList.Labels[i].Expression);
						if (result == null || result.ValueKind == CoreModel.ValueKind.Error)
						{
							result = new ErrorValue((SyntaxNode)argumentList.Labels[i].Expression);
							return LookupOutcome.Failed;
						}
						args.AddArgument().Value = result;
					}
					node = node.NextSibling(true);
				}
				MatchContext.State = context;
				FindBestMatch((CoreModel.SourceLocation)null, name, MatchContext, target, members, args);
				if (members.Count == 0)
				{
					result = new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.NoMatchingOverload(startNode.GetString(false)));
					return LookupOutcome.Failed;
				}
				if (context.HoverTarget.Node == startNode)
				{
					context.FoundSymbol = members.MemberAt(0);
					context.FoundSymbolOwner = target;
				}
				target = InstantiateGenerics(target, (IList<TypeReference>)args.GenericArguments, ((MethodSymbol)members.MemberAt(0)).Result.Type);
				result = new TypeValue(target);
				return LookupOutcome.Found;
			}

			// No member kind matched, so `result` and `node` are left as they were passed in.
			return LookupOutcome.NotFound;
		}
	}
}
