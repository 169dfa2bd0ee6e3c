/*
 * Name and type of a local declared in a BeginStatement. A null Type keeps the local out of the
 * printed var section and encodes as a nil value in ToValue.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    using System;

    [Serializable]
    public class LocalVariable
    {
        private String p_Name;
        private IType p_Type;

        public LocalVariable()
        {
        }

        public LocalVariable(String aName, IType aType)
        {
            p_Name = aName;
            p_Type = aType;
        }

        public String Name
        {
            get { return p_Name; }
            set { p_Name = value; }
        }

        public IType Type
        {
            get { return p_Type; }
            set { p_Type = value; }
        }
    }
}
