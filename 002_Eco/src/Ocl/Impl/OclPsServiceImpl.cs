using System;
using Eco.FrameworkImpl.Ocl;
using Eco.Handles;
using Eco.Logging;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Support;
using Eco.Subscription;
using Eco.UmlRt;
using Eco.Persistence;
using Eco.Framework;

namespace Eco.Ocl.Impl
{
  /// <summary>
  /// PS service implementation of the OCL engine.
  /// </summary>
  public class OclPsServiceImpl : OclImplBase, IOclPsService
  {
    private IObjectRepresentationProvider m_ObjectRepresentationProvider = null;
    private Eco.Cache.ICache m_Cache = null;
    
    #region IOCLProcessor Members

    /// <summary>
    /// Performs semantic check of an OCL entry.
    /// </summary>
    public void SemanticCheck(OclEntry entry, OclEnvironment env)
    {
      // The true here runs the semantic check in persistence mode, so the expression is checked
      // against what a persistence query can express.
      ParsedExpressionHandler.SemanticCheck(entry, env, true);
    }

    #endregion // IOCLProcessor Members

    internal IObjectRepresentationProvider ObjectRepresentationProvider
    {
      get { return m_ObjectRepresentationProvider; }
      set { m_ObjectRepresentationProvider = value; }
    }

    internal Eco.Cache.ICache Cache
    {
      get { return m_Cache; }
      set { m_Cache = value; }
    }

    /// <summary>Specifies whether this is a persistence evaluator.</summary>
    /// <value><c>true</c> if is ps evaluator; otherwise, <c>false</c>.</value>
    protected override bool IsPsEvaluator { get { return true; } }
    /// <summary>
    /// Specifies whether this is an action language evaluator.
    /// </summary>
    /// <value><c>true</c> if is eal evaluator; otherwise, <c>false</c>.</value>
    protected override bool IsEalEvaluator { get { return false; } }

    void EnsureObjectIsNotNew(IObject obj)
    {
      // A new object has never been saved, so persistence has no stored identity for it and a
      // query cannot refer to it.
      if (Help.ServiceProvider.GetEcoService<IStateService>().IsNew(obj))
        throw new System.InvalidOperationException("Tried to use a non-saved object as a parameter in a PS-query");
    }

    void EnsureObjectsAreNotNew(IObjectList list)
    {
      foreach (IObject obj in list)
        EnsureObjectIsNotNew(obj);
    }

    void EnsureObjectsAreNotNew(IElement el)
    {

      // Roots that are neither objects nor object lists, including null, are accepted without any
      // check.
      if (el is IObject)
        EnsureObjectIsNotNew(el as IObject);

      if (el is IObjectList)
        EnsureObjectsAreNotNew(el as IObjectList);
    }

    private OclConditionAndType CreateOclCondition(string Expr, IElement Root, OclEntry OclEntry, OclEnvironment Env, PsMode psmode)
    {
      // The root is checked before any conversion, so a query that names an unsaved object fails
      // before a condition is built.
      EnsureObjectsAreNotNew(Root);

      TBoldOLWNodeMaker NodeMakerVisitor = new TBoldOLWNodeMaker(OclEntry.OclNode, Env, Help, this.Cache, ObjectRepresentationProvider, psmode);
      OclEntry.OclNode.AcceptVisitor(NodeMakerVisitor);

      // If the expression cannot be turned into a persistence condition, for example because it
      // uses an operation persistence cannot express, evaluation stops with the failing position
      // and reason.
      if (NodeMakerVisitor.Failed)
        throw new EBoldOclRunTimeError(String.Format("{0}:{1}", NodeMakerVisitor.FailurePosition, NodeMakerVisitor.FailureReason));

      // -1 marks an element-valued query. For an object-list query the condition carries the class
      // index of the list's element type, which must be a class.
      int ObjectIndex = -1;
      if (psmode == PsMode.ObjectList)
        ObjectIndex = ((IClass)OclEntry.OclNode.OclType.ElementType.UMLType).InternalIndex;

      TBoldOclCondition Condition = new TBoldOclCondition(ObjectIndex, Expr);
      // Add new external variables to the Environment of the Condition

      for (int i = 0; i < NodeMakerVisitor.ExternalVarBindings.Count; i++)
        Condition.Env.Add(NodeMakerVisitor.ExternalVarBindings[i]);
      // External variable bindings collected by the visitor are moved into the condition, then
      // cleared so the visitor does not hold on to them.
      NodeMakerVisitor.ExternalVarBindings.Clear();
      Condition.RootNode = NodeMakerVisitor.RootNode;
      Condition.AddToContext(Root, this.Cache, this.ObjectRepresentationProvider);

      OclConditionAndType result = new OclConditionAndType();
      result.Condition = Condition;

      result.ResultType = OclEntry.OclNode.OclType.UMLType;
      return result;
    }

    /// <summary>
    /// Creates a retrieve condition from an OCL entry.
    /// </summary>
    public OclConditionAndType CreateRetrieveCondition(OclEntry entry, PsMode psmode)
    {
      // Only the parsed entry is used here, with no root, no environment and an empty expression
      // text, so the entry must already be semantically checked.
      return CreateOclCondition("", null, entry, null, psmode);
    }


