namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using System.Text;
    using BranoMex.Prirara.Cirrus.Values;

    /// <summary>
    /// Serializable, so statement trees can be passed by value between application domains.
    /// </summary>
    [Serializable]
    public abstract class Statement
    {
        private Boolean p_OverflowCheck;

        /// <summary>
        /// Writes the statement as source text; anIndent is the count of leading spaces.
        /// </summary>
        public abstract void BuildStatement(Int32 anIndent, StringBuilder sb);

        #region Internal Implementation

        public abstract StatementKind Kind { get; }

        /// <summary>
        /// Only this node is set here; container statements override this to pass the value down to
        /// their children.
        /// </summary>
        public virtual void SetOverflowCheckRecursive(Boolean value)
        {
            p_OverflowCheck = value;
        }

        /// <summary>
        /// Builds a Value expression that rebuilds this statement through the services, so the tree
        /// can be emitted as code.
        /// </summary>
        public abstract Value ToValue(Value aServicesParameter, IServices aServices);

        /// <summary>
        /// The code that finds aType again through the services: GetType by its full name, a simple
        /// array through CreateArray over its element type (GetType finds no "array of T"), a generic
        /// instance through CreateGenericInstance of its generic type and arguments (nor "F<A, B>").
        /// </summary>
        public static Value TypeToValue(Value aServicesParameter, IType aType)
        {
            if (aType is ISimpleArrayType) return new ProcValue(aServicesParameter, "CreateArray", TypeToValue(aServicesParameter, ((ISimpleArrayType)aType).SubType));
            if (aType is IGenericInstantiationType)
            {
                Value[] lParameters = new Value[((IGenericInstantiationType)aType).ParameterCount + 1];
                lParameters[0] = TypeToValue(aServicesParameter, ((IGenericInstantiationType)aType).GenericType);
                for (int i = 1; i < lParameters.Length; i++) lParameters[i] = TypeToValue(aServicesParameter, ((IGenericInstantiationType)aType).GetParameter(i - 1));
                return new ProcValue(aServicesParameter, "CreateGenericInstance", lParameters);
            }
            return aType == null ? (Value)new NilValue() : new ProcValue(aServicesParameter, "GetType", new DataValue(aType.Fullname));
        }

        internal static String Spaces(Int32 i)
        {
            return new String(' ', i);
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            BuildStatement(0, sb);
            return sb.ToString();
        }

        #endregion

        #region Public Implementation

        public Boolean OverflowCheck
        {
            get { return p_OverflowCheck; }
            set { p_OverflowCheck = value; }
        }

        #endregion
    }
}
