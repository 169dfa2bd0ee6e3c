namespace CodeCompletion
{
    using ParseTree;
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

        /// <summary>What the type was read from (its CodeDocument): the source it was made over.</summary>
        public object Owner
        {
            get { return SourceElement; }
        }

        /// <summary>The document the type is declared in (Owner, when that is a CodeDocument).</summary>
        public new CodeDocument Document
        {
            get { return Owner as CodeDocument; }
        }

        /// <summary>The same as IsExternal.</summary>
        public bool External
        {
            get { return IsExternal; }
        }

        /// <summary>Whether the document the type was read from has been parsed again since.</summary>
        public abstract bool IsOutdated
        {
            get;
        }

        /// <summary>The same as IsOutdated.</summary>
        public override bool IsInvalid
        {
            get { return IsOutdated; }
        }

        /// <summary>The documentation text written at the declaration.</summary>
        public abstract string DocText
        {
            get;
        }
    }
}
