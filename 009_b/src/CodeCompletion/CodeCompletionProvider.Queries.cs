/*
 * Gathers the names visible at a cursor for code completion, and works out the types of query
 * expressions. CollectLocalItems follows the chain from context.FirstLink through Next and adds
 * parameters, locals, constants, nested methods, exception identifiers and loop or range variables
 * to context.Items, cut off at the limit node's end point. EvaluateQuery turns each query clause
 * into a CallQueryMethod call on the running value. CallQueryMethod looks up a method by name on
 * that value's type, falling back to extension methods, and picks an overload with FindBestMatch.
 * CallQueryMethod also writes the context into the shared MatchContext.Tag before matching.
 */
using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.CodeModel.Queries;
using System.Collections.Generic;
using System;

namespace CodeCompletion
{
    public partial class CodeCompletionProvider : OverloadResolver
    {
		/// <summary>
		/// Adds to context.Items the names declared by each link's node. Within a list of
		/// declarations, the scan breaks at the first entry that ends after the limit, so later
		/// entries of that same list are skipped too.
		/// </summary>
		internal void CollectLocalItems(SymbolContext context, ChainLink limit)
		{
			// With a null limit only Line is raised to Int32.MaxValue and the other fields keep
			// their defaults; the Value169 case tests Line for exactly this marker.
			ParseTree.SourcePosition end = default(ParseTree.SourcePosition);
			ChainLink link = context.FirstLink;
			if (limit == null) end.Line = Int32.MaxValue;
			else end = limit.Node.GetEndPoint();
			while (link != null)
			{
				ParseTree.MessageCode kind = link.NodeKind;
				int i, last, nameIndex, nameLast;
				ParseTree.Parameter declaration;
				ParseTree.LocalVarStatement statement;
				switch (kind)
				{
					// Casts the node to IndexerDeclaration and adds one ParameterElement per
					// parameter, passing the parameter's position i; no end-point cutoff applies
					// here.
					case ParseTree.MessageCode.Value165:
						if ((link.Node as ParseTree.IndexerDeclaration).HasParameters)
						{
							for (i = 0, last = (link.Node as ParseTree.IndexerDeclaration).ParameterCount - 1; i <= last; i++)
							{
								declaration = (link.Node as ParseTree.IndexerDeclaration).GetParameter(i);
								context.Items.Add(new ParameterElement(declaration, context.Document, i, context.Member, context.Scope, this));
							}
						}
						break;
					case ParseTree.MessageCode.AnonymousMethodExpression:
						if ((link.Node as ParseTree.AnonymousMethodExpression).Variables != null)
						{
							for (i = 0, last = (link.Node as ParseTree.AnonymousMethodExpression).Variables.GetCount() - 1; i <= last; i++)
							{
								declaration = (link.Node as ParseTree.AnonymousMethodExpression).Variables.GetItem(i);
								// A declaration may hold several names, so one ParameterElement is
								// added per name and the name's index is passed, not the
								// declaration's position.
								for (nameIndex = 0, nameLast = declaration.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
									context.Items.Add(new ParameterElement(declaration, context.Document, nameIndex, context.Member, context.Scope, this));
								// DeclaredType is resolved from the expression's TypeSpec against
								// the context's member, scope and document; the result does not
								// depend on i.
								context.DeclaredType = ResolveType((Member)context.Member, context.Scope, context.Document, (link.Node as ParseTree.AnonymousMethodExpression).TypeSpec);
							}
						}
						break;
					// Casts the node to MethodDeclaration and collects, in turn, its parameters,
					// the locals in VarSections, the constants in ConstSections and its nested
					// methods.
					case ParseTree.MessageCode.Value158:
						if ((link.Node as ParseTree.MethodDeclaration).Signature.Parameters != null)
						{
							for (i = 0, last = (link.Node as ParseTree.MethodDeclaration).Signature.Parameters.GetCount() - 1; i <= last; i++)
							{
								declaration = (link.Node as ParseTree.MethodDeclaration).Signature.Parameters.GetItem(i);
								for (nameIndex = 0, nameLast = declaration.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
									context.Items.Add(new ParameterElement(declaration, context.Document, nameIndex, context.Member, context.Scope, this));
							}
						}
						if ((link.Node as ParseTree.MethodDeclaration).VarSections != null)
						{
							foreach (ParseTree.VariableSection section in (link.Node as ParseTree.MethodDeclaration).VarSections)
							{
								for (i = 0, last = section.Count - 1; i <= last; i++)
								{
									// Entries that are not LocalDeclaration are skipped; the break
									// below leaves only the current section, and the next section
									// is still scanned.
									ParseTree.LocalDeclaration local = section[i] as ParseTree.LocalDeclaration;
									if (local == null) continue;
									if (local.GetEndPoint(true) > end) break;
									for (nameIndex = 0, nameLast = local.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
										context.Items.Add(new IdentifierSymbol(this, context, local, nameIndex));
								}
							}
						}
						if ((link.Node as ParseTree.MethodDeclaration).ConstSections != null)
						{
							foreach (ParseTree.Clause clause in (link.Node as ParseTree.MethodDeclaration).ConstSections)
							{
								if (clause.Constants == null) continue;
								foreach (ParseTree.ConstDeclaration constant in clause.Constants)
								{
									// As with locals, the break ends only the current clause;
									// later clauses in ConstSections are still checked.
									if (constant.GetEndPoint(true) > end) break;
									context.Items.Add(new ConstantReference(constant, null, this, context, context.Document));
								}
							}
						}
						// Nested methods are added only when context.Scope is set. They are cut
						// off by start point, so a nested method that begins before the limit's
						// end is listed even if it runs past it.
						if (context.Scope != null && (link.Node as ParseTree.MethodDeclaration).NestedMethods != null)
						{
							foreach (ParseTree.MethodDeclaration method in (link.Node as ParseTree.MethodDeclaration).NestedMethods)
							{
								if (method.GetStartPoint() > end) break;
								context.Items.Add(new MethodElement(method, context.Scope, context.Document, this));
							}
						}
						break;
					case ParseTree.MessageCode.Value151:
						// Every child that is a LocalVarStatement contributes one IdentifierSymbol
						// per declared name, until a statement ends past the limit.
						for (i = 0, last = link.Node.Count - 1; i <= last; i++)
						{
							statement = link.Node[i] as ParseTree.LocalVarStatement;
							if (statement == null) continue;
							if (statement.GetEndPoint(true) > end) break;
							for (nameIndex = 0, nameLast = statement.Declaration.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
								context.Items.Add(new IdentifierSymbol(this, context, statement.Declaration, nameIndex));
						}
						break;
					case ParseTree.MessageCode.Block: case ParseTree.MessageCode.TryBlock: case ParseTree.MessageCode.ExceptBlock:
						// Same scan as the Value151 case, shared by the three block kinds.
						for (i = 0, last = link.Node.Count - 1; i <= last; i++)
						{
							statement = link.Node[i] as ParseTree.LocalVarStatement;
							if (statement == null) continue;
							if (statement.GetEndPoint(true) > end) break;
							for (nameIndex = 0, nameLast = statement.Declaration.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
								context.Items.Add(new IdentifierSymbol(this, context, statement.Declaration, nameIndex));
						}
						break;
					case ParseTree.MessageCode.ExceptionHandler:
						if ((link.Node as ParseTree.ExceptionHandler).Identifier != null)
							context.Items.Add(new TypeReferenceSymbol(this, context, new ParseTree.VariableDeclaration { TypeRef = (link.Node as ParseTree.ExceptionHandler).Identifier, DeclaredType = (link.Node as ParseTree.ExceptionHandler).FirstItem }));
						break;
					case ParseTree.MessageCode.Value169:
						// A limit of Int32.MaxValue means no cursor node was given; loop variables
						// are only collected when a cursor limit exists, and the walk moves on to
						// the next link.
						if (end.Line == Int32.MaxValue) break;
						if ((link.Node as ParseTree.Statement).HasLoopVariables)
						{
							if ((link.Node as ParseTree.Statement).LoopVariables != null)
							{
								foreach (ParseTree.VariableDeclaration variable in (link.Node as ParseTree.Statement).LoopVariables)
								{
									// Stops at the first loop variable whose index name or
									// declared type ends after the limit.
									if (variable.IndexName != null && variable.IndexName.GetEndPoint(true) > end) break;
									if (variable.DeclaredType != null && variable.DeclaredType.GetEndPoint(true) > end) break;
									// Only untyped variables over a collection get an inferred
									// type. When there are exactly two loop variables, the second
									// one is typed as FInt32TypeDef.
									if ((link.Node as ParseTree.Statement).Collection != null && variable.DeclaredType == null)
									{
										if ((link.Node as ParseTree.Statement).LoopVariables.Count == 2 && variable == (link.Node as ParseTree.Statement).LoopVariables[1]) context.Items.Add(new TypeReferenceSymbol(this, context, variable) { ResolvedType = FInt32TypeDef });
										else
										{
											TypeReference elementType = GetExpressionType(context, (link.Node as ParseTree.Statement).Collection, null);
											if (elementType != null)
											{
												// When FindGenericImplementation returns a
												// GenericInstance, its first type argument becomes
												// the element type; any other result, or an
												// unresolved collection, falls back to
												// FObjectTypeDef.
												elementType = FindGenericImplementation(GenericEnumerableType, elementType);
												if (elementType is GenericInstance) elementType = (elementType as GenericInstance).TypeArguments[0];
												else elementType = null;
											}
											context.Items.Add(new TypeReferenceSymbol(this, context, variable) { ResolvedType = elementType ?? FObjectTypeDef });
										}
									}
									else context.Items.Add(new TypeReferenceSymbol(this, context, variable));
								}
							}
						}
						else if ((link.Node as ParseTree.Statement).Collection != null)
						{
							// Without loop variables, a collection that resolves to a QueryValue
							// whose range is not IsNamed adds the range's identifier, typed as the
							// query's ResultType.
							var query = ResolveExpressionType(context, (link.Node as ParseTree.Statement).Collection) as QueryValue;
							if (query != null && !query.Range.IsNamed)
								context.Items.Add(new TypeReferenceSymbol(this, context, query.Range.Identifier, query.ResultType));
						}
						// Locals declared inside the loop node are collected after the loop
						// variables, with the same cutoff as in blocks.
						for (i = 0, last = link.Node.Count - 1; i <= last; i++)
						{
							statement = link.Node[i] as ParseTree.LocalVarStatement;
							if (statement == null) continue;
							if (statement.GetEndPoint(true) > end) break;
							for (nameIndex = 0, nameLast = statement.Declaration.Names.Count - 1; nameIndex <= nameLast; nameIndex++)
								context.Items.Add(new IdentifierSymbol(this, context, statement.Declaration, nameIndex));
						}
						break;
				}
				link = link.Next;
			}
		}

		/// <summary>
		/// Returns null for a null query or an unresolved source, and an ErrorValue for an unknown
		/// clause kind. Otherwise it returns a QueryValue that carries the final range, or the bare
		/// value when no argument type can be read from it.
		/// </summary>
		internal CoreModel.ExpressionNode EvaluateQuery(SymbolContext context, ParseTree.QueryExpression query)
		{
			if (query == null) return null;
			var range = new QueryRange();
			// Identifier keeps the text as written and Name holds its ToUpperFast form; every
			// later rename sets both.
			range.Identifier = query.Modifiers.Text;
			range.Name = CoreModel.Helpers.ToUpperFast(range.Identifier);
			range.Value = ResolveExpressionType(context, query.Expression);
			if (range.Value == null) return null;
			var lastNode = (ParseTree.SyntaxNode)null;
			TypeReference resultType, castType;
			// An explicit type on the source inserts a Cast call, with that type as the single
			// generic argument and no value arguments; a type that fails to resolve skips the
			// cast.
			if (query.Name != null)
			{
				castType = ResolveType((Member)context.Member, context.Scope, context.Document, query.Name);
				if (castType != null)
				{
					TypeReference[] typeArguments = new TypeReference[1] { castType };
					range.Value = CallQueryMethod(context, range.Value, "CAST", "Cast", typeArguments, new CoreModel.ExpressionNode[0]);
					if (range.Value == null)
						return null;
				}
			}

			// Each clause replaces range.Value with its call's result. For example, a where clause
			// followed by a select clause becomes Where over the source, then Select over that
			// Where result.
			for (var clause = query.FirstClause; clause != null; clause = clause.Next)
			{
				switch (((ParseTree.ParseNode)clause).NodeType)
				{
					case ParseTree.MessageCode.Value193:
						var source = ResolveExpressionType(context, (clause as ParseTree.JoinClause).Expression);
						// An unresolved join source is returned at once, whereas failures of other
						// clauses only end the loop.
						if (source == null || source.ValueKind == CoreModel.ValueKind.Unresolved) { return source; }
						var joined = new QueryRange();
						joined.Value = source;
						joined.Identifier = (clause as ParseTree.JoinClause).Modifiers.Text;
						joined.Name = CoreModel.Helpers.ToUpperFast(joined.Identifier);
						// GroupJoin with IntoName, otherwise Join. Both get the source, an
						// outer-key lambda over the current range, an inner-key lambda over the
						// joined range, and a result selector that records the joined identifier
						// as ResultName.
						if ((clause as ParseTree.JoinClause).IntoName != null)
							range.Value = CallQueryMethod(context, range.Value, "GROUPJOIN", "GroupJoin", null, new CoreModel.ExpressionNode[] { source, new LambdaValue(range, (clause as ParseTree.JoinClause).OuterKey), new LambdaValue(joined, (clause as ParseTree.JoinClause).InnerKey), new LambdaValue(range, null) { Mode = LambdaMode.ResultSelector, ResultName = joined.Identifier } });
						else
							range.Value = CallQueryMethod(context, range.Value, "JOIN", "Join", null, new CoreModel.ExpressionNode[] { source, new LambdaValue(range, (clause as ParseTree.JoinClause).OuterKey), new LambdaValue(joined, (clause as ParseTree.JoinClause).InnerKey), new LambdaValue(range, null) { Mode = LambdaMode.ResultSelector, ResultName = joined.Identifier } });
						range.IsNamed = true;
						break;
					case ParseTree.MessageCode.Value194:
						// SelectMany takes one lambda over the current range; afterwards the range
						// takes the clause's identifier and is marked as not named.
						range.Value = CallQueryMethod(context, range.Value, "SELECTMANY", "SelectMany", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.FromClause).Expression) });
						range.IsNamed = false;
						range.Identifier = (clause as ParseTree.FromClause).Modifiers.Text;
						range.Name = CoreModel.Helpers.ToUpperFast(range.Identifier);
						lastNode = (clause as ParseTree.FromClause).Expression;
						break;
					case ParseTree.MessageCode.Value195:
						lastNode = (clause as ParseTree.WhereClause).InterfaceType;
						range.Value = CallQueryMethod(context, range.Value, "WHERE", "Where", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.WhereClause).InterfaceType) });
						break;
					case ParseTree.MessageCode.Value196:
						// The lambda's TypeName carries the let identifier; the range identifier
						// itself is left unchanged, but IsNamed becomes true.
						range.Value = CallQueryMethod(context, range.Value, "SELECT", "Select", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.LetClause).Expression) { TypeName = (clause as ParseTree.LetClause).Modifiers.Text } });
						range.IsNamed = true;
						lastNode = (clause as ParseTree.LetClause).Expression;
						break;
					case ParseTree.MessageCode.Value197:
						int index, lastIndex;
						// Each ordering parameter is a separate call, OrderByDescending when
						// Descending is set, applied in the order listed.
						for (index = 0, lastIndex = (clause as ParseTree.OrderByClause).Parameters.Count - 1; index <= lastIndex; index++)
						{
							range.Value = CallQueryMethod(context, range.Value, (clause as ParseTree.OrderByClause).Parameters[index].Descending ? "ORDERBYDESCENDING" : "ORDERBY", (clause as ParseTree.OrderByClause).Parameters[index].Descending ? "OrderByDescending" : "OrderBy", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.OrderByClause).Parameters[index].Expression) });
							// A null value gives a null kind, which does not match Unresolved, so
							// lastNode is set only for an unresolved result.
							var valueKind = range.Value?.ValueKind;
							if (valueKind == CoreModel.ValueKind.Unresolved) lastNode = (clause as ParseTree.OrderByClause).Parameters[index].Expression;
						}
						break;
					case ParseTree.MessageCode.Value198:
						lastNode = (clause as ParseTree.SelectClause).ValueType;
						range.Value = CallQueryMethod(context, range.Value, "SELECT", "Select", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.SelectClause).ValueType) });
						if ((clause as ParseTree.SelectClause).IntoName != null)
						{
							// IntoName renames the range to its text for the clauses that follow,
							// while IsNamed is left as it was.
							range.Identifier = (clause as ParseTree.SelectClause).IntoName.GetString(false);
							range.Name = CoreModel.Helpers.ToUpperFast(range.Identifier);
						}
						break;
					case ParseTree.MessageCode.Value199:
						// When the group element is empty, or there is none, only the key
						// selector is passed; an element with items passes an element selector as
						// well.
						if ((clause as ParseTree.GroupByClause).GroupElement == null || (clause as ParseTree.GroupByClause).GroupElement.Items.Count == 0)
							range.Value = CallQueryMethod(context, range.Value, "GROUPBY", "GroupBy", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.GroupByClause).Expression) });
						else
							range.Value = CallQueryMethod(context, range.Value, "GROUPBY", "GroupBy", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.GroupByClause).Expression), new LambdaValue(range, (clause as ParseTree.GroupByClause).GroupElement) });
						// After grouping the range is not named; IntoName, when present, renames
						// it.
						range.IsNamed = false;
						lastNode = (clause as ParseTree.GroupByClause).Expression;
						if ((clause as ParseTree.GroupByClause).IntoName != null)
						{
							range.Identifier = (clause as ParseTree.GroupByClause).IntoName.Text;
							range.Name = CoreModel.Helpers.ToUpperFast(range.Identifier);
						}
						break;
					case ParseTree.MessageCode.Value200:
						lastNode = (clause as ParseTree.SkipClause).ValueExpr;
						// IsConstant true passes a lambda to SkipWhile; false resolves the
						// expression and passes its value to Skip.
						if ((clause as ParseTree.SkipClause).IsConstant) range.Value = CallQueryMethod(context, range.Value, "SKIPWHILE", "SkipWhile", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.SkipClause).ValueExpr) });
						else range.Value = CallQueryMethod(context, range.Value, "SKIP", "Skip", null, new CoreModel.ExpressionNode[] { ResolveExpressionType(context, (clause as ParseTree.SkipClause).ValueExpr) });
						break;
					case ParseTree.MessageCode.Value201:
						lastNode = (clause as ParseTree.TakeClause).TypeName;
						// Same split as the Value200 case, using the clause's TypeName as the
						// expression.
						if ((clause as ParseTree.TakeClause).IsConstant) range.Value = CallQueryMethod(context, range.Value, "TAKEWHILE", "TakeWhile", null, new CoreModel.ExpressionNode[] { new LambdaValue(range, (clause as ParseTree.TakeClause).TypeName) });
						else range.Value = CallQueryMethod(context, range.Value, "TAKE", "Take", null, new CoreModel.ExpressionNode[] { ResolveExpressionType(context, (clause as ParseTree.TakeClause).TypeName) });
						break;
					case ParseTree.MessageCode.Value202:
						// Null arguments are read by CallQueryMethod as zero arguments.
						range.Value = CallQueryMethod(context, range.Value, "REVERSE", "Reverse", null, null);
						break;
					case ParseTree.MessageCode.Value203:
						range.Value = CallQueryMethod(context, range.Value, "DISTINCT", "Distinct", null, null);
						break;
					default:
						return new ErrorValue((ParseTree.SyntaxNode)clause);
				}
				// A null or ErrorValue result ends the clause loop, and that value flows into the
				// result below.
				if (range.Value == null || range.Value is ErrorValue) break;
			}
			// The node before the last recorded clause expression is compared by reference with
			// the current link's node. When the value is Unresolved and the cursor link sits on
			// that node, null is returned instead.
			lastNode = lastNode?.PrevSibling(true);
			if (range.Value != null && range.Value.ValueKind == CoreModel.ValueKind.Unresolved && lastNode != null && (object)context.CurrentLink.Node == (object)lastNode) return null;
			else
			{
				// A null type returns range.Value as it is, for example an ErrorValue or an
				// unresolved value.
				resultType = GetArgumentType(null, range.Value);
				if (resultType == null) return range.Value;
				else return new QueryValue(resultType) { Range = range };
			}
		}

		/// <summary>
		/// methodName is the uppercase name used for lookup; displayName goes to overload matching
		/// and the not-found message. A null source type returns null before any lookup.
		/// </summary>
		internal CoreModel.ExpressionNode CallQueryMethod(SymbolContext context, CoreModel.ExpressionNode source, string methodName, string displayName, TypeReference[] genericArguments, CoreModel.ExpressionNode[] arguments)
		{
			var sourceType = GetArgumentType(null, source); if (sourceType == null) return null;
			var methods = new MethodList();
			var argumentSet = new CoreModel.ArgumentList();
			// A null arguments array counts as zero arguments, so the loop body never runs.
			for (int index = 0, last = (arguments == null ? 0 : arguments.Length) - 1; index <= last; index++) argumentSet.AddArgument().Value = arguments[index];
			// Generic arguments are copied into a list only when at least one is given; otherwise
			// GenericArguments is left unset.
			if ((genericArguments == null ? 0 : genericArguments.Length) > 0) argumentSet.GenericArguments = new List<TypeReference>(genericArguments);
			// Instance methods are looked up on the source type at the access level that the
			// context's scope and document have for that type.
			sourceType.GetMethods(SymbolContext.GetAccessLevel(context.Scope, context.Document, sourceType), methodName, methods);
			// MatchContext is shared, so each call overwrites the Tag left by the previous one
			// before FindBestMatch runs.
			MatchContext.Tag = context;
			// Extension methods are searched only when no instance method was found and a symbol
			// table exists. The source is then inserted as argument 0 so it fills the receiver
			// slot.
			if (methods.Count == 0 && context.Document?.GetSymbolTable(true) != null) { argumentSet.InsertArgument(0).Value = source; context.Document.GetSymbolTable(true).FindExtensionMethods(methodName, methods); }
			FindBestMatch(null, displayName, MatchContext, sourceType, methods, argumentSet);
			// An empty method list after FindBestMatch yields an ErrorValue naming displayName.
			if (methods.Count == 0) return new ErrorValue(BranoMex.Prirara.Compiler.Properties.Resources.ErrQueryMethodNotFound(displayName));
			// The result is the first remaining method's return type, with generic parameters
			// substituted from the source type and argumentSet.GenericArguments, wrapped in a
			// TypeValue.
			return new TypeValue(SubstituteGenericType(sourceType, argumentSet.GenericArguments, (methods.GetItem(0) as MethodMember).Result.Type));
		}
	}
}
