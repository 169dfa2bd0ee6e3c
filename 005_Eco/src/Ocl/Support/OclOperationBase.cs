/*
 * Supplies the shared state and defaults for OCL operations: a derived class implements Init and
 * Evaluate, and inside Init calls one of the protected InternalInit overloads to record its name,
 * formal parameters, result type and deduce method. The framework must call Initialize first.
 * Initialize stores the support object, runs Init, and then derives IsDotNotation from the first
 * formal parameter, so every property read before Initialize returns its field default. Missing
 * parameter or result types are filled with Support.AnyType, which is why Support has to be set
 * before Init runs. The remaining flags are plain settable properties whose defaults a derived
 * class may change in Init.
 */
using System;
namespace Eco.Ocl.Support {
    /// <summary>
    /// Base class for all OclOperations. Provides standardized support for Initialize, Caching & IDE stuff.
    /// Your OclBaseOperation should derive from this class, unless he has special needs. And if that is the case he
    /// should probably derive directly from IOclOperation.
    /// </summary>
    public abstract class OclOperationBase : IOclOperation {
        /// <summary>This method is invoked by the framework when initializing the operation.
        /// In it your operation must call setupProperties tto setup its basic information.</summary>
        protected abstract void Init();
        #region IOclOperation Members
        /// <summary>
        /// Set only by Initialize; InternalInit reads it through Support to get AnyType, so it must
        /// be non-null before Init runs.
        /// </summary>
        IOclOperationSupport m_Support;
        IOclType[] m_FormalParameters;
        bool m_IsDotNotation;
        IOclType m_ResultType;
        bool m_ModifiesSource;
        string m_Name;
        bool m_ArgsNeedCommonType; // true if the arguments need to have eachother as base types.
        /// <summary>
        /// Stays ExplicitType until InternalInit replaces it with the deduce method it receives.
        /// </summary>
        OclResultTypeDeduceMethod m_DeduceMethod = OclResultTypeDeduceMethod.ExplicitType;
        /// <summary>
        /// Postfix by default; IsInfix reads and writes this same flag inverted, so setting either
        /// one changes the other.
        /// </summary>
        bool m_IsPostFix = true;
        bool m_IsTypeOperation;  // true if it's a operation on the type (i.e. Class::allInstances).
        int m_RepeatParameters = 0; // Number of arguments to repeat (and save copies of)

        /// <summary>Invoked by the framework when initializing the operation. Internally calls Init.</summary>
        /// <param name="support">The OclIOperationSupport to initialize the operation with</param>
        public void Initialize(IOclOperationSupport support) {
            if (support == null) throw new ArgumentNullException("support");
            m_Support = support;
            // Init runs only after m_Support is assigned, because InternalInit substitutes
            // Support.AnyType for null types.
            Init();
            // Init must have set at least one formal parameter, because element 0 is read here.
            // Dot notation holds only for a postfix operation whose source parameter is AnyType or
            // is not a list type; a postfix operation whose first parameter is a list type other
            // than AnyType gets false, and so does every infix operation.
            m_IsDotNotation = IsPostFix && (FormalParameters[0].IsSameType(support.AnyType) || !FormalParameters[0].IsListType());
        }
        /// <summary>Does the parameter type semantic checking.</summary>
        /// <param name="oclParameters">The operation parameters from the OCL framework.</param>
        public virtual void SemanticCheck(IOclOperationParameters oclParameters) {}
        /// <summary>This method should be implemented to give a hint to the framework about what kind
        /// of caching the operation can be involved with. The original argument values are passed (as IOclTypes).
        /// The return should be true if the result is a new instance and not a reference to an already existing
        /// instance. 
        /// The result will not be cached unless all the argument values are Primitive or ReadOnly.
        /// (The framework implicitly caches the arguments). The default is that the result is read only.
        /// Operations should also implemt this method to allow the framework to dertime if an Ocl expression
        /// is read only or not.
        /// </summary>
        /// <param name="args">Argument list for constant types otherwise null.</param>
        /// <returns></returns>
        public virtual bool ResultIsReadOnly(bool[] args) { return true; }
        /// <summary>Gets the support interface provided by the framework.
        /// It is the same instance that was passed in </summary>
        public IOclOperationSupport Support { get { return m_Support; } }
        /// <summary> The OclResultTypeDeduceMethod to use for this operation</summary>
        public OclResultTypeDeduceMethod DeduceMethod { get { return m_DeduceMethod; } }

