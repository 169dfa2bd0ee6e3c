/*
 * typename turns a type value into its classifier's name as a string, giving an empty string when
 * the value or its classifier is null.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;


namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpTypeName")]
    public class Ocl_TypeName: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("typename", new IOclType[] {
					this.Support.TypeType
				}, Support.StringType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            if (__Params.Values[0] != null && __Params.Values[0].ClassifierValue != null)
            {
                Support.MakeNewString(__Params.Result, __Params.Values[0].ClassifierValue.Name);
            }
            else
            {
                Support.MakeNewString(__Params.Result, "");
            }
		}
	}
}
