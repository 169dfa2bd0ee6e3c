using CoreModel;

public partial class AnonymousType : ClassSymbol {
    private TypeCacheEntry entry;

    public AnonymousType(object owner, ValidatorBase validator)
    : base(owner, validator)
    {
    }

    /// <summary>
    /// Entry stays null until set; the setter stores any value unchecked.
    /// </summary>
    public TypeCacheEntry Value {
        get { return this.entry; }
        set { this.entry = value; }
    }

    /// <summary>The cache entry (call site) the type was generated for (the same as Value).</summary>
    public TypeCacheEntry Origin {
        get { return this.entry; }
        set { this.entry = value; }
    }
}
