/*
 * Supports code completion in four ways. It checks whether a lambda fits a delegate type by
 * binding its parameters as temporary locals in the SymbolContext and resolving its body. It fills
 * completion lists with the members of a type, its parent types and interfaces, and with extension
 * methods from the document's symbol table. It also resolves symbol info for a parse node and
 * infers the expected type of the expression being completed. The SymbolContext is shared and
 * changed along the way: locals, scope, ExpectedType, ExpectedName and IsResolving are set, and
 * IsLambdaCompatible undoes its locals and scope on every path after adding them.
 */
namespace CodeCompletion;

using System;
using System.Collections.Generic;

using ParseTree;
using CoreModel;
using Tokens;

public partial class CodeCompletionProvider : OverloadResolver
{

    /// <summary>
    /// Returns whether the lambda can convert to delegateType. Its parameters are added to
    /// context.Locals and the scope is entered. The body's type is then compared with Invoke's
    /// return type, and both changes are undone before any later return.
    /// </summary>
    internal bool IsLambdaCompatible(SymbolContext context, TypeReference delegateType, TypeReference contextType, LambdaNode lambda, IList<TypeReference> typeArguments)
    {
        // When TargetType is compatible with a generic delegate instance, the delegate's first
        // type argument is checked in place of the delegate.
        if (TargetType != null && TargetType.IsCompatibleWith(delegateType, (IList<TypeReference>)null) && delegateType is GenericInstance) delegateType = ((GenericInstance)delegateType).TypeArguments[0];
        if (!delegateType.IsDelegate)
            return false;
        // These early exits happen before any local is added, so there is nothing to undo.
        if (context == null) return false;
        bool result;
        LocalVariable single;
        LocalVariable[] locals = null;
        MethodList invokeMethods = new MethodList();
        // Members are looked up by their upper-case key. A delegate with no Invoke, or with
        // several overloads, is rejected.
        delegateType.GetMethods(TypeFindMethodsMask.All, "INVOKE", invokeMethods);
        if (invokeMethods.Count != 1) return false;
        Member invoke = invokeMethods.GetMember(0);
        ExpressionNode bodyResult;
        TypeReference bodyType, returnType;
        LambdaSignature signature;
        int i;
        // Named parameter lists read Invoke's first parameter type, instantiated first for the
        // delegate and then for contextType with typeArguments. Only when that type is a
        // LambdaSignature does each of its members become a local; otherwise locals stays null.
        if (lambda.Parameters.IsNamed)
        {
            signature = InstantiateGenerics(contextType, typeArguments, InstantiateGenerics(delegateType, ((IMethod)invoke).GetParameter(0).Type)) as LambdaSignature;
            if (signature != null)
            {
                locals = new LocalVariable[signature.Members.Length];
                for (i = 0; i < locals.Length; i++)
                {
                    locals[i] = new LocalVariable(this, context, signature.Members[i].Name, InstantiateGenerics(contextType, typeArguments, InstantiateGenerics(delegateType, signature.Members[i].Type)));
                    context.Locals.Add((IEntity)locals[i]);
                }
            }
        }
        else
        {
            // A single unnamed parameter becomes one local, typed by Invoke's first parameter.
            single = new LocalVariable(this, context, lambda.Parameters.Name, InstantiateGenerics(contextType, typeArguments, InstantiateGenerics(delegateType, ((IMethod)invoke).GetParameter(0).Type)));
            context.Locals.Add((IEntity)single);
            locals = new LocalVariable[] { single };
        }
        ParseNode body = lambda.Body;
        SyntaxNode scope;
        if (body != null) scope = body.Parent; else
        {
            scope = null;
        }
        SetScope(context, scope, true);
        // A two-parameter lambda is not resolved. Its result is a signature pairing the two names
        // with Invoke's first and second parameter types.
        if (lambda.Kind == LambdaKind.TwoParameters)
        {
            string[] names = new string[] { lambda.Parameters.Name, lambda.SecondParameterName };
            bodyResult = new TypeValue(new LambdaSignature(context, this, names, new TypeReference[] { InstantiateGenerics(contextType, typeArguments, InstantiateGenerics(delegateType, ((IMethod)invoke).GetParameter(0).Type)), InstantiateGenerics(contextType, typeArguments, InstantiateGenerics(delegateType, ((IMethod)invoke).GetParameter(1).Type)) }));
        }
        else
        {
            bodyResult = ResolveExpressionType(context, lambda.Body);
            // On a failed or error result, the scope and locals are undone exactly as on the
            // normal exit before returning false.
            if (bodyResult == null || bodyResult.ValueKind == ValueKind.Error)
            {
                SetScope(context, lambda.Body, false);
                if (locals != null)
                {
                    // Locals are removed in reverse order of addition.
                    for (i = locals.Length - 1; i >= 0; i--)
                        context.Locals.Remove((IEntity)locals[i]);
                }
                return false;
            }
        }
        string typeName = lambda.TypeName;
        int typeNameLength;
        if (typeName != null)
            typeNameLength = typeName.Length;
        else
            typeNameLength = 0;
        // A non-empty declared type name swaps the body result for a signature with that name
        // appended as its last entry.
        if (typeNameLength > 0) bodyResult = CreateLambdaResult(context, lambda.Parameters, locals, lambda.TypeName, bodyResult);
        bodyType = GetArgumentType((DisplayContext)null, bodyResult);
        returnType = InstantiateGenerics(delegateType, ((IMethod)invoke).ReturnParameter.Type);
        // A nullable Boolean body is accepted for a Boolean return. Every other pair goes through
        // IsAssignable with the caller's type arguments.
        if (bodyType != null && bodyType.IsNullable && bodyType.GetGenInstParam(0) == FBooleanTypeDef && returnType == FBooleanTypeDef) result = true; else result = IsAssignable(returnType, bodyType, typeArguments);
        SetScope(context, lambda.Body, false);
        if (locals != null)
        {
            for (i = locals.Length - 1; i >= 0; i--)
                context.Locals.Remove((IEntity)locals[i]);
        }
        return result;
    }

