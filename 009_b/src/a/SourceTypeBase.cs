namespace a
{
    using b;
    using Compiler;

    /// <summary>
    /// Base for types backed by source; Container records the enclosing type and is set from
    /// outside.
    /// </summary>
    public abstract class SourceTypeBase : TypeReference
    {
        private TypeReference fContainer;

        public abstract NamedSymbol Node
        {
            get;
        }

        public SourceTypeBase(object source, OverloadResolver provider) : base(source, provider)
        {
        }

        public TypeReference Container
        {
            get { return fContainer; }
            set { fContainer = value; }
        }
    }
}
