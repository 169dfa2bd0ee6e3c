using Eco.FrameworkImpl.Ocl;
using Eco.Handles;
using Eco.Logging;
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Services;
using Eco.Subscription;
using Eco.UmlRt;
using Eco.Framework;

namespace Eco.Ocl.Impl
{
  /// <summary>
  /// Service implementation of the OCL engine.
  /// <para>
  /// The following method families can be used: Evaluate*, EvaluateAndSubscribe*. 
  /// </para>
  /// </summary>
  public class OclServiceImpl : OclImplBase, IOclService
  {
    

    #region IOCLProcessor Members

    /// <summary>
    /// Performs semantic check of an OCL entry.
    /// </summary>
    public void SemanticCheck(OclEntry entry, OclEnvironment oclEnvironment)
    {
      // The false here marks this check as not being for the persistence evaluator.
      ParsedExpressionHandler.SemanticCheck(entry, oclEnvironment, false);
    }

    #endregion // IOCLProcessor Members

    /// <summary>
    /// Internal evaluator for parsed OCL entries.
    /// </summary>
    public IElement Evaluate(OclEntry entry)
    {
      return Evaluate(entry, SubscriberPair.Empty);
    }

    /// <summary>
    /// This evaluator can only evaluate expressions if all types in the parsetree have a model object.
    /// Returns false if not all types could be found at startup.
    /// </summary>
    /// <value><c>true</c> if this instance can evaluate; otherwise, <c>false</c>.</value>
    public bool CanEvaluate { get { return Help.CanEvaluate; } }

    /// <summary>
    /// Specifies whether this is a persistence evaluator.
    /// </summary>
    /// <value><c>true</c> if is ps evaluator; otherwise, <c>false</c>.</value>
    protected override bool IsPsEvaluator { get { return false; } }
    /// <summary>
    /// Specifies whether this is an action language evaluator.
    /// </summary>
    /// <value><c>true</c> if is eal evaluator; otherwise, <c>false</c>.</value>
    protected override bool IsEalEvaluator { get { return false; } }    

    /// <summary>
    /// Constructor.
    /// </summary>
    public OclServiceImpl(OclSupport oclOperationSupport) : base(oclOperationSupport)
    {
            InstallGlobalVariables();
            TBoldDefaultOclSymbolFactory.InstallSymbols(this, oclOperationSupport.Model, m_OclTypeMethodInstaller);
    }

    #region Derived element functions

    /// <summary>
    /// Derived element.
    /// </summary>
    public IElement GetDerivedElement(IElement root, string expression)
    {
      return new DerivedElement(root, Help.ServiceProvider, this, expression);
    }

    #endregion // Derived element functions

    #region EvaluateAndSubscribe functions

    /// <summary>
    /// In addition to the other <c>EvaluateAndSubscribe</c> functions this also takes list of variables as a parameter.  Note that the variables
    /// themselves form the context of the expression, 'self' will thus refer to the element the expression is applied on.
    /// </summary>
    public IElement EvaluateAndSubscribe(IElement root, IExternalVariableList vars, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      return BaseEvaluateAndSubscribe(root, null, vars, expression, reevaluateSubscriber, resubscribeSubscriber);
    }

    /// <summary>
    /// Returns the result of the evaluation of the OCL expression applied to the root using the passed context.
    /// <para>
    /// The <c>reevaluateSubscriber</c> parameter is subscribed to the relevant elements and the <c>resubscribeSubscriber</c> parameter is used
    /// as the subscriber when variables are used that themselves need re-subscription on changes (e.g collections).
    ///</para>
    /// </summary>
    public IElement EvaluateAndSubscribe(IElement root, IClassifier Context, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      return BaseEvaluateAndSubscribe(root, Context, null, expression, reevaluateSubscriber, resubscribeSubscriber);
    }

