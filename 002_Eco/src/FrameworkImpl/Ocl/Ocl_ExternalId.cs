/*
 * externalId and objectfromExternalId convert between an object and the string id given by
 * ExternalIdService, one in each direction. The reverse lookup checks the found object against the
 * type passed as the first argument, and the result is typed as an object of that type.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.UmlRt;

namespace Eco.FrameworkImpl.Ocl
{
	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpExternalId")]
    public class Ocl_ExternalId: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("externalId", new IOclType[] {
					this.Support.ObjectType
				}, Support.StringType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            Support.MakeNewString(__Params.Result, Support.ExternalIdService.IdForObject((IEcoObject)(__Params.Values[0].Element as IObject)));
		}
	}

	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpObjectFromExternalId")]
    public class Ocl_ObjectFromExternalId: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("objectfromExternalId", new IOclType[] {
					this.Support.TypeType,
					this.Support.StringType
				}, OclResultTypeDeduceMethod.ObjectFromSourceType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IObject result;
            string id;
            IClassifier requiredType;

			id = Support.GetAsString(__Params.Values[1]);
			// Any exception from the lookup is swallowed, so an unknown or malformed id gives a
			// null result rather than an error.
			try
			{
				result = Support.ExternalIdService.ObjectForId(id);
			}
			catch (Exception)
			{
				result = null;
			}
			requiredType = __Params.Values[0].ClassifierValue;
			if (result == null)
			{
				__Params.Result.SetOwnedElement(null);
			}
			else if (requiredType is IClass && result.UmlClass.IsA(requiredType))
			{
				__Params.Result.SetOwnedElement(result);
			}
			else
			{
				throw new EBoldOclRunTimeError(string.Format("{0}: Invalid object. Expected an object of type {1} but ExternalId \"{2}\" returns an object of type {3}", __Params.Pos, requiredType.Name, id, result.UmlClass.Name));
			}
		}
	}
}
