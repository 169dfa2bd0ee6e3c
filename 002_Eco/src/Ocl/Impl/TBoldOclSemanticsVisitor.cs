/*
 * Performs semantic analysis of a parsed OCL expression tree: each node is visited, given its OCL
 * type, and checked against the model held by the helper. For operation calls it also picks the
 * overload from the symbol table. Analysis starts by passing a node to Traverse or TraverseList.
 * These set the node's resubscribe flag, let it accept this visitor, and then swap in whatever
 * node the visit left in replacementNode. That is how a node is rewritten: a bare name becomes a
 * variable reference or member, a member becomes an operation call, and an operation on a list
 * becomes a collect. Variable bindings, the implicit self variable and generated names come from
 * the shared environment, which let-expressions and iterations push onto and pop from.
 */
namespace Eco.Ocl.Impl
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Globalization;

  using Eco;
  using Eco.FrameworkImpl.Ocl;
  using Eco.Ocl.Support;
  using Eco.Support;
  using Eco.UmlRt;

  /// <summary>
  /// Visitor that fills in the OCL type, the chosen symbol and the constant flag of each node,
  /// rewriting nodes where the surface syntax was ambiguous.
  /// </summary>
  public class TBoldOclSemanticsVisitor : OclVisitor
  {
      /// <summary>
      /// Set by a visit method to ask the enclosing Traverse or TraverseList to put this node in
      /// place of the visited one; those callers reset it to null after consuming it, so at most
      /// one pending replacement exists at a time.
      /// </summary>
      private OclNode replacementNode = null;
      /// <summary>
      /// Copied onto each node's Resubscribe flag just before it is visited; member visits set it
      /// to true and the traversal helpers restore the previous value after a successful visit.
      /// </summary>
      private bool ReSubscribe = false;
      /// <summary>
      /// When true, derived members, transient members and transient classes raise an abort instead
      /// of being accepted.
      /// </summary>
      private bool fOnlyAllowPersistentSubset = false;
      /// <summary>
      /// Source of the candidate operations (overloads) for an operation or member name.
      /// </summary>
      private OclSymbolDictionary SymbolTable = null;
      /// <summary>
      /// Environment holding variable bindings, the current implicit variable and the generator for
      /// unique variable names; let and iteration visits push and pop bindings on it.
      /// </summary>
      private OclEnvironment fEnv = null;
      /// <summary>
      /// Gives access to the model and to the predefined OCL types (String, Integer, Real, Boolean
      /// and others) used when typing literals and results.
      /// </summary>
      private OclSupport fHelp = null;

      /// <summary>
      /// Only stores its arguments; no analysis happens until Traverse or TraverseList is called.
      /// </summary>
      public TBoldOclSemanticsVisitor(OclSupport Help,
                                          OclSymbolDictionary SymTab,
                                          OclEnvironment Env,
                                          bool OnlyPersistent) {
          fHelp = Help;
          fEnv = Env;
          SymbolTable = SymTab;
          fOnlyAllowPersistentSubset = OnlyPersistent;
      }

      /// <summary>
      /// Saves the value passed by reference into OldReSubscribe and then sets it to true; called
      /// with the ReSubscribe field, so the field itself becomes true and the caller later restores
      /// it from the saved copy.
      /// </summary>
      public void PushResubscribe(ref bool ReSubscribe, out bool OldReSubscribe) {
          OldReSubscribe = ReSubscribe;
          ReSubscribe = true;
      }

      /// <summary>
      /// Classifies how well actual argument ActArg fits formal type FormArg. A formal of type Any
      /// always conforms. A Type formal accepts any type node. When TypeTestValue equals the
      /// formal's UML type, the result is an exact match. Otherwise the argument must conform, or,
      /// when AllowImplicitCollect is set, be a list whose element type conforms. Failing both,
      /// Force turns the mismatch into an abort with position and type names instead of
      /// DoesntConform.
      /// </summary>
      public ArgumentConformanceStatus CheckArgumentType(OclNode ActArg,
                                                            IOclType FormArg,
                                                            bool Force,
                                                            bool AllowImplicitCollect,
                                                            IClassifier TypeTestValue) {
          if (!FormArg.IsSameType(OclTypeImpl.AnyType())) {
              // Type predicates (e.g. isType) have type "Type" as argument type.
              // Argument conformance is tested specially (allows any type).
              if (FormArg.IsSameType(OclTypeImpl.TypeType()) && ActArg.IsTypeNode) {
                  // Conforms...
              } else {
                  // Used for type operations whose source is a type node: the classifier the node
                  // names is compared directly with the formal's UML type.
                  if (TypeTestValue != null && TypeTestValue == FormArg.UMLType) {
                      return ArgumentConformanceStatus.PerfectMatch;
                  } else {
                      if (!ActArg.OclType.ConformsTo(FormArg)) {
                          // A list argument whose elements fit is accepted here;
                          // VisitTBoldOclOperation later wraps such a call in a collect over the
                          // list.
                          if (AllowImplicitCollect &&
                              ActArg.OclType.IsListType() &&
                              ActArg.OclType.ElementType.ConformsTo(FormArg)) {
                              // Conforms, need implicit collect
                          } else {
                              if (Force) {
                                  throw EBoldOCLAbort.CreateFmt("{0}:{1} does not conform to {2}",
                                                                     ActArg.Position,
                                                                     ActArg.OclType.Name(),
                                                                     FormArg.Name());
                              } else {
                                  return ArgumentConformanceStatus.DoesntConform;
                              }
                          }
                      }
                  }
              }
          }
          // Reached for every accepted case; identical types rank as PerfectMatch, which overload
          // resolution prefers over a mere conforming match.
          if (FormArg.IsSameType(ActArg.OclType)) {
              return ArgumentConformanceStatus.PerfectMatch;
          }
          return ArgumentConformanceStatus.Conforms;
      }

      /// <summary>
      /// Replaces each untyped named enum literal argument by a typed literal of the enum its
      /// formal parameter expects, matching literal names case-insensitively. Index i walks the
      /// formal parameters and, past the end, steps back by RepeatParameters to cycle the repeated
      /// tail. Example: three formals with RepeatParameters 2 give i = 0, 1, 2, 1, 2 for five
      /// arguments. A name the enum does not define raises an error.
      /// </summary>
      public void ReplaceEnumLiterals(TBoldOclNodeList Args, IOclOperation Op) {
          int i = 0;
          for (int j = 0; j < Args.Count(); j++) {
              IOclType fType = Op.FormalParameters[i];
              // Only named literals meeting an enum formal that carries a UML type are rewritten;
              // all other arguments are left as they are.
              if (fType.IsEnumType() && fType.HasUmlType() && (Args[j] is IOclNamedEnumLiteral)) {
                  IOclNamedEnumLiteral NamedEnum = (IOclNamedEnumLiteral)Args[j];
                  IEnumerationType EnumType = (IEnumerationType)fType.UMLType;
                  TBoldOclTypedEnumLiteral TypedEnumValue = null;
                  for (int ix = 0; ix < EnumType.Literals.Count; ix++)
                  {
                      if (EcoSupport.CaseIndependentEqual(EnumType.Literals[ix].Name, NamedEnum.Name))
                      {
                          TypedEnumValue = new TBoldOclTypedEnumLiteral();
                          TypedEnumValue.EnumType = EnumType;
                          TypedEnumValue.EnumValue = EnumType.Literals[ix];

                          Args[j] = TypedEnumValue;
                          break;
                      }
                  }
                  // Stays null only when no literal of the enum matched the name, because a match
                  // assigns it before the break.
                  if (TypedEnumValue == null) {
                      throw new EBoldOCLError(string.Format("{0}:Enumeration {1} does not have a value called {2}", -1, EnumType.Name, NamedEnum.Name));
                  }
              }
              // Moves to the next formal; past the last one it steps back into the repeating group
              // instead of running off the array.
              i = i + 1;
              if (i >= Op.FormalParameters.Length) {
                  i = i - Op.RepeatParameters;
              }
          }
      }

      /// <summary>
      /// Analyses one node and returns the node that should stand in its place, which differs from
      /// InNode when the visit set replacementNode.
      /// </summary>
      public OclNode Traverse(OclNode InNode) {

          OclNode result;

          OclNode N = InNode;

          // A list coercion from an earlier pass is peeled off so the inner node is analysed
          // afresh; the owning operation adds coercions again after choosing its symbol.
          if (N is OclListCoercion)
          {
              OclListCoercion List = (OclListCoercion)N;
              N = List.Child;
              N.NeedsListCoercion = false;
              List.Child = null;
          }

          // The node records the resubscribe setting in force when it is reached, before its own
          // visit may change the field.
          N.Resubscribe = ReSubscribe;
          N.SetReferenceElement(null);

          // ReSubscribe is restored only when the visit returns normally; on an exception the
          // field keeps whatever the visit left.
          bool OldReSubscribe = ReSubscribe;
          try
          {
              N.AcceptVisitor(this);
              ReSubscribe = OldReSubscribe;
          }

          finally {
              // Runs even when the visit throws, so a replacement requested before the failure is
              // still consumed and never leaks into a later, unrelated traversal.
              if (replacementNode != null) { 
                  N = replacementNode;
                  replacementNode = null;
              }
          }

          result = N;
          return result;
      }

      /// <summary>
      /// Same steps as Traverse but in place on list entries Start to Stop inclusive, so each
      /// replacement node is written straight back into the list; a Stop below Start, as with an
      /// empty tail, visits nothing.
      /// </summary>
      public void TraverseList(TBoldOclNodeList List,
                                   int Start,
                                   int Stop) {
          for (int i = Start; i <= Stop; i++) {

              // Unwrap an earlier list coercion so the child is re-analysed; coercion is decided
              // again by the parent.
              if (List[i] is OclListCoercion) {
                  OclListCoercion LC = (OclListCoercion)List[i];
                  List[i] = LC.Child;
                  List[i].NeedsListCoercion = false;
                  LC.Child = null;
              }

              List[i].Resubscribe = ReSubscribe;
              List[i].SetReferenceElement(null);

              // Saved before the visit so changes a child makes to ReSubscribe do not leak to its
              // siblings.
              bool OldReSubscribe = ReSubscribe;
              try
              {
                  List[i].AcceptVisitor(this);
                  ReSubscribe = OldReSubscribe;                    
              }
              finally 
              {
                  if (replacementNode != null) {
                      List[i] = replacementNode;
                      replacementNode = null;
                  }
              }                                   
          }
      }

      /// <summary>
      /// Returns all operations registered under the name; callers treat an empty array as an
      /// undefined operation.
      /// </summary>
      public IOclOperation[] FindSymbol(string name) {

          IOclOperation[] result = SymbolTable.GetSymbols(name);

          return result;
      }

      /// <summary>
      /// Wraps each argument flagged NeedsListCoercion in a list-coercion node typed as the
      /// collection of the argument's type, so a single value can be passed where a list is
      /// expected.
      /// </summary>
      public void AddListCoercionOnArgs(OclOperation N) {
          
          for (int i = 0; i < N.Args.Count(); i++) {
              if (N.Args[i].NeedsListCoercion) {
                  OclListCoercion LC = new OclListCoercion(N.Args[i]);
                  LC.OclType = N.Args[i].OclType.CollectionType;
                  N.Args[i] = LC;
              }
          }
      }

      /// <summary>
      /// Rewrites N, whose source is a list, as a collect over that list that applies the same
      /// operation to each element through a fresh loop variable. Example: with source S and
      /// operation f(S, a), the result is collect over S with loop variable g and body f(g, a),
      /// where g is a generated name. The new node is analysed at once and handed back through
      /// replacementNode.
      /// </summary>
      public void VisitTBoldOclOperation_FixImplicitCollect(OclOperation N) {

          // Validation has proved that first param conforms to list type and that
          // this operation doesn't take a list as its first parameter. Translate to:
          // argument.collect(IntVar|operationName(IntVar, ...))

          // Build operation to put inside collect...
          OclOperation NewOp = new OclOperation();
          // Remove the list source from N; it becomes the collection the new iteration loops over.
          OclNode SelfArg = N.Args[0];
          N.Args.Delete(0);

          // A generated name keeps the loop variable from clashing with names the user wrote.
          string GenSym = fEnv.MakeGenSymName();
          TBoldOclVariableReference VarRef = new TBoldOclVariableReference();

          VarRef.VariableName = GenSym;
          VarRef.Position = N.Position;

          NewOp.OperationName = N.OperationName;
          NewOp.Position = N.Position;
          NewOp.Args.Add(VarRef);

          // Add rest of args.
          for (int i = 0; i < N.Args.Count(); i++) {
              NewOp.Args.Add(N.Args[i]);
          }
          // N's arguments now belong to the new nodes; clearing the list leaves no node shared
          // between two parents.
          N.Args.Clear();

          // Build collect
          TBoldOclIteration Collect = new TBoldOclIteration();

          // The name "Collect" must resolve in the symbol table when VisitTBoldOclIteration looks
          // it up.
          Collect.IteratorSpecifier = TBoldOCLIteratorSpecifier.OclCollect;
          Collect.OperationName = "Collect";
          Collect.Position = N.Position;

          Collect.Args.Add(SelfArg);
          Collect.Args.Add(NewOp);
          
          // The binding shares the generated name with VarRef, so VarRef resolves to this loop
          // variable once the iteration pushes it.
          OclVariableBinding LoopVarBind = new OclVariableBinding();
          LoopVarBind.VariableName = GenSym;
          Collect.LoopVar = LoopVarBind;

          TBoldOclNodeList NodeList = new TBoldOclNodeList();
          NodeList.Add(Collect);

          // A one-element list lets TraverseList run the iteration visit and apply any replacement
          // it requests before the result is taken.
          try
          {
              TraverseList(NodeList, 0, 0);
          }
          finally
          {
              // Pass resulting node upwards to Traverse()
              replacementNode = NodeList[0];
              NodeList[0] = null;
          }
      }

      /// <summary>
      /// True when each formal parameter of op1 conforms to the one at the same index in op2,
      /// meaning op1 is at least as specific; op2 must have at least as many formals as op1.
      /// </summary>
      public bool VisitTBoldOclOperation_OperationParamsConform(IOclOperation op1, IOclOperation op2) {
          bool allConform = true;
          for (int i = 0; i < op1.FormalParameters.Length; i++)
          {
              allConform = allConform && op1.FormalParameters[i].ConformsTo(op2.FormalParameters[i]);
          }
          return allConform;
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      //       MUST update the globals below to match the "proper"
      //       world space of the AST.
      public override void VisitTBoldOclOperation(OclOperation N) {
          // A null first argument stands for an omitted source, which is filled with a reference
          // to the current implicit variable.
          if (N.Args.Count() > 0 && N.Args[0] == null) {
              TBoldOclVariableReference VarVal = new TBoldOclVariableReference();
              VarVal.VariableBinding = fEnv.CurrentImplicitVariable();
              VarVal.VariableName = VarVal.VariableBinding.VariableName;
              VarVal.OclType = VarVal.VariableBinding.OclType;
              VarVal.Position = N.Position;
              N.Args[0] = VarVal;
          }

          // Get possible operations from operator table
          IOclOperation[] PossibleOps = FindSymbol(N.OperationName);

          // Check if there exists functions/computations for this name
          if (PossibleOps.Length == 0) {
              throw EBoldOCLAbort.CreateFmt("{0}:Undefined operation: {1}",
                                                N.Position,
                                                N.OperationName);
          }

          // Check if there is some good overload by looking at only parameter count.
          List<IOclOperation> ActualParameterCountOperations = new List<IOclOperation>();

          // First filter by argument count only; type-based matching below runs just on these
          // candidates.
          for (int i = 0; i < PossibleOps.Length; i++) {
              IOclOperation fOp = PossibleOps[i];
              if (CheckParamCount(fOp, N)) {
                  ActualParameterCountOperations.Add(fOp);
              }
          }

          // The count in the message leaves out argument 0, the source, so it shows only the
          // parameters the user wrote.
          if (ActualParameterCountOperations.Count == 0) {
              throw EBoldOCLAbort.CreateFmt("{0}:There is no version of {1} that takes {2} parameters",
                                                N.Position,
                                                N.OperationName,
                                                N.Args.Count() - 1);
          }

          // Starts as constant and is ANDed with each argument later; any failure resets it to
          // false in the outer catch.
          N.IsConstant = true;

          try
          {

              // Support for local defines...
              if (N is TBoldOclLetOperation) {
                  // The let value is typed first and its type copied to the binding; the binding
                  // is pushed so the body arguments can resolve the let variable, and it is popped
                  // in the finally below.
                  TBoldOclLetOperation N1 = (TBoldOclLetOperation)N;
                  N1.variableValue = Traverse(N1.variableValue);
                  N1.variableBinding.OclType = N1.variableValue.OclType;
                  fEnv.PushBinding(N1.variableBinding);
              }

              try
              {
                  // For if, or and and, argument 0 is traversed with resubscribe forced on and the
                  // rest with the saved setting; the arguments after the first are the ones whose
                  // evaluation depends on it.
                  string OpName = N.OperationName.ToLower(CultureInfo.InvariantCulture);
                  if (OpName == "if" || OpName == "or" || OpName == "and") {
                      // Resubscribe in arg 1, and then start Travering the others
                      // that are conditional...
                      bool OldReSubscribe = ReSubscribe;
                      ReSubscribe = true;
                      TraverseList(N.Args, 0, 0);
                      ReSubscribe = OldReSubscribe;
                      TraverseList(N.Args, 1, N.Args.Count() - 1);
                  } else {
                      TraverseList(N.Args, 0, N.Args.Count() - 1);
                  }

                  // With a single count-matched candidate, a type mismatch aborts at once with a
                  // precise message from CheckArgumentType instead of ending in the generic
                  // no-version error.
                  bool AllowForce = ActualParameterCountOperations.Count == 1;
                  IOclOperation PerfectMatch = null;

                  // Works on the count-filtered candidates from here on.
                  PossibleOps = new IOclOperation[ActualParameterCountOperations.Count];
                  ActualParameterCountOperations.CopyTo(PossibleOps);

                  List<IOclOperation> Matching = new List<IOclOperation>();
                  ActualParameterCountOperations = null;

                  ArgumentConformanceStatus ArgStatus;

                  // For each candidate, every argument is checked against its formal. MatchOp
                  // means all conform; MatchExact means all are perfect matches.
                  for (int i = 0; i < PossibleOps.Length; i ++) {

                      IOclType FormArg;
                      bool MatchOp = true;
                      bool MatchExact = true;                                    

                      IOclOperation fOp = PossibleOps[i];

                      for (int AIndex = 0; AIndex < N.Args.Count(); AIndex ++) {

                          // GetFormArgIndex maps an argument index onto a formal index, taking
                          // repeated parameters into account.
                          FormArg = fOp.FormalParameters[BoldOclSemantics.Units.BoldOclSemantics.GetFormArgIndex(AIndex, fOp)];
                          // For type operations argument 0 must be a type node, whose named
                          // classifier is passed as the test value; anything else cannot match.
                          if (AIndex == 0 && fOp.IsTypeOperation) {
                              if (N.Args[AIndex] is OclTypeNode) {
                                  ArgStatus = CheckArgumentType(N.Args[AIndex], FormArg, AllowForce, (AIndex == 0), ((OclTypeNode)N.Args[AIndex]).ClassifierValue);
                              }
                              else {
                                  ArgStatus = ArgumentConformanceStatus.DoesntConform;
                              }
                          }
                          else {
                              ArgStatus = CheckArgumentType(N.Args[AIndex], FormArg, AllowForce, (AIndex == 0), null);
                          }

                          // Implicit collect is allowed only on argument 0 (the AIndex == 0 flag),
                          // so later arguments must conform directly.
                          MatchOp = MatchOp && ((ArgStatus == ArgumentConformanceStatus.Conforms) ||
                                                    (ArgStatus == ArgumentConformanceStatus.PerfectMatch));

                          MatchExact = MatchExact && (ArgStatus == ArgumentConformanceStatus.PerfectMatch);
                      }

                      // Two candidates that both match exactly are ambiguous and abort as a
                      // duplicate overload.
                      if (MatchExact) {
                          if (PerfectMatch != null) {
                              throw EBoldOCLAbort.CreateFmt("{0}:Duplicate overload for method \"{1}\"",
                                                                N.Position, 
                                                                N.OperationName);
                          } else {
                              PerfectMatch = fOp;
                          }
                      } else if (MatchOp) {
                          // Remove earlier less specific ops.                       
                          for (int MatchIndex = Matching.Count - 1; MatchIndex >= 0; MatchIndex --) {
                              // Matching keeps only the most specific conforming candidates. If
                              // the new op's formals all conform to an earlier one's, the earlier,
                              // more general op is dropped. If an earlier op's formals all conform
                              // to the new one's, the new op is discarded and the scan stops.
                              if (VisitTBoldOclOperation_OperationParamsConform(fOp, Matching[MatchIndex])) {
                                  // Previous less specialized, remove previous and add new
                                  Matching.RemoveAt(MatchIndex);
                              } else if (VisitTBoldOclOperation_OperationParamsConform(Matching[MatchIndex], fOp)) {
                                  // New op less specific, don't add new
                                  fOp = null;
                                  break;
                              }
                          }

                          if (fOp != null) {
                              Matching.Add(fOp);
                          }
                      }
                  }

                  // An exact match wins over any conforming ones; otherwise only a single
                  // surviving conforming candidate is accepted.
                  if (PerfectMatch != null) {
                      N.Symbol = PerfectMatch;

                  } else if (Matching.Count == 1) {
                      N.Symbol = Matching[0];

                  } else {
                      // Generate message
                      IOclOperation Op;
                      // The first remaining candidate only decides whether the message shows the
                      // call as postfix or infix.
                      if (Matching.Count > 0) {
                          Op = Matching[0];
                      } else if (PossibleOps.Length > 0) {
                          Op = PossibleOps[0];
                      } else {
                          Op = null;
                      }

                      StringBuilder strArgs = new StringBuilder();

                      // Postfix form reads like "Source.op(T1, T2)"; the other form reads like
                      // "Source op T1", with argument types joined by commas.
                      if (Op != null && Op.IsPostFix) {
                         strArgs.Append(N.Args[0].OclType.Name() + "."+ N.OperationName + "(");
                      } else {
                         strArgs.Append(N.Args[0].OclType.Name() + " "+ N.OperationName + " ");                      
                      }                                              
                      
                      for (int i = 1; i < N.Args.Count(); i ++) {
                          if (i != 1) {
                              strArgs.Append(", ");
                          }
                          strArgs.Append(N.Args[i].OclType.Name());
                      }                      

                      if (Op != null && Op.IsPostFix) {
                          strArgs.Append(')');                          
                      }                      

                      // Several equally specific candidates remain, so the error lists every
                      // signature along with the call's argument types.
                      if (Matching.Count > 1) {
                          StringBuilder Overloads = new StringBuilder();
                          Overloads.Append(Environment.NewLine);

                          foreach (IOclOperation fOp in Matching) {
                              Overloads.Append(OclTypeMethodInstaller.GetOpSignature(fOp));
                              Overloads.Append(Environment.NewLine);
                          }
                          throw EBoldOCLAbort.CreateFmt("{0}:Ambigous overload for method \"{1}\". Signatures: {2} Current call: {3}",
                                                            N.Position,
                                                            N.OperationName,
                                                            Overloads.ToString(),
                                                            strArgs.ToString());

                      } else {
                          throw EBoldOCLAbort.CreateFmt("{0}:There is no version of {1} that takes these parameter types ({2})",
                                                            N.Position,
                                                            N.OperationName,
                                                            strArgs.ToString());
                      }
                  }

                  // Now that we've figuerd out our symbol, we may insert
                  // any list-coercion nodes...
                  for (int i = 0; i < N.Args.Count(); i ++) {
                      // Mark list coercion needed if arguments conform and arg[i] doesn't
                      // Left for semantic analysis to find that there is no conformance...
                      if (!N.Args[i].OclType.IsListType() &&
                          N.Symbol.FormalParameters[BoldOclSemantics.Units.BoldOclSemantics.GetFormArgIndex(i, N.Symbol)].IsListType()) {
                          // Marks a single-valued argument whose chosen formal is a list;
                          // AddListCoercionOnArgs wraps it further down.
                          N.Args[i].NeedsListCoercion = true;
                      }
                  }

                  // Named enum literals can only be typed once the symbol, and with it the
                  // expected enum type, is known.
                  ReplaceEnumLiterals(N.Args, N.Symbol);

                  // Support for implicit collect
                  if (!(N is TBoldOclLetOperation) && N.Args[0].OclType.IsListType() &&
                      N.Symbol.FormalParameters[0].IsListType() == false) {
                      // A list source passed to an operation whose first formal is not a list
                      // becomes a collect; that path analyses and types the new node itself, so
                      // the steps in the else branch are skipped.
                      VisitTBoldOclOperation_FixImplicitCollect(N);
                  } else {

                      // The call is constant only when each of its arguments is.
                      for (int i = 0; i < N.Args.Count(); i++) {
                          N.IsConstant = N.IsConstant && N.Args[i].IsConstant;
                      }

                      // Order matters: coercion wrappers go in before typing and validation, so
                      // both see the final argument nodes.
                      AddListCoercionOnArgs(N);
                      DeduceBoldType(N);
                      SymbolValidation(N);

                      // Both operands are reduced to their element types first. Example:
                      // Sequence(A) against B compares A with B, and passes if either conforms to
                      // the other.
                      if (N.Symbol.ArgsNeedCommonType) {
                          IOclType T1 = N.Args[0].OclType;
                          if (T1.IsListType()) {
                              T1 = T1.ElementType;
                          }

                          IOclType T2 = N.Args[1].OclType;
                          if (T2.IsListType()) {
                              T2 = T2.ElementType;
                          }

                          if (!T2.ConformsTo(T1) && !T1.ConformsTo(T2)) {
                              throw EBoldOCLAbort.CreateFmt("{0}: In \"{1}\", one of the arguments must conform to the other ({2} and {3} does not)"
                                                                , N.Position, N.Symbol.Name, T1.Name(), T2.Name());
                          }
                      }
                  }
              }
              finally
              {
                  // Support for local defines...
                  if (N is TBoldOclLetOperation) {
                      // Undoes the let binding pushed above, whether or not analysis succeeded.
                      fEnv.popBinding();
                  }
              }

          } catch (Exception e) {
              // A node whose analysis failed is never left marked as constant.
              N.IsConstant = false;
              throw e;
          }            
      }

      /// <summary>
      /// True when the argument count equals the formal count, or when extra arguments fill whole
      /// repeat groups. Example: three formals with RepeatParameters 2 accept 3, 5 or 7 arguments
      /// but not 4 or 6. With RepeatParameters 0 only the exact count passes.
      /// </summary>
      public bool CheckParamCount(IOclOperation Op, OclOperation N) {
          
          int N1 = Op.FormalParameters.Length;
          bool FewerOrEqualsParams = (N.Args.Count() == N1 );
          bool MoreParams = (Op.RepeatParameters > 0 && N.Args.Count() > N1 &&
                                 ((N.Args.Count() - N1) % Op.RepeatParameters == 0));
          return FewerOrEqualsParams ? true : MoreParams;
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      //       MUST update the globals below to match the "proper"
      //       world space of the AST.
      public override void VisitTBoldOclIteration(TBoldOclIteration N) {
          
          // Get possible operations from operator table
          IOclOperation[] PossibleOps = FindSymbol(N.OperationName);

          // Check if there exists functions/computations for this name
          if (PossibleOps.Length == 0) {
              throw EBoldOCLAbort.CreateFmt("{0}:Undefined operation: {1}",
                                                N.Position,
                                                N.OperationName);
          }

          // Check if there is some good overload by looking at only parameter count.
          if (PossibleOps.Length > 1) {
              // With several candidates, exactly one must pass the count check; iterators do not
              // resolve overloads by argument type.
              N.Symbol = null;

              for (int i = 0; i < PossibleOps.Length; i ++) {
                  if (CheckParamCount(PossibleOps[i], N)) {
                      if (N.Symbol != null) {
                          throw EBoldOCLAbort.CreateFmt("{0}:Overloaded operations with the same number of parameters not supported for iterators ({1})",
                                                            N.Position,
                                                            N.OperationName);
                      }
                      N.Symbol = PossibleOps[i];
                  }
              }

              if (N.Symbol == null) {
                  throw EBoldOCLAbort.CreateFmt("{0}:No overloaded operator for {1} with {2} parameters", 
                                                    N.Position, 
                                                    N.OperationName,
                                                    N.Args.Count() - 1);
              }
          } else {
              // Only one symbol, check that it takes N.Args-1 arguments...
              N.Symbol = PossibleOps[0];
              // A single candidate is taken as the symbol before the check, so the message can
              // report its expected count, excluding the source.
              if (CheckParamCount(PossibleOps[0], N) == false) {
                  throw EBoldOCLAbort.CreateFmt("{0}:{1} parameters expected, {2} found...",
                                                    N.Position,
                                                    N.Symbol.FormalParameters.Length - 1,
                                                    N.Args.Count() - 1);
              }
          }
          
          bool OldReSubscribe;
          // The source (argument 0) is traversed with resubscribe forced on; the saved value is
          // restored before the body is analysed.
          PushResubscribe(ref ReSubscribe, out OldReSubscribe);                
          TraverseList(N.Args, 0, 0);
          // With force on, a source that does not conform aborts here, and implicit collect is not
          // allowed for an iterator's source.
          CheckArgumentType(N.Args[0], N.Symbol.FormalParameters[0], true, false, null);

          if (!N.Args[0].OclType.IsListType() && N.Symbol.FormalParameters[0].IsListType()) {
              N.Args[0].NeedsListCoercion = true;
          }
          
          // Constancy starts from the source and is then ANDed with each body argument.
          N.IsConstant = N.Args[0].IsConstant;

          try
          {
              ReSubscribe = OldReSubscribe;

              // An iteration written without a loop variable still gets a binding with a generated
              // name, so the body has a variable to resolve.
              if (N.LoopVar == null) {
                  N.LoopVar = new OclVariableBinding();
              }

              if (string.IsNullOrEmpty(N.LoopVar.VariableName)) {
                  N.LoopVar.VariableName = fEnv.MakeGenSymName();
              }

              AddListCoercionOnArgs(N);

              N.LoopVar.SetReferenceElement(null);

              // An untyped loop variable takes the element type of the source. A non-list source
              // at this point is treated as an internal error.
              if (N.LoopVar.OclType.IsSameType(OclTypeImpl.AnyType())) {
                  if (N.Args[0].OclType.IsListType()) {
                      N.LoopVar.OclType = N.Args[0].OclType.ElementType;
                  } else {
                      throw EBoldOCLInternalError.CreateFmt("{0}:Unknown type ({1}) of loop variable",
                                                                N.Position,
                                                                N.Args[0].OclType.Name());
                  }
              }                                                      

              // The loop variable is visible only while the body arguments are analysed; the
              // finally pops it even if analysis fails.
              fEnv.PushBinding(N.LoopVar);
              try
              {
                  TraverseList(N.Args, 1, N.Args.Count() - 1);

                  // Body arguments are checked with force on, so a mismatch aborts with the
                  // conformance message.
                  for (int i = 1; i < N.Args.Count(); i ++) {
                      N.IsConstant = N.IsConstant && N.Args[i].IsConstant;
                      CheckArgumentType(N.Args[i],
                                            N.Symbol.FormalParameters[BoldOclSemantics.Units.BoldOclSemantics.GetFormArgIndex(i, N.Symbol)], true, false, null);
                  }                                    
              }

              finally {
                  fEnv.popBinding();
              }

              // The remaining steps mirror the operation visit: enum literals are typed, coercions
              // wrapped, then the result is typed and validated.
              ReplaceEnumLiterals(N.Args, N.Symbol);
              AddListCoercionOnArgs(N);
              DeduceBoldType(N);
              SymbolValidation(N);

          } catch (Exception e) {
              N.IsConstant = false;
              throw e;
          }
      }

      /// <summary>
      /// Tries to reinterpret member N as a call to a one-parameter operation (the source only)
      /// whose formal accepts N.MemberOf, allowing a list source to match through implicit collect.
      /// Returns false and changes nothing when no dot-notation candidate exists. Otherwise it
      /// builds and analyses the call and leaves it in replacementNode.
      /// </summary>
      public bool TestForOperation(TBoldOclMember N) {
          OclOperation op;
          
          IOclOperation SelfOp = null;
          IOclOperation Chosen;

          bool result = false;
          IOclOperation[] PossibleOps = FindSymbol(N.MemberName);
          for (int i = 0; i < PossibleOps.Length; i ++) {
              if (PossibleOps[i].FormalParameters.Length == 1) {
                  ArgumentConformanceStatus ArgStatus;
                  // Type operations on a type-node source compare against the classifier the node
                  // names.
                  if (PossibleOps[i].IsTypeOperation && N.MemberOf is OclTypeNode) {
                      ArgStatus = CheckArgumentType(N.MemberOf, PossibleOps[i].FormalParameters[0], false, true, ((OclTypeNode)N.MemberOf).ClassifierValue);
                  }
                  else {
                      ArgStatus = CheckArgumentType(N.MemberOf, PossibleOps[i].FormalParameters[0], false, true, null);
                  }
                  if (ArgStatus != ArgumentConformanceStatus.DoesntConform) {
                      if (SelfOp == null) {
                          SelfOp = PossibleOps[i];
                      } else {
                          // A later candidate replaces the chosen one only when its formal is
                          // strictly more specific: it conforms to the current one, but not the
                          // reverse.
                          if (PossibleOps[i].FormalParameters[0].ConformsTo(SelfOp.FormalParameters[0]) &&
                              SelfOp.FormalParameters[0].ConformsTo(PossibleOps[i].FormalParameters[0]) == false) {
                              SelfOp = PossibleOps[i];
                          }
                      }
                  }
              }
          }

          Chosen = SelfOp;
          if (Chosen != null && Chosen.IsDotNotation) {

              // Qualifiers belong to member access and cannot be passed to an operation.
              if (N.Qualifier != null && N.Qualifier.Count() > 0) {
                  throw EBoldOCLAbort.CreateFmt("{0}: Operations can not have qualifiers ({1})",
                                                    N.Position,
                                                    N.MemberName);
              }

              op = new OclOperation();
              op.Symbol = Chosen;
              op.Resubscribe = ReSubscribe;
              op.OperationName = N.MemberName;
              // The already analysed source is moved into the call and detached from N, so the
              // node has one parent.
              op.Args.Add(N.MemberOf);
              ReplaceEnumLiterals(op.Args, op.Symbol);
              N.MemberOf = null;
              op.Position = N.Position;

              try
              {
                  // Visits the call directly, not through Traverse, so a replacement it requests
                  // (such as an implicit collect) is still pending when the finally runs.
                  op.AcceptVisitor(this);                    
              }
              finally {
                  // Keeps a replacement already requested by the call's own visit; only when none
                  // exists does the call itself replace the member.
                  if (replacementNode == null) {
                      replacementNode = op;
                  }
              }

              result = true;
          }
          return result;
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      // MUST update the globals below to match the "proper"
      // world space of the AST.
      public override void VisitTBoldOclMember(TBoldOclMember N) {
          // Any member access makes the rest of this subtree resubscribe; Traverse restores the
          // previous value afterwards.
          ReSubscribe = true;

          // Members are resolved against the model, so an expression analysed without a model
          // aborts here.
          if (fHelp.Model == null) {
              throw EBoldOCLAbort.CreateFmt("{0}:This expression needs a context/model",
                                                N.Position);
          }

          // A bare name is either a variable, which replaces this node, or a member of the current
          // implicit variable, which becomes the source.
          if (N.MemberOf == null) {
              OclVariableBinding VarBind = fEnv.Lookup(N.MemberName);
              if (VarBind == null) {
                  TBoldOclVariableReference VarVal = new TBoldOclVariableReference();
                  VarVal.VariableBinding = fEnv.CurrentImplicitVariable();
                  VarVal.VariableName = VarVal.VariableBinding.VariableName;
                  VarVal.OclType = VarVal.VariableBinding.OclType;
                  VarVal.Position = N.Position;

                  N.MemberOf = VarVal;
              } else {
                  TBoldOclVariableReference VarVal = new TBoldOclVariableReference();
                  VarVal.VariableBinding = VarBind;
                  VarVal.VariableName = N.MemberName;
                  VarVal.Resubscribe = N.Resubscribe;
                  VarVal.Position = N.Position;
                  VarVal.OclType = VarBind.OclType;
                  if (VarVal.OclType.IsSameType(OclTypeImpl.AnyType())) {
                      throw EBoldOCLInternalError.CreateFmt("{0}:This variable ({1}) has no value or type",
                                                                N.Position,
                                                                VarVal.VariableName);
                  }
                  // The variable reference stands in for this node; no member lookup happens.
                  replacementNode = VarVal;
                  return;
              }
          } else {
              // An explicit source is analysed first, since its type decides where the member is
              // looked up.
              N.MemberOf = Traverse(N.MemberOf);
          }           

          // ok, we have simplified cases with bindings off...
          // now it's time to check members...            
          IOclType MemberType = N.MemberOf.OclType;
          IFeaturedType ClassType;
          IOclType AttrType;

          // The source has type Any. Unless the name is an operation, it is read as a class name
          // and typed as the collection of that class.
          if (MemberType.IsSameType(OclTypeImpl.AnyType())) {
              if (TestForOperation(N) == false)
              {
                  // Weird thing... Type void or null
                  IClass TypeName = (IClass)fHelp.Model.GetClassifierByName(N.MemberName);
                  if (TypeName == null) {
                      throw EBoldOCLAbort.CreateFmt("{0}:\"{1}\" is not a class name in the model",
                                                       N.Position,
                                                       N.MemberName);
                  }
                  N.OclType = new OclTypeImpl(TypeName.CollectionType);
                  N.MemberType = null;
              }
          } else {
              // For a list source the member is looked up on the element type.
              if (MemberType.IsListType()) {
                  AttrType = MemberType.ElementType;
              } else {
                  AttrType = MemberType;
              }

              if (AttrType.IsFeaturedType()) {
                  ClassType = (IFeaturedType)AttrType.UMLType;
                  // Matches by name against every structural feature of the type.
                  N.MemberMeta = ClassType.AllStructuralFeatures.GetItemByName(N.MemberName);

                  if (N.MemberMeta != null) {
                      IClassifier t;
                      // Multiplicity decides the member's type. Example: an upper bound of 1 gives
                      // the plain type, while an upper bound of 3 or an unbounded one gives its
                      // collection type.
                      if (N.MemberMeta.Multiplicity.IsUnbounded) {
                          t = N.MemberMeta.Type_.CollectionType;
                      } else if (N.MemberMeta.Multiplicity.Upper > 1) {
                          t = N.MemberMeta.Type_.CollectionType;
                      } else {
                          t = N.MemberMeta.Type_;
                      }
                      N.MemberType = new OclTypeImpl(t);
                      if (fOnlyAllowPersistentSubset) {
                          if (N.MemberMeta.IsDerived) {
                              throw EBoldOCLAbort.CreateFmt("{0}:Derived members can not be used here ({1})",
                                                                N.Position,
                                                                N.MemberName);
                          }
                          // For association ends, persistence is read from the first entry of
                          // their Association; other members carry their own Persistent flag.
                          if (N.MemberMeta is IAssociationEnd) {
                              if (!((IAssociationEnd)N.MemberMeta).Association[0].Persistent) {
                                  throw EBoldOCLAbort.CreateFmt("{0}:Transient members can not be used here ({1})",
                                                                    N.Position,
                                                                    N.MemberName);
                              }
                          }
                          else {
                              if (!N.MemberMeta.Persistent) {
                                  throw EBoldOCLAbort.CreateFmt("{0}:Transient members can not be used here ({1})",
                                                                    N.Position,
                                                                    N.MemberName);
                              }
                          }
                      }
                  } else {
                      // some operation, as for example 'isEmpty()'...
                      N.MemberType = OclTypeImpl.AnyType();
                      // Not a structural feature, so the name must resolve to an operation or the
                      // access aborts.
                      if (TestForOperation(N) == false) {

                          throw EBoldOCLAbort.CreateFmt("{0}:\"{1}\" is not a member of \"{2}\"",
                                                            N.Position, 
                                                            N.MemberName, 
                                                            AttrType.Name());
                      }
                  }

                  // Deduce type..
                  if (!N.MemberType.IsListType() && MemberType.IsListType()) {
                      // A single-valued member reached through a list source becomes a collection.
                      // Example: a name member of String on a list of objects yields a collection
                      // of String.
                      N.OclType = N.MemberType.CollectionType();
                  } else {
                      N.OclType = N.MemberType;
                  }

              } else if (AttrType.IsPrimitiveType() || AttrType.IsEnumType()) {
                  // Primitive, enum and Type values have no structural members; only operations
                  // can follow them.
                  if (TestForOperation(N) == false) {
                      throw EBoldOCLAbort.CreateFmt("{0}:Attributes can not have members (tried {1}.{2})",
                                                        N.Position,
                                                        AttrType.Name(),
                                                        N.MemberName);
                  }
              } else if (AttrType.IsSameType(OclTypeImpl.TypeType())) {
                  if (TestForOperation(N) == false) {
                      throw EBoldOCLAbort.CreateFmt("{0}:Types can not have members (tried {1}.{2})",
                                                        N.Position,
                                                        AttrType.Name(),
                                                        N.MemberName);
                  }
              }
          }
          // Member access never counts as constant, because its value comes from objects at run
          // time.
          N.IsConstant = false;
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      // MUST update the globals below to match the "proper"
      // world space of the AST.
      public override void VisitTBoldOclVariableReference(TBoldOclVariableReference N) {
          // The binding is looked up lazily, so references built earlier with a binding already
          // set skip the environment search.
          if (N.VariableBinding == null) {
              N.VariableBinding = fEnv.Lookup(N.VariableName);
              if (N.VariableBinding == null) {
                  throw EBoldOCLInternalError.CreateFmt("{0}:Can't find variable \"{1}\" in environment",
                                                            N.Position,
                                                            N.VariableName);                                                         
              }
          }
          // A variable whose binding is still typed Any cannot be used, so the access aborts.
          N.OclType = N.VariableBinding.OclType;
          if (N.OclType.IsSameType(OclTypeImpl.AnyType())) {
              throw EBoldOCLAbort.CreateFmt("{0}:This variable ({1}) has no value or type",
                                                N.Position,
                                                N.VariableName);
          }
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      // MUST update the globals below to match the "proper"
      // world space of the AST.
      public override void VisitTBoldOclTypeNode(OclTypeNode N) {
          // A type node is a name the parser could not classify; it is resolved as a model
          // classifier, then a variable, then a feature of the implicit variable, in that order.
          IClassifier type = fHelp.Model.GetClassifierByName(N.TypeName);

          // Read before any branch, so a current implicit variable must exist even when the name
          // turns out to be a class.
          IOclType ImplClassType = fEnv.CurrentImplicitVariable().OclType;
          OclVariableBinding VarBind;

          if (type == null) {
              // HACK!
              // Test for variables first, some variables can not be uniquely
              // determined between symbol and variable at parse time due to 
              // context-free-ness of ocl parser.
              VarBind = fEnv.Lookup(N.TypeName);
              // A variable of that name takes precedence over a feature of the implicit variable.
              if (VarBind != null) {
                  TBoldOclVariableReference VarVal = new TBoldOclVariableReference();
                  VarVal.VariableBinding = VarBind;
                  VarVal.VariableName = N.TypeName;
                  VarVal.Position = N.Position;
                  VarVal.OclType = VarBind.OclType;
                  if (VarVal.OclType.IsSameType(OclTypeImpl.AnyType())) {
                      throw EBoldOCLInternalError.CreateFmt("{0}:This variable ({1}) has no value or type",
                                                                N.Position,
                                                                VarVal.VariableName);
                  }
                  replacementNode = VarVal;
                  return;
              } else {
                  // HACK!!! Breaking encapsulation - asking for implicit type and
                  // using it to check if we're referring to a feature in the implicit
                  // type...
                  IOclType t = null;
                  // The implicit variable's type is used when it is an object type, or its element
                  // type when it is a list of objects.
                  if (ImplClassType.IsObjectType()) {
                      t = ImplClassType;
                  }
                  if (ImplClassType.IsListType() && ImplClassType.ElementType.IsObjectType()) {
                      t = ImplClassType.ElementType;
                  }
                  if (t != null) {
                      // A matching feature turns the name into a member access on the implicit
                      // variable; the new member is traversed here and passed up as the
                      // replacement.
                      if (((IFeaturedType)t.UMLType).AllStructuralFeatures.GetItemByName(N.TypeName) != null) {
                          OclNode NewN = new TBoldOclMember();
                          ((TBoldOclMember)NewN).MemberName = N.TypeName;
                          ((TBoldOclMember)NewN).Position = N.Position;
                          NewN = Traverse(NewN);
                          replacementNode = NewN;
                          return;
                      }
                  }
                  if (type == null) {
                      throw EBoldOCLAbort.CreateFmt("{0}:\"{1}\" is not a type name",
                                                        N.Position,
                                                        N.TypeName);
                  }
              }
          } 

          // Only classes carry the persistence check; other classifiers pass.
          if (fOnlyAllowPersistentSubset) {
              if (type is IClass && ((IClass)type).Persistent == false) {
                  throw EBoldOCLAbort.CreateFmt("{0}:Transient classes can not be used here ({1})",
                                                    N.Position,
                                                    type.Name);
              }
          }

          // The node's OCL type is always Type; the class it names is stored separately as the
          // reference classifier.
          N.OclType = OclTypeImpl.TypeType();
          N.SetReferenceClassifier(type);
      }

      /// <summary>
      /// String literals are typed as String and are always constant.
      /// </summary>
      public override void VisitTBoldOclStrLiteral(TBoldOclStrLiteral N) {
          N.OclType = fHelp.StringType;
          N.IsConstant = true;
      }

      // NOTE: Visit methods that leah to recursive calls to Traverse
      // MUST update the globals below to match the "proper"
      // world space of the AST.
      public override void VisitTBoldOclCollectionLiteral(TBoldOClCollectionLiteral N) {
          // Both range ends are analysed and must conform to Integer. The literal becomes a
          // collection of Integer and is constant only when both ends are.
          if (N.IsRange) {

              N.RangeStart = Traverse(N.RangeStart);
              N.RangeStop = Traverse(N.RangeStop);
              IOclType theNumberType = fHelp.IntegerType;

              if (N.RangeStart.OclType.ConformsTo(theNumberType) == false) {
                  throw EBoldOCLAbort.CreateFmt("{0}:Ranges can only consist of integers",
                                                    N.RangeStart.Position);
              }
              if (N.RangeStop.OclType.ConformsTo(theNumberType) == false) {
                  throw EBoldOCLAbort.CreateFmt("{0}:Ranges can only consist of integers",
                                                    N.RangeStop.Position);
              }

              N.OclType = theNumberType.CollectionType;
              N.IsConstant = N.RangeStop.IsConstant && N.RangeStart.IsConstant;

          } else {
              // An empty literal has no element to take a type from and gets Any.
              if (N.Elements.Count() == 0) {
                  N.OclType = OclTypeImpl.AnyType();
              } else {
                  // Elements are analysed in place and then folded into one common type. Example:
                  // for three elements the fold is LeastCommonType(LeastCommonType(t0, t1), t2).
                  TraverseList(N.Elements, 0, N.Elements.Count() - 1);
                  N.IsConstant = N.Elements[0].IsConstant;

                  // Create a type that is common to all the elements
                  IOclType CommonType = N.Elements[0].OclType;
                  for (int i = 1; i < N.Elements.Count(); i ++) {
                      N.IsConstant = N.IsConstant && N.Elements[i].IsConstant;
                      CommonType = CommonType.LeastCommonType(N.Elements[i].OclType);
                      // A common type without a UML type means the elements share no type, and the
                      // element at that index is reported.
                      if (CommonType.HasUmlType() == false) {
                          throw EBoldOCLAbort.CreateFmt("{0}:All elements in a collection literal must conform to a common type, this one doesn't",
                                                            N.Elements[i].Position);
                      }
                  }

                  // The collection type built here is then narrowed to the kind the parser
                  // recorded.
                  N.OclType = CommonType.CollectionType;
              }
          }
          // The literal takes the kind the parser recorded (Set{1, 2, 2} holds 1, 2).
          if (N.OclType.HasUmlType())
              N.OclType = N.CollectionKind == TBOCollectionKind.OclSet ? N.OclType.SetType()
                  : N.CollectionKind == TBOCollectionKind.OclBag ? N.OclType.BagType() : N.OclType.SequenceType();
      }

      /// <summary>
      /// Numeric literals are typed as Real; integer literals have their own visit that gives
      /// Integer.
      /// </summary>
      public override void VisitTBoldOclNumericLiteral(TBoldOclNumericLiteral N) {            
          N.OclType = fHelp.RealType;
          N.IsConstant = true;
      }

      /// <summary>
      /// Named enum literals get a generic enum-literal type until ReplaceEnumLiterals swaps them
      /// for typed literals once the target enum is known.
      /// </summary>
      public override void VisitTBoldOclNamedEnumLiteral(TBoldOclNamedEnumLiteral N) {
          N.OclType = fHelp.EnumLiteralType;
          N.IsConstant = true;
      }

      /// <summary>
      /// A typed literal already knows its enumeration, so its OCL type comes from that enum type.
      /// </summary>
      public override void VisitTBoldOclTypedEnumLiteral(TBoldOclTypedEnumLiteral N) {
          N.OclType = fHelp.GetOclTypeFor(N.EnumType);
          N.IsConstant = true;
      }

      /// <summary>
      /// Integer literals are typed as Integer and are always constant.
      /// </summary>
      public override void VisitTBoldOclIntLiteral(TBoldOclIntLiteral N) {    
          N.OclType = fHelp.IntegerType;
          N.IsConstant = true;
      }

      /// <summary>
      /// Packs the call's position, arguments, argument count and result node into the parameter
      /// record the symbol's own check and return-type callbacks expect; the record is cleared
      /// before filling.
      /// </summary>
      private TBoldOclSymbolParameters PrepareSymbolParameters(OclOperation N)
      {
          TBoldOclSymbolParameters TB = new TBoldOclSymbolParameters();
          TB.Pos = N.Position;
          Units.BoldOclClasses.BoldClearOclSymbolParameters(ref TB);
          for (int i = 0; i < N.Args.Count(); i++)
          {
              TB.Values[i] = N.Args[i];
          }
          TB.ParamCount = N.Args.Count();
          TB.Result = N;
          return TB;
      }

      /// <summary>
      /// Lets the chosen symbol run its own semantic checks on the analysed arguments; called only
      /// after the result type has been deduced.
      /// </summary>
      public void SymbolValidation(OclOperation N) {
          TBoldOclSymbolParameters TB = PrepareSymbolParameters(N);
          N.Symbol.SemanticCheck(TB);
      }

      /// <summary>
      /// Sets N.OclType according to the symbol's deduce method. Args[0] is the source and Args[1]
      /// the first parameter. After the switch it checks operations that modify their source and
      /// aborts if no type could be found.
      /// </summary>
      public void DeduceBoldType(OclOperation N) {
          switch (N.Symbol.DeduceMethod) {
              case OclResultTypeDeduceMethod.ExplicitType:
                  N.OclType = N.Symbol.ResultType;
                  break;
              // Source, first-parameter and second-parameter variants copy the type of Args[0],
              // Args[1] and Args[2] respectively.
              case OclResultTypeDeduceMethod.TypeOfSource:
                  N.OclType = N.Args[0].OclType;
                  break;
              case OclResultTypeDeduceMethod.TypeOfFirstParam:
                  N.OclType = N.Args[1].OclType;
                  break;
              case OclResultTypeDeduceMethod.TypeOfSecondParam:
                  N.OclType = N.Args[2].OclType;
                  break;
              // The collection-kind variants convert a list type directly and first wrap a single
              // type in its collection type. Example: with SourceAsSet, an Integer source gives a
              // set of Integer.
              case OclResultTypeDeduceMethod.SourceAsBag:
                  if (N.Args[0].OclType.IsListType()) {
                      N.OclType = N.Args[0].OclType.BagType();
                  } else {
                      N.OclType = N.Args[0].OclType.CollectionType.BagType();
                  }
                  break;
              case OclResultTypeDeduceMethod.SourceAsSet:
                  if (N.Args[0].OclType.IsListType()) {
                      N.OclType = N.Args[0].OclType.SetType();
                  } else {
                      N.OclType = N.Args[0].OclType.CollectionType.SetType();
                  }
                  break;
              case OclResultTypeDeduceMethod.SourceAsSequence:
                  if (N.Args[0].OclType.IsListType()) {
                      N.OclType = N.Args[0].OclType.SequenceType();
                  } else {
                      N.OclType = N.Args[0].OclType.CollectionType.SequenceType();
                  }
                  break;
              case OclResultTypeDeduceMethod.SourceAsOrderedSet:
                  if (N.Args[0].OclType.IsListType()) {
                      N.OclType = N.Args[0].OclType.OrderedSetType();
                  } else {
                      N.OclType = N.Args[0].OclType.CollectionType.OrderedSetType();
                  }
                  break;
              case OclResultTypeDeduceMethod.FirstParamAsSequence:
                  if (N.Args[1].OclType.IsListType()) {
                      N.OclType = N.Args[1].OclType.SequenceType();
                  } else {
                      N.OclType = N.Args[1].OclType.CollectionType.SequenceType();
                  }
                  break;
              // Yields the element type, so the source must be a list.
              case OclResultTypeDeduceMethod.ListElementTypeOfSource:
                  if (!N.Args[0].OclType.IsListType()) {
                      throw EBoldOCLAbort.CreateFmt("{0}:Can't take ListElement-type of a non-list",
                                                        N.Position);
                  }
                  N.OclType = N.Args[0].OclType.ElementType;
                  break;
              // Only iterations have a loop variable to take the type from.
              case OclResultTypeDeduceMethod.LoopVariableType:
                  if (!(N is TBoldOclIteration)) {
                      throw EBoldOCLInternalError.CreateFmt("{0}:Only iterations may use CopyLoopVar-semantics! (tried with {1})",
                                                                N.Position,
                                                                N.Symbol.Name);
                  }
                  N.OclType = ((TBoldOclIteration)N).LoopVar.OclType;
                  break;
              // Combines source and first parameter (start 0) or first and second parameters
              // (start 1). If one side is a list, the other is marked for list coercion, both are
              // reduced to element types, and the result is made a collection at the end. Example:
              // Sequence(Integer) with Integer gives a collection of Integer.
              case OclResultTypeDeduceMethod.LeastCommonType_FirstAndSecondParam:
              case OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam:
                  {
                      int start;
                      if (N.Symbol.DeduceMethod == OclResultTypeDeduceMethod.LeastCommonType_SourceAndFirstParam) {
                          start = 0;
                      } else {
                          start = 1;
                      }
                      int stop = start + 1;

                      IOclType t1 = N.Args[start].OclType;
                      IOclType t2 = N.Args[stop].OclType;
                      bool IsList = false;

                      if (t1.IsListType()) {
                          t1 = t1.ElementType;
                          if (t2.IsListType()) {
                              t2 = t2.ElementType;
                          } else {
                              N.Args[stop].NeedsListCoercion = true;
                          }
                          IsList = true;
                      } else if (t2.IsListType()) {
                          N.Args[start].NeedsListCoercion = true;
                          t2 = t2.ElementType;
                          IsList = true;
                      }

                      // Numeric types are tried from narrowest to widest (Integer, Int64, Real)
                      // before falling back to the general least common type.
                      if ((t1.ConformsTo(fHelp.IntegerType) && t2.ConformsTo(fHelp.IntegerType))) {
                          N.OclType = fHelp.IntegerType;
                      } else if ((t1.ConformsTo(fHelp.Int64Type) && t2.ConformsTo(fHelp.Int64Type))) {
                          N.OclType = fHelp.Int64Type;
                      }
                      else if ( (t1.ConformsTo(fHelp.RealType) && t2.ConformsTo(fHelp.RealType))) {
                          N.OclType = fHelp.RealType;
                      } else {
                          N.OclType = t1.LeastCommonType(t2);
                      }

                      // No UML type on the result means the two operands share no supertype.
                      if (N.OclType.HasUmlType() == false) {
                          throw EBoldOCLAbort.CreateFmt("{0}:The parameters of this operation have no common super class ({1} and {2})",
                                                            N.Position,
                                                            t1.Name(),
                                                            t2.Name());
                      }

                      // Restores the list level removed above, so a list operand yields a
                      // collection result.
                      if (IsList) {
                          N.OclType = N.OclType.CollectionType;
                      }
                      break;
                  }
              // The result has the same type as the source.
              case OclResultTypeDeduceMethod.MetaType:
                  {
                      N.OclType = N.Args[0].OclType;
                  }
                  break;
              // The result is an instance of the classifier the second argument names.
              case OclResultTypeDeduceMethod.TypeCast:
                  {
                      N.OclType = new OclTypeImpl(N.Args[1].ClassifierValue);
                  }
                  break;
              // Yields a collection of the source's named classifier. With no classifier the type
              // stays unset and the final check below reports it.
              case OclResultTypeDeduceMethod.ObjectListFromSourceType:
                  {
                      if (N.Args[0].ClassifierValue != null) {
                          N.OclType = new OclTypeImpl(N.Args[0].ClassifierValue.CollectionType);
                      }
                  }
                  break;
                // Applies only when the source names a class; for any other classifier the type is
                // left unset.
                case OclResultTypeDeduceMethod.ObjectFromSourceType:
                  {
                      if (N.Args[0].ClassifierValue != null &&
                          (N.Args[0].ClassifierValue is IClass))
                      {
                          N.OclType = new OclTypeImpl(N.Args[0].ClassifierValue);
                      }
                  }
                  break;
                // The first parameter is expected to name a class; the result is its collection
                // type.
                case OclResultTypeDeduceMethod.ObjectListFromFirstParamType:
                  {
                      N.OclType = new OclTypeImpl(((IClass)N.Args[1].ClassifierValue).CollectionType);
                  }
                  break;
              // Boolean when both types are Type, both object types, both simple types, or one is
              // nullable and the other is the model's Null type. Other pairs assign nothing here.
              case OclResultTypeDeduceMethod.Boolean_TypesMustShareDomain:
                  {
                        IOclType t1 = N.Args[0].OclType;
                        IOclType t2 = N.Args[1].OclType;
                        if (t1.IsSameType(OclTypeImpl.TypeType()) && t2.IsSameType(OclTypeImpl.TypeType())) {
                            N.OclType = fHelp.BooleanType;
                        }
                        else if(t1.IsObjectType() && t2.IsObjectType())
                        {
                            N.OclType = fHelp.BooleanType;
                        }
                        else if(t1.IsSimpleType() && t2.IsSimpleType())
                        {
                            N.OclType = fHelp.BooleanType;
                        }
                        else if(((t1.HasUmlType())
                                    &&(Eco.Support.TypeSupport.IsNullable(t1.UMLType.ObjectType))
                                    && (t2.HasUmlType())
                                    && (t2.UMLType == fHelp.Model.PredefinedTypes.NullType))
                                 ||
                                 ((t2.HasUmlType())
                                    &&(Eco.Support.TypeSupport.IsNullable(t2.UMLType.ObjectType))
                                    && (t1.HasUmlType())
                                    && (t1.UMLType == fHelp.Model.PredefinedTypes.NullType)))
                        {
                            N.OclType = fHelp.BooleanType;
                        }
                    }
                  break;
              // The symbol computes the result type itself from the argument record.
              case OclResultTypeDeduceMethod.SymbolCalculated:
                  {
                          TBoldOclSymbolParameters TB = PrepareSymbolParameters(N);
                          N.OclType = N.Symbol.CalculateReturnType (TB);
                      }

                      break;
                  default:
                      break;
          }

          // Operations that modify their source need a member as the source, and not a derived one
          // unless it is also reverse-derived.
          if (N.Symbol.ModifiesSource) {
              if (!(N.Args[0] is TBoldOclMember))
              {
                  throw new EBoldOCLError(string.Format("{0}:Operation {1} only allowed on members", N.Position, N.OperationName));
              }
              else if (((TBoldOclMember)N.Args[0]).MemberMeta.IsDerived && !((TBoldOclMember)N.Args[0]).MemberMeta.IsReverseDerived)
              {
                  throw new EBoldOCLError(string.Format("{0}:Operation {1} not allowed on derived members", N.Position, N.OperationName));
              }
          }

          // Missing or Any types end analysis with a message listing each argument's type, for
          // example "Arg 1: Integer, Arg 2: String", together with the deduce method's name.
          if (N.OclType == null || N.OclType.IsSameType(OclTypeImpl.AnyType())) {                                      
              List<string> ArgTypes = new List<string>();
              for (int i = 0; i < N.Args.Count(); i ++) {
                  ArgTypes.Add(string.Format(CultureInfo.InvariantCulture,
                                                  "Arg {0}: {1}",
                                                  i + 1,
                                                  N.Args[i].OclType.Name()));
              }                                                                                                            
              string strArgs = EcoSupport.SeparateStringCollection(ArgTypes, ", ", "", "");
              throw new EBoldOCLError(string.Format("{0}:Unable to deduce type of expression\r\n Operation: {1} \r\n{2}\r\n Using deduce method: {3}",
                                                        N.Position, N.OperationName, strArgs, 
                                                        BoldOclSemantics.Units.BoldOclSemantics.BoldOclDeduceMethodName[(int)N.Symbol.DeduceMethod]));
          }
        }

      /// <summary>
      /// Date literals are typed as DateTime and are always constant.
      /// </summary>
      public override void VisitTBoldOclDateLiteral(TBoldOclDateLiteral N) {
          N.OclType = fHelp.DateTimeType;
          N.IsConstant = true;
      }

      /// <summary>
      /// Time literals are typed as TimeSpan and are always constant.
      /// </summary>
      public override void VisitTBoldOclTimeLiteral(TBoldOclTimeLiteral N) {
          N.OclType = fHelp.TimeSpanType;
          N.IsConstant = true;
      }
    }
}