    /// <summary>
    /// Adds accessible members of the type and of each parent type to the list, keeping only static
    /// or only instance members. In static mode it also adds accessible nested types.
    /// </summary>
    /// <summary>
    /// The name a list shows for a type: the name as declared (the model's Name is the upper-case
    /// lookup key), else the key.
    /// </summary>
    internal static string ShownName(TypeReference type)
    {
        return type.NameWithCase ?? type.Name;
    }

    /// <summary>
    /// Walks from the given type up the ParentType chain and adds each member whose static flag
    /// equals staticOnly and whose access is allowed from the current scope. In static mode it also
    /// adds accessible nested types. Interfaces and enums stop the walk early.
    /// </summary>
    internal void AddMembers(SymbolContext context, TypeReference type, TypeReference ownerType, bool staticOnly, BranoMex.Prirara.CodeModel.IDEListItemCollection items, bool sorted = true)
    {
        MemberEntry[] members = null;
        // An alias (Integer for Int32) lists its target's members.
        type = UnwrapLink(type);
        // A nullable type lists the members of its underlying type argument.
        if (type is NullableType) type = ((GenericInstance)(type as NullableType)).TypeArguments[0];
        // A FutureType lists the members of its first generic argument.
        if (type is FutureType) type = type.GetGenInstParam(0);
        while (type != null)
        {
            // The access level is recomputed for each type in the chain, so base-type members are
            // filtered relative to that base.
            TypeFindMethodsMask access = SymbolContext.GetAccessLevel(context.Scope, context.Document, type);
            type.GetMembers(ref members);
            // In instance mode an enum also gets its static members by recursion. That recursion
            // returns at the enum check below without walking parents.
            if (type.IsEnum && !staticOnly) AddMembers(context, type, ownerType, true, items, sorted);
            int count;
            if (members != null)
                count = members.Length;
            else
                count = 0;
            for (int i = 0; i < count; i++)
            {
                MemberEntry member = members[i];
                // Skips empty entries, constructors and special-name methods (accessors, operators).
                if (member.Kind == MemberEntryKind.None || member.Kind == MemberEntryKind.Constructor || (member.Kind == MemberEntryKind.Method && (member.Entity as Member).IsConstructor)) continue;
                if (member.Entity is MethodSymbol && ((MethodSymbol)member.Entity).IsSpecialName) continue;
                if (!CoreModel.Helpers.IsAccessible(member.Access, access)) continue;
                // Instance mode keeps only instance members and static mode keeps only statics, so
                // no member appears in both lists.
                if (member.IsStatic == staticOnly)
                {
                    // The MemberInfo is cached in the entity's Tag and reused on later calls. It
                    // keeps the ownerType from the call that created it.
                    ParseTree.MemberInfo item = ((IEntity)member.Entity).Tag as ParseTree.MemberInfo;
                    if (item == null)
                    {
                        item = new ParseTree.MemberInfo(ownerType, member, type, this, false);
                        ((IEntity)member.Entity).Tag = item;
                    }
                    items.Add(item, sorted);
                }
            }
            if (staticOnly)
            {
                TypeReference[] nestedTypes = type.GetNestedClasses();
                if (nestedTypes != null)
                {
                    for (int i = 0; i < nestedTypes.Length; i++)
                    {
                        TypeReference nestedType = nestedTypes[i];
                        if (!CoreModel.Helpers.IsAccessible(nestedType.NestedAccess, access)) continue;
                        int visibilityOffset;
                        // The offset is added to the kind's Public operator below, so 0 selects
                        // the Public variant itself. Values 1 and 2 give 1, 0 gives 3, 3 and 4
                        // give 2, and anything else gives 0.
                        switch ((int)nestedType.NestedAccess)
                        {
                            case 1:
                            case 2:
                                visibilityOffset = 1;
                                break;
                            case 0:
                                visibilityOffset = 3;
                                break;
                            case 3:
                            case 4:
                                visibilityOffset = 2;
                                break;
                            default:
                                visibilityOffset = 0;
                                break;
                        }
                        // A nested type is listed by its own name (its NameWithCase is its full name).
                        string name = ShownName(nestedType);
                        // Only the text after the last dot is kept.
                        name = name.Substring(name.LastIndexOf('.') + 1);
                        // A backtick marks a generic name. The nested type's generic parameters
                        // begin with the outer type's, so those are skipped. For an outer type
                        // with one parameter and "Inner`1" holding two parameters in all,
                        // outerCount is 1 and lastArgument is 0, so only parameter 1 is shown,
                        // giving "Inner<U>".
                        if (name.IndexOf('`') >= 0)
                        {
                            name = name.Substring(0, name.IndexOf('`')) + "<";
                            int outerCount = type.GenericParameterCount;
                            if (type is GenericInstance) outerCount = ((GenericInstance)type).TypeArguments.Count;
                            int lastArgument = nestedType.GenericParameterCount - outerCount - 1;
                            for (int k = 0; k <= lastArgument; k++)
                            {
                                if (k != 0) name += ",";
                                name += ShownName((TypeReference)nestedType.GetGenericParameter(outerCount + k));
                            }
                            name += ">";
                        }
                        // Nested types are added unsorted whatever the sorted argument says.
                        if (nestedType.IsEnum) items.Add(new ParseTree.TyperefMessage((Operator)((int)Operator.EnumPublic + visibilityOffset), name, this, nestedType), false);
                        else if (nestedType.IsValueType) items.Add(new ParseTree.TyperefMessage((Operator)((int)Operator.RecordPublic + visibilityOffset), name, this, nestedType), false);
                        else if (nestedType.IsInterface) items.Add(new ParseTree.TyperefMessage((Operator)((int)Operator.InterfacePublic + visibilityOffset), name, this, nestedType), false);
                        else items.Add(new ParseTree.TyperefMessage((Operator)((int)Operator.ClassPublic + visibilityOffset), name, this, nestedType), false);
                    }
                }
                // A static listing of an enum ends here, without visiting its parent types.
                if (type.IsEnum) return;
            }
            // Base interfaces are always listed in instance mode, even in a static listing. An
            // interface then stops the walk, while a CompilerDirective goes on to its ParentType.
            if (type.IsInterface || type is CompilerDirective)
            {
                TypeReference[] interfaces = type.Interfaces;
                if (interfaces != null)
                {
                    for (int i = 0; i < interfaces.Length; i++)
                    {
                        AddMembers(context, interfaces[i], ownerType, false, items, sorted);
                    }
                }
                if (type.IsInterface) return;
            }
            type = type.ParentType;
        }
    }

