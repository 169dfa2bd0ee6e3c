/*
 * Rewrites value references inside fSymbol's expressions so that values owned by an outer scope
 * are read through AnonymousFieldValue wrappers. Each wrapper points at an entry in
 * fSymbol.ScopeData.Entries. Self, local, parameter, with-values and foreign anonymous parameters
 * go through HandleTypeBehindValue. That method reuses an equal entry or appends a new Pointer,
 * then marks the enclosing scope chain and records the value in the nearest owning scope's
 * ChildScopes. Because Entries and ChildScopes persist across visits, a value met repeatedly maps
 * to one entry and one member. Result access outside a method, and procedure values naming methods
 * with inlined statements, are reported as fatal errors.
 */
using System.Collections.Generic;
using CoreModel;
using CodeModel;
using Prirara.Compiler;
using FrontEnd;
using Metadata;

internal class ValueTrackingVisitor : ExpressionRewriter
{
    ScopeContext fScope;
    CompilerProject fCompiler;
    TypeSymbol fSymbol;

    private static ScopeEntry FindOutMostElement(ScopeContext aRoot, ExpressionWrapper aBody)
    {
        if (aRoot == null)
            return null;
        // The first scope is kept because aRoot becomes the walking cursor, and the fallback at
        // the end needs the starting scope's RuleSet.
        var lResult = aRoot;
        var lBody = aBody.ParentList;

        // walk up the scopes until the body is found
        while (aRoot != null)
        {
            // Children are scanned last to first; a wrapped child matches when it shares aBody's
            // ParentList. The first match returns that scope's RuleSet data, or null when it has
            // no RuleSet.
            for (int i = aRoot.Children.Count - 1; i >= 0; i--)
            {
                var lTest = aRoot.Children[i];
                if (lTest.Value.ValueKind == ValueKind.Wrapped && ((ExpressionWrapper)lTest.Value).ParentList == lBody)
                {
                    if (aRoot.RuleSet == null)
                        return null;
                    else
                        return aRoot.RuleSet.ScopeData;
                }
            }

            aRoot = aRoot.Parent;
        }

        return lResult.RuleSet.ScopeData;
    }
    private ExpressionNode HandleTypeBehindValue(ExpressionNode aValue)
    {
        ScopeEntry lClosest = null;
        // Only wrapped and parameter-reference values get an owning scope. If that scope is
        // fSymbol's own, the value is local and returns unchanged; other kinds leave lClosest
        // null.
        switch (aValue.ValueKind)
        {
            case ValueKind.Wrapped:
                {
                    lClosest = FindOutMostElement(fScope, (ExpressionWrapper)aValue);
                    if (lClosest == fSymbol.ScopeData)
                        return aValue;

                }
                break;
            case ValueKind.ParameterReference:
                lClosest = ((ConstantNode)aValue).Owner.ScopeData;
                if (lClosest == fSymbol.ScopeData)
                    return aValue;
                break;
        }

        // Entries are searched newest first. An equal value reuses its entry, and the wrapper
        // copies the original's Deref chain so member accesses survive the rewrite.
        for (int i = fSymbol.ScopeData.Entries.Count - 1; i >= 0; i--)
        {
            var lTest = fSymbol.ScopeData.Entries[i];
            if (ExpressionNode.AreEqual(lTest.Value, aValue))
            {
                var lResult = new AnonymousFieldValue(lTest);
                lResult.Deref.AddRange(aValue.Deref);
                return lResult;
            }
        }

        // With no match, a Pointer entry is appended, and its Heap is the owning scope, which may
        // be null.
        var lNew = new Pointer(fSymbol.ScopeData, aValue);
        fSymbol.ScopeData.Entries.Add(lNew);

        lNew.Heap = lClosest;
        var lHeapByValue = new AnonymousFieldValue(lNew);
        lHeapByValue.Deref.AddRange(aValue.Deref);
        // A dead-end value marks every scope from fSymbol's own up to the root as active.
        if (aValue.ValueKind == ValueKind.AnonymousMethodDeadEnd)
        {
            fSymbol.ScopeData.IsActive = true;
            ScopeEntry lWalk = fSymbol.ScopeData;
            do
            {
                lWalk.IsActive = true;
                if (lWalk.Symbol.Parent == null)
                    break;
                lWalk = lWalk.Symbol.Parent.ScopeData;
            } while (true);
        }
        else
        {
            // Starting at the parent, each scope gets a ChildScopes list, and every one below
            // lClosest is flagged IsGeneric. For example, with C inside B inside A and lClosest A,
            // B is flagged, while A only gets its list.
            var lWalk = fSymbol.ScopeData;
            if (lWalk.Symbol.Parent != null)
            {
                lWalk = lWalk.Symbol.Parent.ScopeData;
                while (true)
                {
                    if (lWalk.ChildScopes == null)
                        lWalk.ChildScopes = new ScopeList();
                    if (lWalk == lClosest)
                        break;
                    lWalk.ChildScopes.IsGeneric = true;
                    if (lWalk.Symbol.Parent == null)
                        break;
                    lWalk = lWalk.Symbol.Parent.ScopeData;
                }
            }
        }
        // Without an owning scope, the value is recorded on the context's TypeScope instead.
        if (lClosest == null)
        {
            if (fScope.TypeScope.ChildScopes == null)
                fScope.TypeScope.ChildScopes = new ScopeList();
            AddReferences(fScope.TypeScope.ChildScopes, aValue);
        }
        else
        {
            if (lClosest.ChildScopes == null)
                lClosest.ChildScopes = new ScopeList();
            AddReferences(lClosest.ChildScopes, aValue);
        }

        return lHeapByValue;
    }

