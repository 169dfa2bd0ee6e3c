using System;
using System.Collections.Generic;
using Eco.UmlRt;

namespace Eco.Ocl.Impl
{
    // The light-weight ("OLW") form of a checked OCL expression that a persistence mapper turns
    // into a query. TBoldOLWNodeMaker builds it; each node keeps its position in the expression.

    [Serializable]
    public abstract class TBoldOLWNode
    {
        private readonly int m_Position;

        protected TBoldOLWNode(int position)
        {
            m_Position = position;
        }

        public int Position
        {
            get { return m_Position; }
        }
    }

    [Serializable]
    public class TBoldOLWOperation : TBoldOLWNode
    {
        private readonly string m_OperationName;
        private readonly List<TBoldOLWNode> m_Args = new List<TBoldOLWNode>();

        public TBoldOLWOperation(int position, string operationName) : base(position)
        {
            m_OperationName = operationName;
        }

        public string OperationName
        {
            get { return m_OperationName; }
        }

        public List<TBoldOLWNode> Args
        {
            get { return m_Args; }
        }
    }

    /// <summary>An iterating operation (select, reject, collect, ...) with its loop variable.</summary>
    [Serializable]
    public class TBoldOLWIteration : TBoldOLWOperation
    {
        private readonly TBoldOLWVariableBinding m_LoopVar;

        public TBoldOLWIteration(int position, string operationName, TBoldOLWVariableBinding loopVar)
            : base(position, operationName)
        {
            m_LoopVar = loopVar;
        }

        public TBoldOLWVariableBinding LoopVar
        {
            get { return m_LoopVar; }
        }
    }

    [Serializable]
    public class TBoldOLWMember : TBoldOLWNode
    {
        private readonly string m_MemberName;
        [NonSerialized]
        private readonly IStructuralFeature m_MemberMeta;
        private readonly int m_MemberIndex;
        private readonly TBoldOLWNode m_MemberOf;
        private readonly bool m_IsBoolean;
        private readonly List<TBoldOLWNode> m_Qualifier = new List<TBoldOLWNode>();

        public TBoldOLWMember(int position, string memberName, IStructuralFeature memberMeta, TBoldOLWNode memberOf, bool isBoolean)
            : base(position)
        {
            m_MemberName = memberName;
            m_MemberMeta = memberMeta;
            m_MemberIndex = memberMeta == null ? -1 : memberMeta.IndexInAllStructuralFeatures;
            m_MemberOf = memberOf;
            m_IsBoolean = isBoolean;
        }

        public string MemberName
        {
            get { return m_MemberName; }
        }

        public IStructuralFeature MemberMeta
        {
            get { return m_MemberMeta; }
        }

        /// <summary>The member's index in its class's AllStructuralFeatures.</summary>
        public int MemberIndex
        {
            get { return m_MemberIndex; }
        }

        public TBoldOLWNode MemberOf
        {
            get { return m_MemberOf; }
        }

        public bool IsBoolean
        {
            get { return m_IsBoolean; }
        }

        public List<TBoldOLWNode> Qualifier
        {
            get { return m_Qualifier; }
        }
    }

    [Serializable]
    public class TBoldOLWListCoercion : TBoldOLWNode
    {
        private readonly TBoldOLWNode m_Child;

        public TBoldOLWListCoercion(int position, TBoldOLWNode child) : base(position)
        {
            m_Child = child;
        }

        public TBoldOLWNode Child
        {
            get { return m_Child; }
        }
    }

    /// <summary>A class named in the expression, given by its internal (top-sorted) index.</summary>
    [Serializable]
    public class TBoldOLWTypeNode : TBoldOLWNode
    {
        private readonly string m_TypeName;
        private readonly int m_TopSortedIndex;

        public TBoldOLWTypeNode(int position, string typeName, int topSortedIndex) : base(position)
        {
            m_TypeName = typeName;
            m_TopSortedIndex = topSortedIndex;
        }

        public string TypeName
        {
            get { return m_TypeName; }
        }

        public int TopSortedIndex
        {
            get { return m_TopSortedIndex; }
        }
    }

