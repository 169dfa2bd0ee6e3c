using System;
using Eco.Handles;
using Eco.Logging;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Ocl.Support;
using Eco.UmlRt;
using Eco.FrameworkImpl.Ocl;
using Eco.Subscription;
using Eco.Framework;

namespace Eco.Ocl.Impl
{
    /// <summary>
    /// An action language implementation of the OCL engine.
    /// </summary>
    public class ActionServiceImpl : OclImplBase, IActionLanguageService
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionServiceImpl(OclSupport oclOperationSupport)
            : base(oclOperationSupport)
        {
            InstallGlobalVariables();
            TBoldDefaultActionLanguageSymbolFactory.InstallSymbols(this, oclOperationSupport.Model, m_OclTypeMethodInstaller);
        }

        /// <summary>Executes the ocl action expression.
        /// The action expression is executed in an undo context.
        /// </summary>
        public void Execute(string expression)
        {
            BaseEvaluate(null, expression, null);
        }

        #region OCL internals

        /// <summary>
        /// Specifies whether this is a persistence evaluator.
        /// </summary>
        protected override bool IsPsEvaluator { get { return false; } }
        /// <summary>
        /// Specifies whether this is an action language evaluator.
        /// </summary>
        /// <value><c>true</c> if is eal evaluator; otherwise, <c>false</c>.</value>
        protected override bool IsEalEvaluator { get { return true; } }

        #endregion // OCL internals

        #region IBoldActionLanguageEvaluator Members

        /// <summary>
        /// Executes the ocl action expression using the variable list to get the target elements for the expression.
        /// The action expression is executed in an undo context.
        /// </summary>
        public void Execute(string expression, IExternalVariableList vars)
        {
            BaseEvaluate(null, expression, vars);
        }

        /// <summary>Executes the ocl action expression using root as the base object.
        /// The action expression is executed in an undo context.</summary>
        public void Execute(IElement root, string expression)
        {
            BaseEvaluate(root, expression, null);
        }

        /// <summary>Returns the result of the expression applied in the current EcoSpace.
        /// The action expression is executed in an undo context.</summary>
        public IElement Evaluate(string expression, IExternalVariableList vars)
        {
            return BaseEvaluate(null, expression, vars);
        }

        #endregion

        #region IOCLEvaluator Members

        /// <summary>
        /// Returns the result of the expression applied in the current EcoSpace.
        /// The action expression is executed in an undo context.
        /// </summary>
        public IElement Evaluate(string expression)
        {
            return BaseEvaluate(null, expression, null);
        }

        /// <summary>
        /// Returns the result of the expression applied on root using the supplied <paramref name="vars"/> list as the context.
        /// The action expression is executed in an undo context.
        /// </summary>
        public IElement Evaluate(IElement root, string expression, IExternalVariableList vars)
        {
            return BaseEvaluate(root, expression, vars);
        }

        private IElement BaseEvaluate(IElement root, string expression, IExternalVariableList vars)
        {
            // Every action call runs in its own undo transaction. It is committed only after
            // evaluation succeeds, and any exception rolls back all changes made so far before it
            // is rethrown.
            Help.UndoService.StartTransaction();
            try
            {
                // No context is passed, so the context comes from the root or its variables, as in
                // InternalEvaluate.
                IElement result = InternalEvaluate(expression, root, null, SubscriberPair.Empty, vars);
                Help.UndoService.CommitTransaction();
                return result;
            }
            catch (Exception)
            {
                Help.UndoService.RollbackTransaction();
                throw;
            }
        }

        /// <summary>Returns the result of the expression applied on root.
        /// The action expression is executed in an undo context.</summary>
        public IElement Evaluate(IElement root, string expression)
        {
            return BaseEvaluate(root, expression, null);
        }

        /// <summary>Executes the ocl action expression using root as the base object and using the supplied <paramref name="vars"/> list as the context.
        /// The action expression is executed in an undo context.</summary>
        public void Execute(IElement root, string expression, IExternalVariableList vars)
        {
            BaseEvaluate(root, expression, vars);
        }

        #endregion
    }
}