    /// <summary>
    /// Builds a TypeValue whose LambdaSignature lists the locals' names and types followed by
    /// typeName paired with the body's type. Errors are stored in parameters.Value and null is
    /// returned.
    /// </summary>
    internal ExpressionNode CreateLambdaResult(SymbolContext context, LambdaParameterList parameters, LocalVariable[] locals, string typeName, ExpressionNode bodyResult)
    {
        ExpressionNode result = null;
        // An error or missing body result is recorded on the parameter list instead of being
        // wrapped.
        if (bodyResult == null || bodyResult.ValueKind == ValueKind.Error)
        {
            parameters.Value = bodyResult;
            return result;
        }
        TypeReference resultType = GetArgumentType((DisplayContext)null, bodyResult);
        if (resultType == null)
        {
            parameters.Value = new ErrorValue("Invalid type");
            return result;
        }
        int count;
        if (locals != null)
            count = locals.Length;
        else
            count = 0;
        // Both arrays hold one slot more than the locals. For local x of Int32, typeName "R" and a
        // String body, names are [x, R] and types are [Int32, String].
        string[] names = new string[count + 1];
        TypeReference[] types = new TypeReference[count + 1];
        for (int i = 0; i < count; i++)
        {
            names[i] = locals[i].Name;
            types[i] = locals[i].Type;
        }
        names[names.Length - 1] = typeName;
        types[types.Length - 1] = resultType;
        LambdaSignature signature = new LambdaSignature(context, this, names, types);
        return new TypeValue(signature);
    }

