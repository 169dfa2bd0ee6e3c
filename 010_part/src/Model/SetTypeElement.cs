using System.Linq;


namespace CoreModel
{
    public class SetTypeElement : SequenceType
    {
        public SetTypeElement(OverloadResolver resolver, TypeReference elementType, TypeReference declaringType) : base(resolver, elementType, declaringType)
        {
        }

        public override bool IsQueryableSequence
        {
            get { return true; }
        }

        public override void GetBinOperators(OperatorKind op, MethodList methods)
        {
            // Only binary requests get FLinqQueryableClass's static CONCAT methods, and only when that
            // type is available; they go into methods before the base operators.
            if (op == OperatorKind.Binary && Resolver.FLinqQueryableClass != null)
            {
                Resolver.FLinqQueryableClass.GetStaticMethods(TypeFindMethodsMask.All, "CONCAT", methods);
            }
            base.GetBinOperators(op, methods);
        }
    }
}