    /// <summary>
    /// Returns the result of the evaluation of the OCL expression applied to the root using the passed context and variable list.
    /// <para>
    /// The <c>reevaluateSubscriber</c> parameter is subscribed to the relevant elements and the <c>resubscribeSubscriber</c> parameter is used
    /// as the subscriber when variables are used that themselves need re-subscription on changes (e.g collections). 
    /// </para>
    /// </summary>
    public IElement EvaluateAndSubscribe(IElement root, IClassifier Context, IExternalVariableList vars, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      return BaseEvaluateAndSubscribe(root, Context, vars, expression, reevaluateSubscriber, resubscribeSubscriber);
    }

    private IElement BaseEvaluateAndSubscribe(IElement root, IClassifier Context, IExternalVariableList vars, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      // All evaluation runs inside StartSubscribe(null), and the scope ends when the using block
      // exits, including when evaluation throws.
      using (Help.AutoSubscriptionService.StartSubscribe(null))
      {
        // An empty expression means the root itself. The subscriber is attached straight to the
        // root's value, so the owner is notified when the root changes.
        if (expression == "")
        {
          if (reevaluateSubscriber != null && root != null)
            root.SubscribeToValue(reevaluateSubscriber);
          return root;
        }

        // The reevaluate subscriber is attached to the elements that evaluation touches. The
        // resubscribe subscriber is used for variables whose own contents can change.
        return InternalEvaluate(
            expression,
            root,
            Context,
            new SubscriberPair(
                reevaluateSubscriber,
                resubscribeSubscriber),
            vars);
      }
    }

    #endregion // EvaluateAndSubscribe functions

    #region Evaluate functions

    private IElement BaseEvaluate(IElement root, IClassifier Context, IExternalVariableList vars, string expression)
    {
      // Unlike the metadata queries, this check is an exact comparison. An expression made only of
      // whitespace goes on to the parser instead of returning the root.
      if (expression == "")
        return root;

      return InternalEvaluate(expression, root, Context, SubscriberPair.Empty, vars);
    }

    /// <summary>
    /// Returns the result of the evaluation of the <c>expression</c>.
    /// </summary>
    public IElement Evaluate(string expression)
    {
      return BaseEvaluate(null, null, null, expression);
    }

    /// <summary>
    /// In addition to the <c>Evaluate</c> overload this overload also takes an external variable list as one of the parameters.
    /// The variable list is used to let the expression have access to elements not directly part of the evaluated root element.  The variables are also part of the context in which the expression is evaluated.
    /// </summary>
    public IElement Evaluate(string expression, IExternalVariableList vars)
    {
      return BaseEvaluate(null, null, vars, expression);
    }

    /// <summary>
    /// Returns the result of the evaluation of the OCL expression applied to the root object.
    /// </summary>
    public IElement Evaluate(IElement root, string expression)
    {
      return BaseEvaluate(root, null, null, expression);
    }

    /// <summary>
    /// In addition to the <c>Evaluate</c> overload this overload also takes an external variable list as one of the parameters.
    /// The variable list is used to let the expression have access to elements not directly part of the evaluated root element. The variables added
    /// are used to form part of the context for the OCL expression.
    /// </summary>
    public IElement Evaluate(IElement root, string expression, IExternalVariableList vars)
    {
      return BaseEvaluate(root, null, vars, expression);
    }

    #endregion // Evaluate functions

    #region IBoldOCLEvaluateAndSubscriber Members

    /// <summary>
    /// Returns the result of the evaluation of the OCL expression applied to the root.
    /// <para>
    /// The <c>reevaluateSubscriber</c> parameter is subscribed to the relevant elements and the <c>resubscribeSubscriber</c> parameter is used
    /// as the subscriber when variables are used that themselves need re-subscription on changes (e.g collections).
    ///</para>
    /// </summary>
    public IElement EvaluateAndSubscribe(IElement root, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      return BaseEvaluateAndSubscribe(root, null, null, expression, reevaluateSubscriber, resubscribeSubscriber);
    }

    #endregion
  }
}
