using System.Linq;


namespace CoreModel
{
    public class PointerTypeElement : SequenceType
    {
        public PointerTypeElement(OverloadResolver resolver, TypeReference elementType, TypeReference declaringType) : base(resolver, elementType, declaringType)
        {
        }

        public override bool IsParallelSequence
        {
            get { return true; }
        }

        public override void GetBinOperators(OperatorKind op, MethodList methods)
        {
            // Only binary requests get FLinqParallelEnumerableClass's static CONCAT methods, and only when
            // that type is available; they go into methods before the base operators.
            if (op == OperatorKind.Binary && Resolver.FLinqParallelEnumerableClass != null)
            {
                Resolver.FLinqParallelEnumerableClass.GetStaticMethods(TypeFindMethodsMask.All, "CONCAT", methods);
            }
            base.GetBinOperators(op, methods);
        }
    }
}
