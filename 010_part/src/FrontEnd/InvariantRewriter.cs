/*
 * Rewrites class invariants and method contracts into ordinary statements that check them at run
 * time. RewriteTypeInvariants creates a private check method for each non-empty invariant list on
 * a class. It resolves every clause through RewriteInvariant and then fills each method body
 * through BuildRunMethod. RewriteMethodInvariants reads the method fields that
 * RewriteTypeInvariants sets, so a class's invariant calls are added to a method only after that
 * has run. It adds requires asserts at the top of the method body, and ensures asserts and
 * invariant calls after a shared exit label. Each clause becomes a call to the project's entry
 * method that takes the condition and its message.
 */
using System;
using System.Collections.Generic;
using CoreModel;
using CodeModel;
using Metadata;
using Visibility = CoreModel.AccessLevel;

namespace FrontEnd
{
  internal class InvariantRewriter
  {
    /// <summary>
    /// Private, so the class, which has only static members, cannot be instantiated.
    /// </summary>
    private InvariantRewriter()
    {
    }

    /// <summary>
    /// Resolves one invariant clause for its check method and writes the resolved condition and
    /// message back through aClause. Returns false when the condition or a given message fails to
    /// resolve, or when the message type code is not 13. The message mismatch is reported against
    /// String. The caller turns false into a fatal error.
    /// </summary>
    internal static Boolean RewriteInvariant(CompilerProject aProject, ClassSymbol aType, MethodDefinition aMethod, ref ContractClause aClause)
    {
      Session lSession = aType.Session as Session;
      // The scope is derived from the root scope for this class and check method, and is marked
      // Invariant before anything is resolved in it.
      ScopeContext lScope = lSession.RootScope.Derive(aType, aMethod);
      lScope.Kind = ContextKind.Invariant;

      ExpressionNode lValue = aClause.Condition;
      if (!ExpressionResolver.ResolveValueRef(aProject, lScope, ref lValue))
        return false;

      // When the resolved condition is a constant of value kind 1, its AsBoolean text goes into
      // the warning. The clause is still kept and checked.
      if (lValue.ValueKind == ValueKind.Constant && ((ConstantInitializer)lValue).Value.Kind == 1)
        aProject.AddWarning(lValue, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, ((ConstantInitializer)lValue).Value.AsBoolean.ToString());

      // Reports any non-private field of this class that the condition reads. The visitor sets
      // HasFatalError itself and does not change this method's return value.
      ExposureVisitor lVisitor = new ExposureVisitor();
      lVisitor.Project = aProject;
      lVisitor.Method = aMethod;
      lVisitor.ClassType = aType;
      lVisitor.VisitValue(lValue);
      // Stored only after resolution succeeded, so a clause whose condition failed to resolve
      // keeps its original condition.
      aClause.Condition = lValue;

      String lDescr;
      TypeReference lType;
      // With no user message, one is built from the printed condition. For example, if the
      // condition prints as P and aMethod is the static public check method, the text becomes
      // "static public invariant P".
      if (aClause.Message == null)
      {
        lDescr = "invariant " + Compiler.Printing.Printer.Format(lScope, lValue);
        if (aMethod == aType.PrivateInvariantMethod)
          lDescr = "private " + lDescr;
        if (aMethod == aType.StaticPrivateInvariantMethod)
          lDescr = "static private " + lDescr;
        if (aMethod == aType.PublicInvariantMethod)
          lDescr = "public " + lDescr;
        if (aMethod == aType.StaticPublicInvariantMethod)
          lDescr = "static public " + lDescr;
        // The generated message is a String constant that takes the clause's position.
        aClause.Message = new ConstantInitializer();
        aClause.Message.Position.Assign(aClause.Position);
        ((ConstantInitializer)aClause.Message).Value = new ConstantValue(aProject.FStringTypeDef);
        ((ConstantInitializer)aClause.Message).Value.AsString = lDescr;
      }
      else
      {
        // A user message is resolved in the same invariant scope and written back before its type
        // is checked, so on a mismatch the clause already holds the resolved message.
        lValue = aClause.Message;
        if (!ExpressionResolver.ResolveValueRef(aProject, lScope, ref lValue))
          return false;

        aClause.Message = lValue;

        lType = aProject.GetArgumentType(aMethod, lValue);

        // A null type or any type code other than 13 is reported as a mismatch, with String shown
        // as the expected type.
        if (lType == null || lType.TypeCode != 13)
        {
          aProject.AddDiagnostic(lValue.Position, ErrorCode.TypeMismatchAssign, TypeFormatter.GetDisplayTypeName(lType) + "|String");
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Replaces a check method's body with four steps: exit at once if a Running flag is set, set
    /// the flag, run the block of entry-method calls (one per clause), then set the flag back to
    /// false. The flag keeps a check method from running its clauses again while it is already
    /// running them. Returns false at the first clause whose condition type code is not 1.
    /// </summary>
    internal static Boolean BuildRunMethod(CompilerProject aProject, ClassSymbol aType, ContractList aClauses, MethodDefinition aMethod)
    {
      // RewriteTypeInvariants creates a check method only for a non-empty list, so an empty list
      // normally comes with a null method.
      if (aMethod == null && aClauses.Count == 0)
        return true;

      // The flag field is named after the method plus "Running", for example
      // "@@PublicInvariantsRunning". It copies the method's visibility and IsClassMember and has
      // primitive type 1, the type the boolean constants below are built on.
      FieldSymbol lRunning = aType.NewField();
      lRunning.Static = true;
      lRunning.Final = true;
      lRunning.Position.Assign(aType.Position);
      lRunning.SetName(aMethod.Name + "Running", aMethod.UpperName + "RUNNING");
      lRunning.Visibility = Helpers.ToMemberVisibility(aMethod.Visibility);
      lRunning.IsClassMember = aMethod.IsClassMember;
      lRunning.Sig = aProject.GetPrimitiveType(1);

      // Any previous body is discarded, and the whole body is generated here.
      aMethod.Body = new BlockNode2((ElementBase2)null);

      ExprNodeC lCheck = new ExprNodeC(aMethod.Body);
      lCheck.Document = ((Session)aType.Session).Documents.GetDocument(aMethod.Position.File);
      lCheck.Position.Assign(aMethod.Position);
      // A class-member flag is read as a static field access. Otherwise it is read as a member
      // reference on a NullExpression, the node type also used as the self expression of instance
      // check methods.
      if (lRunning.IsClassMember)
      {
        lCheck.Condition = new FieldAccessExpression();
        ((FieldAccessExpression)lCheck.Condition).Field = lRunning;
      }
      else
      {
        lCheck.Condition = new ParamRefNode();
        ((ParamRefNode)lCheck.Condition).Instance = new Prirara.Compiler.NullExpression();
        ((ParamRefNode)lCheck.Condition).Member = lRunning;
      }
      // The guard's then-branch is an exit node, the same kind ExitRedirector rewrites. A check
      // that is already running therefore returns before touching the flag.
      lCheck.ThenStatement = new ReferenceTemp((ElementBase2)lCheck);
      ((BlockNode2)aMethod.Body).Add(lCheck);

      // The guard's condition node object is reused as the target here and in the reset, so the
      // same field reference is read and written.
      AssignNode lAssign = new AssignNode(aMethod.Body);
      if (aMethod.Session != null)
        lAssign.Document = ((Session)aMethod.Session).Documents.GetDocument(lCheck.Condition.Position.File);
      lAssign.Position.Assign(lCheck.Condition.Position);
      lAssign.Target = lCheck.Condition;
      lAssign.Source = new ConstantInitializer();
      ((ConstantInitializer)lAssign.Source).Value = new ConstantValue(lRunning.Sig);
      ((ConstantInitializer)lAssign.Source).Value.AsBoolean = true;
      ((BlockNode2)aMethod.Body).Add(lAssign);

      // The pair's first part is the block that receives the clause calls in the loop below. Its
      // second part resets the flag to false after them.
      PairNode lTry = new PairNode(aMethod.Body);
      lTry.Position.Assign(lCheck.Condition.Position);
      ((BlockNode2)aMethod.Body).Add(lTry);
      lTry.First = new BlockNode2((ElementBase2)lTry);
      lTry.First.Position.Assign(lTry.Position);

      lAssign = new AssignNode((ElementBase2)lTry);
      if (aMethod.Session != null)
        lAssign.Document = ((Session)aMethod.Session).Documents.GetDocument(lCheck.Condition.Position.File);
      lAssign.Position.Assign(lCheck.Condition.Position);
      lAssign.Target = lCheck.Condition;
      lAssign.Source = new ConstantInitializer();
      ((ConstantInitializer)lAssign.Source).Value = new ConstantValue(lRunning.Sig);
      ((ConstantInitializer)lAssign.Source).Value.AsBoolean = false;
      lTry.Second = lAssign;

      // Invariant scope, used only to type-check each condition before its call is built.
      ScopeContext lScope = ((Session)aType.Session).RootScope.Derive(aType, aMethod);
      lScope.Kind = ContextKind.Invariant;

      for (int i = 0; i < aClauses.Count; i++)
      {
        CallNode lCall = new CallNode();
        lCall.Position.Assign(aClauses[i].Condition.Position);
        lCall.Kind = CallKind.Normal;
        lCall.Arguments.Add().Value = aClauses[i].Condition;
        // A condition with an unknown type, or any type code other than 1, is reported as a
        // mismatch against boolean and stops the build. Calls already added for earlier clauses
        // stay in place.
        if (aProject.GetArgumentType(lScope.CallContext, aClauses[i].Condition) == null || aProject.GetArgumentType(lScope.CallContext, aClauses[i].Condition).TypeCode != 1)
        {
          aProject.AddDiagnostic(aClauses[i].Condition, ErrorCode.TypeMismatchAssign, aProject.GetValueTypeName(lScope.CallContext, aClauses[i].Condition) + "|boolean");
          return false;
        }
        lCall.Arguments.Add().Value = aClauses[i].Message;
        // The call passes the condition and its message. When GetEntryMethod returns null, no
        // statement is added and the clause is dropped from the check method.
        lCall.Method = aProject.GetEntryMethod();
        if (lCall.Method != null)
        {
          // An AssignNode with only a Source evaluates the call as a statement.
          // RewriteMethodInvariants adds its invariant calls in the same shape.
          lAssign = new AssignNode(lTry.First);
          lAssign.Position.Assign(aClauses[i].Condition.Position);
          lAssign.Source = lCall;
          ((BlockNode2)lTry.First).Add(lAssign);
        }
      }

      return true;
    }

    /// <summary>
    /// Does nothing when asserts are disabled. Otherwise it creates a private check method for each
    /// non-empty list, with IsClassMember false for instance lists and true for static lists. It
    /// rewrites every clause in place, then builds each body. A failing clause or body sets
    /// HasFatalError and processing continues, so every clause is still visited and the method
    /// returns true.
    /// </summary>
    internal static Boolean RewriteTypeInvariants(CompilerProject aProject, ClassSymbol aType)
    {
      if (!aProject.AssertEnabled)
        return true;

      if (aType.PrivateInvariants.Count > 0)
      {
        aType.PrivateInvariantMethod = aType.NewMethod();
        aType.PrivateInvariantMethod.SetName("@@PrivateInvariants", "@@PRIVATEINVARIANTS");
        aType.PrivateInvariantMethod.IsClassMember = false;
        aType.PrivateInvariantMethod.Visibility = Visibility.Private;
        aType.PrivateInvariantMethod.Position.Assign(aType.Position);
        // Instance check methods of reference types get a NullExpression as their self expression.
        // Those of value types keep whatever the new method starts with.
        if (!aType.IsValueType)
          aType.PrivateInvariantMethod.SelfExpression = new Prirara.Compiler.NullExpression();
      }

      if (aType.PublicInvariants.Count > 0)
      {
        aType.PublicInvariantMethod = aType.NewMethod();
        aType.PublicInvariantMethod.SetName("@@PublicInvariants", "@@PUBLICINVARIANTS");
        aType.PublicInvariantMethod.IsClassMember = false;
        aType.PublicInvariantMethod.Visibility = Visibility.Private;
        aType.PublicInvariantMethod.Position.Assign(aType.Position);
        if (!aType.IsValueType)
          aType.PublicInvariantMethod.SelfExpression = new Prirara.Compiler.NullExpression();
      }

      if (aType.StaticPrivateInvariants.Count > 0)
      {
        aType.StaticPrivateInvariantMethod = aType.NewMethod();
        aType.StaticPrivateInvariantMethod.SetName("@@StaticPrivateInvariants", "@@STATICPRIVATEINVARIANTS");
        aType.StaticPrivateInvariantMethod.IsClassMember = true;
        aType.StaticPrivateInvariantMethod.Visibility = Visibility.Private;
        aType.StaticPrivateInvariantMethod.Position.Assign(aType.Position);
        // Static check methods use a parameter expression of the class's self type as their self
        // expression.
        aType.StaticPrivateInvariantMethod.SelfExpression = new Prirara.Compiler.ParameterExpression(aType.SelfType);
      }

      if (aType.StaticPublicInvariants.Count > 0)
      {
        aType.StaticPublicInvariantMethod = aType.NewMethod();
        aType.StaticPublicInvariantMethod.SetName("@@StaticPublicInvariants", "@@STATICPUBLICINVARIANTS");
        aType.StaticPublicInvariantMethod.IsClassMember = true;
        aType.StaticPublicInvariantMethod.Visibility = Visibility.Private;
        aType.StaticPublicInvariantMethod.Position.Assign(aType.Position);
        aType.StaticPublicInvariantMethod.SelfExpression = new Prirara.Compiler.ParameterExpression(aType.SelfType);
      }

      ContractClause lClause;
      // Each clause goes through a local because an indexer cannot be passed by ref. It is stored
      // back so the list holds the rewritten clause.
      for (int i = 0; i < aType.PrivateInvariants.Count; i++)
      {
        lClause = aType.PrivateInvariants[i];
        if (!RewriteInvariant(aProject, aType, aType.PrivateInvariantMethod, ref lClause))
          aProject.HasFatalError = true;
        aType.PrivateInvariants[i] = lClause;
      }

      for (int i = 0; i < aType.PublicInvariants.Count; i++)
      {
        lClause = aType.PublicInvariants[i];
        if (!RewriteInvariant(aProject, aType, aType.PublicInvariantMethod, ref lClause))
          aProject.HasFatalError = true;
        aType.PublicInvariants[i] = lClause;
      }

      for (int i = 0; i < aType.StaticPrivateInvariants.Count; i++)
      {
        lClause = aType.StaticPrivateInvariants[i];
        if (!RewriteInvariant(aProject, aType, aType.StaticPrivateInvariantMethod, ref lClause))
          aProject.HasFatalError = true;
        aType.StaticPrivateInvariants[i] = lClause;
      }

      for (int i = 0; i < aType.StaticPublicInvariants.Count; i++)
      {
        lClause = aType.StaticPublicInvariants[i];
        if (!RewriteInvariant(aProject, aType, aType.StaticPublicInvariantMethod, ref lClause))
          aProject.HasFatalError = true;
        aType.StaticPublicInvariants[i] = lClause;
      }

      if (!aProject.AssertEnabled)
      {
        if (aType.StaticPublicInvariantMethod != null)
        {
          aType.RemoveMethod(aType.StaticPublicInvariantMethod);
          aType.StaticPublicInvariantMethod = null;
        }
        if (aType.StaticPrivateInvariantMethod != null)
        {
          aType.RemoveMethod(aType.StaticPrivateInvariantMethod);
          aType.StaticPrivateInvariantMethod = null;
        }
        if (aType.PublicInvariantMethod != null)
        {
          aType.RemoveMethod(aType.PublicInvariantMethod);
          aType.PublicInvariantMethod = null;
        }
        if (aType.PrivateInvariantMethod != null)
        {
          aType.RemoveMethod(aType.PrivateInvariantMethod);
          aType.PrivateInvariantMethod = null;
        }
        return true;
      }

      // Bodies are built only after all four lists are resolved. Each call passes the resolved
      // condition and message, and RewriteInvariant needs the method fields already set to choose
      // message prefixes.
      if (!BuildRunMethod(aProject, aType, aType.PrivateInvariants, aType.PrivateInvariantMethod))
        aProject.HasFatalError = true;
      if (!BuildRunMethod(aProject, aType, aType.PublicInvariants, aType.PublicInvariantMethod))
        aProject.HasFatalError = true;
      if (!BuildRunMethod(aProject, aType, aType.StaticPrivateInvariants, aType.StaticPrivateInvariantMethod))
        aProject.HasFatalError = true;
      if (!BuildRunMethod(aProject, aType, aType.StaticPublicInvariants, aType.StaticPublicInvariantMethod))
        aProject.HasFatalError = true;

      return true;
    }

    /// <summary>
    /// Adds contract checks to one method body. Requires asserts go at its start. When the method
    /// has ensures or applicable invariants, all its exits jump to one label, followed by ensures
    /// asserts and calls to the check methods. Public methods get both the public and private
    /// checks of their kind (static or instance); other methods get only the private one. Returns
    /// false only when a requires or ensures condition is not boolean.
    /// </summary>
    internal static Boolean RewriteMethodInvariants(CompilerProject aProject, ResolutionContext aScope, ClassSymbol aType, MethodDefinition aMethod)
    {
      // Skips a missing method or body and the generated check methods. The public instance check
      // method is skipped only while asserts are enabled, because && binds tighter than ||.
      if (aMethod == null || aMethod.Body == null || aMethod == aType.StaticPrivateInvariantMethod || aMethod == aType.StaticPublicInvariantMethod || aMethod == aType.PrivateInvariantMethod || aMethod == aType.PublicInvariantMethod && aProject.AssertEnabled)
        return true;

      Boolean lHasInvariants;
      if (aMethod.IsClassMember)
      {
        if (aMethod.Visibility == Visibility.Public)
          lHasInvariants = aType.StaticPublicInvariantMethod != null || aType.StaticPrivateInvariantMethod != null;
        else
          lHasInvariants = aType.StaticPrivateInvariantMethod != null;
      }
      else if (aMethod.Visibility == Visibility.Public)
        lHasInvariants = aType.PublicInvariantMethod != null || aType.PrivateInvariantMethod != null;
      else
        lHasInvariants = aType.PrivateInvariantMethod != null;

      // With no invariants and neither requires nor ensures there is nothing to add. Past this
      // point Contract is non-null whenever lHasInvariants is false.
      if (!lHasInvariants)
      {
        if (aMethod.Contract == null || aMethod.Contract.Requires == null && aMethod.Contract.Ensures == null)
          return true;
      }

      aScope = ScopeContext.Resolve(aScope as ScopeContext, aType, aMethod);

      // A body that is not a block is wrapped in a new one and reparented to it, so statements can
      // be inserted before and after it.
      BlockNode2 lBlock = aMethod.Body as BlockNode2;
      if (lBlock == null)
      {
        lBlock = new BlockNode2((ElementBase2)null);
        aMethod.Body.Parent = lBlock;
        lBlock.Add(aMethod.Body);
        aMethod.Body = lBlock;
      }

      // Old-value captures are inserted at indexes 0, 1 and so on, keeping their order, ahead of
      // the original body.
      if (aMethod.Contract != null && aMethod.Contract.OldValues != null)
      {
        for (int i = 0; i < aMethod.Contract.OldValues.Count; i++)
        {
          AssignNode lAssign = new AssignNode(lBlock, aMethod.Contract.OldValues[i].Target, aMethod.Contract.OldValues[i].Value);
          lBlock.InsertChild(lAssign, i);
        }
      }

      // Requires asserts are then inserted from index 0, so they come before the captures. With
      // two captures and two requires, the block reads req0, req1, old0, old1, then the body.
      if (aMethod.Contract != null && aMethod.Contract.Requires != null && !InsertAssertions(aProject, aScope, lBlock, 0, aMethod.Contract.Requires))
        return false;

      // Every exit in the body is redirected to one label appended after it, so the ensures and
      // invariant calls added below run on each return path and are not skipped by an early exit.
      if (lHasInvariants || aMethod.Contract.Ensures != null)
      {
        LeafContext lExitLabel = new LeafContext(aMethod.Body);
        lExitLabel.Position.Assign(aMethod.Position);
        ExitRedirector lRedirector = new ExitRedirector(lExitLabel);
        lRedirector.Visit(aMethod.Body);
        lBlock.Add(lExitLabel);
      }

      // Ensures asserts go at the current end, after the exit label and before the invariant calls
      // appended next.
      if (aMethod.Contract != null && aMethod.Contract.Ensures != null && !InsertAssertions(aProject, aScope, lBlock, lBlock.Count, aMethod.Contract.Ensures))
        return false;

      // Static methods call the static check methods and instance methods call the instance ones.
      // Calls take the method's end position, and for public methods the public check runs before
      // the private one.
      if (aMethod.IsClassMember)
      {
        if (aMethod.Visibility == Visibility.Public && aType.StaticPublicInvariantMethod != null)
        {
          CallNode lCall = new CallNode();
          lCall.Position.Assign(aMethod.EndPosition);
          lCall.Method = aType.StaticPublicInvariantMethod;
          lBlock.Add(new AssignNode(lBlock, (ExpressionNode)null, lCall));
        }
        if (aType.StaticPrivateInvariantMethod != null)
        {
          CallNode lCall = new CallNode();
          lCall.Position.Assign(aMethod.EndPosition);
          lCall.Method = aType.StaticPrivateInvariantMethod;
          lBlock.Add(new AssignNode(lBlock, (ExpressionNode)null, lCall));
        }
      }
      else
      {
        if (aMethod.Visibility == Visibility.Public && aType.PublicInvariantMethod != null)
        {
          CallNode lCall = new CallNode();
          lCall.Position.Assign(aMethod.EndPosition);
          lCall.Method = aType.PublicInvariantMethod;
          if (!aMethod.IsClassMember)
            lCall.Self = new Prirara.Compiler.NullExpression();
          lBlock.Add(new AssignNode(lBlock, (ExpressionNode)null, lCall));
        }
        if (aType.PrivateInvariantMethod != null)
        {
          CallNode lCall = new CallNode();
          lCall.Position.Assign(aMethod.EndPosition);
          lCall.Method = aType.PrivateInvariantMethod;
          if (!aMethod.IsClassMember)
            lCall.Self = new Prirara.Compiler.NullExpression();
          lBlock.Add(new AssignNode(lBlock, (ExpressionNode)null, lCall));
        }
      }

      return true;
    }

    /// <summary>
    /// Inserts one entry-method call per clause into aBlock, starting at aIndex and advancing the
    /// index after each insert so the clauses keep their order. Returns false at the first
    /// condition whose type code is not 1, after reporting it against boolean; calls for earlier
    /// clauses stay. When GetEntryMethod returns null nothing is inserted and the index does not
    /// move.
    /// </summary>
    private static Boolean InsertAssertions(CompilerProject aProject, ResolutionContext aScope, BlockNode2 aBlock, int aIndex, ContractList aClauses)
    {
      for (int i = 0; i < aClauses.Count; i++)
      {
        CallNode lCall = new CallNode();
        lCall.Position.Assign(aClauses[i].Condition.Position);
        lCall.Kind = CallKind.Normal;
        lCall.Arguments.Add().Value = aClauses[i].Condition;
        if (aProject.GetArgumentType(aScope.CallContext, aClauses[i].Condition) == null || aProject.GetArgumentType(aScope.CallContext, aClauses[i].Condition).TypeCode != 1)
        {
          aProject.AddDiagnostic(aClauses[i].Condition, ErrorCode.TypeMismatchAssign, aProject.GetValueTypeName(aScope.CallContext, aClauses[i].Condition) + "|boolean");
          return false;
        }
        lCall.Arguments.Add().Value = aClauses[i].Message;
        lCall.Method = aProject.GetEntryMethod();
        if (lCall.Method != null)
        {
          AssignNode lAssign = new AssignNode(aBlock);
          lAssign.Position.Assign(aClauses[i].Condition.Position);
          lAssign.Source = lCall;
          aBlock.InsertChild(lAssign, aIndex);
          aIndex++;
        }
      }

      return true;
    }

    /// <summary>
    /// Walks an invariant condition and reports each non-private field of this class that it reads,
    /// using the instance's type for instance fields and the accessed type for static fields. It
    /// sets HasFatalError and keeps visiting through the base class, so nested accesses are checked
    /// too. Project, Method and ClassType must be set before VisitValue, as RewriteInvariant does.
    /// </summary>
    private class ExposureVisitor : ValueVisitor
    {
      private CompilerProject fProject;
      private MethodDefinition fMethod;
      private ClassSymbol fClassType;

      public CompilerProject Project
      {
        get
        {
          return fProject;
        }
        set
        {
          fProject = value;
        }
      }

      public MethodDefinition Method
      {
        get
        {
          return fMethod;
        }
        set
        {
          fMethod = value;
        }
      }

      public ClassSymbol ClassType
      {
        get
        {
          return fClassType;
        }
        set
        {
          fClassType = value;
        }
      }

      protected override ExpressionNode VisitFieldValue(ParamRefNode aValue)
      {
        // The instance's type is looked up in the context of the check method. An unknown type
        // skips the check.
        TypeReference lType = fProject.GetArgumentType(fMethod, aValue.Instance);
        if (lType != null)
        {
          // A generic instance also matches when its generic type equals the class, so a field
          // read through the class's own constructed type is caught.
          if (OverloadResolver.Compare(lType, fClassType, false, (IList<TypeReference>)null, false) || lType.Kind == TypeKind.GenericInstance && OverloadResolver.Compare(((GenericInstance)lType).GenericType, fClassType, false, (IList<TypeReference>)null, false))
          {
            if (aValue.Member.Visibility != MemberVisibility.Private)
            {
              fProject.ReportError(aValue, OpCode.InvariantsCanOnlyAccessPrivateFields, aValue.Member.DisplayName);
              fProject.HasFatalError = true;
            }
          }
        }
        return base.VisitFieldValue(aValue);
      }

      protected override ExpressionNode VisitStaticValue(FieldAccessExpression aValue)
      {
        if (aValue.Type != null)
        {
          if (OverloadResolver.Compare(aValue.Type, fClassType, false, (IList<TypeReference>)null, false) || aValue.Type.Kind == TypeKind.GenericInstance && OverloadResolver.Compare(((GenericInstance)aValue.Type).GenericType, fClassType, false, (IList<TypeReference>)null, false))
          {
            if (aValue.Field.Visibility != MemberVisibility.Private)
            {
              fProject.ReportError(aValue, OpCode.InvariantsCanOnlyAccessPrivateFields, aValue.Field.DisplayName);
              fProject.HasFatalError = true;
            }
          }
        }
        return base.VisitStaticValue(aValue);
      }
    }

    /// <summary>
    /// Rewrites each exit in a method body into a jump to the shared exit label. An exit that
    /// carries a value becomes a block that first assigns the value to a DefaultValueNode target
    /// and then jumps.
    /// </summary>
    private class ExitRedirector : ExpressionRewriter
    {
      private LeafContext fExitLabel;

      public ExitRedirector(LeafContext aExitLabel) : base(false)
      {
        fExitLabel = aExitLabel;
      }

      public override ElementBase2 VisitExit(ReferenceTemp aExit)
      {
        BlockNode2 lBlock;
        ScopedContext lGoto;
        if (aExit.ExitValue != null)
        {
          // The replacement block and the jump take the exit's parent, and the assignment takes
          // the exit's position.
          lBlock = new BlockNode2(aExit.Parent);
          lBlock.Add(new AssignNode((ElementBase2)lBlock, new DefaultValueNode(), aExit.ExitValue));
          lBlock[0].Position.Assign(aExit.Position);
          lGoto = new ScopedContext(aExit.Parent);
          lGoto.Scope = fExitLabel;
          lBlock.Add(lGoto);
          return lBlock;
        }

        // An exit without a value becomes a single jump that carries the exit's position.
        ScopedContext lJump = new ScopedContext(aExit.Parent);
        lJump.Scope = fExitLabel;
        if (aExit.ExitValue == null)
          lJump.Position.Assign(aExit.Position);
        return lJump;
      }
    }
  }
}
