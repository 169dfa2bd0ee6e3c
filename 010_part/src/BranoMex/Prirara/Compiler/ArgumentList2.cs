/*
 * A list of ParameterSymbol entries: AddNew appends a blank parameter and returns it for the
 * caller to fill in, and RemoveArgumentAt is a plain positional removal.
 */
namespace BranoMex.Prirara.Compiler
{
    using System;
    using System.Collections.Generic;
    using CoreModel;

    public class ArgumentList2 : List<ParameterSymbol>
    {
        public ArgumentList2()
        {
        }

        public ParameterSymbol AddNew()
        {
            ParameterSymbol lResult = new ParameterSymbol();
            this.Add(lResult);
            return lResult;
        }

        public void RemoveArgumentAt(Int32 aIndex)
        {
            this.RemoveAt(aIndex);
        }
    }
}
