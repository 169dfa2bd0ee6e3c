/*
 * taggedValue returns, as a string, the value stored under a given tag on the source object's
 * class; a source that is not an object gives an empty string.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.UmlRt;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpTaggedValue")]
    public class Ocl_TaggedValue: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("taggedValue", new IOclType[] {
					this.Support.ObjectType,
					this.Support.StringType					
				}, Support.StringType);
		}
		

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IObject value;
            string tag;
            string taggedValueValue;

            if (__Params.Values[0].Element.ContentType == ContentType.Object)
            {
                value = __Params.Values[0].Element as IObject;
                tag = Support.GetAsString(__Params.Values[1]);
                // Tags are read from the object's UmlClass, so every object of one class gives the
                // same value for a tag.
                taggedValueValue = value.UmlClass.TaggedValues.GetItemByTag(tag).Value;
            }
            else
            {
                taggedValueValue = "";
            }
            Support.MakeNewString(__Params.Result, taggedValueValue);
		}
	}
}
