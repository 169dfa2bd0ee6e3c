/*
 * One branch of a case: a body statement and the list of values that select it. The Values list
 * always exists, whichever constructor is used. The body may be null.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;
    using System.Collections.Generic;
    using BranoMex.Prirara.Cirrus.Values;
    using BranoMex.Prirara.Cirrus.Implementation;

    [Serializable]
    public class CaseItem
    {

        private Statement p_Body;
        private List<Value> fValues;
        #region Methods

        public CaseItem()
        {
            fValues = new List<Value>();
        }
        /// <summary>
        /// The value is added even when it is null, so Values can hold a null entry.
        /// </summary>
        public CaseItem(Statement abody, Value aValue) 
            : base()
        { 
            fValues = new List<Value>();
            p_Body = abody;
            fValues.Add(aValue);
        }
        public CaseItem(Statement abody, params Value[] aValues)
            : base()
        {
            fValues = new List<Value>();
            p_Body = abody;
            // An explicitly null array leaves Values empty rather than throwing.
            if (aValues != null)
                fValues.AddRange(aValues);
        }
        #endregion

        #region Properties

        public Statement Body
        {
            get { return p_Body; }
            set { p_Body = value; }
        }

        public List<Value> Values
        {
            // This returns the live list, so values are added to it directly.
            get { return fValues; }
        }

        #endregion
    }

}