    /// <summary>
    /// Resolves the node's expression and returns its SymbolInfo. When context is null, a fresh
    /// context is built from document and scope.
    /// </summary>
    internal SymbolInfo GetSymbolInfo(SymbolContext context, CodeDocument document, TypeReference scope, ParseNode node)
    {
        if (context == null)
        {
            context = new SymbolContext();
            context.Document = document;
            context.Scope = scope;
        }
        // IsResolving is true only while resolution runs. Because the catch swallows every
        // exception, the flag is always reset afterwards.
        context.IsResolving = true;
        SymbolInfo result = default(SymbolInfo);
        try
        {
            ExpressionNode resolved = ResolveExpressionType(context, node);
            // An unresolved result yields a new SymbolInfo with Kind 0. A SymbolResult yields its
            // own Info, and any other result yields a new SymbolInfo.
            if (resolved is UnresolvedResult)
            {
                result = new SymbolInfo();
                result.Kind = 0;
            }
            else
            if (resolved is SymbolResult) result = ((SymbolResult)resolved).Info; else result = new SymbolInfo();
        }
        catch
        {
        }
        // If resolution threw, result is still its initial default(SymbolInfo).
        context.IsResolving = false;
        return result;
    }

    /// <summary>
    /// Adds the extension methods that the document's symbol table finds for the type. Nothing
    /// happens when the type, the document or its symbol table is null.
    /// </summary>
    internal void AddExtensionMethods(SymbolContext context, TypeReference type, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
        bool hasSymbols;
        if (type != null)
        {
            CodeDocument document = context.Document;
            SymbolTable symbols;
            if (document != null) symbols = document.GetSymbolTable(true); else
            {
                symbols = null;
            }
            hasSymbols = !(symbols == null);
        }
        else hasSymbols = false;
        if (hasSymbols)
        {
            MethodList members = new MethodList();
            context.Document.GetSymbolTable(true).FindMembers(type, members);
            for (int i = 0; i < members.Count; i++)
            {
                Member member = members.GetMember(i);
                // Each found method is wrapped as a Method entry, keeping its own visibility and
                // static flag, with the receiver type as both owner and declaring type.
                MemberEntry entry = new MemberEntry(((IEntity)member).Visibility, MemberEntryKind.Method, ((IMemberEntity)member).IsStatic, false, (IMemberEntity)member);
                CompletionItem item = new ParseTree.MemberInfo(type, entry, type, this, true);
                // The item is added in sorted position only when BinSearch finds no equal item, so
                // a method already in the list is not added twice.
                CompletionItem existing = items.BinSearch(item);
                if (existing == null) items.Add(item, true);
            }
        }
    }

