/*
 * Shared core of the OCL evaluators: it holds the symbol table, the parsed-expression handler, the
 * type method installer and a global environment of predefined variables. Subclass constructors
 * call InstallGlobalVariables after this base constructor has run. The metainfo queries and
 * InternalEvaluate all follow one path: build an environment with GetEnironment, obtain a parsed
 * entry from the handler, inspect or evaluate its node, and release the entry with DoneWithEntry
 * in a finally block. IsPsEvaluator is passed to parsing and IsEalEvaluator to the evaluation
 * visitor, so each subclass chooses its mode through these two overrides.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.Support;
using Eco.FrameworkImpl.Ocl;
using Eco.UmlRt;
using Eco.Logging;
using Eco.Services;
using Eco.Handles;
using Eco.Ocl.Support;
using Eco.Subscription;

namespace Eco.Ocl.Impl
{    
    /// <summary>
    /// Base class for OCL implementations.
    /// </summary>
    public abstract class OclImplBase : Eco.Services.ITypeService, Eco.Ocl.Support.IOclTypeFactory
    {
        /// <summary>
        /// Built last in the constructor, because it takes the symbol table and the support object.
        /// </summary>
        private readonly OclParsedExpressionHandler m_ParsedExpressionHandler = null;
        private readonly OclSupport m_Help = null;
        /// <summary>
        /// Receives operations through InstallOperation and is shared with the parsed-expression
        /// handler, so installed operations become visible to later parses.
        /// </summary>
        private readonly OclSymbolDictionary m_SymbolTable = null;
        /// <summary>Helper for installing methods on predefined OCL types</summary>
        protected readonly OclTypeMethodInstaller m_OclTypeMethodInstaller = null;
        // Environment for global symbols        
        private readonly OclEnvironment m_GlobalEnv = new OclEnvironment(null);
        
        /// <summary>OCL parsed expression handler.</summary>
        public  OclParsedExpressionHandler ParsedExpressionHandler { get { return m_ParsedExpressionHandler; } }
        /// <summary>Global environment</summary>
        protected OclEnvironment GlobalEnv { get { return m_GlobalEnv; } }
        
        /// <summary>
        /// OCL symbol table.
        /// </summary>
        public OclSymbolDictionary SymbolTable { get { return m_SymbolTable; }  }
        /// <summary>
        /// OCL support object.
        /// </summary>
        public OclSupport Help { get { return m_Help; } }

        /// <summary>Must be implemented by (API) OCL evaluator to specify if the evaluator is a persistence evaluator.
        /// </summary>
        /// <value><c>true</c> if is ps evaluator; otherwise, <c>false</c>.</value>
        protected abstract bool IsPsEvaluator { get; }
        /// <summary>
        /// Must be implemented by (API) OCL evaluator to specify if the evaluator is an action language evaluator.
        /// </summary>
        /// <value><c>true</c> if is eal evaluator; otherwise, <c>false</c>.</value>
        protected abstract bool IsEalEvaluator { get; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public OclImplBase(OclSupport oclOperationSupport)
        {          
          m_Help = oclOperationSupport;
          // The support object is assigned first because the symbol table, the installer and the
          // handler are all built from it.
          m_SymbolTable = new OclSymbolDictionary(m_Help);
          // Passes this instance while only the base constructor has run, before any subclass
          // constructor body executes.
          m_OclTypeMethodInstaller = new OclTypeMethodInstaller(this, oclOperationSupport.Model);
          m_ParsedExpressionHandler = new OclParsedExpressionHandler(m_SymbolTable, m_Help);
        }

        /// <summary>
        /// Installs OCL global variables.
        /// </summary>
        protected void InstallGlobalVariables()
        {
          // Both casts throw InvalidCastException if the model's Boolean or Integer UML type is
          // not an IDataType.
          IDataType boolType = (IDataType)m_Help.BooleanType.UMLType;
          IDataType integerType = (IDataType)m_Help.IntegerType.UMLType;

          IElement trueValue, falseValue, maxInt;
          // When the support object has no VariableFactory, the constants are built directly as
          // PrimitiveConstantImpl with a null first argument and the explicit data type.
          if (m_Help.VariableFactory != null)
          {
            trueValue = m_Help.VariableFactory.CreateConstant(true);
            falseValue = m_Help.VariableFactory.CreateConstant(false);
            maxInt = m_Help.VariableFactory.CreateConstant(int.MaxValue);
          }
          else
          {
            trueValue = new Eco.ObjectRepresentation.Impl.PrimitiveConstantImpl(null, boolType, true);
            falseValue = new Eco.ObjectRepresentation.Impl.PrimitiveConstantImpl(null, boolType, false);
            maxInt = new Eco.ObjectRepresentation.Impl.PrimitiveConstantImpl(null, integerType, int.MaxValue);
          }

          // The constants are passed with ownValue true, so each binding owns its value rather
          // than referencing it.
          DefineGlobalVariable("true", trueValue, boolType, true);
          DefineGlobalVariable("false", falseValue, boolType, true);
          // timeStampNow is bound to an Integer constant holding int.MaxValue.
          DefineGlobalVariable("timeStampNow", maxInt, integerType, true);
          // nil has no value. DefineGlobalVariable takes its type from NullType and stores a null
          // reference element, so ownValue is irrelevant here.
          DefineGlobalVariable("nil", null, Help.Model.PredefinedTypes.NullType, false);
        }

        /// <summary>
        /// Defines or redefines a global variable.
        /// </summary>
        public void DefineGlobalVariable(string variableName, IElement varValue, IClassifier variableType, bool ownValue)
        {
          // GlobalEnv has no parent, so this looks up only the globals. Redefining an existing
          // name reuses its binding and replaces its type and value instead of pushing a
          // duplicate.
          OclVariableBinding var = GlobalEnv.Lookup(variableName);
          if (null == var)
          {
            var = new OclVariableBinding();
            var.VariableName = variableName;
            GlobalEnv.PushBinding(var);
          }
          // An explicit type takes precedence and the value's UmlType is the fallback. If both are
          // null, an existing binding keeps its old type and a new binding gets none.
          if (variableType != null)
            var.OclType = new OclTypeImpl(variableType);
          else if (varValue != null)
            var.OclType = new OclTypeImpl(varValue.UmlType);
          // A null value is always stored as a null reference, whatever ownValue says. Otherwise
          // ownValue chooses between owned and referenced storage.
          if (varValue == null)
            var.SetReferenceElement(null);
          else
            if (ownValue)
              var.SetOwnedElement(varValue);
            else
              var.SetReferenceElement(varValue);
        }

        #region Process metaInfo funcs

        /// <summary>
        /// gets metainfo for OCL expression .
        /// </summary>
        public IStructuralFeature ExpressionModelInfo(string expression, Eco.UmlRt.IClassifier context, bool reRaise)
        {
          // Delegates with no external variable list.
          return ExpressionModelInfo(expression, context, reRaise, null);
        }
        /// <summary>
        /// gets metainfo for OCL expression .
        /// </summary>
        public IStructuralFeature ExpressionModelInfo(string expression, Eco.UmlRt.IClassifier context, bool reRaise, IExternalVariableList variableList)
        {
          // An empty or whitespace-only expression has no member, so null is returned without
          // parsing. A null expression throws NullReferenceException at Trim.
          if (expression.Trim() == "")
            return null;
          // Passes false, so external variables get names and types but no values; only parsing is
          // needed here.
          OclEnvironment env = GetEnironment(variableList, false);
          OclEntry entry = null;
          try
          {
            entry = m_ParsedExpressionHandler.GetEntry(expression, context, false, env, IsPsEvaluator);
            // Only a member node carries a structural feature. Every other node kind, such as an
            // operation call or a literal, yields null.
            if ((entry != null) && (entry.OclNode is TBoldOclMember))
              return (entry.OclNode as TBoldOclMember).MemberMeta;
            else
              return null;
          }
          catch (EBoldOCLAbort)
          {
            // reRaise decides whether parse errors propagate. Otherwise the caller just sees null.
            if (reRaise)
              throw;
            return null;
          }
          catch (EBoldOCLError)
          {
            if (reRaise)
              throw;
            return null;
          }
          finally
          {
            // Runs on every exit path, including when GetEntry threw and entry is still null.
            ParsedExpressionHandler.DoneWithEntry(entry);
          }
        }

        /// <summary>
        /// Checks if OCL expression has got metainfo indicating that it is read-only.
        /// </summary>
        public bool ExpressionIsReadOnly(string expression, Eco.UmlRt.IClassifier context, bool reRaise)
        {
          return ExpressionIsReadOnly(expression, context, reRaise, null);
        }
        /// <summary>
        /// Checks if OCL expression has got metainfo indicating that it is read-only.
        /// </summary>
        public bool ExpressionIsReadOnly(string expression, Eco.UmlRt.IClassifier context, bool reRaise, IExternalVariableList variableList)
        {
          // An empty expression is reported as writable.
          if (expression.Trim() == "")
            return false;
          OclEnvironment env = GetEnironment(variableList, false);
          OclEntry entry = null;
          try
          {
            entry = m_ParsedExpressionHandler.GetEntry(expression, context, false, env, IsPsEvaluator);

            if (entry == null)
              return false;
            // A node flagged read-only wins before any feature metadata is examined.
            if (entry.OclNode.IsReadOnly)
              return true;
            if (!(entry.OclNode is TBoldOclMember))
              return false;

            IStructuralFeature feature = (entry.OclNode as TBoldOclMember).MemberMeta;
            // A derived feature is read-only unless it is also reverse-derived, in which case it
            // falls through to the checks below.
            if (feature.IsDerived && !(feature.IsReverseDerived))
              return true;
            if (feature.FeatureType == FeatureType.Attribute)
            {
              IAttribute atr = feature as IAttribute;
              // State attributes and attributes whose value is assigned by the database on save
              // count as read-only.
              if (atr.IsStateAttribute || (atr.SaveAction == SaveAction.DbAssign))
                return true;
            }
            else if (feature is IAssociationEnd)
            {
              IAssociationEnd ae = feature as IAssociationEnd;
              // Composite and aggregate association ends count as read-only.
              if ((ae.Aggregation == AggregationKind.Composite) ||
                  (ae.Aggregation == AggregationKind.Aggregate))
                return true;
            }
            else
              return feature.Changeability == ChangeableKind.Frozen;

            // Reached by attributes and association ends that passed the checks above; their
            // Changeability is not consulted.
            return false;
          }
          catch (EBoldOCLAbort)
          {
            if (reRaise)
              throw;
            // Unlike ExpressionModelInfo, which returns null on a swallowed error, this method
            // reports an unparsable expression as read-only.
            return true;
          }
          catch (EBoldOCLError)
          {
            if (reRaise)
              throw;
            return true;
          }
          finally
          {
            ParsedExpressionHandler.DoneWithEntry(entry);
          }
        }

        /// <summary>
        /// Extracts the type of an OCL expression.
        /// </summary>
        public IClassifier ExpressionType(string expression, Eco.UmlRt.IClassifier context, bool reRaise, IExternalVariableList variableList)
        {
            // An empty expression evaluates to its context, so the context itself is the type.
            if (expression.Trim() == "")
                return context;
            OclEntry entry = null;

            try
            {
                // The environment is built inside the try, so a "lacks type" EBoldOCLError from
                // GetEnironment is also annotated with the expression.
                OclEnvironment env = GetEnironment(variableList, false);
                entry = m_ParsedExpressionHandler.GetEntry(expression, context, false, env, IsPsEvaluator);
                if ((entry != null) && (entry.OclNode.OclType.HasUmlType()))
                    return entry.OclNode.OclType.UMLType;
            }
            catch (EBoldOCLAbort e)
            {
                // Attaches the expression text and calls FixError before deciding whether to
                // rethrow.
                e.OCL = expression;
                e.FixError();
                if (reRaise)
                    throw;
            }
            catch (EBoldOCLError e)
            {
                e.OCL = expression;
                e.FixError();
                if (reRaise)
                    throw;
            }
            finally
            {
                ParsedExpressionHandler.DoneWithEntry(entry);
            }

            // Reached when the node has no UML type or when an error was swallowed because reRaise
            // was false.
            return null;
        }

        /// <summary>
        /// Extracts the type of an OCL expression.
        /// </summary>
        public IClassifier ExpressionType(string Expression, Eco.UmlRt.IClassifier Context, bool ReRaise)
        {
          return ExpressionType(Expression, Context, ReRaise, null);
        }

        #endregion // Process metaInfo funcs

        #region Internal funcs to process OCL

        /// <summary>
        /// Evaluates a parsed OCL entry.
        /// </summary>
        protected IElement Evaluate(OclEntry entry, SubscriberPair subscriberPair)
        {
          // Does not bind self, so the entry is evaluated against whatever its SelfVar already
          // holds.
          TBoldOclEvaluatorVisitor v = new TBoldOclEvaluatorVisitor(subscriberPair, m_Help, IsEalEvaluator);
          entry.OclNode.AcceptVisitor(v);
          entry.EvaluatedOnce();
          return entry.OclNode.GetResult();
        }

        /// <summary>
        /// Internal evaluator for OCL expressions.
        /// </summary>
        protected IElement InternalEvaluate(string oclExpression, IElement rootElement, IClassifier context,
          SubscriberPair subscriberPair, IExternalVariableList variableList)
        {        
          // Guards every evaluation. CanEvaluate is false when some types could not be resolved in
          // the model.
          if (!m_Help.CanEvaluate)
            throw new EBoldOclRunTimeError("This evaluator can not be used for evaluation, since some types are missing");
          EcoSupport.TraceLogConditional(EcoLogSwitches.LogOcl, oclExpression.Trim(), "Eco.Ocl");

          // The context is chosen in this order: the explicit context; then, for an object-typed
          // IProperty whose Count is zero, the feature's declared type (an empty link has no
          // object whose type could be read); then a variable's static type; else the root's
          // runtime UmlType. With no context and no root, the context stays null.
          IClassifier contextClass = null;
          if (context != null)
            contextClass = context;
          else
            if (rootElement != null)
              if (rootElement.ContentType == ContentType.Object && (rootElement as IObject).Count == 0 && rootElement is IProperty)
                contextClass = (rootElement as IProperty).StructuralFeature.Type_;
              else if (rootElement is IVariable)
                contextClass = ((IVariable) rootElement).StaticUmlType;
              else
                contextClass = rootElement.UmlType;

          OclEntry entry = null;
          try
          {
            // The variable list is subscribed only when a list, a subscriber pair and a
            // resubscribe subscriber are all present, so changes to the list itself trigger
            // resubscription.
            if ((variableList != null) && (subscriberPair != null) && (subscriberPair.ResubscribeSubscriber != null))
            {
              variableList.Subscribe(subscriberPair.ResubscribeSubscriber);
            }

            // Passes true, so each external variable binding is given its current element as its
            // value.
            OclEnvironment env = GetEnironment(variableList, true);
            // The third argument is true only when no external variables are in play.
            entry = m_ParsedExpressionHandler.GetEntry(oclExpression, contextClass, (variableList == null), env, IsPsEvaluator);
            // A constant node that has already been evaluated skips rebinding self and visiting,
            // and its cached result is returned.
            if (!entry.OclNode.IsConstant || !entry.IsEvaluatedOnce)
            {
              // Self must be bound before the visitor runs, because the parsed entry may be reused
              // with another root.
              entry.SelfVar.SetReferenceElement(rootElement);
              TBoldOclEvaluatorVisitor v = new TBoldOclEvaluatorVisitor(subscriberPair, Help, IsEalEvaluator);
              entry.OclNode.AcceptVisitor(v);
              entry.EvaluatedOnce();
            }
            return entry.OclNode.GetResult();
          }
          catch (EBoldOCLAbort abortException)
          {
            // Attaches the failing expression text to the exception, then calls FixError before
            // rethrowing.
            abortException.OCL = oclExpression;
            abortException.FixError();
            throw;
          }
          catch (EBoldOCLError eboex)
          {
            eboex.OCL = oclExpression;
            eboex.FixError();
            throw;
          }
          catch (Exception)
          {
            throw;
          }
          finally
          {
            // Releases the entry on every path, including the cached-constant path and after
            // exceptions.
            ParsedExpressionHandler.DoneWithEntry(entry);
          }
        }

        #endregion // Internal funcs to process OCL

        /// <summary>
        /// Returns the installed OCL operations.
        /// </summary>
        public IOclOperation[] InstalledOclOperations
        {
          get
          {
            // Reads the operations from the shared symbol table, which includes those installed by
            // the subclass symbol factories and through InstallOperation.
            return SymbolTable.GetOperations();
          }
        }

        /// <summary>
        /// Installs a new operation for the OCL engine.
        /// </summary>
        public void InstallOperation(IOclOperation operation)
        {
          // Adds the operation to the symbol table, which affects expressions parsed afterwards.
          SymbolTable.Add(operation);
        }

        #region Protected lazy funcs

        /// <summary>
        /// Returns an environment where the variables in the variablelist are installed.
        /// </summary>
        protected OclEnvironment GetEnironment(IExternalVariableList variableList, bool initializevalues)
        {
          // Each call creates a fresh child of GlobalEnv, so external variables live only in this
          // environment and never leak into the globals.
          OclEnvironment env = new OclEnvironment(GlobalEnv);
          if (variableList == null)
            return env;

          for (int i = 0; i < variableList.Count; i++)
          {
            TBoldOclExternalVariableBinding ocvar = new TBoldOclExternalVariableBinding();
            IExternalVariable v = variableList[i];
            ocvar.Variable = v;
            ocvar.VariableName = v.Name;
            // initializevalues is false for the metainfo queries, which only need types, and true
            // for evaluation.
            if (initializevalues)
              ocvar.SetReferenceElement(v.Element);
            IClassifier c = v.StaticUmlType;
            // A variable without a static type aborts the whole environment, including any
            // bindings already pushed for earlier variables.
            if (c == null)
              throw new EBoldOCLError(String.Format("Variable {0} lacks type", v.Name));
            ocvar.OclType = new OclTypeImpl(c);
            env.PushBinding(ocvar);
          }
          return env;
        }
        #endregion // Protected lazy funcs
        #region IOclTypeFactory Members

        /// <summary>
        /// Get the OCL type representing the elements of <c>classifier</c>
        /// </summary>
        /// <param name="classifier">The Classifier</param>
        /// <returns>The OCL type representing the elements of <c>classifier</c></returns>
        public Eco.Ocl.Support.IOclType TypeForClassifier(Eco.UmlRt.IClassifier classifier)
        {
            // Creates a new OclTypeImpl on every call; results are not cached.
            return new Eco.Ocl.Impl.OclTypeImpl(classifier);
        }

        /// <summary>
        /// Get the OCL type representing the <c>Type</c> type. (such as the type of the classifier class).
        /// </summary>
        /// <returns>The OCL type representing the <c>Type</c>.</returns>
        public Eco.Ocl.Support.IOclType TypeType
        {
            // Delegates to the static OclTypeImpl.TypeType.
            get { return OclTypeImpl.TypeType(); }
        }

        #endregion
    }
}