    /// <summary>
    /// A variable: a loop variable, or an external one whose value (an ObjectId, an ObjectIdList or
    /// a plain value) travels with the condition.
    /// </summary>
    [Serializable]
    public class TBoldOLWVariableBinding : TBoldOLWNode
    {
        private readonly string m_VariableName;
        private readonly int m_TopSortedIndex;
        private string m_ClassifierName;
        private object m_ExternalVarvalue;

        public TBoldOLWVariableBinding(int position, string variableName, int topSortedIndex) : base(position)
        {
            m_VariableName = variableName;
            m_TopSortedIndex = topSortedIndex;
        }

        public string VariableName
        {
            get { return m_VariableName; }
        }

        public int TopSortedIndex
        {
            get { return m_TopSortedIndex; }
        }

        public string ClassifierName
        {
            get { return m_ClassifierName; }
            set { m_ClassifierName = value; }
        }

        public object ExternalVarvalue
        {
            get { return m_ExternalVarvalue; }
            set { m_ExternalVarvalue = value; }
        }
    }

    [Serializable]
    public class TBoldOLWVariableReference : TBoldOLWNode
    {
        private readonly TBoldOLWVariableBinding m_VariableBinding;

        public TBoldOLWVariableReference(int position, TBoldOLWVariableBinding variableBinding) : base(position)
        {
            m_VariableBinding = variableBinding;
        }

        public TBoldOLWVariableBinding VariableBinding
        {
            get { return m_VariableBinding; }
        }
    }

    [Serializable]
    public abstract class TBoldOLWLiteral : TBoldOLWNode
    {
        protected TBoldOLWLiteral(int position) : base(position)
        {
        }

        public abstract object Value { get; }
    }

    [Serializable]
    public class TBoldOLWIntLiteral : TBoldOLWLiteral
    {
        private readonly int m_IntValue;

        public TBoldOLWIntLiteral(int position, int intValue) : base(position)
        {
            m_IntValue = intValue;
        }

        public int IntValue
        {
            get { return m_IntValue; }
        }

        public override object Value
        {
            get { return m_IntValue; }
        }
    }

    [Serializable]
    public class TBoldOLWFloatLiteral : TBoldOLWLiteral
    {
        private readonly double m_FloatValue;

        public TBoldOLWFloatLiteral(int position, double floatValue) : base(position)
        {
            m_FloatValue = floatValue;
        }

        public double FloatValue
        {
            get { return m_FloatValue; }
        }

        public override object Value
        {
            get { return m_FloatValue; }
        }
    }

    [Serializable]
    public class TBoldOLWStrLiteral : TBoldOLWLiteral
    {
        private readonly string m_StrValue;

        public TBoldOLWStrLiteral(int position, string strValue) : base(position)
        {
            m_StrValue = strValue;
        }

        public string StrValue
        {
            get { return m_StrValue; }
        }

        public override object Value
        {
            get { return m_StrValue; }
        }
    }

    /// <summary>An enumeration literal as its integer value (-1 until it is resolved).</summary>
    [Serializable]
    public class TBoldOLWEnumLiteral : TBoldOLWLiteral
    {
        public int Intvalue = -1;

        public TBoldOLWEnumLiteral(int position) : base(position)
        {
        }

        public override object Value
        {
            get { return Intvalue; }
        }
    }

    [Serializable]
    public class TBoldOLWDateLiteral : TBoldOLWLiteral
    {
        private readonly DateTime m_DateValue;

        public TBoldOLWDateLiteral(int position, DateTime dateValue) : base(position)
        {
            m_DateValue = dateValue;
        }

        public DateTime DateValue
        {
            get { return m_DateValue; }
        }

        public override object Value
        {
            get { return m_DateValue; }
        }
    }

    [Serializable]
    public class TBoldOLWTimeLiteral : TBoldOLWLiteral
    {
        private readonly TimeSpan m_TimeValue;

        public TBoldOLWTimeLiteral(int position, TimeSpan timeValue) : base(position)
        {
            m_TimeValue = timeValue;
        }

        public TimeSpan TimeValue
        {
            get { return m_TimeValue; }
        }

        public override object Value
        {
            get { return m_TimeValue; }
        }
    }
}
