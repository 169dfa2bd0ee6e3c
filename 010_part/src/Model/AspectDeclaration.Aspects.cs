namespace CoreModel
{
    /// <summary>
    /// An attribute applied in source as the aspect binder and the aspect host read and edit it
    /// (AspectBinding/AspectBinder.cs, AttributeWrapper.cs; AddMetaClass fills Arguments the same
    /// way): the type its bound constructor belongs to, and whether it is an aspect.
    /// </summary>
    public partial class AspectDeclaration
    {
        /// <summary>The type the bound constructor belongs to; null until the constructor is bound.</summary>
        public TypeReference ImplementationType { get { return Constructor == null ? null : Constructor.DeclaringType; } }

        /// <summary>An attribute written with the aspect: prefix (AspectMarker) answers true.</summary>
        public virtual bool IsAspect() { return false; }

        /// <summary>The passes an aspect takes part in; none for an ordinary attribute.</summary>
        public virtual AspectBinding.AttributeFlags AspectUsage { get { return AspectBinding.AttributeFlags.None; } }
    }

    public partial class ArgumentList
    {
        public void RemoveAt(int index) { items.RemoveAt(index); }
    }

    public partial class NamedArgumentList
    {
        /// <summary>Appends an empty named argument and returns it for the caller to fill.</summary>
        public NamedArgument Add()
        {
            NamedArgument argument = new NamedArgument();
            items.Add(argument);
            return argument;
        }

        public void RemoveAt(int index) { items.RemoveAt(index); }
    }
}