    /// <summary>
    /// Creates a retrieve condition from an OCL-expression.
    /// </summary>
    public OclConditionAndType CreateRetrieveCondition(IElement root, IExternalVariableList vars, string expression, PsMode psmode)
    {
      if (!Help.CanEvaluate)
        throw new EBoldOclRunTimeError("This evaluator can not be used for evaluation, since some types are missing");
      OclEntry entry = null;
      EcoSupport.TraceLogConditional(EcoLogSwitches.LogOcl,  expression.Trim(), "Eco.Ocl");
 
      try
      {
        IClassifier c;
        // Only the root's runtime type is used as the context. A null root leaves the expression
        // without a self type.
        if (root != null)
          c = root.UmlType;
        else
          c = null;

        try
        {
          OclEnvironment env = GetEnironment(vars, true);
          entry = ParsedExpressionHandler.GetEntry(expression, c, (vars == null), env, IsPsEvaluator);
          // A constant entry that has already been evaluated yields no condition and returns null.
          // Execute and GetValue would then throw when they read the condition.
          if (!entry.OclNode.IsConstant || !entry.IsEvaluatedOnce)
          {
            entry.SelfVar.SetReferenceElement(root);
            return CreateOclCondition(expression, root, entry, env, psmode);
          }
          return null;
        }
        catch (EBoldOCLAbort abortException)
        {
          abortException.OCL = expression;
          abortException.FixError();
          throw;
        }
        catch (EBoldOCLError eboex)
        {
          eboex.OCL = expression;
          eboex.FixError();
          throw;
        }
      }
      finally
      {
        ParsedExpressionHandler.DoneWithEntry(entry);
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public OclPsServiceImpl(OclSupport oclOperationSupport) : base(oclOperationSupport)
    {
            InstallGlobalVariables();
            TBoldDefaultOclPsSymbolFactory.InstallSymbols(this, oclOperationSupport.Model, m_OclTypeMethodInstaller);
    }

    #region Execute

    /// <summary>
    /// Executes the OCL persistence query on the EcoSpace and returns a list of objects.
    /// </summary>
    public IObjectList Execute(string expression)
    {
      // A maxAnswers of -1 together with offset 0 is passed to the persistence service for the
      // unpaged query.
      return Execute(null, null, expression, -1, 0);
    }

    /// <summary>
    /// Executes the OCL persistence query on the EcoSpace and returns a list of objects. Use the maxAnswers/offset parameters
    /// when asking for big lists.
    /// </summary>
    public IObjectList Execute(string expression, int maxAnswers, int offset)
    {
      return Execute(null, null, expression, maxAnswers, offset);
    }

    /// <summary>
    /// Executes the OCL persistence query on the element and returns a list of objects.
    /// </summary>
    public IObjectList Execute(IElement root, string expression)
    {
      return Execute(root, null, expression, -1, 0);
    }

    /// <summary>
    /// Executes the OCL persistence query on the element and returns a list of objects.
    /// </summary>
    public IObjectList Execute(IElement root, IExternalVariableList variableList, string expression, int maxAnswers, int offset)
    {
      OclPsServiceImpl.OclConditionAndType conAndType = CreateRetrieveCondition(root, variableList, expression, PsMode.ObjectList);
      return Help.PersistenceService.GetAllWithCondition(conAndType.Condition, maxAnswers, offset);
    }

    /// <summary>
    /// Lets persistence execute a query which will give an answer which is an element and not a list of objects as in Execute.
    /// </summary>
    public IElement GetValue(IElement root, IExternalVariableList variableList, string expression, int maxAnswers, int offset)
    {
      OclPsServiceImpl.OclConditionAndType conAndType = CreateRetrieveCondition(root, variableList, expression, PsMode.Element);
      return Help.PersistenceService.GetValueWithCondition(conAndType.Condition, maxAnswers, offset, conAndType.ResultType);
    }
    
    #endregion // Execute

    /// <summary>Describes a PS-condition and its resulting <see cref="IClassifier"/>.</summary>
    /// <remarks>An instance of <see cref="OclPsServiceImpl.OclConditionAndType"/> is created in <see cref="OclPsServiceImpl.CreateOclCondition"/> 
    /// and is then used in either <see cref="OclPsServiceImpl.Execute(IElement, IExternalVariableList, string, int, int)"/> or <see cref="OclPsServiceImpl.GetValue"/>.</remarks>
    public class OclConditionAndType
    {
      TBoldOclCondition FCondition;
      IClassifier FResultType;

      /// <summary>
      /// Returns the PS-condition.
      /// </summary>
      public TBoldOclCondition Condition
      {
        get { return FCondition; }
        set { FCondition = value; }
      }
      
      /// <summary>
      /// Returns the resulting type.
      /// </summary>
      public IClassifier ResultType
      {
        get { return FResultType; }
        set { FResultType = value; }
      }
    }
  }
}
