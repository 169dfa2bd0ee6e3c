namespace BranoMex.Prirara.Compiler
{
    using System;
    using System.Collections.Generic;

    public class ArgumentList2 : List<SecurityAttribute>
    {
        public ArgumentList2()
        {
        }

        /// <summary>
        /// Appends a blank entry and returns it for the caller to fill in.
        /// </summary>
        public SecurityAttribute AddNew()
        {
            SecurityAttribute lResult = new SecurityAttribute();
            this.Add(lResult);
            return lResult;
        }

        public void RemoveArgumentAt(Int32 aIndex)
        {
            this.RemoveAt(aIndex);
        }
    }
}