        /// <summary>Should be override if the DeduceMethod property is set to OclResultTypeDeduceMethod.CalculatedType.
        /// If invoked on an instance operation, it should return the concrete operation that
        /// matches the result of the OclParameterType as determined by the arguments and AnyType parameters.
        /// If invoked on a concrete operation it can return an array (of identical operations) that may
        /// have slightly different result types.</summary>
        /// <param name="oclParameters">parameters in the Ocl expression ( and the Formal parameters given when registering the operation)</param>
        public virtual IOclType CalculateReturnType(IOclOperationParameters oclParameters) {
            // The base version always throws, so a derived class that chooses a calculated result
            // type has to override this.
            throw new NotImplementedException("OclOperationBase does not implement CalculateReturnType");
        }
        /// <summary> The formal parameters (excluding the implicit first parameter).
        /// This list must require at least one parameter (implicit source parameter).</summary>
        public IOclType[] FormalParameters { get { return m_FormalParameters; } }
        /// <summary>Operation specified with post fix dot notation?</summary>
        public bool IsDotNotation { get { return m_IsDotNotation; } }
        /// <summary>See: IOclOperation.IsPostfix</summary>
        public bool IsPostFix { get { return m_IsPostFix; } set { m_IsPostFix = value; } }
        /// <summary>Is the operation specified as an infix?</summary>
        protected bool IsInfix { get { return !m_IsPostFix; } set { m_IsPostFix = !value; } }
        /// <summary>May be an AnyType, to even if DeduceMethod = OclReturnTypeDeduceMethod.CaculatedType.</summary>
        public IOclType ResultType { get { return m_ResultType; } }
        /// <summary>Does it modify or src and return the result instead of returning a new instance</summary>
        public bool ModifiesSource { get { return m_ModifiesSource; } set { m_ModifiesSource = value; } }
        /// <summary> The name of the operation.</summary>
        public string Name { get { return m_Name; } }
        /// <summary>Is the operation expecting a list of arguments all with a common basetype?</summary>
        public bool ArgsNeedCommonType { get { return m_ArgsNeedCommonType; } set { m_ArgsNeedCommonType = value; } }
        /// <summary>is operation a type operation (e.g. allInstances)</summary>
        public bool IsTypeOperation { get { return m_IsTypeOperation; } set { m_IsTypeOperation = value; } }
        /// <summary>
        /// Makes Ocl keeps copies of specified argument to show in operation dialog windows 
        //  -    0: Don't keep any arguments
        //  - 1..n: Keeps 1..n arguments
        //  -   -1: Keeps all argumernt
        /// </summary>
        public int RepeatParameters { get { return m_RepeatParameters; } set { m_RepeatParameters = value; } } 
        /// <summary>should be overridden to evaluate the actual OclOperation</summary>
        /// <param name="oclParameters">Parameters from the Ocl-expression and the formal parameters given when registering</param>
        public abstract void Evaluate(IOclOperationParameters oclParameters);
        #endregion
        /// <summary>To setup formal parameters</summary>
        void InternalInit(string name, IOclType[] args, OclResultTypeDeduceMethod deduceMethod, IOclType resultType) {
            // A new array is built, so later changes to the caller's args array don't alter
            // FormalParameters. A null entry becomes Support.AnyType; for example, {null, T} is
            // stored as {AnyType, T}.
            m_Name = name;
            m_FormalParameters = new IOclType[args.Length];
            m_DeduceMethod = deduceMethod;
            for (int i = 0; i < args.Length; i++) {
                if (args[i] == null)
                    m_FormalParameters[i] = this.Support.AnyType;
                else
                    m_FormalParameters[i] = args[i];
            }
            // A null result type is stored as AnyType. The overload that takes a deduce method
            // always passes null, so there ResultType is AnyType and the deduce method decides the
            // real type.
            if (resultType != null)
                m_ResultType = resultType;
            else {
                m_ResultType = this.Support.AnyType;
                m_DeduceMethod = deduceMethod;
            }
        }
        /// <summary> to setup formal parameters called from derived types which uses the setCalculated 
        /// IOclReturnDeduceMethod.
        /// </summary>
        protected void InternalInit(string name, IOclType[] args, OclResultTypeDeduceMethod deduceMethod) {
            // Passes a null result type, so ResultType becomes Support.AnyType and the given
            // deduce method is kept.
            InternalInit(name, args, deduceMethod, null);

        }
        /// <summary>to setup formal parameters and result type</summary>
        protected void InternalInit(string name, IOclType[] args, IOclType resultType) {
            // Fixes the deduce method to ExplicitType; a null resultType still falls back to
            // AnyType.
            InternalInit(name, args, OclResultTypeDeduceMethod.ExplicitType, resultType);
        }
    } // OclOperationBase
}