    private void AddReferences(ScopeList aClosure, ExpressionNode aValue)
    {
        // A dead-end value seals the list and adds no member.
        if (aValue.ValueKind == ValueKind.AnonymousMethodDeadEnd)
        {
            aClosure.IsSealed = true;
            return;
        }
        if (aClosure.Members == null)
            aClosure.Members = new List<DeclarationInfo>();
        // Duplicates by AreEqual are skipped, so each distinct value appears once per list.
        for (int j = 0; j < aClosure.Members.Count; j++)
        {
            if (ExpressionNode.AreEqual(aClosure.Members[j].Target, aValue))
                return;
        }
        aClosure.Members.Add(new DeclarationInfo(aValue));
    }

    public ValueTrackingVisitor(TypeSymbol aSymbol, CompilerProject aCompiler, ScopeContext aScope)
        : base(true)
    {
        fSymbol = aSymbol;
        fCompiler = aCompiler;
        fScope = aScope;
    }
    /// <summary>
    /// These overrides only forward to the base rewriter and return its result unchanged.
    /// </summary>
    public override ElementBase2 VisitBegin(BlockNode2 aBegin)
    {
        var result = base.VisitBegin(aBegin);
        return result;
    }
    public override ExceptItem VisitExceptItem(ExceptItem aExceptItem)
    {
        var result = base.VisitExceptItem(aExceptItem);
        return result;
    }
    public override ElementBase2 VisitWith(StatementBlock aWith)
    {
        var result = base.VisitWith(aWith);
        return result;
    }
    public override ElementBase2 VisitFor(ConditionalNode aFor)
    {
        var result = base.VisitFor(aFor);
        return result;
    }
    public override ElementBase2 VisitForIn(NegatedConditional aForIn)
    {
        var result = base.VisitForIn(aForIn);
        return result;
    }
    /// <summary>
    /// Self, local, parameter and with-values all go through the same capture logic.
    /// </summary>
    protected override ExpressionNode VisitSelfValue(NullExpression aValue)
    {
        return HandleTypeBehindValue(aValue);
    }
    protected override ExpressionNode VisitLocalValue(ConstantHandle aValue)
    {
        return HandleTypeBehindValue(aValue);
    }
    protected override ExpressionNode VisitParamValue(ArgumentLoad aValue)
    {
        return HandleTypeBehindValue(aValue);
    }
    protected override ExpressionNode VisitWithValue(ExpressionWrapper aValue)
    {
        return HandleTypeBehindValue(aValue);
    }
    /// <summary>
    /// The error is recorded and HasFatalError set, but visiting still continues through the base
    /// so the walk completes.
    /// </summary>
    protected override ExpressionNode VisitResultValue(DefaultValueNode aValue)
    {
        if (fSymbol.MemberList.ParentMethod == null)
        {
            fCompiler.ReportError(aValue, OpCode.MethodOrPropertyAccessResult, "");
            fCompiler.HasFatalError = true;
        }
        return base.VisitResultValue(aValue);
    }
    protected override ExpressionNode VisitAnonymousParameterValue(ConstantNode aValue)
    {
        // Anonymous parameters owned by fSymbol itself are local and need no capture.
        if (fSymbol.IsOwnedBy(aValue))
            return base.VisitAnonymousParameterValue(aValue);
        return HandleTypeBehindValue(aValue);
    }
    protected override ExpressionNode VisitProcPtrValue(MethodCallNode aValue)
    {
        // Taking a pointer to a MethodDefinition that has InlinedStatements is reported as fatal;
        // the base visit still runs.
        if (aValue.Method != null && aValue.Method is MethodDefinition && ((MethodDefinition)aValue.Method).InlinedStatements != null)
        {
            fCompiler.ReportError(aValue, OpCode.InlineNoPointer, "");
            fCompiler.HasFatalError = true;
        }

        return base.VisitProcPtrValue(aValue);
    }

    protected override ExpressionNode VisitProcValue(CallNode aValue)
    {
        // The same inlined-method check applies to plain procedure values.
        if (aValue.Method != null && aValue.Method is MethodDefinition && ((MethodDefinition)aValue.Method).InlinedStatements != null)
        {
            fCompiler.ReportError(aValue, OpCode.InlineNoPointer, "");
            fCompiler.HasFatalError = true;
        }
        return base.VisitProcValue(aValue);
    }
}
