/*
 * Holds a Min and Max count for a class, allowed once per class and inherited by derived classes.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class RequiresGenericParametersAttribute : Attribute
    {
		/// <summary>
		/// A single count sets both bounds, so 2 gives Min = Max = 2. The two-argument form stores
		/// its values as passed.
		/// </summary>
		public RequiresGenericParametersAttribute(Int32 aCount) 
		{
			p_Min = aCount;
			p_Max = aCount;
		}

		public RequiresGenericParametersAttribute(Int32 aMin, Int32 aMax)
		{
			p_Min = aMin;
			p_Max = aMax;
		}

        private readonly Int32 p_Max;
        public Int32 Max =>
            p_Max;
        private readonly Int32 p_Min;
        public Int32 Min =>
            p_Min;
    }
}
