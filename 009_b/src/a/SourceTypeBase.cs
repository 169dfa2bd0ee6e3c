namespace a
{
    using b;
    using Compiler;

    /// <summary>
    /// Base for types backed by source; Container records the enclosing type and is set from
    /// outside.
    /// </summary>
    public abstract class SourceTypeBase : IDEType
    {
        private IDEType fContainer;

        public abstract NamedSymbol Node
        {
            get;
        }

        public SourceTypeBase(object source, CompletionProviderBase provider) : base(source, provider)
        {
        }

        public IDEType Container
        {
            get { return fContainer; }
            set { fContainer = value; }
        }
    }
}
