namespace AspectBinding
{
    using BranoMex.Prirara.Cirrus;

    class ConstantDefinition : MemberBase, IMember, IField, IConstant
    {
        public ConstantDefinition(CompilerHost host, CoreModel.FieldSymbol constant)
            : base(host, constant)
        {
        }

        public object Value
        {
            get
            {
                // Uses a soft cast, so a symbol that is not a CoreModel.ConstantSymbol ends in NullReferenceException.
                var pc = (base.field as CoreModel.ConstantSymbol).Value;
                return pc.Value;
            }
        }
    }
}
