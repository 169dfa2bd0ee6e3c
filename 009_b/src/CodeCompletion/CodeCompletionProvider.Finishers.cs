/*
 * Holds the completion provider's finisher routines. Each one takes a SymbolContext, whose Link
 * describes a parse node and whose Link.Inner, InnerKind and InnerToken describe a child of it,
 * and adds keyword, member or name proposals to the IDEListItemCollection. The boolean result
 * tells whether the finisher handled the position. Several finishers move Context.Link to its
 * Inner or Next before calling FinishExpr, FinishMemberDecl or CollectCompletions, so the
 * SymbolContext is changed in place. Query-clause finishers end in FinishNestableQueryExpression
 * to offer the next clause keywords. Some positions are rejected by throwing
 * Parsing.InvalidContextException instead of returning.
 */
namespace CodeCompletion;

using System;
using System.Globalization;

using BranoMex.Prirara.CodeModel;
using ParseTree;
using CoreModel;
using Tokens;

public partial class CodeCompletionProvider : OverloadResolver
{
    /// <summary>
    /// Dispatches on the inner child of a declaration node. After an event token it proposes add_
    /// methods; after a name it completes that name. In a Value173 section it offers accessor
    /// keywords, after an accessor keyword it continues into FinishExpr, and at a modifier it
    /// offers the modifiers not yet present. With no inner child, or when no case matches, it
    /// returns false.
    /// </summary>
    internal bool FinishFileTypeGuideline(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.Inner != null) {
            // This case needs both an inner token node and that token being the event keyword; any
            // other token kind falls through to the later checks.
            if (Context.Link.Inner.Node.NodeType == MessageCode.Token && Context.Link.InnerToken == TokenKind.Event) {
                // An external node or a missing scope leaves no members to list, so the request is
                // rejected by throwing rather than by returning an empty list.
                if ((Context.Link.Node as ParseTree.DisplayNodeBase).IsExternal || Context.Scope == null) throw new Parsing.InvalidContextException("");
                MethodList members = new MethodList();
                // LookupFlags.Inherited makes the collected list include members inherited by the
                // scope, not only the ones it declares.
                CollectMembers(Context.Scope, members, LookupFlags.Inherited, true, false);
                // Walks from the last collected member to the first, so proposals are added in the
                // reverse of collection order.
                for (int i = members.Count - 1; i >= 0; i--) {
                    Member member = members.Get(i);
                    string upperName = ((NamedMember)member).UpperName;
                    // Only methods whose upper-cased name starts with ADD_ and that take exactly
                    // one parameter qualify, e.g. ADD_CLICK(handler). The casts here and below
                    // assume every collected member is a NamedMember, MethodMember and TypeMember.
                    if (!upperName.StartsWith("ADD_", StringComparison.InvariantCulture) || ((MethodMember)member).ParameterCount != 1) continue;
                    string text = "";
                    // When the upper-cased name is a registered keyword, the proposal text starts
                    // with & before the name.
                    if (KeywordRegistry.Keywords.ContainsKey(upperName)) text = "&";
                    text = string.Concat(text, ((NamedMember)member).Name, ": ");
                    // Builds "Name: Type", with the parameter type formatted relative to the
                    // context; e.g. add_Click with an EventHandler parameter gives "add_Click:
                    // EventHandler".
                    text = text + FormatContextTypeName(Context, ((MethodMember)member).GetParameter(0).Type);
                    // Interface members end in a bare ";". Abstract and other members end in ";
                    // override;" and are told apart only by their Operator kind (AbstractMember
                    // versus Value30).
                    if (((TypeMember)member).DeclaringType.IsInterface) Proposals.Add(new CompletionItem2(Operator.InterfaceMember, text + ";", ""), false);
                    else if (member.IsAbstract) Proposals.Add(new CompletionItem2(Operator.AbstractMember, text + "; override;", ""), false);
                    else Proposals.Add(new CompletionItem2(Operator.Value30, text + "; override;", ""), false);
                }
                // Returns true even when no ADD_ method matched, so an empty list counts as the
                // answer.
                return true;
            }

            // The caret is on the declaration's own name, where nothing can be proposed, so this
            // is an invalid context.
            if (Context.Link.Inner.Node == (Context.Link.Node as ParseTree.DisplayNodeBase).Name) throw new Parsing.InvalidContextException("");
            // After a name node, the text of that node is used as the prefix for name completion.
            if (Context.Link.Inner.Node.NodeType == MessageCode.Name) return CollectCompletions(Context, GetNodeText(Context, Context.Link.Inner.Node, true), Proposals);
            // Set before every remaining case, including the modifier case and the final return
            // false.
            Proposals.NonExclusive = true;
            // Inside a Value173 child, the four accessor keywords are offered and nothing else.
            if (Context.Link.InnerKind == MessageCode.Value173) {
                Proposals.Add(new CompletionItem2(Operator.Keyword, "add", ""), false);
                Proposals.Add(new CompletionItem2(Operator.Keyword, "remove", ""), false);
                Proposals.Add(new CompletionItem2(Operator.Keyword, "delegate", ""), false);
                Proposals.Add(new CompletionItem2(Operator.Keyword, "raise", ""), false);
                return true;
            }
            // LAToken is only assigned on the token branch; isAccessor is false otherwise, so
            // LAToken is never read unassigned.
            TokenKind LAToken;
            bool isAccessor;
            if (Context.Link.Inner.Node.NodeType == MessageCode.Token) {
                LAToken = Context.Link.InnerToken;
                isAccessor = LAToken == TokenKind.Delegate || LAToken == TokenKind.Add || LAToken == TokenKind.Remove;
            } else isAccessor = false;
            // After "add" only "remove" is added; after "delegate" or "remove" only "raise" is
            // added. Then Link moves to the inner link and FinishExpr adds its own proposals, e.g.
            // after "add" the list is "remove" plus FinishExpr's results.
            if (isAccessor) {
                if (Context.Link.InnerToken == TokenKind.Add) Proposals.Add(new CompletionItem2(Operator.Keyword, "remove", ""), false);
                LAToken = Context.Link.InnerToken;
                if (LAToken == TokenKind.Delegate || LAToken == TokenKind.Remove) Proposals.Add(new CompletionItem2(Operator.Keyword, "raise", ""), false);
                // The reassignment is visible to the caller, because Context is shared.
                Context.Link = Context.Link.Inner;
                return FinishExpr(Context, Proposals);
            }
            // Modifier positions read the modifiers already on the node so that none is proposed
            // twice.
            if (Context.Link.Inner.Kind == MessageCode.Modifier || Context.Link.Inner.Kind == MessageCode.ModifierList) {
                ParseTree.DisplayNodeBase TD = Context.Link.Node as ParseTree.DisplayNodeBase;
                if (!TD.HasModifier(TokenKind.Reintroduce)) Proposals.Add(new CompletionItem2(Operator.Keyword, "reintroduce", ""), false);
                if (!TD.HasModifier(TokenKind.Implements)) Proposals.Add(new CompletionItem2(Operator.Keyword, "implements", ""), false);
                // virtual, override and abstract are offered together, and only when none of
                // virtual, static, override, abstract or locked is present; e.g. an existing
                // "static" hides all three.
                if (!TD.HasModifier(TokenKind.Virtual) && !TD.HasModifier(TokenKind.Static) && !TD.HasModifier(TokenKind.Override) &&
                    !TD.HasModifier(TokenKind.Abstract) && !TD.HasModifier(TokenKind.Locked)) {
                    Proposals.Add(new CompletionItem2(Operator.Keyword, "virtual", ""), false);
                    Proposals.Add(new CompletionItem2(Operator.Keyword, "override", ""), false);
                    Proposals.Add(new CompletionItem2(Operator.Keyword, "abstract", ""), false);
                }
                // locked is offered unless the node is already locked or static.
                if (!TD.HasModifier(TokenKind.Locked) && !TD.HasModifier(TokenKind.Static))
                    Proposals.Add(new CompletionItem2(Operator.Keyword, "locked", ""), false);
                // final needs virtual or override to be present and none of final, static or
                // abstract; e.g. "virtual" yields "final", while "virtual abstract" does not.
                if (!TD.HasModifier(TokenKind.Final) && !TD.HasModifier(TokenKind.Static) && !TD.HasModifier(TokenKind.Abstract) &&
                    (TD.HasModifier(TokenKind.Virtual) || TD.HasModifier(TokenKind.Override))) Proposals.Add(new CompletionItem2(Operator.Keyword, "final", ""), false);
            }
        }
        // The modifier case also ends here, so its keywords stay in the list even though the
        // result reports the position as unhandled.
        return false;
    }

    /// <summary>
    /// Adds nothing and reports every record-declaration position as unhandled.
    /// </summary>
    internal bool FinishRecordDecl(SymbolContext Context, IDEListItemCollection Proposals) => false;

    /// <summary>
    /// With an inner child of a member section, either completes names or offers the keywords that
    /// start a class member; without one it returns false.
    /// </summary>
    internal bool FinishDispatchBlockClass(SymbolContext Context, IDEListItemCollection Proposals)
    {
        // The indexing below assumes Link.Node is a MemberSectionNode whenever Inner is set,
        // because the `as` cast yields null otherwise.
        MemberSectionNode section = Context.Link.Node as MemberSectionNode;
        if (Context.Link.Inner != null) {
            SyntaxNode Dispatcher = Context.Link.Inner.Node;
            // The first child, the second child (its next sibling), a Value137 child and generic
            // parameters are name positions, so the dispatcher node's text becomes the completion
            // prefix.
            if (Dispatcher == section[0] || Dispatcher == section[0].NextSibling(true) ||
                Context.Link.InnerKind == MessageCode.Value137 || Context.Link.InnerKind == MessageCode.GenericParameters)
                return CollectCompletions(Context, GetNodeText(Context, Dispatcher, true), Proposals);
            // Any other child offers the same eleven member keywords, whatever the section already
            // contains.
            Proposals.Add(new CompletionItem2(Operator.Keyword, "class", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "const", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "var", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "constructor", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "method", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "procedure", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "function", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "finalizer", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "property", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "default", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "event", ""), false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always returns true. require and ensure are offered only while the MethodBodyNode lacks that
    /// section, so each can be added once.
    /// </summary>
    internal bool FinishDispatchBlockRequire(SymbolContext Context, IDEListItemCollection Proposals)
    {
        Proposals.Add(new CompletionItem2(Operator.Keyword, "method", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "function", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "procedure", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "var", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "const", ""), false);
        if (((MethodBodyNode)Context.Link.Node).RequireSection == null) Proposals.Add(new CompletionItem2(Operator.Keyword, "require", ""), false);
        if (((MethodBodyNode)Context.Link.Node).EnsureSection == null) Proposals.Add(new CompletionItem2(Operator.Keyword, "ensure", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "begin", ""), false);
        return true;
    }

    /// <summary>
    /// For a qualified method name in the implementation part (the name link is a Dot), rebuilds
    /// the type name, resolves it, and proposes signatures of that type's members that match the
    /// header. Past the two guards it returns true even if no type is found.
    /// </summary>
    internal bool FinishClassOfMemberDecl(SymbolContext Context, IDEListItemCollection Proposals)
    {
        MemberEntry[] members = null;
        if (!Context.InImplementation) return false;
        if (Context.NameLink.Kind != MessageCode.Dot) return false;
        string name = "";
        var node = Context.Link.Node;
        // Concatenates the children before the name link. For example, Identifier "Outer", Dot,
        // Identifier "Inner", then GenericParameters with two entries gives "Outer.Inner`2". The
        // member name itself is excluded because the loop stops at NameLink's node.
        if (node != null) foreach (SyntaxNode x in node) {
            if (x == Context.NameLink.Node) break;
            switch (x.NodeType)
            {
                case MessageCode.Identifier:
                    name += x.Token.Text;
                    break;
                case MessageCode.Dot:
                    name += ".";
                    break;
                case MessageCode.GenericParameters:
                    // InvariantInfo keeps the arity digits culture-independent, so the built name
                    // matches the `N suffix form.
                    name += "`" + (x as GenericParametersNode).Parameters.Count.ToString(NumberFormatInfo.InvariantInfo);
                    break;
            }
        }
        // Lookup uses the upper-cased name. An empty name skips lookup, and a found type that is
        // not a TypeDefinition becomes null through the `as` cast.
        TypeReference type = name.Length == 0 ? null : FindType(null, null, Context.Source, CoreModel.Helpers.ToUpperFast(name)) as TypeDefinition;
        if (type is TypeDefinition) {
            (type as TypeDefinition).GetMembers(ref members);
            // The header kind and static flag come from Link.Node.Parent, which is assumed to be a
            // MethodHeaderNode.
            var ParentType = (Context.Link.Node.Parent as MethodHeaderNode).Kind;
            var IsStatic = (Context.Link.Node.Parent as MethodHeaderNode).IsStatic;
            if (members != null) foreach (var item in members)
            {
                // Static and instance members never cross, so a class method header only sees
                // static entries.
                if (item.IsStatic != IsStatic) continue;
                // Constructor headers keep Constructor entries; finalizer headers keep methods
                // named FINALIZER in any case; procedures keep methods with no result type;
                // functions keep methods that have one; method headers keep any method. Other
                // kinds pass unfiltered.
                switch (ParentType)
                {
                    case ParseTree.MethodKind.Constructor:
                        if (item.Kind != MemberEntryKind.Constructor) continue;
                        break;
                    case ParseTree.MethodKind.Finalizer:
                        if (item.Kind != MemberEntryKind.Method || CoreModel.Helpers.ToUpperFast(item.Name) != "FINALIZER") continue;
                        break;
                    case ParseTree.MethodKind.Procedure:
                        if (item.Kind != MemberEntryKind.Method || ((MethodMember)(item.Symbol as Member)).Result.Type != null) continue;
                        break;
                    case ParseTree.MethodKind.Function:
                        if (item.Kind != MemberEntryKind.Method || ((MethodMember)(item.Symbol as Member)).Result.Type == null) continue;
                        break;
                    case ParseTree.MethodKind.Method:
                        if (item.Kind != MemberEntryKind.Method) continue;
                        break;
                }
                // Entries whose symbol is not a MemberSymbol, or that cannot be implemented,
                // produce no proposal.
                var mp = item.Symbol as MemberSymbol;
                if (mp == null) continue;
                // The proposal is the member's signature text plus ";", with the member's tooltip
                // attached.
                if (mp.CanImplement()) Proposals.Add(new CompletionItem2(Operator.Value72, MemberSignatureText(Context, type, mp, true) + ";", ToolTipText(mp)), false);
            }
        }
        return true;
    }

    /// <summary>
    /// Moves Link to its inner link and hands it to FinishMemberDecl, skipping past an else token
    /// so that the part after it is finished instead.
    /// </summary>
    internal bool FinishIfStmtIf(SymbolContext Context, IDEListItemCollection Proposals)
    {
        Context.Link = Context.Link.Inner;
        // The null check comes first; a null link goes to FinishMemberDecl, which treats a null
        // Link as a non-expression.
        if (Context.Link != null && Context.Link.Token.Kind == TokenKind.Else) {
            Context.Link = Context.Link.Next;
            return FinishMemberDecl(Context, Proposals);
        }
        return FinishMemberDecl(Context, Proposals);
    }

    /// <summary>
    /// Always returns true. private and protected are offered only when the node contains a
    /// TypeSection descendant; the remaining type keywords are offered every time.
    /// </summary>
    internal bool FinishTypeModifiers(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.Node.FindDescendantOfKind(MessageCode.TypeSection) != null) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "private", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "protected", ""), false);
        }
        Proposals.Add(new CompletionItem2(Operator.Keyword, "public", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "assembly", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "abstract", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "sealed", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "static", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "partial", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "unsafe", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "interface", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "class", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "flags", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "enum", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "sequence of", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "parallel sequence of", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "queryable sequence of", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "queryable", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "parallel", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "sequence", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "nullable", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "future", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "array", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "set of", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "delegate", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "method", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "procedure", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "function", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "record", ""), false);
        return true;
    }

    /// <summary>
    /// Stores the list in Context.CompletionProposals, then checks whether Link is an expression
    /// (Value129 or BinaryExpression). If so and the caret is past it, it offers binary-operator
    /// keywords. Everything else continues into FinishExpr.
    /// </summary>
    internal bool FinishMemberDecl(SymbolContext Context, IDEListItemCollection Proposals)
    {
        Context.CompletionProposals = Proposals;
        bool isExpression;
        if (Context.Link != null) {
            MessageCode kind = Context.Link.Kind;
            isExpression = kind == MessageCode.Value129 || kind == MessageCode.BinaryExpression;
        } else isExpression = false;
        // && binds tighter than ||, so this reads: expression AND (the link node ends before the
        // caret's node ends, OR the inner link is a Parenthesis and IsInBrackets holds). E.g. "a +
        // b |" ends before the caret's node, so operators are offered.
        if (isExpression && (Context.Link.Node.GetEndPoint(true) < Context.NodeAtOffset.GetEndPoint(true) || Context.Link.InnerKind == MessageCode.Parenthesis && IsInBrackets(Context))) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "and", BranoMex.Prirara.Compiler.Properties.Resources.__ncc8ebea828b3b1eeaa2a3d71), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "or", BranoMex.Prirara.Compiler.Properties.Resources.__n01e33155d0cdb76935d473df), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "xor", BranoMex.Prirara.Compiler.Properties.Resources.__n544c3a0f69dba0ecff86a597), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "mod", BranoMex.Prirara.Compiler.Properties.Resources.ᨲ), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "div", BranoMex.Prirara.Compiler.Properties.Resources.ᨱ), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "shl", BranoMex.Prirara.Compiler.Properties.Resources.__nd1f77d68cb2220d3878efbc7), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "shr", BranoMex.Prirara.Compiler.Properties.Resources.__nfdafc0dc772da2c0b6a69899), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "implies", BranoMex.Prirara.Compiler.Properties.Resources.__n03a96af8a0ecc5df3d1bb2fd), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "in", BranoMex.Prirara.Compiler.Properties.Resources.ᨧ), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "is", BranoMex.Prirara.Compiler.Properties.Resources.ᩁ), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "as", BranoMex.Prirara.Compiler.Properties.Resources.__nb10c1bc80daf3a3d6343c72b), false);
            // If the end point from GetEndPoint(false) lies outside the link node, returns false
            // and keeps only the operator keywords.
            if (!(Context.Link.Node.Contains(Context.NodeAtOffset.GetEndPoint(false)))) return false;
            // An expression with no operands stops here with true; one with operands goes on to
            // FinishExpr as well.
            if (Context.Link.Node.Operands == null || Context.Link.Node.Operands.Count == 0) return true;
        }
        return FinishExpr(Context, Proposals);
    }

    /// <summary>
    /// Only a token child is handled. It clears type completion for the parent, then offers record,
    /// class and type names with an empty prefix.
    /// </summary>
    internal bool FinishTypeDeclaration(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.InnerKind == MessageCode.Token) {
        ClearTypeCompletion(Context, Context.Link.Node.Parent as ParseNode);
        // An enum or sealed parent type is dropped from NodeCompletionParentType before names are
        // collected.
        if (Context.NodeCompletionParentType != null && (Context.NodeCompletionParentType.IsEnum || Context.NodeCompletionParentType.IsSealed))
        Context.NodeCompletionParentType = null;
        Proposals.Add(new CompletionItem2(Operator.Keyword, "record", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "class", ""), false);
        // CollectCompletions' result is ignored; this branch always reports success.
        CollectCompletions(Context, "", Proposals);
        return true;
        }
        return false;
    }

    /// <summary>
    /// Handles positions inside a member list: it offers ensure, end and the class-member
    /// proposals.
    /// </summary>
    internal bool FinishMemberDeclCollection(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.Inner != null) {
            // Right after a semicolon, returns true with nothing added.
            if (Context.Link.InnerToken == TokenKind.Semicolon) return true;
            // An identifier directly after a semicolon returns false and adds nothing.
            if (Context.Link.InnerToken == TokenKind.Identifier && Context.Link.Inner.Node.PrevSibling(true) != null && Context.Link.Inner.Node.PrevSibling(true).Token.Kind == TokenKind.Semicolon) return false;
        }
        // ensure is offered only for a Value151 link whose member's scope has no ensure section
        // yet; Context.Member.Scope must be non-null when Member is set.
        if (Context.Member != null && Context.Member.Scope.EnsureSection == null && Context.Link.Kind == MessageCode.Value151) Proposals.Add(new CompletionItem2(Operator.Keyword, "ensure", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
        RequestClassMemberCompletionProposals(Context, Proposals);
        return true;
    }

    /// <summary>
    /// from clause: the first child adds nothing; a Value137 child offers "in"; after a colon it
    /// completes names; after "in" it finishes the expression; a Value129 child offers the next
    /// clause keywords.
    /// </summary>
    internal bool FinishQueryExpressionFrom(SymbolContext Context, IDEListItemCollection Proposals)
    {
        // With no inner link, Dispatcher is null.
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) return true;
        if (Context.Link.InnerKind == MessageCode.Value137) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "in", ""), false);
            return true;
        }
        if (Context.Link.InnerToken == TokenKind.Colon) {
            CollectCompletions(Context, "", Proposals);
            return true;
        }
        if (Context.Link.InnerToken == TokenKind.In) {
            Context.Link = Context.Link.Inner;
            // FinishExpr's result is ignored; this branch always returns true.
            FinishExpr(Context, Proposals);
            return true;
        }
        if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        return false;
    }

    /// <summary>
    /// join clause, read in the order "join x in src on a equals b into g". Each part offers the
    /// keyword that follows it. After "into" or "join" nothing is added; after "in", "on" or
    /// "equals" the expression is finished with Link unchanged.
    /// </summary>
    internal bool FinishQueryExpressionJoin(SymbolContext Context, IDEListItemCollection Proposals)
    {
        TokenKind token = Context.Link.InnerToken;
        if (token == TokenKind.Join || token == TokenKind.Into) return true;
        token = Context.Link.InnerToken;
        if (token == TokenKind.In || token == TokenKind.On || token == TokenKind.Equals) return FinishExpr(Context, Proposals);
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        // The cast assumes Link.Node is a JoinClauseNode; a null `as` result would fail on the
        // first member access below.
        JoinClauseNode join = Context.Link.Node as JoinClauseNode;
        if (Dispatcher == join.Modifiers) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "in", ""), false);
            return true;
        }
        if (Dispatcher == join.Expression) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "on", ""), false);
            return true;
        }
        if (Dispatcher == join.OnExpression) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "equals", ""), false);
            return true;
        }
        // After the equals expression the clause may end, so "into" is offered along with the next
        // clause keywords.
        if (Dispatcher == join.EqualsExpression) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "into", ""), false);
            return FinishNestableQueryExpression(Context, Proposals);
        }
        if (Dispatcher == join.IntoName) return FinishNestableQueryExpression(Context, Proposals);
        return false;
    }

    /// <summary>
    /// where clause; same steps as from, without the Value137 case that offers "in".
    /// </summary>
    internal bool FinishQueryExpressionWhere(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) return true;
        if (Context.Link.InnerToken == TokenKind.Colon) {
            CollectCompletions(Context, "", Proposals);
            return true;
        }
        if (Context.Link.InnerToken == TokenKind.In) {
            Context.Link = Context.Link.Inner;
            FinishExpr(Context, Proposals);
            return true;
        }
        if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        return false;
    }

    /// <summary>
    /// skip clause: the first child is finished as an expression; a Value129 child offers the next
    /// clause keywords.
    /// </summary>
    internal bool FinishQueryExpressionSkip(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) return FinishExpr(Context, Proposals);
        if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        return false;
    }

    /// <summary>
    /// with clause: a Value137 child offers ":=", a TypeExpression child is finished as an
    /// expression, and a Value129 child offers the next clause keywords.
    /// </summary>
    internal bool FinishQueryExpressionWith(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) return true;
        if (Context.Link.InnerKind == MessageCode.Value137) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, ":=", ""), false);
            return true;
        }
        if (Context.Link.InnerKind == MessageCode.TypeExpression) return FinishExpr(Context, Proposals);
        if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        return false;
    }

    /// <summary>
    /// order clause: the first child offers "by". After the order or by token the expression is
    /// finished; any other token offers clause keywords.
    /// </summary>
    internal bool FinishQueryExpressionOrderBy(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "by", ""), false);
            return true;
        }
        if (Context.Link.InnerKind == MessageCode.Token) {
            TokenKind token = Context.Link.InnerToken;
            if (token == TokenKind.Order || token == TokenKind.By) return FinishExpr(Context, Proposals);
            return FinishNestableQueryExpression(Context, Proposals);
        }
        // After an ordering expression, direction keywords are offered alongside the next clause
        // keywords.
        if (Context.Link.InnerKind == MessageCode.Value129) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "desc", ""), false);
            Proposals.Add(new CompletionItem2(Operator.Keyword, "asc", ""), false);
            return FinishNestableQueryExpression(Context, Proposals);
        }
        return false;
    }

    /// <summary>
    /// The first child is finished as an expression, and a Value129 child offers "into" plus the
    /// clause keywords. Right after the into token the position is rejected by throwing.
    /// </summary>
    internal bool FinishQueryExpressionOrderInto(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) return FinishExpr(Context, Proposals);
        if (Context.Link.InnerKind == MessageCode.Value129) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "into", ""), false);
            return FinishNestableQueryExpression(Context, Proposals);
        }
        if (Context.Link.InnerToken == TokenKind.Into) throw new Parsing.InvalidContextException("");
        return false;
    }

    /// <summary>
    /// group/select clause, split by IsGroupBy. In both shapes the first child offers "by" and also
    /// finishes the expression.
    /// </summary>
    internal bool FinishQueryExpressionSelectBy(SymbolContext Context, IDEListItemCollection Proposals)
    {
        SyntaxNode Dispatcher = Context.Link.Inner?.Node;
        if (Dispatcher == Context.Link.Node[0]) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "by", ""), false);
            return FinishExpr(Context, Proposals);
        }
        GroupClauseNode group = Context.Link.Node as GroupClauseNode;
        if (group.IsGroupBy) {
            // Group-by form: after the group expression "by" is offered, after the by token the
            // key expression is finished, and a Value129 child offers the clause keywords.
            if (Dispatcher == group.GroupExpression) {
                Proposals.Add(new CompletionItem2(Operator.Keyword, "by", ""), false);
                return true;
            }
            if (Context.Link.InnerToken == TokenKind.By) return FinishExpr(Context, Proposals);
            if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        } else {
            // Other form: after the clause expression "select" plus the clause keywords are
            // offered, and after a group token the expression is finished.
            if (Dispatcher == group.Expression) {
                Proposals.Add(new CompletionItem2(Operator.Keyword, "select", ""), false);
                return FinishNestableQueryExpression(Context, Proposals);
            }
            if (Context.Link.InnerToken == TokenKind.Group) return FinishExpr(Context, Proposals);
            if (Context.Link.InnerKind == MessageCode.Value129) return FinishNestableQueryExpression(Context, Proposals);
        }
        return false;
    }

    /// <summary>
    /// After a token, Link moves to the inner link before FinishExpr; any other child offers the
    /// clause keywords.
    /// </summary>
    internal bool FinishQueryExpressionTake(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.InnerKind == MessageCode.Token) {
            Context.Link = Context.Link.Inner;
            return FinishExpr(Context, Proposals);
        }
        return FinishNestableQueryExpression(Context, Proposals);
    }

    /// <summary>
    /// Same handling as FinishQueryExpressionTake.
    /// </summary>
    internal bool FinishQueryExpressionDistinct(SymbolContext Context, IDEListItemCollection Proposals)
    {
        if (Context.Link.InnerKind == MessageCode.Token) {
            Context.Link = Context.Link.Inner;
            return FinishExpr(Context, Proposals);
        }
        return FinishNestableQueryExpression(Context, Proposals);
    }

    internal bool FinishQueryExpressionInEnd(SymbolContext Context, IDEListItemCollection Proposals) => FinishNestableQueryExpression(Context, Proposals);

    internal bool FinishQueryExpressionReverse(SymbolContext Context, IDEListItemCollection Proposals) => FinishNestableQueryExpression(Context, Proposals);

    /// <summary>
    /// Adds the eleven clause keywords in a fixed order and always returns false, so finishers that
    /// return this result report unhandled even though proposals were added.
    /// </summary>
    internal bool FinishNestableQueryExpression(SymbolContext Context, IDEListItemCollection Proposals)
    {
        Proposals.Add(new CompletionItem2(Operator.Keyword, "from", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "join", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "where", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "with", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "order", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "select", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "group", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "skip", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "take", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "distinct", ""), false);
        Proposals.Add(new CompletionItem2(Operator.Keyword, "reverse", ""), false);
        return false;
    }

    /// <summary>
    /// Returns false outside the implementation part or without an inner link. After a token or
    /// modifier it offers "begin"; after a name it completes with an empty prefix.
    /// </summary>
    internal bool FinishTryFinally(SymbolContext Context, IDEListItemCollection Proposals) {
        if (!Context.InImplementation || Context.Link.Inner == null) return false;
        if (Context.Link.InnerKind == MessageCode.Token || Context.Link.InnerKind == MessageCode.Modifier) {
            Proposals.Add(new CompletionItem2(Operator.Keyword, "begin", ""), false);
            return true;
        }
        if (Context.Link.InnerKind == MessageCode.Name) return CollectCompletions(Context, "", Proposals);
        return false;
    }
}
