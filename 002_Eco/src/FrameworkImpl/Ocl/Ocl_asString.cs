/*
 * asString renders any OCL value as a string, case by case: a type gives its name, a missing
 * element gives an empty string, and an element with no value gives "<null>". Primitives use
 * ToString, collections and object lists give their type name with the count in parentheses, and
 * tuples give a fixed message. Objects evaluate their class's DefaultStringRepresentation
 * expression or fall back to the type name. Every path ends in one MakeNewString on Result.
 */
using System;
using Eco.ObjectRepresentation;
using System.Globalization;
using Eco.Ocl.Support;
using Eco.UmlRt;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpasString")]
    public class Ocl_asString: OclOperationBase
	{
		protected override void Init()
		{
		    // Any value: Evaluate handles types, primitives, collections and objects.
		    base.InternalInit("asString", new IOclType[] {
					this.Support.AnyType
				}, this.Support.StringType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
        {
            string aValue;
            object OutResultObject;
            IElement Element;
            // Starts empty, so a content type the switch does not handle yields an empty string.
            string result = "";
            // A type node carries a classifier, not an element, so it is checked before Element is
            // read.
            if (__Params.Values[0].IsTypeNode)
            {
                result = ((IClassifier)__Params.Values[0].ClassifierValue).Name;
            }
            else
            {
                Element = __Params.Values[0].Element;
                if (Element == null)
                {
                    result = "";
                }
                else if (Element.AsObject == null)
                {
                    result = "<null>";
                }
                else switch (Element.ContentType)
                    {
                        case ContentType.Primitive:
                            // Plain ToString formats numbers with the current culture, unlike the
                            // invariant-culture counts below.
                            result = Element.AsObject.ToString();
                            break;
                        case ContentType.Collection:
                            // A collection of 3 elements gives its type name followed by "(3)".
                            result = ((IClassifier)Element.UmlType).Name
                     + '(' + ((IElementCollection)Element).Count.ToString(CultureInfo.InvariantCulture) + ')';
                            break;
                        case ContentType.ObjectList:
                            result = ((IClassifier)Element.UmlType).Name
                         + '(' + ((IObjectList)Element).Count.ToString(CultureInfo.InvariantCulture) + ')';
                            break;
                        case ContentType.Tuple:
                            result = "No string representation for tuples yet";
                            break;
                        case ContentType.Object:
                            aValue = ((Eco.ObjectRepresentation.IObject)Element as IObject).UmlClass.DefaultStringRepresentation;

                            if (!string.IsNullOrEmpty(aValue))
                            {
                                try
                                {
                                    // The expression is evaluated with the object as its context,
                                    // and this call's subscribers are handed to the nested
                                    // evaluation.
                                    OutResultObject = Support.OclService.EvaluateAndSubscribe(Element, aValue, __Params.SubscriberBlock.ValueChangeSubscriber, __Params.SubscriberBlock.ResubscribeSubscriber).AsObject;
                                }
                                catch (Exception exception)
                                {
                                    // Any failure is rethrown as an OCL runtime error naming the
                                    // class and the expression, with the original exception kept
                                    // as the inner one.
                                    throw new EBoldOclRunTimeError(string.Format("{0}: Failed to evaluate DefaultStringRepresentation for class {1}, Expression: \"{2}\", Message: {3}", __Params.Pos, ((IObject)Element as IObject).UmlClass.Name, aValue, exception.Message), exception);
                                }
                                // An expression that yields null gives an empty string, not
                                // "<null>".
                                if (OutResultObject != null)
                                    result = OutResultObject.ToString();
                                else
                                    result = "";
                            }
                            else
                            {
                                result = ((IClassifier)Element.UmlType).Name;
                            }
                            break;
                    }
            }

            Support.MakeNewString(__Params.Result, result);
        }
	}
}
