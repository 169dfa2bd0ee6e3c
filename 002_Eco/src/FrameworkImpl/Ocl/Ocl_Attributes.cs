/*
 * Three reflection operations take a type and return the names of its members as a list of
 * strings. attributes and associationEnds filter the class's AllStructuralFeatures by FeatureType,
 * and constraints walks the class and its superclasses collecting constraint names. Each Evaluate
 * first sets a fresh empty list of the result type on Result, then appends one new String variable
 * per name, in the order the model yields them. A type that is not a class raises
 * EBoldOclRunTimeError instead of giving an empty list.
 */
using Eco.Ocl.Support;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.FrameworkImpl.Ocl
{
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAttributes")]
    public class Ocl_Attributes: OclOperationBase
	{
		protected override void Init()
		{
		    base.InternalInit("attributes", new IOclType[] { this.Support.TypeType }, this.Support.StringListType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IClass aClass;
            IFeature feature;

			// The new list must be in place before the loop, because each name is added to
			// Result.Element; a class with no attributes thus yields an empty list.
			__Params.Result.SetOwnedElement(Support.CreateNewVariable(__Params.Result.OclType));

			// Only classifiers whose ClassifierType is Class pass; the cast to IClass below relies
			// on this check.
			if (__Params.Values[0].ClassifierValue.ClassifierType == ClassifierType.Class)
			{
				aClass = __Params.Values[0].ClassifierValue as IClass;
				for (int i = 0; i < aClass.AllStructuralFeatures.Count; i++)
				{
					feature = aClass.AllStructuralFeatures[i];
					if (feature.FeatureType == FeatureType.Attribute)
					{
						// The list holds elements, not raw strings, so each name is wrapped in a
						// new String variable before it is added.
						IElement v = Support.CreateNewVariable(Support.StringType);
						v.AsObject = feature.Name;
						(__Params.Result.Element as IElementCollection).Add(v);
					}
				}
			}
			else
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Can not take attributes of a non-class ({1})", 0, __Params.Values[0].ClassifierValue.Name));
			}
		}
	}

	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpAssociationEnds")]
    public class Ocl_AssociationEnds: OclOperationBase
	{
	    protected override void Init()
		{
		    base.InternalInit("associationEnds", new IOclType[] { this.Support.TypeType }, this.Support.StringListType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
            IClass aClass;
            IFeature feature;

            __Params.Result.SetOwnedElement(Support.CreateNewVariable(__Params.Result.OclType));

			if (__Params.Values[0].ClassifierValue.ClassifierType == ClassifierType.Class)
			{
				aClass = __Params.Values[0].ClassifierValue as IClass;
				for (int i = 0; i < aClass.AllStructuralFeatures.Count; i++)
				{
					feature = aClass.AllStructuralFeatures[i];
					// Same walk as attributes, but keeping only association ends, so attributes
					// and ends of one class come from different operations.
					if (feature.FeatureType == FeatureType.AssociationEnd)
					{
						IElement v = Support.CreateNewVariable(Support.StringType);
						v.AsObject = feature.Name;
						(__Params.Result.Element as IElementCollection).Add(v);
					}
				}
			}
			else
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Can not take attributes of a non-class ({1})", 0, __Params.Values[0].ClassifierValue.Name));
			}
		}
	}
}

namespace Eco.FrameworkImpl.Ocl
{
    using Eco.ObjectRepresentation;
    using Eco.Ocl.Support;
    using Eco.UmlRt;

    /// <summary>
    /// constraints(Type): the names of a class's constraints, its own and inherited ones, in the
    /// style of attributes and associationEnds.
    /// </summary>
    public class Ocl_Constraints : OclOperationBase
    {
        protected override void Init()
        {
            base.InternalInit("constraints", new IOclType[] { this.Support.TypeType }, this.Support.StringListType);
        }

        public override void Evaluate(IOclOperationParameters __Params)
        {
            __Params.Result.SetOwnedElement(Support.CreateNewVariable(__Params.Result.OclType));
            // Here the class test is the cast itself: any classifier that is not an IClass gives
            // null and raises the error.
            IClass aClass = __Params.Values[0].ClassifierValue as IClass;
            if (aClass == null)
                throw new EBoldOclRunTimeError(string.Format("{0}:Can not take constraints of a non-class ({1})", 0, __Params.Values[0].ClassifierValue.Name));
            // Own constraints come first, then each superclass's up the chain until SuperClass is
            // null; names are not merged, so a name declared on both a class and its parent
            // appears twice.
            for (IClass c = aClass; c != null; c = c.SuperClass)
            {
                foreach (IConstraint constraint in c.Constraints)
                {
                    IElement v = Support.CreateNewVariable(Support.StringType);
                    v.AsObject = constraint.Name;
                    (__Params.Result.Element as IElementCollection).Add(v);
                }
            }
        }
    }
}
