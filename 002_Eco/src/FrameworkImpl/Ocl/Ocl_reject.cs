/*
 * Implements reject, groupBy and collect, with a shared base that names the parts of tuple types.
 * reject and collect add to a result list that their Evaluate reads from Result but never creates,
 * so that list must already be set on Result and is filled over repeated calls. groupBy only
 * computes its result type, a collection of tuples with one part per key and a final List part,
 * and throws if evaluated. collect's Evaluate and CalculateReturnType must agree: one expression
 * gives a flat sequence, and several give a sequence of tuples built in parameter order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using System.Collections.Specialized;
using Eco.UmlRt;
using Eco.Ocl.Support;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpreject")]
    public class Ocl_reject: OclOperationBase
    {
	    protected override void Init()
		{
		    base.InternalInit("reject", new IOclType[] {
					this.Support.ListType,
					this.Support.BooleanType
				}, OclResultTypeDeduceMethod.TypeOfSource);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IElementCollection collection;

            collection = Support.GetAsList(__Params.Result);
            if (collection != null)
            {
                // Values[0]'s element is kept only when the condition in Values[1] is false.
                if (!Support.GetAsBoolean(__Params.Values[1]))
                {
                    collection.Add(__Params.Values[0].Element);
                }
            }
        }
    }

    public abstract class Ocl_TupleOperation : OclOperationBase
    {
        /// <summary>
        /// Builds one tuple part from a parameter. Its classifier is the parameter's UML type, and
        /// its name is the parameter's ModelName, or "Part" plus the index when that is empty, made
        /// unique against names; an unnamed key at Values[2] becomes Part2.
        /// </summary>
        public ClassifierNamePair GenerateTuplePart(IOclValue value, int index, StringDictionary names)
        {
            ClassifierNamePair result;
            result = new ClassifierNamePair();
            result.Classifier = value.OclType.UMLType;
            string modelName;
            if (!string.IsNullOrEmpty(value.ModelName))
                modelName = value.ModelName;
            else
                modelName = "Part" + index.ToString();

            result.Name = GetUniqueName(modelName, names);
            return result;
        }

        /// <summary>
        /// Returns baseName if unused, else baseName with the first free numeric suffix from 1, and
        /// records the result in names. Asking three times for Name gives Name, Name1 and Name2.
        /// StringDictionary keys ignore case, so name and Name collide.
        /// </summary>
        public string GetUniqueName(string baseName, StringDictionary names)
        {
            string result;
            result = baseName;
            int suffix;
            suffix = 1;
            while (names.ContainsKey(result))
            {
                result = baseName + suffix.ToString();
                suffix++;
            }
            names[result] = result;
            return result;
        }
    }

    public class Ocl_GroupBy: Ocl_TupleOperation
	{
		protected override void Init()
		{
		    base.InternalInit("groupBy", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.SymbolCalculated);
		    RepeatParameters = 1;
		}

		public override IOclType CalculateReturnType(IOclOperationParameters oclParameters)
		{
            List<ClassifierNamePair> tupleMembers;
            int i;
            ClassifierNamePair partPair;
            StringDictionary names;
            tupleMembers = new List<ClassifierNamePair>();

            names = new StringDictionary();
            // Keys start at Values[1]; Values[0] is the source list, which becomes the last part.
            for (i = 1; i < oclParameters.ParamCount; i++)
            {
                partPair = GenerateTuplePart(oclParameters.Values[i], i, names);
                tupleMembers.Add(partPair);
            }

            partPair = new ClassifierNamePair();
            // The list part is named last, so a key already called List pushes it to List1.
            partPair.Name = GetUniqueName("List", names);
            partPair.Classifier = oclParameters.Values[0].OclType.UMLType;
            tupleMembers.Add(partPair);

            ITupleType tuple;
            tuple = Support.Model.GetTupleType(tupleMembers);
            // The operation returns a collection of that tuple type, not a single tuple.
            return Support.GetOclTypeFor((IClassifier)tuple.CollectionType);
        }

        public override void Evaluate(IOclOperationParameters __Params)
		{
            throw new InvalidOperationException();
		}
	}

    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpcollect")]
	public class Ocl_collect: Ocl_TupleOperation
	{
		protected override void Init()
		{
            base.InternalInit("collect", new IOclType[] {
					this.Support.ListType
				}, OclResultTypeDeduceMethod.SymbolCalculated);
		    RepeatParameters = 1;
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{

			IElementCollection collection;
			IElementCollection expression;
			int i;
            object[] members;
            ICollectionType collectionType;
            TupleImpl tuple;

			collection = Support.GetAsList(__Params.Result);
			if (collection != null)
			{
                // ParamCount 2 means one expression besides the source; more means several
                // expressions combined into one tuple.
                if (__Params.ParamCount == 2)
                {
                    // A list-valued expression is flattened: each of its items goes into the
                    // result, matching the sequence type chosen in CalculateReturnType.
                    expression = Support.GetAsList(__Params.Values[1]);
                    if (expression != null)
                    {
                        for (i = 0; i < expression.Count; i++)
                        {
                            collection.Add(expression[i]);
                        }
                    }
                    else
                    {
                        // A value narrower than the expression's type (if c then 1 else 2.5 endif
                        // is a Double) is converted to it, as the list takes only that type.
                        IElement element = __Params.Values[1].Element;
                        if (element != null && !element.UmlType.IsA(__Params.Values[1].OclType.UMLType))
                            element = Support.CreateNewConstant(__Params.Values[1].OclType, Support.ConvertElement(__Params.Values[1].OclType, element));
                        // An empty single link is left out, as the shorthand (.link) leaves it out.
                        if (!(element is IObject) || ((IObject)element).Count > 0)
                            collection.Add(element);
                    }
                }
                else
                {
                    // There is one member per expression: collect(a, b) has ParamCount 3 and a
                    // two-member tuple, in parameter order.
                    members = new object[__Params.ParamCount - 1];
                    for (i = 1; i < __Params.ParamCount; i++)
                    {
                        members[i - 1] = __Params.Values[i].Element;
                    }
                    collectionType = __Params.Result.OclType.UMLType as ICollectionType;
                    // The tuple type is read from the result's element type, which
                    // CalculateReturnType built from the same parameters, so member order and part
                    // order line up.
                    tuple = new TupleImpl(Support.VariableFactory as IElementImplContext, collectionType.ElementType as ITupleType, members, false, false);
                    collection.Add(tuple);
                }
			}
		}

        public override IOclType CalculateReturnType(IOclOperationParameters oclParameters)
        {
            List<ClassifierNamePair> tupleMembers;
            ClassifierNamePair partPair;
            int i;
            StringDictionary names;

            // NOTE!

            // The other implementation must follow this one, because of the dependenceness.

            if (oclParameters.ParamCount == 2)
            {
                // A list-valued expression gives its own type as a sequence, matching the
                // flattening in Evaluate; a single value gives a sequence of that value's type, so
                // a String expression gives a Sequence of String.
                if (oclParameters.Values[1].OclType.IsListType())
                    return oclParameters.Values[1].OclType.SequenceType();
                else
                    return oclParameters.Values[1].OclType.CollectionType.SequenceType();
            }
            else
            {

                // Unlike groupBy, this tuple has no List part; only the expressions become parts.
                tupleMembers = new List<ClassifierNamePair>();

                // NOTE!

                // this is copied from Ocl_GroupBy 

                names = new StringDictionary();
                for (i = 1; i < oclParameters.ParamCount; i++)
                {
                    partPair = GenerateTuplePart(oclParameters.Values[i], i, names);
                    tupleMembers.Add(partPair);
                }

                ITupleType tuple;
                tuple = Support.Model.GetTupleType(tupleMembers);
                return Support.GetOclTypeFor((IClassifier)tuple.CollectionType);
            }
        }
	}
}
