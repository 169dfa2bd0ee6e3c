using System;
using Eco.FrameworkImpl.Ocl;
using Eco.ObjectRepresentation;
using Eco.Ocl.Impl;
using Eco.Interfaces;
using Eco.UmlRt;

namespace Eco.Ocl.Support
{
    /// <summary>
    /// Summarizes a TimeSpan collection.
    /// </summary>
    /// <example>listOfTimeSpans.sum() is equivalent to listOfTimeSpans->iterate(n, acc: TimeSpan = TimeSpan#0 | acc + n)</example>
    public class TimeSpanSum : OclOperationBase
    {
        public override void Evaluate(IOclOperationParameters oclParameters)
        {
            if (oclParameters == null)
                throw new ArgumentNullException("oclParameters");
            // Null elements, or ones that do not convert, are skipped; an empty collection sums to
            // TimeSpan zero.
            IElementCollection es = oclParameters.Values[0].Element as IElementCollection;
            System.TimeSpan sum = new System.TimeSpan(0);
            object o;
            foreach (IElement e in es)
            {
                o = base.Support.ConvertElement(Support.TimeSpanType, e);
                if (o != null)
                    sum += (System.TimeSpan)o;
            }
            oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, sum));
        }

        protected override void Init()
        {
            base.InternalInit("sum", new IOclType[] { base.Support.TimeSpanListType }, Support.TimeSpanType);
        }
    }

    /// <summary>
    /// The date-operation of the DateTimeType. It is configured as a type-operation, i.e. it is allowed to be invoked on a type
    /// rather than on values.
    /// </summary>
    public class DateTimeDate : OclOperationBase
    {
        public override void Evaluate(IOclOperationParameters oclParameters)
        {
            if (oclParameters == null)
                throw new ArgumentNullException("oclParameters");
            // Ignores its argument and returns today's date at midnight from the local clock, so
            // two calls can differ across midnight.
            oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, System.DateTime.Now.Date));
        }

        protected override void Init()
        {
            base.InternalInit("date", new IOclType[] { base.Support.DateTimeType }, Support.DateTimeType);
            IsTypeOperation = true;
        }
    }
    /// <summary>
    /// The time-operation of the DateTimeType. It is configured as a type-operation, i.e. it is allowed to be invoked on a type
    /// rather than on values.
    /// </summary>
    public class DateTimeTime : OclOperationBase
    {
        public override void Evaluate(IOclOperationParameters oclParameters)
        {
            if (oclParameters == null)
                throw new ArgumentNullException("oclParameters");
            // Local time of day as a TimeSpan, read from the clock at each evaluation.
            oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, System.DateTime.Now.TimeOfDay));
        }

        protected override void Init()
        {
            base.InternalInit("time", new IOclType[] { base.Support.DateTimeType }, Support.TimeSpanType);
            IsTypeOperation = true;
        }
    }

    /// <summary>
    /// The assignment definition. Evaluates to the value of the assigned value. Furthermore, the left-hand side will be modified 
    /// with the new value (that's why the operation is configured as to be ModifiesSource=true). The left-hand side must be an 
    /// Eco property expression, meaning that this operation runs defined in the runtime of Eco. I.e. should not be used in design-time.
    /// </summary>
    public class OclAssign : OclOperationBase {
      
      public override void Evaluate(IOclOperationParameters oclParameters) {
        if (oclParameters == null)
          throw new ArgumentNullException("oclParameters");
        // The left side must evaluate to a property, because the value is written into it.
        IProperty leftSide = oclParameters.Values[0].Element as IProperty;
        if (leftSide == null)
          throw new ArgumentException(InterfacesStringRes.sLeftSideMustBeProperty);
        IElement elem = oclParameters.Values[1].Element;
        // A non-null value is converted to the left side's OCL type before it is written; a null
        // value (nil has no element at all) is written as null.
        if (elem != null && elem.AsObject != null)
          leftSide.AsObject = elem.UmlType.ConvertAsObject(elem.AsObject, oclParameters.Values[0].OclType.UMLType);
        else
          leftSide.AsObject = null;
        // The result is a reference to the property, not a copy of its value, so the assignment
        // expression can be used further.
        oclParameters.Result.SetReferenceElement(leftSide);
      }

      protected override void Init() {
        base.InternalInit(":=", new IOclType[] { base.Support.AnyType, base.Support.AnyType }, OclResultTypeDeduceMethod.TypeOfSource);
        IsInfix = true;
        ModifiesSource = true;
        // Both arguments must share a common type, which is what makes the conversion above
        // possible.
        ArgsNeedCommonType = true;
      }
    }

    /// <summary>
    /// An operation setToNull that should be applied directly on a single terminating attribute expression (i.e. ending 
    /// with '.' member).              
    /// The property the expression evaluates to is set to null, which is only allowed for nullable attributes.
    /// </summary>
    public class OclSetToNull : OclOperationBase {

      public override void Evaluate(IOclOperationParameters oclParameters) {
        if (oclParameters == null)
          throw new ArgumentNullException("oclParameters");
        IProperty leftSide = oclParameters.Values[0].Element as IProperty;
        if (leftSide == null)
          throw new ArgumentException(InterfacesStringRes.sLeftSideMustBeProperty);
        // Nullability is enforced only by SemanticCheck, not here.
        leftSide.AsObject = null;
        oclParameters.Result.SetReferenceElement(leftSide);
      }

      public override void SemanticCheck(IOclOperationParameters oclParameters) {
        base.SemanticCheck(oclParameters);
        IOclValue value = oclParameters.Values[0];
        bool allowNull = false;
        // Only a member expression on a nullable attribute passes; anything else, including
        // association ends, fails the check.
        if (value is TBoldOclMember) {
          IStructuralFeature sf = (value as TBoldOclMember).MemberMeta;
          if (sf is IAttribute)
            allowNull = (sf as IAttribute).AllowNull;
        }
        if (!allowNull)
          throw new EBoldOCLError(string.Format("{0}:setToNull can only be applied to nullable attributes", -1));
      }

      protected override void Init() {
        base.InternalInit("setToNull", new IOclType[] { base.Support.AnyType}, OclResultTypeDeduceMethod.TypeOfSource);
        IsInfix = false;
        ModifiesSource = true;
        ArgsNeedCommonType = false;
      }
    }
}