    /// <summary>
    /// Sets context.ExpectedType, and for plain statements also ExpectedName, from the nearest
    /// enclosing node. It leaves them unchanged when no handled node is found.
    /// </summary>
    internal void DetermineExpectedType(SymbolContext context, SyntaxNode node)
    {
        if (node != null)
        {
            // The walk begins at the parent, so the starting node is never examined. It stops at
            // null, at a Block, or at the first node that is not a ParseNode, and that node is the
            // one examined.
            node = node.Parent;
            while (true)
            {
                if (node == null || node.NodeType == MessageCode.Block || !(node is ParseNode))
                {
                    break;
                }
                node = node.Parent;
            }
            if (node == null) return;
            switch (node.NodeType)
            {
                // For an indexer declaration, the expected type is its declared type, resolved in
                // the current member and scope.
                case MessageCode.Value165:
                    context.ExpectedType = ResolveTypeNode((Member)context.Member, context.Scope, context.Document, ((IndexerDeclaration)node).Type);
                    break;
                case MessageCode.Value169:
                    {
                        Statement statement = (Statement)node;
                        TokenKind keyword = statement.Keyword;
                        if (keyword == TokenKind.None)
                        {
                            // A statement without a keyword takes the left side's type when both
                            // sides exist and either the caret is at or after the right side's
                            // start or the completed node is an identifier. ExpectedName joins the
                            // scope name with the left side's text.
                            if (statement.Left != null && statement.Right != null && (context.Caret.Token.GetStartPoint() >= statement.Right.GetStartPoint() || context.Node.NodeType == MessageCode.Identifier))
                            {
                                context.ExpectedType = ResolveExpressionType(context, statement.Left, null);
                                TypeReference scope = context.Scope;
                                string scopeName;
                                if (scope != null) scopeName = scope.Name; else
                                {
                                    scopeName = null;
                                }
                                context.ExpectedName = CombineName(scopeName, statement.Left.GetString(false));
                            }
                        }
                        else if (keyword == TokenKind.Var || keyword == TokenKind.Using || keyword == TokenKind.With)
                        {
                            // Var, Using and With pick the first item whose value ends at or after
                            // the completed node's start, and use that item's declared type.
                            for (int i = 0; i < statement.Items.Count; i++)
                            {
                                StatementItem item = statement.Items[i];
                                if (item.Value != null && item.Value.GetEndPoint(false) >= context.Node.GetStartPoint())
                                {
                                    context.ExpectedType = ResolveTypeNode((Member)context.Member, context.Scope, context.Document, item.Type);
                                    break;
                                }
                            }
                        }
                        else if (keyword == TokenKind.Exit || keyword == TokenKind.Yield)
                        {
                            // Exit and Yield expect the current member's return type, or null when
                            // there is no member or no return parameter.
                            ICodeElement member = context.Member;
                            ParameterSymbol returnParameter;
                            if (member != null) returnParameter = ((IMethod)member).ReturnParameter; else
                            {
                                returnParameter = null;
                            }
                            TypeReference expected;
                            if (returnParameter != null) expected = returnParameter.Type; else
                            {
                                expected = null;
                            }
                            context.ExpectedType = expected;
                        }
                    }
                    break;
                case MessageCode.PropertyDeclaration:
                    // Property and field declarations set the expected type only when a type is
                    // written.
                    if (((PropertyNode)node).Type != null) context.ExpectedType = ResolveTypeNode((Member)context.Member, context.Scope, context.Document, ((PropertyNode)node).Type);
                    break;
                case MessageCode.Value113:
                    if (((FieldNode)node).Type != null) context.ExpectedType = ResolveTypeNode((Member)context.Member, context.Scope, context.Document, ((FieldNode)node).Type);
                    break;
            }
        }
    }
}
