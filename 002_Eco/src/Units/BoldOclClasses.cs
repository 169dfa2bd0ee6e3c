using Eco.Ocl.Impl;

namespace Units
{
    public static class BoldOclClasses
    {
        /// <summary>Empties a parameter block before it is filled for the next call.</summary>
        public static void BoldClearOclSymbolParameters(ref TBoldOclSymbolParameters parameters)
        {
            for (int i = 0; i < parameters.Values.Length; i++)
                parameters.Values[i] = null;
            parameters.ParamCount = 0;
            parameters.Result = null;
        }
    }
}
