/*
 * Works out the type of one step of an expression for code completion. It starts from the syntax
 * node at the cursor's chain and the value computed for the step before it. When there is no
 * earlier value, a name is looked up in a fixed order: locals from last to first, the Result and
 * Self keywords, the enclosing type and its parents, the document's search-list units, and then
 * namespaces, generic types, types and intrinsics. When there is an earlier value, the step is
 * treated as a member access, an extension method, a call, a construction, an array index or a
 * default property. The ref node is moved past whatever syntax was used. Whenever the resolved
 * node is context.First.Node, the symbol or namespace found is stored in context.ResultContext or
 * ResultNamespace.
 */
namespace CodeCompletion
{
    using System.Collections.Generic;
    using ParseTree;
    using Tokens;
    using CoreModel;
    using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

    public partial class CodeCompletionProvider : OverloadResolver
    {
        /// <summary>
        /// Reports failures by returning an ErrorValue instead of throwing. The ErrorValue carries
        /// either a message or the node it refers to. On success it returns a TypedValue for an
        /// instance or a ClassReference for a type used statically. On every path that ends in a
        /// match, node is advanced, often past an argument or generic list as well.
        /// </summary>
        internal CoreModel.ExpressionNode ProcessSyntaxNode(SymbolContext context, ParseNode expression, CoreModel.ExpressionNode previousResult, ref SyntaxNode node)
        {
            CoreModel.ExpressionNode result;
            string identifierText;
            string identifierKey;
            TypeReference type;

            // With no earlier value, this node begins the expression, so it is resolved as a bare
            // name in the surrounding scopes.
            if (previousResult == null)
            {
                // Only identifiers and names can begin an expression here; a literal or any other
                // node kind gives an error at that node.
                if (node.NodeType != MessageCode.Identifier && node.NodeType != MessageCode.Name) return new ErrorValue(node);
                identifierText = node.Token.Text;
                // Every comparison below uses this upper-cased key against upper-cased symbol
                // names, so lookup ignores case: "count" and "COUNT" both produce the key "COUNT".
                identifierKey = CoreModel.Helpers.ToUpperFast(identifierText);

                MethodList members = null;
                // Walks Locals from the end, so an entry added later hides an earlier one of the
                // same name. If entries 0 and 3 are both named X, entry 3 is returned. A null
                // Locals gives a count of -1, so the loop is skipped.
                for (var i = (context.Locals != null ? context.Locals.Count : 0) - 1; i >= 0; i--)
                {
                    var local = context.Locals[i] as LocalVariable;
                    if (local != null && local.UpperName == identifierKey)
                    {
                        // A local with no known type still consumes the name. It yields an error
                        // that carries a message, so completion can say why nothing is offered.
                        if (local.Type == null) result = new ErrorValue(Resources.VariableHasNoType(local.Name));
                        else result = new TypedValue(local.Type);
                        // ResultContext is set only when this name is the first node the context
                        // tracks, so later steps of a chain do not overwrite it.
                        if (context.First.Node == node) context.ResultContext = local;
                        node = node.NextSibling(true);
                        return result;
                    }

                    // Parameters keep their original casing, so the name is upper-cased for each
                    // comparison rather than read from a stored upper form.
                    var parameter = context.Locals[i] as IParameter;
                    if (parameter != null && CoreModel.Helpers.ToUpperFast(parameter.Name) == identifierKey)
                    {
                        if (parameter.Type == null) result = new ErrorValue(Resources.ParameterHasNoType(parameter.Name));
                        else result = new TypedValue(parameter.Type);
                        if (context.First.Node == node) context.ResultContext = parameter;
                        node = node.NextSibling(true);
                        return result;
                    }

                    // A local declared by a "var" statement of the body.
                    var declared = context.Locals[i] as IdentifierSymbol;
                    if (declared != null && CoreModel.Helpers.ToUpperFast(declared.ShortName) == identifierKey)
                    {
                        if (declared.ValueType == null) result = new ErrorValue(Resources.VariableHasNoType(declared.RawName));
                        else result = new TypedValue(declared.ValueType);
                        node = node.NextSibling(true);
                        return result;
                    }

                    // A loop's or an exception handler's variable.
                    var variable = context.Locals[i] as TypeReferenceSymbol;
                    if (variable != null && CoreModel.Helpers.ToUpperFast(variable.ShortName) == identifierKey)
                    {
                        if (variable.ResolvedType == null) result = new ErrorValue(Resources.VariableHasNoType(variable.RawName));
                        else result = new TypedValue(variable.ResolvedType);
                        node = node.NextSibling(true);
                        return result;
                    }

                    // A constant of the method's const section.
                    var constant = context.Locals[i] as ConstantReference;
                    if (constant != null && CoreModel.Helpers.ToUpperFast(constant.ShortName) == identifierKey)
                    {
                        if (constant.ResolvedType == null) result = new ErrorValue(Resources.VariableHasNoType(constant.RawName));
                        else result = new TypedValue(constant.ResolvedType);
                        node = node.NextSibling(true);
                        return result;
                    }

                    // Members do not return at once; every member with this name is collected as
                    // an overload group. If a local, parameter or constant with the same name sits
                    // at a lower index, that match returns first and the collected members are
                    // dropped.
                    var member = context.Locals[i] as Member;
                    if (member != null && member.UpperName == identifierKey)
                    {
                        if (members == null) members = new MethodList();
                        members.AddItem(member);
                    }
                }

                // A name that matched one or more members is handled as a possibly overloaded
                // call; an argument list may follow the name.
                if (members != null)
                {
                    var nameNode = node;
                    node = node.NextSibling(true);
                    // Points ResultContext at the first candidate before overload resolution; it
                    // is replaced after FindBestMatch, once the list has been narrowed.
                    if (context.First.Node == nameNode && members.Count > 0) context.ResultContext = members.ItemAt(0);
                    // Overload lists are gathered only when the caller supplied context.Overloads.
                    // It receives the node after the name, which is null when that node is not an
                    // argument list.
                    if (context.Overloads != null) CollectOverloads(context.Scope, context, null, null, node as ParseTree.ArgumentList, members, false);

                    var arguments = new CoreModel.ArgumentList();
                    var parameters = node as ParseTree.ArgumentList;
                    if (parameters != null)
                    {
                        // Each argument expression is evaluated in order. The first one that has
                        // no value, or whose value is invalid, stops resolution with an error at
                        // that argument.
                        for (var i = 0; i < parameters.Labels.Count; i++)
                        {
                            var value = GetValueFromNode(context, parameters.Labels[i].Expression);
                            if (value == null || value.ValueKind == CoreModel.ValueKind.Invalid) return new ErrorValue((SyntaxNode)parameters.Labels[i].Expression);
                            arguments.AddArgument().Value = value;
                        }
                        // Moves past the argument list, so the caller continues at whatever
                        // follows the call.
                        node = node.NextSibling(true);
                    }

                    // MatchContext is shared state and must point at this context before
                    // FindBestMatch reads it.
                    MatchContext.Owner = context;
                    // The member list is read after this call: an empty list means no overload
                    // fits the arguments, otherwise its first item is taken as the chosen
                    // overload.
                    FindBestMatch((CoreModel.SourceLocation)null, "", MatchContext, context.Scope, members, arguments);
                    if (members.Count == 0) return new ErrorValue(Resources.NoOverloadMatches(nameNode.GetString(false)));
                    if (context.First.Node == nameNode) context.ResultContext = members.ItemAt(0);
                    // The call's value is typed by the chosen overload's declared result type.
                    return new TypedValue(members.ItemAt(0).Result.Type);
                }

                // The Result keyword uses context.ResultType when one is set, otherwise the
                // current member's result type. That fallback casts Member to MethodSymbol.
                var tokenKind = node.Token.Kind;
                if (tokenKind == TokenKind.Result && context.Member != null)
                {
                    if (context.ResultType != null) type = context.ResultType;
                    else type = ((MethodSymbol)context.Member).Result.Type;
                    if (type == null) result = new ErrorValue(Resources.ResultHasNoType);
                    else result = new TypedValue(type);
                    if (context.First.Node == node) context.ResultContext = context.Member;
                    node = node.NextSibling(true);
                    return result;
                }
                // Self refers to the enclosing type. Inside a static member it becomes a class
                // reference, so only static members are reachable from it; elsewhere it is an
                // instance of that type.
                if (tokenKind == TokenKind.Self && context.Scope != null)
                {
                    if (context.First.Node == node) context.ResultContext = context.Scope;
                    if (context.Member != null && ((TypedSymbol)context.Member).IsStatic) result = new ClassReference((TypeOwner)null, context.Scope);
                    else result = new TypedValue(context.Scope);
                    node = node.NextSibling(true);
                    return result;
                }

                // Searches the enclosing type and then each parent type. Found returns the value
                // that was built, and Failed ends the search. Any other outcome means the name was
                // not found at that level, so the next parent is tried.
                type = context.Scope;
                SyntaxNode nameNode0 = node;
                while (type != null)
                {
                    // The lookup is told whether the current member is static, and it gets the
                    // argument list that directly follows the name, if there is one.
                    switch (LookupWithInterfaces(context, ref previousResult, context.Member != null && ((TypedSymbol)context.Member).IsStatic, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                    {
                        // If the lookup already produced an ErrorValue, its more specific message
                        // is kept; otherwise the error points at the name itself.
                        case LookupOutcome.Failed: return previousResult is ErrorValue ? previousResult : new ErrorValue(nameNode0);
                        case LookupOutcome.Found: return previousResult;
                    }
                    // A lookup that found nothing leaves the name where it was.
                    node = nameNode0;
                    type = type.ParentType;
                }

                // The search list depends on context.IncludeImplementationUses. It is scanned from
                // the end, so a unit listed later takes priority over one listed earlier.
                List<string> list = !context.IncludeImplementationUses ? context.Document.SearchList : context.Document.InternalSearchList;
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    // Each unit is tried twice: first as a unit type, then as the type named by
                    // the unit name plus the __GLOBAL suffix.
                    type = GetOrAddUnit(list[i], false);
                    if (type != null)
                    {
                        switch (LookupWithInterfaces(context, ref previousResult, true, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                        {
                            // Unlike the scope search, a failure here always reports an error at
                            // the current node.
                            case LookupOutcome.Failed: return new ErrorValue(node);
                            case LookupOutcome.Found: return previousResult;
                        }
                    }

                    type = FindType(list[i] + ".__GLOBAL");
                    if (type != null)
                    {
                        switch (LookupWithInterfaces(context, ref previousResult, true, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                        {
                            case LookupOutcome.Failed: return new ErrorValue(node);
                            case LookupOutcome.Found: return previousResult;
                        }
                    }
                }

                // A name that extends the document's own namespace is qualified with it. For a
                // document namespace "A.B" and the key "C", the check is on "A.B.C". The key takes
                // the namespace prefix while the display text takes the document's SourceText.
                if (IsKnownNamespace(context.Document.Namespace + "." + identifierKey))
                {
                    identifierKey = context.Document.Namespace + "." + identifierKey;
                    identifierText = context.Document.SourceText + "." + identifierText;
                }

                // Consumes a dotted namespace path one segment at a time. Each pass either returns
                // a result or extends the key with the next segment and checks again.
                while (true)
                {
                    var nextNode = node.NextSibling(true);
                    if (IsKnownNamespace(identifierKey))
                    {
                        if (context.First != null && node == context.First.Node) context.ResultNamespace = new NamespaceScope(identifierKey);

                        // if we found a namespace, and there's not something after us, ERROR
                        node = nextNode;
                        // A namespace on its own is not a value, so it must be followed by a
                        // member qualification node; otherwise the name is reported as unknown.
                        if (node == null || (node.NodeType != MessageCode.MemberQualification &&
                             node.NodeType != MessageCode.MemberQualificationBlockStart)) return new ErrorValue(Resources.UnknownIdentifier(identifierText));

                        nextNode = node.NextSibling(true);
                        if (context.First != null && node == context.First.Node) context.ResultNamespace = new NamespaceScope(identifierKey);
                        node = nextNode;

                        if (node == null) return new ErrorValue(Resources.UnknownIdentifier(identifierText));
                        nextNode = node.NextSibling(true);
                        // After the dot, only an identifier or name can continue the path; any
                        // other node gives an unknown-identifier error.
                        if (node is Identifier || node is NameNode)
                        {
                            // For this one namespace key, the next segment is resolved as an
                            // intrinsic, not through unit lookup.
                            if (identifierKey == "BRANOMEX.PRIRARA.SYSTEM")
                            {
                                nextNode = node.NextSibling(true);
                                if (ResolveIntrinsic(context, ref previousResult, CoreModel.Helpers.ToUpperFast(node.Token.Text), ref node, nextNode as ParseTree.ArgumentList) == LookupOutcome.Found) return previousResult;
                                if (previousResult is ErrorValue) return previousResult;
                                return new ErrorValue(node);
                            }
                        }
                        else return new ErrorValue(Resources.UnknownIdentifier(identifierText));

                        // The full path so far is tried as a unit name and then as its __GLOBAL
                        // type, looking for the next segment as a member of it.
                        type = GetOrAddUnit(identifierKey, false);
                        if (type != null)
                        {
                            switch (LookupWithInterfaces(context, ref previousResult, true, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                            {
                                case LookupOutcome.Failed: return new ErrorValue(node);
                                case LookupOutcome.Found: return previousResult;
                            }
                        }

                        type = FindType(identifierKey + ".__GLOBAL");
                        if (type != null)
                        {
                            switch (LookupWithInterfaces(context, ref previousResult, true, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                            {
                                case LookupOutcome.Failed: return new ErrorValue(node);
                                case LookupOutcome.Found: return previousResult;
                            }
                        }

                        // Nothing matched, so the segment joins the path. For example, key "SYS"
                        // with the next name "io" becomes "SYS.IO", and the next pass checks
                        // whether that is a namespace.
                        identifierText = identifierText + "." + node.Token.Text;
                        identifierKey = identifierKey + "." + CoreModel.Helpers.ToUpperFast(node.Token.Text);
                    }
                    else
                    {
                        // The key is not a namespace, so it may name a generic type, a plain type
                        // or an intrinsic.
                        var genericInstance = nextNode as ParseTree.GenericArgumentsNode;
                        if (genericInstance != null)
                        {
                            if (genericInstance.Keyword != null)
                            {
                                // The keyword form looks up the name with a backtick and the
                                // keyword's text appended.
                                type = FindType((Member)context.Member, context.Scope, context.Document, identifierKey + "`" + genericInstance.Keyword.Token.Text);
                                if (type != null)
                                {
                                    if (context.First.Node == node) context.ResultContext = type;
                                    result = new ClassReference((TypeOwner)null, type);
                                    node = nextNode.NextSibling(true);
                                    return result;
                                }
                            }
                            else
                            {
                                // A generic type is found by its arity. For a key "MAP" with two
                                // type arguments, the lookup is "MAP`2".
                                type = FindType((Member)context.Member, context.Scope, context.Document, identifierKey + "`" + genericInstance.Units.Count);
                                if (type != null)
                                {
                                    var tempElements = new TypeReference[genericInstance.Units.Count];

                                    for (var i = 0; i < genericInstance.Units.Count; i++)
                                    {
                                        // Each type argument must resolve. The first that does not
                                        // returns an error at its type node, and node is moved
                                        // only one sibling forward.
                                        tempElements[i] = FindType((Member)context.Member, context.Scope, context.Document, genericInstance.Units[i].TypeNode);
                                        if (tempElements[i] == null)
                                        {
                                            result = new ErrorValue((SyntaxNode)genericInstance.Units[i].TypeNode);
                                            node = node.NextSibling(true);
                                            return result;
                                        }
                                    }

                                    if (context.First.Node == node) context.ResultContext = type;
                                    // The generic definition is stored in ResultContext first;
                                    // only then are the resolved type arguments substituted to
                                    // give the concrete type returned.
                                    type = base.UseGenericsToConcretize(type, tempElements);
                                    result = new ClassReference((TypeOwner)null, type);
                                    // Skips both the name and its generic-argument node.
                                    node = nextNode.NextSibling(true);
                                    return result;
                                }
                            }
                        }

                        // The plain key is tried as a type; a type name used as a value becomes a
                        // class reference for static access.
                        type = FindType((Member)context.Member, context.Scope, context.Document, identifierKey);
                        if (type != null)
                        {
                            if (context.First.Node == node) context.ResultContext = type;
                            result = new ClassReference((TypeOwner)null, type);
                            node = node.NextSibling(true);
                            return result;
                        }

                        switch (ResolveIntrinsic(context, ref previousResult, identifierKey, ref node, nextNode as ParseTree.ArgumentList))
                        {
                            case LookupOutcome.Failed:
                                // An ErrorValue already produced by the intrinsic lookup carries a
                                // more specific message, so it is returned as it is.
                                if (previousResult is ErrorValue) return previousResult;
                                return new ErrorValue(node);
                            case LookupOutcome.Found:
                                return previousResult;
                            // Any outcome other than Failed or Found means no intrinsic has this
                            // name either, so the name is unknown.
                            default:
                                return new ErrorValue(Resources.UnknownIdentifier(identifierText));
                        }
                    }
                }
            }

            // For a class reference, members are looked up on the referenced type itself. For any
            // other value, they are looked up on the value's type.
            var isClassReference = previousResult.ValueKind == CoreModel.ValueKind.ClassReference;
            type = !isClassReference ? base.GetTypeOf((DisplayContext)null, previousResult) : (previousResult as ClassReference).ReferencedType;
            // The type variable walks up the parent chain below, so the starting type is kept for
            // the extension-method lookup.
            var originalType = type;
            if (node.NodeType == MessageCode.Identifier || node.NodeType == MessageCode.Name)
            {
                identifierText = node.Token.Text;
                identifierKey = CoreModel.Helpers.ToUpperFast(identifierText);
                // Interfaces and compiler directives are searched through CheckSearchLists instead
                // of a walk up the parent chain.
                if (type != null && (type.IsInterface || type is CompilerDirective))
                {
                    switch (CheckSearchLists(context, ref previousResult, isClassReference, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                    {
                        case LookupOutcome.Failed: return new ErrorValue(node);
                        case LookupOutcome.Found: return previousResult;
                    }
                }
                else
                {
                    while (type != null)
                    {
                        switch (LookupWithInterfaces(context, ref previousResult, isClassReference, type, identifierKey, ref node, node.NextSibling(true) as ParseTree.ArgumentList))
                        {
                            case LookupOutcome.Failed: return new ErrorValue(node);
                            case LookupOutcome.Found: return previousResult;
                        }
                        type = type.ParentType;
                    }
                }

                // Extension methods are the fallback when no member of the type or its parents
                // matches, and they require a document symbol table.
                var symbolTable = context.Document != null ? context.Document.GetSymbolTable(true) : null;
                if (symbolTable != null)
                {
                    var members = new MethodList();
                    context.Document.GetSymbolTable(true).FindExtensionMethods(originalType, identifierKey, members);
                    // Optional generic arguments may come between the method name and its argument
                    // list, so the argument list is looked for after them.
                    var genericInstance = node.NextSibling(true) as ParseTree.GenericArgumentsNode;
                    if (genericInstance != null) node = genericInstance;
                    var parameters = node.NextSibling(true) as ParseTree.ArgumentList;
                    if (members.Count > 0)
                    {
                        var arguments = new CoreModel.ArgumentList();
                        // The receiver value is passed as the first argument, ahead of the
                        // explicit ones.
                        arguments.AddArgument().Value = previousResult;
                        if (genericInstance != null)
                        {
                            var genericArguments = new List<TypeReference>();
                            CoreModel.ExpressionNode failure = null;
                            for (var i = 0; i < genericInstance.Units.Count; i++)
                            {
                                // Every type argument is resolved and kept in order, in the same
                                // positions as the generic units.
                                genericArguments.Add(FindType((Member)context.Member, context.Scope, context.Document, genericInstance.Units[i].TypeNode));
                                // The loop goes on after a failure, so the ErrorValue returned is the
                                // one for the last type argument that did not resolve.
                                if (genericArguments[i] == null) failure = new ErrorValue((SyntaxNode)genericInstance.Units[i].TypeNode);
                            }
                            if (failure != null) return failure;
                            // Overload lists are collected with the generic arguments when
                            // generics are present, so candidates can be shown with them.
                            if (context.Overloads != null) CollectOverloads(originalType, context, genericInstance, genericArguments, parameters, members, true);
                            arguments.GenericArguments = genericArguments;
                            node = node.NextSibling(true);
                        }
                        else if (context.Overloads != null) CollectOverloads(originalType, context, null, null, parameters, members, true);

                        if (parameters != null)
                        {
                            for (var i = 0; i < parameters.Labels.Count; i++)
                            {
                                var value = GetValueFromNode(context, parameters.Labels[i].Expression);
                                if (value == null || value.ValueKind == CoreModel.ValueKind.Invalid) return new ErrorValue((SyntaxNode)parameters.Labels[i].Expression);
                                arguments.AddArgument().Value = value;
                            }
                        }

                        MatchContext.Owner = context;
                        FindBestMatch((CoreModel.SourceLocation)null, identifierKey, MatchContext, type, members, arguments);
                        // Only a single remaining candidate counts as a match. An empty or still
                        // ambiguous list falls through to the not-a-member error.
                        if (members.Count == 1)
                        {
                            if (context.First.Node == node) context.ResultContext = members.ItemAt(0);
                            node = parameters == null ? node.NextSibling(true) : parameters.NextSibling(true);
                            // The method's declared result type is resolved against the receiver
                            // type and any generic arguments.
                            return new TypedValue(base.ResolveMethodResultType(type, arguments.GenericArguments, members.ItemAt(0).Result.Type));
                        }
                    }
                }

                // The error message depends on whether the member was looked up statically on a
                // class reference or on an instance value; this error is returned at the end of
                // the method.
                if (previousResult is ClassReference) result = new ErrorValue(Resources.IsNotAClassMember(OverloadResolver.GetTypeName((previousResult as ClassReference).ReferencedType), identifierText));
                else result = new ErrorValue(Resources.IsNotAMember(OverloadResolver.GetTypeName(base.GetTypeOf((DisplayContext)null, previousResult)), identifierText));
            }
            else if (node.NodeType == MessageCode.ParensValue)
            {
                // Each argument expression is evaluated and its value discarded; these values do
                // not affect the result.
                for (var i = 0; i < (node as ParseTree.ArgumentList).Labels.Count; i++)
                {
                    GetValueFromNode(context, (node as ParseTree.ArgumentList).Labels[i].Expression);
                }

                // Calling a delegate value gives the result type of its INVOKE method. Zero
                // candidates, or more than one, give an error at the node after the parentheses.
                if (type != null && type.IsDelegate)
                {
                    var members = new MethodList();
                    type.GetMethods(TypeFindMethodsMask.None, "INVOKE", members);
                    node = node.NextSibling(true);
                    if (members.Count != 1) return new ErrorValue(node);
                    type = base.ResolveMethodResultType(type, members.ItemAt(0).Result.Type);
                    return new TypedValue(type);
                }

                // A class reference followed by parentheses yields an instance of the referenced
                // type.
                if (previousResult.ValueKind == CoreModel.ValueKind.ClassReference)
                {
                    result = new TypedValue((previousResult as ClassReference).ReferencedType);
                    node = node.NextSibling(true);
                    return result;
                }
                result = new ErrorValue(node);
            }
            else if (node.NodeType == MessageCode.BracketedValue)
            {
                // Indexing an array gives its element type (SubType). The index expressions are
                // evaluated, but neither their count nor their types are checked.
                if (type != null && type.IsArray)
                {
                    for (var i = 0; i < (node as ValueParams).Params.Count; i++)
                    {
                        GetValueFromNode(context, (node as ValueParams).Params[i] as ParseNode);
                    }
                    result = new TypedValue(type.SubType);
                    node = node.NextSibling(true);
                    return result;
                }

                if (type != null)
                {
                    // For types other than arrays, brackets are treated as access to the type's
                    // default property, when it has one with a non-empty name.
                    var typeDefaultProperty = type.GetDefaultPropertyName();
                    if (typeDefaultProperty != null && typeDefaultProperty.Length > 0)
                    {
                        typeDefaultProperty = CoreModel.Helpers.ToUpperFast(typeDefaultProperty);
                        if (type.IsInterface || type is CompilerDirective)
                        {
                            // No argument list is passed to this lookup, because the bracket node
                            // is not an argument list.
                            if (CheckSearchLists(context, ref previousResult, isClassReference, type, typeDefaultProperty, ref node, null) == LookupOutcome.Failed) return new ErrorValue(node);
                            return previousResult;
                        }

                        while (type != null)
                        {
                            switch (LookupWithInterfaces(context, ref previousResult, isClassReference, type, typeDefaultProperty, ref node, null))
                            {
                                case LookupOutcome.Failed: return new ErrorValue(node);
                                case LookupOutcome.Found: return previousResult;
                            }
                            type = type.ParentType;
                        }
                        // If no type in the parent chain reports Found or Failed, the earlier
                        // value is returned unchanged.
                        return previousResult;
                    }
                }
                result = new ErrorValue(node);
            }
            else result = new ErrorValue(node);
            // This is the single exit for the error results built in the branches above.
            return result;
        }
    }
}
